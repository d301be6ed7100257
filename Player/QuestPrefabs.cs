// What the Yarn scripted-event panel holds, as its saved prefabs would: ScriptedEventUi (QuestAndDialogueLoader.
// PlayScriptedEvent) with its "Content" frame, header, scrolling text list and bottom divider; the text line it adds
// per Yarn line (TextListPrefab) and ScriptedEventTextChoice, one per option, named TextChoice0, TextChoice1… so that
// `/click TextChoice1` (or the keys 1-5) picks an option; DialogueUi, the speech bubble of a member's bark. Other
// serialized fields get the stand-in's placeholders. QuestContractButton: a contract in a town's list of them.
using UnityEngine;
using UnityEngine.UI;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class QuestPrefabs
    {
        public const string EventPanel = "Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventUi.prefab";
        const string Choice = "Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventTextChoice.prefab";
        const string Bark = "Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab";
        const string Contract = "Prefabs/UI/City/QuestContractButton.prefab";
        const string QuestLog = "Prefabs/UI/QuestLog/QuestLog.prefab", Category = "Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab",
            QuestTitle = "Prefabs/UI/QuestLog/QuestTitle.prefab";
        const string QuestDone = "Prefabs/UI/Dungeon/MissionComplete/MissionCompleteScreen.prefab";

        public static void Register()
        {
            UnityHost.RegisterPrefab(EventPanel, BuildEventPanel);
            UnityHost.RegisterPrefab(Choice, BuildChoice);
            UnityHost.RegisterPrefab(Bark, BuildBark);
            UnityHost.RegisterPrefab(Contract, BuildContract);
            UnityHost.RegisterPrefab(QuestLog, BuildQuestLog);
            UnityHost.RegisterPrefab(Category, BuildCategory);
            UnityHost.RegisterPrefab(QuestTitle, BuildQuestTitle);
            UnityHost.RegisterPrefab(QuestDone, BuildQuestDone);
        }

        static GameObject BuildEventPanel()
        {
            GameObject g = Go("ScriptedEventUi", null, true);
            g.AddComponent<CanvasGroup>();
            Transform content = Go("Content", g.transform, true).transform;
            ScriptedSceneUiPanel p = g.AddComponent<ScriptedSceneUiPanel>();
            p.HeaderText = Tmp(content, "Header");
            TioScrollRect list = Go("List", content, true).AddComponent<TioScrollRect>();
            list.content = (RectTransform)Go("ListContent", list.transform, true).transform;
            list.verticalScrollbar = Go("Scrollbar", list.transform, true).AddComponent<Scrollbar>();
            p.List = list;
            Set(p, "ListContentTransform", list.content);
            p.DivBottom = (RectTransform)Go("DivBottom", content, true).transform;
            p.ChoicesPanel = (RectTransform)Go("Choices", content, true).transform;
            GameObject line = Go("EventText", null, true);   // the text line prefab: its text is the item's Text
            EventTextListItem item = line.AddComponent<EventTextListItem>();
            Set(item, "Text", Tmp(line.transform, "Text"));
            item.TioSR = list;   // the list it sits in (Awake finds its own copy's)
            Set(p, "TextListPrefab", line);
            return g;
        }

        static GameObject BuildChoice()
        {
            GameObject g = Go("ScriptedEventTextChoice", null, true);
            ScriptedEventTextChoice c = g.AddComponent<ScriptedEventTextChoice>();
            c.TioSR = Go("List", g.transform, true).AddComponent<TioScrollRect>();   // left to Awake, which finds the panel's
            c.TioSR.content = (RectTransform)c.TioSR.transform;
            Set(c, "mIndexText", Tmp(g.transform, "Index"));
            TMPro.TextMeshProUGUI text = g.AddComponent<TMPro.TextMeshProUGUI>();   // its text, clicked through LinkText
            Set(c, "mText", text);
            Set(c, "LinkText", g.AddComponent<LinkText>());
            return g;
        }

        // a member's bark (ConversationManager, DynamicDialogueManager): its speech bubble and the text in it
        static GameObject BuildBark()
        {
            GameObject g = Go("DialogueUi", null, true);
            g.AddComponent<CanvasGroup>();
            DynamicDialogueUiPanel p = g.AddComponent<DynamicDialogueUiPanel>();
            Set(p, "mPanelRect", (RectTransform)g.transform);
            p.SceneText = Tmp(g.transform, "Text");
            Set(p, "mText", p.SceneText);
            Set(p, "Csf", g.AddComponent<ContentSizeFitter>());
            Set(p, "Csf2", p.SceneText.gameObject.AddComponent<ContentSizeFitter>());
            return g;
        }

        // a contract on offer in the town's "Contracts Available" list: clicking it takes the quest (its intro event)
        static GameObject BuildContract()
        {
            GameObject g = Go("QuestContractButton", null, true);
            QuestContractButton b = g.AddComponent<QuestContractButton>();
            foreach (string field in new[] { "Name", "Difficulty", "Rewards", "Details", "Description" })
                Set(b, field, Tmp(g.transform, field));
            // the town and the list it is shown in are set when it is shown: inactive stand-ins until then
            b.Screen = Inactive<InTownHubScreen>(g.transform);
            b.Popup = Inactive<GenPop>(g.transform);
            return g;
        }

        static T Inactive<T>(Transform parent) where T : Component
        {
            GameObject g = Go(typeof(T).Name, parent, true);
            g.SetActive(false);
            return g.AddComponent<T>();
        }

        /// <summary>The world map's quest dungeon sites (WorldMap's inactive and active dungeons): one generic site beside
        /// each city node, in the city's kingdom, named "site_&lt;city&gt;" (its Location), hidden until a quest uses it.</summary>
        public static void AddQuestSites(WorldMap map, Transform cities)
        {
            Transform inactive = Go("InactiveDungeons", map.transform).transform;
            Set(map, "mInactiveDungeons", inactive.gameObject);
            Set(map, "mActiveDungeons", Go("ActiveDungeons", map.transform));
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(Application.streamingAssetsPath + "/Data/WorldSim/cities.json"))
            {
                if (chunk.Trim().Length == 0) continue;
                CitiesJson city = Newtonsoft.Json.JsonConvert.DeserializeObject<CitiesJson>(chunk);
                GameObject site = Go("site_" + city.Id.ToLowerInvariant(), inactive);
                site.transform.position = cities.Find(city.Id.ToLowerInvariant()).position + new Vector3(60f, -60f, 0f);
                DungeonTravelDestinationObj d = site.AddComponent<DungeonTravelDestinationObj>();
                d.Region = city.Kingdom;
                d.CanClickToTravelTo = true;   // a click on it sets out for it
            }
        }

        // the quest journal (key J): its categories of quests on the left, the chosen quest's details, objectives,
        // the buttons to find it on the map or abandon it, and the sort hint
        static GameObject BuildQuestLog()
        {
            GameObject g = Go("QuestLog", null, true, "QuestLogUi");
            g.AddComponent<CanvasGroup>();
            QuestLogUi log = g.AddComponent<QuestLogUi>();
            GameObject categories = Go("Categories", g.transform, true);
            categories.AddComponent<VerticalLayoutGroup>();
            Set(log, "ContentTransform", categories.transform);
            Transform info = Go("QuestInfo", g.transform, true).transform;
            Set(log, "QuestInfoContent", info);
            foreach (string field in new[] { "QuestName", "mCurrentQuestText", "LocationAndExpirationText", "DifficultyText", "RewardText", "DateAquired" })
                Set(log, field, Tmp(info, field.TrimStart('m')));
            Set(log, "mDestinationButton", Button(info, "Locate", log, nameof(QuestLogUi.OnDestinationButtonClicked)));
            Set(log, "mAbandonButton", Button(info, "Abandon", log, nameof(QuestLogUi.OnAbandon)));
            Button(g.transform, "Close", log, nameof(QuestLogUi.OnCloseXPressed));
            Set(log, "SortHint", Prefabs.Hint(g.transform, "SortHint"));   // Tab: the quests' order
            GameObject objective = Go("Objective", null, true);   // one line per objective
            objective.AddComponent<TMPro.TextMeshProUGUI>();
            Set(log, "ObjectivesPrefab", objective);
            return g;
        }

        static GameObject BuildCategory()
        {
            GameObject g = Go("QuestCategory", null, true);
            QuestCategoryDropDown c = g.AddComponent<QuestCategoryDropDown>();
            Set(c, "Rect", (RectTransform)g.transform);
            c.CategoryText = Tmp(g.transform, "Name").gameObject;
            c.ArrowExpanded = Image(g.transform, "Expanded").gameObject;
            c.ArrowCollapsed = Image(g.transform, "Collapsed").gameObject;
            Set(c, "QuestRectContainer", Go("Quests", g.transform, true).transform);
            return g;
        }

        static GameObject BuildQuestTitle()
        {
            GameObject g = Go("QuestTitle", null, true);
            QuestTitleUI t = g.AddComponent<QuestTitleUI>();
            t.QuestTitleText = Tmp(g.transform, "Title");
            t.Expiration = Tmp(g.transform, "Expiration");
            return g;
        }

        // the end of a quest (GuildManager.ShowEndOfQuestScreen): its result, rewards and the items won; Escape plays
        // its exit animation, whose event closes it
        static GameObject BuildQuestDone()
        {
            GameObject g = Go("MissionCompleteScreen", null, true);
            ContractCompletedUI s = g.AddComponent<ContractCompletedUI>();
            foreach (string field in new[] { "Header", "QuestNameText", "RewardsLabel", "RenownText", "ReputationText", "CoinText" })
                Set(s, field, Tmp(g.transform, field));
            TioScrollRect items = Go("Items", g.transform, true).AddComponent<TioScrollRect>();
            items.content = (RectTransform)Go("Content", items.transform, true).transform;
            Set(s, "ScrollRect", items);
            g.AddComponent<Animator>().clipEvents.Add(new AnimatorClipEvent { trigger = "Exit", functionName = "OnExit", time = 0.3f });
            return g;
        }
    }
}
