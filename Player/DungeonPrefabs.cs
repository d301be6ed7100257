// What the dungeon map's prefabs hold, as their saved prefabs would: the way out (Exit) and the expedition summary
// shown when the dungeon is left (ExitDungeonUi), with its Continue button (first the party, then the objectives, then back to the world map).
// Its other serialized fields (lists, texts) are filled by the Unity stand-in's blank placeholders.
using UnityEngine;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class DungeonPrefabs
    {
        public const string ExpeditionSummary = "Prefabs/UI/Dungeon/ExpeditionSummary/ExpeditionSummary.prefab";

        /// <summary>ExitDungeonUi.ExitAnimPrefab: the way out that opens when the dungeon is done, an Exit button.</summary>
        public const string ExitAnim = "Prefabs/UI/Dungeon/ExitDungeon.prefab";

        public static void Register()
        {
            UnityHost.RegisterPrefab(ExitAnim, () =>
            {
                GameObject g = Go("ExitDungeon", null, true);
                GameObject exit = Go("Exit", g.transform, true);
                exit.AddComponent<UnityEngine.UI.Image>();
                exit.AddComponent<UnityEngine.UI.Button>();
                Tmp(exit.transform, "Text", "Exit");
                return g;
            });
            UnityHost.RegisterPrefab(ExpeditionSummary, BuildExpeditionSummary);
        }

        static GameObject BuildExpeditionSummary()
        {
            GameObject g = Go("ExpeditionSummary", null, true);
            ExpeditionSummary s = g.AddComponent<ExpeditionSummary>();
            Transform t = g.transform;
            foreach (string name in new[] { "Header", "BannerText", "Summary", "SummaryCurrencies" })
                Set(s, name, Tmp(t, name));
            Set(s, "ContinueButtonText", Tmp(Button(t, "Continue", s, nameof(global::ExpeditionSummary.OnContinueButton)).transform, "Text"));
            s.PartyListScreen = Go("PartyListScreen", t, true);
            s.ObjectiveListScreen = Go("ObjectiveListScreen", t, true);
            // the party's cards on the first page; the objectives, the items found, the provisions refunded and the
            // gear's wear on the second
            foreach (string name in new[] { "Tsr", "ObjectiveList", "ItemsList", "RefundList", "BreakdownList" })
            {
                TioScrollRect list = Go(name, (name == "Tsr" ? s.PartyListScreen : s.ObjectiveListScreen).transform, true).AddComponent<TioScrollRect>();
                list.content = (RectTransform)Go("Content", list.transform, true).transform;
                Set(s, name, list);
            }
            Set(s, "RosterCardPrefab", SummaryCard());
            s.ObjectivePrefab = ObjectiveRow();
            s.ListItemPrefab = Prefabs.ItemSlot<InvItemGraphic>("Item", null).gameObject;
            s.RefundListItemPrefab = RefundRow();
            return g;
        }

        /// <summary>A member's card on the summary: name, XP gained and level, recovery, loyalty, the run's stats (with
        /// their link tooltips), portrait, the four injury marks and the broken-gear mark.</summary>
        static GameObject SummaryCard()
        {
            GameObject g = Go("SummaryCard", null, true);
            ExpeditionSummaryRosterCard c = g.AddComponent<ExpeditionSummaryRosterCard>();
            foreach (string f in new[] { "Name", "ExtraInfo", "FatigueLength", "LoyaltyChange", "StatsText" })
                Set(c, f, Tmp(g.transform, f));
            Set(c, "StatusTextLink", g.transform.Find("StatsText").gameObject.AddComponent<LinkText>());
            Set(c, "XpMeter", Prefabs.Meter(g.transform, "XpMeter"));
            Set(c, "Portrait", Prefabs.Portrait(g.transform));
            foreach (string f in new[] { "HeadInjury", "TorsoInjury", "LegInjury", "ArmInjury" })
            {
                InjuryIconUI injury = Go(f, g.transform, true).AddComponent<InjuryIconUI>();
                Set(injury, "Image", injury.gameObject.AddComponent<UnityEngine.UI.Image>());
                Set(injury, "BandagedVersion", Image(injury.transform, "Bandaged").gameObject);
                Set(c, f, injury);
            }
            Set(c, "BrokenGear", Image(g.transform, "BrokenGear").gameObject.AddComponent<UiElementWithTooltip>());
            c.RT = (RectTransform)g.transform;
            return g;
        }

        /// <summary>An objective's line: its text, its result below it, and the success or fail mark.</summary>
        static GameObject ObjectiveRow()
        {
            GameObject g = Go("Objective", null, true);
            ObjectiveTextListItem o = g.AddComponent<ObjectiveTextListItem>();
            Set(o, "Text", Tmp(g.transform, "Text"));
            Set(o, "Details", Tmp(g.transform, "Details"));
            Set(o, "SuccessImage", Image(g.transform, "Success").gameObject);
            Set(o, "FailImage", Image(g.transform, "Fail").gameObject);
            return g;
        }

        /// <summary>A row of the provisions refunded or the gear's wear: its striped background (Container/BG), the item,
        /// the arrow and what it was exchanged into (coin or an item), their counts, the durability; it is revealed by
        /// its animator's Show.</summary>
        static GameObject RefundRow()
        {
            GameObject g = Go("RefundRow", null, true);
            g.AddComponent<Animator>();
            RefundRowItem r = g.AddComponent<RefundRowItem>();
            Transform container = Go("Container", g.transform, true).transform;
            Image(container, "BG");
            foreach (string f in new[] { "RefundedItemText", "ExchangedIntoItemText", "CurDurabilityText" })
                Set(r, f, Tmp(container, f));
            Set(r, "CoinImage", Image(container, "Coin"));
            Set(r, "ArrowImage", Image(container, "Arrow"));
            foreach (string f in new[] { "RefundedItem", "ExchangedIntoItem" })
            {
                InvItemGraphic slot = Prefabs.ItemSlot<InvItemGraphic>(f, container);
                Set(slot, "HighlightBG", Image(slot.transform, "Highlight").gameObject);   // hidden with its frame in the row's small form
                Go("Frame", slot.transform, true);
                Set(r, f, slot);
            }
            r.RT = (RectTransform)g.transform;
            return g;
        }
    }
}
