/*
 * A task is set by AddHousesToWorkAgainst or AddHouseToUncoverPlots, which pick the houses and
 * store in NextTaskDayCheck the day the task ends. AdvanceDay does nothing until that day, then
 * rolls once against a chance built from SpymasterSkill and Stealth, applies the outcome and posts
 * a guild notification. Both kinds of task share NextTaskDayCheck, so setting one clears the
 * other's houses, and -1 means there is no task. The stats, the houses (by unique ID) and the due
 * day are saved after the base member's data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The spymaster: spreads rumours that set two houses against each other, or spies on a house to
// uncover the plots it is running. Works like the emissary: a task takes days, then reports back.
public class GuildCouncilSpymaster : GuildCouncilMemberBase
{
    public int Stealth = 1;
    public int SpymasterSkill = 1;

    public SimRulingHouse HouseInfiltratedA;
    public SimRulingHouse HouseInfiltratedB;
    public SimRulingHouse HouseWorkingAgainst;

    public int NextTaskDayCheck = -1;

    public override float Skill
    {
        get
        {
            // The skill as a fraction with two decimals, e.g. 45 gives 0.45.
            return (float)Math.Round((decimal)SpymasterSkill / 100, 2);
        }
    }

    public int GetDaysToWorkAgainstHouse(SimRulingHouse house)
    {
        // A house with no seat has no distance to measure, so -1 marks it as out of reach.
        if (house.Seat == null)
        {
            return -1;
        }
        float distance = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, house.Seat);
        // This works out to 185 - skill*1.75 + distance/50, so a farther house takes longer and
        // more skill makes it shorter. E.g. skill 40 at distance 500: 120 - (70 - 65 - 10) = 125
        // days; skill 100 at distance 0 reaches the 10-day floor.
        return Mathf.Max(10, (120 - ((int)(SpymasterSkill * 1.75f) - 65 - (int)(distance / 50))));
    }

    public void AddHousesToWorkAgainst(SimRulingHouse houseA, SimRulingHouse houseB)
    {
        int daysA = houseA == null ? -1 : GetDaysToWorkAgainstHouse(houseA);
        int daysB = houseB == null ? -1 : GetDaysToWorkAgainstHouse(houseB);
        // The task lasts as long as the slower of the two houses needs, and -1 if either can't be
        // reached.
        int days = (daysA == -1 || daysB == -1) ? -1 : Mathf.Max(daysA, daysB);
        // Nothing changes when a house is missing, both are the same house or either has no seat;
        // otherwise any running task is replaced.
        if (houseA != null && houseB != null && houseA != houseB && days != -1)
        {
            HouseInfiltratedA = houseA;
            HouseInfiltratedB = houseB;
            HouseWorkingAgainst = null;
            NextTaskDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        }
    }

    public void AddHouseToUncoverPlots(SimRulingHouse house)
    {
        int days = GetDaysToWorkAgainstHouse(house);
        if (days != -1)
        {
            HouseWorkingAgainst = house;
            HouseInfiltratedA = null;
            HouseInfiltratedB = null;
            NextTaskDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        }
    }

    public override string GetCurrentTaskInfo()
    {
        // Days left until the task resolves, with "day" in the singular only for exactly 1.
        int days = NextTaskDayCheck - WorldInfo.Instance.CurrentDaySinceStartOfTime;
        string daysString = days == 1 ? (days + " day") : days + " days";

        if (HouseInfiltratedA != null)
        {
            return "Spreading rumors between House " + HouseInfiltratedA.HouseNameDisplay + " and House " + HouseInfiltratedB.HouseNameDisplay + " and will return in " + daysString;
        }
        else if (HouseWorkingAgainst != null)
        {
            return "Spying on House " + HouseWorkingAgainst.HouseNameDisplay + " and will return in " + daysString;
        }
        return base.GetCurrentTaskInfo();
    }

    public override void AdvanceDay()
    {
        base.AdvanceDay();

        if (NextTaskDayCheck == -1 || WorldInfo.Instance.CurrentDaySinceStartOfTime < NextTaskDayCheck)
        {
            return;
        }
        // Reset before resolving, so each task resolves only once.
        NextTaskDayCheck = -1;
        string msg = "";
        // Random.Range(0, 100) gives 0..99 and the test is <=, so skill 50 and stealth 25 give 65,
        // which succeeds on 66 of 100 rolls.
        float successChance = 50 + (SpymasterSkill * 0.2f) + (Stealth * 0.2f);

        if (HouseInfiltratedA != null && HouseInfiltratedB != null)
        {
            if (UnityEngine.Random.Range(0, 100) <= successChance)
            {
                // The rumour lowers each house's opinion of the other, so it is added in both
                // directions.
                SimHouseDataManager.Instance.HouseRep[HouseInfiltratedA.UNIQUE_ID][HouseInfiltratedB.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.SpymasterRumor, false);
                SimHouseDataManager.Instance.HouseRep[HouseInfiltratedB.UNIQUE_ID][HouseInfiltratedA.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.SpymasterRumor, false);
                msg = "Your spymaster has spread rumors between House " + HouseInfiltratedA.HouseNameDisplay + " and House " + HouseInfiltratedB.HouseNameDisplay + ".";
            }
            else
            {
                msg = "Your spymaster failed to spread rumors between House " + HouseInfiltratedA.HouseNameDisplay + " and House " + HouseInfiltratedB.HouseNameDisplay + ".";
            }
        }
        else if (HouseWorkingAgainst != null)
        {
            List<string> found = new List<string>();
            if (UnityEngine.Random.Range(0, 100) <= successChance)
            {
                // The search covers every active plot list and keeps only plots this house
                // instigated that have a target.
                foreach (var plots in DynamicDataManager.Instance.ActivePlots)
                {
                    foreach (SimPlot plot in plots.Value)
                    {
                        if (plot.Instigator == HouseWorkingAgainst && plot.Target != null)
                        {
                            found.Add(plot.Data.Category + " against House " + plot.Target.HouseNameDisplay);
                        }
                    }
                }
            }
            // A failed roll and a successful one that finds nothing produce the same report.
            msg = found.Count > 0
                ? "Your spymaster has uncovered plots by House " + HouseWorkingAgainst.HouseNameDisplay + ": " + string.Join(", ", found) + "."
                : "Your spymaster found no plots by House " + HouseWorkingAgainst.HouseNameDisplay + ".";
        }
        HouseInfiltratedA = null;
        HouseInfiltratedB = null;
        HouseWorkingAgainst = null;

        // msg stays empty when the due day came with no houses set, and then nothing is posted.
        if (msg != "")
        {
            NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, msg));
        }
    }

    public override string GetStatsDescriptionTextForCouncilScreen()
    {
        return "• Spread Rumors Between Houses\n• Uncover Plots";
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);

        writer.Write(Stealth);
        writer.Write(SpymasterSkill);
        // A house is saved by its unique ID, with an empty string for none; ReadHouse undoes this.
        writer.Write(HouseInfiltratedA == null ? "" : HouseInfiltratedA.UNIQUE_ID);
        writer.Write(HouseInfiltratedB == null ? "" : HouseInfiltratedB.UNIQUE_ID);
        writer.Write(HouseWorkingAgainst == null ? "" : HouseWorkingAgainst.UNIQUE_ID);
        writer.Write(NextTaskDayCheck);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);

        // Must read in the same order SaveData writes, after the base member's data.
        Stealth = reader.Read<int>();
        SpymasterSkill = reader.Read<int>();
        HouseInfiltratedA = ReadHouse(reader);
        HouseInfiltratedB = ReadHouse(reader);
        HouseWorkingAgainst = ReadHouse(reader);
        NextTaskDayCheck = reader.Read<int>();
    }

    private static SimRulingHouse ReadHouse(ES2Reader reader)
    {
        string id = reader.Read<string>();
        return id == "" ? null : SimHouseDataManager.Instance.Houses[id];
    }
}
