/*
 * Represents a battle on the world map between an attacking house and the defenders of a city,
 * within a war. While the result is ACTIVE it ignores pointer input. EndBattle settles it by
 * shifting war score, moving city ownership and possibly ending the war; after that the marker can
 * be hovered to draw lines and clicked to travel to it. A click scans the A* graph with every
 * other travel destination reparented, and FinishedSearchingPath restores them once pathfinding
 * reports completion. Arriving runs a scripted scene, then removes the battle from its war and
 * destroys it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using TIO.Quests;
using UnityEngine;
using Yarn;

public class BattleObject : TravelDestinationObj
{
    public CityStageObject BattleArea;
    public SimRulingHouse AttackingHouseLeader;
    public List<MilitaryUnit> HomeTroops = new List<MilitaryUnit>();
    public List<MilitaryUnit> AwayTroops = new List<MilitaryUnit>();
    [SerializeField] private GameObject Image;
    public int NumDaysVisibleLeft = 150;
    public string AttackerName = "";
    public string DefenderName = "";

    public int StartDate;
    public int EndDate;

    public BattleResult Result = BattleResult.ACTIVE;
    public WarObject War;
    private WorldMap Map;
    private float mLengthOfBattle;
    /// <summary>
    /// Setting the length also resets the remaining days to the full length, so assigning 10 leaves
    /// NumDaysOfBattleLeft at 10.
    /// </summary>
    public float LengthOfBattle
    {
        get
        {
            return mLengthOfBattle;
        }
        set
        {
            NumDaysOfBattleLeft = mLengthOfBattle = value;
        }
    }
    public float NumDaysOfBattleLeft;
    public float NumHomeTeamCasualties;
    public float NumAwayTeamCasualties;
    public LineRenderer Line;
    private bool ShowLines;
    private int lastDayChecked;


    /// <summary>
    /// Holds the parent of every entry in movedDestinations, including this object, at the same
    /// index so FinishedSearchingPath can restore them pairwise.
    /// </summary>
    private List<Transform> oldParent = new List<Transform>();
    private TravelDestinationObj[] movedDestinations = new TravelDestinationObj[0];
    /// <summary>
    /// Waits each frame until quests, dialogue and dynamic data have loaded and BattleArea is
    /// assigned. It then creates the overhead text once, under the "UiTop" object, and positions it
    /// at this marker.
    /// </summary>
    protected override System.Collections.IEnumerator UpdateWhenLoaded()
    {
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading || BattleArea == null)
        {
            yield return null;
        }
        if (mOverheadText == null)
        {
            mOverheadText = Instantiate(Loader.Instance.LoadAsset("Prefabs/WorldMap/Misc/BattleOverheadText.prefab"), GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<BattleOverheadText>();
            mOverheadText.ShowFrame(false);
            mOverheadText.GetComponent<BattleOverheadText>().SetBattle(this);
            mOverheadText.transform.SetAsLastSibling();
        }
        mOverheadText.SetText(this, transform.position);
    }
    /// <summary>
    /// The write order here must match the read order in LoadData exactly; troop lists are written
    /// as a count followed by each unit.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        // The city and the attacking house are stored as ids and resolved back through the
        // managers on load.
        writer.Write(BattleArea.Data.UniqueId);
        writer.Write(AttackingHouseLeader.UniqueHouseId);

        writer.Write(HomeTroops.Count);
        for (int i = 0; i < HomeTroops.Count; i++)
        {
            HomeTroops[i].SaveData(writer);
        }
        writer.Write(AwayTroops.Count);
        for (int i = 0; i < AwayTroops.Count; i++)
        {
            AwayTroops[i].SaveData(writer);
        }
        writer.Write(StartDate);
        writer.Write(EndDate);
        writer.Write(Result);
        writer.Write(NumDaysVisibleLeft);
        writer.Write(mLengthOfBattle);
        writer.Write(NumDaysOfBattleLeft);
        writer.Write(NumHomeTeamCasualties);
        writer.Write(NumAwayTeamCasualties);
        writer.Write(AttackerName);
        writer.Write(DefenderName);
    }
    /// <summary>
    /// Reads the fields in the order SaveData wrote them, replacing both troop lists with newly
    /// built units.
    /// </summary>
    public void LoadData(ES2Reader reader, WarObject war)
    {
        War = war;
        string cityId = reader.Read<string>();
        BattleArea = RealmSimManager.Instance.CitiesDictionary[cityId].stageObject;
        string houseId = reader.Read<string>();
        AttackingHouseLeader = SimHouseDataManager.Instance.Houses[houseId];
        int numHomeTroops = reader.Read<int>();
        HomeTroops = new List<MilitaryUnit>();
        for (int i = 0; i < numHomeTroops; i++)
        {
            MilitaryUnit mu = new MilitaryUnit();
            mu.LoadData(reader);
            HomeTroops.Add(mu);
        }

        int numAwayTroops = reader.Read<int>();
        AwayTroops = new List<MilitaryUnit>();
        for (int i = 0; i < numAwayTroops; i++)
        {
            MilitaryUnit mu = new MilitaryUnit();
            mu.LoadData(reader);
            AwayTroops.Add(mu);
        }
        StartDate = reader.Read<int>();
        EndDate = reader.Read<int>();
        Result = reader.Read<BattleResult>();
        NumDaysVisibleLeft = reader.Read<int>();
        // Assigned to the backing field directly, so the saved remaining-days value read next is
        // not overwritten by the LengthOfBattle setter.
        mLengthOfBattle = reader.Read<float>();
        NumDaysOfBattleLeft = reader.Read<float>();
        NumHomeTeamCasualties = reader.Read<float>();
        NumAwayTeamCasualties = reader.Read<float>();
        AttackerName = reader.Read<string>();
        DefenderName = reader.Read<string>();
        // The ended-battle image shows only for battles that are no longer active.
        Image.gameObject.SetActive(Result != BattleResult.ACTIVE);
    }
    public void Awake()
    {
        Map = WorldInfo.Instance.WorldMap;
        // A fresh battle starts today; LoadData later overwrites this for restored battles.
        StartDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        Line = GetComponent<LineRenderer>();
        Line.startColor = new Color(1f, 1f, 1f, 0.35f);
        Line.endColor = new Color(1f, 1f, 1f, 0.35f);
        Line.startWidth = 10;
        Line.endWidth = 10;
        Image.gameObject.SetActive(false);
    }

    public void ShowBattleLines()
    {
        // Lines are drawn only when the debug flag, the region view and hover are all on;
        // ShowLines is set only by hover on ended battles.
        if (RealmSimManager.DEBUG_DRAW_BATTLE_LINES && WorldInfo.Instance.WorldMap.ShowRegions && ShowLines)
        {
            Vector3 hqPos = Map.CityNodes[AttackingHouseLeader.Faction.Liege.Seat.UniqueId].transform.position;
            Vector3 cityPos = BattleArea.transform.position;
            Line.positionCount = 4;
            // Four points trace battle to the liege's seat, back to the battle, then to the city,
            // so one renderer draws two spokes from this marker.
            Line.SetPositions(new Vector3[] { transform.position, hqPos, transform.position, cityPos });
        }
        else
        {
            Line.positionCount = 0;
        }
    }
    public void Update()
    {
        ShowBattleLines();
    }

    /// <summary>
    /// Settles the battle: shows the result image, takes the city's terrain, records the end day,
    /// updates war score and hands over territory according to who won.
    /// </summary>
    public void EndBattle(BattleResult result)
    {
        Image.gameObject.SetActive(true);
        Terrain = BattleArea.Terrain;
        Image.GetComponent<SpriteRenderer>().color = Color.white;
        Result = result;
        EndDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        // True when the result favours the war's attacker side: the city's ruler is an attacker
        // and the home team won, or the ruler is not an attacker and the away team won.
        bool ourAction = (War.AttackerSide.Contains(BattleArea.Data.Ruler) && result == BattleResult.HOME_TEAM_WIN) || (!War.AttackerSide.Contains(BattleArea.Data.Ruler) && result == BattleResult.AWAY_TEAM_WIN);
        var claim = War.ClaimsUsedForWar.FirstOrDefault(d => d.ClaimedArea == BattleArea.Data);
        if (claim != null)
        {
            // Battles over a claimed city add a share of the total claim worth; with a worth of 30
            // and three claims, each adds 10.
            War.ModifyWarscore(ourAction, RealmSimManager.Instance.Variables.Data.ClaimedAreaScoreTotalWorth / War.ClaimsUsedForWar.Count);
        }
        War.ModifyWarscore(ourAction, RealmSimManager.Instance.Variables.Data.WarScoreChangeFromBattle);
        RealmSimManager.Instance.AddLogText("Battle for " + BattleArea.Data.CityNameDisplay + " has ended! Result = " + Result.ToString());
        switch (Result)
        {
            // A home-team win changes no ownership.
            case BattleResult.HOME_TEAM_WIN:
                break;
            case BattleResult.AWAY_TEAM_WIN:
                Debug.Log("War.DefenderUnits.Count = " + War.DefenderUnits.Count);
                // The branch taken depends on whether the lost city was its ruler's seat.
                if (BattleArea.Data.Ruler.Seat == BattleArea.Data)
                {
                    //ouch you lost your seat
                    //need to find another
                    CityDetails newSeat = null;
                    // Picks the holding with the most current military resource; because the
                    // comparison is <=, a tie goes to the later holding.
                    float highestMilResource = -1;
                    for (int i = 0; i < BattleArea.Data.Ruler.Holdings.Count; i++)
                    {
                        if (highestMilResource <= BattleArea.Data.Ruler.Holdings[i].CityResources.GetResource(ResourceId.Military).ResourceCur)
                        {
                            highestMilResource = BattleArea.Data.Ruler.Holdings[i].CityResources.GetResource(ResourceId.Military).ResourceCur;
                            newSeat = BattleArea.Data.Ruler.Holdings[i];
                        }
                    }

                    // A fallback to the first holding in case the scan picked none.
                    if (newSeat == null && BattleArea.Data.Ruler.Holdings.Count > 0)
                    {
                        Debug.LogError("Lost a battle and couldnt find a new seat but we have another holding");
                        newSeat = BattleArea.Data.Ruler.Holdings[0];
                    }
                    if (newSeat != null)
                    {
                        // The chosen holding becomes the seat and leaves the holdings list, and
                        // the attacking house leader takes the lost city.
                        BattleArea.Data.Ruler.SetSeat(newSeat);
                        BattleArea.Data.Ruler.RemoveHolding(newSeat);
                        AttackingHouseLeader.AddHolding(BattleArea.Data);
                    }
                    else
                    {
                        // With no holdings left, a vassal leaves its faction, while a faction
                        // leader's loss ends the war and clears that ruler's seat.
                        if (BattleArea.Data.Ruler.IsFactionLeader == false)
                        {
                            BattleArea.Data.Ruler.Faction.OnVassalExit(BattleArea.Data.Ruler, false);
                        }
                        else
                        {
                            WarResult war_result = ourAction ? WarResult.SIDE_A_WON : WarResult.SIDE_B_WON;
                            War.EndWar(war_result, true);
                            BattleArea.Data.Ruler.SetSeat(null);
                        }
                        AttackingHouseLeader.AddHolding(BattleArea.Data);
                    }
                }
                else
                {
                    // A city that was not the seat goes from its ruler to the war's Attacker
                    // rather than to AttackingHouseLeader.
                    BattleArea.Data.Ruler.RemoveHolding(BattleArea.Data);
                    War.Attacker.AddHolding(BattleArea.Data);
                }
                break;
        }

        // The end-of-war check is skipped when the war has already finished or the battle ended
        // because of it.
        if (War.Result == WarResult.ACTIVE && Result != BattleResult.WAR_ENDED)
        {
            War.CheckForEndOfWar();
        }
        if (mOverheadText.TryGetComponent<BattleOverheadText>(out BattleOverheadText battleOverheadText))
        {
            battleOverheadText.UpdateBattleResults();
        }
    }

    /// <summary>
    /// Hover on an active battle is ignored, so lines appear only for ended battles.
    /// </summary>
    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Result == BattleResult.ACTIVE)
        {
            return;
        }
        ShowLines = true;
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Result == BattleResult.ACTIVE)
        {
            return;
        }
        ShowLines = false;
        base.OnPointerExit(eventData);
    }

    public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (Result == BattleResult.ACTIVE)
        {
            return;
        }
        // Travel starts only when the map is loaded, the destination is clickable and the player
        // is not already travelling.
        if (WorldInfo.Instance.WorldMap.WorldMapIsLoaded && CanClickToTravelTo && mMap.IsTraveling == false && Result != BattleResult.ACTIVE)
        {
            // The handler subscribed here is removed in FinishedSearchingPath, so it runs once per
            // click.
            EventManager.Instance.OnPathfindingComplete += FinishedSearchingPath;

            // Every destination except this one is moved under "DisabledNodes" while the graph is
            // scanned and the path searched; parents are recorded first so they can be put back.
            TravelDestinationObj[] allDestinations = movedDestinations = FindObjectsOfType<TravelDestinationObj>();
            oldParent = new List<Transform>();
            Transform parentToMoveTo = GameObject.Find("DisabledNodes").transform;
            for (int i = 0; i < allDestinations.Length; i++)
            {
                oldParent.Add(allDestinations[i].transform.parent);
                if (allDestinations[i] != this)
                {
                    allDestinations[i].transform.SetParent(parentToMoveTo, true);
                }
            }

            if (mOverheadText != null)
            {
                Destroy(mOverheadText.gameObject);
            }

            // StartTravel to this destination
            Vector3 newTargetPos = transform.position;
            // The "TargetPos" marker is moved here before scanning, and the player's path
            // component is then told to search and given this object as its destination.
            GameObject.Find("TargetPos").transform.position = newTargetPos;
            GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
            WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
            WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().Destination = this;
        }
    }

    /// <summary>
    /// Runs when pathfinding completes: shows the travel popup, unsubscribes, then returns each
    /// moved destination to its recorded parent by index.
    /// </summary>
    private void FinishedSearchingPath()
    {
        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().ShowDungeonTravelPop("where a battle took place", this);
        EventManager.Instance.OnPathfindingComplete -= FinishedSearchingPath;

        TravelDestinationObj[] allDestinations = movedDestinations;
        for (int i = 0; i < allDestinations.Length; i++)
        {
            if (allDestinations[i] != this)
            {
                allDestinations[i].transform.SetParent(oldParent[i], true);
            }
        }
    }
    /// <summary>
    /// Passes both house names to dialogue as $BattleAttacker and $BattleDefender, plays the
    /// old-battlefield scene, then removes this battle from the war's list and destroys it.
    /// </summary>
    public void ArrivedAtBattlefield()
    {
        QuestAndDialogueLoader.Instance.SetVariable("$BattleAttacker", new Value(AttackingHouseLeader.HouseNameDisplay));
        QuestAndDialogueLoader.Instance.SetVariable("$BattleDefender", new Value(BattleArea.Data.Ruler.HouseNameDisplay));
        ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ENTER_OLD_BATTLEFIELD);
        War.Battles.Remove(this);
        Destroy(gameObject);

    }
    /// <summary>
    /// Entering a battle marker counts as arriving at the battlefield.
    /// </summary>
    public override void AttemptToEnter()
    {
        ArrivedAtBattlefield();
    }
}
