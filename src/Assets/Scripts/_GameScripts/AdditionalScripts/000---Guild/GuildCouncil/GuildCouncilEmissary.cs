/*
 * Runs the emissary seat. The emissary is sent to one city or one ruling house at a time and stays
 * away for a number of days set by skill and distance. AddCityWorkWith and AddHouseWorkWith set
 * the target and the due day. AdvanceDay resolves the trip once that day arrives, rolls for a
 * reputation gain and posts a notification. Targets are saved as unique IDs and looked up again on
 * load.
 */
using System;
using System.Linq;
using UnityEngine;

public class GuildCouncilEmissary : GuildCouncilMemberBase
{

    float mFactionRepGainBonus;

    public SimRulingHouse HouseWorkingWith;
    public CityDetails CityWorkingWith;

    public int DiplomaticSkills = 1;

    /// <summary>
    /// -1 means no trip is pending; AdvanceDay resolves a trip only when this is set and the day
    /// has been reached.
    /// </summary>
    public int NextReputationDayCheck = -1;

    float mGoldQuestBonusRate;

    public float FactionRepGainBonus
    {
        get { return mFactionRepGainBonus; }

        set
        {
            mFactionRepGainBonus = (float)Math.Round(value, 2);
        }
    }

    public float GoldQuestBonusRate
    {
        get { return mGoldQuestBonusRate; }

        set
        {
            mGoldQuestBonusRate = (float)Math.Round(value, 2);
        }
    }

    public override float Skill
    {
        get
        {
            // For example, DiplomaticSkills 35 gives a Skill of 0.35.
            return (float)Math.Round((decimal)DiplomaticSkills / 100, 2);
        }
    }

    public override bool OnMonthlyUpdate()
    {
        return base.OnMonthlyUpdate();
    }

    public int GetDaysToWorkWithHouse(SimRulingHouse house)
    {
        float distance = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, house.Seat);

        if (distance != -1)
        {
            // Works out to 185 - 1.75 * skill + distance / 50 (terms truncated to int), floored at
            // 10, so more skill shortens the trip and more distance lengthens it. For example,
            // skill 20 and distance 500 give 120 - (35 - 65 - 10) = 160 days.
            return Mathf.Max(10, (120 - ((int)(DiplomaticSkills * 1.75f) - 65 - (int)(distance / 50))));
        }

