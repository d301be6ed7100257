/*
 * Keeps the world calendar and drives the daily world simulation on the overworld map. Travel
 * becomes days: while a sim is running, Update calls RunSimulation, which adds up the guild's map
 * movement and asks RealmSimManager to simulate a day whenever a day's worth of distance is
 * covered. AdvanceDay rolls the date and runs the monthly, yearly, recruit-shuffle and
 * regional-event work. Regional events live per city id in ActiveRegionalWorldEvents and move into
 * PastRegionalWorldEvents when they end. Initialize should run after the date is settled by Awake
 * or LoadData, and SaveData and LoadData must keep the same field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WorldInfo : MonoBehaviour
{
    /// <summary>
    /// Indexed by CurrentMonth - 1, so its four entries cover months 1 to 4 in order.
    /// </summary>
    public static string[] MONTH_NAMES = { "Sunspell", "Harvestmoon", "Frostfell", "Spring" };

    /// <summary>
    /// Ordinal suffix for each day of the month, indexed by CurrentDay - 1. Its 30 entries match
    /// DAYS_IN_MONTH, so day 18 reads "18th" and day 22 reads "22nd".
    /// </summary>
    public static string[] DAY_ENDING = { "st", "nd", "rd", "th", "th", "th", "th", "th", "th", "th",
        "th", "th", "th", "th", "th", "th", "th", "th", "th", "th", "st", "nd", "rd", "th", "th", "th",
        "th", "th", "th", "th" };

    public const int DAYS_IN_MONTH = 30;
    public const int MONTHS_IN_YEAR = 4;
    /// <summary>
    /// Equals DAYS_IN_MONTH times MONTHS_IN_YEAR (30 x 4); the day count and the age math rely on
    /// the three staying consistent.
    /// </summary>
    public const int DAYS_IN_YEAR = 120;

    /// <summary>
    /// Set by Update while Ctrl and F5 are held on the world map with Boot.ALLOW_DEBUG on, and
    /// cleared on any such frame where they are not.
    /// </summary>
    public static bool IS_DEBUG_SIMMING = false;

    private static WorldInfo _instance;

    /// <summary>
    /// Only checks the cached field, so it reports false until Instance has been read once and
    /// found an object, even if a WorldInfo is already in the scene.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }

    [SerializeField]
    public Transform PlayerMapIconTransform = null;

    [SerializeField]
    public WorldMap WorldMap = null;

    /// <summary>
    /// Indexed as [0] month (1 to 4), [1] day (1 to 30), [2] year. mCurDaySinceStartOfTime is
    /// derived from it and must be recomputed after any direct change.
    /// </summary>
    private int[] CurrentDate = new int[3] { 1, 18, 386 }; // Month, Day, Year 

    /// <summary>
    /// Updated by StopSim when a running sim stops.
    /// </summary>
    private int[] LastSimDate = new int[3] { 1, 18, 386 }; // Month, Day, Year
    /// <summary>
    /// Absolute day number on or after which AdvanceDay starts another recruit shuffle; zero makes
    /// the next day trigger one.
    /// </summary>
    private int NextDayToShuffleRecruits = 0;
    /// <summary>
    /// Day number when play began, used by TotalDaysPlayed; set in Awake and overwritten by
    /// LoadData.
    /// </summary>
    public int InitialStartDay = 0;
    /// <summary>
    /// Days since year 0, built from CurrentDate by UpdateCurDaySinceStartOfTime; it is never
    /// saved, only rebuilt.
    /// </summary>
    private int mCurDaySinceStartOfTime = 0;
    private bool mSimulationRunning = false;
    private bool IsDebugSimming = false;
    /// <summary>
    /// Guards ShuffleRecruits so two overlapping runs don't both move recruits.
    /// </summary>
    private bool IsShufflingRecruits = false;

    /// <summary>
    /// Lazily finds the scene's WorldInfo on first access and caches it.
    /// </summary>
    public static WorldInfo Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(WorldInfo)) as WorldInfo;
            }

            return _instance;
        }
    }

    /// <summary>
    /// -1 means no event is scheduled, which keeps AdvanceDay from spawning regional events until
    /// Initialize or LoadData sets a day.
    /// </summary>
    private int mNextRegionalWorldEventDay = -1;

    /// <summary>
    /// Keyed by city UniqueId; each list holds that city's running events.
    /// </summary>
    public Dictionary<string, List<RegionalWorldEvent>> ActiveRegionalWorldEvents = new Dictionary<string, List<RegionalWorldEvent>>();

    /// <summary>
    /// Keyed by the ended event's LocationId; entries are added as events expire.
    /// </summary>
    public Dictionary<string, List<RegionalWorldEvent>> PastRegionalWorldEvents = new Dictionary<string, List<RegionalWorldEvent>>();
    public List<TravelPathNode> NodesWithPotentialEvents = new List<TravelPathNode>();

    public int CurrentYear
    {
        get { return CurrentDate[2]; }
    }

    public int CurrentMonth
    {
        get { return CurrentDate[0]; }
    }

    public int CurrentDay
    {
        get { return CurrentDate[1]; }
    }

    public int CurrentDaySinceStartOfTime
    {
        get { return mCurDaySinceStartOfTime; }
    }

    /// <summary>
    /// Age in whole years from a birthday given as an absolute day number. With current day 46337
    /// and a birthday of 46000 the gap is 337 days, 337 / 120 = 2.8, floored to 2; a birthday in
    /// the future gives a negative age.
    /// </summary>
    public int GetCurrentAgeFromBirthday(int daysSinceStart)
    {
        int diff = CurrentDaySinceStartOfTime - daysSinceStart;
        int numDays = diff;
        return Mathf.FloorToInt(numDays / (float)DAYS_IN_YEAR);
    }

    public void DebugResetYear()
    {
        CurrentDate = new int[3] { 1, 1, 1200 };
        LastSimDate = new int[3] { 1, 1, 1200 };
    }

    /// <summary>
    /// Calendar-based age: subtracts years, then takes one off if this year's month and day have
    /// not been reached yet. Today 1/18/386 and birthday 2/5/380 gives 6, the month difference is
    /// -1, so the result is 5.
    /// </summary>
    public int GetCurrentAgeFromBirthday(int day, int month, int year)
    {
        int age = CurrentYear - year;
        int monthDiff = CurrentMonth - month;
        int dayDiff = CurrentDay - day;

        if (monthDiff < 0 || (monthDiff == 0 && dayDiff < 0))
        {
            age--;
        }

        return age;
    }

    public bool IsSimRunning
    {
        get { return mSimulationRunning; }
    }

    private TravelDestinationObj mDestinationNode = null;

    /// <summary>
    /// Resolves lazily through UpdateCurrentDestinationNode, which can recover a node whose name
    /// LoadData stored before the matching scene object could be found.
    /// </summary>
    public TravelDestinationObj DestinationNode
    {
        get
        {
            if (mDestinationNode == null)
            {
                UpdateCurrentDestinationNode(null);
            }
            return mDestinationNode;
        }
    }

    /// <summary>
    /// A non-null argument becomes the destination. With null, a pending saved name is looked up
    /// once among scene TravelDestinationObj objects by GameObject name and then cleared, whether
    /// or not a match was found. CurrentlyTravelingTo is then synced to the node's Name, and the
    /// map UI is refreshed if it exists.
    /// </summary>
    public void UpdateCurrentDestinationNode(TravelDestinationObj destination)
    {
        if (destination != null)
        {
            mDestinationNode = destination;
        }
        else if (mDestinationNode == null && mDestinationNodeName != "")
        {
            var allDest = GameObject.FindObjectsOfType<TravelDestinationObj>();
            mDestinationNode = allDest.FirstOrDefault(d => d.name == mDestinationNodeName);
            mDestinationNodeName = "";
        }

        if (mDestinationNode != null)
        {
            CurrentlyTravelingTo = mDestinationNode.Name;
        }
        else
        {
            CurrentlyTravelingTo = "";
        }

        var mapUi = GameObject.Find("Canvas/MapUi");
        if (mapUi != null)
        {
            mapUi.GetComponent<WorldMapCanvasUi>().UpdateUiInfo();
        }
    }

    private void SetNextWorldEventDay()
    {
        // We add some random days so we aren't jamming events home at the same time each month.
        int daysToAdd = UnityEngine.Random.Range((int)30 - 2, (int)30 + 5);
        // Random.Range with ints excludes the upper bound, so the next event lands 28 to 34 days
        // after today.
        mNextRegionalWorldEventDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + daysToAdd;
    }

    /// <summary>
    /// Builds the day count from the default date first, because the three war timers and
    /// InitialStartDay are all measured from it. Each war timer is set 120 to 479 days ahead, since
    /// Range(120, 480) excludes the top value.
    /// </summary>
    public void Awake()
    {
        UpdateCurDaySinceStartOfTime();

        SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed = CurrentDaySinceStartOfTime + UnityEngine.Random.Range((int)(DAYS_IN_YEAR * 1f), (int)(DAYS_IN_YEAR * 4f));
        SimHouseDataManager.Instance.NextDayOfEconomicWarAllowed = CurrentDaySinceStartOfTime + UnityEngine.Random.Range((int)(DAYS_IN_YEAR * 1f), (int)(DAYS_IN_YEAR * 4f));
        SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed = CurrentDaySinceStartOfTime + UnityEngine.Random.Range((int)(DAYS_IN_YEAR * 1f), (int)(DAYS_IN_YEAR * 4f));

        WorldInfo.Instance.InitialStartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        GuildManager.Instance.AddHistoricalEvent(GuildManager.Instance.GuildName + " was founded and their journey began.");
    }

    /// <summary>
    /// Starts the recruit and regional-event timers from the current day, so it belongs after the
    /// date is settled. The first shuffle runs right away through the coroutine, and the next is 20
    /// to 34 days out.
    /// </summary>
    public void Initialize()
    {
        NextDayToShuffleRecruits = CurrentDaySinceStartOfTime + UnityEngine.Random.Range(20, 35);
        StartCoroutine(ShuffleRecruits());

        SetNextWorldEventDay();

        RefreshUiInfo();
    }

    /// <summary>
    /// Returns the stored list itself, so changes made by the caller change world state. A city
    /// with no entry gets a fresh empty list that is not stored.
    /// </summary>
    public List<RegionalWorldEvent> GetActiveRegionalEvents(string cityId)
    {
        List<RegionalWorldEvent> events = new List<RegionalWorldEvent>();
        if (ActiveRegionalWorldEvents.TryGetValue(cityId, out events))
        {
            return events;
        }

        return new List<RegionalWorldEvent>();
    }

    /// <summary>
    /// Collects the distinct mission types from all of the city's active events in first-seen
    /// order; an empty cityId yields an empty list.
    /// </summary>
    public List<WorldEventsMissionsGeneratedEnum> GetEventRelatedMissionsToRegion(string cityId)
    {
        List<WorldEventsMissionsGeneratedEnum> generatedMissions = new List<WorldEventsMissionsGeneratedEnum>();

        if (cityId != "")
        {
            var events = GetActiveRegionalEvents(cityId);
            foreach (var e in events)
            {
                var generated = e.EventData.GeneratedMissionTypes;
                foreach (var g in generated)
                {
                    if (!generatedMissions.Contains(g))
                    {
                        generatedMissions.Add(g);
                    }
                }
            }
        }

        return generatedMissions;
    }

    public void ClearDestination()
    {
        mDestinationNode = null;
    }

    public List<HistoricalEvent> GetWorldHistoricalEventsBetweenDates(int endDay, int endMonth, int endYear, int startDay, int startMonth, int startYear, HistoricalImportance importance)
    {
        List<HistoricalEvent> results = new List<HistoricalEvent>();
        foreach (var history in mHistoryList)
        {
            if (history.Importance == importance)
            {
                results.Add(history);
            }
        }

        return results;
    }

    public List<HistoricalEvent> GetLocalHistoricalEventsBetweenDates(string city, int endDay, int endMonth, int endYear, int startDay, int startMonth, int startYear, HistoricalImportance importance)
    {
        List<HistoricalEvent> results = new List<HistoricalEvent>();
        foreach (var history in mHistoryList)
        {
            if (history.City == city && history.Importance == importance)
            {
                results.Add(history);
            }
        }

        return results;
    }

    private List<HistoricalEvent> mHistoryList = new List<HistoricalEvent>();

    /// <summary>
    /// Display name of the current destination, kept in step by UpdateCurrentDestinationNode and
    /// StartSim.
    /// </summary>
    public string CurrentlyTravelingTo = "";

    /// <summary>
    /// Sets the destination directly and marks the sim running. Update then calls RunSimulation
    /// every world-map frame until StopSim.
    /// </summary>
    public void StartSim(TravelDestinationObj destination)
    {
        mDestinationNode = destination;
        mSimulationRunning = true;
       
        WorldMap.StartSim();

        CurrentlyTravelingTo = destination != null ? destination.Name : "";

        var mapUi = GameObject.Find("Canvas/MapUi");
        if (mapUi != null)
        {
            mapUi.GetComponent<WorldMapCanvasUi>().OnStartSim();
        }
    }

    /// <summary>
    /// Saves the stop date only when a sim was actually running, but always resets the time scale,
    /// halts map travel and raises the forced-stop event, so calling it while already stopped is
    /// harmless.
    /// </summary>
    public void StopSim()
    {
        if (mSimulationRunning)
        {
            LastSimDate[2] = CurrentYear;
            LastSimDate[0] = CurrentMonth;
            LastSimDate[1] = CurrentDay;
            mSimulationRunning = false;
        }

        Time.timeScale = 1;
        WorldMap.StopWorldMapTravel();

        EventManager.Instance.TriggerForceWorldSimStopped();

        var MapUi = GameObject.Find("Canvas/MapUi");
        if (MapUi != null)
        {
            MapUi.GetComponent<WorldMapCanvasUi>().UpdateUiInfo();
        }
    }

    /// <summary>
    /// Spawns the resting popup. Its confirm callback spawns the days-pass animation under the
    /// object tagged Canvas, hands it the number of days chosen in the popup, then shuts the popup
    /// down. The guild's daily upkeep cost is passed to the popup along with the callback.
    /// </summary>
    public void StartCamping()
    {
        GameObject popupObj = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Popup/RestingPopup.prefab"),
                                                                new Vector2(0.0f, 0.0f), Quaternion.identity);
        RestingPopup popup = popupObj.GetComponent<RestingPopup>();

        popup.SetText(true, () =>
        {
            var anim = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/DaysPassAnim/DaysPassAnim.prefab", BundleEnum.Prefabs), Vector3.zero, Quaternion.identity);
            anim.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
            anim.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
            anim.GetComponent<DaysPassAnim>().ShowAnimAndSimDays(popup.GetDaysToRest());

            popup.Shutdown();
        }
        , GuildManager.Instance.GetDailyUpkeepCost());

        popupObj.transform.SetParent(GameObject.Find("Canvas").transform, false);
        popup.Show(true);
    }

    public void ResumeTravel()
    {
    }

    private void OnResumeTravel()
    {
        RealmSimManager.Instance.TravelToDestination(mDestinationNode);
    }

    /// <summary>
    /// Runs only on the world map. With Boot.ALLOW_DEBUG on, F5 simulates one day, holding Ctrl+F5
    /// simulates one day per frame, and F6 adds 1000 gold. Outside a sim, the time scale is reset
    /// to 1 each frame.
    /// </summary>
    private void Update()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            if (Boot.ALLOW_DEBUG)
            {
                if (Keyboard.current.f5Key.wasPressedThisFrame)
                {
                    RealmSimManager.Instance.SimulateDay();
                }

                if (Keyboard.current.f5Key.isPressed && Keyboard.current.ctrlKey.isPressed)
                {
                    IS_DEBUG_SIMMING = true;
                    RealmSimManager.Instance.SimulateDay();
                }
                else
                {
                    IS_DEBUG_SIMMING = false;
                }

                if (Keyboard.current.f6Key.wasPressedThisFrame)
                {
                    GuildManager.Instance.ModifyGold(1000, GuildManager.GoldOriginType.MiscIncome);
                }
            }

            if (mSimulationRunning)
            {
                RunSimulation();
            }
            else
            {
                Time.timeScale = 1.0f;
            }
        }
    }

    public void DebugAdvanceDay()
    {
        RealmSimManager.Instance.SimulateDay();
    }

    /// <summary>
    /// Days since year 0: year x 120 plus (month - 1) x 30 plus (day - 1). For 1/18/386 that is
    /// 46320 + 0 + 17 = 46337.
    /// </summary>
    private void UpdateCurDaySinceStartOfTime()
    {
        mCurDaySinceStartOfTime = (CurrentYear * DAYS_IN_YEAR) + ((CurrentMonth - 1) * DAYS_IN_MONTH) + ((CurrentDay - 1));
    }

    /// <summary>
    /// The date rolls and the day count is rebuilt before any timer is compared, so every check
    /// below sees the new day.
    /// </summary>
    public void AdvanceDay()
    {
        CurrentDate[1]++;
        bool advanceMonth = false;
        // Day 31 wraps to day 1 of the next month, and month 5 wraps to month 1 of the next year,
        // so 30/4/386 becomes 1/1/387 with advanceMonth set.
        if (CurrentDay > DAYS_IN_MONTH)
        {
            CurrentDate[1] = 1;
            CurrentDate[0]++;
            if (CurrentMonth > MONTHS_IN_YEAR)
            {
                CurrentDate[0] = 1;
                CurrentDate[2]++;
            }

            advanceMonth = true;
        }

        UpdateCurDaySinceStartOfTime();



        // Monthly work runs as a coroutine, one house per frame, so it finishes after this method
        // returns.
        if (advanceMonth)
        {
            GuildManager.Instance.AdvanceMonth();
            StartCoroutine(_DoMonthlyWorldUpdateLogicOverTime());
        }

        // Day 1 of month 1 is reached only right after a year rollover, so this fires once per
        // year, ahead of the end-of-month trigger below.
        if (CurrentDay == 1 && CurrentMonth == 1)
        {
            EventManager.Instance.TriggerEndOfYear();

            SimHouseDataManager.Instance.UpdateDiplomacyOpinions();

            StartCoroutine(_DoYearlyWorldUpdateLogicOverTime());
        }

        if (CurrentDay == 1)
        {
            EventManager.Instance.TriggerEndOfMonth();
        }

        // Uses >= rather than == so a shuffle still fires when the target day has already passed,
        // for example after DisbandedLevies set it to 0.
        if (CurrentDaySinceStartOfTime >= NextDayToShuffleRecruits)
        {
            NextDayToShuffleRecruits = CurrentDaySinceStartOfTime + UnityEngine.Random.Range(20, 35);
            StartCoroutine(ShuffleRecruits());
        }

        if (CurrentDaySinceStartOfTime >= mNextRegionalWorldEventDay && mNextRegionalWorldEventDay != -1)
        {
            SetNextWorldEventDay();
            AssignEventToRandomRegion();
        }

        // The index loop rereads Count on every step, and RemoveAt(i--) steps back after a removal
        // so the event that slides into place is not skipped.
        foreach (var cityEvents in ActiveRegionalWorldEvents.Values)
        {
            for (int i = 0; i < cityEvents.Count; i++)
            {
                var worldEvent = cityEvents[i];
                worldEvent.AdvanceDay();
                if (!worldEvent.IsActive)
                {
                    if (!PastRegionalWorldEvents.ContainsKey(worldEvent.LocationId))
                    {
                        PastRegionalWorldEvents[worldEvent.LocationId] = new List<RegionalWorldEvent>();
                    }

                    // RegionalWorldEventEnum.Count marks an event with no follow-up.
                    // Random.Range(0, 100) yields 0 to 99, so with ChanceOfNextEvent 0.25 any roll
                    // from 0 through 25 chains the next event.
                    if (worldEvent.EventData.NextEvent != RegionalWorldEventEnum.Count && UnityEngine.Random.Range(0, 100) <= (worldEvent.EventData.ChanceOfNextEvent * 100))
                    {
                        AddRegionalEvent(worldEvent.EventData.NextEvent, worldEvent.Location);
                    }

                    PastRegionalWorldEvents[worldEvent.LocationId].Add(worldEvent);

                    cityEvents.RemoveAt(i--);
                    worldEvent.Location.stageObject.RefreshOverheadTextAndGraphics();
                }
            }
        }

        // The other managers and the new-day listeners run only after the regional events have
        // been advanced for the day.
        DynamicDialogueManager.Instance.AdvanceDay();
        GuildManager.Instance.AdvanceDay();

        EventManager.Instance.TriggerNewDayPassed();

        RefreshUiInfo();
    }

    /// <summary>
    /// Counts as prologue while the world map restricts travel to a non-empty list of allowed
    /// destinations.
    /// </summary>
    public bool IsInPrologue()
    {
        return WorldMap.DestinationsAllowedTravel.Count > 0;
    }

    /// <summary>
    /// Picks a city with fewer than 3 active events. On a roll of 80 to 99 (20%), outside the
    /// prologue and without ThrivingTrade, only Famine or Sickness can be chosen. Otherwise the
    /// weighted list gives EncroachingWildlife 3 of 7 chances, and ThrivingTrade removes Famine
    /// from it.
    /// </summary>
    private void AssignEventToRandomRegion()
    {
        List<RegionalWorldEventEnum> possibleEvents = new List<RegionalWorldEventEnum>();

        var city = RealmSimManager.Instance.GetRandomCityLessThanNumEvents(3);

        bool hasThrivingTrade = false;
        var activeEvents = GetActiveRegionalEvents(city.UniqueId);
        var existingTrade = activeEvents.Find(c => c.EventData.EventId == RegionalWorldEventEnum.ThrivingTrade);
        if (existingTrade != null)
        {
            hasThrivingTrade = true;
        }

        if (UnityEngine.Random.Range(0, 100) >= 80 && !hasThrivingTrade && !IsInPrologue())
        {
            possibleEvents = new List<RegionalWorldEventEnum>() { RegionalWorldEventEnum.Famine, RegionalWorldEventEnum.Sickness };
        }
        else
        {
            possibleEvents = new List<RegionalWorldEventEnum>() { RegionalWorldEventEnum.Earthquakes, RegionalWorldEventEnum.EncroachingWildlife, RegionalWorldEventEnum.EncroachingWildlife, RegionalWorldEventEnum.EncroachingWildlife,
                                                                    RegionalWorldEventEnum.Famine, RegionalWorldEventEnum.Monsoon, RegionalWorldEventEnum.Wildfires };

            if (hasThrivingTrade)
            {
                possibleEvents.Remove(RegionalWorldEventEnum.Famine);
            }
        }

        // Drops events the city excludes; the i-- step keeps the index on the item that slid into
        // place.
        for (int i = 0; i < possibleEvents.Count; i++)
        {
            if (city.ExcludedEvents.Contains(possibleEvents[i]))
            {
                possibleEvents.RemoveAt(i--);
            }
        }

        // If every candidate was excluded, nothing is added. The chosen event replaces any running
        // copy through the two-argument overload.
        if (possibleEvents.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, possibleEvents.Count);
            var selectedEvent = possibleEvents[random];
            AddRegionalEvent(selectedEvent, city);
        }
    }

    /// <summary>
    /// Defaults replaceIfExists to true, so adding an event that is already running restarts it.
    /// </summary>
    public void AddRegionalEvent(RegionalWorldEventEnum id, CityDetails city)
    {
        AddRegionalEvent(id, city, true);
    }


    /// <summary>
    /// The city's list is created before the exclusion check, so an excluded event still leaves an
    /// empty entry that SaveData writes. Without replace, an already running event with the same id
    /// makes the call a no-op.
    /// </summary>
    public void AddRegionalEvent(RegionalWorldEventEnum id, CityDetails city, bool replaceIfExists)
    {
        if (!ActiveRegionalWorldEvents.ContainsKey(city.UniqueId))
        {
            ActiveRegionalWorldEvents[city.UniqueId] = new List<RegionalWorldEvent>();
        }
        
        if (city.ExcludedEvents.Contains(id))
        {
            return;
        }

        if (replaceIfExists)
        {
            RemoveRegionalEvent(id, city);
        }
        else
        {
            var existing = ActiveRegionalWorldEvents[city.UniqueId].FirstOrDefault(c => c.EventData.EventId == id);
            if (existing != null)
            {
                return;
            }
        }

        var newEvent = new RegionalWorldEvent(id, city);
        // A destroyed city only accepts events whose data allows it; any other event is dropped
        // without notice.
        if (!(city.Status == CityStatus.DESTROYED && !newEvent.EventData.AllowDuringDestroyedRegion))
        {
            ActiveRegionalWorldEvents[newEvent.LocationId].Add(newEvent);

            var activatedEvents = newEvent.EventData.EventId;
            switch (activatedEvents)
            {
                case RegionalWorldEventEnum.DisbandedLevies:
                    {
                        // Zero makes the next AdvanceDay's >= check start a recruit shuffle.
                        NextDayToShuffleRecruits = 0;
                        break;
                    }
            }

            // Events that affect trade goods force the city's stock to be rebuilt immediately.
            if (newEvent.EventData.TradeGoodsEffects.Count > 0)
            {
                city.RepopulateItemsInStock();
            }
        }
    }

    /// <summary>
    /// Removes only the first active event with that id and refreshes the city's overhead display;
    /// does nothing if the city has no such event.
    /// </summary>
    public void RemoveRegionalEvent(RegionalWorldEventEnum id, CityDetails city)
    {
        List<RegionalWorldEvent> activeRegionEvents;
        if (ActiveRegionalWorldEvents.TryGetValue(city.UniqueId, out activeRegionEvents))
        {
            var theEvent = activeRegionEvents.Find(c => c.EventData.EventId == id);
            if (theEvent != null)
            {
                ActiveRegionalWorldEvents[city.UniqueId].Remove(theEvent);
                city.stageObject.RefreshOverheadTextAndGraphics();
            }
        }
    }

    /// <summary>
    /// Waits in 5-second steps until the world map is active. The flag makes a run that starts
    /// while another is active finish without changes. Each city then passes 0 to 2 recruits from
    /// the front of its list to random cities from GetNearbyCities(1000), yielding one frame per
    /// city.
    /// </summary>
    IEnumerator ShuffleRecruits()
    {
        while (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
        {
            yield return new WaitForSeconds(5);
        }

        if (!IsShufflingRecruits)
        {
            IsShufflingRecruits = true;
            var cities = RealmSimManager.Instance.GetCitiesInRandomOrder();

            int numDefaultRecruits = RealmSimManager.Instance.Variables.Data.DefaultRecruitsPerCity;

            for (int i = 0; i < cities.Count; i++)
            {
                var city = cities[i];
                var nearbyCities = city.GetNearbyCities(1000);
                if (nearbyCities.Count > 0)
                {
                    int numToTransfer = UnityEngine.Random.Range(0, 3);
                    for (int j = 0; j < numToTransfer; j++)
                    {
                        if (city.PotentialRecruits.Count == 0)
                        {
                            break;
                        }

                        var transferCity = nearbyCities[UnityEngine.Random.Range(0, nearbyCities.Count)].City;
                        var transferred = city.PotentialRecruits[0];
                        city.PotentialRecruits.RemoveAt(0);
                        transferCity.PotentialRecruits.Add(transferred);
                    }
                }

                #region Event effect

                // NoRecruitsAvailable skips the top-up but still allows the transfers above.
                if (!GuildManager.Instance.GetHasEventEffect(WorldEventEffectsEnum.NoRecruitsAvailable))
                {
                    float bonusAmount = GuildManager.Instance.GetTotalValueModifierFromRegionalEventEffect(WorldEventEffectsEnum.RecruitQuantity);

                    // Tops the city up to the default plus the guild extra plus the event bonus.
                    // Default 4, extra 1, bonus 0 and 3 present gives 2 more, for 5; a city
                    // already at or over the target gets none.
                    int newAmount = numDefaultRecruits + GuildManager.Instance.ExtraPossibleRecruits - city.PotentialRecruits.Count + (int)bonusAmount;

                    if (newAmount > 0)
                    {
                        city.AddPotentialRecruits(newAmount);
                    }
                }

                #endregion

                yield return null;
            }

            // The second pass caps every city at 6 recruits, dropping entries from the front of
            // the list.
            for (int i = 0; i < cities.Count; i++)
            {
                var city = cities[i];
                while (city.PotentialRecruits.Count > 6)
                {
                    city.PotentialRecruits.RemoveAt(0);
                }
                yield return null;
            }

            IsShufflingRecruits = false;
        }
    }

    private void DebugEndOfYear()
    {
        var houses = SimHouseDataManager.Instance.GetActiveHouses();
        foreach (var house in houses)
        {
            Debug.Log("House " + house.HouseNameDisplay + " | Wealth = " + house.Seat.CityResources.GetResource(ResourceId.Wealth));
            Debug.Log("House " + house.HouseNameDisplay + " | Food = " + house.Seat.CityResources.GetResource(ResourceId.Grain).ResourceCur);
            Debug.Log("House " + house.HouseNameDisplay + " | Stone = " + house.Seat.CityResources.GetResource(ResourceId.Stone).ResourceCur);
            Debug.Log("House " + house.HouseNameDisplay + " | Iron = " + house.Seat.CityResources.GetResource(ResourceId.Iron).ResourceCur);
            Debug.Log("House " + house.HouseNameDisplay + " | Wood = " + house.Seat.CityResources.GetResource(ResourceId.Wood).ResourceCur);
            Debug.Log("House " + house.HouseNameDisplay + "'s Seat (" + house.Seat.CityNameDisplay + ") Rep = " + house.Seat.ReputationWithRulers.Rep);
        }
    }

    private Vector2 mLastPlayerPos = Vector2.zero;
    private float mPlayerMovementLength = 0.0f;

    private float mPlayerMovementLengthTotal = 0.0f;

    /// <summary>
    /// Movement is accumulated, and when it reaches a day's travel distance that distance is
    /// subtracted and one day is simulated, so the remainder carries over. With 10 per day and 23
    /// built up, one day is simulated and 13 remains for the next frame.
    /// </summary>
    public void RunSimulation()
    {
        // Vector2.zero means "not yet set", so the first frame measures no movement.
        if (mLastPlayerPos == Vector2.zero)
        {
            mLastPlayerPos = GuildManager.Instance.GuildWorldMapLocation;
        }

        var distanceTraveled = (mLastPlayerPos - new Vector2(GuildManager.Instance.GuildWorldMapLocation.x, GuildManager.Instance.GuildWorldMapLocation.y)).magnitude;
        mPlayerMovementLength += distanceTraveled;
        GuildManager.Instance.DistanceTraveled += distanceTraveled;

        var travelLength = GuildManager.Instance.Upgrades.GetDistanceWeCanTravelInDay();
        if (mPlayerMovementLength >= travelLength)
        {
            mPlayerMovementLengthTotal += mPlayerMovementLength;
            mPlayerMovementLength -= travelLength;

            RealmSimManager.Instance.SimulateDay();
        }

        switch (GuildManager.Instance.WorldTravelSpeed)
        {
            case WorldTravelSpeedAugment.Normal:
                {
                    Time.timeScale = 1.0f;
                    break;
                }
            case WorldTravelSpeedAugment.Fast:
                {
                    Time.timeScale = 1.25f;
                    break;
                }
            case WorldTravelSpeedAugment.Extreme:
                {
                    Time.timeScale = 1.50f;
                    break;
                }
        }

        // The guild location is copied from the map icon only at the end, so the next frame's
        // distance measures the movement recorded here.
        mLastPlayerPos = GuildManager.Instance.GuildWorldMapLocation;
        GuildManager.Instance.UpdateWorldMapGuildLocation(WorldInfo.Instance.PlayerMapIconTransform.transform.position);
    }

    /// <summary>
    /// For day 18 of month 2, year 386, this gives the autumn icon, with "18th", "Harvestmoon" and
    /// "386" filled into the localized "tio_DateString" template.
    /// </summary>
    public string GetDateString()
    {
        string monthName = MONTH_NAMES[CurrentMonth - 1];
        string dayNum = CurrentDay.ToString() + DAY_ENDING[CurrentDay - 1];
        string dateIcon = "";
        switch (CurrentMonth)
        {
            case 1:
                dateIcon = Utility.DateIconSummer;
                break;
            case 2:
                dateIcon = Utility.DateIconAutumn;
                break;
            case 3:
                dateIcon = Utility.DateIconWinter;
                break;
            // Month 4, and any other value, falls through to the spring icon.
            default:
                dateIcon = Utility.DateIconSpring;
                break;
        }

        return dateIcon + " " + I2.Loc.LocalizationManager.GetTranslation("tio_DateString", dayNum, monthName, CurrentYear.ToString());
    }

    /// <summary>
    /// Adds one so the starting day itself counts: on the first day this is 1.
    /// </summary>
    public float TotalDaysPlayed
    {
        get
        {
            return CurrentDaySinceStartOfTime - InitialStartDay + 1;
        }
    }

    public string GetDateStringSimple()
    {
        return CurrentMonth + "/" + CurrentDay + "/" + CurrentYear;
    }

    /// <summary>
    /// Once a month, negative guild reputation with each house rises by 1. Positive reputation
    /// falls by 2 if the guild has not assisted that house for at least 120 days. Handles one house
    /// per frame.
    /// </summary>
    IEnumerator _DoMonthlyWorldUpdateLogicOverTime()
    {
        foreach (var house in SimHouseDataManager.Instance.Houses.Values)
        {
            if (house.GuildReputation.Reputation < 0)
            {
                house.GuildReputation.ModifyReputation(1);
            }
            else if (WorldInfo.Instance.CurrentDaySinceStartOfTime - house.GuildReputation.DayOfLastAssistance >= DAYS_IN_YEAR)
            {
                if (house.GuildReputation.Reputation > 0)
                {
                    house.GuildReputation.ModifyReputation(-2);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Once a year, each house with a seat and kingdom, and then each city, whose guild
    /// relationship is neutral and which has no existing bounty gets a medium realm bounty built
    /// from the guild roster.
    /// </summary>
    IEnumerator _DoYearlyWorldUpdateLogicOverTime()
    {
        foreach (var house in SimHouseDataManager.Instance.Houses.Values)
        {
            if (house.Seat != null && house.Seat.kingdom != null && house.GuildReputation.Status == RelationshipStatus.NEUTRAL
                && !RealmSimManager.Instance.BountiesManager.CheckIfBountyExists(house.UniqueHouseId))
            {
                RealmSimManager.Instance.BountiesManager.AddBounty(new List<BaseClass>(GuildManager.Instance.GetRoster()), BountySource.REALM, BountySeverity.MEDIUM, new List<Kingdom>() { house.Seat.kingdom }, "Placeholder bounty notice, enemy of House " + house.HouseNameDisplay, house.HouseNameDisplay);
            }
            yield return null;
        }

        foreach (var city in RealmSimManager.Instance.CitiesDictionary.Values)
        {
            if (city.CitizenReputationOfGuild.Status == RelationshipStatus.NEUTRAL && !RealmSimManager.Instance.BountiesManager.CheckIfBountyExists(city.UniqueId))
            {
                RealmSimManager.Instance.BountiesManager.AddBounty(new List<BaseClass>(GuildManager.Instance.GetRoster()), BountySource.REALM, BountySeverity.MEDIUM, new List<Kingdom>() { city.kingdom }, "Placeholder bounty notice, enemy of city " + city.CityNameDisplay, city.CityNameDisplay);
            }
            yield return null;
        }
    }

    /// <summary>
    /// In a dungeon, the location line shows the dungeon's LocationName followed by " - F2" on
    /// floor 2, and the resources line is blanked. Elsewhere, except during boot, the map UI
    /// refreshes.
    /// </summary>
    public void RefreshUiInfo()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            var tioDungeons = TioDungeons.Instance;
            if (tioDungeons != null)
            {
                TMPro.TextMeshProUGUI tmp = GameObject.Find("Canvas/WorldInfo/Info").GetComponent<TMPro.TextMeshProUGUI>();
                var location = TioDungeons.Instance.LocationName;
                if (tioDungeons.CurrentFloor > 0)
                {
                    location += " - F" + tioDungeons.CurrentFloor;
                }
                tmp.SetText(location);

                var tmp2 = GameObject.Find("Canvas/Resources/Info").GetComponent<TMPro.TextMeshProUGUI>();

                tmp2.SetText("");

                if (tioDungeons.WorldInfoUi != null)
                {
                    tioDungeons.WorldInfoUi.UpdateUiInfo();
                }
            }
        }
        else if (GameSceneManager.Instance.CurrentWorldState != WorldState.BOOTFLOW)
        {
            var mapUi = GameObject.Find("Canvas/MapUi");
            if (mapUi != null)
            {
                mapUi.GetComponent<WorldMapCanvasUi>().UpdateUiInfo();
            }
        }
    }

    /// <summary>
    /// The write order here is the save format, and LoadData reads the same values in the same
    /// order, so any change must be made in both. Date parts are written year, month, day, and the
    /// destination is stored by GameObject name, or "" for none.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(mNextRegionalWorldEventDay);

        // Active World Events
        {
            writer.Write(ActiveRegionalWorldEvents.Keys.Count);
            foreach (var collection in ActiveRegionalWorldEvents)
            {
                writer.Write(collection.Key);
                writer.Write(collection.Value.Count);
                foreach (var event_ in collection.Value)
                {
                    event_.SaveData(writer);
                }
            }
        }

        // Past World Events
        {
            writer.Write(PastRegionalWorldEvents.Keys.Count);
            foreach (var collection in PastRegionalWorldEvents)
            {
                writer.Write(collection.Key);
                writer.Write(collection.Value.Count);
                foreach (var event_ in collection.Value)
                {
                    event_.SaveData(writer);
                }
            }
        }

        writer.Write(NextDayToShuffleRecruits);

        writer.Write(CurrentYear);
        writer.Write(CurrentMonth);
        writer.Write(CurrentDay);

        if (mDestinationNode == null)
        {
            writer.Write("");
        }
        else
        {
            writer.Write(mDestinationNode.name);
        }

        writer.Write(InitialStartDay);

        WorldMap.SaveData(writer);
    }

    /// <summary>
    /// Rebuilds the event dictionaries from scratch. Each event is created empty with
    /// RegionalWorldEventEnum.Count and a null city, then filled by its own LoadData.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        ActiveRegionalWorldEvents = new Dictionary<string, List<RegionalWorldEvent>>();
        PastRegionalWorldEvents = new Dictionary<string, List<RegionalWorldEvent>>();

        mNextRegionalWorldEventDay = reader.Read<int>();

        // Active World Events
        {
            int numKeys = reader.Read<int>();
            for (int i = 0; i < numKeys; i++)
            {
                var key = reader.Read<string>();
                var events = reader.Read<int>();
                for (int j = 0; j < events; j++)
                {
                    RegionalWorldEvent worldEvent = new RegionalWorldEvent(RegionalWorldEventEnum.Count, null);
                    worldEvent.LoadData(reader);

                    if (!ActiveRegionalWorldEvents.ContainsKey(key))
                    {
                        ActiveRegionalWorldEvents[key] = new List<RegionalWorldEvent>();
                    }

                    ActiveRegionalWorldEvents[key].Add(worldEvent);
                }
            }
        }

        // Past World Events
        {
            int numKeys = reader.Read<int>();
            for (int i = 0; i < numKeys; i++)
            {
                var key = reader.Read<string>();
                var events = reader.Read<int>();
                for (int j = 0; j < events; j++)
                {
                    RegionalWorldEvent worldEvent = new RegionalWorldEvent(RegionalWorldEventEnum.Count, null);
                    worldEvent.LoadData(reader);

                    if (!PastRegionalWorldEvents.ContainsKey(key))
                    {
                        PastRegionalWorldEvents[key] = new List<RegionalWorldEvent>();
                    }

                    PastRegionalWorldEvents[key].Add(worldEvent);
                }
            }
        }

        NextDayToShuffleRecruits = reader.Read<int>();

        // Read back in the year, month, day order SaveData wrote.
        CurrentDate[2] = reader.Read<int>();
        CurrentDate[0] = reader.Read<int>();
        CurrentDate[1] = reader.Read<int>();

        // The name is also kept in mDestinationNodeName, so if the node is not in the scene yet,
        // DestinationNode can find it later.
        var destination = reader.Read<string>();
        if (destination != "")
        {
            var allDest = GameObject.FindObjectsOfType<TravelDestinationObj>();
            mDestinationNode = allDest.FirstOrDefault(d => d.name == destination);
            mDestinationNodeName = destination;
        }
        else
        {
            mDestinationNode = null;
        }

        InitialStartDay = reader.Read<int>();

        WorldMap.LoadData(reader);

        // The day count is derived rather than saved, so it must be rebuilt after the date is
        // restored.
        UpdateCurDaySinceStartOfTime();
    }

    /// <summary>
    /// Destination name left pending by a load, consumed by UpdateCurrentDestinationNode when
    /// mDestinationNode is null.
    /// </summary>
    string mDestinationNodeName = "";
}
