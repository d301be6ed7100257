// A dungeon's shrine (job C14), as the dungeon map's art and its saved prefabs would hold it: the shrine on the map
// (ShrineVisualObject, the same in every tileset) with its trigger where the party's leader walks onto the floor
// (PlayerControl.SpawnParty puts the leader at the floor's origin), and the layer its screen opens on; the shrine
// screen (ShrineUi: header, text, the sacrifice grid of item slots, the bottom divider, the choices) and its choice
// (ShrineTextChoice, named by ShrineUi: TextChoice0…, SacrificeText, ContinueText, so `/click TextChoice0` picks one).
using UnityEngine;
using UnityEngine.UI;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class ShrinePrefabs
    {
        const string Screen = "Prefabs/UI/Dungeon/Shrine/ShrineUi.prefab";
        const string Choice = "Prefabs/UI/Dungeon/Shrine/ShrineTextChoice.prefab";

        /// <summary>The slots of the sacrifice grid: one per item of worth the party carries.</summary>
        const int SacrificeSlots = 16;

        public static void Register()
        {
            UnityHost.RegisterPrefab(Screen, BuildScreen);
            UnityHost.RegisterPrefab(Choice, BuildChoice);
        }

        /// <summary>The Dungeon scene's shrine, on the floor where the party's leader is set down on entering it (its
        /// Awake keeps it only when the running quest names a shrine), and the canvas's DynamicUiLayer.</summary>
        public static void AddToDungeon(Transform floor, Transform canvas)
        {
            Go("DynamicUiLayer", canvas, true);
            GameObject shrine = Go("Shrine", floor);
            shrine.AddComponent<SpriteRenderer>();   // its art, left out
            BoxCollider2D area = shrine.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(100f, 100f);
            shrine.AddComponent<ShrineVisualObject>();
        }

        static GameObject BuildScreen()
        {
            GameObject g = Go("ShrineUi", null, true);
            g.AddComponent<CanvasGroup>();
            Transform content = Go("Content", g.transform, true).transform;
            ShrineUi ui = g.AddComponent<ShrineUi>();
            ui.HeaderText = Tmp(content, "Header");
            ui.SceneText = Tmp(content, "Text");
            // the sacrifice panel: a grid of slots, each taking the item shown in it (ShrineItemPrefab)
            ui.SacrificeContent = (RectTransform)Path(content, "Sacrifice/Viewport/Items", true).transform;
            for (int i = 0; i < SacrificeSlots; i++)
                Go("Slot" + i, ui.SacrificeContent, true);
            ui.DivBottom = (RectTransform)Go("DivBottom", content, true).transform;
            ui.ChoicesPanel = (RectTransform)Go("Choices", content, true).transform;
            ui.ShrineItemPrefab = BuildItem();
            return g;
        }

        // an item offered in the grid: its icon first, and the highlight a click on it turns on (the one to sacrifice)
        static GameObject BuildItem()
        {
            GameObject g = Go("ShrineItem", null, true, "SacrificeItem");
            Image(g.transform, "Icon");
            g.AddComponent<ItemOnObject>();
            g.AddComponent<ClickHighlightItem>().Highlight = Image(g.transform, "Highlight").gameObject;
            return g;
        }

        static GameObject BuildChoice()
        {
            GameObject g = Go("ShrineTextChoice", null, true);
            ShrineTextChoice c = g.AddComponent<ShrineTextChoice>();
            c.IsSelectable = false;   // picked by its click (OnClicked), not highlighted in a scripted scene's panel
            Set(c, "mIndexText", Tmp(g.transform, "Index"));
            TMPro.TextMeshProUGUI text = g.AddComponent<TMPro.TextMeshProUGUI>();   // its text, clicked through LinkText
            Set(c, "mText", text);
            Set(c, "LinkText", g.AddComponent<LinkText>());
            return g;
        }
    }
}
