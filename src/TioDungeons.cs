/*
 * Runs a dungeon scene from start to exit. Awake builds the map manager, starts the fade-in and
 * waits for quest data. GenerateFloor then reads a level JSON into a per-floor tile grid and
 * places the entrance, events, locked paths, a key and combat encounters, and InitNewFloor shows
 * that map and spawns the party. Input registered in OnEnable walks the party along pathfound
 * tiles; a tile can fire scripted events, dialogue or ShowParty, which swaps the map for a tile
 * prefab scene and may start combat, while ShowTileView and HidePartyView return to the map. Most
 * accessors read mFloorTiles[mCurrentFloor], so a floor must be generated or loaded first, and
 * SaveData and LoadData share one fixed field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using TinyTween;
using TIO;
using UnityEngine;
using UnityEngine.InputSystem;
using TIO.Quests;
using Tiles.pipeline;
using UnityEngine.Experimental.Rendering.Universal;


/// <summary>
/// TileEngine is the entry point for all tile/dungeon generation
/// </summary>
public class TioDungeons : InputHandlerBase 
{
    /// <summary>
    /// These statics are public and mutable; MAPSIZEX and MAPSIZEY fix the size of every floor's
    /// mTileGrid in GenerateFloor, so a level file, measured in 32-pixel cells plus one for
    /// mirroring, has to fit inside them.
    /// </summary>
    public static int LARGE_TILE_WIDTH = 700;
	public static int MAPSIZEX = 64;
	public static int MAPSIZEY = 64;
    private static int HALLWAY_ID = 0;
    private static int ROOM_ID = 1;
    private static int BIG_ROOM_ID = 2;
    /// <summary>
    /// Backing field for Instance, filled lazily on first access rather than in Awake.
    /// </summary>
    private static TioDungeons _instance;
    private Vector3 mFloorLocation = new Vector3(0.0f, 0.0f, 0.0f);
    private List<DungeonFloor> mFloorTiles = new List<DungeonFloor>();
    public Light2D AmbientLight;
    private Camera reflectionCamera;
    private DungeonDetails mDungeonDetails;

    private DungeonTile mCurrentTile;

    public TioDungeonTile CurHighlightedTile;
    public DungeonTile LastNonEndCapTile;
	/// <summary>
	/// Finds the first TioDungeons in the loaded scene on first use and caches it; if none exists
	/// the result stays null and the scene search runs again on every call.
	/// </summary>
	public static TioDungeons Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TioDungeons)) as TioDungeons;
			}
			return _instance;
		}
	}
    /// <summary>
    /// The y of the floor location copied from the tileset details each time GenerateFloor runs.
    /// </summary>
    public float FloorY{get { return mFloorLocation.y; }}
	public GameObject OnNewFloorTextPrefab;
	public GameObject AmbushAnimPrefab;
	public GameObject StartOfCombatAnimPrefab;
    public bool READY_TO_TRANSITION_IN = true;

    public float BonusGoldMultiplier = 1f;
    public float BonusXpMultiplier = 1f;
    public ExitDungeonUi ExitDungeonUi;
    public DungeonMapManager MapManager {get; private set;}
    /// <summary>
    /// LocationName, TileGrid and OccupiedTiles all index mFloorTiles with mCurrentFloor, so they
    /// throw until a floor has been generated or loaded, and they follow mCurrentFloor when it
    /// changes.
    /// </summary>
    public string LocationName { get { return mFloorTiles[mCurrentFloor].FloorName; } }

    public WorldInfoUi WorldInfoPrefab;
    public WorldInfoUi WorldInfoUi;

    public int CurrentFloor { get { return mCurrentFloor; } }
    /// <summary>
    /// Difficulty lives on the party manager; this property only forwards it.
    /// </summary>
    public int DungeonDifficulty {get {return PartyManager.Instance.CurrentDungeonDifficulty;}}
    public TileObject[,] TileGrid { get { return mFloorTiles[mCurrentFloor].mTileGrid; } }
    public List<TileObject> OccupiedTiles { get { return mFloorTiles[mCurrentFloor].mOccupiedTiles; } }

    /// <summary>
    /// Multiplier kept with the bonus multipliers and written and read by SaveData and LoadData, so
    /// a reload keeps it.
    /// </summary>
    public float NextEncounterEnemiesHpReducedToX = 1f;

    /// <summary>
    /// Starts true and nothing in this class changes it.
    /// </summary>
    private bool mSpawnFacingRight = true;
	/// <summary>
	/// Returns the same stored flag whatever position is passed.
	/// </summary>
	public bool PlayersFacingRightFromTile(Vector3 pos)
	{
		return mSpawnFacingRight;
	}

	/// <summary>
	/// Only the difficulty decides the result; the battle argument is not read. For example
	/// difficulty 4 gives 0.5 and difficulty 3 gives 0.25, while 0, negative values and anything
	/// above 5 fall to the default of 0.8, the same as 5.
	/// </summary>
	public float GetPercentElitesForEncounter(BattleEncounter battle, int difficulty)
	{
		float elitePercent = 0.0f;
		switch(difficulty)
		{
			case 1: elitePercent = 0; break;
			case 2: elitePercent = 0; break;
			case 3: elitePercent = 0.25f; break;
			case 4: elitePercent = 0.5f; break;
			case 5: elitePercent = 0.8f; break;
			default: elitePercent = 0.8f; break;
		}

		return elitePercent;
	}

    [SerializeField] public GameObject CharacterPointerAllyPrefab;
    [SerializeField] public GameObject CharacterPointerEnemyPrefab;
    [SerializeField] public Transform PartyFigures;
    [SerializeField] public GameObject TilePathPrefab;
    [SerializeField] public GameObject MapBgFog;
    [SerializeField] public GameObject ChannelingPreviewPrefab;
    [SerializeField] public CombatWeather Weather;
    [SerializeField] public GameObject Legend;
    [SerializeField] public GameObject MapGrid;
    
    /// <summary>
    /// Fader image under the Canvas-tagged object, found in Awake and faded by
    /// DoTransitionAnimation through its CanvasGroup alpha.
    /// </summary>
    private GameObject mFader;

    /// <summary>
    /// Index into mFloorTiles; GenerateFloor sets it to the newest floor and ChangeFloor moves it
    /// by one, so callers must keep it inside the list.
    /// </summary>
    private int mCurrentFloor = 0;
    /// <summary>
    /// Not used for logic here but saved and restored with the rest of the dungeon state.
    /// </summary>
    public int CurrentCampingIndex = 0;

    /// <summary>
    /// When true, WalkPartyToPosition skips its tween loop and snaps the party to the end position,
    /// and the prologue trimming in GenerateFloor does not run.
    /// </summary>
    public bool NotInADungeon;

    public GameObject mCellGrid;

    /// <summary>
    /// Set by the Cancel input and checked after each step of _moveToTilesAlongPath; that coroutine
    /// clears it both when it starts and when it ends, so an abort only affects the walk in
    /// progress.
    /// </summary>
    public bool AbortTileTraversal = false;
    /// <summary>
    /// False while DoTileEnginePostInit waits for quest data and builds the first floor, true once
    /// it has finished, including the save-loading case where no floor is built there.
    /// </summary>
    public bool finishedLoading;

    public bool PartyTileVisualsShowing = false;

    public List<TioDungeonTile> tempTileList = new List<TioDungeonTile>();
    /// <summary>
    /// Drives periodic party chatter in _newTileExplored. With both at 4, the fifth new tile that
    /// has no event, battle or dialogue (5 &gt; 4) raises the check and moves the threshold to 8,
    /// so the next chance comes on the ninth such tile.
    /// </summary>
    public int mNextPotentialDialogueInNumTiles = 4;
    public int mNumTilesToWaitForNextDialogueCheck = 4;

    /// <summary>
    /// Returns null for coordinates outside the current floor's grid and also for in-range cells
    /// that the level left empty.
    /// </summary>
    public TileObject GetTile(int x, int y)
	{
		if(x >= 0 && y >= 0 && x < TileGrid.GetLength(0) && y < TileGrid.GetLength(1))
		{
			return TileGrid[x, y];
		}
		
		return null;
	}

    [SerializeField] private SpriteRenderer SolidColorBg;

    TinyTween.FloatTween SolidTween = new TinyTween.FloatTween();
    float FloorYOffset = 1100;

    /// <summary>
    /// True for the whole run of ShowDungeonVisuals, so other code can tell the scene swap is still
    /// animating.
    /// </summary>
    public bool AnimatingInDungeonVisuals;

    /// <summary>
    /// Holds at most one optional quest; AddOptionalQuest replaces it and EndOptionalQuest resets
    /// it to an empty instance.
    /// </summary>
    private OptionalDungeonQuest OptionalQuest = new OptionalDungeonQuest();

    /// <summary>
    /// Changes the current floor's tileset type and reapplies that tileset's ambient light
    /// immediately, without rebuilding the grid.
    /// </summary>
    public void DebugForceTilsetChange(TileSetType tileset)
    {
        mFloorTiles[CurrentFloor].mTileSetType = tileset;
        AmbientLight.intensity = GetCurrentTileSettingsDetails().AmbientLightIntensity;

    }

    /// <summary>
    /// The theme is stored per floor and later passed to TileEngineHelper when ShowDungeonVisuals
    /// picks a tile prefab.
    /// </summary>
    public void SetTheme(string theme)
    {
        mFloorTiles[CurrentFloor].Theme = theme;
    }

    /// <summary>
    /// Builds one floor from a level file and makes it current. Callers need QuestAndDialogueLoader
    /// fully loaded, as DoTileEnginePostInit ensures, because tileset choice, event names and
    /// encounter groups come from quest data. The method also fills MapManager.TilesPaths and
    /// MapManager.LevelData, and ends by switching to the tile view state.
    /// </summary>
    void GenerateFloor()
    {
        // Level data is cleared and reloaded before FindLevel is used below.
        LevelManager.Instance.ClearData();
        LevelManager.Instance.LoadData();

        GameSceneManager.Instance.CurrentWorldState = WorldState.DUNGEON;
        DungeonFloor floor = new DungeonFloor();
        floor.mOccupiedTiles = new List<TileObject>();
        floor.mTileGrid = new TileObject[MAPSIZEX, MAPSIZEY];

        // A null quest sends generation down the regional path and later skips event assignment,
        // theme lookup and enemy creation.
        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        TileSetType tileSet;
        // Tileset precedence: a regional town picks the snow or green city set from the
        // destination terrain; regional outdoors or no quest uses a forced tileset if one is set,
        // otherwise the destination or last world map node's regional set; otherwise the active
        // quest's own tileset.
        if (TIO.Quests.QuestAndDialogueLoader.Instance.TilesetToLoadInto == TIO.Quests.TilesetToChoose.RegionalTown)
        {
            if (GuildManager.Instance.DestinationNode.Terrain == WorldMapTerrainType.Snow)
            {
                tileSet = TileSetType.citySnow;
            }
            else
            {
                tileSet = TileSetType.cityGreen;
            }
        }
        else if (TIO.Quests.QuestAndDialogueLoader.Instance.TilesetToLoadInto == TIO.Quests.TilesetToChoose.RegionalOutdoors || quest == null)
        {
            if (TIO.Quests.QuestAndDialogueLoader.Instance.ForceTilesetType != TileSetType.none)
            {
                tileSet = TIO.Quests.QuestAndDialogueLoader.Instance.ForceTilesetType;
            }
            else
            {
                // The destination node only supplies the tileset when it is a dungeon travel
                // destination; any other node type falls back to the last world map node.
                if (GuildManager.Instance.DestinationNode != null && GuildManager.Instance.DestinationNode is DungeonTravelDestinationObj)
                {
                    tileSet = GuildManager.Instance.DestinationNode.GetRegionalTileset();
                }
                else
                {
                    tileSet = GuildManager.Instance.LastWorldMapNode.GetRegionalTileset();
                }
            }

        }
        else
        {
            tileSet = QuestEngine.Instance.CurrentlyActiveQuest.TileSet;
        }

        // Both loader choices are reset after being read, so the next floor defaults to the
        // quest's tileset unless something sets them again.
        TIO.Quests.QuestAndDialogueLoader.Instance.TilesetToLoadInto = TIO.Quests.TilesetToChoose.QuestSpecific;
        TIO.Quests.QuestAndDialogueLoader.Instance.ForceTilesetType = TileSetType.none;

        // Any previous world info panel is removed here; a new one is only created when the party
        // is in a city.
        if (WorldInfoUi != null)
        {
            Destroy(WorldInfoUi.gameObject);
        }

        // Being in a city overrides every earlier choice and picks the snow or green city set from
        // the destination terrain.
        if (CityViewerController.Instance.IsInCity)
        {

            if (GuildManager.Instance.DestinationNode.Terrain == WorldMapTerrainType.Snow)
            {
                tileSet = TileSetType.citySnow;
            }
            else
            {
                tileSet = TileSetType.cityGreen;
            }


            WorldInfoUi = Instantiate(WorldInfoPrefab, GameObject.Find("Canvas").transform);
        }

        Debug.Log("Generating new floor - " + tileSet.ToString());

        // IsProcedurallyGenerated is cleared on the details object returned by the helper, because
        // layouts come from level files here.
        TilesetDetails tilesSettings = TileEngineHelper.Instance.GetTilesetDetails(tileSet);
        tilesSettings.IsProcedurallyGenerated = false;

        floor.mTileSetType = tilesSettings.Type;
        mFloorLocation = tilesSettings.FloorLocation;

        float AmbientLightIntensity = tilesSettings.AmbientLightIntensity;

        // An intensity of -1 in the tileset details means pick a random value between 0.55 and
        // 0.75 for this floor.
        if (AmbientLightIntensity == -1f)
        {
            AmbientLightIntensity = UnityEngine.Random.Range(0.55f, 0.75f);
        }

        AmbientLight.intensity = AmbientLightIntensity;

        CameraAnimManager.GetCamera().backgroundColor = tilesSettings.BackgroundColor;
        SolidColorBg.color = tilesSettings.BackgroundColor;
        // The solid background takes the tileset colour but stays hidden until ShowDungeonVisuals
        // shows a tile scene.
        SolidColorBg.enabled = false;

        mCellGrid.transform.position = tilesSettings.CellGridPosition;
       
        // Without a quest the floor is named after the current kingdom, otherwise after the
        // quest's dungeon location.
        if (quest == null)
        {
            floor.FloorName = GuildManager.Instance.GetCurrentKingdom().Name;
        }
        else
        {
            floor.FloorName = QuestEngine.Instance.CurrentlyActiveQuest.DungeonLocationName;
        }

        // The new floor goes to the end of the list; later floors are appended, never inserted.
        mFloorTiles.Add(floor);

        UpdateDungeonWeather();

        GetCurrentTileSettingsDetails().AllowDynamicHazards = true;

        // This must come before the grid fill below, because OccupiedTiles reads
        // mFloorTiles[mCurrentFloor] and would otherwise add rooms to an older floor.
        mCurrentFloor = mFloorTiles.Count - 1;

        //read level data and generate rooms/hallways based on information in that level data json
        if (quest == null)
        {
            SetTheme("Basic");
        }
        else
        {
            SetTheme(quest.Quest.Theme);
        }

        LevelData levelData = null;
        

        // A level already chosen on the map manager is reused; otherwise LevelManager finds one by
        // tileset with an empty name, and the choice is written back to the map manager below.
        if(MapManager.LevelData == null)
        {
            levelData = LevelManager.Instance.FindLevel(floor.mTileSetType, "");
        }
        else
        {
            levelData = MapManager.LevelData;
        }
        
        // The whole level file is read as text and deserialized into TioLevelJson; layer 0 carries
        // entities and layer 1 the cell data.
        StreamReader streamReader = new StreamReader(levelData.FilePath);
        TioLevelJson levelJson = JsonConvert.DeserializeObject<TioLevelJson>(streamReader.ReadToEnd());

        List<TileObject> occupiedAndPotentialBattleTiles = new List<TileObject>();

        
        MapManager.LevelData = levelData;

        //generate hallways
        int mapWidth = (int)levelJson.Width/32; //32 is the pixelsPerUnit of the image
        // Width and height become cell counts by integer division. For example a 640 by 480 pixel
        // level gives 20 by 15 cells, and with MapMultiplierX at -1 column 0 lands at x 20 and
        // column 19 at x 1, so the grid must be at least one cell wider and taller than the level.
        int mapHeight = (int)levelJson.Height/32;

        // The data array is walked row by row: tileX moves along a row and tileY counts rows.
        int tileY = 0; //travelling on a x/y grid at a time, and this denotes the y axis being traveled on.
        int tileX = 0; //this denotes the x axis being travelled on.

        // Value 0 makes a plain TileObject that is also added to OccupiedTiles, value 2 makes a
        // TilePathObject that is added to MapManager.TilesPaths, and any other value leaves that
        // grid cell null.
        foreach(long tile in levelJson.Layers[1].Data) //just looks at the full floor/wall data to start with
        {
            if(tile == 0 || tile == 2)
            {
                int tempTileX = tileX;
                int tempTileY = tileY;

                // A multiplier of -1 mirrors that axis, so the same level file can be laid out
                // flipped.
                if(MapManager.MapMultiplierX == -1f)
                {
                    //then we need to swap the x location around
                    tempTileX = mapWidth - tileX;
                }
                if(MapManager.MapMultiplierY == -1f)
                {
                    tempTileY = mapHeight - tileY;
                }

                if(tile == 0)
                {
                    Debug.Log("tileX = " + tempTileX + " | tileY = " + tempTileY);
                    floor.mTileGrid[tempTileX, tempTileY] = new TileObject();
                    OccupiedTiles.Add(floor.mTileGrid[tempTileX, tempTileY]);
                } 
                else if(tile == 2) 
                {
                    //this is a path, so add it to the list of paths
                    floor.mTileGrid[tempTileX, tempTileY] = new TilePathObject();
                    MapManager.TilesPaths.Add(floor.mTileGrid[tempTileX, tempTileY] as TilePathObject);
                }

                // Both kinds are marked occupied and store their mirrored grid coordinates, which
                // later lookups such as pathfinding and save reload compare against.
                floor.mTileGrid[tempTileX, tempTileY].occupied = true;
                floor.mTileGrid[tempTileX, tempTileY].x = tempTileX;
                floor.mTileGrid[tempTileX, tempTileY].y = tempTileY;
                floor.mTileGrid[tempTileX, tempTileY].isEntrance = false;
                floor.mTileGrid[tempTileX, tempTileY].isExit = false;                
            }            

            // Pre-increment moves to the next column and wraps at the row end. With a width of 20,
            // the twenty-first value sets tileX back to 0 and tileY to 1.
            if(++tileX == mapWidth) //if we have reached the end of the level on the x axis ( the right end in this case), go to next line
            {
                tileX = 0;
                tileY++;
            }
        }

        //parse in the other entities for this level and convert them into dungeon objects
        List<TileObject> scriptedLocations = new List<TileObject>();
        // Pools filled from the entity layer and consumed by the quest-driven assignment further
        // down.
        List<TileObject> optionalScriptedLocations = new List<TileObject>();
        List<TileObject> repeatableScriptedLocations = new List<TileObject>();
        List<TilePathObject> lockedTilePaths = new List<TilePathObject>();
        List<TileObject> possibleKeyLocations = new List<TileObject>();
        List<TileObject> positiveRepeatableEvents = new List<TileObject>();

        // Entity pixel positions become cells by integer division, so an entity at (70, 40) lands
        // on cell (2, 1), then gets the same mirroring as the grid.
        int singleEntitySize = 32; //based on the grid
        // Each entity has to sit on a cell that layer 1 filled, because the cases below use the
        // grid entry directly and a null cell would throw.
        foreach(Entity entity in levelJson.Layers[0].Entities)
        {
            int entityX = (int)entity.X/singleEntitySize;
            int entityY = (int)entity.Y/singleEntitySize;

            if(MapManager.MapMultiplierX == -1f)
            {
                //then we need to swap the x location around
                entityX = mapWidth - entityX;
            }
            if(MapManager.MapMultiplierY == -1f)
            {
                entityY = mapHeight - entityY;
            }


            //check the entity name to figure out what it is we are dealing with here
            switch(entity.Name)
            {
                // The start tile is flagged as the entrance and its coordinates stored on the
                // floor for InitNewFloor.
                case "Start":{
                    floor.mTileGrid[entityX, entityY].isEntrance = true;
                    floor.mStartingTileLoc = new Vector2(entityX, entityY);

                    floor.mTileGrid[entityX, entityY].scriptedEventName = entity.Values.ScriptedEventName;
                    floor.mTileGrid[entityX, entityY].Visual = TileVisual.LargeHallway;
                    
                    break;
                }
                // Only events whose name parses as an integer join scriptedLocations; those
                // numbers are later swapped for the quest's real event names. IsGoal marks the
                // tile as an exit.
                case "Event":{
                    floor.mTileGrid[entityX, entityY].scriptedEventName = entity.Values.ScriptedEventName;
                    int newI;
                    if(int.TryParse(floor.mTileGrid[entityX, entityY].scriptedEventName, out newI))
                    {
                        scriptedLocations.Add(floor.mTileGrid[entityX, entityY]);
                    }
                    
                    floor.mTileGrid[entityX, entityY].Visual = TileVisual.LargeHallway;
                    floor.mTileGrid[entityX, entityY].isExit = entity.Values.IsGoal;
                    break;
                }
                // Optional events only record the position here; the event names come from the
                // quest later.
                case "OptionalEvent":
                {
                    optionalScriptedLocations.Add(floor.mTileGrid[entityX, entityY]);
                    break;
                }
                // Repeatable spots may also be key candidates or reserved for positive events;
                // PossibleKeyLocation is read through .Value, so the entity must carry that
                // setting.
                case "RepeatableEvent":
                {
                    repeatableScriptedLocations.Add(floor.mTileGrid[entityX, entityY]);
                    if(entity.Values.PossibleKeyLocation.Value)
                    {
                        possibleKeyLocations.Add(floor.mTileGrid[entityX, entityY]);
                    }
                    if(entity.Values.EventClassification == "Positive")
                    {
                        positiveRepeatableEvents.Add(floor.mTileGrid[entityX, entityY]);
                    }
                    break;
                }
                // Dialogue names are played by _newTileExplored when the tile has no scripted
                // event or battle.
                case "Dialogue":{
                    floor.mTileGrid[entityX, entityY].dialogueEventName = entity.Values.Dialogue;
                    break;
                }
                // Config entities configure a path; the cast gives null if the cell is a plain
                // tile, so these must sit on path cells. Locked paths are gathered so a key gets
                // placed.
                case "Config":
                {
                    TilePathObject tilePath = floor.mTileGrid[entityX, entityY] as TilePathObject;

                    tilePath.Locked = entity.Values.Locked.Value;
                    tilePath.Blocked = entity.Values.Blocked.Value;
                    tilePath.scriptedEventName = entity.Values.ScriptedEvent;

                    if(tilePath.Locked)
                    {
                        lockedTilePaths.Add(tilePath);
                    }

                    break;
                }
                // Combat tiles join the encounter candidates and may also be key candidates;
                // isPotentialBattleEncounter later decides whether a key becomes a combat reward.
                case "Combat":{

                    occupiedAndPotentialBattleTiles.Add(floor.mTileGrid[entityX, entityY]);

                    if(floor.mTileGrid.GetValue(entityX, entityY) != null)
                    {
                        floor.mTileGrid[entityX, entityY].isPotentialBattleEncounter = true;
                    }

                    //check if will have key
                    if(entity.Values.PossibleKeyLocation.Value)
                    {
                        possibleKeyLocations.Add(floor.mTileGrid[entityX, entityY]);
                    }

                    break;
                }
                default: break;
            }
        }
        
        // The tile chosen to hold the dungeon key, or null when no key is needed or there is no
        // quest.
        TileObject tileToHaveKey = null;

        // Event and key placement use the party manager's cached quest, while the tileset choice
        // and enemy creation use the quest engine's active quest.
        CachedQuest currentQuest = PartyManager.Instance.CurrentCachedQuest;

        if (currentQuest != null)
        {
            bool reqLockedTile = false;

            //something marked with a number is a scripted event in the file, so we just need to assign the script we want to it at this point
            //replace the event text in the files, because those are just numbers, with the actual quest events
            int questIndex = 0;
            // Quest event i replaces the first scripted tile whose name is the text of i. With
            // DungeonEvents ["A", "B"], the tile named "0" becomes "A" and "1" becomes "B";
            // indices with no matching tile are skipped.
            foreach (string dungeonEvent in currentQuest.Quest.DungeonEvents)
            {
                foreach (TileObject tile in scriptedLocations)
                {
                    if (tile.scriptedEventName == questIndex.ToString())
                    {
                        tile.scriptedEventName = dungeonEvent;
                        break;
                    }
                }
                questIndex++;
            }

            // Each optional event takes a random optional spot and removes it so no spot gets two.
            // The level needs at least as many optional spots as the quest has optional events, or
            // indexing the emptied list throws.
            foreach (string dungeonEvent in currentQuest.Quest.OptionalDungeonEvents)
            {

                TileObject tile = optionalScriptedLocations[UnityEngine.Random.Range(0, optionalScriptedLocations.Count)];

                optionalScriptedLocations.Remove(tile);

                tile.scriptedEventName = dungeonEvent;
            }

            //decide how many repeatable events will spawn, then set up the tiles for those of the chosen events
            Utility.Shuffle(repeatableScriptedLocations);
            int numLocationsWillHaveRepeatableEvents = repeatableScriptedLocations.Count / 2; //Set it to half of the locations that can have events

            //Need to get a random list of tags for this dungeon
            List<string> Tags = new List<string>(currentQuest.Quest.DungeonTags);
            Tags.Add(floor.mTileSetType.ToString());

            ScriptedDialogueSceneManager.Instance.InitRepeatableEventsForCurrentDungeon(Tags);

            for (int i = 0; i < numLocationsWillHaveRepeatableEvents; i++)
            {
                repeatableScriptedLocations[i].scriptedEventName = ScriptedDialogueSceneManager.Instance.GetRepeatableEventForDungeon(EventClassificationEnum.Unknown);

                // An event whose name contains "Lock." needs a key, so the key must be placed, but
                // not on that same tile.
                if(repeatableScriptedLocations[i].scriptedEventName.Contains("Lock."))
                {
                    reqLockedTile = true;
                    //this is a key, so just remove from the possible key locations list
                    possibleKeyLocations.Remove(repeatableScriptedLocations[i]);
                }
            }

            // Every positive spot gets a positive event, replacing any event the loop above gave
            // it, so a positive event is always present when such spots exist.
            for (int i = 0; i < positiveRepeatableEvents.Count; i++)
            {
                //also make sure to get positive events, or any other specific giving ones, to make sure we have at least 1 of all event groups in this dungeon at all times
                positiveRepeatableEvents[i].scriptedEventName = ScriptedDialogueSceneManager.Instance.GetRepeatableEventForDungeon(EventClassificationEnum.Positive);
            }

            // When a key is needed, possibleKeyLocations must not be empty. A combat tile gets the
            // key as a battle reward; any other tile gets a key event instead of its current one.
            if (lockedTilePaths.Count > 0 || reqLockedTile)
            {
                //then we have some locked tiles, so we need the key spawned somewhere, just grab one at random
                Utility.Shuffle(possibleKeyLocations);
                tileToHaveKey = possibleKeyLocations[0];

                if (tileToHaveKey.isPotentialBattleEncounter)
                {
                    tileToHaveKey.combatRewards.Add("tio_DungeonKey");
                }
                else
                {
                    tileToHaveKey.scriptedEventName = ScriptedDialogueSceneManager.Instance.GetRepeatableKeyEventForDungeon();
                }
            }

        }        

        // Each path links the two occupied cells beside it, checked left, right, below, above,
        // keeping the first two that exist. A path with rooms on its left and right links those
        // two; paths must not sit on the grid edge and need at least two neighbours.
        foreach (TilePathObject tile in MapManager.TilesPaths)
        {
            List<TileObject> adjascentTiles = new List<TileObject>();
            
            //left right up down, cause walls and paths can only be in 2 directions, left/right vertical, up/down horizontal
            adjascentTiles.Add(TileGrid[tile.x-1, tile.y]);
            adjascentTiles.Add(TileGrid[tile.x+1, tile.y]);
            adjascentTiles.Add(TileGrid[tile.x, tile.y-1]);
            adjascentTiles.Add(TileGrid[tile.x, tile.y+1]);

            adjascentTiles = adjascentTiles.FindAll(d => d != null);
            
            tile.InitTilePath(adjascentTiles[0], adjascentTiles[1]);
        }

        // Called once all paths are linked.
        MapManager.SetBountyEvent();

        // In the prologue, when this level is not the quest being run, one random combat candidate
        // is dropped, never a key candidate or the key tile, so the map has one fewer battle.
        if (GuildManager.Instance.AreWeInPrologue && levelData.Options.NameIdentifier != PartyManager.Instance.CurrentlActiveQuestBeingRun && !NotInADungeon)
        {
            //then also remove the boss/optional goal tile location
            List<TileObject> tilesWithNoKeyLocations = occupiedAndPotentialBattleTiles.FindAll(d => !possibleKeyLocations.Contains(d));
            tilesWithNoKeyLocations.Remove(tileToHaveKey);

            if (tilesWithNoKeyLocations.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, tilesWithNoKeyLocations.Count);
                occupiedAndPotentialBattleTiles.Remove(tilesWithNoKeyLocations[index]);
            }
        }

        // The count is taken before the loop, and each pass removes one random candidate, so every
        // candidate is visited once in random order. Without a quest no battles are created, but
        // numCombatEncounters still keeps the full count.
        floor.numCombatEncounters = occupiedAndPotentialBattleTiles.Count;
        for (int i = 0; i < floor.numCombatEncounters; i++)
        {
            if (occupiedAndPotentialBattleTiles.Count == 0)
                break;

            int index = UnityEngine.Random.Range(0, occupiedAndPotentialBattleTiles.Count);
            TileObject tile = occupiedAndPotentialBattleTiles[index];
            
            if (quest != null)
            {
                BattleEncounter battle = new BattleEncounter();
                tile.battleEncounter.Add(battle);

                // Enemies come from the quest's enemy group, with an empty variant list.
                battle.SetEnemies(CombatEncounterManager.Instance.GetEncounter(QuestEngine.Instance.CurrentlyActiveQuest.EnemyCategoryGroup, false).enemies, new List<EnemyVariantType>());
            }

            occupiedAndPotentialBattleTiles.RemoveAt(index);
        }

        StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
    }
        

    /// <summary>
    /// Picks weather and ambience for the current floor's tileset, then reapplies ambient light;
    /// LoadData calls it again so a reload gets fresh rolls.
    /// </summary>
    void UpdateDungeonWeather()
    {
        List<WeatherConditions> newWeather = new List<WeatherConditions>();

        switch(mFloorTiles[CurrentFloor].mTileSetType)
        {
            case TileSetType.crypt:{ 
                newWeather.Add(WeatherConditions.MediumDarkFog); 
                FModSounds.Instance.PlayAmbience(FModEvents.CaveAmbience);
                break; 
            }
            case TileSetType.cave: { 
                newWeather.Add(WeatherConditions.MediumDarkFog);
                FModSounds.Instance.PlayAmbience(FModEvents.CaveAmbience);
                break; 
            }
            case TileSetType.snow:{ 
                // An active Blizzard regional event forces blizzard weather and skips the
                // time-of-day roll.
                if(GuildManager.Instance.GetCurrentRegionalWorldEvents().Find(d => d.EventData.EventId == RegionalWorldEventEnum.Blizzard) != null)
                {
                    newWeather.Add(WeatherConditions.SnowBlizzard); 
                }
                else
                {
                    // Range(0, 100) gives 0 to 99, so rolls of 0 to 10 (11%) give fog only, 11 to
                    // 70 (60%) light snow and 71 to 99 (29%) heavy snow; the second roll makes day
                    // 86% likely and night 14%.
                    int rand = UnityEngine.Random.Range(0, 100);
        
                    if(rand <= 10)
                    {
                        newWeather.Add(WeatherConditions.SnowFogOnly); 
                    }
                    else if(rand <= 70)
                    {
                        newWeather.Add(WeatherConditions.SnowLight); 
                    }
                    else
                    {
                        newWeather.Add(WeatherConditions.SnowHeavy); 
                    }

                    rand = UnityEngine.Random.Range(0, 100);
                    if(rand <= 85)
                    {
                        newWeather.Add(WeatherConditions.Daytime); 
                    }
                    else
                    {
                        newWeather.Add(WeatherConditions.Nighttime); 
                    }
                }
                
                break; 
            }
            // These three share one day or night roll, 86% day as in snow, and the forest
            // ambience.
            case TileSetType.plains:
            case TileSetType.marsh:
            case TileSetType.sand:
            {
                int rand = UnityEngine.Random.Range(0, 100);
                if(rand <= 85)
                {
                    newWeather.Add(WeatherConditions.Daytime); 
                }
                else
                {
                    newWeather.Add(WeatherConditions.Nighttime); 
                }
                FModSounds.Instance.PlayAmbience(FModEvents.ForestAmbience);
                break; 
            }
            // These tilesets, and any not listed, get an empty weather list and no ambience change
            // here.
            case TileSetType.sewer: { 
                break; 
            }
            case TileSetType.cityGreen: { 
                break; 
            }
            case TileSetType.citySnow: { 
                break; 
            }
            case TileSetType.fort: { 
                break; 
            }
        }

        // The -1 rule matches GenerateFloor, so each call can re-roll the light level.
        float AmbientLightIntensity = GetCurrentTileSettingsDetails().AmbientLightIntensity;

        if (AmbientLightIntensity == -1f)
        {
            AmbientLightIntensity = UnityEngine.Random.Range(0.55f, 0.75f);
        }

        AmbientLight.intensity = AmbientLightIntensity;

        Weather.SetWeather(newWeather);
    }

    /// <summary>
    /// Default overload: walk the party unless the distance rule forces a jump.
    /// </summary>
    public void SetPartyFiguresPosition(TioDungeonTile tile)
    {
        SetPartyFiguresPosition(tile, false);
    }

    /// <summary>
    /// Forced moves and targets more than 500 units away teleport and clear fog at once; nearer
    /// tiles are walked with an animation.
    /// </summary>
    public void SetPartyFiguresPosition(TioDungeonTile tile, bool forcePos)
    {
        if(forcePos || Vector3.Distance(PartyFigures.transform.position, tile.CachedWorldPosition) > 500f)
        {
            PartyFigures.transform.position = tile.CachedWorldPosition;
            tile.ClearFog();
        }
        else
        {
            StartCoroutine(WalkPartyToPosition(tile));
        }
    }

    /// <summary>
    /// Tweens the party figures to the tile over the map's move time, or over zero time while the
    /// screen is faded out. Positions are rounded to whole units, and fog is cleared at the start
    /// and again at the end.
    /// </summary>
    IEnumerator WalkPartyToPosition(TioDungeonTile tile)
    {
        Vector3 finalPosition = tile.CachedWorldPosition;

        Vector3Tween tween = new Vector3Tween();
        tween.Start(PartyFigures.transform.position, finalPosition, Loader.Instance.IsScreenFadedOut ? 0f : DungeonMapManager.MoveToTileTimeLength, ScaleFuncs.Linear);

        //Turn off Fog w/Clear on the tile partywalkS to
        tile.ClearFog();

        // The hop runs in parallel and lasts the same total time as the walk.
        StartCoroutine(_animateFigureUpAndDown());

        // When not in a dungeon the loop is skipped and the end position below is applied at once.
        if (!NotInADungeon)
        {
            while (tween.State == TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                PartyFigures.transform.position = new Vector3(Mathf.Round(tween.CurrentValue.x), Mathf.Round(tween.CurrentValue.y), tween.CurrentValue.z);
                yield return null;
            }
        }

        PartyFigures.transform.position = tween.EndValue;

        tile.ClearFog();
    }

    /// <summary>
    /// Lifts the party image 25 units and back down, each half taking half the move time, so one
    /// hop matches one walk.
    /// </summary>
    IEnumerator _animateFigureUpAndDown()
    {
        Vector3Tween tween = new Vector3Tween();
        tween.Start(new Vector3(0f, 0f, 0f), new Vector3(0f, 25f, 0f), Loader.Instance.IsScreenFadedOut ? 0f : DungeonMapManager.MoveToTileTimeLength * 0.5f, ScaleFuncs.Linear);

        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            // The child path Image/PartyImage is looked up every frame and must exist under
            // PartyFigures.
            PartyFigures.transform.Find("Image").Find("PartyImage").transform.localPosition = new Vector3(Mathf.Round(tween.CurrentValue.x), Mathf.Round(tween.CurrentValue.y), tween.CurrentValue.z);
            yield return null;
        }

        tween = new Vector3Tween();
        tween.Start(new Vector3(0f, 25f, 0f), new Vector3(0f, 0f, 0f), Loader.Instance.IsScreenFadedOut ? 0f : DungeonMapManager.MoveToTileTimeLength * 0.5f, ScaleFuncs.Linear);

        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            PartyFigures.transform.Find("Image").Find("PartyImage").transform.localPosition = new Vector3(Mathf.Round(tween.CurrentValue.x), Mathf.Round(tween.CurrentValue.y), tween.CurrentValue.z);
            yield return null;
        }
    }


    /// <summary>
    /// With the filter, only tiles with an empty event name, no secret, not the entrance, no battle
    /// candidate and no shrine qualify, and null is returned when none do. Without it, any occupied
    /// tile may be returned, and an empty list throws.
    /// </summary>
    public TileObject GetRandomTile(bool requireNoEvent)
    {
        if(requireNoEvent == true)
        {
            IList<TileObject> filteredList = OccupiedTiles.Where(d => d.scriptedEventName == "" && d.secret == null && !d.isEntrance && !d.isPotentialBattleEncounter && !d.potentialShrine).ToList();

            if(filteredList.Count == 0)
            {
                return null;
            }

            return filteredList[UnityEngine.Random.Range(0, filteredList.Count)];
        }
        else
        {
            return OccupiedTiles[UnityEngine.Random.Range(0, OccupiedTiles.Count)];
        }
    }

	/// <summary>
	/// Parses a tile string. Square brackets are stripped, each &lt;...&gt; block becomes a
	/// lootable of the form Name|keyIndex with optional (...) item lists, and the remainder is
	/// split on "|". For "1|0|2|Intro|1|0" the results are start true, end false, keyRequired 2,
	/// trigger "Intro", encounter true and shrine false.
	/// </summary>
	private void ParseTileMetaData(string data, out bool isStartPoint, out bool isEndPoint, out int keyRequired, out string ScriptedEventTrigger, out bool PotentialEnemyEncounter, out bool PotentialShrine, List<LootableObjectData> lootableObjects)
	{
		isStartPoint = false;
		isEndPoint = false;
		keyRequired = -1;
		ScriptedEventTrigger = "";
		PotentialEnemyEncounter = false;
		PotentialShrine = false;

		if(data != "")
		{
			//this is a lootable decoration on the tile
			data = data.Replace("[", "");
			data = data.Replace("]", "");

			var subStrings = Utility.GetSubStrings(data, "<", ">");
			foreach(string s in subStrings)
			{
				string originalStr = s;
				LootableObjectData lootable = new LootableObjectData();

				IEnumerable<string> subList = Utility.GetSubStrings(originalStr, "(", ")");

				originalStr = Utility.RemoveBetween(originalStr, '(', ')');

				foreach(string str in subList)
				{
					string[] objInfo2 = str.Split('|');
					foreach(string itemId in objInfo2)
					{
						LootDetails itemInBarrel = new LootDetails();

						int amount = 0;

						// An entry ending in the coin abbreviation with a numeric prefix, and not
						// mentioning a key, is recognised as gold but only logs a warning.
						if(itemId != "" && !itemId.ToLowerInvariant().Contains("key") && itemId[itemId.Length-1] == Utility.CoinAbbrev.ToCharArray()[0] && int.TryParse(itemId.Substring(0, itemId.Length-1), out amount))
						{
							Debug.LogWarning("Need to add in gold as a lootable thing");
						}

						if(itemInBarrel.uniqueItemId != ShortGuid.Empty)
						{
							lootable.Contents.Add(itemInBarrel);
						}
					}
				}

				string[] objInfo = originalStr.Split('|');
				//first one will have the object name
				lootable.ObjectName = objInfo[0];

				// int.Parse throws if the key index part is missing or not a number, unlike the
				// TryParse fields below.
				lootable.KeyIndexRequired = int.Parse(objInfo[1]);

				lootableObjects.Add(lootable);
			}

			data = Utility.RemoveBetween(data, '<', '>');

			string[] splitData = data.Split('|');
			int num = 0;
			// Each flag is true only for the number 1, so 0 or 2 give false; an unparsable field
			// keeps the default set at the top.
			if(int.TryParse(splitData[0], out num))
			{
				isStartPoint = (num == 1) ? true : false;
			}
			if(int.TryParse(splitData[1], out num))
			{
				isEndPoint = (num == 1) ? true : false;
			}
			if(int.TryParse(splitData[2], out num))
			{
				keyRequired = num;
			}
			if(splitData.Length > 2)
			{
				ScriptedEventTrigger = splitData[3];
			}
			if(int.TryParse(splitData[4], out num))
			{
				PotentialEnemyEncounter = (num == 1) ? true : false;
			}
			if(int.TryParse(splitData[5], out num))
			{
				PotentialShrine = (num == 1) ? true : false;
			}
		}
	}

    /// <summary>
    /// Order matters: MapManager must exist before any coroutine uses it, the fader starts fully
    /// opaque, and READY_TO_TRANSITION_IN is cleared so DoTransitionAnimation waits until
    /// ShowDungeonVisuals reveals the scene. DoTileEnginePostInit then builds the first floor once
    /// quest data has loaded.
    /// </summary>
    void Awake()
    {
        MapManager = new DungeonMapManager(FindObjectOfType<DungeonTime>());

		reflectionCamera = GameObject.Find("ReflectionCamera").GetComponent<Camera>();
        reflectionCamera.backgroundColor = CameraAnimManager.GetCamera().backgroundColor;
        reflectionCamera.enabled = false;

        mFader = GameObject.FindGameObjectWithTag("Canvas").transform.Find("Fader").gameObject;
        mFader.GetComponent<CanvasGroup>().alpha = 1f;

        READY_TO_TRANSITION_IN = false;

        StartCoroutine(DoTransitionAnimation(0.5f, 0.8f));

        mDungeonDetails = new DungeonDetails(DungeonSize.LARGE, 1);
        mDungeonDetails.GenerateLoot();

        // A seed is drawn, reapplied and logged, so the rolls that follow in this scene can be
        // repeated by seeding with the logged value.
        int seed = UnityEngine.Random.Range(0, int.MaxValue);
        UnityEngine.Random.InitState(seed);
        ConsoleLog.Instance.Log("DUNGEON SEED = " + seed);

        GlobalPrefabs.Instance.SceneInit("Dungeons");

        StartCoroutine(DoTileEnginePostInit());
    }

    /// <summary>
    /// Pathfinds on the current grid from the map manager's current tile to the destination and
    /// converts each step to its map tile, skipping steps with no map tile. It returns an empty
    /// list if any input is missing, and if an exception occurs the message is logged and the steps
    /// gathered so far are returned.
    /// </summary>
    List<TioDungeonTile> GetTilesToDestination(TioDungeonTile destination)
    {
        List<TioDungeonTile> furthestDist = new List<TioDungeonTile>();
        try
        {
            if (MapManager != null && MapManager.CurrentTile != null && destination != null && destination.TileObject != null)
            {
                var list = Utility.Pathfind(TileGrid, new Vector2(MapManager.CurrentTile.TileObject.x, MapManager.CurrentTile.TileObject.y), new Vector2(destination.TileObject.x, destination.TileObject.y));

                foreach (TileObject tile in list)
                {
                    var tileToAdd = MapManager.GetMapTile(tile);
                    if (tileToAdd != null)
                    {
                        furthestDist.Add(tileToAdd);
                    }
                }
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e.Message);
        }


        return furthestDist;
    }

    public void IfCanMoveToTileThenDo()
    {
        StartCoroutine(_moveToTilesAlongPath());
    }

    /// <summary>
    /// Walks the party one tile at a time, starting only when the map is idle and skipping the tile
    /// it already stands on. After each step it waits until the map is idle again, unless an event
    /// starts or the map is hidden, then stops on an event, a hidden map, an abort, a shown
    /// tutorial tooltip or a refused move.
    /// </summary>
    IEnumerator _moveToTilesAlongPath()
    {
        AbortTileTraversal = false;

        if (MapManager.IsIdle)
        {
            var listToTravel = GetTilesToDestination(CurHighlightedTile);

            foreach (var tile in listToTravel)
            {
                if (tile != MapManager.CurrentTile)
                {
                    if (MapManager.TryMoveToMapTile(tile))
                    {
                        // The same footstep event plays for every tileset.
                        FModSounds.Instance.PlayOneShot(FModEvents.DungeonTilesWalkSewer);
                        tile.MoveToTile();

                        while (!MapManager.IsIdle && (!ScriptedDialogueSceneManager.Instance.IsEventRunning && MapManager.ShowingMap))
                        {
                            yield return null;
                        }

                        if (ScriptedDialogueSceneManager.Instance.IsEventRunning || !MapManager.ShowingMap || AbortTileTraversal || TutorialTooltip.IsShown)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        AbortTileTraversal = false;
    }

    public void ToggleLegend()
    {
        SetLegendVisible(Legend.activeInHierarchy == false);
    }

    public void SetLegendVisible(bool vis)
    {
        Legend.SetActive(vis);
    }

    /// <summary>
    /// Returns true to consume an action; most cases fall through and return false even after
    /// acting, so the action still reaches later handlers.
    /// </summary>
    bool HandleInput(string action, HandledInputObject inputValue)
	{
        switch (action)
        {
            case "Open Quest Journal":
                if (inputValue.AsBool)
                {
                    // The journal and legend open only while the map is shown, idle and out of
                    // combat; other menus only need the map shown and idle.
                    if (MapManager.ShowingMap && MapManager.IsIdle && !CombatEngineTIO.Instance.IsCombatActive)
                    {
                        SystemsManager.Instance.ShowHideQuestJournal(PartyManager.Instance.CurrentlActiveQuestBeingRun);
                    }
                }
                break;
            case "Show Legend":
                if (inputValue.AsBool)
                {
                    if (MapManager.ShowingMap && MapManager.IsIdle && !CombatEngineTIO.Instance.IsCombatActive)
                    {
                        SetLegendVisible(Legend.activeInHierarchy == false);
                    }
                }
                break;
            case "Open Company Management":
                if (inputValue.AsBool)
                {
                    if (MapManager.ShowingMap && MapManager.IsIdle)
                    {
                        SystemsManager.Instance.ShowHideCharacterSystem();
                    }
                }
                break;
            case "Begin Camping":
			if(inputValue.AsBool)
			{
				if(MapManager.ShowingMap && MapManager.IsIdle)
				{
					RestingManager.Instance.ShowPreCampingPopup();
					// Camping consumes the input so the systems manager does not react to it as
					// well.
					return true; //don't pass it on to the systems, this is a special use case
				}
			}
			break;
            case "ScoutDungeon":
                if (inputValue.AsBool)
                {
                    if (MapManager.ShowingMap && MapManager.IsIdle)
                    {
                        // Scouting is allowed when there is no path between the highlighted and
                        // current tiles, or the path is neither blocked nor locked, and it needs a
                        // highlighted tile.
                        var highlightedTilePath = TioDungeons.Instance.MapManager.GetTilePath(CurHighlightedTile, TioDungeons.Instance.MapManager.CurrentTile);

                        if (highlightedTilePath == null || (!highlightedTilePath.Blocked && !highlightedTilePath.Locked))
                        {
                            if (CurHighlightedTile != null)
                            {
                                MapManager.ScoutTile(CurHighlightedTile);
                            }
                        }
                    }
                }
			    break;
		     case "Open Inventory":     


                if (inputValue.AsBool)
                {
                    if (MapManager.ShowingMap && MapManager.IsIdle)
                    {
                        SystemsManager.Instance.ShowHideInventory();
                    }
                }
                break;
            case "Confirm":
                if (inputValue.AsBool)
                {
                    IfCanMoveToTileThenDo();
                }
                break;
            // Cancel opens the escape options when the systems allow a clean exit and the map is
            // either hidden or shown and idle. Otherwise the first Cancel during a walk sets the
            // abort flag and is consumed, and a later one passes through while the flag is still
            // set.
            case "Cancel":
                if (inputValue.AsBool)
                {
                    if (SystemsManager.Instance.GetCanExitCleanly())
                    {
                        if ((MapManager.IsIdle && MapManager.ShowingMap) || !MapManager.ShowingMap)
                        {
                            SystemsManager.Instance.ShowEscapeOptions();
                            return true;
                        }
                    }

                    if (!AbortTileTraversal)
                    {
                        AbortTileTraversal = true;
                        return true;
                    }
                }
                break;
		}

		return false;
	}

    public void SetHighlightedTile(TioDungeonTile tile)
    {
        CurHighlightedTile = tile;
    }

    /// <summary>
    /// Returns early when leaving the transition state and does nothing in any other case either.
    /// </summary>
    public void OnStateChanged(GameState oldState, GameState newState)
    {
        if (oldState == GameState.InTransitionTonNewArea)
        {
            return;
        }
    }

    /// <summary>
    /// Subscribes to floor and state events and rebuilds the input registrations in a new list on
    /// every enable, then shows the reticle and hides the legend.
    /// </summary>
    override public void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterNewDungeonFloor += OnNewDungeonFloor;
        EventManager.Instance.OnGameStateChanged += OnStateChanged;

        Inputs = new List<TioInputRegister>();
        Inputs.Add(TioInputManager.Instance.RegisterInput("Open Inventory", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Open Company Management", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("ScoutDungeon", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Begin Camping", HandleInput, this));      
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Show Legend", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Open Quest Journal", HandleInput, this));

        TioInputManager.Instance.SetReticleVisible(true);    

        SetLegendVisible(false);
    }

    /// <summary>
    /// Unsubscribes the handlers added in OnEnable and, unless the game is shutting down, tells the
    /// party it left the dungeon and stops ambience before the base class cleans up.
    /// </summary>
    protected override void OnDisable()
    {
        EventManager.Instance.OnEnterNewDungeonFloor -= OnNewDungeonFloor;
        EventManager.Instance.OnGameStateChanged -= OnStateChanged;

        if (PartyManager.Instance != null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
            PartyManager.Instance.OnExitDungeon();
            FModSounds.Instance.StopAmbience();
        }

        base.OnDisable();
    }

    void OnNewDungeonFloor(bool isStartOfDungeon)
    {
        StartCoroutine(ShowNewFloorText(isStartOfDungeon));
    }

    /// <summary>
    /// Waits until the game is in tile view and at least a second has passed, since both must hold,
    /// then pauses 0.35 seconds more. Only the start of a dungeon fires the enter dialogue trigger
    /// before any queued dialogue plays.
    /// </summary>
    IEnumerator ShowNewFloorText(bool isStartOfDungeon)
    {
        float timeWaiting = 0f;
        while (StateManager.Instance.CurrentGameState != GameState.DungeonTileView || timeWaiting < 1f)
        {
            timeWaiting += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.35f);

        if (isStartOfDungeon)
        {
            //trigger the on enter dungeon dialogue, which just inits anything required for tileset stuffs in dialogues
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ON_ENTER_DUNGEON, PartyManager.Instance.GetLeader());
        }

        DynamicDialogueManager.Instance.PlayDialogue();

    }

    /// <summary>
    /// Blocks until quest and dialogue data are fully loaded. A save being loaded skips generation
    /// because LoadData rebuilds the floors; otherwise the first floor is generated, made current
    /// and entered, and finishedLoading marks the end either way.
    /// </summary>
    IEnumerator DoTileEnginePostInit()
    {
        finishedLoading = false;

        while (!QuestAndDialogueLoader.IS_FULLY_LOADED)
        {
            yield return null;
        }

        if(SaveLoadManager.Instance.IsCurrentlyLoadingFile == false)
        {
            GenerateFloor();
            // GenerateFloor already points at the last floor, which is index 0 on a fresh dungeon;
            // this pins the first floor.
            mCurrentFloor = 0;
            InitNewFloor(false, true, mFloorTiles[CurrentFloor].StartingTile);
            PartyManager.Instance.OnEnterDungeon(false);
            SystemsManager.Instance.OnEnterDungeon(false);
        }

        finishedLoading = true;
    }

    /// <summary>
    /// Debug helper: stops effects, appends a new floor and enters its start tile without treating
    /// it as a new dungeon.
    /// </summary>
    public void DEBUG_GENERATE_NEW_FLOOR_AND_GO_TO_IT()
    {
        ShutdownCurrentFloor();
        GenerateFloor();
        InitNewFloor(false, false, mFloorTiles[CurrentFloor].StartingTile);
    }

    /// <summary>
    /// Only clears and stops the Snow particle system under the main camera, which must have a
    /// child named Snow.
    /// </summary>
    public void ShutdownCurrentFloor()
    {
		//stop particle effects
		var snow = CameraAnimManager.GetCamera().transform.Find("Snow").gameObject.GetComponent<ParticleSystem>();
        snow.Clear(true);
        snow.Stop();
    }

    /// <summary>
    /// Steps the index up or down one floor and enters that floor's start tile; the target floor
    /// must already exist in mFloorTiles.
    /// </summary>
    public void ChangeFloor(bool goingUp)
    {
        mCurrentFloor += goingUp ? 1 : -1;

        ShutdownCurrentFloor();
        InitNewFloor(goingUp, false, mFloorTiles[CurrentFloor].StartingTile);
    }

    /// <summary>
    /// Refreshes world info, shows the map from the given tile, spawns the party when it has
    /// members, then starts the follow-up coroutine that runs the start-of-dungeon steps.
    /// </summary>
    private void InitNewFloor(bool goingUp, bool isNewDungeon, TileObject tile)
    {
        WorldInfo.Instance.RefreshUiInfo();

		MapManager.DisplayMap(OccupiedTiles, tile);

        if (PartyManager.Instance.GetCurrentParty().Count > 0)
        {
            SpawnPlayers(isNewDungeon);
        }

        StartCoroutine(CheckForStageSetUpBeforeFinished(isNewDungeon));
    }

    public void SetCurrentTile(DungeonTile tile)
    {
        mCurrentTile = tile;
    }

    public DungeonTile CurrentTile { get { return mCurrentTile; } }

    /// <summary>
    /// The unit is not used; snow tilesets play snow footsteps and every other tileset concrete
    /// ones.
    /// </summary>
    public void PlayWalkSound(BaseUnitStageObject unit)
    {
		if(mFloorTiles[CurrentFloor].TileSettingsDetails.Type == TileSetType.snow)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.SnowFootsteps);
		}
		else
		{
			FModSounds.Instance.PlayOneShot(FModEvents.ConcreteFootsteps);
		}
    }

    public List<TileObject> GetOccupiedTiles()
    {
        return OccupiedTiles;
    }

    public TileObject[,] GetTileGrid()
    {
        return TileGrid;
    }

    /// <summary>
    /// Out-of-range coordinates, empty cells and unoccupied tiles all return false.
    /// </summary>
    public bool IsTileOccupied(int x, int y)
    {
        if(x >= 0 && x < TileGrid.GetLength(0) && y >= 0 && y < TileGrid.GetLength(1) && TileGrid[x, y] != null && TileGrid[x, y].occupied)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for occupied tiles classified as hallway centre or either kind of stairs; null gives
    /// false.
    /// </summary>
    public bool IsHallwayTile(TileObject t)
    {
        return t != null && t.occupied && (t.tileTypeClassification == TileTypeClassification.HALLWAY_CENTER || t.tileTypeClassification == TileTypeClassification.STAIRS_UP || t.tileTypeClassification == TileTypeClassification.STAIRS_DOWN);
    }

    public TileSetType GetTileType()
    {
        return mFloorTiles[mCurrentFloor].mTileSetType;
    }

    /// <summary>
    /// Reads the loading flag before yielding a frame so a later change cannot alter it. For a new
    /// dungeon outside a city it shows hints, starts the dungeon, plays the load scene only when
    /// not loading, and raises the new-floor event that ShowNewFloorText answers. It then waits out
    /// scripted events before any start-with-fight combat.
    /// </summary>
    IEnumerator CheckForStageSetUpBeforeFinished(bool isNewDungeon)
    {
        bool comingFromLoad = SaveLoadManager.Instance.IsCurrentlyLoadingFile;

        yield return null;

        if(isNewDungeon && CityViewerController.Instance.IsInCity == false)
        {
            ShowHints(true);
            PartyManager.Instance.StartDungeon();
            if (!comingFromLoad)
            {
                ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_DUNGEON_LOAD);
            }

            EventManager.Instance.TriggerEnterNewDungeonFloor(isNewDungeon);
        }

        while(ScriptedDialogueSceneManager.Instance.IsEventRunning)
        {
            yield return null;
        }

        if (QuestEngine.Instance.CurrentlyActiveQuest != null && QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonStartScenario == DungeonStartScenario.START_WITH_FIGHT)
        {
            //OK, then just start a fight again because why not, but it is required that we find a user that will have a battle encounter here!
            UnityEngine.GameObject.FindObjectOfType<CombatEncounter>().ManuallyTriggerCombat(true, true, false, true);
        }
    }

    public void SpawnPlayers(bool enteringDungeon)
    {
        // Spawns the party through the PlayerControl on the Systems-tagged object, always at the
        // origin.
        GameObject.FindGameObjectWithTag("Systems").GetComponent<PlayerControl>().SpawnParty(enteringDungeon, Vector3.zero);
    }

    public bool GetIsOccupied(TileObject t)
    {
        return t != null && t.occupied;
    }

    public TilesetDetails GetCurrentTileSettingsDetails()
    {
        return mFloorTiles[mCurrentFloor].TileSettingsDetails;
    }

    /// <summary>
    /// Only asks the party manager to check quest completion when the quest being run can be found
    /// by node name; the combat engine lookup is not used afterwards.
    /// </summary>
    public void CheckForEndOfDungeon()
    {
        //end of dungeon was found, throw us back to the world map, if needs me, then update quests
        CombatEngineTIO ce = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
        var currentQuest = QuestEngine.Instance.GetQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);
        if(currentQuest != null)
        {
            PartyManager.Instance.CheckForQuestCompletion();
        }
    }

    /// <summary>
    /// The map manager updates only while the map is shown. Shift, left Ctrl and K together add a
    /// dungeon key to the guild inventory.
    /// </summary>
    void Update()
    {
        if(MapManager.ShowingMap)
        {
            MapManager.Update();
        }

		//Debug key to give yourself a dungeon key hot key hash out for qa build
		if(UnityEngine.InputSystem.Keyboard.current.shiftKey.isPressed && UnityEngine.InputSystem.Keyboard.current.leftCtrlKey.isPressed && UnityEngine.InputSystem.Keyboard.current.kKey.wasPressedThisFrame)
		{
			GuildManager.Instance.AddItemToGuildInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem("tio_DungeonKey"));
		}
    }

    /// <summary>
    /// With reflections enabled and not switched off by the current tile, water-tagged objects are
    /// hidden, the reflection camera renders once from a fixed height, and the objects are shown
    /// again, so the reflection never contains the water itself. This runs every physics step.
    /// </summary>
    void FixedUpdate()
    {
        if(mFloorTiles.Count > 0 && mFloorTiles[mCurrentFloor].TileSettingsDetails.ReflectionsEnabled)
        {
            if(CurrentTile == null || CurrentTile.OverrideShutoffReflectionToOff == false)
            {

                GameObject[] reflecstionObjects = GameObject.FindGameObjectsWithTag("WaterElement");
                for(int i = 0; i < reflecstionObjects.Length; i++)
                {
                    reflecstionObjects[i].SetActive(false);
                }

                reflectionCamera.enabled = true;
                reflectionCamera.transform.position = new Vector3(CameraAnimManager.GetCamera().transform.position.x, -600, CameraAnimManager.GetCamera().transform.position.z);
                reflectionCamera.orthographicSize = 540;
                reflectionCamera.Render();
                reflectionCamera.enabled = false;

                for(int i = 0; i < reflecstionObjects.Length; i++)
                {
                    reflecstionObjects[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Waits the delay, then until READY_TO_TRANSITION_IN is set, then 0.85 seconds. The fader
    /// starts at alpha 1, so the first step flips speed from 0.8 to -1.0, clearing the screen in
    /// about a second because CanvasGroup alpha stays within 0 to 1. At zero it leaves the
    /// transition state for tile view and stops.
    /// </summary>
    public IEnumerator DoTransitionAnimation(float delay, float speed)
    {
        yield return new WaitForSeconds(delay);

        while(READY_TO_TRANSITION_IN == false)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.85f);

        CanvasGroup faderGroup = mFader.GetComponent<CanvasGroup>();
        while(true)
        {
            faderGroup.alpha += Time.deltaTime * speed;
            if(faderGroup.alpha >= 1f)
            {
                speed *= -1.25f;
            }
            else if(faderGroup.alpha <= 0f)
            {
                if(StateManager.Instance.CurrentGameState == GameState.InTransitionTonNewArea)
                {
                    StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
                }
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Replaces the hint list with the four map actions before the base class refreshes the
    /// display.
    /// </summary>
    public override void UpdateHints()
    {
        //We just add all inputs here and then update the component!
        Hints = new List<HintObject>();

        Hints.Add(new HintObject("Confirm", "Move"));
        Hints.Add(new HintObject("ScoutDungeon", "Scout"));
        Hints.Add(new HintObject("Begin Camping", "Camp"));
        Hints.Add(new HintObject("Show Legend", "Legend"));

        base.UpdateHints();
    }

    /// <summary>
    /// Shows or hides the hint bar and rebuilds the hints each time.
    /// </summary>
    public void ShowHints(bool visible)
    {
        TioInputManager.Instance.ShowHintBar(visible);
        UpdateHints();
    }

    /// <summary>
    /// In a city the scene stays up, so only the info panel returns and combat is exited. Otherwise
    /// a forced exit after combat completes the dungeon, and anything else switches to tile view
    /// and animates back to the map.
    /// </summary>
    public void ShowTileView()
    {
        if(CityViewerController.Instance.IsInCity)
        {
            //the city is now immediatly shown, so what we really need to do it just show the info text at the bottom again, nothing more
            WorldInfoUi.gameObject.SetActive(true);
            CityViewerController.Instance.ExitCombat();
        }
        else
        {
            if(PartyManager.Instance.ForceExitAfterCombat)
            {
                //then we don't want to really do anything else, so just call the dungeon complete function
                TIO.Quests.QuestAndDialogueLoader.Instance.TriggerDungeonComplete("true");
            }
            else{
                StateManager.Instance.ChangeGameState(GameState.DungeonTileView);

                StartCoroutine(HidePartyView());
            }
        }
    }

    /// <summary>
    /// Returns from a tile scene to the map: slides the floor, zooms out under a fade, moves the
    /// floor off screen, shows the party and map, zooms back in, re-parents units, weather and cell
    /// grid, then destroys the tile scene. PartyTileVisualsShowing is true during the whole
    /// sequence.
    /// </summary>
    IEnumerator HidePartyView()
    {
        PartyTileVisualsShowing = true;

        SetLegendVisible(false);

        GetCurrentTileSettingsDetails().AllowDynamicHazards = true;

        Transform floor = GameObject.FindGameObjectWithTag("DungeonFloor").transform;
        float camSize = Loader.Instance.GetFullScreenOrthoSize();
        CameraAnimManager.Instance.ForceOrthoSize = false;

		Vector3Tween posTween = new Vector3Tween();
		// The target centres the current tile on the camera, shifted by half its width and height
		// and 50 units down.
		posTween.Start(floor.position, new Vector3(CameraAnimManager.Instance.CameraPosition.x, CameraAnimManager.Instance.CameraPosition.y, 0f) + new Vector3(-CurrentTile.TileWidth*0.5f, -50+CurrentTile.TileHeight*0.5f, 0f), 0.5f, ScaleFuncs.SineEaseInOut);
		while(posTween.State == TweenState.Running)
		{
			posTween.Update(Time.deltaTime);
			floor.position = posTween.CurrentValue;
			yield return null;
		}


        yield return new WaitForSeconds(0.1f);
        
        FloatTween camTween = new FloatTween();
		camTween.Start(CameraAnimManager.GetCamera().orthographicSize, camSize*1.5f, 0.4f, ScaleFuncs.SineEaseIn);
        Loader.Instance.FadeOut(null, 0.05f, 0.35f);

		while(camTween.State == TweenState.Running)
		{
			camTween.Update(Time.deltaTime);
			CameraAnimManager.GetCamera().orthographicSize = camTween.CurrentValue;
			yield return null;
		}

        // Yielding true only waits a frame, like yielding null, until the fade-out completes.
        while(Loader.Instance.IsScreenFadedOut == false)
        {
            yield return true;
        }

        CameraAnimManager.GetCamera().orthographicSize = camTween.EndValue;

        MapGrid.transform.position = Vector3.zero;

        

        yield return null;

        // The floor is parked far off screen while the map is shown.
        floor.position = new Vector3(-50000, -50000, 0f);
        PartyFigures.gameObject.SetActive(true);
        PartyFigures.GetComponent<Animator>().SetBool("Visible", true);
        // Zoom starts at 1.5% of full size and eases out to full size below.
        CameraAnimManager.GetCamera().orthographicSize = camSize * 0.015f ; //initial zoom before we zoom back in
        CameraAnimManager.Instance.CameraPosition = MapManager.CurrentTile.CachedWorldPosition;
        MapManager.DisplayMap(OccupiedTiles, CurrentTile.mTileObject);
        SolidColorBg.enabled = false;

        Loader.Instance.FadeIn(null, 0.1f, 0f);

        camTween = new FloatTween();
		camTween.Start(CameraAnimManager.GetCamera().orthographicSize, camSize, 0.75f, ScaleFuncs.SineEaseOut);
		
		while(camTween.State == TweenState.Running)
		{
			camTween.Update(Time.deltaTime);
			CameraAnimManager.GetCamera().orthographicSize = camTween.CurrentValue;
			yield return null;
		}
		CameraAnimManager.GetCamera().orthographicSize = camTween.EndValue;

        CameraAnimManager.Instance.ForceOrthoSize = true;

        ShowHints(true);

        CombatEngineTIO.Instance.OnCombatVisualsHidden();

        GameObject.FindGameObjectWithTag("Units").transform.SetParent(floor, false);
        Weather.gameObject.transform.SetParent(UnityEngine.Camera.main.transform, false);
        Weather.gameObject.transform.localPosition = Vector3.zero;

        CombatEngineTIO.Instance.CellGrid.transform.SetParent(GameObject.FindGameObjectWithTag("DungeonFloor").transform);

        // Destroys the object two levels above the current tile, so ShowDungeonVisuals must
        // instantiate a fresh one next time.
        GameObject.Destroy(CurrentTile.transform.parent.parent.gameObject);

        PartyTileVisualsShowing = false;

        RestingManager.Instance.WereWeCamping = false;
    }

    /// <summary>
    /// Starts the explore coroutine; it is separate from VisitingOldTile, which handles tiles seen
    /// before.
    /// </summary>
    public void NewTileExplored(TioDungeonTile tile)
    {
        StartCoroutine(_newTileExplored(tile));
    }

    /// <summary>
    /// A revisited tile replays its scripted event checks, or reopens the tile scene when its
    /// newest encounter is still enabled.
    /// </summary>
    public void VisitingOldTile(TioDungeonTile tile)
    {
        if (tile.TileObject.scriptedEventName != "")
        {
            StartCoroutine(_doScriptedEventChecks(tile));
        }
        else if (tile.TileObject.battleEncounter.Count > 0 && tile.TileObject.battleEncounter[tile.TileObject.battleEncounter.Count - 1].battleEnabled)
        {
            ShowParty();
        }
    }

    /// <summary>
    /// Runs at most once per tile because showScriptedEvents is cleared at the end. Names longer
    /// than four characters or containing "Conv." or "SE." start as events directly, except the
    /// name "OptionalEvent"; short numeric names index the quest's dungeon events, so "3" starts
    /// DungeonEvents[3] when that index exists.
    /// </summary>
    IEnumerator _doScriptedEventChecks(TioDungeonTile tile)
    {
        if (tile.TileObject.showScriptedEvents)
        {
            if (!tile.TileObject.isEntrance)
            {
                //pause a sec so we can also see the cool animations
                yield return new WaitForSeconds(0.2f);
            }

            if ((tile.TileObject.scriptedEventName.Length > 4 || tile.TileObject.scriptedEventName.Contains("Conv.") || tile.TileObject.scriptedEventName.Contains("SE.")) && tile.TileObject.scriptedEventName != "OptionalEvent")
            {

                NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, tile.TileObject.scriptedEventName);
            }
            else
            {
                int index = 0;
                if (int.TryParse(tile.TileObject.scriptedEventName, out index) && index < QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents.Count)
                {
                    NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents[index]);
                }

                index = 0;
                if (int.TryParse(tile.TileObject.scriptedEventName == "OptionalEvent" ? tile.TileObject.scriptedEventName.Substring(8) : "junk", out index) && index < QuestEngine.Instance.CurrentlyActiveQuest.Quest.OptionalDungeonEvents.Count)
                {
                    NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, QuestEngine.Instance.CurrentlyActiveQuest.Quest.OptionalDungeonEvents[index]);
                }
            }
            

            tile.TileObject.showScriptedEvents = false;
        }
    }
    public int mNumTilesExplored = 0;     
    /// <summary>
    /// Counts explored tiles, sets the tile's trap as current and runs any secret search. Then
    /// exactly one of these happens in priority order: scripted event, battle, named dialogue, or
    /// periodic party chatter. The camera animation flag is cleared at the end.
    /// </summary>
    IEnumerator _newTileExplored(TioDungeonTile tile)
    {

        mNumTilesExplored++;

        QuestAndDialogueLoader.Instance.TrapManager.SetCurrentTrap(tile.TileObject.trap);

        if (tile.TileObject.secret != null && tile.TileObject.secret.DoSearch())
        {
            tile.TileObject.secret.ActivateSecret(tile);
        }

        if (tile.TileObject.scriptedEventName != "")
        {
            yield return _doScriptedEventChecks(tile);
        }
        else if (tile.TileObject.battleEncounter.Count > 0)
        {
            //pause a sec so we can also see the cool animations
            yield return new WaitForSeconds(0.2f);

            // The first explored tile, usually the entrance, shows the scene without the event
            // sound.
            if(mNumTilesExplored != 1)
            FModSounds.Instance.PlayOneShot(FModEvents.EventTileShowParty);


            ShowParty();
        }
        else if (tile.TileObject.dialogueEventName != "")
        {
            DynamicDialogueObjectCatalyst catalyst = DynamicDialogueManager.Instance.GetDynamicDialogues(DialogueTriggerEnum.NONE, tile.TileObject.dialogueEventName);
            
            if(catalyst != null)
            {
                DynamicDialogueManager.Instance.ForceDialogueToPlayNow(new DynamicDialogueObjectPrepared(catalyst));
            }
        }
        else if (mNumTilesExplored > mNumTilesToWaitForNextDialogueCheck)
        {
            mNumTilesToWaitForNextDialogueCheck += mNextPotentialDialogueInNumTiles;
            foreach (BaseClass partyMember in PartyManager.Instance.GetCurrentAliveParty(false, true))
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.DUNGEON_SECTION_EXPLORED, partyMember);
            }

            DynamicDialogueManager.Instance.PlayDialogue();
        }

        Instance.MapManager.IsCamAnimating = false;
    }


    /// <summary>
    /// Needs an active quest. Numeric names are valid when below the dungeon event count, and names
    /// containing "optional" are parsed from index 8, so "optional2" reads 2 and is valid when the
    /// quest has at least three optional events.
    /// </summary>
    public bool DoesTileHaveValidEvent(TileObject tile)
    {
        int index = 0;
        if(int.TryParse(tile.scriptedEventName, out index) && index < QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents.Count)
        {
            return true;
        }

        index = 0;
        if (int.TryParse(tile.scriptedEventName.Contains("optional") ? tile.scriptedEventName.Substring(8) : "junk", out index) && index < QuestEngine.Instance.CurrentlyActiveQuest.Quest.OptionalDungeonEvents.Count)
        {
            return true;
        }

        return false;
    }

    public void ShowParty()
    {
        ShowParty("");
    }

    /// <summary>
    /// Hides the map, blocks movement and hints and enables deployment before the tile scene is
    /// built.
    /// </summary>
    public void ShowParty(string tileName)
    {

        CameraAnimManager.Instance.Effects.UnDoBlur();
        MapManager.IsReadyToMove = false;
        MapManager.ShowingMap = false;
        ShowHints(false);
        CombatEngineTIO.Instance.DeploymentEnabled = true;
        StartCoroutine(ShowDungeonVisuals(tileName));
    }

    /// <summary>
    /// Swaps the map view for the current tile's scene. It waits for a current tile and, except at
    /// the entrance or during a fade-out, for camera animation to end, then zooms in under a fade,
    /// instantiates and places the scene, waits for the cell grid, spawns the party, may start
    /// combat, and fades the scene in. The end sets READY_TO_TRANSITION_IN, which releases the
    /// fade-in coroutine started in Awake.
    /// </summary>
    IEnumerator ShowDungeonVisuals(string tileName)
    {
        ParallaxObject.UpdateParallax = false;
        QuestAndDialogueLoader.Instance.WaitOnAnimToFinish = true;
        AnimatingInDungeonVisuals = true;

        SetLegendVisible(false);

        while(MapManager.CurrentTile == null)
        {
            yield return null;
        }

        if(MapManager.CurrentTile.TileObject.isEntrance == false && Loader.Instance.IsScreenFadedOut == false)
        {
            while (MapManager.IsCamAnimating)
            {
                yield return null;
            }
        }

        Transform floor = GameObject.FindGameObjectWithTag("DungeonFloor").transform;

        // A stored prefab name is reused, so revisiting a tile loads the same scene; otherwise one
        // is picked from tileset, tile name and theme, then stored on the tile.
        string tilePrefab = Instance.MapManager.CurrentTile.TileObject.tilePrefabName;
        if (tilePrefab == "")
        {
            tilePrefab = TileEngineHelper.Instance.GetTilePrefab(mFloorTiles[CurrentFloor].mTileSetType, tileName, mFloorTiles[mCurrentFloor].Theme);
        }

        if (tilePrefab == "")
        {
            Debug.LogError("No prefab to load! ERROR!");
        }
        else
        {
            TileObject curTile = MapManager.CurrentTile.TileObject;
            curTile.tilePrefabName = tilePrefab;

            PartyFigures.GetComponent<Animator>().SetBool("Visible", false);

            yield return new WaitForSeconds(0.25f); //to track with animations

            CameraAnimManager.Instance.ForceOrthoSize = false;

            float camSize = Loader.Instance.GetFullScreenOrthoSize();
            
            FloatTween camTween;
            if (CityViewerController.Instance.IsInCity == false)
            {
                camTween = new FloatTween();
                // Outside a city the camera zooms to 10% of full size while the screen fades out,
                // and the coroutine waits until the fade is complete.
                camTween.Start(CameraAnimManager.GetCamera().orthographicSize, camSize*0.1f, 0.75f, ScaleFuncs.SineEaseIn);

                Loader.Instance.FadeOut(null, 0.05f, 0.65f);

                while (camTween.State == TweenState.Running)
                {
                    camTween.Update(Time.deltaTime);
                    CameraAnimManager.GetCamera().orthographicSize = camTween.CurrentValue;
                    yield return null;
                }

                while (Loader.Instance.IsScreenFadedOut == false)
                {
                    yield return true;
                }
            }


            // The map grid is parked far away instead of being disabled.
            MapGrid.transform.position = new Vector3(-99999f, -99999f); //just hope not actually event 9999 would clash

            // A new scene is built outside cities, or when there is no current tile yet; units and
            // weather are parented to it and the sandstorm follows the VFX option.
            if (CityViewerController.Instance.IsInCity == false || CurrentTile == null)
            {
                
                GameObject tilePrefabObj = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(tilePrefab, BundleEnum.Dungeons), new Vector3(0f, 0f, 0f), Quaternion.identity);

                GameObject.FindGameObjectWithTag("Units").transform.SetParent(tilePrefabObj.transform, false);

                DungeonTile tile = tilePrefabObj.GetComponent<TioDungeonSceneTheme>().Layout.Scene;

                SetCurrentTile(tile);
                tilePrefabObj.transform.SetParent(floor, false);
                curTile.stageObject = tilePrefabObj;
                tile.SetTileObject(MapManager.CurrentTile.TileObject);
                // The floor is first placed 5000 units to the left and moved onto the camera
                // further down.
                floor.position = new Vector3(CameraAnimManager.Instance.CameraPosition.x - 5000, CameraAnimManager.Instance.CameraPosition.y, 0f) + new Vector3(-CurrentTile.TileWidth * 0.5f, -50 + CurrentTile.TileHeight * 0.5f, 0f);

                Weather.gameObject.transform.SetParent(tilePrefabObj.transform.transform, false);
                Weather.gameObject.transform.localPosition = new Vector2(tile.TileWidth * 0.5f, -tile.TileHeight);

                GameObject sandStorm = GameObject.FindGameObjectWithTag("Sandstorm");
                if (sandStorm != null)
                {
                    sandStorm.SetActive(GlobalPrefabs.Instance.SystemOptions.VFX == 1);
                }
            }
            yield return null;
            
            // If a grid setup is already running, it must finish before the party is placed.
            if(CombatEngineTIO.Instance.CellGrid.IsSettingUpGrid)
            {
                while(CombatEngineTIO.Instance.CellGrid.IsCellGridSetup == false)
                {
                    yield return null;
                }
            }

            SpawnPartyOnField(CurrentTile);

            while(CombatEngineTIO.Instance.CellGrid.IsCellGridSetup == false && CityViewerController.Instance.IsInCity == false)
            {
                yield return null;
            }

            Instance.MapManager.IsCamAnimating = true;

            QuestAndDialogueLoader.Instance.WaitOnAnimToFinish = false;

            //We have paused here for intros and stuff, so anytimes we trigger an event BETWEEN/OUTSIDE this should be ok!

            if (MapManager.CurrentTile.TileObject.battleEncounter.Count > 0 && MapManager.CurrentTile.TileObject.battleEncounter[MapManager.CurrentTile.TileObject.battleEncounter.Count-1].EnemyIds.Count > 0)
            {
                //would be neater if the check for which tile we are on was handled in the tile object, and set a local combat encounter element there, or atlest as soon as we get into combat, so we know we are domg soemthing in particular
                BattleEncounter battle = MapManager.CurrentTile.TileObject.battleEncounter[MapManager.CurrentTile.TileObject.battleEncounter.Count-1];

                // Combat starts only for the newest encounter on the tile, when it has enemies and
                // is enabled, using a freshly instantiated CombatEncounter prefab under the
                // CombatEncounters object.
                if(battle.battleEnabled)
                {
                    DungeonTile dungeonTile = MapManager.CurrentTile.TileObject.stageObject.GetComponent<DungeonTile>();

                    GameObject combatScene = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), Vector3.zero, Quaternion.identity);
                    combatScene.transform.SetParent(GameObject.Find("CombatEncounters").transform, true);
                    CombatEncounter.AllowDifficultyAdjusting = true;
                    combatScene.GetComponent<CombatEncounter>().SetBattle(ref battle, true);

                    combatScene.GetComponent<CombatEncounter>().ManuallyTriggerCombat(true, true, false, true);
                }
            }

            floor.position = new Vector3(CameraAnimManager.Instance.CameraPosition.x, CameraAnimManager.Instance.CameraPosition.y, 0f) + new Vector3(-CurrentTile.TileWidth * 0.5f, -50 + CurrentTile.TileHeight * 0.5f, 0f);

            SolidColorBg.enabled = true;

            // Non-entrance tiles outside a city fade in while zooming from 1.6 times down to full
            // size; the entrance and cities appear at once at full size.
            if (CityViewerController.Instance.IsInCity == false && MapManager.CurrentTile.TileObject.isEntrance == false)
            {
                Loader.Instance.FadeIn(null, 0.1f, 0.55f);

                CameraAnimManager.GetCamera().orthographicSize = camSize * 1.6f;
                camTween = new FloatTween();
                camTween.Start(CameraAnimManager.GetCamera().orthographicSize, camSize, 0.6f, ScaleFuncs.SineEaseOut);

                while (camTween.State == TweenState.Running)
                {
                    camTween.Update(Time.deltaTime);
                    CameraAnimManager.GetCamera().orthographicSize = camTween.CurrentValue;
                    yield return null;
                }
                CameraAnimManager.GetCamera().orthographicSize = camTween.EndValue;
            }
            else
            {
                Loader.Instance.FadeIn(null, 0.0f, 0f);

                CameraAnimManager.GetCamera().orthographicSize = camSize;
            }

            CameraAnimManager.Instance.ForceOrthoSize = true;

            Instance.MapManager.IsCamAnimating = false;
        }

        //If we are in combat, don't turn this back on!
        if (MapManager.CurrentTile.TileObject.battleEncounter.Count > 0 && MapManager.CurrentTile.TileObject.battleEncounter[MapManager.CurrentTile.TileObject.battleEncounter.Count-1].EnemyIds.Count == 0)
        {
            // The grid is hidden when the newest encounter has no enemies, so it only stays on for
            // a fight.
            CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(false);
        }

        //Continue other updates (optional objectives, etc)
        ParallaxObject.UpdateParallax = true;
        if(CityViewerController.Instance.IsInCity)
        {
            yield return new WaitForSeconds(1);
        }

        // Releases DoTransitionAnimation and any waits on the dialogue loader now that the scene
        // is in place.
        Instance.READY_TO_TRANSITION_IN = true;
        QuestAndDialogueLoader.Instance.WaitOnAnimToFinish = false;
        AnimatingInDungeonVisuals = false;
    }

    /// <summary>
    /// Runs each combat round while dynamic hazards are allowed. For each hazard, amount is drawn
    /// between min and max inclusive, with max plus one because integer Range excludes the top, and
    /// a chance of 0.25 spawns when a 0 to 100 roll is at most 25. Each hazard lands on a random
    /// valid cell within three of a random living combatant.
    /// </summary>
    public void OnNewRoundInCombat()
    {
        TilesetDetails details = GetCurrentTileSettingsDetails();

        if(details.AllowDynamicHazards)
        {
            foreach(var hazardDetails in details.Hazards)
            {
                int amount = UnityEngine.Random.Range(hazardDetails.NumToSpawnMin, hazardDetails.NumToSpawnMax + 1);

                if(UnityEngine.Random.Range(0f, 100f) <= (hazardDetails.ChancePerRound * 100))
                {
                    for(int i = 0; i < amount; i++)
                    {
                        EffectedTile tile = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(hazardDetails.HazardPrefab, BundleEnum.Dungeons)).GetComponent<EffectedTile>();

                        //We need to find our target here!
                        List<BaseClass> validTargets = CombatEngineTIO.Instance.GetEnemiesAsBaseClass().Concat<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, true)).ToList<BaseClass>();

                        validTargets.RemoveAll(d => d.StageObject == null || d.StageObject.Cell == null);

                        if(validTargets.Count > 0)
                        {
                            BaseClass target = validTargets[UnityEngine.Random.Range(0, validTargets.Count)];

                            List<Cell> cells = CombatEngineTIO.Instance.CellGrid.GetCellsInRange(target.StageObject.Cell, 3);
                            
                            // Cells outside combat, and cells holding an object that is not a
                            // unit, are dropped before picking; the pick expects at least one cell
                            // to remain.
                            cells.RemoveAll(d => d.ValidHexInCombat == false || (d.OccupyingObject != null && d.Unit == null));

                            Cell cell = cells[UnityEngine.Random.Range(0, cells.Count)];

                            tile.OurCell = cell;
                            tile.transform.SetParent(cell.transform, false);
                            tile.transform.localPosition = Vector3.zero;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The party is placed when the newest encounter has enemies, or when in a city with anyone
    /// alive.
    /// </summary>
    public void SpawnPartyOnField(DungeonTile dungeonTile)
	{
        TileObject tileObject = dungeonTile.mTileObject;


        if((tileObject.battleEncounter.Count > 0 && tileObject.battleEncounter[tileObject.battleEncounter.Count-1].EnemyIds.Count > 0) || (CityViewerController.Instance.IsInCity && PartyManager.Instance.GetCurrentAliveParty(false, true).Count > 0))
        {	
            StartCoroutine(FindValidPositionsOnTile());
		}
    }

    /// <summary>
    /// Waits for both current tiles and a stage object, then positions and sets up the cell grid
    /// before placing members. A member goes to the cell nearest the marker named PC followed by
    /// its index, or, without one, to the main or alternate spawn point offset 50 units per index
    /// toward the side combat starts on. Members then snap to their assigned cells, and markers and
    /// the spawn point are destroyed.
    /// </summary>
    public IEnumerator FindValidPositionsOnTile()
    {
        while(Instance.CurrentTile == null)
        {
            yield return null;
        }

        while(Instance.MapManager.CurrentTile == null || (Instance.MapManager.CurrentTile.TileObject == null || Instance.MapManager.CurrentTile.TileObject.stageObject == null))
        {
            yield return null;
        }

        CombatEngineTIO.Instance.PositionCellGrid();


        yield return CombatEngineTIO.Instance.CellGrid.Initialize();

        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        while (CombatEngineTIO.Instance.CellGrid.IsCellGridSetup == false)
        {
            yield return CombatEngineTIO.Instance.CellGrid.CheckIfGridSetup();
        }

        CombatEngineTIO.Instance.CellGrid.PostInit(false);

        List<GameObject> pcSpawnPos = new List<GameObject>();
        if (PartyManager.Instance.GetCurrentParty().Count > 0)
        {
            GameObject.FindGameObjectWithTag("Systems").GetComponent<PlayerControl>().CreatePartyObjects();
            int index = 0;
            foreach (var pc in PartyManager.Instance.GetCurrentAliveParty(false, true))
            {
                if (Instance.CurrentTile.SpawnLocation != null)
                {
                    Transform pos = Instance.CurrentTile.SpawnLocation.Find("PC" + index);

                    if (pos != null)
                    {
                        pcSpawnPos.Add(pos.gameObject);

                        pc.BattlePositionSet = true;

                        Cell cell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(pos.position, true);

                        if (cell != null)
                        {
                            pc.StageObject.transform.position = cell.transform.position;
                        }
                    }
                    else
                    {
                        pc.StageObject.transform.position = CombatEngineTIO.Instance.StartCombatOnLeft ? Instance.CurrentTile.SpawnLocation.position : Instance.CurrentTile.SpawnLocationAlt.position;

                        if (CombatEngineTIO.Instance.StartCombatOnLeft)
                        {
                            pc.StageObject.transform.position += -new Vector3(index * 50, 0f, 0);
                        }
                        else
                        {
                            pc.StageObject.transform.position += new Vector3(index * 50, 0f, 0);
                        }
                    }
                }

                pc.StageObject.SetFacing(CombatEngineTIO.Instance.StartCombatOnLeft);

                index++;
            }

            // Each member's cell is assigned elsewhere, so this waits per member before snapping
            // to the cell centre.
            foreach (var pc in PartyManager.Instance.GetCurrentAliveParty(false, true))
            {
                while(pc.StageObject.Cell == null)
                {
                    yield return null;
                }

                pc.StageObject.transform.position = pc.StageObject.Cell.transform.position;
            }
        }

        for (int i = 0; i < pcSpawnPos.Count; i++)
        {
            Destroy(pcSpawnPos[i]);
        }

        if (Instance.CurrentTile.SpawnLocation != null)
        {
            Destroy(Instance.CurrentTile.SpawnLocation.gameObject);
            Instance.CurrentTile.SpawnLocation = null;
        }
    }

    /// <summary>
    /// Any optional quest already held is replaced without being ended on the tracker.
    /// </summary>
    public void AddOptionalQuest(string tempQuestName, string description)
    {
        OptionalQuest = new OptionalDungeonQuest();
        OptionalQuest.Name = tempQuestName;
        OptionalQuest.Description = description;
        GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().AddOptionalQuest(OptionalQuest);
    }

    /// <summary>
    /// Only the quest held now can be ended, matched by name; other names are ignored.
    /// </summary>
    public void EndOptionalQuest(string name, bool success)
    {
        if(OptionalQuest.Name == name)
        {
            GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().EndOptionalQuest(OptionalQuest);
            OptionalQuest = new OptionalDungeonQuest();
        }
    }

    /// <summary>
    /// On a quest whose party-wipe rule retries the last room the dynamic travel node is kept,
    /// otherwise it is destroyed; the stored node id is cleared in both cases. Each living member
    /// leaves the dungeon, and members whose fatigue days reached 0 end their fatigue, before the
    /// delayed exit.
    /// </summary>
    public void ExitDungeon()
	{
        bool trulyExit = true;
        if (PartyManager.Instance.CurrentCachedQuest != null)
        {
            trulyExit = PartyManager.Instance.CurrentCachedQuest.Quest.OnPartyWipe != OnPartyWipeType.RETRY_LAST_ROOM;
        }

		if(PartyManager.Instance.DynamicTravelDestNodeId != "" && trulyExit)
		{
			var node = WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes.Find(d=>d.Id == PartyManager.Instance.DynamicTravelDestNodeId);
			if(node != null)
			{
				node.DestroyNode();
			}
		}

        PartyManager.Instance.DynamicTravelDestNodeId = "";


		foreach(var partyMember in PartyManager.Instance.GetCurrentAliveParty(false, true))
		{
			partyMember.ExitDungeon();

			if(partyMember.FatigueDays == 0)
			{
				partyMember.OnFatigueEnded();
			}
		}

        StartCoroutine(_exitAsap());
	}


    /// <summary>
    /// Waits for camera zoom and effects to finish, turns in the quest when the primary objective
    /// is done and turning in on exit is set, waiting for its callback, then reports success and
    /// loads the world map.
    /// </summary>
    IEnumerator _exitAsap()
    {
        CameraEffects ef = CameraAnimManager.Instance.Effects;

        while (ef == null || (ef.IsZooming || ef.AreWeDoingEffect()))
        {
            //the canvas camera will go out of control and shake if we try to fade up while it is reseting, so wait for that first
            yield return null;
        }

        bool success = false;
        if (PartyManager.Instance.IsPrimaryObjectiveComplete && PartyManager.Instance.TurnInQuestOnExit)
        {
            success = true;
            bool wait = true;
            GuildManager.Instance.TurnInQuest(PartyManager.Instance.CurrentCachedQuest, ()=>{wait = false;}, false, false);
            while(wait)
            {
                yield return null;
            }
        }

        
        EventManager.Instance.TriggerOnDungeonExit(success);
        GameSceneManager.Instance.LoadWorldMap();
    }


    // ------------------- SAVE LOAD --------------------------
    public void SaveData(ES2Writer writer)
    {
        // Write order must match LoadData exactly: details, floors, map manager, current tile
        // coordinates, floor index, camping index, multipliers, paths, exit UI. A current map tile
        // has to exist when saving.
        mDungeonDetails.SaveData(writer);
        writer.Write(mFloorTiles.Count);
        for (int i = 0; i < mFloorTiles.Count; i++)
        {
            mFloorTiles[i].SaveData(writer);
        }

        MapManager.SaveData(writer);

        writer.Write(MapManager.CurrentTile.TileObject.x);
        writer.Write(MapManager.CurrentTile.TileObject.y);

        writer.Write(mCurrentFloor);

        writer.Write(CurrentCampingIndex);
        writer.Write(BonusGoldMultiplier);
        writer.Write(BonusXpMultiplier);
        writer.Write(BonusResourceDrops);
        writer.Write(NextEncounterEnemiesHpReducedToX);

        MapManager.SavePathsData(writer);

        ExitDungeonUi.SaveData(writer);
    }

    /// <summary>
    /// Extra resource drop bonus, saved and restored with the other multipliers.
    /// </summary>
    public float BonusResourceDrops = 0f;
    /// <summary>
    /// Reads fields in SaveData order, then rebuilds the view: the floor is entered before path
    /// data is read, so paths load onto the displayed map, and the saved tile becomes current
    /// before weather, exit UI and party state are restored.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        mDungeonDetails.LoadData(reader);

        mFloorTiles = new List<DungeonFloor>();
        int count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            DungeonFloor floor = new DungeonFloor();
            floor.LoadData(reader);
            mFloorTiles.Add(floor);
        }

        MapManager.LoadData(reader);

        int x = reader.Read<int>();
        int y = reader.Read<int>();

        mCurrentFloor = reader.Read<int>();

        CurrentCampingIndex = reader.Read<int>();
        BonusGoldMultiplier = reader.Read<float>();
        BonusXpMultiplier = reader.Read<float>();
        BonusResourceDrops = reader.Read<float>();
        NextEncounterEnemiesHpReducedToX = reader.Read<float>();

        TileObject foundTile = null;
        // The saved tile is matched by coordinates on the restored floor; with no match foundTile
        // stays null and is passed on as the start tile.
        foreach (TileObject tile in mFloorTiles[mCurrentFloor].mOccupiedTiles)
        {
            if (tile.x == x && tile.y == y)
            {
                foundTile = tile;
                break;
            }
        }

        InitNewFloor(true, true, foundTile);

        Loader.Instance.FadeIn(null);

        TilesetDetails details = GetCurrentTileSettingsDetails();
        CameraAnimManager.GetCamera().backgroundColor = details.BackgroundColor;
        SolidColorBg.color = details.BackgroundColor;
        SolidColorBg.enabled = false;

        MapManager.LoadPathsData(reader);

        var currentTile = MapManager.GetMapTile(foundTile);

        MapManager.SetNewCurrentTile(currentTile);

        UpdateDungeonWeather();
        
        ExitDungeonUi.LoadData(reader);

        PartyManager.Instance.OnEnterDungeon(true);
        SystemsManager.Instance.OnEnterDungeon(true);

        // Entering tile view lets a reload return straight to the dungeon view.
        StateManager.Instance.ChangeGameState(GameState.DungeonTileView); //allow reload to return to dungeon view
    }
}
