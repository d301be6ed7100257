using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the game between its scenes and keeps the current WorldState.
/// Scenes: "MainMenu" (the title menu holding MainMenu; the name GlobalPrefabs.SceneInit is given there),
/// "WorldMap", "Dungeon" (TioDungeons), "Empty" (used by Loader when restarting).
/// Towns are not a scene: they open over the world map through CityViewerController.
/// The object tagged "Global" (SystemsManager and the campaign managers) lives for a whole campaign, so it is kept
/// across scene loads; MainMenu destroys it when the title menu opens.
/// Lives on MainSystems, which is kept for the whole run.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    public const string MAIN_MENU_SCENE = "MainMenu";
    public const string WORLD_MAP_SCENE = "WorldMap";
    public const string DUNGEON_SCENE = "Dungeon";

    private static GameSceneManager _instance;
    public static GameSceneManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameSceneManager)) as GameSceneManager;
                if (_instance == null)
                {
                    _instance = new GameObject("GameSceneManager").AddComponent<GameSceneManager>();
                }
            }
            return _instance;
        }
    }

    public WorldState CurrentWorldState = WorldState.BOOTFLOW;
    /// <summary>True while a scene, a town or a save file is being loaded.</summary>
    public bool IsChangingScenes { get; set; }

    private GameObject mKeptGlobal;

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(transform.root.gameObject);
    }

    private void Update()
    {
        KeepGlobalAcrossScenes();
    }

    private void KeepGlobalAcrossScenes()
    {
        GameObject global = GameObject.FindGameObjectWithTag("Global");
        if (global != null && global != mKeptGlobal)
        {
            DontDestroyOnLoad(global.transform.root.gameObject);
            mKeptGlobal = global;
        }
    }

    public void LoadMainMenu()
    {
        StartCoroutine(_loadScene(MAIN_MENU_SCENE, WorldState.BOOTFLOW, true));
    }

    public void LoadWorldMap()
    {
        StartCoroutine(_loadScene(WORLD_MAP_SCENE, WorldState.WORLD_MAP, false));
    }

    /// <summary>
    /// Enters the dungeon of the quest (PartyManager already holds the quest and the event to play on load, set by
    /// SystemsManager.StartEnterDungeonScreenFlow); TioDungeons builds the floor when the scene starts.
    /// </summary>
    public void LoadDungeon(string questNodeName, string eventToLoadName)
    {
        Debug.Log("Loading dungeon for quest '" + questNodeName + "' event '" + eventToLoadName + "'");
        StartCoroutine(_loadScene(DUNGEON_SCENE, WorldState.DUNGEON, false));
    }

    /// <summary>
    /// Enters the dungeon scene; TioDungeons picks the regional outdoor tileset when there is no quest dungeon
    /// (QuestAndDialogueLoader.TilesetToLoadInto).
    /// </summary>
    public void LoadRegionalSpecificOutdoorTileset(string eventToLoadName)
    {
        LoadDungeon(PartyManager.Instance.CurrentlActiveQuestBeingRun, eventToLoadName);
    }

    public void LoadTown(CityDetails city)
    {
        StartCoroutine(_loadTown(city));
    }

    public void LoadGameOverScene(string message)
    {
        if (WorldInfo.Instance != null)
        {
            WorldInfo.Instance.StopSim();
        }
        GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Game Over", message);
        pop.AddButton("Return to main menu", delegate
        {
            pop.Shutdown();
            LoadMainMenu();
        });
        pop.Show();
    }

    public void QuitGame()
    {
        if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown && SystemsManager.Instance != null)
        {
            SystemsManager.Instance.QuitGame();
        }
        else
        {
            Application.Quit();
        }
    }

    private IEnumerator _loadTown(CityDetails city)
    {
        IsChangingScenes = true;
        bool faded = false;
        Loader.Instance.FadeOut(() => { faded = true; }, 0.4f, Color.black);
        while (!faded)
        {
            yield return null;
        }
        GuildManager.Instance.DestinationNode = city.stageObject;   // the town's terrain picks its stage's tileset
        CityViewerController.Instance.InitCity(city);
        CityViewerController.Instance.FinishedLoading();
        // the hub's TioDungeons built the town's stage as a dungeon floor (the state DUNGEON, the world view hidden by
        // SystemsManager.OnEnterDungeon); the town is on the world map
        CurrentWorldState = WorldState.WORLD_MAP;
        SystemsManager.Instance.WorldViewGameObject.SetActive(true);
        IsChangingScenes = false;
        Loader.Instance.FadeIn(null, 0.5f, 0f);
    }

    private IEnumerator _loadScene(string sceneName, WorldState newState, bool toMainMenu)
    {
        IsChangingScenes = true;
        bool faded = false;
        Loader.Instance.FadeOut(() => { faded = true; });
        while (!faded)
        {
            yield return null;
        }

        if (toMainMenu)
        {
            // everything of the campaign is torn down; OnDestroy handlers check for this state
            StateManager.Instance.ChangeGameState(GameState.ShuttingDown);
        }
        else
        {
            KeepGlobalAcrossScenes();
        }

        Debug.Log("Load Scene " + sceneName);
        SceneManager.LoadScene(sceneName);
        CurrentWorldState = newState;   // the new scene's first frame (its FixedUpdate) already runs in the new state
        yield return null;

        if (toMainMenu)
        {
            StateManager.Instance.InitializeState();
        }
        IsChangingScenes = false;
    }
}
