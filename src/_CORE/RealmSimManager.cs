/*
 * Builds and runs the world-map realm simulation as a scene singleton. Start creates the variables
 * and then runs the LoadData coroutine. That coroutine waits for dynamic data, then builds city
 * records from scene nodes and house data, creates five kingdoms, and wires counties, capitals,
 * factions, reputations and religion. It then reads or computes path distances between cities
 * before it initializes the other managers and sets WorldFinishedLoading. SimulateDay advances the
 * calendar, bounties, kingdoms, houses, wars, battles and the dragon in a fixed order. The query
 * helpers pick cities, wars and characters. SaveData and LoadData write and read the same sequence
 * of sections, so their order must stay matched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

public class RealmSimManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled lazily by the Instance getter.
    /// </summary>
    private static RealmSimManager _instance;
    public static RealmSimManager Instance
    {
        get
        {
            // The first read searches the scene and caches the result; if no RealmSimManager
            // exists, the getter keeps returning null and searches again on every read.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RealmSimManager)) as RealmSimManager;
            }
            return _instance;
        }
    }

    public RealmSimVariables Variables;

    /// <summary>
    /// Assigned in Start; SimulateDay calls AdvanceDay on it, so it must not run before Start has
    /// set this field.
    /// </summary>
    private WorldInfo RealmCalendar;


    /// <summary>
    /// Keyed by city id; the lookups in the LoadData coroutine lower-case ids before indexing, and
    /// the indexer throws for an id that has no entry.
    /// </summary>
    public Dictionary<string, CityDetails> CitiesDictionary = new Dictionary<string, CityDetails>();
    /// <summary>
    /// Filled in the LoadData coroutine in the order the houses and their default-city lists are
    /// read; the random pickers, save/load and distance setup all iterate it.
    /// </summary>
    private List<CityDetails> Cities = new List<CityDetails>();
    private List<Kingdom> Kingdoms = new List<Kingdom>();
    public List<WarObject> ActiveWars = new List<WarObject>();
    public List<WarObject> PreviousWars = new List<WarObject>();
    /// <summary>
    /// Wars whose battle objects still count down each day in SimulateDay; a war is dropped from
    /// this list once its last battle is destroyed.
    /// </summary>
    public List<WarObject> WarsWithBattlesStillActive = new List<WarObject>();

    /// <summary>
    /// Keyed by each character's UNIQUE_ID; AddCharacter replaces any earlier entry with the same
    /// id.
    /// </summary>
    private Dictionary<ShortGuid, BaseClass> AllCharacters = new Dictionary<ShortGuid, BaseClass>();

    public ResourceNodeManager ResourceNodeManager;

    public BountiesManager BountiesManager = new BountiesManager();
    public ScourgeDragonManager ScourgeDragonManager = new ScourgeDragonManager();

    /// <summary>
    /// Remembers the last logged line so AddLogText can drop an identical consecutive message.
    /// </summary>
    private string LastLogText = "";

    public AIPath2DWorldMapPlayer PlayerMapIcon, InvisibleDistanceMarker;
    public GameObject PlayerPathfindingTarget;
    public AstarPath AstarPath;
    public Transform DisabledNodes;
    /// <summary>
    /// Day number after which SimulateDay repopulates quests; set first at the end of the LoadData
    /// coroutine and again after each reshuffle.
    /// </summary>
    public int NextQuestShuffleDay = 0;

    public Text LogText;
    public GameObject LogTextObject;

    public Text YearInfo;

    public Toggle CityNames;
    public Toggle CountyBorders;
    public Toggle CountyNames;
    public Toggle FarmsToggle;
    
    public float lastSimAdvance = 0;
    public float nextSimAdvance = 1000;

    public bool WorldFinishedLoading = false;

    public bool AutoSim;

    public static bool DEBUG_DRAW_BATTLE_LINES = true;
    public static bool DEBUG_DRAW_FACTION_LINES = true;

    /// <summary>
    /// Returns null for an unknown id instead of throwing, unlike a direct indexer lookup.
    /// </summary>
    public SimRulingHouse GetHouse(string id)
    {
        if (SimHouseDataManager.Instance.Houses.ContainsKey(id) == true)
        {
            return SimHouseDataManager.Instance.Houses[id];
        }
        return null;
    }

    /// <summary>
    /// Linear search by IdName; returns null when no kingdom matches.
    /// </summary>
    public Kingdom GetKingdom(string kingdomNameId)
    {
        return Kingdoms.FirstOrDefault(k => k.IdName == kingdomNameId);
    }

    public IList<CityDetails> GetCitiesInRandomOrder()
    {
        // Shuffles a copy, so the order of Cities itself is left unchanged for the other helpers.
        List<CityDetails> list = new List<CityDetails>(Cities);
        Utility.Shuffle(list);
        return list;
    }

    public CityDetails GetRandomCity()
    {
        // Includes cities of kingdoms that are not visible.
        return GetRandomCity(false);
    }

    public CityDetails GetRandomCapitalCity()
    {
        // Needs at least one visible kingdom whose Capital is one of its cities; with an empty
        // list, Random.Range(0, 0) returns 0 and the indexing throws.
        var vaildCities = Cities.Where(d => d.kingdom.IsVisible && d.kingdom.Capital == d).ToList();
        return vaildCities[UnityEngine.Random.Range(0, vaildCities.Count)];
    }

    public CityDetails GetRandomPortCity()
    {
        var vaildCities = Cities.Where(d => d.kingdom.IsVisible && d.Port != null).ToList();
        // With no visible port city, falls back to any city in a visible kingdom.
        if (vaildCities.Count == 0)
        {
            return GetRandomCity(true);
        }
        return vaildCities[UnityEngine.Random.Range(0, vaildCities.Count)];
    }
    public CityDetails GetRandomCity(CitySize size)
    {
        var vaildCities = Cities.Where(d => d.kingdom.IsVisible && d.Size == size).ToList();
        // With no visible city of that size, falls back to GetRandomCity(), which also draws from
        // kingdoms that are not visible.
        if (vaildCities.Count == 0)
        {
            return GetRandomCity();
        }
        return vaildCities[UnityEngine.Random.Range(0, vaildCities.Count)];
    }

    public CityDetails GetRandomCity(bool onlyVisible)
    {
        if (onlyVisible)
        {
            var vaildCities = Cities.Where(d => d.kingdom.IsVisible).ToList();
            // Random.Range with int arguments excludes the upper bound, so the index stays within
            // 0 to Count - 1.
            return vaildCities[UnityEngine.Random.Range(0, vaildCities.Count)];
        }
        else
        {
            return Cities[UnityEngine.Random.Range(0, Cities.Count)];
        }
    }


    /// <summary>
    /// Pairs a city with its counted events so the candidates can be sorted by that count.
    /// </summary>
    struct EventCompareObject
    {
        public int numEvents;
        public CityDetails city;
    }

    /// <summary>
    /// Returns the visible city with the fewest counted regional events, below the numEvents cap.
    /// If no city is under the cap, it returns a random visible city.
    /// </summary>
    public CityDetails GetRandomCityLessThanNumEvents(int numEvents)
    {
        var vaildCities = Cities.Where(d => d.kingdom.IsVisible).ToList(); 

        List<EventCompareObject> testCities = new List<EventCompareObject>();
        for (int i = 0; i < vaildCities.Count; i++)
        {
            var cityEvents = WorldInfo.Instance.GetActiveRegionalEvents(vaildCities[i].UniqueId).FindAll(d => d.EventData.EventIcon != "").Count;
            if (cityEvents < numEvents)
            {
                EventCompareObject str = new EventCompareObject();
                str.numEvents = cityEvents;
                str.city = vaildCities[i];
                testCities.Add(str);
            }
        }

        if (testCities.Count > 0)
        {
            // OrderBy is a stable sort, so shuffling first makes ties random. With counts 2, 0, 0
            // and numEvents 3, either of the two zero-event cities can come first.
            Utility.Shuffle(testCities);
            testCities = testCities.OrderBy(c => c.numEvents).ToList();
            return testCities[0].city;
        }
        else
        {
            return vaildCities[UnityEngine.Random.Range(0, vaildCities.Count)];
        }
    }


    public IList<CityDetails> GetCities()
    {
        // A read-only wrapper: callers cannot add or remove entries, but the CityDetails objects
        // are the same instances held here.
        return Cities.AsReadOnly();
    }

    public void AddLogText(string s)
    {
        // Does nothing when no Text is assigned or when the message repeats the previous one.
        if (LogText != null && LastLogText != s)
        {
            LastLogText = s;
            // New lines go on top. Once the text passes 10000 characters, only its first 10000 are
            // kept. For example, with 10050 characters and a new "abc", the result is "abc\n" plus
            // the newest 10000 characters, and the oldest 50 are dropped.
            if (LogText.text.Length > 10000)
            {
                LogText.text = s + "\n" + LogText.text.Substring(0, 10000);
            }
            else
            {
                LogText.text = s + "\n" + LogText.text;
            }
        }
    }

    /// <summary>
    /// Looks up the pathfinding objects by scene name. The distance search and
    /// CalculateDistanceBetweenAllCities use PlayerPathfindingTarget and AstarPath, so this must
    /// run before them.
    /// </summary>
    public void SetupWorldMap()
    {
        PlayerMapIcon = WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>();
        PlayerPathfindingTarget = GameObject.Find("TargetPos");
        AstarPath = GameObject.Find("AStar").GetComponent<AstarPath>();
        if (LogText != null)
        {
            LogText.text = "";
        }
    }

    /// <summary>
    /// Maps a character-origin id to a city UniqueId; origins that are not tied to a city, and
    /// unknown ids, give an empty string.
    /// </summary>
    public string GetRandomOriginCity(string originId)
    {
        switch (originId)
        {
            case "OriginSmallVillage":
                return GetRandomCity(CitySize.Small).UniqueId;
            case "OriginBornInWild":
                return "";
            case "OriginUnknown":
                return "";
            case "OriginLargeCity":
                return GetRandomCity(CitySize.Large).UniqueId;
            case "OriginCapital":
                return GetRandomCapitalCity().UniqueId;
            // Temple origins draw from small cities, the same as small-village origins.
            case "OriginTemple":
                return GetRandomCity(CitySize.Small).UniqueId;
            case "OriginPortCity":
                return GetRandomPortCity().UniqueId;            
            default:
                return "";
        }
    }

    public BaseClass FindCharacter(ShortGuid guid)
    {
        BaseClass bc = null;
        // TryGetValue leaves bc null when the guid is not registered.
        AllCharacters.TryGetValue(guid, out bc);
        return bc;
    }

    public void AddCharacter(BaseClass bc)
    {
        AllCharacters[bc.UNIQUE_ID] = bc;
    }

    public void RemoveCharacter(BaseClass bc)
    {
        // Characters with an empty id are skipped for removal.
        if (bc.UNIQUE_ID != ShortGuid.Empty)
        {
            AllCharacters.Remove(bc.UNIQUE_ID);
        }
    }

    /// <summary>
    /// Every city first prepares for new quests. Population then runs in two passes, each over a
    /// fresh random order: repeatable and citizen quests in every non-destroyed city, then noble
    /// quests. Noble quests are placed only after all cities finish the first pass. With
    /// immediately set, everything happens in this frame; otherwise the coroutine spreads the work
    /// across frames.
    /// </summary>
    public void RepopulateRepeatableQuestInHubs(bool immediately)
    {
        foreach (var city in Cities)
        {
            city.PrepareToPopulateWithNewQuests();
        }
        if (immediately == true)
        {
            var cities = GetCitiesInRandomOrder();
            for (int i = 0; i < cities.Count; i++)
            {
                if (cities[i].Status != CityStatus.DESTROYED)
                {
                    cities[i].PopulateWithRepeatableQuests(QuestGiverLoc.Total);
                    cities[i].PopulateWithScriptedQuests(QuestGiverLoc.Citizen);
                }
            }
            cities = GetCitiesInRandomOrder();
            for (int i = 0; i < cities.Count; i++)
            {
                if (cities[i].Status != CityStatus.DESTROYED)
                {
                    cities[i].PopulateWithScriptedQuests(QuestGiverLoc.Noble);
                }
            }
        }
        else
        {
            StartCoroutine(_repopulateRepeatableQuestInHubs());
        }

    }

    /// <summary>
    /// Same two passes as the immediate path, but yields one frame after each non-destroyed city,
    /// so a large realm does not stall a single frame.
    /// </summary>
    private IEnumerator _repopulateRepeatableQuestInHubs()
    {
        var cities = GetCitiesInRandomOrder();
        for (int i = 0; i < cities.Count; i++)
        {
            if (cities[i].Status != CityStatus.DESTROYED)
            {
                cities[i].PopulateWithRepeatableQuests(QuestGiverLoc.Total);
                cities[i].PopulateWithScriptedQuests(QuestGiverLoc.Citizen);
                yield return null;
            }
        }
        cities = GetCitiesInRandomOrder();
        for (int i = 0; i < cities.Count; i++)
        {
            if (cities[i].Status != CityStatus.DESTROYED)
            {
                cities[i].PopulateWithScriptedQuests(QuestGiverLoc.Noble);
                yield return null;
            }
        }

    }

    void Start()
    {
        // Variables must exist before the loading coroutine starts, because other systems read
        // them through the singleton.
        Variables = new RealmSimVariables();
        Variables.Init();

        RealmCalendar = WorldInfo.Instance;

        if (LogText != null)
        {
            LogText.text = "";
            // The log starts empty and hidden.
            LogTextObject.SetActive(false);
        }

        StartCoroutine(LoadData());
    }

    // the campaign's world is torn down (a load, the title menu): its cities, houses and resource nodes no longer
    // handle the run's events
    void OnDestroy()
    {
        foreach (CityDetails city in Cities)
        {
            city.OnRealmUnloaded();
        }
        foreach (SimRulingHouse house in SimHouseDataManager.Instance.Houses.Values)
        {
            house.OnHouseBecomesInactive();
        }
        // ResourceNodeManager is created only at the end of the LoadData coroutine, so an object
        // destroyed before loading finishes skips this call.
        ResourceNodeManager?.OnRealmUnloaded();
    }

    /// <summary>
    /// Set-up coroutine. Each step depends on the previous ones, and the yields spread the work
    /// over several frames before WorldFinishedLoading becomes true.
    /// </summary>
    IEnumerator LoadData()
    {
        // City, house and faction data come from DynamicDataManager, so nothing below can run
        // until it reports that it has finished loading.
        while (DynamicDataManager.Instance.FinishedLoading == false)
        {
            yield return null;
        }

        var houseList = SimHouseDataManager.Instance.Houses.Values.ToList();


        var allCityNodes = GameObject.FindGameObjectsWithTag("City");
        List<SimRulingHouse> capitalHouses = new List<SimRulingHouse>();
        List<CityDetails> capitalCity = new List<CityDetails>();
        for (int i = 0; i < houseList.Count; i++)
        {
            if (houseList[i].Data.DefaultCity != "")
            {
                CityDetails capital = null;
                // DefaultCity is a comma-separated list of city ids. The first id that matches a
                // scene node becomes the house's capital, and later matches become holdings. For
                // "a,b,c" with all three found, a is the capital and b and c are holdings.
                string[] ids = houseList[i].Data.DefaultCity.Trim().Split(',');
                for (int j = 0; j < ids.Length; j++)
                {
                    string cityId = ids[j];
                    // Matches against each node's name in lower case, compared with the id exactly
                    // as listed.
                    var node = allCityNodes.FirstOrDefault(dwd => dwd.name.ToLowerInvariant() == cityId);
                    if (node != null)
                    {
                        CityStageObject stageObj = node.GetComponent<CityStageObject>();
                        // Links the scene object and the new CityDetails both ways, so either can
                        // reach the other.
                        CityDetails cityDetails = new CityDetails(stageObj.UniqueId);
                        cityDetails.stageObject = stageObj;
                        stageObj.Data = cityDetails;
                        Cities.Add(cityDetails);
                        if (capital == null)
                        {
                            capital = cityDetails;
                        }
                        else
                        {
                            houseList[i].AddHolding(cityDetails);
                        }
                    }
                    else
                    {
                        Debug.Log("");
                    }
                }
                // capitalHouses and capitalCity are parallel lists: the same index pairs a house
                // with its capital. Houses with no matched city are left out of both.
                if (capital != null)
                {
                    capitalHouses.Add(houseList[i]);
                    capitalCity.Add(capital);
                }
            }
        }

        // The order of these five kingdoms matters. The neighbor wiring below uses indices 0
        // Northern Hold, 1 Dragate, 2 Midland, 3 Westmire and 4 Redlands.
        Kingdom kingdom = new Kingdom();
        kingdom.Name = "Northern Hold";
        kingdom.IdName = "NorthernHold";
        kingdom.IsVisible = true;
        Kingdoms.Add(kingdom);

        kingdom = new Kingdom();
        kingdom.Name = "Dragate";
        kingdom.IdName = "Dragate";
        kingdom.IsVisible = false;
        Kingdoms.Add(kingdom);

        kingdom = new Kingdom();
        kingdom.Name = "Midland";
        kingdom.IdName = "Midland";
        kingdom.IsVisible = true;
        Kingdoms.Add(kingdom);

        kingdom = new Kingdom();
        kingdom.Name = "Westmire";
        kingdom.IdName = "Westmire";
        kingdom.IsVisible = true;
        Kingdoms.Add(kingdom);

        kingdom = new Kingdom();
        kingdom.Name = "Redlands";
        kingdom.IdName = "Redlands";
        kingdom.IsVisible = true;
        Kingdoms.Add(kingdom);


        foreach (var cityInfo in DynamicDataManager.Instance.CityData.Values)
        {
            Kingdom cityKingdom = Kingdoms.Find(d => d.IdName == cityInfo.Kingdom);
            // The kingdom's counties, its capital, neighbor links, preferred resources and
            // excluded events all come from the loaded city data; ids are lower-cased to match the
            // dictionary keys.
            CityDetails city = CitiesDictionary[cityInfo.Id.ToLowerInvariant()];
            cityKingdom.counties.Add(city);
            if (cityInfo.IsCapital)
            {
                cityKingdom.Capital = city;
            }
            city.NeighborCities = new List<CityDetails>();
            foreach (var neighbor in cityInfo.Neighbors)
            {
                city.NeighborCities.Add(CitiesDictionary[neighbor.ToLowerInvariant()]);
            }

            List<ResourceId> resources = new List<ResourceId>();
            foreach (var res in cityInfo.Resources)
            {
                resources.Add(Utility.GetEnumFromString<ResourceId>(res));
            }

            foreach (var excludedEvent in cityInfo.ExcludedEvents)
            {
                city.ExcludedEvents.Add(Utility.GetEnumFromString<RegionalWorldEventEnum>(excludedEvent));
            }

            // Resource names are converted to enum values and handed over as the city's preferred
            // resources.
            city.CityResources.SetPreferredResources(resources);
        }

        Kingdoms[0].Neighbors.Add(Kingdoms[1]);
        Kingdoms[0].Neighbors.Add(Kingdoms[2]);
        Kingdoms[0].Neighbors.Add(Kingdoms[3]);

        Kingdoms[1].Neighbors.Add(Kingdoms[0]);

        Kingdoms[2].Neighbors.Add(Kingdoms[0]);
        Kingdoms[2].Neighbors.Add(Kingdoms[3]);
        Kingdoms[2].Neighbors.Add(Kingdoms[4]);

        Kingdoms[3].Neighbors.Add(Kingdoms[0]);
        Kingdoms[3].Neighbors.Add(Kingdoms[2]);

        Kingdoms[4].Neighbors.Add(Kingdoms[0]);
        Kingdoms[4].Neighbors.Add(Kingdoms[2]);


        // For each kingdom, the capital grows through ModifySize(3, true). A faction is then
        // created from the house whose capital is the kingdom's capital, found through the
        // parallel lists. Every kingdom's Capital must appear in capitalCity; otherwise IndexOf
        // returns -1 and the index throws.
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            List<SimRulingHouse> docs = new List<SimRulingHouse>();
            Kingdoms[i].Capital.ModifySize(3, true);
            SimFaction f = SimHouseDataManager.Instance.CreateFaction(capitalHouses[capitalCity.IndexOf(Kingdoms[i].Capital)], docs);
            SimRulingHouse sr;
            for (int j = 0; j < f.AllHouses.Count; j++)
            {
                sr = f.AllHouses[j];
                // Each house in the faction becomes active at its own capital, which is found
                // through the same parallel lists.
                SimHouseDataManager.Instance.SetNewHouseAsActive(capitalCity[capitalHouses.IndexOf(sr)], ReasonForNewHouse.None, sr, f);
            }
        }

        yield return null;

        Kingdom k;
        for (int i2 = 0; i2 < Kingdoms.Count; i2++)
        {
            k = Kingdoms[i2];

            for (int i = 0; i < k.counties.Count; i++)
            {
                // Each county gets its kingdom, a reputation record between its ruler and the
                // kingdom capital's ruler, and its default religion.
                k.counties[i].kingdom = k;
                k.counties[i].ReputationWithRulers = new SimHouseReputationData();
                k.counties[i].ReputationWithRulers.Us = k.counties[i].Ruler;
                k.counties[i].ReputationWithRulers.Them = k.Capital.Ruler;
                k.counties[i].SetDefaultReligion();
            }
        }
        // A separate pass, so religious opinions are computed only after every county in every
        // kingdom has its kingdom and default religion set.
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            k = Kingdoms[i];
            for (int j = 0; j < k.counties.Count; j++)
            {
                k.counties[j].UpdateFactionReligiousOpinions();
            }
        }

        yield return null;

        // Diplomacy opinions are updated after the religious opinions they follow in this
        // sequence.
        SimHouseDataManager.Instance.UpdateDiplomacyOpinions();


        // Waits until every city has its distance table, whether read from the cache or found by
        // pathfinding.
        yield return CalculateDistanceBetweenAllCities();

        WorldInfo.Instance.Initialize();
        ScourgeDragonManager.Init();

        for (int i = 0; i < Kingdoms.Count; i++)
        {
            k = Kingdoms[i];
            for (int j = 0; j < k.counties.Count; j++)
            {
                // Bounty boards are filled after WorldInfo and the dragon manager are initialized.
                k.counties[j].BountyBoardNotices = QuestEngine.Instance.GetRandomBountiesForBountyBoard(k.counties[j]);
            }
        }

        // Int Random.Range excludes its upper bound, so the first reshuffle comes 45 to 59 days
        // after the current day.
        NextQuestShuffleDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(45, 60);

        // Created only here, so SaveData and LoadData, which call it directly, depend on loading
        // having finished.
        ResourceNodeManager = new ResourceNodeManager();
        GetCityDetails("wealden").ChangeCityStatus(CityStatus.DESTROYED, 9999999);
        // Marks loading as complete for code that waits on this flag.
        WorldFinishedLoading = true;
    }

    /// <summary>
    /// Distances are cached in a text file, one line per city:
    /// "cityId|otherId:distance,otherId:distance,". Numbers use the invariant culture. Cities found
    /// in the file are not searched again, and the whole file is rewritten at the end.
    /// </summary>
    private IEnumerator CalculateDistanceBetweenAllCities()
    {
        AddLogText("Calculating city distances...");
        // The graph is scanned before any distance search uses it.
        AstarPath.Scan();
        var listCalculated = new List<CityDetails>();
        string path = GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/cityDistancesPreCalculatedDontModify.json";
        if (System.IO.File.Exists(path) == false)
        {
            // A missing cache file is created empty and disposed at once, so the later write can
            // replace it.
            System.IO.File.Create(path).Dispose();
        }
        else
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            foreach (string line in lines)
            {
                string id = line.Substring(0, line.IndexOf("|"));
                CityDetails city = CitiesDictionary[id];
                // The text after the first '|' is split on commas. The trailing comma yields an
                // empty entry, which the ':' check below skips.
                string[] ids = line.Substring(line.Substring(0, line.IndexOf("|")).Length + 1).Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i].Contains(":"))
                    {
                        string[] info = ids[i].Split(':');
                        CityDetails cityInfo = CitiesDictionary[info[0]];
                        // SetCityDistanceObject ignores pairs that are already known, so
                        // "a|b:12.5" and "b|a:12.5" on two lines record the pair only once.
                        Instance.SetCityDistanceObject(city, cityInfo, float.Parse(info[1], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                listCalculated.Add(city);
            }
        }
        string dataToSave = "";
        float startTime = Time.time;
        for (int i1 = 0; i1 < Cities.Count; i1++)
        {
            if (listCalculated.Contains(Cities[i1]) == false)
            {
                // InitCityDistances runs asynchronously; the coroutine polls its flag once per
                // frame until the city's search completes.
                Cities[i1].InitCityDistances();
                while (Cities[i1].IsSearchingForCityDistances == true)
                {
                    yield return null;
                }
            }
            // Sorted by ascending distance before it is written, so each saved line lists the
            // nearest cities first.
            Cities[i1].DistanceBetweenCities = Cities[i1].DistanceBetweenCities.OrderBy(c => c.Distance).ToList();
            dataToSave += Cities[i1].UniqueId + "|";
            foreach (CityDistanceObject c in Cities[i1].DistanceBetweenCities)
            {
                dataToSave += c.City.UniqueId + ":" + c.Distance.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
            }
            dataToSave += "\n";
        }
        System.IO.File.WriteAllText(path, dataToSave);
        AddLogText("Finished calculating city distance. Took " + (Time.time - startTime) + " seconds to finish");
        Debug.Log("Finished calculating city distance. Took " + (Time.time - startTime) + " seconds to finish");

        // The world view stays active during the scan and is hidden afterwards unless the game is
        // on the world map.
        if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
        {
            SystemsManager.Instance.WorldViewGameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The endpoints of the one search in progress; they are shared with
    /// FinishedSearchingPathBetweenNodes.
    /// </summary>
    private CityStageObject tempSearchCityA, tempSearchCityB;

    public bool IsSearchingDistancesBetweenCities = false;
    /// <summary>
    /// Starts a path search from cityA to cityB only when cityA has no entry for cityB yet. The
    /// result arrives through the OnPathfindingComplete event, and only one search can run at a
    /// time because the endpoints are held in shared fields.
    /// </summary>
    public void GetDistanceBetweenCities(CityDetails cityA, CityDetails cityB)
    {
        var A = cityA.stageObject;
        var B = cityB.stageObject;
        if (cityA.DistanceBetweenCities.Find(c => c.City == cityB) == null)
        {
            IsSearchingDistancesBetweenCities = true;
            tempSearchCityA = A;
            tempSearchCityB = B;
            EventManager.Instance.OnPathfindingComplete += FinishedSearchingPathBetweenNodes;
            // Every travel destination's parent is stored at the same index in oldParent as in
            // movedDestinations, so the completion handler can restore them by position.
            var allDestinationNodes = movedDestinations = FindObjectsOfType<TravelDestinationObj>();
            oldParent = new List<Transform>();
            for (int i = 0; i < allDestinationNodes.Length; i++)
            {
                oldParent.Add(allDestinationNodes[i].transform.parent);
                if (allDestinationNodes[i] != A && allDestinationNodes[i] != B)
                {
                    // The destinations other than the two endpoints are moved under DisabledNodes
                    // while the search runs; the handler moves them back.
                    allDestinationNodes[i].transform.SetParent(DisabledNodes, true);
                }
            }
            // The invisible marker walks from A toward the target, which is placed on B.
            InvisibleDistanceMarker.transform.position = A.transform.position;
            PlayerPathfindingTarget.transform.position = B.transform.position;
            InvisibleDistanceMarker.TrySearchPath();
        }
    }

    void FinishedSearchingPathBetweenNodes()
    {
        // Unsubscribes first, so each subscription handles exactly one completed search.
        EventManager.Instance.OnPathfindingComplete -= FinishedSearchingPathBetweenNodes;
        List<Vector3> nodes = InvisibleDistanceMarker.CurrentPath;
        float d2 = 0;
        // Sums the straight segments of the found path. The points (0,0,0), (3,4,0), (3,10,0) give
        // 5 + 6 = 11. A path with fewer than two points gives 0.
        for (int i = 0; i < nodes.Count - 1; i++)
        {
            d2 += Vector3.Distance(nodes[i], nodes[i + 1]);
        }

        var allDestinationNodes = movedDestinations;
        for (int i = 0; i < allDestinationNodes.Length; i++)
        {
            if (allDestinationNodes[i] != this)
            {
                allDestinationNodes[i].transform.SetParent(oldParent[i], true);
            }
        }
        // Records the pair for both cities, then clears the endpoints and the flag so a new search
        // can begin.
        SetCityDistanceObject(tempSearchCityA.Data, tempSearchCityB.Data, d2);
        tempSearchCityA = null;
        tempSearchCityB = null;
        IsSearchingDistancesBetweenCities = false;
        return;
    }

    public void SetPlayerMovementSpeed(float speed)
    {
        // Scales the given factor by 1800 for the map icon, so 0.5 gives a speed of 900.
        PlayerMapIcon.speed = (1800 * speed);
    }

    /// <summary>
    /// Adds the distance to both cities only when neither already lists the other. Each list stays
    /// sorted by inserting before the first strictly greater distance. Into 5, 10, 10, a 7 goes in
    /// at index 1, and another 10 goes at the end after the existing tens.
    /// </summary>
    public void SetCityDistanceObject(CityDetails cityA, CityDetails cityB, float distance)
    {
        if (cityA.DistanceBetweenCities.Find(d => d.City == cityB) == null && cityB.DistanceBetweenCities.Find(d => d.City == cityA) == null)
        {
            CityDistanceObject obj = new CityDistanceObject();
            obj.Distance = distance;
            obj.City = cityB;
            if (cityA.DistanceBetweenCities.Count == 0)
            {
                cityA.DistanceBetweenCities.Add(obj);
            }
            else
            {
                bool added = false;
                for (int i = 0; i < cityA.DistanceBetweenCities.Count; i++)
                {
                    if (distance < cityA.DistanceBetweenCities[i].Distance)
                    {
                        added = true;
                        cityA.DistanceBetweenCities.Insert(i, obj);
                        break;
                    }
                }
                if (added == false)
                {
                    cityA.DistanceBetweenCities.Add(obj);
                }
            }
            // The dictionary entry a city keeps for the other is the same object as the other
            // city's list entry. Its City field therefore names the dictionary's own city.
            cityB.DistanceBetweenCitiesDictionary[cityA.UniqueId] = obj;

            obj = new CityDistanceObject();
            obj.Distance = distance;
            obj.City = cityA;
            if (cityB.DistanceBetweenCities.Count == 0)
            {
                cityB.DistanceBetweenCities.Add(obj);
            }
            else
            {
                bool added = false;
                for (int i = 0; i < cityB.DistanceBetweenCities.Count; i++)
                {
                    if (distance < cityB.DistanceBetweenCities[i].Distance)
                    {
                        added = true;
                        cityB.DistanceBetweenCities.Insert(i, obj);
                        break;
                    }
                }
                if (added == false)
                {
                    cityB.DistanceBetweenCities.Add(obj);
                }
            }
            cityA.DistanceBetweenCitiesDictionary[cityB.UniqueId] = obj;
        }
    }

    public void TravelToDestination(TravelDestinationObj node)
    {
        GuildManager.Instance.DestinationNode?.ShowEnterButton(false);
        // The travel flag and simulation start before the icon may move.
        WorldInfo.Instance.WorldMap.IsTraveling = true;
        WorldInfo.Instance.StartSim(node);
        // Movement is enabled only after the delay coroutine has run.
        StartCoroutine(_startMovementOnDelay());
    }

    IEnumerator _startMovementOnDelay()
    {
        // Waits two frames; the icon is allowed to move only if the simulation is still running by
        // then.
        yield return null;
        yield return null;
        if (WorldInfo.Instance.IsSimRunning == true)
        {
            PlayerMapIcon.canMove = true;
        }
    }

    public float GetDistanceToCity(Vector3 pos, CityDetails city)
    {
        // Straight-line distance to the city's map node; the indexer throws if the city has no
        // node.
        TravelDestinationObj node = WorldInfo.Instance.WorldMap.CityNodes[city.UniqueId];
        return Vector3.Distance(pos, node.transform.position);
    }

    /// <summary>
    /// Returns the nearest map node's city whose status is in the list; an empty list accepts any
    /// status. Returns null when no node qualifies within the starting bound.
    /// </summary>
    public CityDetails GetClosestCity(UnityEngine.Vector3 pos, List<CityStatus> status)
    {
        float dist = 999999;
        CityDetails curCity = null;
        var nodes = WorldInfo.Instance.WorldMap.CityNodes.Values.ToList();
        for (int i = 0; i < nodes.Count; i++)
        {
            float d = UnityEngine.Vector3.Distance(pos, nodes[i].transform.position);
            if (d < dist)
            {
                CityDetails d2 = CitiesDictionary[nodes[i].UniqueId];
                if (status.Count == 0 || status.Contains(d2.Status))
                {
                    dist = d;
                    if (i < Cities.Count)
                    {
                        curCity = d2;
                    }
                }
            }
        }
        return curCity;
    }

    /// <summary>
    /// Same nearest-node search without a status filter; distance stays 999999 when nothing is
    /// found.
    /// </summary>
    public CityDetails GetClosestCityWithDistance(Vector3 pos, out float distance)
    {
        distance = 999999;
        CityDetails curCity = null;
        var nodes = WorldInfo.Instance.WorldMap.CityNodes.Values.ToList();
        for (int i = 0; i < nodes.Count; i++)
        {
            float d = UnityEngine.Vector3.Distance(pos, nodes[i].transform.position);
            if (d < distance)
            {
                distance = d;
                if (i < Cities.Count)
                {
                    curCity = CitiesDictionary[nodes[i].UniqueId];
                }
            }
        }
        return curCity;
    }

    void Update()
    {
    }

    public WarObject GetWarObject(ShortGuid guid)
    {
        // Active wars are checked first, then finished ones, by comparing the guid values.
        WarObject war = RealmSimManager.Instance.ActiveWars.Find(d => d.UniqueId.Value == guid.Value);
        if (war == null)
        {
            war = RealmSimManager.Instance.PreviousWars.Find(d => d.UniqueId.Value == guid.Value);
        }
        return war;
    }

    /// <summary>
    /// Returns the opposing faction from the first war that includes the house, checking active
    /// wars before previous ones. Returns null if the house took part in no war.
    /// </summary>
    public SimFaction GetWarOpponent(SimRulingHouse house)
    {
        foreach (var war in ActiveWars)
        {
            if (war.AttackerSide.Contains(house))
            {
                return war.DefenderFaction;
            }
            if (war.DefenderSide.Contains(house))
            {
                return war.AttackerFaction;
            }
        }
        foreach (var war in PreviousWars)
        {
            if (war.AttackerSide.Contains(house))
            {
                return war.DefenderFaction;
            }
            if (war.DefenderSide.Contains(house))
            {
                return war.AttackerFaction;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first active war in which the house is on either side.
    /// </summary>
    public WarObject GetActiveWar(SimRulingHouse A)
    {
        for (int i = 0; i < ActiveWars.Count; i++)
        {
            if (ActiveWars[i].AttackerSide.Contains(A) || ActiveWars[i].DefenderSide.Contains(A))
            {
                return ActiveWars[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches the two houses in either attacker and defender order, checking active wars before
    /// previous ones.
    /// </summary>
    public WarObject GetWar(SimRulingHouse A, SimRulingHouse B)
    {
        for (int i = 0; i < ActiveWars.Count; i++)
        {
            if ((ActiveWars[i].AttackerSide.Contains(A) && ActiveWars[i].DefenderSide.Contains(B)) ||
                (ActiveWars[i].AttackerSide.Contains(B) && ActiveWars[i].DefenderSide.Contains(A)))
            {
                return ActiveWars[i];
            }
        }
        for (int i = 0; i < PreviousWars.Count; i++)
        {
            if ((PreviousWars[i].AttackerSide.Contains(A) && PreviousWars[i].DefenderSide.Contains(B)) ||
                (PreviousWars[i].AttackerSide.Contains(B) && PreviousWars[i].DefenderSide.Contains(A)))
            {
                return PreviousWars[i];
            }
        }
        return null;
    }

    public bool GetIsInActiveWar(SimRulingHouse house)
    {
        return ActiveWars.Find(h => h.AttackerSide.Contains(house) || h.DefenderSide.Contains(house)) != null;
    }

    /// <summary>
    /// True only when the first active war found for each house is the same war object.
    /// </summary>
    public bool GetAreWeAtWarWithEachOther(SimRulingHouse houseA, SimRulingHouse houseB)
    {
        WarObject warA = ActiveWars.Find(h => h.AttackerSide.Contains(houseA) || h.DefenderSide.Contains(houseA));
        WarObject warB = ActiveWars.Find(h => h.AttackerSide.Contains(houseB) || h.DefenderSide.Contains(houseB));
        return warA != null && warA == warB;
    }

    public void SimulateDay()
    {
        // The calendar advances first, so the later checks of the current day see the new day.
        RealmCalendar.AdvanceDay();
        BountiesManager.AdvanceDay();
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            Kingdoms[i].AdvanceDay();
        }
        SimHouseDataManager.Instance.AdvanceDay();
        // Reshuffles run only while on the world map. Otherwise they wait for the first simulated
        // day after the deadline when the world map is active.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > NextQuestShuffleDay && GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            RepopulateRepeatableQuestInHubs(false);
            // Float Random.Range includes both bounds and the cast truncates, so the next
            // reshuffle comes 45 to 75 days later.
            NextQuestShuffleDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + (int)UnityEngine.Random.Range(45f, 75f);
        }
        for (int i = 0; i < ActiveWars.Count; i++)
        {
            ActiveWars[i].AdvanceDay();
        }
        for (int j = 0; j < WarsWithBattlesStillActive.Count; j++)
        {
            for (int i = 0; i < WarsWithBattlesStillActive[j].Battles.Count; i++)
            {
                BattleObject war = WarsWithBattlesStillActive[j].Battles[i];
                // Counts each battle down once per day; one with 1 day left reaches 0 and is
                // destroyed today. Decrementing i after RemoveAt keeps the following battle from
                // being skipped.
                if (--war.NumDaysOfBattleLeft <= 0)
                {
                    GameObject.Destroy(war.gameObject);
                    WarsWithBattlesStillActive[j].Battles.RemoveAt(i--);
                }
            }
            // A war with no battles left is removed, and j is decremented so the next war is still
            // visited.
            if (WarsWithBattlesStillActive[j].Battles.Count == 0)
            {
                WarsWithBattlesStillActive.RemoveAt(j--);
            }
        }
        ScourgeDragonManager.AdvanceDay();
    }

    public float RequestTrade(ResourceId resourceId, CityDetails city)
    {
        return RequestTrade(resourceId, city, 1);
    }

    /// <summary>
    /// Tries each trade partner's seat, and then that partner's other ruled holdings, returning 0
    /// as soon as any deal fails. It then tries cities of other kingdoms whose rulers are not
    /// partners and whose relationship ranks at or above UNFRIENDLY in the enum order. The value
    /// returned is the last successful deal's.
    /// </summary>
    public float RequestTrade(ResourceId resourceId, CityDetails city, float priceMult)
    {
        var lieges = city.Ruler.Faction.FindTradePartners();

        float f = 0;
        for (int i = 0; i < lieges.Count; i++)
        {
            // When a partner's seat cannot trade, f keeps its previous value; for the first
            // partner that value is 0, so the request ends.
            if (city.CanTradeWithCity(lieges[i].Seat))
            {
                f = city.RequestTradeDeal(resourceId, lieges[i].Seat, priceMult);
            }
            if (f > 0)
            {
                for (int j = 0; j < lieges[i].Holdings.Count; j++)
                {
                    if (lieges[i].Holdings[j] != city && lieges[i].Holdings[j].Ruler == lieges[i] && city.CanTradeWithCity(lieges[i].Holdings[j]))
                    {
                        f = city.RequestTradeDeal(resourceId, lieges[i].Holdings[j], priceMult);
                        if (f <= 0)
                        {
                            return 0;
                        }
                    }
                }
            }
            else
            {
                return 0;
            }
        }

        for (int j = 0; j < Cities.Count; j++)
        {
            var cityInKingdom = Cities[j];
            if (cityInKingdom.kingdom != city.kingdom && !lieges.Contains(cityInKingdom.Ruler))
            {
                var relRep = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(cityInKingdom.Ruler, city.Ruler);
                
                if (relRep == null)
                {
                    Debug.LogWarning("For some reason we couldn't find a relationship between 2 houses | " + cityInKingdom.Ruler + " & " + city.Ruler);
                }
                else
                {
                    if (relRep.GetRelationshipStatus() >= HouseRelationship.UNFRIENDLY && city.CanTradeWithCity(cityInKingdom))
                    {
                        f = city.RequestTradeDeal(resourceId, cityInKingdom, priceMult);
                        if (f <= 0)
                        {
                            return 0;
                        }
                    }
                }
            }
        }
        // A successful deal made by a city whose ruler is not faction leader adds an opinion
        // modifier toward the faction's liege.
        if (city.Ruler.IsFactionLeader == false && f > 0)
        {
            SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][city.Ruler.Faction.Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.EmbargoRuiningMyTrade, true, true);
        }
        return f;
    }

    public CityDetails GetCityDetails(string id)
    {
        CityDetails cd;
        // Returns null for an unknown id instead of throwing.
        if (CitiesDictionary.TryGetValue(id, out cd))
        {
            return cd;
        }
        return null;
    }

    public void ClearLog()
    {
        LogText.text = "";
    }

    public void PrintCityDetails()
    {
        for (int i = 0; i < Cities.Count; i++)
        {
            Cities[i].PrintDetails();
        }
    }

    /// <summary>
    /// Writes its sections in a fixed order that LoadData reads back the same way. Kingdoms are
    /// written without a count, because both sides iterate the same fixed kingdom list.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        ResourceNodeManager.SaveData(writer);
        // The city count comes first so the reader knows how many key-and-city pairs follow.
        writer.Write(CitiesDictionary.Keys.Count);
        foreach (KeyValuePair<string, CityDetails> s in CitiesDictionary)
        {
            writer.Write(s.Key);
            s.Value.SaveData(writer);
        }
        SimHouseDataManager.Instance.SaveData(writer);
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            Kingdoms[i].SaveData(writer);
        }
        writer.Write(ActiveWars.Count);
        for (int i = 0; i < ActiveWars.Count; i++)
        {
            ActiveWars[i].SaveData(writer);
        }
        writer.Write(PreviousWars.Count);
        for (int i = 0; i < PreviousWars.Count; i++)
        {
            PreviousWars[i].SaveData(writer);
        }
        ScourgeDragonManager.SaveData(writer);
        writer.Write(NextQuestShuffleDay);
    }

    /// <summary>
    /// Reads the sections in the order SaveData wrote them. Cities are looked up by the saved key,
    /// so the world must already be loaded with the same city ids.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        ResourceNodeManager.LoadData(reader);
        int s = reader.Read<int>();
        for (int i = 0; i < s; i++)
        {
            string str = reader.Read<string>();
            CitiesDictionary[str].LoadData(reader);
        }
        SimHouseDataManager.Instance.LoadData(reader);
        for (int i = 0; i < Kingdoms.Count; i++)
        {
            Kingdoms[i].LoadData(reader);
        }
        s = reader.Read<int>();
        // The war lists are replaced rather than merged, so wars from before the load do not carry
        // over.
        ActiveWars = new List<WarObject>();
        for (int i = 0; i < s; i++)
        {
            WarObject war = new WarObject();
            war.LoadData(reader);
            ActiveWars.Add(war);
        }
        s = reader.Read<int>();
        PreviousWars = new List<WarObject>();
        WarsWithBattlesStillActive = new List<WarObject>();
        for (int i = 0; i < s; i++)
        {
            WarObject war = new WarObject();
            war.LoadData(reader);
            PreviousWars.Add(war);
            // The battle countdown list is rebuilt only from previous wars that still hold
            // battles.
            if (war.Battles.Count > 0)
            {
                WarsWithBattlesStillActive.Add(war);
            }
        }
        ScourgeDragonManager.LoadData(reader);
        NextQuestShuffleDay = reader.Read<int>();
    }

    /// <summary>
    /// Parallel to movedDestinations: index i holds the parent that destination i had before a
    /// distance search.
    /// </summary>
    private List<Transform> oldParent = new List<Transform>();
    private TravelDestinationObj[] movedDestinations = new TravelDestinationObj[0];
}
