/*
 * Tracks one war from declaration to its end and drives it one day at a time. The constructor
 * records both sides, their houses, cities and claims as they stand at declaration, and schedules
 * the start after the build-up days. Each AdvanceDay wears down the troops of every active battle
 * and settles each battle that finishes by comparing summed strength. It then opens a new battle
 * once NextBattleDay is reached and no battle is running. CheckForEndOfWar and EndWar close the
 * war, hand over claimed land, swap regional events and move the war from ActiveWars to
 * PreviousWars. SaveData and LoadData must keep the same field order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A war between two factions, started by a house pressing its claims. After a build-up it is fought as
// a series of battles (BattleObject) in the lands the defenders hold; battles move the warscore
// (positive favours the attackers) until one side reaches WARSCORE_TO_WIN.
public class WarObject
{
    /// <summary>
    /// Bound for both sides: ModifyWarscore clamps to -100..100, and CheckForEndOfWar ends the war
    /// at either bound.
    /// </summary>
    public const float WARSCORE_TO_WIN = 100f;
    private const string BATTLE_PREFAB = "Prefabs/WorldMap/Misc/Battle.prefab";

    /// <summary>
    /// A new id for each instance; LoadData replaces it with the saved one.
    /// </summary>
    public ShortGuid UniqueId = ShortGuid.NewGuid();
    public SimRulingHouse Attacker;
    public SimRulingHouse Defender;
    public SimFaction AttackerFaction;
    public SimFaction DefenderFaction;
    /// <summary>
    /// The side lists are copies made at declaration, so houses that join or leave a faction later
    /// are not reflected here.
    /// </summary>
    public List<SimRulingHouse> AttackerSide = new List<SimRulingHouse>();
    public List<SimRulingHouse> DefenderSide = new List<SimRulingHouse>();
    public List<CityDetails> AttackerSideCities = new List<CityDetails>();
    public List<CityDetails> DefenderSideCities = new List<CityDetails>();
    /// <summary>
    /// The first claim sets TypeOfWar. Claimed areas are the preferred battle sites, and they
    /// change hands if the attackers win.
    /// </summary>
    public List<SimClaimToLand> ClaimsUsedForWar = new List<SimClaimToLand>();
    public List<BattleObject> Battles = new List<BattleObject>();

    public WarType TypeOfWar = WarType.Land;
    public WarResult Result = WarResult.ACTIVE;
    /// <summary>
    /// Lies in the future during the build-up, so WarActive stays false until then.
    /// </summary>
    public int StartDayOfWar;
    public int EndDayOfWar;
    public float Warscore;
    /// <summary>
    /// The earliest day a new battle may open; it only opens if no battle is active.
    /// </summary>
    public int NextBattleDay;

    /// <summary>
    /// Created lazily by ToggleWarVisuals and not saved.
    /// </summary>
    private LineRenderer mWarLine;

    /// <summary>
    /// Leaves houses and factions null; LoadData fills every saved field.
    /// </summary>
    public WarObject()
    {
    }

    public WarObject(SimRulingHouse attacker, SimRulingHouse defender, List<SimClaimToLand> claims)
    {
        Attacker = attacker;
        Defender = defender;
        AttackerFaction = attacker.Faction;
        DefenderFaction = defender.Faction;
        AttackerSide = new List<SimRulingHouse>(attacker.Faction.AllHouses);
        DefenderSide = new List<SimRulingHouse>(defender.Faction.AllHouses);
        AttackerSideCities = attacker.Faction.GetCitiesInFaction();
        DefenderSideCities = defender.Faction.GetCitiesInFaction();
        ClaimsUsedForWar = new List<SimClaimToLand>(claims);

        // An empty claim list counts as DYNASTIC, giving Land. Only claims[0] matters, e.g.
        // [RESOURCES, RELIGIOUS] gives Economic.
        switch (claims.Count > 0 ? claims[0].ClaimType : ClaimToLandType.DYNASTIC)
        {
            case ClaimToLandType.RELIGIOUS:
                TypeOfWar = WarType.Religious;
                break;
            case ClaimToLandType.RESOURCES:
                TypeOfWar = WarType.Economic;
                break;
            default:
                TypeOfWar = WarType.Land;
                break;
        }

        // E.g. on day 200 with 10 build-up days, StartDayOfWar is 210 and the first battle can
        // open that day.
        StartDayOfWar = WorldInfo.Instance.CurrentDaySinceStartOfTime + RealmSimManager.Instance.Variables.Data.BuildupDaysBeforeWarStarts;
        NextBattleDay = StartDayOfWar;

        foreach (SimRulingHouse h in DefenderSide)
        {
            SimHouseDataManager.Instance.HouseRep[h.UNIQUE_ID][Attacker.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.DeclaredWarOnMe, true, true);
        }
        RealmSimManager.Instance.AddLogText(Attacker.HouseNameDisplay + " is going to war with " + Defender.HouseNameDisplay);
    }

    public bool WarActive
    {
        // False both during the build-up and once the war has a result.
        get { return Result == WarResult.ACTIVE && WorldInfo.Instance.CurrentDaySinceStartOfTime >= StartDayOfWar; }
    }

    public List<MilitaryUnit> DefenderUnits
    {
        // Home troops of active battles only; ToList returns a new list, so editing it leaves the
        // battles untouched.
        get { return Battles.Where(b => b.Result == BattleResult.ACTIVE).SelectMany(b => b.HomeTroops).ToList(); }
    }

    public List<SimRulingHouse> BothSides()
    {
        // A new list each call, attacker houses first.
        List<SimRulingHouse> sides = new List<SimRulingHouse>(AttackerSide);
        sides.AddRange(DefenderSide);
        return sides;
    }

    public void ModifyWarscore(bool forAttacker, float amount)
    {
        // E.g. 90 plus 20 for the attacker gives 110, clamped to 100. This only moves the score;
        // ending the war is left to CheckForEndOfWar.
        Warscore = Mathf.Clamp(Warscore + (forAttacker ? amount : -amount), -WARSCORE_TO_WIN, WARSCORE_TO_WIN);
    }

    public void AdvanceDay()
    {
        if (!WarActive)
        {
            return;
        }
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        RealmSimVariables vars = RealmSimManager.Instance.Variables;

        // Result is re-checked each pass, so no further battle is processed once the war stops
        // being ACTIVE.
        for (int i = 0; i < Battles.Count && Result == WarResult.ACTIVE; i++)
        {
            BattleObject b = Battles[i];
            if (b.Result != BattleResult.ACTIVE)
            {
                continue;
            }
            float home, away;
            // Drawn per battle, so each battle can lose a different share on the same day.
            vars.GetDailyBattleDeaths(out home, out away);
            b.NumHomeTeamCasualties += KillTroops(b.HomeTroops, home);
            b.NumAwayTeamCasualties += KillTroops(b.AwayTroops, away);
            b.NumDaysOfBattleLeft--;
            // A battle ends when its days run out or either side has no troops left.
            if (b.NumDaysOfBattleLeft <= 0 || b.HomeTroops.Count == 0 || b.AwayTroops.Count == 0)
            {
                float homeStrength = b.HomeTroops.Sum(t => t.Strength);
                float awayStrength = b.AwayTroops.Sum(t => t.Strength);
                // A strictly higher total wins and equal totals tie, e.g. both sides emptied gives
                // 0 against 0, a TIE.
                BattleResult result = awayStrength > homeStrength ? BattleResult.AWAY_TEAM_WIN
                    : homeStrength > awayStrength ? BattleResult.HOME_TEAM_WIN : BattleResult.TIE;
                // Strengths are summed before this call because it empties both troop lists.
                ReturnTroops(b);
                b.EndBattle(result);
                // With Unity's int Random.Range the upper bound is excluded, e.g. [3, 7] gives 3
                // to 6 days. If several battles end on the same day, the last one sets the date.
                NextBattleDay = today + Random.Range(vars.Data.NextBattleDaysBetween[0], vars.Data.NextBattleDaysBetween[1]);
            }
        }

        // Runs after the loop and needs no battle to be active, so this path keeps at most one
        // battle running.
        if (Result == WarResult.ACTIVE && today >= NextBattleDay && Battles.Find(b => b.Result == BattleResult.ACTIVE) == null)
        {
            StartBattle();
        }
    }

    // attrition: a fraction of the troops (a value above 1 is read as a percent)
    private int KillTroops(List<MilitaryUnit> troops, float attrition)
    {
        // E.g. 25 becomes 0.25, and 7 troops at 0.25 gives ceil(1.75) = 2 killed. Min caps kills
        // at the list size. Units are removed from the front.
        if (attrition > 1f)
        {
            attrition /= 100f;
        }
        int kills = Mathf.Min(troops.Count, Mathf.CeilToInt(troops.Count * attrition));
        troops.RemoveRange(0, kills);
        return kills;
    }

    private void ReturnTroops(BattleObject b)
    {
        // Each unit goes back to its home city as one military unit; a unit whose city lookup
        // returns null is dropped.
        foreach (MilitaryUnit unit in b.HomeTroops.Concat(b.AwayTroops))
        {
            CityDetails city = RealmSimManager.Instance.GetCityDetails(unit.CityId);
            if (city != null)
            {
                city.AddMilitaryUnit(false);
            }
        }
        b.HomeTroops.Clear();
        b.AwayTroops.Clear();
    }

    private CityDetails PickBattleArea()
    {
        // Prefers claimed cities still held by the defender side that have a map object. It falls
        // back to any such defender-side city and returns null when there is none.
        List<CityDetails> targets = ClaimsUsedForWar.Select(c => c.ClaimedArea)
            .Where(c => c != null && c.stageObject != null && DefenderSide.Contains(c.Ruler)).ToList();
        if (targets.Count == 0)
        {
            targets = DefenderSideCities.Where(c => c.stageObject != null && DefenderSide.Contains(c.Ruler)).ToList();
        }
        return targets.Count == 0 ? null : targets[Random.Range(0, targets.Count)];
    }

    private void StartBattle()
    {
        CityDetails area = PickBattleArea();
        if (area == null)
        {
            // With nowhere to fight, CheckForEndOfWar ends the war. The defenders win unless the
            // warscore or the claims already give victory to the attackers.
            CheckForEndOfWar();
            return;
        }
        BattleObject battle = CreateBattleObject(area.stageObject.transform.position);
        battle.War = this;
        battle.BattleArea = area.stageObject;
        battle.AttackingHouseLeader = Attacker;
        battle.AttackerName = Attacker.HouseNameDisplay;
        // The name and the home troops come from the city's ruler, which can be any defender-side
        // house, not just Defender.
        battle.DefenderName = area.Ruler.HouseNameDisplay;
        battle.HomeTroops = area.Ruler.GetTroopsForWar();
        battle.AwayTroops = Attacker.GetTroopsForWar();
        battle.LengthOfBattle = RealmSimManager.Instance.Variables.GetLengthOfBattles();
        Battles.Add(battle);
        // its label over the city now, not at its next frame: a battle can end the next day (a side with no troops),
        // which may come first (a day a frame on the road), and its end writes the outcome on the label
        battle.RefreshOverheadTextAndGraphics();

        WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.AtWar, area);
        area.ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.CityAtWar, true, true);
        RealmSimManager.Instance.AddLogText("House " + Attacker.HouseNameDisplay + " attacks " + area.CityNameDisplay);
    }

    private BattleObject CreateBattleObject(Vector3 pos)
    {
        // Loads the prefab, instantiates it at pos with no rotation and returns its BattleObject
        // component.
        GameObject go = Object.Instantiate(Loader.Instance.LoadAsset(BATTLE_PREFAB), pos, Quaternion.identity);
        return go.GetComponent<BattleObject>();
    }

    public void CheckForEndOfWar()
    {
        if (Result != WarResult.ACTIVE)
        {
            return;
        }
        // An empty claim list never counts as all taken. A claim whose area is null counts as
        // taken.
        bool allClaimsTaken = ClaimsUsedForWar.Count > 0 && ClaimsUsedForWar.All(c => c.ClaimedArea == null || AttackerSide.Contains(c.ClaimedArea.Ruler));
        if (Warscore >= WARSCORE_TO_WIN || allClaimsTaken)
        {
            EndWar(WarResult.SIDE_A_WON, true);
        }
        else if (Warscore <= -WARSCORE_TO_WIN || PickBattleArea() == null)
        {
            // PickBattleArea is called here only to test for null, although it picks at random.
            EndWar(WarResult.SIDE_B_WON, true);
        }
    }

    public void EndWar(WarResult result, bool endActiveBattles)
    {
        // Makes repeated calls harmless: only the first call records a result.
        if (Result != WarResult.ACTIVE)
        {
            return;
        }
        Result = result;
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        EndDayOfWar = today;

        foreach (BattleObject b in Battles)
        {
            // When endActiveBattles is true, running battles return their troops and are marked
            // WAR_ENDED without EndBattle.
            if (endActiveBattles && b.Result == BattleResult.ACTIVE)
            {
                ReturnTroops(b);
                b.Result = BattleResult.WAR_ENDED;
                b.EndDate = today;
            }
            // what is left of the battle stays on the map for a while
            b.NumDaysOfBattleLeft = b.NumDaysVisibleLeft;
        }

        if (result == WarResult.SIDE_A_WON)
        {
            // the winners take the claimed lands that are not a house's seat
            foreach (SimClaimToLand claim in ClaimsUsedForWar)
            {
                CityDetails city = claim.ClaimedArea;
                // Skips each house's seat and any claimed city that is no longer on the defender
                // side. The holding is removed from its ruler before the attacker gets it.
                if (city != null && DefenderSide.Contains(city.Ruler) && city.Ruler.Seat != city)
                {
                    city.Ruler.RemoveHolding(city);
                    Attacker.AddHolding(city);
                }
            }
        }

        // Distinct keeps a city that was both claimed and fought over from getting its events
        // swapped twice.
        foreach (CityDetails city in ClaimsUsedForWar.Select(c => c.ClaimedArea).Where(c => c != null)
            .Concat(DefenderSideCities.Where(c => c != null && c.stageObject != null && Battles.Any(b => b.BattleArea == c.stageObject))).Distinct())
        {
            WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.AtWar, city);
            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.PostWar, city);
        }

        SimRulingHouse winner = result == WarResult.SIDE_A_WON ? Attacker : Defender;
        SimRulingHouse loser = result == WarResult.SIDE_A_WON ? Defender : Attacker;
        // Results other than SIDE_A_WON or SIDE_B_WON get the neutral message.
        string text = result == WarResult.SIDE_A_WON || result == WarResult.SIDE_B_WON
            ? "House " + winner.HouseNameDisplay + " has won the war against House " + loser.HouseNameDisplay + "."
            : "The war between House " + Attacker.HouseNameDisplay + " and House " + Defender.HouseNameDisplay + " has ended.";
        RealmSimManager.Instance.AddLogText(text);
        NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.WorldEvent, today, text));

        // Only deactivates the line; the GameObject is not destroyed.
        ToggleWarVisuals(false);
        RealmSimManager.Instance.ActiveWars.Remove(this);
        RealmSimManager.Instance.PreviousWars.Add(this);
        // Registered at most once, and only if the war had any battle.
        if (Battles.Count > 0 && !RealmSimManager.Instance.WarsWithBattlesStillActive.Contains(this))
        {
            RealmSimManager.Instance.WarsWithBattlesStillActive.Add(this);
        }
    }

    // a red line between the seats of the two sides' leaders while the house map is shown
    public void ToggleWarVisuals(bool visible)
    {
        // Uses the faction liege's seat when there is one, otherwise the house's own seat.
        CityDetails a = AttackerFaction != null && AttackerFaction.Liege != null ? AttackerFaction.Liege.Seat : Attacker.Seat;
        CityDetails d = DefenderFaction != null && DefenderFaction.Liege != null ? DefenderFaction.Liege.Seat : Defender.Seat;
        // Hidden when asked, while the war is not active (including the build-up) or when a seat
        // or its map object is missing.
        if (!visible || !WarActive || a == null || d == null || a.stageObject == null || d.stageObject == null)
        {
            if (mWarLine != null)
            {
                mWarLine.gameObject.SetActive(false);
            }
            return;
        }
        if (mWarLine == null)
        {
            // Built once and reused, red and 10 units wide.
            mWarLine = new GameObject("WarLine").AddComponent<LineRenderer>();
            mWarLine.startColor = mWarLine.endColor = Color.red;
            mWarLine.startWidth = mWarLine.endWidth = 10;
        }
        mWarLine.gameObject.SetActive(true);
        mWarLine.positionCount = 2;
        mWarLine.SetPositions(new Vector3[] { a.stageObject.transform.position, d.stageObject.transform.position });
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(UniqueId.Value);
        writer.Write(Attacker.UniqueHouseId);
        writer.Write(Defender.UniqueHouseId);
        // An empty string marks a missing faction; LoadData maps it back to null.
        writer.Write(AttackerFaction == null ? "" : AttackerFaction.UniqueId.Value);
        writer.Write(DefenderFaction == null ? "" : DefenderFaction.UniqueId.Value);
        writer.Write(AttackerSide.Select(h => h.UniqueHouseId).ToList());
        writer.Write(DefenderSide.Select(h => h.UniqueHouseId).ToList());
        writer.Write(AttackerSideCities.Select(c => c.UniqueId).ToList());
        writer.Write(DefenderSideCities.Select(c => c.UniqueId).ToList());
        // Counts come before the claims and battles so LoadData knows how many to read.
        writer.Write(ClaimsUsedForWar.Count);
        foreach (SimClaimToLand claim in ClaimsUsedForWar)
        {
            claim.SaveData(writer);
        }
        writer.Write(TypeOfWar);
        writer.Write(Result);
        writer.Write(StartDayOfWar);
        writer.Write(EndDayOfWar);
        writer.Write(Warscore);
        writer.Write(NextBattleDay);
        writer.Write(Battles.Count);
        foreach (BattleObject b in Battles)
        {
            b.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // Reads in exactly the order SaveData writes.
        UniqueId = new ShortGuid(reader.Read<string>());
        Attacker = SimHouseDataManager.Instance.Houses[reader.Read<string>()];
        Defender = SimHouseDataManager.Instance.Houses[reader.Read<string>()];
        string id = reader.Read<string>();
        AttackerFaction = id == "" ? null : SimHouseDataManager.Instance.GetFaction(new ShortGuid(id));
        id = reader.Read<string>();
        DefenderFaction = id == "" ? null : SimHouseDataManager.Instance.GetFaction(new ShortGuid(id));
        AttackerSide = reader.ReadList<string>().Select(h => SimHouseDataManager.Instance.Houses[h]).ToList();
        DefenderSide = reader.ReadList<string>().Select(h => SimHouseDataManager.Instance.Houses[h]).ToList();
        AttackerSideCities = reader.ReadList<string>().Select(c => RealmSimManager.Instance.GetCityDetails(c)).ToList();
        DefenderSideCities = reader.ReadList<string>().Select(c => RealmSimManager.Instance.GetCityDetails(c)).ToList();
        int count = reader.Read<int>();
        ClaimsUsedForWar = new List<SimClaimToLand>();
        for (int i = 0; i < count; i++)
        {
            SimClaimToLand claim = new SimClaimToLand();
            claim.LoadData(reader);
            ClaimsUsedForWar.Add(claim);
        }
        TypeOfWar = reader.Read<WarType>();
        Result = reader.Read<WarResult>();
        StartDayOfWar = reader.Read<int>();
        EndDayOfWar = reader.Read<int>();
        Warscore = reader.Read<float>();
        NextBattleDay = reader.Read<int>();
        count = reader.Read<int>();
        Battles = new List<BattleObject>();
        for (int i = 0; i < count; i++)
        {
            // Instantiated at the origin, then moved once LoadData has set BattleArea.
            BattleObject b = CreateBattleObject(Vector3.zero);
            b.LoadData(reader, this);
            b.transform.position = b.BattleArea.transform.position;
            Battles.Add(b);
        }
    }
}
