// The mission preparation prefab (job G10), as its saved prefab would hold it: PrepareForDungeonScreen
// (SystemsManager.StartEnterDungeonScreenFlow) with its party-select page (NewMissionPartySelectScreen: the roster
// list, one PartySelectCard per member to click, the quest's brief) and its provisions page (WanderingMerchantScreen:
// the merchant's goods, the provisions taken, the coin left), the chosen party's cards (PartyCard, Remove), and the
// buttons Continue, Back, EnterDungeon and Close. Other serialized fields get the stand-in's placeholders.
using TMPro;
using UnityEngine;
using static IronOath.Start.Build;

namespace IronOath.Start
{
    static partial class Prefabs
    {
        const string PrepareForDungeon = "Prefabs/UI/WorldMap/DungeonPrepScreens/PrepareForDungeonScreen.prefab";

        static void RegisterMission() => UnityHost.RegisterPrefab(PrepareForDungeon, BuildPrepareForDungeon);

        static GameObject BuildPrepareForDungeon()
        {
            GameObject g = Go("PrepareForDungeonScreen", null, true);
            PrepareForDungeonScreen p = g.AddComponent<PrepareForDungeonScreen>();
            Transform t = g.transform;
            p.PartyScrollRectList = List(t, "Party");
            p.CloseButton = Button(t, "Close", p, nameof(PrepareForDungeonScreen.OnClosePressed)).gameObject;

            // the party page: set up when the screen shows it (inactive until then)
            GameObject select = Go("PartySelect", t, true);
            select.SetActive(false);
            NewMissionPartySelectScreen s = select.AddComponent<NewMissionPartySelectScreen>();
            Set(s, "PrepareForDungeonScreen", p);
            Set(s, "Tsr", List(select.transform, "Roster"));
            foreach (string f in new[] { "Header", "QuestNameText", "QuestDescriptionText", "AdvanceButtonText", "ObjectiveText", "RewardText" })
                Set(s, f, Tmp(select.transform, f));
            Set(s, "TopHint", Hint(select.transform, "SortHint"));
            Set(s, "RosterCardPrefab", RosterListCard());
            Set(s, "PartyCardPrefab", PartyCard());
            Button(select.transform, "Continue", p, nameof(PrepareForDungeonScreen.OnPartySelectedContinue));
            p.SelectPartyScreen = s;

            // the provisions page: the merchant's goods (click one to take it), the provisions (click one to put it back)
            GameObject shop = Go("Provisions", t, true);
            shop.SetActive(false);
            WanderingMerchantScreen m = shop.AddComponent<WanderingMerchantScreen>();
            m.PrepareScreen = p;
            Set(m, "ListItemPrefab", ItemSlot<EquipScreenItemGraphic>("Item", null).gameObject);
            Set(m, "StoreScrollList", List(shop.transform, "Store"));
            Set(m, "DungeonprovisionsScrollList", List(shop.transform, "Taken"));
            foreach (string f in new[] { "Header", "StashLabel", "TotalCostText" })
                Set(m, f, Tmp(shop.transform, f));
            Button(shop.transform, "Back", p, nameof(PrepareForDungeonScreen.OnReturnToPartySelect));
            Button(shop.transform, "EnterDungeon", p, nameof(PrepareForDungeonScreen.OnEnterDungeonPressed));
            p.MerchantScreen = m;
            return g;
        }

        // a member in the roster list: name, class and rank, availability
        static GameObject RosterListCard()
        {
            GameObject g = Go("PartySelectCard", null, true);
            PartySelectCompactListItem c = g.AddComponent<PartySelectCompactListItem>();
            foreach (string f in new[] { "Name", "ExtraInfo", "Availability" })
                Set(c, f, Tmp(g.transform, f));
            g.transform.Find("ExtraInfo").gameObject.AddComponent<UiElementWithTooltip>();   // the class's name on hover
            g.transform.Find("Availability").gameObject.AddComponent<LinkText>();   // the injuries' icons, hovered
            Set(c, "XpMeter", Meter(g.transform, "Xp"));
            Set(c, "Portrait", Portrait(g.transform));
            Set(c, "DetailsButton", Go("Details", g.transform, true).AddComponent<UiElementWithTooltip>());
            return g;
        }

        // a member chosen for the party: name, class; clicking it takes the member out again
        static GameObject PartyCard()
        {
            GameObject g = Go("PartyCard", null, true);
            GuildMemberPartySelectCard c = g.AddComponent<GuildMemberPartySelectCard>();
            Set(c, "Name", Tmp(g.transform, "Name"));
            Set(c, "ClassName", Tmp(g.transform, "ClassName"));
            c.RemoveButton = Go("Remove", g.transform, true);
            c.DetailsButton = Go("RosterDetailsButton", g.transform, true);
            Set(c, "Portrait", Portrait(g.transform));
            Set(c, "Details", c.DetailsButton.AddComponent<UiElementWithTooltip>());
            return g;
        }
    }
}
