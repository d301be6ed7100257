/*
 * Serves as a global hub for game-wide systems. Instance finds or creates the one SystemsManager,
 * Awake fixes the thread culture and builds a level-to-XP table, and the DATA_* properties build
 * data paths under GlobalPrefabs' DATA_FOLDER. Most public methods are UI entry points that check
 * the world state before opening options, guild, inventory, quest-journal or dungeon-prep screens.
 * Skill callbacks are deferred by name through DelaySkillCall, which shares mCurrentlyInUseSkill
 * and numCallsToDelay with the four callback methods, and play time is accumulated in real time
 * and saved ahead of the difficulty options.
 */
using FMODUnity;
using Pathfinding.Ionic.Zip;
using Pathfinding.Serialization.JsonFx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using TIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SystemsManager : MonoBehaviour
{
    public string CHARACTER_PREFAB_FOLDER = "Prefabs/CharacterClasses/";
    public string ENEMY_PREFAB_FOLDER = "Prefabs/Enemies/";
    public string WorkingDirectory = "Data";
    /// <summary>
    /// Filled by Awake with 100 entries, where index i holds GetXpForLevel(i) for levels 0 to 99.
    /// </summary>
    public List<float> PrecalculatedXpAtEachLevel = new List<float>();

    private static SystemsManager _instance = null;
    [SerializeField] public GameObject SettingsScreenPrefab;
    [SerializeField] public GameObject OptionsMenuPrefab;
    [SerializeField] public GameObject ScourgeUiScreenPrefab;
    public GameObject WorldViewGameObject;

    public DifficultyOptions DifficultyOptions;

    public float PlayTime;
    /// <summary>
    /// Real-time clock reading from the last UpdatePlaytime call; zero or less means no reading has
    /// been taken yet.
    /// </summary>
    public float TimeAtLastPlayTime;
    public bool JustHitGameOver;
    

    public static SystemsManager Instance
    {
        get
        {
            // Lookup order is the cached reference, then any SystemsManager in the loaded scenes,
            // then a new copy of GlobalPrefabs.Instance.Global; while the game is shutting down
            // nothing is created and null is returned.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SystemsManager)) as SystemsManager;

                if (_instance == null)
                {
                    if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                    {
                        _instance = Instantiate(GlobalPrefabs.Instance.Global, Vector3.zero, Quaternion.identity).GetComponent<SystemsManager>();
                    }
                }
            }

            return _instance;
        }
    }

    public static PlatformEnum Platform = PlatformEnum.PC;

    /* Folders for Data */
    public string DATA_PLAYER_FOLDER
    {
        // Each DATA_* property rebuilds its path on every read by appending a fixed subfolder to
        // GlobalPrefabs.Instance.DATA_FOLDER.
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "Actors/CharacterClasses/";
        }
    }
    public string DATA_ENEMY_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "Actors/Enemies/";
        }
    }
    public string DATA_PORTRAIT_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/DynamicPortraits/";
        }
    }
    public string DATA_OTHER_PORTRAIT_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/Portraits/";
        }
    }
    public string DATA_CUSTOM_PORTRAIT_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CustomPortraits/";
        }
    }
    public string DATA_ITEMS_ART_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "Items/Art/";
        }
    }

    public string DATA_ABILITIES_ART_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/Abilities/Art/";
        }
    }

    public string DATA_COMBATGROUPINGS_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "Dungeons/CombatGroupings/";
        }
    }

    public string DATA_COMBATGROUPINGS_PORTRAITS_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "Dungeons/CombatGroupings/Portraits/";
        }
    }

    public string DATA_HOUSE_FLAGS_ART_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/HouseFlags/";
        }
    }

    public string DATA_CITY_ART_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityImages/";
        }
    }

    public string DATA_CITY_INFO_FOLDER
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/Cities/";
        }
    }

    public void SetDifficultyOptions(DifficultyOptions diff)
    {
        // Empty sigil and flag ids get a random entry; Random.Range with int bounds excludes the
        // upper bound, so the index falls in 0 to Count - 1 and the list must be non-empty.
        if( diff.SigilId == "" )
        {
            diff.SigilId = GlobalPrefabs.Instance.CompanySigilList[UnityEngine.Random.Range(0, GlobalPrefabs.Instance.CompanySigilList.Count)].Name;
        }
        if (diff.FlagBGId == "")
        {
            diff.FlagBGId = GlobalPrefabs.Instance.CompanyFlagBGList[UnityEngine.Random.Range(0, GlobalPrefabs.Instance.CompanyFlagBGList.Count)].Name;
        }
        // The options are stored before the guild starts the new game and refreshes the company
        // flag.
        DifficultyOptions = diff;
        GuildManager.Instance.InitNewGame();
        GuildManager.Instance.UpdateCompanyFlag();
    }

    public void Awake()
    {
        Debug.Log("Setting up the SystemsManager");

        // Fixing the culture makes number formatting and parsing on the main thread follow en-US
        // rules, such as '.' as the decimal separator, whatever the system locale.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

        JustHitGameOver = false;

        // On this first call TimeAtLastPlayTime is still zero, so it only takes the starting
        // reading and adds no time.
        UpdatePlaytime();

        //Calculate all the playerlevel data at the start of the game:
        for (int i = 0; i < 100; i++)
        {
            PrecalculatedXpAtEachLevel.Add(GetXpForLevel(i));
        }
    }

    public static int GetXpForLevel(int level)
    {
        // Levels 0 and 1 need no XP; above that the cost is 80 per level plus 15 times the level
        // squared, so level 2 needs 160 + 60 = 220 and level 10 needs 800 + 1500 = 2300.
        if (level <= 1)
        {
            return 0;
        }
        return Utility.RoundToInt((level * 80) + (50 * level * (level * 0.3f)));
    }

    public void OnEnable()
    {
        // Attached here and removed in OnDisable, so the handler runs only while this component is
        // enabled.
        EventManager.Instance.OnCharacterDiedEvent += Instance_OnCharacterDiedEvent;
    }

    private void Instance_OnCharacterDiedEvent(BaseClass character, Cell c)
    {
        // After any character death, an empty roster ends the game through QuitGame.
        if (GuildManager.Instance.GetRoster().Count == 0)
        {
            QuitGame();
        }
    }

    public void OnDisable()
    {
        EventManager.Instance.OnCharacterDiedEvent -= Instance_OnCharacterDiedEvent;
    }

    public void OnEnterDungeon(bool justFinishedLoadingAFile = false)
    {
        Instance.WorldViewGameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the coroutine on this component, so it keeps running only while this object is active.
    /// </summary>
    public void StartChildCoroutine(IEnumerator coroutineMethod)
    {
        StartCoroutine(coroutineMethod);
    }

    public bool GetCanExitCleanly()
    {
        return true;
    }

    /// <summary>
    /// Shows the ESC screen.
    /// </summary>
    public void ShowEscapeOptions()
    {
        // The options menu opens only while the world simulation is not running and the game is on
        // the world map, idle in a dungeon, in combat or in a scripted event.
        if (WorldInfo.Instance.IsSimRunning == false)
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || TioDungeons.Instance.MapManager.IsIdle || CombatEngineTIO.Instance.IsCombatActive || StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
            {
                // Uses OptionsMenuPrefab, parented to the object named "Canvas" and centred on its
                // anchor.
                GameObject settingsScreen = Instantiate(OptionsMenuPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
                RectTransform UiRectTransform = settingsScreen.GetComponent<RectTransform>();
                UiRectTransform.anchoredPosition = Vector2.zero;
            }
        }
    }

    public void QuitGame()
    {
        // The demo build shows the ad screen under the Canvas instead of quitting.
        if(Boot.DEMO_MODE)
        {
            GameObject settingsScreen = Instantiate(DemoAdScreenPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
            RectTransform UiRectTransform = settingsScreen.GetComponent<RectTransform>();
            UiRectTransform.anchoredPosition = Vector2.zero;
        } else
        {
            Application.Quit();
        }
    }

    public void Update()
    {

    }

    public void TestEveryPlayerCharacterAnimation()
    {
        StartCoroutine("PlayerAnimTest");
    }

    IEnumerator PlayerAnimTest()
    {
        Debug.LogWarning("Disabled the ability to do anim tests for now");
        yield return null;
    }
    public void ShowDemoBuildPopup()
    {
        var pop = PopupManager.Instance.SpawnSimpleGenPop("DEMO BUILD", "This functionality not available in the demo", true);
        pop.AddButton("Confirm", PopupManager.Instance.ShutdownCurrentPop);
        pop.Show(true);
    }

    public void ShowHideCharacterSystem()
    {
        GuildManager.Instance.GoToGearScreen(GameObject.FindGameObjectWithTag("Canvas").transform, PartyManager.Instance.GetCurrentAliveParty()[0], PartyManager.Instance.GetCurrentAliveParty(false, true), GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON);
    }

    public void StartEnterDungeonScreenFlow(string questNodeName, bool allowExit)
    {
        // Shorter overload: no script to load and the prep screen is not skipped.
        StartEnterDungeonScreenFlow(questNodeName, "", allowExit, false);
    }

    public void StartEnterDungeonScreenFlow(string questNodeName, string scriptToLoad = "", bool allowExit = false, bool skipScreen = false)
    {
        
        // These static fields are set before the prep screen exists; it is created at least one
        // frame later in _showEnterDungeonScreen.
        PrepareForDungeonScreen.QuestNodeName = questNodeName;
        PrepareForDungeonScreen.EventToLoadName = scriptToLoad;
        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(questNodeName, scriptToLoad);
        PrepareForDungeonScreen.AllowExit = allowExit;
        ShowEnterDungeonScreen(true, skipScreen);
    }

    public void ShowEnterDungeonScreen(bool visible, bool skipScreen)
    {
        // The forced-exit flag is cleared whether or not the screen is shown; with visible false
        // nothing else happens.
        PartyManager.Instance.ForceExitAfterCombat = false;
        if (visible)
        {
            StartCoroutine(_showEnterDungeonScreen(skipScreen));
        }
    }

    private IEnumerator _showEnterDungeonScreen(bool skipScreen)
    {
        yield return null; //need a frame for quest selection panel to shut down and clean up

        GameObject dungeonScreen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/DungeonPrepScreens/PrepareForDungeonScreen.prefab", BundleEnum.Prefabs), GameObject.Find("Canvas").transform);

        PrepareForDungeonScreen prepScreen = dungeonScreen.GetComponent<PrepareForDungeonScreen>();
        if (skipScreen)
        {
            // Skipping hands straight to the prep screen's SkipScreen; otherwise the party-select
            // dialogue is raised for the first roster member, so the roster must not be empty.
            prepScreen.SkipScreen();

        }
        else
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.SELECT_PARTY_SCREEN, GuildManager.Instance.GetRoster()[0]);
            DynamicDialogueManager.Instance.PlayDialogue();
        }
    }

    public void ShowHideGuildManagement()
    {
        // Guild management opens from the world map, while idle in a dungeon, or inside a city.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || TioDungeons.Instance.MapManager.IsIdle || CityViewerController.Instance.IsInCity)
        {
            WorldCanvasUi canvasUI = GameObject.FindObjectOfType<WorldCanvasUi>();
            canvasUI.ShowGuildManagement();
        }
    }

    public void ShowHideGuildManagementUpgradeScreen()
    {
        WorldCanvasUi canvasUI = GameObject.FindObjectOfType<WorldCanvasUi>();
        canvasUI.ShowGuildManagement("companyUpgrades");
    }

    public void ShowHideInventory()
    {
        // The inventory opens anywhere but the world map, or on it when the dungeon map manager
        // reports idle.
        if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP || TioDungeons.Instance.MapManager.IsIdle)
        {
            PlayerInventory playerInventory = GameObject.FindGameObjectWithTag("Party").GetComponent<PlayerInventory>();
            playerInventory.OpenInventory();
        }
    }

    public void ExitCurrentDungeon()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            // Exit is offered only while idle and not on quests whose node name is "prologue" or
            // "campaign" in any letter case; with no current quest both comparisons see null and
            // the exit is offered.
            if (TioDungeons.Instance.MapManager.IsIdle && PartyManager.Instance.CurrentCachedQuest?.Quest.NodeName.ToLowerInvariant() != "prologue" && PartyManager.Instance.CurrentCachedQuest?.Quest.NodeName.ToLowerInvariant() != "campaign")
            {
                var pop = PopupManager.Instance.SpawnSimpleGenPop("Exit Area?", "Are you sure you want to leave the area? You will lose any loot you've obtained so far and your team will become fatigued from the escape.", true);
                pop.AddCancelButton();
                pop.AddButton("Exit Area", () => {
                    // On confirm the party is prepared for the end of the dungeon before the
                    // dungeon is exited, then the popup closes.
                    PartyManager.Instance.PrepareForEndOfDungeon();
                    TioDungeons.Instance.ExitDungeon();
                    pop.Shutdown();
                });
                pop.Show(true);
            }
        }
    }

    public void ShowHideMapView()
    {
        // The map view shows only the demo notice.
        ShowDemoBuildPopup();
    }

    public void ShowHideQuestJournal(string questId = "")
    {
        ShowHideQuestJournal(false, questId);
    }
    public void ShowHideQuestJournal(bool closeWindow, string questId = "")
    {
        // Acts as a toggle: an open quest log, found by tag, is toggled and destroyed; otherwise a
        // new one is created unless closeWindow is true, and a non-empty questId preselects that
        // active quest as DefaultQuest.
        GameObject questLog = GameObject.FindGameObjectWithTag("QuestLogUi");
        if (questLog != null)
        {
            questLog.GetComponent<QuestLogUi>().ToggleVisibility();
            Destroy(questLog);
        }
        else if (closeWindow == false)
        {
            GameObject questLogObject = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestLog.prefab"));
            QuestLogUi questLogUi = questLogObject.GetComponent<QuestLogUi>();
            if (questId != "")
            {
                questLogUi.DefaultQuest = GuildManager.Instance.GetActiveQuestByNodeName(questId);
            }
            questLogUi.transform.SetParent(GameObject.Find("Canvas").transform, false);
            questLogUi.transform.localPosition = Vector3.zero;
            questLogUi.ToggleVisibility();
        }

        // Outside the world map the dungeon hints are refreshed after either branch.
        if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
        {
            TioDungeons.Instance.UpdateHints();
        }
    }


    public void ShowHideOptions()
    {
        ShowEscapeOptions();
    }

    /// <summary>
    /// Skill whose deferred callbacks are pending; cleared when numCallsToDelay returns to zero.
    /// </summary>
    private BaseSkill mCurrentlyInUseSkill;
    private int numCallsToDelay = 0;
    public void DelaySkillCall(BaseSkill skill, string func, float delay)
    {
        // A different skill arriving while callbacks are pending only logs an error; it still
        // becomes the current skill.
        if (mCurrentlyInUseSkill != null && skill != mCurrentlyInUseSkill)
        {
            Debug.LogError("We tried to invoke a method before the other is finished! Check in your skills class!");
        }
        mCurrentlyInUseSkill = skill;
        numCallsToDelay++;
        // func goes to Invoke, so it must name one of this class's callbacks: SkillCallback1,
        // DoAnimation, PrepareDamage or DoDebuffs. Two calls for one skill raise the count to 2;
        // the first callback drops it to 1 and the second to 0, which clears the skill.
        StartCoroutine(DelaySkillWait(func, delay));
    }

    IEnumerator DelaySkillWait(string func, float delay)
    {
        CameraEffects ef = CameraAnimManager.Instance.Effects;
        // The delay starts only after any camera zoom ends and the skill's animation is unpaused;
        // Invoke measures its delay in scaled game time.
        while (ef.IsZooming)
        {
            yield return null;
        }
        while (mCurrentlyInUseSkill.AnimationPaused)
        {
            yield return null;
        }
        Invoke(func, delay);
    }

    void SkillCallback1()
    {
        mCurrentlyInUseSkill.SkillCallback1();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    void DoAnimation()
    {
        mCurrentlyInUseSkill.DoAnimation();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    void PrepareDamage()
    {
        mCurrentlyInUseSkill.PrepareDamage();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    void DoDebuffs()
    {
        mCurrentlyInUseSkill.DoDebuffs();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    public void HandleLog(string message, string stackTrace, LogType type)
    {
    }

    private bool timeSlowedDown;
    public void SetTimeScale(float newTimescale)
    {
        // Sound pitch follows the time scale so audio slows and speeds up with the game.
        Time.timeScale = newTimescale;
        FModSounds.Instance.SetPitch(newTimescale);
    }

    public IEnumerator SlowTimeDown(float rate, float speedUpSpeed, float speedDownSpeed, float timeSlowed)
    {
        // Lowers Time.timeScale by speedDownSpeed each frame until it reaches rate, holds it for
        // timeSlowed seconds of scaled time, then raises it by speedUpSpeed each frame back to 1.
        // With rate 0.5 and speedDownSpeed 0.25 the scale goes 1, 0.75, 0.5; since Time.time runs
        // at the time scale, holding 1 second at 0.5 takes about 2 real seconds.
        if (!timeSlowedDown)
        {
            bool slowingDown = true;
            while (true)
            {
                if (slowingDown)
                {
                    Time.timeScale -= speedDownSpeed;
                    if (Time.timeScale <= rate)
                    {
                        Time.timeScale = rate;
                        slowingDown = false;
                        float curTime = Time.time;
                        while (Time.time - curTime < timeSlowed)
                        {
                            // At a scale of zero Time.time stops advancing and the hold loop could
                            // not end, so the thread sleeps for timeSlowed seconds and the scale
                            // is nudged up by speedUpSpeed instead.
                            if (Time.timeScale <= 0)
                            {
                                Thread.Sleep((int)(timeSlowed * 1000));
                                Time.timeScale += speedUpSpeed;
                                break;
                            }
                            yield return null;
                        }
                    }
                }
                else
                {
                    Time.timeScale += speedUpSpeed;
                    if (Time.timeScale >= 1)
                    {
                        Time.timeScale = 1;
                        break;
                    }
                }
                yield return null;
            }
        }
    }

    public void UpdatePlaytime()
    {
        // Adds the real time since the previous call to PlayTime; readings at 100 s and then 130 s
        // add 30 s, and a first call only takes a reading.
        if (TimeAtLastPlayTime <= 0)
        {
            TimeAtLastPlayTime = Time.realtimeSinceStartup;
        }
        float elapsed = Time.realtimeSinceStartup - TimeAtLastPlayTime;
        PlayTime += elapsed;
        TimeAtLastPlayTime = Time.realtimeSinceStartup;
    }

    public void SaveData(ES2Writer writer)
    {
        UpdatePlaytime();
        // Save layout is PlayTime followed by the difficulty options; LoadData reads the same
        // order, so both must change together.
        writer.Write(PlayTime);
        DifficultyOptions.SaveData(writer);
    }

    public void LoadData(ES2Reader reader)
    {
        // Read order mirrors SaveData: PlayTime first, then a fresh DifficultyOptions fills itself
        // from the stream.
        PlayTime = reader.Read<float>();
        DifficultyOptions = new DifficultyOptions();
        DifficultyOptions.LoadData(reader);
        UpdatePlaytime();
    }

    [SerializeField] private GameObject DemoAdScreenPrefab;

    class AnimTestObj
    {
        public string name;
        public string type;

        public AnimTestObj(string name, string type)
        {
            this.name = name;
            this.type = type;
        }
    }
}
