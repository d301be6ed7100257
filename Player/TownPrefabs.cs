// What the town screens hold, as their saved prefabs would: each screen's component and its buttons wired to the
// screen's handlers; the other serialized fields (texts, meters, lists) are filled by the Unity stand-in's blank
// placeholders. Towns open over the world map: TownHubScreen (WorldMapCanvasUi.TownHubScreenPrefab) and, inside,
// InTownHubScreen (CityViewerController.InsideTownHubScreenPrefab) with the tavern, infirmary, merchant and bounty board,
// and the town's stage for a raid's fight (TownStage).
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static partial class Prefabs
    {
        public const string TownHub = "Prefabs/UI/WorldMap/TownHubScreen.prefab";
        public const string InTownHub = "Prefabs/UI/City/InTownHubScreen.prefab";
        const string Merchant = "Prefabs/UI/City/MerchantScreen.prefab", Inn = "Prefabs/UI/City/TownInnScreen.prefab",
            Infirmary = "Prefabs/UI/City/InfirmaryScreen.prefab", Bounty = "Prefabs/UI/City/BountyView.prefab";

        static void RegisterTown()
        {
            UnityHost.RegisterPrefab(TownHub, BuildTownHub);
            UnityHost.RegisterPrefab(InTownHub, BuildInTownHub);
            UnityHost.RegisterPrefab(Merchant, () =>
            {
                GameObject g = TownScreen<MerchantScreen>("MerchantScreen", "OnClose", "OnRepairAll:Repair All");
                Set(g.GetComponent<MerchantScreen>(), "MerchantCompareListItemPrefab", Row<RosterMarketCompareListItem>("Member"));
                // a ware or stash item, and the description shown while the pointer is over it
                GameObject item = Row<InvItemGraphic>("Item");
                GameObject tooltip = Go("ItemTooltip", null, true);
                Go("Panel", tooltip.transform, true);
                Widgets(tooltip.AddComponent<ItemDescriptionCondensedHover>());
                item.GetComponent<InvItemGraphic>().TooltipPrefab = tooltip;
                Set(g.GetComponent<MerchantScreen>(), "ListItemPrefab", item);
                return g;
            });
            UnityHost.RegisterPrefab(Inn, () =>   // the inn: its Awake fills its buttons' labels
            {
                GameObject g = TownScreen<TownInnScreen>("TownInnScreen", "OnClose", "OnRest", "OnBuyRound", "OnRecruitNewMember");
                foreach ((string f, string b) in new[] { ("RestText", "Rest"), ("BuyRoundText", "BuyRound"), ("RecruitText", "RecruitNewMember") })
                    Set(g.GetComponent<TownInnScreen>(), f, g.transform.Find(b + "/Text").GetComponent<TextMeshProUGUI>());
                return Prefabs.Recruits(g);
            });
            UnityHost.RegisterPrefab(Infirmary, BuildInfirmary);
            UnityHost.RegisterPrefab(Bounty, BuildBountyView);
            UnityHost.RegisterPrefab("Prefabs/UI/TextInteraction/AdvisorMessage.prefab", BuildAdvisorMessage);
            UnityHost.RegisterPrefab("Prefabs/UI/Popup/RestingPopup.prefab", () =>   // rest at the inn or camp: how many days
            {
                GameObject g = BuildPopup(false, typeof(RestingPopup));
                g.GetComponent<RestingPopup>().DaysToWaitSelector = Selector(g.transform, "DaysToWait");
                return g;
            });
        }

        /// <summary>A screen: its component on a UI object and a button per handler, named after it without "On" and
        /// labelled so, or with the words after a colon ("OnRepairAll:Repair All").</summary>
        static GameObject TownScreen<T>(string name, params string[] handlers) where T : MonoBehaviour
        {
            GameObject g = Go(name, null, true);
            T s = Widgets(g.AddComponent<T>());
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(TioScrollRect)) f.SetValue(s, List(g.transform, f.Name));
                // the merchant's, innkeeper's and physician's line sits in a speech bubble the screen shows and hides
                else if (f.Name == "DialogueText") f.SetValue(s, Tmp(Go("DialogueBubble", g.transform, true).transform, f.Name));
            foreach (string[] h in handlers.Select(h => h.Split(':')))
                Labelled(g.transform, h[0].StartsWith("On") ? h[0].Substring(2) : h[0], s, h[0], h.Length > 1 ? h[1] : null);
            return g;
        }

        static GameObject Notice<T>(string name) where T : MonoBehaviour
        {
            GameObject g = Go(name, null, true);
            Set(g.AddComponent<T>(), "Screen", None<InTownHubScreen>(g.transform));
            return g;
        }

        // the small UI parts screens and list rows call into (labels, meters, hints, tabs, portraits): made as children
        // with their own parts (texts, images, objects), as the saved prefab holds them; the stand-in leaves an unset
        // game behaviour idle, and a parent's Awake runs before its children fill their own placeholders
        static readonly Type[] WidgetTypes = { typeof(LabelAndValueButton), typeof(TioMeter), typeof(LinkText), typeof(UiHintObject),
            typeof(TioTabs), typeof(TioPortraits), typeof(CharacterLevelObject), typeof(UiElementWithTooltip), typeof(InvItemGraphic),
            typeof(TextWithTooltip) };

        static T Widgets<T>(T c, int depth = 0) where T : Component
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(UiHintObject)) f.SetValue(c, Hint(c.transform, f.Name));
                    else if (Array.IndexOf(WidgetTypes, ft) >= 0 && depth < 2)
                    {
                        Component w = Go(f.Name, c.transform, true).AddComponent(ft);
                        if (w is TioMeter || w is TioPortraits) w.gameObject.AddComponent<UiElementWithTooltip>();
                        f.SetValue(c, Widgets(w, depth + 1));
                    }
                    else if (depth > 0 && ft == typeof(GameObject)) f.SetValue(c, Go(f.Name, c.transform, true));
                    else if (depth > 0 && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.Assembly != typeof(GuildManager).Assembly)
                    {
                        GameObject g = Go(f.Name, c.transform, true);
                        f.SetValue(c, typeof(Transform).IsAssignableFrom(ft) ? g.transform : g.AddComponent(ft));
                    }
                }
            return c;
        }

        // a list row: the item and its parts; its list is set by its Awake
        static GameObject Row<T>(string name) where T : GridListItem
        {
            GameObject g = Go(name, null, true);
            T row = Widgets(g.AddComponent<T>());
            row.TioSR = None<TioScrollRect>(g.transform);
            return g;
        }

        // a button with its label text, as the code reads it with GetComponentInChildren<TextMeshProUGUI>()
        static Button Labelled(Transform parent, string name, UnityEngine.Object target, string method, string label = null)
        {
            Button b = Button(parent, name, target, method);
            Tmp(b.transform, "Text", label ?? name);
            return b;
        }

        static GameObject BuildTownHub()
        {
            GameObject g = Go("TownHubScreen", null, true);
            TownHubScreen s = Widgets(g.AddComponent<TownHubScreen>());
            s.EnterCityButton = Labelled(g.transform, "EnterCity", s, nameof(TownHubScreen.OnEnterCityButtonClicked), "Enter City");
            s.CloseButton = Labelled(g.transform, "Close", s, nameof(TownHubScreen.OnClosePressed));
            s.PortButton = Labelled(g.transform, "Port", s, nameof(TownHubScreen.OnPortButtonClicked));
            s.DetailsButton = Labelled(g.transform, "Details", s, nameof(TownHubScreen.OnHistoryButton));
            // a link the saved prefab leaves to Awake, which finds the world map's own; kept inactive so it does nothing
            GameObject map = Go("WorldMapReference", g.transform);
            map.SetActive(false);
            s.WorldMapReference = map.AddComponent<WorldMapCanvasUi>();
            return g;
        }

        /// <summary>The company-upgrades tab (GuildManagementUi's screen, job G8): the perk grid and the tier list, Apply
        /// and Undo, the category tabs, and the perk item (its name, lock and tier notches).</summary>
        public static GameObject Upgrades(GuildPerkUpgradeScreen s)
        {
            Transform t = s.transform;
            Set(s, "PerkScrollList", List(t, "Perks"));
            Set(s, "TierScrollList", List(t, "Tiers"));
            Set(s, "ApplyButton", Labelled(t, "Apply", s, nameof(GuildPerkUpgradeScreen.ApplyUpgrades)).gameObject);
            Set(s, "UndoButton", Labelled(t, "Undo", s, nameof(GuildPerkUpgradeScreen.UndoUpgrades)).gameObject);
            foreach (string tab in new[] { "General", "Expeditions", "Council", "Alchemy" })
                Labelled(t, tab + "Perks", s, "On" + tab + "Tab");
            GameObject perk = Go("Perk", null, true);
            PerkScreenItem item = perk.AddComponent<PerkScreenItem>();
            item.Label = Tmp(perk.transform, "Label");
            item.Lock = Go("Lock", perk.transform, true);
            Set(item, "NotchParent", Go("Notches", perk.transform, true).transform);
            GameObject notch = Go("Notch", null, true);
            Go("Activated", notch.transform, true);
            Set(item, "PerkNotchPrefab", notch);
            item.Screen = None<GuildPerkUpgradeScreen>(perk.transform);   // set to its screen when listed
            item.TioSR = None<TioScrollRect>(perk.transform);              // set by its Awake to its list
            Set(s, "PerkPrefab", perk);
            GameObject tier = Go("TierInfo", null, true);
            Tmp(tier.transform, "Tier");
            Tmp(tier.transform, "Description");
            Set(s, "TierInfoPrefab", tier);
            return s.gameObject;
        }

        /// <summary>The company-history tab (job G9): the totals, the achievements list, the name field with its rename
        /// button, and the roster history (all past and present members), which links back.</summary>
        public static GameObject History(GuildHistoryScreen s)
        {
            Transform t = s.transform;
            Widgets(s);
            Set(s, "AchievementsScrollRect", List(t, "Achievements"));
            Set(s, "GuildNameInput", Input(t, "GuildNameInput"));
            Labelled(t, "Rename", s, nameof(GuildHistoryScreen.OnNameUpdate));
            Labelled(t, "RosterHistory", s, nameof(GuildHistoryScreen.OnRosterHistory));
            GuildMemberHistoryScreen members = Widgets(Screen<GuildMemberHistoryScreen>("MemberHistoryScreen", s.GuildManagementUiScreen));
            Set(members, "ScrollRect", List(members.transform, "Members"));
            Set(members, "HistoryRect", List(members.transform, "MemberHistory"));
            Labelled(members.transform, "CompanyHistory", members, nameof(GuildMemberHistoryScreen.GoToHistory));
            GameObject row = Go("Member", null, true);
            GuildHistoryMemberListItem member = row.AddComponent<GuildHistoryMemberListItem>();
            member.Screen = None<GuildMemberHistoryScreen>(row.transform);   // set to its screen when listed
            member.TioSR = None<TioScrollRect>(row.transform);
            Widgets(member);
            Set(members, "ListItemPrefab", row);
            Set(members, "HistoryScreenObject", s.gameObject);
            Set(s, "HistoryMemberScreenObject", members.gameObject);
            return s.gameObject;
        }

        /// <summary>The reputation tab (job G9): the list of cities, houses or factions with its scrollbar, a button each.</summary>
        public static GameObject Reputation(GuildReputationScreen s)
        {
            Widgets(s);
            TioScrollRect list = List(s.transform, "Reputations");
            list.verticalScrollbar = Go("Scrollbar", list.transform, true).AddComponent<Scrollbar>();
            Set(s, "Tsr", list);
            // a row: its stripe, its meter, the name and the kingdom (found by child order), the locate button
            GameObject row = Go("Reputation", null, true);
            ReputationGridListItem item = row.AddComponent<ReputationGridListItem>();
            Go("BG", row.transform, true);
            Set(item, "Meter", Go("Meter", row.transform, true).AddComponent<TioMeter>());
            Tmp(row.transform, "Name");
            Tmp(row.transform, "Kingdom");
            Set(item, "LocateButton", Go("Locate", row.transform, true));
            item.TioSR = None<TioScrollRect>(row.transform);
            Set(s, "ListItemPrefab", row);
            foreach (string f in new[] { "Cities", "Houses", "Factions" })
                Labelled(s.transform, f, s, "Show" + f);
            return s.gameObject;
        }

        /// <summary>The adviser's message (bounty done, perk points, low on troops...): up to three answers, Button0-2,
        /// each with its label and the seal shown while the pointer is over it.</summary>
        static GameObject BuildAdvisorMessage()
        {
            GameObject g = Go("AdvisorMessage", null, true);
            AdvisorMessage m = g.AddComponent<AdvisorMessage>();
            for (int i = 0; i < 3; i++)
            {
                Button b = Labelled(g.transform, "Button" + i, m, "OnButton" + i + "Pressed");
                Image(b.transform, "Seal");
                Set(m, "Button" + i, b.gameObject);
            }
            return g;
        }

        /// <summary>The infirmary: the injured members (a click admits one, for a fee), the beds, the patient's card.</summary>
        static GameObject BuildInfirmary()
        {
            GameObject g = TownScreen<InfirmaryScreen>("InfirmaryScreen", "OnClose", "ClosePatientPop:Cancel");
            GameObject patient = Go("Patient", null, true);
            InfirmaryPatientListItem item = patient.AddComponent<InfirmaryPatientListItem>();
            Go("BG", patient.transform, true);
            Set(item, "Name", Tmp(patient.transform, "Name"));
            Widgets(item);
            item.TioSR = None<TioScrollRect>(patient.transform);   // set by its Awake to its list
            Set(g.GetComponent<InfirmaryScreen>(), "PatientListItem", item);
            Set(g.GetComponent<InfirmaryScreen>(), "ListItemPrefab", Row<InfirmaryBedListitem>("Bed"));
            return g;
        }

        /// <summary>The bounty board and its notice: a poster (with its hover highlight) taken by a click.</summary>
        static GameObject BuildBountyView()
        {
            GameObject g = TownScreen<BountyView>("BountyView", "CloseButtonX:Close");
            foreach (string f in new[] { "Difficulty", "Details", "Description", "ObjectivesLabel", "Objectives", "Rewards" })
                Set(g.GetComponent<BountyView>(), f, Tmp(g.transform, f));   // the notice under the pointer
            GameObject notice = Go("BountyNotice", null, true);
            Component n = notice.AddComponent(typeof(GuildManager).Assembly.GetType("BountyNotice", true));
            GameObject poster = Go("Poster", notice.transform, true);
            Go("Highlight", poster.transform, true).SetActive(false);
            Set(n, "Posters", new[] { poster });
            Set(n, "Difficulty", Tmp(notice.transform, "Difficulty"));
            g.GetComponent<BountyView>().BountyNoticePrefab = notice;
            return g;
        }

        static GameObject BuildInTownHub()
        {
            GameObject g = Go("InTownHubScreen", null, true);
            InTownHubScreen s = g.AddComponent<InTownHubScreen>();
            s.PortView = None<PortView>(g.transform);   // the port is shown only where ships are for hire
            s.PortView.BG = Go("BG", s.PortView.transform, true).AddComponent<Image>();
            Widgets(s);
            s.CanvasGroup = g.AddComponent<CanvasGroup>();
            foreach (string h in new[] { "Tavern", "Infirmary", "Merchant", "Bounty", "Raid" })
                Labelled(g.transform, h, s, "On" + h + "ButtonClicked");
            s.PortButton = Labelled(g.transform, "Port", s, nameof(InTownHubScreen.OnPortButtonClicked));
            Labelled(g.transform, "Exit", s, nameof(InTownHubScreen.OnExitClicked));
            // the open views start empty: inactive stand-ins that the first button's CloseScreens removes
            s.MerchantView = None<MerchantScreen>(g.transform);
            s.InnView = None<TownInnScreen>(g.transform);
            s.InfirmaryView = None<InfirmaryScreen>(g.transform);
            s.BountyView = None<BountyView>(g.transform);
            // the quest notices; each prefab's link to the hub is set when it is shown
            s.CompleteQuestNotificationPrefab = Notice<CompleteQuestNotification>("CompleteQuestNotification");
            s.NewQuestNotificationPrefab = Notice<NewQuestNotification>("NewQuestNotification");
            s.NewQuestHouseNotificationPrefab = Notice<NewQuestNotification>("NewQuestHouseNotification");
            s.NewBountyHouseNotificationPrefab = Notice<NewBountyNotification>("NewBountyNotification");
            s.NewQuestVanguardNotificationPrefab = Notice<NewQuestNotification>("NewQuestVanguardNotification");
            Set(s, "MerchantScreenPrefab", Prefab(Merchant).GetComponent<MerchantScreen>());
            Set(s, "InnScreenPrefab", Prefab(Inn).GetComponent<TownInnScreen>());
            Set(s, "InfirmaryScreenPrefab", Prefab(Infirmary).GetComponent<InfirmaryScreen>());
            Set(s, "BountyViewPrefab", Prefab(Bounty).GetComponent<BountyView>());
            TownStage(g.transform);
            return g;
        }

        /// <summary>The town's stage for a fight in town (the raid): TioDungeons, which builds the town's floor on the
        /// world map's combat stage when the hub opens (Awake: GenerateFloor's town tileset), shows it for the fight
        /// and goes when the hub closes. Switched off: the dungeon map's keys (Cancel, Begin Camping...) are not the
        /// town's.</summary>
        static void TownStage(Transform hub)
        {
            GameObject stage = Go("TownStage", hub);
            DungeonTime time = stage.AddComponent<DungeonTime>();   // the time meter, hidden outside a dungeon
            CanvasGroup meter = Group(stage.transform, "TimeMeter");
            Set(time, "CanvasGroup", meter);
            Set(time, "RotationsText", Tmp(meter.transform, "RotationsText"));
            Set(time, "PipsText", Tmp(meter.transform, "PipsText"));
            TioDungeons dungeon = stage.AddComponent<TioDungeons>();
            dungeon.enabled = false;
            dungeon.PartyFigures = Path(dungeon.transform, "PartyFigures/Image/PartyImage").transform.parent.parent;
            dungeon.PartyFigures.gameObject.AddComponent<Animator>();
            dungeon.CharacterPointerAllyPrefab = dungeon.CharacterPointerEnemyPrefab = Prefab(CombatPrefabs.Pointer);
            // None in the saved prefab, set at run time: the time-mod popup shown, the tile under the pointer, the
            // town's info bar and the last tile walked through
            GameObject none = Go("(none)");
            none.SetActive(false);
            time.TimeModPopup = none.AddComponent<NewTimeModPop>();
            dungeon.CurHighlightedTile = none.AddComponent<TioDungeonTile>();
            dungeon.WorldInfoUi = none.AddComponent<WorldInfoUi>();
            dungeon.LastNonEndCapTile = none.AddComponent<DungeonTile>();
            UnityEngine.Object.DestroyImmediate(none);
        }
    }
}
