// What each prefab the start path loads holds, as its saved Unity prefab would: path (as the code loads it) → builder.
// Any other prefab path gets a blank placeholder from the Unity stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TIO;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Yarn.Unity;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static partial class Prefabs
    {
        /// <summary>GlobalPrefabs.Global: the campaign's object (tag "Global"), made by SystemsManager.Instance when the
        /// world map opens, kept across scene loads by GameSceneManager and destroyed by the title menu.</summary>
        public const string Global = "Prefabs/CodeObjects/Global.prefab";
        const string OffscreenIndicator = "Prefabs/WorldMap/Misc/OffscreenIndicator.prefab";
        public const string TravelConfirmPopPath = "Prefabs/UI/World/TravelConfirmPop.prefab";
        /// <summary>The escape menu (SystemsManager.OptionsMenuPrefab) and the settings screen (SettingsScreenPrefab,
        /// MainMenu.OptionsScreenPrefab).</summary>
        public const string OptionsMenu = "Prefabs/UI/Screens/OptionsMenu.prefab", OptionsScreen = "Prefabs/UI/Screens/OptionsScreen.prefab";
        /// <summary>A hint of the hint bar (HintBar.HintPrefab).</summary>
        public const string UiHint = "Prefabs/UI/Hints/UiHint.prefab";
        /// <summary>The world map's company bar: coin, renown, roster, place and day (WorldMapCanvasUi.WorldUiPrefab).</summary>
        public const string WorldUi = "Prefabs/UI/World/WorldUi.prefab";

        public static void Register()
        {
            var builders = new Dictionary<string, Func<GameObject>>
            {
                ["Prefabs/CodeObjects/MainSystems.prefab"] = BuildMainSystems,
                [Global] = BuildGlobal,
                ["Prefabs/UI/Screens/DifficultyOptionsScreen.prefab"] = BuildDifficultyOptionsScreen,
                [LevelUp] = BuildLevelUpScreen,
                [ItemHover] = BuildItemHover,
                [AbilityUpgrades] = BuildAbilityUpgrades,
                [MentorSelector] = BuildMentorSelector,
                [ContractNegotiations] = BuildContractNegotiations,
                [GuildManagement] = BuildGuildManagementUi,
                [RosterDetails] = BuildRosterDetails,
                [RosterGear] = BuildRosterGear,
                [OffscreenIndicator] = () =>   // the pointer to a city off screen: its quest to turn in, or its quest
                {
                    GameObject g = Go("OffscreenIndicator", null, true);
                    Image(g.transform, "TurnIn");
                    Image(g.transform, "Quest");
                    return g;
                },
                ["Prefabs/WorldMap/Misc/OverheadText.prefab"] = () =>   // a city's name, house flag and reputation meters
                    Widgets(Go("OverheadText", null, true).AddComponent<OverheadText>()).gameObject,
                ["Prefabs/WorldMap/Misc/Battle.prefab"] = BuildBattle,
                ["Prefabs/WorldMap/Misc/BattleOverheadText.prefab"] = BuildBattleOverheadText,
                [OptionsMenu] = BuildOptionsMenu,
                [OptionsScreen] = BuildOptionsScreen,
                [UiHint] = () => Hint(null, "UiHint").gameObject,
                [WorldUi] = () => Widgets(Go("WorldUi", null, true).AddComponent<WorldInfoUi>()).gameObject,
                ["Prefabs/UI/Popup/Popup.prefab"] = () => BuildPopup(false),
                ["Prefabs/UI/Popup/PopupWithHeader.prefab"] = () => BuildPopup(false),
                ["Prefabs/UI/Popup/SimplePopup.prefab"] = () => BuildPopup(true),
                ["Prefabs/UI/Popup/PopupButton.prefab"] = BuildPopupButton,
                [TravelConfirmPopPath] = () => BuildPopup(false, typeof(TravelConfirmPop)),
                [SaveLoadManager.SAVE_LIST_ITEM_PREFAB] = BuildSaveLoadListItem,
            };
            foreach (KeyValuePair<string, Func<GameObject>> b in builders) UnityHost.RegisterPrefab(b.Key, b.Value);
            RegisterTown();
            QuestPrefabs.Register();
            CombatHudPrefabs.Register();
            CombatPrefabs.Register();
            DungeonPrefabs.Register();
            ShrinePrefabs.Register();
            RegisterMission();

            // each character class's and enemy's stage object (BaseClass.ResourceObject: <folder>/<ClassName>/<ClassName>.prefab)
            foreach (Type t in typeof(BaseClass).Assembly.GetTypes())
            {
                if (t.IsAbstract || !typeof(BaseClass).IsAssignableFrom(t)) continue;
                string name = t.Name;
                bool enemy = typeof(BaseEnemy).IsAssignableFrom(t);
                UnityHost.RegisterPrefab((enemy ? "Prefabs/Enemies/" : "Prefabs/CharacterClasses/") + name + "/" + name + ".prefab",
                    () => BuildUnit(name, enemy));
            }
            UnityHost.RegisterPrefab(ScoutBird, () => Go("Bird"));
            UnityHost.RegisterPrefab(ScoutTrap, () => { GameObject trap = Go("Trap"); trap.AddComponent(typeof(EffectedTile).Assembly.GetType("TrapTile", true)); return trap; });
            // each enemy's stage object under the id the game loads it by (NpcEventManager, BaseEnemy.ResourceObject:
            // Prefabs/Enemies/<EnemyIds>/<EnemyIds>.prefab; SkeletonEnemy is the Skeleton)
            foreach (EnemyIds id in Enum.GetValues(typeof(EnemyIds)))
                if (id != EnemyIds.NONE)
                    UnityHost.RegisterPrefab("Prefabs/Enemies/" + id + "/" + id + ".prefab", () => BuildUnit(id.ToString(), true));
        }

        const string ScoutBird = "Prefabs/Enemies/OutlawScout/Bird.prefab", ScoutTrap = "Prefabs/Enemies/OutlawScout/Trap.prefab";

        /// <summary>A unit on the stage: its stage object and the Render parts BaseUnitStageObject.SetStageObject finds.</summary>
        static GameObject BuildUnit(string name, bool enemy)
        {
            GameObject g = Go(name);
            Transform render = Go("Render", g.transform).transform;
            GameObject character = Go("character", render);
            character.AddComponent<SpriteRenderer>();
            Animator anim = character.AddComponent<Animator>();
            character.AddComponent<CharacterAnimationHandler>();
            foreach (string death in new[] { "IsDead", "ViolentDeath" })   // the death clips end by handing the fight on
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = death, functionName = nameof(CharacterAnimationHandler.OnDeathAnimComplete), time = 1f });
            for (int i = 0; i <= 6; i++)   // an attack clip (BaseSkill.DoAnimation): the blow lands, then the clip ends
            {
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = "Attack" + i, functionName = nameof(CharacterAnimationHandler.OnAttackLanded), time = 0.3f });
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = "Attack" + i, functionName = nameof(CharacterAnimationHandler.OnAnimComplete), time = 0.6f });
            }
            foreach (string channel in new[] { "Channel0", "Channel1" })   // a channel's wind-up (BaseSkill.DoAnimation sets its bool):
            {   // an enemy's lands its cast; then the wind-up ends and hands the turn on (the channel's blow comes when it completes)
                if (name == nameof(Pugilist) && channel == "Channel1") continue;   // his is Fists of Fury's flurry (below)
                if (enemy) anim.clipEvents.Add(new AnimatorClipEvent { trigger = channel, functionName = nameof(CharacterAnimationHandler.OnAttackLanded), time = 0.3f });
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = channel, functionName = nameof(CharacterAnimationHandler.OnAnimComplete), time = 0.6f });
            }
            Go("feetCircle", render).AddComponent<SpriteRenderer>();
            foreach (string part in new[] { "Feet", "centerOfCharacter", "head" }) Go(part, render);
            if (!enemy)   // a member's body and the circle at its feet (tag "Player") that the floor's triggers meet
            {
                g.AddComponent<Rigidbody2D>();
                Go("FeetCollider", render, false, "Player").AddComponent<CircleCollider2D>().radius = 20f;
            }
            BaseUnitStageObject unit = enemy ? g.AddComponent<BaseEnemyStageObject>() : g.AddComponent<BaseUnitStageObject>();
            if (unit is BaseEnemyStageObject e) Enum.TryParse(name, out e.EnemyId);   // the enemy an event's NPC of this prefab is
            unit.MovementSpeed = 4 * CellGrid.WIDTH_OF_CELL;   // walks a path at about five cells a second (Unit.MovementAnimation)
            if (name == nameof(EnemyIds.OutlawScout))   // the scout's hand, the bird it sends pecking and the trap it sets (OutlawScout)
            {
                Go("hand", character.transform);
                unit.EffectPrefabs = new[] { Prefab(ScoutBird), Prefab(ScoutTrap) };
            }
            if (name == nameof(Pugilist))
            {
                // the glow of Battle Instinct (shown while it is on); the dust of Crippling Force's leap and the trace of
                // Fists of Fury's dash (EffectPrefabs 0 and 1)
                Go("Instinct", character.transform).SetActive(false);
                unit.EffectPrefabs = new[] { Prefab(CombatPrefabs.Effect("Pugilist/LeapDust")), Prefab(CombatPrefabs.Effect("Pugilist/DashTrace")) };
                // Fists of Fury's flurry, looping while it lasts (AbilityFistsOfFury.MiscCallback): the dash to the
                // first cell, a blow; then, once a blow has landed, the palm strike (Attack3) that ends it
                anim.loops["Channel1"] = 0.6f;
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = "Channel1", functionName = nameof(CharacterAnimationHandler.OnMiscCallbackForAbility), time = 0.1f });
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = "Channel1", functionName = nameof(CharacterAnimationHandler.OnAttackLanded), time = 0.4f });
            }
            if (name == nameof(EnemyIds.OutlawMarksman) || name == nameof(EnemyIds.SkeletonArcher))   // the bow's shot looses the arrow (AbilityArrowShot)
            {
                character.AddComponent(typeof(BaseClass).Assembly.GetType("ShootArrowAnimHelper", true));
                anim.clipEvents.Add(new AnimatorClipEvent { trigger = "Attack0", functionName = "TriggerShootArrowAtTargetAnim", time = 0.2f });
            }
            return g;
        }

        /// <summary>The managers kept for the whole run (GameSceneManager keeps this object across scene loads).
        /// TioInputManager is here, not in the first scene: its Awake reads the controller icons from the loaded bundles.</summary>
        static GameObject BuildMainSystems()
        {
            GameObject g = Go("MainSystems");
            GameObject input = Go("TioInputManager", g.transform);
            input.AddComponent<TioInputManager>().VersionNumber = Tmp(Go("VersionCanvas", input.transform, true).transform, "VersionNumber");
            g.AddComponent<GameSceneManager>();
            g.AddComponent<SaveLoadManager>();
            g.AddComponent<PopupManager>();
            // the dungeon tilesets, each with the picture its map tiles show (TioTileImage, art left out) and the stage
            // its fights are played on
            TileEngineHelper tiles = g.AddComponent<TileEngineHelper>();
            foreach (TileSetType type in Enum.GetValues(typeof(TileSetType)))
                tiles.TileSets.Add(new TileSet { TileSetType = type, Details = new TilesetDetails { Type = type, Name = type.ToString(),
                    TilePrefabs = { Prefab("Prefabs/Dungeons/_Tiles/TileImage.prefab") },
                    Themes = { ["Basic"] = new TilesetPrefabTheme { StagePrefabNames = { CombatPrefabs.Stage } } } } });
            return g;
        }

        /// <summary>SystemsManager and the campaign managers, and the world map view (WorldView) with its cities.</summary>
        static GameObject BuildGlobal()
        {
            GameObject g = Go("Global", null, false, "Global");
            SystemsManager systems = g.AddComponent<SystemsManager>();
            systems.OptionsMenuPrefab = Prefab(OptionsMenu);
            systems.SettingsScreenPrefab = Prefab(OptionsScreen);
            GuildScreens(g.AddComponent<GuildManager>());
            g.AddComponent<PartyManager>();
            WorldInfo world = g.AddComponent<WorldInfo>();
            RealmSimManager realm = g.AddComponent<RealmSimManager>();
            realm.LogText = Text(g.transform, "LogText");
            realm.LogTextObject = realm.LogText.gameObject;
            g.AddComponent<DynamicDialogueManager>();
            g.AddComponent<ConversationManager>();
            ScriptedDialogueSceneManager scripted = g.AddComponent<ScriptedDialogueSceneManager>();
            Set(scripted, "AnimationsContainer", new List<GameObject>
            {
                Prefab("Prefabs/ScriptedEvents/SmokeBomb.prefab"),
                Prefab("Prefabs/ScriptedEvents/Tempest.prefab"),
                Prefab("Prefabs/ScriptedEvents/FloorExplosion.prefab"),
            });
            g.AddComponent<NpcEventManager>();
            g.AddComponent<PopulationManager>();
            // internal classes of the game assembly, added by name
            foreach (string name in new[] { "InjuriesManager", "ReligionDataManager", "SeaTravelDataManager", "RandomChatterManager" })
                g.AddComponent(typeof(GuildManager).Assembly.GetType(name, true));

            GameObject quests = Go("QuestAndDialogue", g.transform);
            var storage = quests.AddComponent<TIOQuestAndDialogueVariableStorage>();
            DialogueRunner runner = quests.AddComponent<DialogueRunner>();
            QuestAndDialogueLoader loader = quests.AddComponent<QuestAndDialogueLoader>();
            runner.variableStorage = storage;
            runner.dialogueUI = loader;
            loader.Dialogue = runner;

            // the world map view: active, as RealmSimManager lays out the realm from its city nodes and hides it
            // when the world map is not shown; WorldMapCanvasUi shows it when the world map scene opens
            GameObject view = Go("WorldView", g.transform);
            systems.WorldViewGameObject = view;
            // the map's path nodes (WorldMap.PathNodesParent), the A* point graph's root: the cities, factions and
            // the sea nodes; the code parks the nodes a path must not pass through under DisabledNodes while it searches
            Transform graph = Go("PathNodes", view.transform).transform;
            Go("AStar", view.transform).AddComponent<AstarPath>().data.pointGraph.root = graph;
            realm.DisabledNodes = Go("DisabledNodes", view.transform).transform;
            Go("_SEA", graph);
            realm.PlayerPathfindingTarget = Go("TargetPos", view.transform);
            GameObject party = Go("AStarPathStart", view.transform);
            realm.PlayerMapIcon = party.AddComponent<AIPath2DWorldMapPlayer>();
            realm.InvisibleDistanceMarker = Go("InvisibleDistanceMarker", view.transform).AddComponent<AIPath2DWorldMapPlayer>();
            world.PlayerMapIconTransform = party.transform;
            // the map's city and faction nodes, one per city and faction of the realm data, named by its id
            Transform nodes = graph;
            int i = 0;
            // with a road node beside each, where the road's encounters and events happen (TravelPathNode, grassland;
            // the nearest such node to the company is GuildManager.LastWorldMapNode, whose terrain picks the tileset)
            Transform roads = Go("Roads", view.transform).transform;
            foreach (CitiesJson city in Read<CitiesJson>("WorldSim/cities.json"))
            {
                Node(nodes, city.Id, "City", i).AddComponent<CityStageObject>().CanClickToTravelTo = true;
                GameObject road = Node(roads, "road_" + city.Id, "Untagged", i++);
                road.transform.localPosition += new Vector3(100f, 0f, 0f);
                road.AddComponent<TravelPathNode>().CanTriggerEncounters = true;
            }
            foreach (WorldFactionDetails faction in Read<WorldFactionDetails>("WorldSim/worldFactions.json"))
            {
                WorldFactionStageObject f = Node(nodes, faction.UniqueId, "Faction", i++).AddComponent<WorldFactionStageObject>();
                f.CanClickToTravelTo = true;
                f.Lights = Go("Lights", f.transform);   // its night lights: a glow sprite under a 2D light
                f.Lights.AddComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
                Go("Glow", f.Lights.transform).AddComponent<SpriteRenderer>();
            }
            WorldMap map = view.AddComponent<WorldMap>();
            map.PathNodesParent = graph;
            QuestPrefabs.AddQuestSites(map, nodes);
            Go("TempTravelPathVisual", view.transform, false, "TempTravelPathVisual");   // the marks of the path shown while choosing
            map.OffscreenIndicatorPrefab = Prefab(OffscreenIndicator);
            world.WorldMap = map;
            Set(Go("CityViewer", view.transform).AddComponent<CityViewerController>(), "InsideTownHubScreenPrefab", Prefab(InTownHub));
            return g;
        }

        static GameObject Node(Transform parent, string id, string tag, int i)
        {
            GameObject node = Go(id.ToLowerInvariant(), parent, false, tag);
            node.transform.localPosition = new Vector3(i % 6 * 200f, i / 6 * 200f, 0f);
            return node;
        }

        /// <summary>The entries of a data file under StreamingAssets/Data, read as the game reads it.</summary>
        static IEnumerable<T> Read<T>(string file)
        {
            file = Application.streamingAssetsPath + "/Data/" + file;
            if (!File.Exists(file)) yield break;
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(file))
                if (chunk.Trim().Length > 0)
                    yield return JsonConvert.DeserializeObject<T>(chunk);
        }

        /// <summary>The new-campaign screen: the company page (name, title, flag, starting point, iron man) and the
        /// difficulty page (presets and the custom rates), each selector with its Left/Right buttons.</summary>
        static GameObject BuildDifficultyOptionsScreen()
        {
            GameObject g = Go("DifficultyOptionsScreen", null, true);
            DifficultyOptionsScreen s = g.AddComponent<DifficultyOptionsScreen>();
            Transform t = g.transform;
            Set(s, "Header", Tmp(t, "Header"));
            Button(t, "Close", s, nameof(DifficultyOptionsScreen.OnClose));

            Transform company = Go("CompanyList", t).transform;
            Set(s, "CompanyListTransform", company);
            Set(s, "CompanyName", Input(company, "CompanyName"));
            Set(s, "Title", Input(company, "Title"));
            Set(s, "CompanyNameHeader", Tmp(company, "CompanyNameHeader"));
            Set(s, "CompanySigil", Image(company, "CompanySigil"));
            Set(s, "CompanyFlagBG", Image(company, "CompanyFlagBG"));
            foreach (string name in new[] { "SigilSelector", "SigilColorSelector", "BgSelector", "BgColorSelector",
                "SkipPrologueSelector", "IronmanSelector", "FileDirectorySelector" })
                Set(s, name, Selector(company, name));
            Button(company, "RandomFlag", s, nameof(DifficultyOptionsScreen.RandomFlag));
            Button(company, "Next", s, nameof(DifficultyOptionsScreen.OnNext));

            Transform difficulty = Go("DifficultyList", t).transform;
            Set(s, "DifficultyListTransform", difficulty);
            Set(s, "DifficultyDescription", Tmp(difficulty, "DifficultyDescription"));
            foreach (string name in new[] { "StartingCoin", "XpGainRate", "InjuryRecoverySpeed", "SalaryRates",
                "ReputationGainRate", "RenownGainRates", "EnemyHealth", "EnemyAttackPower", "EncounterStrength", "TimeModFrequency" })
                Set(s, name, Selector(difficulty, name));
            Preset(s, difficulty, "Easy", nameof(s.OnEasyDifficulty));
            Preset(s, difficulty, "Medium", nameof(s.OnMediumDifficulty));
            Preset(s, difficulty, "Hard", nameof(s.OnHardDifficulty));
            Preset(s, difficulty, "Custom", nameof(s.OnCustomDifficulty));
            Button(difficulty, "Back", s, nameof(DifficultyOptionsScreen.OnBack));
            Button(difficulty, "Start", s, nameof(DifficultyOptionsScreen.OnNext));
            return g;
        }

        /// <summary>The escape menu: resume, save (hidden where saving is not allowed), load, settings, bug report, quit.</summary>
        static GameObject BuildOptionsMenu()
        {
            GameObject g = Go("OptionsMenu", null, true);
            global::OptionsMenu m = g.AddComponent<global::OptionsMenu>();
            Set(m, "VersionNumber", Tmp(g.transform, "VersionNumber"));
            foreach (string name in new[] { "Resume", "Save", "Load", "Settings", "ReportBug", "Quit" })
                Button(g.transform, name, m, "On" + name);
            Set(m, "SaveButton", g.transform.Find("Save").gameObject);
            return g;
        }

        /// <summary>The settings screen: a content list of selectors per tab (video, audio, controls with the rebind
        /// status text, other), the tab buttons, Apply, Reset, Close and the panel shown while a key is rebound.</summary>
        static GameObject BuildOptionsScreen()
        {
            GameObject g = Go("OptionsScreen", null, true);
            global::OptionsScreen s = g.AddComponent<global::OptionsScreen>();
            Transform t = g.transform;
            Set(s, "Header", Tmp(t, "Header"));
            var lists = new Dictionary<string, string[]>
            {
                ["Video"] = new[] { "ResolutionSelector", "FullScreenSelector", "VsynkSelector", "BloomSelector", "PixelRatioSelector",
                    "VfxSelector", "FpsSelector", "ScreenshakeSelector" },
                ["Audio"] = new[] { "MasterVolumeSelector", "SfxVolume", "MusicVolume" },
                ["Controls"] = new string[0],
                ["Other"] = new[] { "TextSizeSelector", "TextScrollSpeedSelector", "ViolentDeathsSelector", "TutorialSelector",
                    "SpeedUpCombatSelector", "PanToOnTurnSelector", "CameraSpeedWorldSelector", "CameraSpeedBattleSelector", "RunInBackgroundSelector" },
            };
            foreach (KeyValuePair<string, string[]> list in lists)
            {
                Transform content = Go(list.Key + "ContentList", t, true).transform;
                Set(s, list.Key + "ContentList", content);
                foreach (string name in list.Value) Set(s, name, Selector(content, name));
                Button(t, list.Key + "Tab", s, "On" + list.Key + "Tab");
            }
            s.RebindPanel = Go("RebindPanel", t, true);
            Text status = Text(s.RebindPanel.transform, "RebindStatus");   // the prompt, shown while a key is awaited
            // the Controls tab: a row per action of the game's input actions, showing the action; a click rebinds its
            // first binding (the keyboard's)
            foreach (UnityEngine.InputSystem.InputAction action in new TioInput().asset)
            {
                Button row = Button(t.Find("ControlsContentList"), action.name, null, nameof(KeyRebindButton.OnRebindPressed));
                KeyRebindButton rebind = row.gameObject.AddComponent<KeyRebindButton>();
                row.GetComponent<PersistentCall>().Target = rebind;
                Set(rebind, "ActionLabel", Tmp(row.transform, "Label"));
                Set(rebind, "ActionName", action.name);
                Set(rebind, "StatusText", status);
            }
            foreach (string name in new[] { "Apply", "Reset", "Close" }) Button(t, name, s, "On" + name);
            return g;
        }

        /// <summary>A realm war's battle on the world map (WarObject.BATTLE_PREFAB): its line renderer, the battlefield's
        /// mark shown once it is over (a place to travel to), and no battle area until the war sets it (None in the
        /// saved prefab: a link to a destroyed object reads as None, and the stand-in puts no placeholder there).</summary>
        static GameObject BuildBattle()
        {
            GameObject g = Go("Battle");
            g.AddComponent<LineRenderer>();
            BattleObject battle = g.AddComponent<BattleObject>();
            battle.CanClickToTravelTo = true;
            GameObject mark = Go("Image", g.transform);
            mark.AddComponent<SpriteRenderer>();
            Set(battle, "Image", mark);
            GameObject none = Go("(none)");
            battle.BattleArea = none.AddComponent<CityStageObject>();
            UnityEngine.Object.DestroyImmediate(none);
            return g;
        }

        /// <summary>A realm battle's label over its city: its title, and the frame shown once the battle is over (its
        /// date, the two houses and the outcome), which BattleOverheadText sizes to the outcome's text.</summary>
        static GameObject BuildBattleOverheadText()
        {
            GameObject g = Go("BattleOverheadText", null, true);
            BattleOverheadText label = g.AddComponent<BattleOverheadText>();
            Set(label, "Text", Tmp(g.transform, "Text"));
            Image frame = Image(g.transform, "Frame");
            frame.gameObject.AddComponent<CanvasGroup>();
            Set(label, "Frame", frame);
            foreach (string name in new[] { "Year", "Fighters", "BattleResults" }) Set(label, name, Tmp(frame.transform, name));
            return g;
        }

        /// <summary>A popup (PopupManager): a panel with header and text, and the scroll list its buttons go in.</summary>
        static GameObject BuildPopup(bool simple, Type type = null)
        {
            GameObject g = Go("Popup", null, true);
            GenPop pop = (GenPop)g.AddComponent(type ?? typeof(GenPop));
            GameObject panel = Go("Panel", g.transform, true);
            pop.mPanelRect = (RectTransform)panel.transform;
            pop.mHeader = Tmp(panel.transform, "Header");
            pop.mText = Tmp(panel.transform, "Text");
            GameObject list = Go("List", panel.transform, true);
            TioScrollRect tsr = list.AddComponent<TioScrollRect>();
            tsr.content = (RectTransform)Go("Content", list.transform, true).transform;
            tsr.content.gameObject.AddComponent<GridLayoutGroup>();
            Set(pop, "Tsr", tsr);
            Set(pop, "TsrRectTransform", list.transform);
            Set(pop, "IsSimplePop", simple);
            Set(pop, "CloseXButton", Button(panel.transform, "CloseX", pop, nameof(GenPop.OnCloseBtn)).gameObject);
            return g;
        }

        static GameObject BuildPopupButton()
        {
            GameObject g = Go("PopupButton", null, true);
            Tmp(g.transform, "Text");
            // its popup is set by GenPop.AddButton; an inactive one here keeps a blank placeholder popup from taking input
            GameObject none = Go("NoPopup", g.transform);
            none.SetActive(false);
            g.AddComponent<PopupButtonObject>().Popup = none.AddComponent<GenPop>();
            return g;
        }

        /// <summary>A save file or campaign in the save and load lists: flag, name, date, info and its delete button.</summary>
        static GameObject BuildSaveLoadListItem()
        {
            GameObject g = Go("SaveLoadListItem", null, true);
            SaveLoadListItem item = g.AddComponent<SaveLoadListItem>();
            foreach (string name in new[] { "FlagBG", "FlagSigil" }) Set(item, name, Image(g.transform, name));
            foreach (string name in new[] { "Name", "Date", "Info" }) Set(item, name, Tmp(g.transform, name));
            Button(g.transform, "Delete", item, nameof(SaveLoadListItem.OnDelete));
            return g;
        }

        // a preset button with its hover highlight (<name>HoverElement) and its panel (<name>CanvasElement)
        static void Preset(DifficultyOptionsScreen s, Transform parent, string name, string method)
        {
            Button b = Button(parent, name, s, method);
            Set(s, name + "CanvasElement", b.gameObject.AddComponent<CanvasGroup>());
            GameObject hover = Go("Hover", b.transform);
            hover.AddComponent<Image>();
            Set(s, name + "HoverElement", hover);
        }

        static TextSelector Selector(Transform parent, string name)
        {
            GameObject g = Go(name, parent, true);
            TextSelector sel = g.AddComponent<TextSelector>();
            foreach (string part in new[] { "Label", "Text" })
            {
                TextMeshProUGUI text = Tmp(g.transform, part);
                Set(sel, part, text);
                TextWithTooltip tip = text.gameObject.AddComponent<TextWithTooltip>();
                tip.Text = text;
                Set(sel, part == "Label" ? "Tooltip" : "TextTooltip", tip);
            }
            sel.Left = Button(g.transform, "Left", sel, nameof(TextSelector.OnLeftPress));
            sel.Right = Button(g.transform, "Right", sel, nameof(TextSelector.OnRightPress));
            return sel;
        }

        static TextInput Input(Transform parent, string name)
        {
            GameObject g = Go(name, parent, true);
            TextInput input = g.AddComponent<TextInput>();
            Set(input, "Label", Tmp(g.transform, "Label"));
            InputField field = Field(g.transform, "InputField");
            Set(input, "Text", field.textComponent);
            Set(input, "PlaceholderText", Text(field.transform, "Placeholder"));
            Set(input, "InputField", field);
            return input;
        }
    }
}
