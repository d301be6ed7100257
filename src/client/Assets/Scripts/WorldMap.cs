/*
 * Runs the overworld map. Awake indexes the city nodes by lower-cased trimmed name and every
 * travel node by GameObject name, hides the quest dungeon nodes, and fills in faction stage
 * objects once their data segment has loaded. Quest dungeons move between two parent objects: the
 * inactive parent holds free locations, and AssignDungeonToQuest and SetDungeonActive move a
 * chosen one under the active parent. Input handlers, tweens and the sim all write the desired
 * camera position into mCameraPos, and FixedUpdate clamps it and pushes it to CameraAnimManager.
 * The dragon attack is a chain of coroutines guarded by _animatingScourgeAttackCamera. SaveData
 * and LoadData must read and write the same fields in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.AnimatedLineRenderer;
using Pathfinding;
using UnityEngine;
using TIO.Housing;
using TIO.Quests;
using UnityEngine.InputSystem;
using UnityEngine.Experimental.Rendering.Universal;
using RenderPipeline = UnityEngine.Rendering.RenderPipeline;
using Random = UnityEngine.Random;
using TinyTween;

/// <summary>
/// Inherits the Inputs list and input registration plumbing from InputHandlerBase; OnEnable adds
/// this map's actions to that list, all routed to HandleInput.
/// </summary>
public class WorldMap : InputHandlerBase
{
    /// <summary>
    /// Spawned at the city's stage position during a dragon attack in _focusOnPosition.
    /// </summary>
    [SerializeField] private GameObject DragonAttackPrefab;

    [SerializeField] public GameObject OffscreenIndicatorPrefab;
    /// <summary>
    /// Cloned by CreateDestination, parented under this object, so positions given to it are local
    /// to this transform.
    /// </summary>
    [SerializeField] public GameObject DynamicDestinationNodePrefab;
    /// <summary>
    /// Parent of the dungeon nodes that no quest uses yet. Its children are kept deactivated and
    /// are the only pool AssignDungeonToQuest and SetDungeonActive search.
    /// </summary>
    [SerializeField] private GameObject mInactiveDungeons;
    /// <summary>
    /// Parent of the dungeon nodes claimed by a quest. SetDungeonInactive and
    /// tryAndHideInactiveDungeons move nodes back from here to mInactiveDungeons.
    /// </summary>
    [SerializeField] private GameObject mActiveDungeons;
    private TravelDestinationObj CurrentNode;

    /// <summary>
    /// Keyed by the lower-cased, trimmed GameObject name that Awake writes into each
    /// CityStageObject.UniqueId.
    /// </summary>
    public IDictionary<string, TravelDestinationObj> CityNodes => mCityNodes;

    /// <summary>
    /// Keyed by exact GameObject name with no case folding; a later node with the same name
    /// overwrites the earlier entry.
    /// </summary>
    public IDictionary<string, TravelDestinationObj> AllNodes => mAllNodes;


    /// <summary>
    /// Cleared by StopWorldMapTravel together with the pathing component's canMove flag.
    /// </summary>
    public bool IsTraveling { get; set; }

    /// <summary>
    /// Desired camera centre in world units. PlaceCameraNow clamps it to x 0..4700 and y
    /// -3300..-500 before it reaches the camera.
    /// </summary>
    public Vector3 mCameraPos = Vector3.zero;
    private Vector3 mOldCameraPos = Vector3.zero;
    private float mOldCameraSize = 540;

    private static Vector3 WORLD_MAP_CAMERA_LOC = new Vector3(1997.0f, -929, -1000.0f);
    private static float WORLD_MAP_CAMERA_SIZE = 1110.0f;
    
    /// <summary>
    /// Records the city last passed to ShowTradeRoutes.
    /// </summary>
    private string ShowTradeRoutesCityId = "";

    private float mCurrentStageTimer = 0;

    /// <summary>
    /// Intensity below 1 is read as night, which switches on city, faction and player lights. The
    /// value is also saved and restored.
    /// </summary>
    [SerializeField] public Light2D GlobalLight;
    /// <summary>
    /// Faded in and out by ShowPlayerLight when city lights change.
    /// </summary>
    [SerializeField] private Light2D PlayerLight;
    
    /// <summary>
    /// Reset on disable and set at the end of OnEnableRoutine, so dungeon re-hiding runs only on
    /// the first enable after a disable.
    /// </summary>
    public bool IsLoaded = false;

    public Transform PathNodesParent;

    /// <summary>
    /// Parent whose RegionBorder children are toggled for both the border lines and the faction
    /// colour fills.
    /// </summary>
    [SerializeField] private GameObject Borders;
    public bool FinishedSettingUpDungeons = false;
    /// <summary>
    /// HandleInput ignores every action, returning true, until this is set.
    /// </summary>
    public bool WorldMapIsLoaded = false;
    //Encapsulates data
    private class ResourceTradePath
    {
        public List<Vector3> Path;
        public ResourceId Resource;
        public AnimatedLineRenderer AnimatedLine;
    }

    /// <summary>
    /// Replaced in Awake; the initialiser only matters if something reads it before Awake.
    /// </summary>
    private Dictionary<string, TravelDestinationObj> mCityNodes = new Dictionary<string, TravelDestinationObj>();
    private Dictionary<string, TravelDestinationObj> mAllNodes = new Dictionary<string, TravelDestinationObj>();
    /// <summary>
    /// Every node made by CreateDestination is added here, and SaveData writes this list out.
    /// </summary>
    public List<DynamicTravelDestinationObj> DynamicTravelDestinationNodes = new List<DynamicTravelDestinationObj>();

    /// <summary>
    /// Persisted as a plain string list by SaveData and LoadData.
    /// </summary>
    public List<string> DestinationsAllowedTravel = new List<string>();
    /// <summary>
    /// Filled by FindTradeRoute and emptied by ShowTradeRoutes, which also destroys each line's
    /// GameObject.
    /// </summary>
    private List<ResourceTradePath> mTradeRoutes = new List<ResourceTradePath>();

    Color[] FoodTradeColor = new Color[]{new Color(0.2f, 1f, 0.2f), new Color(0.1f,0.7f,0.1f)};
    Color[] CopperTradeColor = new Color[]{new Color(1f, 0.2f, 0.2f), new Color(0.7f,0.1f,0.1f)};
    Color[] WoodTradeColor = new Color[]{new Color(0.2f, 0.2f, 1f),new Color(0.1f,0.1f,0.7f)};
    Color[] StoneTradeColor = new Color[]{new Color(0.8f, 0.6f, 0.6f), new Color(0.5f,0.2f,0.2f)};
    /// <summary>
    /// Holds the Time.time of the last accepted arrival, not an elapsed span; ArrivedAtDestination
    /// uses it for a 0.1 s debounce.
    /// </summary>
    private float TimeSinceLastArrival = 0f;
    /// <summary>
    /// Resource tag copied into each ResourceTradePath that FindTradeRoute builds.
    /// </summary>
    private ResourceId mCurrentResourcePathSearching;

    private void Awake()
    {
        // The realm sim must set up its world map state before the player icon and nodes are
        // placed.
        RealmSimManager.Instance.SetupWorldMap();
        WorldInfo.Instance.PlayerMapIconTransform.position = GuildManager.Instance.GuildWorldMapLocation;
        // Unity's tag search returns only active objects, so inactive cities stay out of
        // mCityNodes. Each tagged object must carry a CityStageObject or the loop throws.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("City");
        mCityNodes         = new Dictionary<string, TravelDestinationObj>();
        foreach (GameObject city in objects)
        {
            CityStageObject cso = city.GetComponent<CityStageObject>();
            cso.Name = cso.name;
            // The ID comes from the scene object name. For example, a city object named "Riverton
            // " gets the key "riverton".
            cso.UniqueId = cso.Name.ToLowerInvariant().Trim();
            mCityNodes[cso.UniqueId] = cso;
        }


        mAllNodes         = new();
        // GetComponentsInChildren without includeInactive skips inactive children, so these
        // registrations rely on the nodes being active at this point.
        TravelDestinationObj[] nodes = PathNodesParent.GetComponentsInChildren<TravelDestinationObj>();
        foreach (var t in nodes)
        {
            mAllNodes[t.gameObject.name] = t;
        }

        // Dungeon nodes are registered before the loop below deactivates them; reversing the order
        // would hide them from this search.
        nodes = mInactiveDungeons.GetComponentsInChildren<TravelDestinationObj>();
        foreach (var t in nodes)
        {
            mAllNodes[t.gameObject.name] = t;
        }
        // Each dungeon Location must be unique. A duplicate is only logged and is still left in
        // the pool, and SetDungeonActive takes the first child whose Location matches.
        List<string> unique = new List<string>();
        for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
        {
            
            mInactiveDungeons.transform.GetChild(i).gameObject.SetActive(false);
            // Every child of the inactive parent needs a DungeonTravelDestinationObj, or this line
            // throws.
            var location = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>().Location;
            if (unique.Contains(location))
            {
                Debug.LogError(mInactiveDungeons.transform.GetChild(i).name + " is using a DungeonLocationEnum already set : " + location);
            }
            else
            {
                unique.Add(location);
            }
        }

        // Faction setup may finish later than this method, because the coroutine waits for the
        // faction data segment.
        StartCoroutine(_loadFactions());
        SetBordersVisibility(false);
        
        // The world-map segment is reported complete even if faction objects have not been filled
        // in yet.
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.WorldMapLoaded);
    }


    /// <summary>
    /// Polls once per frame until faction data is loaded, then links each "Faction" tagged scene
    /// object to its data record by lower-cased name. Unlike city IDs, the name is not trimmed, and
    /// a name missing from WorldFactions throws on lookup.
    /// </summary>
    private IEnumerator _loadFactions()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.WorldFactionsLoaded))
        {
            yield return null;
        }
        
        var objects = GameObject.FindGameObjectsWithTag("Faction");
        foreach (GameObject faction in objects)
        {
            WorldFactionStageObject wso = faction.GetComponent<WorldFactionStageObject>();
            wso.UniqueId = wso.name.ToLowerInvariant();
            wso.Data = DynamicDataManager.Instance.WorldFactions[wso.UniqueId];
            wso.Name = wso.Data.DisplayName;
            // Back-link from the data record to the scene object, which SetCityLights later uses
            // to reach faction lights.
            DynamicDataManager.Instance.WorldFactions[wso.UniqueId].StageObject = wso;
        }
    }

    #region Border and Region Visualization

    /// <summary>
    /// Flips border lines; turning them on switches faction region fills off.
    /// </summary>
    public void ToggleBorderVisibility()
    {
        SetBordersVisibility(!ShowBorders);

    }

    /// <summary>
    /// Borders and region fills are mutually exclusive. Enabling borders first disables regions,
    /// and disabling never calls back into the other method, so the two do not recurse.
    /// </summary>
    public void SetBordersVisibility(bool vis)
    {
        if (vis)
        {
            SetFactionRegions(false);
        }
        ShowBorders = vis; 
        
        bool show = ShowBorders;
        RegionBorder[] rBorders = Borders.GetComponentsInChildren<RegionBorder>();

        foreach (RegionBorder border in rBorders)
        {
            border.Art.enabled = show;
        }
    }

    public void ToggleFactionRegions()
    {
        SetFactionRegions(!ShowRegions);

    }

    /// <summary>
    /// Shows or hides the translucent faction fill on each region border, then mirrors the state on
    /// active war visuals and the map legend. Enabling it first hides border lines.
    /// </summary>
    public void SetFactionRegions(bool vis)
    {
        if (vis)
        {
            SetBordersVisibility(false);
        }
        ShowRegions = vis;
                
        bool show = ShowRegions;
        RegionBorder[] rBorders = Borders.GetComponentsInChildren<RegionBorder>();

        // Palette indexed by a faction's position in SimHouseDataManager.Instance.Factions; it has
        // nine entries.
        List<Color> newColors = new()
        {
            Color.magenta,
            Color.green,
            Color.blue,
            Color.yellow,
            Color.cyan,
            Color.white,
            Color.red,
            Color.gray,
            Color.black,
        };
        // Each border gets the colour of the first faction that lists its city, or index 0
        // (magenta) if none does. For example, a city owned by Factions[2] is filled blue at half
        // alpha.
        foreach (RegionBorder border in rBorders)
        {
            var colorIndex = 0;
            for (int i = 0; i < SimHouseDataManager.Instance.Factions.Count; i++)
            {
                if (SimHouseDataManager.Instance.Factions[i].GetCitiesInFaction().Contains(border.City))
                {
                    colorIndex = i;
                    break;
                }
            }
            
            border.ArtFill.gameObject.SetActive(show);
            if (show)
            {
                border.ArtFill.color = newColors[colorIndex];
                // Color is a struct, so the alpha is changed by building a new colour from the
                // current RGB with alpha 0.5.
                border.ArtFill.color = new Color(border.ArtFill.color.r, border.ArtFill.color.g, border.ArtFill.color.b, 0.5f);
            }
        }
        
        
        foreach (WarObject wo in RealmSimManager.Instance.ActiveWars)
        {
            wo.ToggleWarVisuals(vis);
        }
        
        // The legend is found by tag on every call, so the WorldMapCanvas object must exist with a
        // WorldMapCanvasUi component.
        var legend = GameObject.FindGameObjectWithTag("WorldMapCanvas")
            .GetComponent<WorldMapCanvasUi>().HouseMapLegend;
        legend.gameObject.SetActive(ShowRegions);

        if (ShowRegions)
        {
            legend.UpdateText();
        }

    }
    #endregion
    /// <summary>
    /// Lets every region border react to the sim starting.
    /// </summary>
    public void StartSim()
    {
        RegionBorder[] rBorders = Borders.GetComponentsInChildren<RegionBorder>();

        foreach (RegionBorder border in rBorders)
        {
            border.OnSimStart();
        }
    }

    /// <summary>
    /// Clearing IsLoaded makes the next enable run tryAndHideInactiveDungeons again.
    /// </summary>
    protected override void OnDisable()
    {
        IsLoaded = false;
        base.OnDisable();
    }

    /// <summary>
    /// Registers six actions that all share HandleInput, then defers the rest of setup to a
    /// coroutine so it runs a frame later.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        Inputs.Add(TioInputManager.Instance.RegisterInput("Move Camera",  HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move",  HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("ToggleBorders",  HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Begin Camping", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Open Quest Journal",  HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("StopSim",  HandleInput, this));

        StartCoroutine(OnEnableRoutine());
    }



    /// <summary>
    /// Waits 0.15 s, moves every active dungeon back to the inactive pool, then re-activates those
    /// still needed by active quests with a location. Each half has its own try block, so a failure
    /// while hiding still lets the re-show step run.
    /// </summary>
    IEnumerator tryAndHideInactiveDungeons()
    {
        yield return new WaitForSeconds(0.15f);
        //move all active dungeons back to the inactive dungeon gameobject
        //And set their visibility back to default
        try
        {
            // Active dungeons are gathered first and reparented in a second pass, because moving
            // children out while indexing mActiveDungeons would shift the indices and skip nodes.
            List<GameObject> activeDungeons = new List<GameObject>();
            for (int i = 0; i < mActiveDungeons.transform.childCount; i++)
            {
                var trans = mActiveDungeons.transform.GetChild(i);
                if (trans.TryGetComponent(out DungeonTravelDestinationObj _qdo))
                {
                    activeDungeons.Add(trans.gameObject);
                }
            }

            for (int i = 0; i < activeDungeons.Count; i++)
            {
                var trans = activeDungeons[i].transform;
                if (trans.TryGetComponent(out DungeonTravelDestinationObj _qdo))
                {
                    _qdo.SetAsInactive();
                    trans.SetParent(mInactiveDungeons.transform);
                    trans.gameObject.SetActive(false);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Had an issue setting the dungeon hidden " + e.Message);
        }
        try
        {
            //loop through all quests you have to find which ones you have a location for
            //then set them as visible
            var activeQuests = GuildManager.Instance.GetAllActiveQuests();
            for (int i = 0; i < activeQuests.Count; i++)
            {
                var quest = activeQuests[i];
                if (quest.HasLocation && quest.CurrentQuestState == QuestState.ACTIVE)
                {
                    SetDungeonActive(quest);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Had an issue setting the dungeons with quests to be visible " + e.Message);
        }
    }

    /// <summary>
    /// One frame after enable, re-hides dungeons if needed, matches city lights to the current
    /// light level, and snaps the camera to the guild's map position.
    /// </summary>
    IEnumerator OnEnableRoutine()
    {
        //bypass one frame
        yield return null;
        if (!IsLoaded)
        {
            StartCoroutine(tryAndHideInactiveDungeons());
        }
        

        if (GlobalLight != null)
        {
            //set with city lights
            SetCityLights(GlobalLight.intensity < 1);
        }
        
        mCameraPos = GuildManager.Instance.GuildWorldMapLocation;
        PlaceCameraNow();
        IsLoaded = true;
    }

    public bool ShowBorders = false;
    public bool ShowRegions = false;

    /// <summary>
    /// Edge-scrolls the camera when its conditions hold, then dispatches the action. It returns
    /// true only for an accepted StopSim or when the map is not loaded yet.
    /// </summary>
    bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (!WorldMapIsLoaded)
        {
            return true;
        }

            //for camera move speed
            if (!WorldInfo.Instance.IsSimRunning &&
                (ConsoleInitializer.WorldmapCameraEnabled &&
                 Application.isFocused &&
                 !WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera &&
                 !CityViewerController.Instance.IsInCity) &&
                GlobalPrefabs.Instance.SystemOptions.RequireWindowFocus != 0 &&
                Screen.fullScreen)
            {
                
                
                //CAM pan for edge of screen motion (Aeon style)
                
                float edgeDeadZone = 5;
                // This runs on every HandleInput call, whatever the action, so the pan amount per
                // second depends on how often input callbacks arrive.
                Vector2 pos = Mouse.current.position.ReadValue();
                float globalSpeedMultiplier = 2 * GlobalPrefabs.Instance.SystemOptions.GetCameraSpeedWorldUsable();
                        // The trigger band is the last 5 px inside the edge up to 30 px outside.
                        // On a 1920 px wide screen, x between 1915 and 1950 pans right at 200
                        // units per second times the camera speed option.
                        if (pos.x > Screen.width-edgeDeadZone && pos.x < Screen.width + 30)
                        {
                            mCameraPos += globalSpeedMultiplier * new Vector3(100, 0, 0) * Time.deltaTime;
                            
                        }
                        else if (pos.x < edgeDeadZone && pos.x > -30)
                        {
                            mCameraPos += globalSpeedMultiplier * new Vector3(-100, 0, 0) * Time.deltaTime;
                            
                            
                        }
                        
                        if (pos.y > Screen.height-edgeDeadZone && pos.y < Screen.height + 30)
                        {
                            mCameraPos += globalSpeedMultiplier * new Vector3(0, 100, 0) * Time.deltaTime;
                            
                        }
                        else if (pos.y < edgeDeadZone && pos.y > -30)
                        {
                            mCameraPos += globalSpeedMultiplier * new Vector3(0,  -100, 0) * Time.deltaTime;
                        }

            }

            // Actions with no case here fall through to return false, including "Move".
            switch (action)
            {
                case "Open Quest Journal":
                    if (inputValue.AsBool)
                        SystemsManager.Instance.ShowHideQuestJournal("");
                    break;
                // Cycles through three states on each press: nothing shown, then borders, then
                // faction regions, then nothing again. The press is read from TioInputManager
                // rather than from inputValue.
                case "ToggleBorders":
                    if (TioInputManager.Instance.HandleInput("ToggleBorders").AsBool)
                    {
                        if (!ShowBorders && !ShowRegions)
                        {
                            SetBordersVisibility(true);
                        }
                        else if (ShowBorders && !ShowRegions)
                        {
                            SetBordersVisibility(false);
                            SetFactionRegions(true);
                        }
                        else
                        {
                            SetFactionRegions(false);
                            
                        }
                    }
                    break;
                // Stick or key vector scaled by twice the camera speed option and by deltaTime.
                // For example, (1,0) at speed 1 moves 2 units per second.
                case "Move Camera":
                    if (!WorldInfo.Instance.IsSimRunning &&
                        !WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera &&
                        ConsoleInitializer.WorldmapCameraEnabled)
                    {
                        {
                            float globalSpeedMultiplier = 2 * GlobalPrefabs.Instance.SystemOptions.GetCameraSpeedWorldUsable();

                            {
                                Vector2 value = inputValue.AsVector2;
                                mCameraPos += globalSpeedMultiplier * new Vector3(value.x, value.y, 0) * Time.deltaTime;
                            }
                        }
                    }
                    break;
                case "Begin Camping":
                    if (inputValue.AsBool)
                    {
                        WorldInfo.Instance.StartCamping();
                    }
                    break;
                // The only action that reports itself handled by returning true.
                case "StopSim":
                    if (WorldInfo.Instance.IsSimRunning && inputValue.AsBool)
                    {
                        WorldInfo.Instance.StopSim();
                        return true;
                    }
                    break;
            }
            return false;
    }

   

    /// <summary>
    /// Spawns a dynamic destination at a position local to this object and shows it with
    /// QuestAndDialogueLoader's cachedQuestForCommand, so callers must set that quest first. The
    /// node is kept in DynamicTravelDestinationNodes so it is saved.
    /// </summary>
    public DynamicTravelDestinationObj CreateDestination(Vector3 position, string eventName, string id, bool destroyOnArrival, string metaData)
    {
        GameObject newNode =
            Instantiate(DynamicDestinationNodePrefab, Vector3.zero, Quaternion.identity, transform);
        newNode.transform.localPosition = position;
        DynamicTravelDestinationObj ddestination = newNode.GetComponent<DynamicTravelDestinationObj>();
        ddestination.DestroyOnArrival = destroyOnArrival;
        ddestination.EventToPlayOnArrival = eventName;
        ddestination.Id = id;
        ddestination.MetaData = metaData;
        ddestination.ShowDungeon(QuestAndDialogueLoader.Instance.cachedQuestForCommand);
        DynamicTravelDestinationNodes.Add(ddestination);
        return ddestination;
    }

    /// <summary>
    /// Chooses a dungeon Location for an active quest by walking its FindDungeonQualifiers in
    /// order, then claims it through SetDungeonActive. potentialDungeons is shared across
    /// qualifiers, so candidates from an earlier qualifier such as IN_CITY remain in the pool for
    /// later ones such as CLOSEST_AVAILABLE or a terrain filter.
    /// </summary>
    public void AssignDungeonToQuest(CachedQuest quest)
    {
        List<Transform> potentialDungeons = new();
        if (quest.CurrentQuestState == QuestState.ACTIVE)
        {
            foreach (var qual in quest.FindDungeonQualifiers)
            {
                switch (qual)
                {
                    // Marks the quest as located without changing DungeonLocation.
                    case FindDungeonLocation.NONE:
                        quest.HasLocation = true;
                        break;
                    // Only collects in-city candidates; a later qualifier must choose among them.
                    case FindDungeonLocation.IN_CITY:
                        for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                        {
                            if (mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>().IsInCity)
                            {
                                potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                            }
                        }
                        break;
                    case FindDungeonLocation.RIVAL_HOUSE:
                        {
                            // Targets the seat of the lowest-reputation house under the current
                            // city's ruler; names are compared case-insensitively.
                            var rivalHouse = GuildManager.Instance.GetCurrentCity().Ruler.GetHouseWithLowestRep(true).Seat.UniqueId;
                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.ClosestCity.ToLowerInvariant() == rivalHouse.ToLowerInvariant() && !item.IsInCity)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }

                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    // Picks at random among out-of-city dungeons in the player's current kingdom.
                    case FindDungeonLocation.RANDOM_IN_REGION:
                        {
                            Debug.Log("looking for random dungeon");
                            var region = GuildManager.Instance.GetCurrentKingdom().IdName;

                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                if (mInactiveDungeons.transform.GetChild(i).TryGetComponent<DungeonTravelDestinationObj>(out var dod))
                                {
                                    if (dod.Region == region && !dod.IsInCity)
                                    {
                                        potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                    }
                                }
                                else
                                {
                                    Debug.Log("Found a dungeon without a travel destination object");
                                }
                            }

                            Debug.Log("potential dungeons " + potentialDungeons.Count);
                            if (potentialDungeons.Count == 0)
                            {
                                // With no candidates, the qualifiers are replaced by
                                // CLOSEST_AVAILABLE and the method recurses. The recursive call
                                // runs the whole method, including SetDungeonActive, on the new
                                // list, while this loop keeps enumerating the old list object.
                                quest.FindDungeonQualifiers = new List<FindDungeonLocation>();
                                quest.FindDungeonQualifiers.Add(FindDungeonLocation.CLOSEST_AVAILABLE);
                                AssignDungeonToQuest(quest);
                            }
                            else
                            {
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                                quest.HasLocation = true;
                                Debug.Log("dungeon assigned");
                            }
                        }
                        break;
                    // Random out-of-city dungeon whose ClosestCity matches the current city ID
                    // exactly; case is not folded here.
                    case FindDungeonLocation.RANDOM_IN_COUNTY:
                        {
                            var currentCity = GuildManager.Instance.GetCurrentCity();

                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.ClosestCity == currentCity.UniqueId && !item.IsInCity)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }
                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    // With an empty pool, takes generic dungeons near the current city in
                    // round-robin order. Otherwise it prefers the first pooled candidate near the
                    // current city and falls back to the first in the pool.
                    case FindDungeonLocation.CLOSEST_AVAILABLE:
                        {
                            GameObject closest = null;

                            var currentCity = GuildManager.Instance.GetCurrentCity();
                            if (potentialDungeons.Count == 0)
                            {
                                for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                                {
                                    var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                    if (item.ClosestCity == currentCity.UniqueId && item.IsGeneric)
                                    {
                                        potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                    }
                                }

                                if (potentialDungeons.Count > 0)
                                {
                                    // Wraps the per-city cursor. With three candidates and a
                                    // stored index of 3, it resets to 0, picks candidate 0 and
                                    // stores 1 for next time.
                                    if (currentCity.LastLocalDungeonIndexAccessed >= potentialDungeons.Count)
                                    {
                                        currentCity.LastLocalDungeonIndexAccessed = 0;
                                    }

                                    closest = potentialDungeons[currentCity.LastLocalDungeonIndexAccessed++].gameObject;
                                }

                            }
                            else
                            {
                                for (int i = 0; i < potentialDungeons.Count; i++)
                                {
                                    if (potentialDungeons[i].GetComponent<DungeonTravelDestinationObj>().ClosestCity == currentCity.UniqueId)
                                    {
                                        closest = potentialDungeons[i].gameObject;
                                        break;
                                    }
                                }

                                if (closest == null)
                                {
                                    closest = potentialDungeons[0].gameObject;
                                }
                            }
                            if (closest == null)
                            {
                                // No match leaves the quest without a location, so
                                // SetDungeonActive cannot find a node for it.
                                quest.HasLocation = false;
                            }
                            else
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = closest.GetComponent<DungeonTravelDestinationObj>()
                                    .Location;
                            }
                        }
                        break;
                    // The terrain cases add matching dungeons to whatever an earlier qualifier
                    // collected, then pick uniformly from the whole pool.
                    case FindDungeonLocation.TERRAIN_SNOW:
                        {
                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.Terrain == WorldMapTerrainType.Snow)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }
                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    case FindDungeonLocation.TERRAIN_SAND:
                        {
                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.Terrain == WorldMapTerrainType.Sand)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }
                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    case FindDungeonLocation.TERRAIN_MARSH:
                        {
                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.Terrain == WorldMapTerrainType.Marsh)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }
                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    case FindDungeonLocation.TERRAIN_GRASS:
                        {
                            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
                            {
                                var item = mInactiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                                if (item.Terrain == WorldMapTerrainType.Grass)
                                {
                                    potentialDungeons.Add(mInactiveDungeons.transform.GetChild(i));
                                }
                            }
                            if (potentialDungeons.Count > 0)
                            {
                                quest.HasLocation = true;
                                quest.DungeonLocation = potentialDungeons[UnityEngine.Random.Range(0, potentialDungeons.Count)].GetComponent<DungeonTravelDestinationObj>().Location;
                            }
                        }
                        break;
                    // Makes no choice; a location must come from another qualifier.
                    case FindDungeonLocation.ON_PATH:
                        break;
                }
            }
        }

        // Runs even when the quest is not active, and SetDungeonActive then does nothing for it.
        SetDungeonActive(quest);
    }

    public TravelDestinationObj GetCurrentTravelNode()
    {
        return CurrentNode;
    }

    /// <summary>
    /// Drops the current travel target and stops the player icon's pathing movement.
    /// </summary>
    public void StopWorldMapTravel()
    {
        WorldInfo.Instance.CurrentlyTravelingTo = "";
        WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().canMove = false;
        IsTraveling = false;
    }

    /// <summary>
    /// Handles reaching a map destination: stops the sim, resolves the destination node, enters it,
    /// clears it and autosaves. Calls within 0.1 s of the last accepted one are ignored; for
    /// example, arrivals at t=5.00 and t=5.05 run once.
    /// </summary>
    public void ArrivedAtDestination()
    {
        if (Time.time - TimeSinceLastArrival > 0.1f)
        {
            WorldInfo.Instance.StopSim();
            if (WorldInfo.Instance.DestinationNode == null)
            {
                // With no recorded destination node, it falls back to the node the pathing
                // component was heading for.
                WorldInfo.Instance.UpdateCurrentDestinationNode(WorldInfo.Instance.PlayerMapIconTransform
                    .GetComponent<AIPath2DWorldMapPlayer>().Destination);
            }

            // The node is handed to GuildManager before WorldInfo clears its destination, so the
            // entered node is captured first.
            GuildManager.Instance.DestinationNode = WorldInfo.Instance.DestinationNode;

            GuildManager.Instance.DestinationNode.AttemptToEnter();
            WorldInfo.Instance.ClearDestination();
            SaveLoadManager.Instance.DoAutoSave();
            TimeSinceLastArrival = Time.time;
        }
    }

    /// <summary>
    /// Records the city and destroys every drawn route. Decrementing i after RemoveAt keeps the
    /// index on the element that shifted into the removed slot, so every entry is visited.
    /// </summary>
    public void ShowTradeRoutes(string cityid)
    {
        ShowTradeRoutesCityId = cityid;
        for (int i = 0; i < mTradeRoutes.Count; i++)
        {
            mTradeRoutes[i].AnimatedLine.Reset();
            Destroy(mTradeRoutes[i].AnimatedLine.gameObject);
            mTradeRoutes.RemoveAt(i--);
        }
    }

    void DrawActiveTradeRoutes()
    {
    }

    /// <summary>
    /// Returns stage nodes of sim cities within range of pos, measured in the XY plane with an
    /// inclusive bound. Sim cities without a scene node are skipped.
    /// </summary>
    List<TravelDestinationObj> GetCitiesWithinRange(Vector2 pos, float range)
    {
        List<TravelDestinationObj> cities = new List<TravelDestinationObj>();
        var cityData = RealmSimManager.Instance.GetCities();
        foreach (var t in cityData)
        {
            if (mCityNodes.ContainsKey(t.UniqueId))
            {
                if (Vector2.Distance(pos, mCityNodes[t.UniqueId].transform.position) <= range)
                {
                    cities.Add(mCityNodes[t.UniqueId]);
                }
            }
        }

        return cities;
    }

    //begin Quest Dungeons


    public void SetDungeonActive(CachedQuest quest)
    {
        if (quest != null && quest.CurrentQuestState == QuestState.ACTIVE)
        {
            var location = quest.DungeonLocation;
            var questNodeName = quest.Quest.NodeName;
            
            for (int i = 0; i < mInactiveDungeons.transform.childCount; i++)
            {
                if (mInactiveDungeons.transform.GetChild(i).TryGetComponent(out DungeonTravelDestinationObj dod)
                    && dod.Location == location)
                {
                    // Stored so SetDungeonInactive can later find this node by quest.
                    dod.QuestNodeName = questNodeName;
                    dod.transform.SetParent(mActiveDungeons.transform);
                    dod.ShowDungeon(quest);
                    return;
                }
            }
        }
    }
    //end Quest Dungeons


    public void SetDungeonInactive(string questNodeName)
    {
        for (int i = 0; i < mActiveDungeons.transform.childCount; i++)
        {
            DungeonTravelDestinationObj location = mActiveDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
            if (location != null && location.QuestNodeName == questNodeName )
            {
                location.SetAsInactive();
                location.QuestNodeName = "";
                location.transform.SetParent(mInactiveDungeons.transform);
                location.gameObject.SetActive(false);
                return;
            }
        }
    }

    void Update()
    {
        var state = GameSceneManager.Instance.CurrentWorldState;
    }

    /// <summary>
    /// Builds one trade route from the path found on the "AStarPathStart" object. It unsubscribes
    /// itself first, so each subscription to OnPathfindingComplete produces exactly one route.
    /// </summary>
    void FindTradeRoute()
    {
        EventManager.Instance.OnPathfindingComplete -= FindTradeRoute;

        // Create Line
        GameObject animatedLineGO = Instantiate(Loader.Instance.LoadAsset("Prefabs/Utility/AnimatedLineRenderer.prefab"),  Vector3.zero, Quaternion.identity);
        AnimatedLineRenderer animatedLine = animatedLineGO.GetComponent<AnimatedLineRenderer>();
        var nodePath = new List<Vector3>(GameObject.Find("AStarPathStart").GetComponent<AIPath2DWorldMapPlayer>().CurrentPath);
        ResourceTradePath trp = new ResourceTradePath();
        trp.Resource = mCurrentResourcePathSearching;
        for (int j = 0; j < nodePath.Count; j++)
        {
            // Each new route is raised 5 units per route already stored so overlapping lines stay
            // apart. For example, the third route is shifted up by 10.
            nodePath[j] = nodePath[j]
                          + new Vector3(0.0f, 5 * mTradeRoutes.Count, 0.0f);
            
            animatedLine.Enqueue(nodePath[j]);
            
        }

        // Save path
        trp.Path = nodePath;
        trp.AnimatedLine = animatedLine;
        mTradeRoutes.Add(trp);
    }

    /// <summary>
    /// A speed of 0 jumps the target at once. Any other value is passed to the tween as its
    /// duration in seconds, using linear easing.
    /// </summary>
    public void SetCameraPos(Vector3 camPos, float speed)
    {
        if (speed == 0)
        {
            mCameraPos = camPos;
        }
        else
        {
            StartCoroutine(_setCamPosTween(camPos, speed, ScaleFuncs.Linear));

        }
    }

    /// <summary>
    /// Cancellation flag shared by camera tweens. A new tween sets it false and waits a frame, so a
    /// running loop sees false and exits before the new one starts.
    /// </summary>
    bool isCamAnimating = false;

    private IEnumerator _setCamPosTween(Vector3 pos, float speed, ScaleFunc scaleFunc)
    {
        isCamAnimating = false;
        yield return null;
        
        isCamAnimating = true;
        Vector3Tween tween = new();
        
        tween.Start(mCameraPos, pos, speed, scaleFunc);

        // Ends when the tween finishes or another tween cancels it. Each step only writes
        // mCameraPos; FixedUpdate still clamps and applies it.
        while (tween.State == TweenState.Running && isCamAnimating)
        {
            Debug.Log("cam tween "+ Random.Range(0f,10000f));
            tween.Update(Time.deltaTime);
            mCameraPos = tween.CurrentValue;
            yield return null;
        }

        isCamAnimating = false;
    }

    /// <summary>
    /// Instant move; same as passing speed 0.
    /// </summary>
    public void SetCameraPos(Vector3 camPos)
    {
        SetCameraPos(camPos, 0);
    }
    /// <summary>
    /// Only acts in the WORLD_MAP state. While the sim runs, the camera closes 0.75 × deltaTime of
    /// the gap to the guild each step and a trot sound plays at most every 0.8 s.
    /// </summary>
    void FixedUpdate()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            if (WorldInfo.Instance.IsSimRunning)
            {
                mCameraPos = Vector3.Lerp(mCameraPos, GuildManager.Instance.GuildWorldMapLocation, 0.75f * Time.deltaTime);
                if (Time.time - LastGallopSound > 0.8f)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.HorseTrot);
                    LastGallopSound = Time.time;
                }
            }
            
            // when this was happening overly when you did things, the camera was jittering.
            if (!CameraAnimManager.Instance.Effects.IsZooming && !_animatingScourgeAttackCamera)
            {
                PlaceCameraNow();
            }
         }
    }

    /// <summary>
    /// Clamps the target and moves the camera there 10 units toward negative z. For example, (5000,
    /// -200) becomes (4700, -500) and the camera sits at (4700, -500, -10).
    /// </summary>
    public void PlaceCameraNow()
    {
        // Building a Vector2 drops z, so mCameraPos always ends with z = 0 here.
        mCameraPos = new Vector2(Mathf.Min(4700, Mathf.Max(mCameraPos.x, 0)), Mathf.Max(-3300, Mathf.Min(mCameraPos.y, -500)));
        CameraAnimManager.Instance.CameraPosition = mCameraPos - new Vector3(0, 0, 10);
    }
    
    public bool _animatingScourgeAttackCamera = false;
    private float LastGallopSound;

    /// <summary>
    /// Forces normal time scale so the attack animation plays at real speed. No new sequence is
    /// started while one is already animating.
    /// </summary>
    public void DoScourgeAttackonCity(CityDetails city)
    {
        Time.timeScale = 1f;
        if (!_animatingScourgeAttackCamera)
        {
            StartCoroutine(_focusOnPosition(city));
        }
    }

    /// <summary>
    /// Camera shake for the dragon attack. Every phase works from a snapshot of the camera position
    /// and restores it at the end, and the final line writes that position back into mCameraPos.
    /// Offsets are applied only when the ScreenShake option is on, but the waits and timing run
    /// either way.
    /// </summary>
    IEnumerator _doDragonScreenShake()
    {
        float time = Time.time;
        Vector3 camPos = mCameraPos;
        // First jolt: for 0.35 s, offsets of up to 20 units on each axis from the integer
        // Random.Range overload.
        while (Time.time - time < 0.35)
        {
            if (GlobalPrefabs.Instance.SystemOptions.ScreenShake)
            {
                CameraAnimManager.Instance.CameraPosition = camPos - new Vector3(Random.Range(-20, 20), Random.Range(-20, 20), 10);
            }
            yield return new WaitForSeconds(0.002f);
        }
        
        CameraAnimManager.Instance.CameraPosition = camPos;
        yield return new WaitForSeconds(6);
        
        while (Time.time - time < 0.5)
        {
            if (GlobalPrefabs.Instance.SystemOptions.ScreenShake)
            {
                CameraAnimManager.Instance.CameraPosition = camPos - new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), 10);
            }
            yield return new WaitForSeconds(0.0035f);
        }
        CameraAnimManager.Instance.CameraPosition = camPos;
        
        time = Time.time;
        camPos = CameraAnimManager.Instance.CameraPosition;
        // Four seconds of small drift, each hop tweened rather than snapped.
        while (Time.time - time < 4)
        {
            if (GlobalPrefabs.Instance.SystemOptions.ScreenShake)
            {
                var targetPos = camPos - new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), 10);
                Vector3Tween tw = new();
                // Hop duration is 0.005 s per unit of distance, and the 10-unit z offset counts
                // toward it. An offset of (3,4) gives about 11.18 units, so roughly 0.056 s.
                tw.Start(CameraAnimManager.Instance.CameraPosition, targetPos, Vector3.Distance(targetPos, camPos) * 0.005f, ScaleFuncs.Linear);

                while (tw.State == TweenState.Running)
                {
                    tw.Update(Time.deltaTime);
                    CameraAnimManager.Instance.CameraPosition = tw.CurrentValue;
                    yield return null;
                }

                CameraAnimManager.Instance.CameraPosition = tw.EndValue;
            }
            
            yield return new WaitForSeconds(0.0075f);
        }
        
        // Eases back to the snapshot position over 1 s.
        Vector3Tween FinalTween = new();
        FinalTween.Start(CameraAnimManager.Instance.CameraPosition, camPos, 1, ScaleFuncs.SineEaseOut);
        while (FinalTween.State == TweenState.Running)
        {
            FinalTween.Update(Time.deltaTime);
            CameraAnimManager.Instance.CameraPosition = FinalTween.CurrentValue;
            yield return null;
        }

        CameraAnimManager.Instance.CameraPosition = FinalTween.EndValue;
        
        yield return new WaitForSeconds(4);
        
        time = Time.time;
        camPos = CameraAnimManager.Instance.CameraPosition;

        // Final 0.3 s jolt after a 4 s pause, up to 10 units each way.
        while (Time.time - time < 0.3)
        {
            if (GlobalPrefabs.Instance.SystemOptions.ScreenShake)
            {
                CameraAnimManager.Instance.CameraPosition = camPos - new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), 10);
                
            }
            yield return new WaitForSeconds(0.004f);
        }
        CameraAnimManager.Instance.CameraPosition = camPos;
        mCameraPos = CameraAnimManager.Instance.CameraPosition;
     
    }

    /// <summary>
    /// Zooms in after 3 s, zooms again 2.35 s later, then zooms out one second after that. It runs
    /// alongside the shake.
    /// </summary>
    IEnumerator _doDragonScreenZoom()
    {
        yield return new WaitForSeconds(3);
        CameraAnimManager.Instance.Effects.ZoomIn(1.5f, ScaleFuncs.SineEaseOut, CameraAnimManager.Instance.CameraPosition, false, 0.75f);
        yield return new WaitForSeconds(2.35f);
     
        CameraAnimManager.Instance.Effects.ZoomIn(1, ScaleFuncs.Linear, CameraAnimManager.Instance.CameraPosition, false, 0.7f);

        yield return new WaitForSeconds(1);

        CameraAnimManager.Instance.Effects.ZoomOut(0.2f, 0.7f, 0, ScaleFuncs.Linear,false);
    }
    
    /// <summary>
    /// Starts about three seconds after the dragon spawns and launches shake and zoom in parallel.
    /// It drops the global light to 0.35 almost at once, then to 0.25 over 1.5 s, back to 0.35
    /// after 5 s, and to 0.5 after another 8 s. Demo builds end the demo once the lighting
    /// finishes.
    /// </summary>
    IEnumerator _doDragonScreenAnimations()
    {
        yield return null;
        yield return new WaitForSeconds(2.95f);
        StartCoroutine(_doDragonScreenShake());
        StartCoroutine(_doDragonScreenZoom());
        
        FloatTween LightTween = new();
        LightTween.Start(GlobalLight.intensity,0.35f, 0.035f, ScaleFuncs.Linear);
        while (LightTween.State == TweenState.Running)
        {
            LightTween.Update(Time.deltaTime);
            GlobalLight.intensity = LightTween.CurrentValue;
            yield return null;
        }
        
        LightTween = new();
        LightTween.Start(GlobalLight.intensity,0.25f, 1.5f, ScaleFuncs.SineEaseOut);
        while (LightTween.State == TweenState.Running)
        {
            LightTween.Update(Time.deltaTime);
            GlobalLight.intensity = LightTween.CurrentValue;
            yield return null;
        }
        yield return new WaitForSeconds(5);
        LightTween = new();
        LightTween.Start(GlobalLight.intensity,0.35f, 1, ScaleFuncs.SineEaseOut);
        while (LightTween.State == TweenState.Running)
        {
            LightTween.Update(Time.deltaTime);
            GlobalLight.intensity = LightTween.CurrentValue;
            yield return null;
        }
        yield return new WaitForSeconds(8);
        
        LightTween = new();
        LightTween.Start(GlobalLight.intensity,0.5f, 1.5f, ScaleFuncs.SineEaseOut);
        while (LightTween.State == TweenState.Running)
        {
            LightTween.Update(Time.deltaTime);
            GlobalLight.intensity = LightTween.CurrentValue;
            yield return null;
        }
        
        if (Boot.DEMO_MODE)
        {
            QuestAndDialogueLoader.Instance.TriggerEndOfDemo();
        }
    }

    /// <summary>
    /// Only stage objects active in the hierarchy get their lights changed; the player light fades
    /// separately in a coroutine.
    /// </summary>
    public void SetCityLights(bool vis)
    {
        foreach (CityDetails city in RealmSimManager.Instance.GetCities())
        {
            if (city.stageObject.isActiveAndEnabled)
                city.stageObject.SetLightsVisible(vis);
        }
        foreach (WorldFactionDetails faction in DynamicDataManager.Instance.WorldFactions.Values)
        {
            if (faction.StageObject.isActiveAndEnabled)
                faction.StageObject.SetLightsVisible(vis);
        }
        StartCoroutine(ShowPlayerLight(vis));
        
    }

    /// <summary>
    /// Fades the player light only when its active state differs from the request. The tween runs
    /// for 1.5 s and is scaled by 0.7, so the light peaks at 0.7 intensity.
    /// </summary>
    IEnumerator ShowPlayerLight(bool vis)
    {
        if (PlayerLight.gameObject.activeInHierarchy != vis)
        {
            var start = vis ? 0 : 1;
            var end = vis ? 1 : 1;
            FloatTween tween = new();
            tween.Start(start, end, 1.5f, ScaleFuncs.SineEaseOut);
            PlayerLight.gameObject.SetActive(vis);

            PlayerLight.intensity = start;
            while (tween.State == TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                PlayerLight.intensity = tween.CurrentValue * 0.7f;
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Full dragon attack on one city. It clears the city's positive regional events, waits for any
    /// running attack animation, dims the map, pans to the city, spawns the dragon with sound and
    /// effects, pans back and posts the notification. The guard flag is held from the pan until the
    /// end, which also blocks edge scrolling and the FixedUpdate camera.
    /// </summary>
    IEnumerator _focusOnPosition(CityDetails city)
    {
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.ThrivingTrade, city);
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.NobleBanquet, city);
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Fair, city);
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.GreatHunt, city);
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Tournament, city);
        // Queues this attack behind one already animating instead of overlapping it.
        while (_animatingScourgeAttackCamera)
        {
            yield return null;
        }
        
        _animatingScourgeAttackCamera = true;
        Vector3 oldPos = mCameraPos;
        
        //Dim worldmap
        FloatTween tween = new();
        tween.Start(GlobalLight.intensity, 0.4f, 1f, ScaleFuncs.SineEaseInOut);
        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            GlobalLight.intensity = tween.CurrentValue;
            yield return null;
        }

        SetCityLights(true);

        yield return new WaitForSeconds(0.5f);
        Vector3 pos = city.stageObject.transform.position;
        // Keeps the view inside the map for the current screen size. On 1920×1080, a city at (100,
        // -200) becomes (897, -540), since x is at least -63 + 960 and y at most -540.
        pos = new Vector2(Mathf.Min(3880-64, Mathf.Max(pos.x, -63 + Screen.width * 0.5f)), Mathf.Max(-(2880-61), Mathf.Min(pos.y,-(Screen.height * 0.5f))));

        float dist = Vector2.Distance(mCameraPos, pos);
        Vector2Tween camTween = new();
        // Pan duration grows with distance at 1000 units per second, so a 2000-unit pan takes 2 s.
        camTween.Start(mCameraPos, pos, dist / 1000f, ScaleFuncs.SineEaseInOut);
        while (camTween.State == TweenState.Running)
        {
            camTween.Update(Time.deltaTime);
            mCameraPos = new Vector3(camTween.CurrentValue.x, camTween.CurrentValue.y, -10);
            CameraAnimManager.Instance.CameraPosition = mCameraPos;
            yield return null;
        }

        mCameraPos = pos;
        CameraAnimManager.Instance.CameraPosition = mCameraPos;
        
        
        city.stageObject.SetOverheadTextAlphaIsVisible(false);
        yield return new WaitForSeconds(0.8f);
        
        if (Boot.DEMO_MODE)
        {
            FModSounds.Instance.StopMusic();
        }
        
        FModSounds.Instance.PlayOneShot(FModEvents.ThunderCrack);
        yield return new WaitForSeconds(0.8f);
        
        FModSounds.Instance.PlayMusic(FModEvents.DragonAttack);
        
        
        // The dragon appears at the city's real position, not the clamped camera target.
        Instantiate(DragonAttackPrefab, city.stageObject.transform.position, Quaternion.identity);
        FModSounds.Instance.PlayOneShot(FModEvents.DragonAppear);

        StartCoroutine(_doDragonScreenAnimations());
        
        // Birds near the city are removed 9.2 s after the dragon spawns, and the city's overhead
        // text returns 10.8 s later.
        yield return new WaitForSeconds(9.2f);
        
        var birds = FindObjectOfType<WorldMapWeather>();
        if (birds != null)
        {
            birds.KillBirds(city.stageObject.transform.position);
        }

        yield return new WaitForSeconds(10.8f);
        city.stageObject.SetOverheadTextAlphaIsVisible(true);
        yield return new WaitForSeconds(1);

        NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.WorldEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, "The dragon has attacked " + city.CityNameDisplay));
        // The DragonAttack event is added only after the animation, so it replaces the positive
        // events removed at the start.
        WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.DragonAttack, city);

        dist = Vector2.Distance(mCameraPos, oldPos);
        camTween = new ();
        camTween.Start(mCameraPos, oldPos, dist / 1000f, ScaleFuncs.SineEaseInOut);
        while (camTween.State == TweenState.Running)
        {
            camTween.Update(Time.deltaTime);
            mCameraPos = new Vector3(camTween.CurrentValue.x, camTween.CurrentValue.y, -10);
            CameraAnimManager.Instance.CameraPosition = mCameraPos;

            yield return null;
        }

        mCameraPos = oldPos;
        CameraAnimManager.Instance.CameraPosition = mCameraPos;
        
        
        FModSounds.Instance.PlayRegionalSpecificMusic(false);
        yield return new WaitForSeconds(0.5f);
        
        // Travel resumes only if no scripted scene is bound to the after-attack trigger.
        if (!ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.AFTER_DRAGON_ATTACK))
        {
            WorldInfo.Instance.ResumeTravel();
        }
        
        // Checked before the guard clears, so a follow-up EndScourge can run while the flag is
        // still set.
        RealmSimManager.Instance.ScourgeDragonManager.DoCheckIfScourgeIsOver();
        
        _animatingScourgeAttackCamera = false;
    }

    public void EndScourge()
    {
        StartCoroutine(_endScourge());
    }
    
    /// <summary>
    /// Turns city lights off, raises global light to full over 1.5 s, then re-runs SetCityLights.
    /// Intensity is 1 at that point, so the lights stay off. Then the advisor message is shown.
    /// </summary>
    private IEnumerator _endScourge()
    {
        SetCityLights(false);
        FloatTween tween = new();
        tween.Start(GlobalLight.intensity, 1, 1.5f, ScaleFuncs.SineEaseInOut);
        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            GlobalLight.intensity = tween.CurrentValue;
            yield return null;
        }
        
        SetCityLights((GlobalLight.intensity < 1));

        QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Scourge Ended","",
            "The Scourge has ended. There will be many people trying to rebuild in the wake of that dragon's attacks. We could look for some potential job opportunities with locals that have been affected.",
            "Thanks for the info.");
    }

    /// <summary>
    /// Field order here is a fixed format that LoadData reads back in the same order: light
    /// intensity, allowed destinations, node count, then six fields per node. Adding or reordering
    /// a field breaks older saves unless both sides change together.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(this.GlobalLight.intensity);
        
        writer.Write(DestinationsAllowedTravel);
        writer.Write(DynamicTravelDestinationNodes.Count);
        for (int i = 0; i < DynamicTravelDestinationNodes.Count; i++)
        {
            writer.Write(DynamicTravelDestinationNodes[i].QuestNodeName);
            writer.Write(DynamicTravelDestinationNodes[i].EventToPlayOnArrival);
            // Written as a world position, while CreateDestination later assigns the loaded value
            // as a local position under this object.
            writer.Write(DynamicTravelDestinationNodes[i].transform.position);
            writer.Write(DynamicTravelDestinationNodes[i].Id);
            writer.Write(DynamicTravelDestinationNodes[i].DestroyOnArrival);
            writer.Write(DynamicTravelDestinationNodes[i].MetaData);
        }
    }
    
    /// <summary>
    /// Reads the saved fields into temporary records and defers instantiation. The coroutine is
    /// started through SystemsManager rather than on this component.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        GlobalLight.intensity = reader.Read<float>();
        
        DestinationsAllowedTravel = reader.ReadList<string>();
        var c = reader.Read<int>();
        List<TempDynamicTraveObject> tempList = new List<TempDynamicTraveObject>();
        // A stored count of zero skips the loop and leaves an empty list for the coroutine.
        for (int i = 0; i < c; i++)
        {
            string questId = reader.Read<string>();
            string evtName = reader.Read<string>();
            Vector3 pos = reader.Read<Vector3>();
            string id = reader.Read<string>();
            bool destroyOnArrival = reader.Read<bool>();
            string metaData = reader.Read<string>();

            TempDynamicTraveObject tempObj = new TempDynamicTraveObject();
            tempObj.Quest = questId;
            tempObj.EventName = evtName;
            tempObj.Pos = pos;
            tempObj.Id = id;
            tempObj.MetaData = metaData;
            tempObj.DestroyOnArrival = destroyOnArrival;

            tempList.Add(tempObj);
        }

        SystemsManager.Instance.StartChildCoroutine(_finishLoadAfterLoaded(tempList));
    }

    /// <summary>
    /// Holds one saved dynamic destination until the save file has finished loading.
    /// </summary>
    private class TempDynamicTraveObject
    {
        public string Quest = "";
        public string EventName = "";
        public Vector3 Pos = Vector3.zero;
        public string Id = "";
        public string MetaData = "";
        public bool DestroyOnArrival = true;
    }
    
    /// <summary>
    /// Waits until SaveLoadManager has finished loading so active quests can be looked up, then
    /// recreates each node for its quest and refreshes the UI 0.1 s later.
    /// </summary>
    IEnumerator _finishLoadAfterLoaded(List<TempDynamicTraveObject> list)
    {
        while (SaveLoadManager.Instance.IsCurrentlyLoadingFile)
        {
            yield return null;
        }
        foreach (var tempObj in list)
        {
            // An entry with an empty quest name reuses whatever cachedQuestForCommand already
            // holds, possibly set by the previous entry.
            if (tempObj.Quest != "")
            {
                QuestAndDialogueLoader.Instance.cachedQuestForCommand = GuildManager.Instance.GetActiveQuestByNodeName(tempObj.Quest);
            }

            // Entries whose quest cannot be found are dropped, since CreateDestination needs a
            // cached quest to show the node.
            if (QuestAndDialogueLoader.Instance.cachedQuestForCommand != null)
            {
                CreateDestination(tempObj.Pos, tempObj.EventName, tempObj.Id, tempObj.DestroyOnArrival,tempObj.MetaData);
            }
        }
        yield return new WaitForSeconds(0.1f);
        WorldInfo.Instance.RefreshUiInfo();
    }
    
}
