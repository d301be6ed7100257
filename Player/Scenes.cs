// What each scene the game loads holds, as its saved Unity scene would: the objects the code finds by name, tag or
// type, and the serialized fields and button listeners the code relies on. Art, sound and video are left out; the
// Unity stand-in fills the other serialized references with blank placeholders.
// Scenes: "Boot" (the first one, holding Boot and the Loader), "MainMenu" (GameSceneManager.MAIN_MENU_SCENE),
// "WorldMap", "Dungeon" and "Empty". Towns are no scene: they open over the world map (CityViewerController).
using System;
using System.Collections.Generic;
using TIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class Scenes
    {
        public const string Boot = "Boot";

        public static void Register()
        {
            UnityHost.RegisterScene(Boot, BuildBoot);
            UnityHost.RegisterScene(GameSceneManager.MAIN_MENU_SCENE, BuildMainMenu);
            UnityHost.RegisterScene(GameSceneManager.WORLD_MAP_SCENE, BuildWorldMap);
            UnityHost.RegisterScene(GameSceneManager.DUNGEON_SCENE, BuildDungeon);
            UnityHost.RegisterScene("Empty", () => { });
        }

        /// <summary>The first scene: the Loader (kept for the whole run with everything under it: GlobalPrefabs,
        /// FModSounds, the debug console, the fader) and the splash (Boot).</summary>
        static void BuildBoot()
        {
            GameObject root = Root("Loader");
            Loader loader = root.AddComponent<Loader>();
            loader.Version = SaveLoadManager.SAVE_VERSION_NUM.ToString("0.0000", System.Globalization.CultureInfo.InvariantCulture);
            GameObject canvas = Go("LoaderCanvas", root.transform, true);
            canvas.AddComponent<Canvas>();
            CanvasGroup fader = Group(canvas.transform, "Fader", 0f);
            fader.blocksRaycasts = false;
            fader.gameObject.AddComponent<Image>().color = Color.black;
            Set(loader, "Fader", fader);

            GlobalPrefabs prefabs = Go("GlobalPrefabs", root.transform).AddComponent<GlobalPrefabs>();
            CanvasGroup loading = Group(canvas.transform, "LoadingScreen", 0f, false);
            prefabs.LoadingScreen = loading.gameObject;
            prefabs.LoadingScreenAlpha = loading;
            prefabs.Global = Prefab(Prefabs.Global);
            prefabs.UiBlocker = Prefab(CombatHudPrefabs.UiBlocker);
            prefabs.Feedback = FeedbackForm(canvas.transform);
            CombatHudPrefabs.Blood(prefabs);

            Go("FModSounds", root.transform).AddComponent<FModSounds>();

            GameObject console = Go("DebugConsole", root.transform);
            Go("Input", console.transform);
            Path(console.transform, "GUI/ConsoleGUI");
            console.AddComponent<ConsoleInitializer>();
            console.AddComponent<ConsoleToggler>();
            Go("EventSystem", root.transform).AddComponent<EventSystem>();
            root.SetActive(true);

            GameObject boot = Canvas("Boot");
            Boot b = boot.AddComponent<Boot>();
            b.BG = Image(boot.transform, "BG");
            b.VideoUI = Go("VideoUI", boot.transform);
            b.VideoUI.AddComponent<RawImage>();
            b.VideoPlayer = b.VideoUI.AddComponent<VideoPlayer>();
            b.VideoPlayer.targetTexture = new RenderTexture(1920, 1080, 0);
            b.Humble = Go("Humble", boot.transform);
            b.Humble.AddComponent<Image>();
            b.QUATAVELLogo = Go("QUATAVELLogo", boot.transform);
            b.QUATAVELLogo.AddComponent<Image>();
            b.QUATAVELLogo.SetActive(false);
            b.LoadingScreen = Group(boot.transform, "LoadingScreen");
            MainCamera();
            boot.SetActive(true);
        }

        /// <summary>GlobalPrefabs.Feedback: the EasyFeedback form the pause menu's Report Bug shows, hidden till then: a
        /// summary and a details field, Submit (sends the two to FeedbackForm.Submit) and Cancel (Hide).</summary>
        static EasyFeedback.FeedbackForm FeedbackForm(Transform canvas)
        {
            GameObject g = Go("FeedbackForm", canvas);
            g.SetActive(false);
            var form = g.AddComponent<EasyFeedback.FeedbackForm>();
            Tmp(g.transform, "Title", "Report a Bug");
            InputField summary = Field(g.transform, "Summary"), details = Field(g.transform, "Details");
            GameObject submit = Go("Submit", g.transform);
            submit.AddComponent<Image>();
            submit.AddComponent<Button>().onClick.AddListener(() => form.Submit(summary.text, details.text));
            Tmp(submit.transform, "Label", "Submit");
            Tmp(Button(g.transform, "Cancel", form, nameof(form.Hide)).transform, "Label", "Cancel");
            return form;
        }

        /// <summary>The title menu ("Mainmenu" under the Canvas), its buttons wired to MainMenu's handlers.</summary>
        static void BuildMainMenu()
        {
            MainCamera();
            GameObject canvas = Canvas("Canvas", "Canvas");
            Transform c = canvas.transform;
            GameObject go = Go("Mainmenu", c);
            MainMenu m = go.AddComponent<MainMenu>();
            Transform t = go.transform;
            m.BackgroundImageTransform = Image(t, "Background").rectTransform;
            m.ForegroundImageTransform3 = Image(t, "Foreground3").rectTransform;
            m.ForegroundImageTransform2 = Image(t, "Foreground2").rectTransform;
            m.ForegroundImageTransform1 = Image(t, "Foreground1").rectTransform;
            m.LogoTransform = Image(t, "Logo").rectTransform;
            m.Text = Tmp(t, "Text");
            m.Text2 = Text(t, "Text2");
            m.VersionNumber = Tmp(t, "VersionNumber");
            m.PressAnyKeyText = Tmp(t, "PressAnyKeyText", "Press any key");

            CanvasGroup menu = Group(t, "Menu");
            m.Menu = (RectTransform)menu.transform;
            Transform mt = menu.transform;
            m.ContinueBtn = Button(mt, "Continue", m, nameof(MainMenu.OnContinue));
            m.NewBtn = Button(mt, "New", m, nameof(MainMenu.StartNewGameFlow));
            m.LoadBtn = Button(mt, "Load", m, nameof(MainMenu.LoadFile));
            m.SettingsBtn = Button(mt, "Settings", m, nameof(MainMenu.OnSettings));
            m.CreditsBtn = Button(mt, "Credits", m, nameof(MainMenu.OnCredits));
            m.RoadmapBtn = Button(mt, "Roadmap", m, nameof(MainMenu.OnRoadmap));
            Button(mt, "PatchNotes", m, nameof(MainMenu.OnPatchNotes));
            m.QuitBtn = Button(mt, "Quit", m, nameof(MainMenu.OnQuit));
            m.SkipPrologueBtn = Button(mt, "SkipPrologue", m, nameof(MainMenu.SkipPrologueButton));
            m.CanvasGroupsToHideOnNewGame = new[] { menu };
            m.OptionsScreenPrefab = Prefab(Prefabs.OptionsScreen);

            m.PatchNotesContainer = Go("PatchNotesContainer", t);
            m.PatchNotesText = Tmp(m.PatchNotesContainer.transform, "PatchNotesText");
            Button(m.PatchNotesContainer.transform, "Close", m, nameof(MainMenu.OnPatchNotes));
            m.CreditsContainer = Go("CreditsContainer", t);
            Button(m.CreditsContainer.transform, "Close", m.CreditsContainer, nameof(GameObject.SetActive), false);
            m.RoadmapContainer = Go("RoadmapContainer", t);
            m.RoadmapContainer.SetActive(false);
            Button(m.RoadmapContainer.transform, "Close", m, nameof(MainMenu.OnRoadmap));
            m.DisclaimerBackground = Group(t, "DisclaimerBackground", 0f);
            m.DisclaimerText = Group(t, "DisclaimerText", 0f);
            m.IntroParticles = Go("IntroParticles", t);
            m.IntroParticles.SetActive(false);

            // the intro text shown after a new campaign is chosen
            GameObject intro = Go("IntroScrollingText", t);
            intro.SetActive(false);
            StoryTextAnimation story = intro.AddComponent<StoryTextAnimation>();
            Set(story, "ScrollingText", Tmp(intro.transform, "ScrollingText"));
            Set(story, "BG", Image(intro.transform, "BG"));
            Set(story, "ContainerAlpha", intro.AddComponent<CanvasGroup>());
            Set(story, "ContinueText", Group(intro.transform, "ContinueText", 0f));
            m.IntroScrollingText = story;
            Set(Go("HintBar", c).AddComponent<HintBar>(), "HintPrefab", Prefab(Prefabs.UiHint));
            canvas.SetActive(true);
        }

        /// <summary>The world map's UI; the map itself (WorldView) is part of the Global object, which
        /// WorldMapCanvasUi brings up through SystemsManager.Instance. It also holds the combat stage a fight in a
        /// town is played on (CombatStage).</summary>
        static void BuildWorldMap()
        {
            GameObject camera = MainCamera().gameObject;   // with its effects (the bloom turned off once the realm is loaded)
            camera.AddComponent<CameraAnimManager>().Effects = camera.AddComponent<CameraEffects>();
            GameObject canvas = Canvas("Canvas", "Canvas");
            Transform c = canvas.transform;
            Image(c, "BlockInput").enabled = false;
            Go("UiTop", c, true, "UiTop");
            Tmp(Path(c, "WorldInfo", true).transform, "Info");
            Tmp(Path(c, "Resources", true).transform, "Info");
            GameObject mapUi = Go("MapUi", c, true, "WorldMapCanvas");
            WorldMapCanvasUi ui = mapUi.AddComponent<WorldMapCanvasUi>();
            Set(ui, "TravelConfirmPopPrefab", Prefab(Prefabs.TravelConfirmPopPath));
            Set(ui, "WorldUiPrefab", Prefab(Prefabs.WorldUi));
            GameObject town = Go("TownScreen", mapUi.transform);
            ui.mTownScreen = town.AddComponent<TownScreen>();
            Set(ui, "TownHubScreenPrefab", Prefab(Prefabs.TownHub));
            Go("WorldSpaceCanvas", null, true, "WorldSpaceCanvas");   // the town's backdrop art goes here
            Tmp(town.transform, "ResourcesTxt");
            Set(Go("WorldCanvasUi", c).AddComponent<WorldCanvasUi>(), "GuildManagementPrefab", Prefab(Prefabs.GuildManagement));
            Set(Go("HintBar", c).AddComponent<HintBar>(), "HintPrefab", Prefab(Prefabs.UiHint));
            GameObject systems = CombatStage(c);
            canvas.SetActive(true);
            systems.SetActive(true);
        }

        /// <summary>The world map's combat stage, for a fight in a town (the raid): the grid, the floor the stage goes
        /// on, the combat HUD and the engine on "Systems", as in the Dungeon scene. The town's TioDungeons and its time
        /// meter, which build the town's stage, come and go with the town hub (TownPrefabs.TownStage).</summary>
        static GameObject CombatStage(Transform c)
        {
            c.Find("WorldInfo").gameObject.AddComponent<CanvasGroup>();   // hidden in fights
            Stage();

            GameObject combatUi = CombatHud(c);
            // the quest's title in the corner: None in the saved scene, made from its prefab when a fight starts
            var tracker = Go("ObjectiveTracker", c, true, "ObjectiveTracker").AddComponent<ObjectiveTrackerUi>();
            GameObject none = Go("(none)");
            none.SetActive(false);
            tracker.QuestTitleUi = none.AddComponent<ObjectiveTitleUI>();
            UnityEngine.Object.DestroyImmediate(none);
            Go("HoverTooltips", Go("UiTooltip", c, true, "UiTooltip").transform, true);
            Go("PlayerInventory", c, true).AddComponent<PlayerInventory>();
            CanvasGroup fader = Group(c, "Fader", 0f);   // the world canvas's fader (WorldCanvasUi.Fader)
            fader.gameObject.AddComponent<Image>().color = Color.black;
            Set(c.Find("WorldCanvasUi").GetComponent<WorldCanvasUi>(), "Fader", fader);

            GameObject systems = Root("Systems", false, "Systems");
            systems.AddComponent<PlayerControl>();
            Engine(systems, combatUi);
            return systems;
        }

        /// <summary>The dungeon: TioDungeons and the combat engine on "Systems", and the objects they find.</summary>
        static void BuildDungeon()
        {
            GameObject camera = MainCamera().gameObject;   // its effects zoom in on a fall and out for the next turn
            camera.AddComponent<CameraAnimManager>().Effects = camera.AddComponent<CameraEffects>();
            Stage();

            GameObject canvas = Canvas("Canvas", "Canvas");
            Transform c = canvas.transform;
            Tmp(Path(c, "WorldInfo", true).transform, "Info").transform.parent.gameObject.AddComponent<CanvasGroup>();   // hidden in fights
            Tmp(Path(c, "Resources", true).transform, "Info");
            GameObject combatUi = CombatHud(c);
            // the quest's title and objectives in the corner, and the way out shown when the dungeon is done
            var tracker = Go("ObjectiveTracker", c, true, "ObjectiveTracker").AddComponent<ObjectiveTrackerUi>();
            tracker.QuestTitleUi = Go("QuestTitleUi", tracker.transform, true).AddComponent<ObjectiveTitleUI>();
            foreach (string name in new[] { "QuestTitleText", "QuestObjectiveText", "Difficulty" })
                Set(tracker.QuestTitleUi, name, Tmp(tracker.QuestTitleUi.transform, name));
            ExitDungeonUi exit = Go("ExitDungeonUi", c, true).AddComponent<ExitDungeonUi>();
            Set(exit, "Group", exit.gameObject.AddComponent<CanvasGroup>());
            exit.ExitAnimPrefab = Prefab(DungeonPrefabs.ExitAnim);
            Go("HoverTooltips", Go("UiTooltip", c, true, "UiTooltip").transform, true);   // the layer tooltips go on
            Go("PlayerInventory", c, true).AddComponent<PlayerInventory>();   // the use-item window, closed at each turn's end
            Set(Go("HintBar", c).AddComponent<HintBar>(), "HintPrefab", Prefab(Prefabs.UiHint));
            CanvasGroup fader = Group(c, "Fader", 0f);
            fader.gameObject.AddComponent<Image>().color = Color.black;
            ShrinePrefabs.AddToDungeon(GameObject.FindGameObjectWithTag("DungeonFloor").transform, c);
            canvas.SetActive(true);

            GameObject systems = Root("Systems", false, "Systems");
            DungeonTime time = systems.AddComponent<DungeonTime>();
            systems.AddComponent<PlayerControl>();
            Engine(systems, combatUi);
            // the party's figure on the dungeon map, bobbing as it walks (Image/PartyImage)
            TioDungeons dungeon = systems.AddComponent<TioDungeons>();
            dungeon.PartyFigures = Path(systems.transform, "PartyFigures/Image/PartyImage").transform.parent.parent;
            dungeon.ExitDungeonUi = exit;
            dungeon.CharacterPointerAllyPrefab = dungeon.CharacterPointerEnemyPrefab = Prefab(CombatPrefabs.Pointer);
            dungeon.PartyFigures.gameObject.AddComponent<Animator>();   // hides the figure ("Visible") while a tile's stage shows
            // set only at run time (None in the saved scene): the time-mod popup shown, the tile under the pointer and
            // the town's info bar; links to destroyed objects read as None, and the stand-in puts no placeholder there
            GameObject none = Go("(none)");
            none.SetActive(false);
            time.TimeModPopup = none.AddComponent<NewTimeModPop>();
            dungeon.CurHighlightedTile = none.AddComponent<TioDungeonTile>();
            dungeon.WorldInfoUi = none.AddComponent<WorldInfoUi>();
            UnityEngine.Object.DestroyImmediate(none);
            systems.SetActive(true);
            UnityEngine.Object.Destroy(dungeon.LastNonEndCapTile.gameObject);   // and the last tile walked through
            dungeon.LastNonEndCapTile = null;
        }

        /// <summary>The combat stage the Dungeon and WorldMap scenes hold: the grid and the floor the stage goes on.</summary>
        static void Stage()
        {
            Go("ReflectionCamera").AddComponent<Camera>();
            Go("MapGrid");
            Go("CombatEncounters");
            Go("_DeadUnits");   // where a fallen enemy's figure is moved (CombatEngineTIO.OnCharactersDeath)
            Go("COMBAT_AREA").AddComponent<BoxCollider2D>();
            Go("PlayerTurnLight", Go("Lighting").transform).AddComponent<SpriteRenderer>();
            Go("Units", Go("DungeonFloor", null, false, "DungeonFloor").transform, false, "Units");
            GameObject grid = Go("CellGrid");
            grid.AddComponent<CellGrid>();
            CombatPrefabs.Hexes(grid.transform);
        }

        /// <summary>The combat HUD on the canvas c: the skill bar, the teams' stat panels, the target's stats. Returns
        /// CombatUI.</summary>
        static GameObject CombatHud(Transform c)
        {
            Go("HealthBarOverlays", c, true, "HealthBarOverlays");
            GameObject combatUi = Go("CombatUI", c, true, "CombatUI");
            combatUi.AddComponent<CanvasGroup>();
            GameObject bar = Go("Skillbar", combatUi.transform);
            bar.AddComponent<CanvasGroup>();
            foreach (string name in new[] { "AbilityHighlight", "AbilitySelect", "AbilityHighlightSmall" })
                Image(bar.transform, name);
            for (int i = 0; i < 14; i++)   // the ability slots: basic attack, abilities, move, undo, item, flee, guard, wait, shortcuts
            {
                Image slot = Image(bar.transform, "Ability" + i);
                slot.sprite = new Sprite();   // the slot's icon (SkillbarBase.DisableAbility greys out a slot that shows one)
                slot.gameObject.AddComponent<SkillUI>().AbilityIndex = i;
            }
            Set(bar.AddComponent<SkillbarUI>(), "Skills", bar.GetComponentsInChildren<SkillUI>(true));
            Path(c, "CombatUIOther/PlayerTeamStats", true).AddComponent<PlayerTeamStatsUI>().gameObject.AddComponent<CanvasGroup>();   // faded in at a fight's start
            Path(c, "CombatUIOther/EnemyTeamStats", true).AddComponent<EnemyTeamStatsUI>();
            GameObject target = Go("TargetStatsUI", c, true, "TargetStatsUI");
            foreach (string name in new[] { "HealthText", "CharacterName", "Info/Defense", "Info/ChanceToHit" })
                Path(target.transform, name, true).AddComponent<TMPro.TextMeshProUGUI>();
            target.AddComponent<TargetStatsUI>();
            return combatUi;
        }

        /// <summary>The combat engine on "Systems", with its prefabs and the parts of CombatUI it fills.</summary>
        static void Engine(GameObject systems, GameObject combatUi)
        {
            CombatEngineTIO engine = systems.AddComponent<CombatEngineTIO>();
            engine.PostCombatScreenPrefab = Prefab(CombatHudPrefabs.PostCombat);
            Set(engine, "DeathBloodSpray", Prefab(CombatHudPrefabs.DeathBloodSpray));
            engine.TurnOrderUI = Go("TurnOrder", combatUi.transform, true, "TurnOrder").AddComponent<TurnOrderUI>();   // the turn order bar
            Set(engine, "ExtraCombatInfo", Go("ExtraCombatInfo", combatUi.transform, true).AddComponent<ExtraCombatInfoUI>());   // a skill's note, shown a moment
            engine.CombatUi = combatUi.transform;
        }
    }
}
