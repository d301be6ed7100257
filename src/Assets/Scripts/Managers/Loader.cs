/*
 * Persistent singleton that loads the game's asset bundles at startup, hands out assets from them,
 * drives scene changes and new-campaign setup, and owns a full-screen fader. _loadAssets fills the
 * static Bundles map, spawns the main systems prefab and passes control to the main menu.
 * LoadScene waits for the world, quest and data loaders, then on a new game seeds the starting
 * company, NPCs and reputations and picks a start path. The fade methods tween the Fader's alpha
 * and run a callback when done; RelaunchDemo and RelaunchDemoReadyToGo chain these to tear down
 * the global object and restart on the world map. Every asset getter reads Bundles, so it needs
 * _loadAssets to have finished first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using System.IO;
using Vector3 = UnityEngine.Vector3;
using Color = UnityEngine.Color;
using Newtonsoft.Json.Linq;
using TIO;
using TIO.Quests;

public class Loader : MonoBehaviour {
	private static Loader _instance;

	/// <summary>
	/// Found in the scene on first access and cached after that; returns null while no Loader
	/// object exists.
	/// </summary>
	public static Loader Instance {
		get 
		{
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(Loader)) as Loader;
			}
			return _instance;
		}
	}

    /// <summary>
    /// LoadScene reads this to decide whether to run new-campaign setup and clears it after that
    /// setup. WaitForUnloadBeforeLaunching sets it again before a relaunch.
    /// </summary>
    public bool IsNewGame = true;

    public delegate void LoadImageDoneCb(Sprite sprite, string[] meta, GameObject[] objects);
    [SerializeField]
    private CanvasGroup Fader;
    private MainMenu MainMenu;

    /// <summary>
    /// May be null. In that case LoadScene keeps the current difficulty settings and takes the full
    /// prologue path.
    /// </summary>
    public DifficultyOptions DifficultyOptionsSelected = null;

    /// <summary>
    /// While true, both fade coroutines skip the alpha tween and run their callback straight after
    /// any delay. Fade-out then leaves alpha unchanged, and fade-in leaves the fader fully opaque.
    /// </summary>
    public bool DoingIntroLoadingFlow;
    /// <summary>
    /// False while _loadAssets runs; set true just before the main menu is requested.
    /// </summary>
    public bool IsFinishedLoading;
    private bool IsLoadingScene;
    /// <summary>
    /// When set, LoadScene also runs a quick start once loading is done: default difficulty, a
    /// random company sigil and flag, and the vengeance setup scene.
    /// </summary>
    public bool DebugSkipPrologue;

    public string Version = "";
    // empty string for released versions
    // increament with alpha/beta/rc for intermediate releases
    public string VersionExtra = "";

    /// <summary>
    /// Loaded in this order. Each name's position is cast to BundleEnum and used as its key, so
    /// this order must match BundleEnum's member order.
    /// </summary>
    private string[] BundleNames = new string[]{"main","controllericons","global","art","uiart","art2","anims","characterclasses","enemyclasses","dungeons","art3","art4","art5", "audio", "prefabs", "shaders", "oldart", "videos"};
    

    public void Awake() {
        // Keeps the loader alive across scene loads, so coroutines it starts, such as LoadScene,
        // keep running after the scene changes.
        Object.DontDestroyOnLoad(this.gameObject);

        if(VersionExtra != "") {
            SaveLoadManager.FILE_LOCATION = "testBranch_saves"; // don't let our test branches overwrite the release saves
        }

        Debug.Log(Version + VersionExtra);
    }

    /// <summary>
    /// Worked example: with PixelArt 0 this returns 540 * 1.001 = 540.54; with any other setting it
    /// returns 540 * 1.001 * 0.75 = 405.405.
    /// </summary>
    public float GetFullScreenOrthoSize() {
        float scale_adjust = (GlobalPrefabs.Instance.SystemOptions.PixelArt == 0) ? 1.0f : 0.75f;
        // this is the fullheight for 1920 x 1080 res (9:16 aspect ratio)
        // we add 0.001 to trick our orthographic camera into thinking a bit more ortho width then there reeally is,
        // this should account for float imprecision, allowing the values to get to equal as apposed to just a
        // million minutely grater then for one variable, and thus causing some objects to be clipped

        return 540f * (1.001f * scale_adjust); 
    }

    public void LoadAllAssets() {
        StartCoroutine(_loadAssets());
    }

    /// <summary>
    /// Builds the fixed starting company for a new campaign: four party members with forced skills,
    /// hand-picked traits and starter gear. Each member is recruited into the guild and added to
    /// the party. Each item goes into the guild inventory before it is equipped. The method then
    /// registers the scripted event NPCs and randomises city reputations.
    /// </summary>
    public void AddCampaignCharacters() {
        PlayerBaseClass plyclass = null;
        List<CharacterTraitObject> alltraits;
        CharacterContract contract;
        WeaponEquipment weapon;
        ArmorEquipment armor;
        OwnershipContract ownership;
        EventNpcData eventnpc;

        plyclass = new Pyrolancer();
        // Forced skills are set before Init. Only this first character gets an explicit name and
        // extra Init arguments; the others use Init(false) alone.
        plyclass.ForceRequiredSkillsAtCreation(new List<string>{"ReturnToCinder","InfernalPillar","BlazingLance"});
        plyclass.Init(false,"Euric","Redwater",38);
        // Removes each trait returned after Init, then adds a fixed set in its place.
        alltraits = plyclass.GetTraits();
        for (int i = 0; i < alltraits.Count; i++) {
            plyclass.RemoveTrait(alltraits[i]);
        }
        plyclass.AddTrait(CharacterTrait.Dutiful);
        plyclass.AddTrait(CharacterTrait.WorkHorse);
        plyclass.AddTrait(CharacterTrait.Fortitude);
        plyclass.AddTrait(CharacterTrait.Headstrong);
        plyclass.AddTrait(CharacterTrait.Reckless);
        plyclass.AddTrait(CharacterTrait.Honorable);
        plyclass.AddTrait(CharacterTrait.Brave);

        // The third contract argument lands 1101 to 1190 days before today. Random.Range(10,100)
        // with ints gives 10 to 99; for example, on day 5000 with a roll of 40 it is 5000 - 1200 +
        // 40 = 3840.
        contract = new CharacterContract(-1,0,(WorldInfo.Instance.CurrentDaySinceStartOfTime - 1200) + UnityEngine.Random.Range(10,100),0);
        GuildManager.Instance.AddNewRecruit(plyclass,contract);
        PartyManager.Instance.AddPartyMember(plyclass);

        // This character gets a rare weapon and epic medium armour; the other three get common
        // gear.
        weapon = DynamicDataManager.Instance.LootManager.GetWeaponForClass(plyclass.ClassName, RarityTier.Rare);
        GuildManager.Instance.AddItemToGuildInventory(weapon);
        plyclass.EquipItem(weapon);

        armor = DynamicDataManager.Instance.LootManager.GetArmorForClass(ArmorTypeEnum.medium, RarityTier.Epic);
        GuildManager.Instance.AddItemToGuildInventory(armor);
        plyclass.EquipItem(armor);

        // Gets the special id mainChar0, three forced level-ups, and an ownership contract with a
        // 0.05 cut of profits.
        plyclass.SpecialId.Add("mainChar0");
        plyclass.ForceLevelUp(true);
        plyclass.ForceLevelUp(true);
        plyclass.ForceLevelUp(true);

        ownership = new OwnershipContract();
        ownership.Character = plyclass;
        ownership.CutOfProfits = 0.05f;
        GuildManager.Instance.OwnershipContracts.Add(ownership);

        plyclass = new Guardian();
        plyclass.ForceRequiredSkillsAtCreation(new List<string>{"Dawn","Safeguard"});
        plyclass.Init(false);
        alltraits = plyclass.GetTraits();
        for (int i = 0; i < alltraits.Count; i++) {
            plyclass.RemoveTrait(alltraits[i]);
        }
        plyclass.AddTrait(CharacterTrait.Merciful);
        plyclass.AddTrait(CharacterTrait.Rash);
        plyclass.AddTrait(CharacterTrait.Lifer);
        plyclass.AddTrait(CharacterTrait.Merciful);
        plyclass.AddTrait(CharacterTrait.Fortitude);

        contract = new CharacterContract(12,CharacterContract.CalculateBaseSalary(plyclass),WorldInfo.Instance.CurrentDaySinceStartOfTime,0);
        GuildManager.Instance.AddNewRecruit(plyclass,contract);
        PartyManager.Instance.AddPartyMember(plyclass);

        weapon = DynamicDataManager.Instance.LootManager.GetWeaponForClass(plyclass.ClassName, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(weapon);
        plyclass.EquipItem(weapon);

        armor = DynamicDataManager.Instance.LootManager.GetArmorForClass(ArmorTypeEnum.medium, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(armor);
        plyclass.EquipItem(armor);

        plyclass = new Stormcaller();
        plyclass.ForceRequiredSkillsAtCreation(new List<string>{"Conduit","ArcLightning"});
        plyclass.Init(false);
        alltraits = plyclass.GetTraits();
        for (int i = 0; i < alltraits.Count; i++) {
            plyclass.RemoveTrait(alltraits[i]);
        }
        plyclass.AddTrait(CharacterTrait.Harsh);
        plyclass.AddTrait(CharacterTrait.Cautious);
        plyclass.AddTrait(CharacterTrait.WorkHorse);
        plyclass.AddTrait(CharacterTrait.Clausterphobic);
        plyclass.AddTrait(CharacterTrait.Dutiful);
        plyclass.AddTrait(CharacterTrait.SharpMinded);

        contract = new CharacterContract(8,CharacterContract.CalculateBaseSalary(plyclass),WorldInfo.Instance.CurrentDaySinceStartOfTime,0);
        GuildManager.Instance.AddNewRecruit(plyclass,contract);
        PartyManager.Instance.AddPartyMember(plyclass);

        weapon = DynamicDataManager.Instance.LootManager.GetWeaponForClass(plyclass.ClassName, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(weapon);
        plyclass.EquipItem(weapon);

        armor = DynamicDataManager.Instance.LootManager.GetArmorForClass(ArmorTypeEnum.medium, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(armor);
        plyclass.EquipItem(armor);

        // Unlike the first three, this member is recruited and added to the party before its
        // traits are replaced.
        plyclass = new Pugilist();
        plyclass.ForceRequiredSkillsAtCreation(new List<string>{"CrescentWave","FistsOfFury"});
        plyclass.Init(false);

        contract = new CharacterContract(4,CharacterContract.CalculateBaseSalary(plyclass),WorldInfo.Instance.CurrentDaySinceStartOfTime,0);
        GuildManager.Instance.AddNewRecruit(plyclass,contract);
        PartyManager.Instance.AddPartyMember(plyclass);

        alltraits = plyclass.GetTraits();
        for (int i = 0; i < alltraits.Count; i++) {
            plyclass.RemoveTrait(alltraits[i]);
        }
        plyclass.AddTrait(CharacterTrait.Brave);
        plyclass.AddTrait(CharacterTrait.Merciful);
        plyclass.AddTrait(CharacterTrait.EagleEyes);
        plyclass.AddTrait(CharacterTrait.Coordinated);
        plyclass.AddTrait(CharacterTrait.KeenEye);

        weapon = DynamicDataManager.Instance.LootManager.GetWeaponForClass(plyclass.ClassName, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(weapon);
        plyclass.EquipItem(weapon);

        armor = DynamicDataManager.Instance.LootManager.GetArmorForClass(ArmorTypeEnum.light, RarityTier.Common);
        GuildManager.Instance.AddItemToGuildInventory(armor);
        plyclass.EquipItem(armor);

        // Event NPC's to spawn in the campaign start
        eventnpc = new EventNpcData("mainChar1","Vahn","Brimsyg","CampaignExtra1");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("CompanyAdvisor","Alaric","Stalsen","CompanyAdvisor");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("CompanyMerchant","Caldwin","","Caldwin");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("mainAnt0","Torin","Bloodhand","Antagonist0");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("mainAnt1","Daemond","Jalto","Antagonist1");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("mainAnt2","Innos","Shull","Antagonist2");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("mainAnt3","Nyra","Dioson","Antagonist3");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        eventnpc = new EventNpcData("Gedrick","Gedrick","Worsen","");
        ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(eventnpc);

        // Each city's ruler and citizen reputations shift by Random.Range(-20,20), an int from -20
        // to 19. Andilon's values are then set outright, so the roll does not affect them.
        foreach(CityDetails city in RealmSimManager.Instance.GetCities()) {
            city.Ruler.GuildReputation.ModifyReputation(UnityEngine.Random.Range(-20,20));
            city.CitizenReputationOfGuild.ModifyReputation(UnityEngine.Random.Range(-20,20));
        }
        RealmSimManager.Instance.GetCityDetails("andilon").CitizenReputationOfGuild.SetReputation(40);
        RealmSimManager.Instance.GetCityDetails("andilon").Ruler.GuildReputation.SetReputation(15);

        SystemsManager.Instance.UpdatePlaytime();
    }

    /// <summary>
    /// Coroutine started by LoadAllAssets. If bundles are already held, it logs an error, unloads
    /// them together with their loaded objects, and starts again from an empty map. Each bundle is
    /// then read from StreamingAssets asynchronously, one at a time, polling at end of frame until
    /// done.
    /// </summary>
    public IEnumerator _loadAssets() {
        IsFinishedLoading = false;
        if(Bundles.Keys.Count>0) {
            Debug.LogError("loading bundles error");
            foreach(KeyValuePair<BundleEnum, AssetBundle> entry in Bundles){
                entry.Value.Unload(true);
            }
            AssetBundle.UnloadAllAssetBundles(true);
            Bundles = new Dictionary<BundleEnum, AssetBundle>();
        }

        yield return null;

        // Tracks the name's position in BundleNames, which becomes its BundleEnum key.
        int count = 0;
        foreach(string bundle in BundleNames) {
            yield return new WaitForEndOfFrame();
            AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, bundle));
            while(!bundleRequest.isDone) {
                yield return new WaitForEndOfFrame();
            }
            // If a file fails to load, assetBundle is null and is still stored under that key, so
            // later Load* calls on that bundle throw.
            Bundles[(BundleEnum)count] = bundleRequest.assetBundle;
            count++;

            yield return null;
        }

        // Created from the Global bundle only after every bundle is stored. A frame passes before
        // FModSounds and GameSceneManager are used.
        Object.Instantiate(LoadAsset("Prefabs/CodeObjects/MainSystems.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
        yield return null;

        FModSounds.Instance.PlayMusic(FModEvents.TheIronOathTheme);

        IsFinishedLoading = true;

        GlobalPrefabs.Instance.PlayLoadingAnim = false;
        GameSceneManager.Instance.LoadMainMenu();
    }

    public void RelaunchDemo() {
        FModSounds.Instance.StopMusic();
        FadeOut(_ReadyToRestart);
    }

    /// <summary>
    /// Fade-out callback. It swaps to the Empty scene, marks the game as shutting down, destroys
    /// the Global-tagged object at once, then fades back in on the empty scene.
    /// </summary>
    private void _ReadyToRestart() {
        SceneManager.LoadScene("Empty");
        StateManager.Instance.ChangeGameState(GameState.ShuttingDown);
        Object.DestroyImmediate(GameObject.FindGameObjectWithTag("Global"));

        FadeIn(null);
    }

    public void RelaunchDemoReadyToGo() {
        FadeOut(_DoTheStartFlowNow);
    }
    private void _DoTheStartFlowNow() {
        StartCoroutine(WaitForUnloadBeforeLaunching());
    }
    /// <summary>
    /// Waits frame by frame until no Global-tagged object remains, then one more second. It then
    /// reinitialises state and loads the world map as a new game.
    /// </summary>
    IEnumerator WaitForUnloadBeforeLaunching() {
        while(GameObject.FindGameObjectWithTag("Global") != null) {
            yield return null;
        }
        yield return new WaitForSeconds(1);
        

        StateManager.Instance.InitializeState();

        yield return new WaitForEndOfFrame();

        IsNewGame = true;
        FinishedLoading();
    }

    public void FinishedLoading() {
        StartCoroutine(LoadScene("WorldMap"));
    }

    public GameObject LoadAsset(string loc) {
        return LoadAsset(loc, BundleEnum.Prefabs);
    }
    /// <summary>
    /// Paths are lower-cased under assets/bundledassets/; for example,
    /// Prefabs/CodeObjects/MainSystems.prefab becomes
    /// assets/bundledassets/prefabs/codeobjects/mainsystems.prefab. The dictionary indexer throws
    /// KeyNotFoundException if that bundle was never stored. A missing asset comes back null.
    /// </summary>
    public GameObject LoadAsset(string loc, BundleEnum bundle) {
        return Bundles[bundle].LoadAsset<GameObject>("assets/bundledassets/" + loc.ToLowerInvariant());
    }

    public VideoClip LoadVideo(string loc) {
        return Bundles[BundleEnum.Videos].LoadAsset<VideoClip>("assets/bundledassets/" + loc.ToLowerInvariant());
    }

    public Object LoadObjectAsset(string loc, BundleEnum bundle = BundleEnum.Prefabs) {
        return Bundles[bundle].LoadAsset("assets/bundledassets/" + loc.ToLowerInvariant());
    }

    public Sprite LoadSpriteAsset(string loc, BundleEnum bundle) {
        return Bundles[bundle].LoadAsset<Sprite>("assets/bundledassets/" + loc.ToLowerInvariant());
    }

    public Sprite[] LoadAllControllerIcons() {
        return Bundles[BundleEnum.ControllerIcons].LoadAllAssets<Sprite>();
    }

    /// <summary>
    /// Static, so it is shared by every Loader and survives scene loads. _loadAssets fills it and
    /// every Load* method reads it.
    /// </summary>
    public static Dictionary<BundleEnum, AssetBundle> Bundles = new Dictionary<BundleEnum, AssetBundle>();

    /// <summary>
    /// Starts the load with activation held back, then allows activation once progress reaches 0.9,
    /// the point where Unity pauses an async load until activation is allowed.
    /// </summary>
    private IEnumerator LoadScene(string sceneName) {
        IsLoadingScene = true;
        Debug.LogWarning("Load Scene " + sceneName + " " + Time.time);
        yield return new WaitForEndOfFrame();
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        asyncOperation.allowSceneActivation = false;

        while (!asyncOperation.isDone)
        {
            if (asyncOperation.progress >= 0.9f)
            {
                asyncOperation.allowSceneActivation = true;
            }
            yield return null;
        }

        // ON LOAD COMPLETE ////////////////////////////////////////////
        while(!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading || !RealmSimManager.Instance.WorldFinishedLoading) {
            yield return null;
        }

        // Reached only after the quest data, dynamic data and world all report loaded. New-game
        // setup also waits for the player map icon, because the SkipPrologue path moves it.
        if(IsNewGame) {
            while (WorldInfo.Instance.PlayerMapIconTransform == null)
            {
                yield return new WaitForEndOfFrame();
            }

            // Gives the new campaign its own save id before anything else is set up.
            SaveLoadManager.Instance.SaveId = ShortGuid.NewGuid();

            if(DifficultyOptionsSelected != null) {
                SystemsManager.Instance.SetDifficultyOptions(DifficultyOptionsSelected);
            }

            Debug.LogWarning("Loading quest data " + Time.time);
            Debug.LogWarning("Finished quest data " + Time.time);

            AddCampaignCharacters();

            // Cleared before the branches, so the nested LoadScene("Dungeon") below skips this
            // whole block.
            IsNewGame = false;

            //Initialize the starter quest and place the party in the dungeon to kick off the initial campaign quest, soon to be a real intro sequence

            if(DifficultyOptionsSelected != null && DifficultyOptionsSelected.SkipTutorial) {
                // very skipping cutscene for now //

                Quest prologue = QuestEngine.Instance.GetQuestByNodeName("Quest.CampaignPrologue");
                // Tutorial skip: the prologue gets a NONE dungeon qualifier and is made active.
                // Its first objective is marked a success, its state is left at
                // COMPLETE_BUT_STILL_ACTIVE, and the intro is reported finished.
                prologue.FindDungeonQualifiers = new List<FindDungeonLocation>();
                prologue.FindDungeonQualifiers.Add(FindDungeonLocation.NONE);
                GuildManager.Instance.AddActiveQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.CampaignPrologue").ID);
                CachedQuest cachedPrologue = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName("Quest.CampaignPrologue");
                cachedPrologue.HasLocation = true;
                cachedPrologue.Objectives[0].Status = QuestObjectiveStatus.SUCCESS;
                cachedPrologue.MarkObjectiveComplete();
                cachedPrologue.CurrentQuestState = QuestState.COMPLETE_BUT_STILL_ACTIVE;
                QuestAndDialogueLoader.Instance.NewGameIntroFinishedLoading();
            } else if(DifficultyOptionsSelected != null && DifficultyOptionsSelected.SkipPrologue) {
                // cut straight to grim idols //
                Vector3 where = RealmSimManager.Instance.GetCityDetails("andilon").stageObject.transform.position;
                // Moves the guild to andilon's x and y while keeping its current z, then puts the
                // map icon at the same spot.
                GuildManager.Instance.GuildWorldMapLocation = new Vector3(where.x,where.y,GuildManager.Instance.GuildWorldMapLocation.z);
                WorldInfo.Instance.PlayerMapIconTransform.position = GuildManager.Instance.GuildWorldMapLocation;
                ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("SE.PathOfVengenceSetup");
                QuestAndDialogueLoader.Instance.NewGameIntroFinishedLoading();

                //this is a cheap trick to make sure items are stocked for the player after the world map is skipped
                RealmSimManager.Instance.RepopulateRepeatableQuestInHubs(true);
                foreach(CityDetails city in RealmSimManager.Instance.GetCities()) {
                    city.RepopulateItemsInStock();
                }
            } else {
                // Full prologue: the quest becomes active and current, and the party gets a small
                // health potion. Each member's equipped items are also added to party inventory,
                // then the Dungeon scene loads.
                GuildManager.Instance.AddActiveQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.CampaignPrologue").ID);
                PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(QuestEngine.Instance.GetQuestByNodeName("Quest.CampaignPrologue").NodeName, "");
                PartyManager.Instance.AddItemToInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem("tio_smallHealthPotion"),true);

                foreach(BaseClass player in PartyManager.Instance.GetCurrentParty()) {
                    foreach(Item item in player.GetEquippedItems()) {
                        PartyManager.Instance.AddItemToInventory(item);
                    }
                }

                // Started as its own coroutine and not awaited. This coroutine carries on to its
                // own end and logs WorldMap as finished while the dungeon is still loading.
                StartCoroutine(LoadScene("Dungeon"));
            }

            yield return new WaitForEndOfFrame();
        }

        if(DebugSkipPrologue) {
            SaveLoadManager.Instance.SaveId = ShortGuid.NewGuid();
            SystemsManager.Instance.SetDifficultyOptions(new DifficultyOptions());

            AddCampaignCharacters();

            // Random.Range with int bounds excludes the upper one, so the index runs from 0 to
            // Count - 1.
            SystemsManager.Instance.DifficultyOptions.SigilId = GlobalPrefabs.Instance.CompanySigilList[UnityEngine.Random.Range(0,GlobalPrefabs.Instance.CompanySigilList.Count)].Name;
            SystemsManager.Instance.DifficultyOptions.FlagBGId = GlobalPrefabs.Instance.CompanyFlagBGList[UnityEngine.Random.Range(0,GlobalPrefabs.Instance.CompanyFlagBGList.Count)].Name;
            GuildManager.Instance.UpdateCompanyFlag();

            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent("SE.PathOfVengenceSetup");
        }

        Debug.LogWarning("Finished Loading Scene " + sceneName + " " + Time.time);

        IsLoadingScene = false;
    }

    // Loaders //
	public void LoadDynamicImage(string file, LoadImageDoneCb cb) {
        LoadDynamicImage(file,cb,null,null);
	}
	public void LoadDynamicImage(string file, LoadImageDoneCb cb, string[] meta) {
        StartCoroutine(_loadDynamicImage(file,cb,meta,null));
	}
	public void LoadDynamicImage(string file, LoadImageDoneCb cb, string[] meta, GameObject[] objects) {
        StartCoroutine(_loadDynamicImage(file,cb,meta,objects));
	}
	/// <summary>
	/// Reads the whole file synchronously; a missing file throws there. LoadImage resizes the 2x2
	/// placeholder to the image's own size, point filtering keeps pixel edges sharp, and the
	/// sprite's pivot is its bottom-left corner. The callback runs before the first yield, so it
	/// fires inside StartCoroutine, before LoadDynamicImage returns.
	/// </summary>
	private IEnumerator _loadDynamicImage(string file, LoadImageDoneCb cb, string[] meta, GameObject[] objects) {
        Sprite tex = null;
		byte[]	fileData;

		fileData = File.ReadAllBytes(file);
		Texture2D texture = new Texture2D(2,2);
		texture.LoadImage(fileData);
        texture.filterMode = FilterMode.Point;
		tex = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height), Vector2.zero);

        cb(tex, meta, objects);
        yield return null;
	}

	////////////////////////////////////////////////////////
	// Flow Control
	////////////////////////////////////////////////////////
    public delegate void OnFadeComplete();

    /// <summary>
    /// Defaults: 0.75 seconds, black, no delay.
    /// </summary>
    public void FadeOut(OnFadeComplete callback) {
        this.FadeOut(callback, 0.75f, UnityEngine.Color.black);
    }
    public void FadeOut(OnFadeComplete callback, float time, UnityEngine.Color color)
    {
        Fader.GetComponent<UnityEngine.UI.Image>().color = color;
        StartCoroutine(this._fadeOut(callback, time, 0f));
    }

    public void FadeOut(OnFadeComplete callback, float time, float delay)
    {
        FadeOut(callback, time, delay, UnityEngine.Color.black);
    }
    /// <summary>
    /// The colour is applied at once; only alpha is tweened.
    /// </summary>
    public void FadeOut(OnFadeComplete callback, float time, float delay, UnityEngine.Color color)
    {
        Fader.GetComponent<UnityEngine.UI.Image>().color = color;
        StartCoroutine(_fadeOut(callback, time, delay));
    }

    public void FadeIn(OnFadeComplete callback = null) {
        this.FadeIn(callback, 0.75f, 0f, UnityEngine.Color.black);
    }
    public void FadeIn(OnFadeComplete callback, float time, float delay) {
        this.FadeIn(callback, time, delay, UnityEngine.Color.black);
    }
    public void FadeIn(OnFadeComplete callback, float time, float delay, UnityEngine.Color color) {
        Fader.GetComponent<UnityEngine.UI.Image>().color = color;
        StartCoroutine(this._fadeIn(callback, time, delay));
    }

	/// <summary>
	/// After the optional delay, blocks input and stops any running tween where it stands. After
	/// one frame it tweens alpha linearly from its current value to 1, then snaps to exactly 1. The
	/// callback runs last.
	/// </summary>
	IEnumerator _fadeOut(OnFadeComplete callback, float time, float delay = 0f) {
        if(delay > 0f) { 
            yield return new WaitForSeconds(delay);
        }

		Fader.blocksRaycasts = true;
        FaderTransitionTween.Stop(TinyTween.StopBehavior.AsIs);
        if(!DoingIntroLoadingFlow) { 
            yield return null;
            FaderTransitionTween.Start(Fader.alpha, 1f, time, TinyTween.ScaleFuncs.Linear);
            while(FaderTransitionTween.State == TinyTween.TweenState.Running) {
                FaderTransitionTween.Update(UnityEngine.Time.deltaTime);
                Fader.alpha = FaderTransitionTween.CurrentValue;
                yield return null;
            }
            Fader.alpha = 1f;
        }

        if(callback != null) {
            callback();
        }
	}

	/// <summary>
	/// Exact comparison works because fade-out always ends by assigning 1f when it tweens.
	/// </summary>
	public bool IsScreenFadedOut {
		get { return Fader.alpha == 1f; }
	}
	/// <summary>
	/// Unlike fade-out, jumps to full opacity whatever the current alpha and keeps input blocked
	/// through the delay. Input is unblocked before the tween to 0 starts, so clicks pass while the
	/// screen is still clearing.
	/// </summary>
	IEnumerator _fadeIn(OnFadeComplete callback, float time, float delay) {
		Fader.blocksRaycasts = true;
		Fader.alpha = 1f;
        FaderTransitionTween.Stop(TinyTween.StopBehavior.AsIs);

        if(delay > 0f) { 
            yield return new WaitForSeconds(delay);
        }
        Fader.blocksRaycasts = false;

        if(!DoingIntroLoadingFlow) { 
            FaderTransitionTween.Start(Fader.alpha, 0f, time, TinyTween.ScaleFuncs.Linear);
            while(FaderTransitionTween.State == TinyTween.TweenState.Running) {
                FaderTransitionTween.Update(UnityEngine.Time.deltaTime);
                Fader.alpha = FaderTransitionTween.CurrentValue;
                yield return null;
            }
            Fader.alpha = 0f;
        }

        if(callback != null) {
            callback();
        }
	}

    /// <summary>
    /// One tween is shared by both fades; each fade stops it before starting its own run.
    /// </summary>
    private TinyTween.FloatTween FaderTransitionTween = new TinyTween.FloatTween();
}
