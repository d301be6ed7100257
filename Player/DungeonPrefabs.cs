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
            foreach (string name in new[] { "Tsr", "ObjectiveList", "ItemsList", "RefundList", "BreakdownList" })
            {
                TioScrollRect list = Go(name, t, true).AddComponent<TioScrollRect>();
                list.content = (RectTransform)Go("Content", list.transform, true).transform;
                Set(s, name, list);
            }
            Set(s, "ContinueButtonText", Tmp(Button(t, "Continue", s, nameof(global::ExpeditionSummary.OnContinueButton)).transform, "Text"));
            s.PartyListScreen = Go("PartyListScreen", t, true);
            s.ObjectiveListScreen = Go("ObjectiveListScreen", t, true);
            return g;
        }
    }
}