        // A distance of -1 from GetDistanceToCity is returned as -1, and the Add methods treat
        // that as no trip.
        return -1;
    }

    public int GetDaysToWorkWithCity(CityDetails city)
    {
        float distance = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, city);

        if (distance != -1)
        {
            return Mathf.Max(10, (120 - ((int)(DiplomaticSkills * 1.75f) - 65 - (int)(distance / 50))));
        }

        return -1;
    }

    /// <summary>
    /// Starting a trip replaces any current city or house target and restarts the countdown. A
    /// target that returns -1 leaves the current state unchanged.
    /// </summary>
    public void AddHouseWorkWith(SimRulingHouse house)
    {
        int days = GetDaysToWorkWithHouse(house);

        if (days != -1)
        {
            HouseWorkingWith = house;
            CityWorkingWith = null;
            NextReputationDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        }
    }

    public void AddCityWorkWith(CityDetails city)
    {
        int days = GetDaysToWorkWithCity(city);

        if (days != -1)
        {
            CityWorkingWith = city;
            HouseWorkingWith = null;
            NextReputationDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        }
    }

    public override string GetCurrentTaskInfo()
    {
        string msg = "Ready for orders";

        // Days left are computed even when idle but shown only when a target is set; the city is
        // checked before the house.
        int days = NextReputationDayCheck - WorldInfo.Instance.CurrentDaySinceStartOfTime;

        string daysString = days == 1 ? (days + " day") : days + " days";

        if (CityWorkingWith != null)
        {
            return "Improving relations with the city " + CityWorkingWith.CityNameDisplay + " and will return in " + daysString;
        }
        else if (HouseWorkingWith != null)
        {
            return "Improving relations with House " + HouseWorkingWith.HouseNameDisplay + " and will return in " + daysString;
        }

        return msg;
    }

    public override void AdvanceDay()
    {
        base.AdvanceDay();

        if (NextReputationDayCheck != -1 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextReputationDayCheck)
        {
            // Cleared before anything else, so each trip resolves only once.
            NextReputationDayCheck = -1;

            // DiplomaticSkills / 10 is integer division, floored at 1: skill 25 gives 2 and skill
            // 5 gives 1.
            float repGainBase = Mathf.Max(1, DiplomaticSkills / 10);

            string msg = "";

            if (CityWorkingWith != null)
            {
                // Chance is 50 + 0.2 * skill + 0.2 * current reputation. Int Random.Range(0, 100)
                // rolls 0 to 99 and succeeds at or below the chance; for example, skill 20 and
                // reputation 10 give 56, so 57 rolls in 100 succeed.
                float successChance = 50 + (DiplomaticSkills * 0.2f) + (CityWorkingWith.CitizenReputationOfGuild.Reputation * 0.2f);

                if (UnityEngine.Random.Range(0, 100) <= successChance)
                {
                    CityWorkingWith.CitizenReputationOfGuild.ModifyReputation(repGainBase);

                    // Only city gains raise this event; house gains below do not.
                    EventManager.Instance.TriggerCityRepModiedEvent(CityWorkingWith);

                    msg = "Your emissary has returned from " + CityWorkingWith.CityNameDisplay + ". Relationship +" + repGainBase;
                }
                else
                {
                    msg = "Your emissary has returned unsuccessfully from " + CityWorkingWith.CityNameDisplay;
                }

                CityWorkingWith = null;
            }

            if (HouseWorkingWith != null)
            {
                float successChance = 50 + (DiplomaticSkills * 0.2f) + (HouseWorkingWith.GuildReputation.Reputation * 0.2f);

                if (UnityEngine.Random.Range(0, 100) <= successChance)
                {
                    HouseWorkingWith.GuildReputation.ModifyReputation(repGainBase);

                    msg = "Your emissary has returned from House " + HouseWorkingWith.HouseNameDisplay + ". Relationship +" + repGainBase;
                }
                else
                {
                    msg = "Your emissary has returned unsuccessfully from House " + HouseWorkingWith.HouseNameDisplay;
                }

                HouseWorkingWith = null;
            }

            // Posted whenever a due trip resolves; msg stays empty if neither target was set at
            // that point.
            NotificationEvent nEvent = new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, msg);

            NotificationManager.Instance.AddNotification(nEvent);
        }
    }

    public override string GetStatsDescriptionTextForCouncilScreen()
    {
        return "• Unlocks Noble Quests\n• Earn Bonus Rep\n• Earn More Gold From Missions";
    }

    /// <summary>
    /// Targets are stored as unique IDs, with an empty string for no target; LoadData reads the
    /// fields in this same order.
    /// </summary>
    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);

        writer.Write(mFactionRepGainBonus);
        writer.Write(HouseWorkingWith == null ? "" : HouseWorkingWith.UNIQUE_ID);
        writer.Write(CityWorkingWith == null ? "" : CityWorkingWith.UniqueId);
        writer.Write(mGoldQuestBonusRate);
        writer.Write(DiplomaticSkills);

        writer.Write(NextReputationDayCheck);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);

        mFactionRepGainBonus = reader.Read<float>();
        string UNIQUE_ID = reader.Read<string>();
        // A non-empty ID is looked up with the dictionary indexer, so the house, and likewise the
        // city below, must already be registered when this runs.
        HouseWorkingWith = UNIQUE_ID == "" ? null : SimHouseDataManager.Instance.Houses[UNIQUE_ID];
        UNIQUE_ID = reader.Read<string>();
        CityWorkingWith = UNIQUE_ID == "" ? null : RealmSimManager.Instance.CitiesDictionary[UNIQUE_ID];
        mGoldQuestBonusRate = reader.Read<float>();
        DiplomaticSkills = reader.Read<int>();

        NextReputationDayCheck = reader.Read<int>();
    }}
