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
    static class Prefabs
    {
        /// <summary>GlobalPrefabs.Global: the campaign's object (tag "Global"), made by SystemsManager.Instance when the
        /// world map opens, kept across scene loads by GameSceneManager and destroyed by the title menu.</summary>
        public const string Global = "Prefabs/CodeObjects/Global.prefab";

        public static void Register()
        {
            var builders = new Dictionary<string, Func<GameObject>>
            {
                ["Prefabs/CodeObjects/MainSystems.prefab"] = BuildMainSystems,
                [Global] = BuildGlobal,
                ["Prefabs/UI/Screens/DifficultyOptionsScreen.prefab"] = BuildDifficultyOptionsScreen,
            };
            foreach (KeyValuePair<string, Func<GameObject>> b in builders) UnityHost.RegisterPrefab(b.Key, b.Value);

            // each character class's and enemy's stage object (BaseClass.ResourceObject: <folder>/<ClassName>/<ClassName>.prefab)
            foreach (Type t in typeof(BaseClass).Assembly.GetTypes())
            {
                if (t.IsAbstract || !typeof(BaseClass).IsAssignableFrom(t)) continue;
                string name = t.Name;
                bool enemy = typeof(BaseEnemy).IsAssignableFrom(t);
                UnityHost.RegisterPrefab((enemy ? "Prefabs/Enemies/" : "Prefabs/CharacterClasses/") + name + "/" + name + ".prefab",
                    () => BuildUnit(name, enemy));
            }
        }

        /// <summary>A unit on the stage: its stage object and the Render parts BaseUnitStageObject.SetStageObject finds.</summary>
        static GameObject BuildUnit(string name, bool enemy)
        {
            GameObject g = Go(name);
            Transform render = Go("Render", g.transform).transform;
            GameObject character = Go("character", render);
            character.AddComponent<SpriteRenderer>();
            character.AddComponent<Animator>();
            Go("feetCircle", render).AddComponent<SpriteRenderer>();
            foreach (string part in new[] { "Feet", "centerOfCharacter", "head" }) Go(part, render);
            if (enemy) g.AddComponent<BaseEnemyStageObject>();
            else g.AddComponent<BaseUnitStageObject>();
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
            g.AddComponent<DynamicDataManager>();
            g.AddComponent<PopupManager>();
            g.AddComponent<TileEngineHelper>();
            return g;
        }

        /// <summary>SystemsManager and the campaign managers, and the world map view (WorldView) with its cities.</summary>
        static GameObject BuildGlobal()
        {
            GameObject g = Go("Global", null, false, "Global");
            SystemsManager systems = g.AddComponent<SystemsManager>();
            g.AddComponent<GuildManager>();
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

            // the world map view, shown by WorldMapCanvasUi when the world map scene opens, hidden in the dungeon
            GameObject view = Go("WorldView", g.transform);
            view.SetActive(false);
            systems.WorldViewGameObject = view;
            Go("AStar", view.transform).AddComponent<AstarPath>();
            Go("TargetPos", view.transform);
            GameObject party = Go("AStarPathStart", view.transform);
            party.AddComponent<AIPath2DWorldMapPlayer>();
            world.PlayerMapIconTransform = party.transform;
            // the map's city and faction nodes, one per city and faction of the realm data, named by its id
            Transform nodes = Go("Cities", view.transform).transform;
            int i = 0;
            foreach (CitiesJson city in Read<CitiesJson>("WorldSim/cities.json"))
                Node(nodes, city.Id, "City", i++).AddComponent<CityStageObject>();
            foreach (WorldFactionDetails faction in Read<WorldFactionDetails>("WorldSim/worldFactions.json"))
                Node(nodes, faction.UniqueId, "Faction", i++).AddComponent<WorldFactionStageObject>();
            WorldMap map = view.AddComponent<WorldMap>();
            map.PathNodesParent = Go("PathNodes", view.transform).transform;
            world.WorldMap = map;
            Go("CityViewer", view.transform).AddComponent<CityViewerController>();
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
            GameObject fieldGo = Go("InputField", g.transform);
            fieldGo.AddComponent<Image>();
            InputField field = fieldGo.AddComponent<InputField>();
            Text text = Text(fieldGo.transform, "Text");
            field.textComponent = text;
            Set(input, "Text", text);
            Set(input, "PlaceholderText", Text(fieldGo.transform, "Placeholder"));
            Set(input, "InputField", field);
            return input;
        }
    }
}
