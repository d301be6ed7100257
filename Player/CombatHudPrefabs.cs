// The combat HUD prefabs (jobs B2, B7, B10, B11): a party member's and an enemy's stat box, the round banner and the end-of-combat
// screen, as their saved Unity prefabs hold them. Only what the code finds by name, counts as children, links back
// to or runs before showing it is said here; the texts, bars and icons they fill are the Unity stand-in's placeholders.
using UnityEngine;
using UnityEngine.UI;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static class CombatHudPrefabs
    {
        public const string PostCombat = "Prefabs/UI/Combat/PostCombatScreen.prefab", UiBlocker = "Prefabs/UI/UiBlocker.prefab";
        public const string DeathBloodSpray = "Prefabs/Combat/DeathBloodSpray.prefab";
        const string PartyXp = "Prefabs/UI/Combat/EndOfCombatPartyXPGet.prefab";

        public static void Register()
        {
            UnityHost.RegisterPrefab(PostCombat, BuildPostCombat);
            // CombatEngineTIO.DeathBloodSpray: the spray over a fallen unit, its drops placed at the body's height
            UnityHost.RegisterPrefab(DeathBloodSpray, () =>
            {
                GameObject g = Go("DeathBloodSpray");
                Go("Drops", g.transform).AddComponent<SpriteRenderer>();
                return g;
            });
            // GlobalPrefabs.UiBlocker: the full-screen image a modal screen is put under (GlobalPrefabs.CreateUiBlocker)
            UnityHost.RegisterPrefab(UiBlocker, () => Image(null, "UiBlocker").gameObject);
            UnityHost.RegisterPrefab(PartyXp, () =>   // a survivor's XP panel: its portrait and XP meter (the rest are placeholders)
            {
                GameObject g = Go("EndOfCombatPartyXPGet", null, true);
                EndOfCombatPartyXPGet panel = g.AddComponent<EndOfCombatPartyXPGet>();
                Set(panel, "Portrait", Go("Portrait", g.transform, true).AddComponent<TioPortraits>());
                Set(panel, "XpMeter", Go("XpMeter", g.transform, true).AddComponent<TioMeter>());
                return g;
            });
            // GlobalPrefabs.BloodSpurtSmall/BloodSpurt/BloodSpurtBig: a spurt of blood over the one hit, its sprite (put on
            // the hit one's sorting layer) played once, then gone
            foreach (string size in new[] { "Small", "", "Big" })
                UnityHost.RegisterPrefab("Prefabs/Combat/BloodSpurt" + size + ".prefab", () =>
                {
                    GameObject g = Go("BloodSpurt" + size);
                    Go("Sprite", g.transform).AddComponent<SpriteRenderer>();
                    g.AddComponent<UiDestroyThis>().DestroyTime = 0.5f;
                    return g;
                });
            // CombatEngineTIO.ShowCurrentRound: the "ROUND n" banner put on the canvas at each round's start, its text a
            // child; gone after its time
            UnityHost.RegisterPrefab("Prefabs/Combat/GeneralEffects/NewRoundText/RoundText.prefab", () =>
            {
                GameObject g = Go("RoundText", null, true);
                Tmp(g.transform, "Text");
                g.AddComponent<UiDestroyThis>().DestroyTime = 2f;
                return g;
            });
            // StatusText.SMEAR_BG_PREFAB: the smear behind a damage number, its first child the smear itself (a status
            // text of its own: its start offset, its fade-out animator); gone with the number
            UnityHost.RegisterPrefab("Prefabs/UI/Combat/SmearBG.prefab", () =>
            {
                GameObject g = Go("SmearBG", null, true);
                GameObject smear = Go("Smear", g.transform, true);
                smear.AddComponent<Image>();
                smear.AddComponent<Animator>();
                smear.AddComponent<StatusText>();
                g.AddComponent<UiDestroyThis>().DestroyTime = 1.5f;
                return g;
            });
            UnityHost.RegisterPrefab("Prefabs/UI/Combat/TioPlayerStats.prefab", () => StatBox<PlayerStatsUI>("TioPlayerStats"));
            UnityHost.RegisterPrefab("Prefabs/UI/Combat/EnemyStats.prefab", () => StatBox<EnemyStatsUI>("EnemyStats"));
        }

        /// <summary>The blood spurts GlobalPrefabs holds (in the first scene), small, medium and large.</summary>
        public static void Blood(GlobalPrefabs prefabs)
        {
            prefabs.BloodSpurtSmall = new[] { Prefab("Prefabs/Combat/BloodSpurtSmall.prefab") };
            prefabs.BloodSpurt = new[] { Prefab("Prefabs/Combat/BloodSpurt.prefab") };
            prefabs.BloodSpurtBig = new[] { Prefab("Prefabs/Combat/BloodSpurtBig.prefab") };
        }

        /// <summary>The end-of-combat screen (CombatEngineTIO.PostCombatScreenPrefab): the loot list, its Continue
        /// button, the survivors' XP panel, and the animator whose exit clip ends by calling OnExit.</summary>
        static GameObject BuildPostCombat()
        {
            GameObject g = Go("PostCombatScreen", null, true);
            g.AddComponent<Animator>().clipEvents.Add(new AnimatorClipEvent { trigger = "Exit", functionName = nameof(PostCombatUI.OnExit), time = 0.5f });
            PostCombatUI ui = g.AddComponent<PostCombatUI>();
            GameObject loot = Go("Loot", g.transform, true);
            TioScrollRect list = loot.AddComponent<TioScrollRect>();
            list.content = (RectTransform)Go("Content", loot.transform, true).transform;
            Set(ui, "ScrollRect", list);
            Set(ui, "ListItemPrefab", Prefabs.ItemSlot<InvItemGraphic>("Item", null).gameObject);   // a loot item's slot, its tooltip on hover
            Set(ui, "Layout", Go("Layout", g.transform, true).AddComponent<HorizontalLayoutGroup>());
            Set(ui, "EndOfCombatPartyXPGetPrefab", Prefab(PartyXp).GetComponent<EndOfCombatPartyXPGet>());
            Button(g.transform, "Continue", ui, nameof(PostCombatUI.CloseScreen));
            return g;
        }

        /// <summary>A stat box: its animator, its name text, the face, the portrait that links back to the box, and the bleed-out pips
        /// (six slots, as many as a character has, each with the filled pip as its first child).</summary>
        static GameObject StatBox<T>(string name) where T : PlayerStatsUI
        {
            GameObject g = Go(name, null, true);
            g.AddComponent<CanvasGroup>();
            g.AddComponent<Animator>();   // plays "Show" as a box comes in (PlayerTeamStatsUI.ShowNewStatBar)
            T box = g.AddComponent<T>();
            Tmp(g.transform, "CharacterName");
            Set(box, "PlayerIcon", Go("PlayerIcon", g.transform, true).AddComponent<TioPortraits>());
            CharacterPortraitUI portrait = Go("CharacterPortrait", g.transform, true).AddComponent<CharacterPortraitUI>();
            Set(portrait, "TioPlayerStats", box);
            Set(box, "CharacterPortrait", portrait);
            Transform pips = Go("BleedOut", Go("Status", g.transform, true).transform, true).transform;
            for (int i = 0; i < 6; i++)
                Image(Go("Pip" + i, pips, true).transform, "Filled");
            Set(box, "mBleedOutContainer", pips);
            return g;
        }
    }
}
