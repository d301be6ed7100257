using System;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A mission party and its provisions through the Player (job G10): a contract's site on the world map is clicked and
// the travel confirmed; the preparation screen picks up to four members, each given a combat position, then the
// provisions, paid for on entering the dungeon.
public class MissionPartyTests
{
    static void NewCampaign()
    {
        Game.NewCampaign(debugConsole: true);
        // Waits up to 500 steps for the world and the quests to finish loading, then 200 steps
        // more.
        Assert.True(UnityHost.RunUntil(() => RealmSimManager.Instance.WorldFinishedLoading && TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED, 500));
        UnityHost.Run(200);
    }

    static void Type(params string[] lines) => Game.Do(lines);

    static string Screen() => string.Join("\n", UnityHost.ScreenTexts().Select(t => t.path + ": " + t.text));

    // takes Haestenhold's bandit contract, then clicks its site and confirms the travel
    static void TakeContractAndGoToItsSite()
    {
        // The waits let each screen open before the next click. Confirm sets off the travel.
        Type("addQuestToCurrentCity Quest.Repeatable.RoadBandits", "/click haestenhold", "/wait 30", "/click EnterCity", "/wait 60",
            "/click NewQuestNotification(Clone)", "/wait 10", "/click QuestContractButton(Clone)", "/wait 300", "/click TextChoice0", "/wait 300",
            "/click Exit", "/wait 60", "/click site_haestenhold", "/wait 60", "/click Confirm");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("PrepareForDungeonScreen(Clone)") != null, 8000));   // ~2 days on the road
        UnityHost.Run(30);
    }

    static int Gold => GuildManager.Instance.Gold;
    static WanderingMerchantScreen Merchant => UnityEngine.Object.FindObjectOfType<PrepareForDungeonScreen>().MerchantScreen;

    [Fact]
    public void G10_APartyIsPickedProvisionedAndSentIntoTheDungeon()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        TakeContractAndGoToItsSite();

        // the party page: the contract's brief and the roster; two members clicked join the party, each in a position
        string screen = Screen();
        Assert.Contains("PartySelect/QuestNameText: Bandits on the Road", screen);
        Assert.Contains("PartySelect/AdvanceButtonText: Select Provisions", screen);
        var roster = GuildManager.Instance.GetRoster();
        // giveFatigue comes first, so the loyalty check below has fatigue to count. Each click
        // takes the first card left; a chosen card leaves the list, so two clicks pick two
        // members.
        Type("giveFatigue", "/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/wait 5");
        var party = PartyManager.Instance.GetCurrentParty().ToList();
        Assert.Equal(2, party.Count);
        Assert.NotEqual(party[0].CombatPos, party[1].CombatPos);
        Assert.All(party, m => Assert.True(PartyManager.Instance.IsCombatPosTaken((CombatPositionCol)m.CombatPos[0], (CombatPositionRow)m.CombatPos[1])));
        // Loyalty before entering, in roster order, for the comparison after.
        float[] loyalty = roster.Select(m => m.Loyalty).ToArray();

        // the provisions page: a campsite comes with the (short) mission; one more good is taken from the merchant
        Type("/click Continue", "/wait 10");
        Assert.Equal(new[] { "tio_campsite" }, Merchant.ProvisionsForMission.Select(i => i.uniqueID));
        Type("/click Store/Viewport/Content/Item(Clone)", "/wait 5");
        Assert.Equal(2, Merchant.ProvisionsForMission.Count);
        int cost = Merchant.ProvisionsForMission.Sum(i => i.GetCost(false, true));
        // The screen shows the coin left after the provisions: the gold less their cost.
        Assert.Contains("TotalCostText: " + (Gold - cost), Screen());

        // entering pays for them, and the party goes in with them, one more mission each, fatigue costing loyalty
        int gold = Gold;
        Type("/click EnterDungeon");
        Assert.True(UnityHost.RunUntil(() => SceneManager.GetActiveScene().name == "Dungeon", 500));
        UnityHost.Run(50);
        Assert.Equal(gold - cost, Gold);
        Assert.Equal(party, PartyManager.Instance.GetCurrentParty());
        Assert.Contains(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tio_campsite");
        Assert.All(party, m => Assert.Equal(1, m.NumMissions));
        for (int i = 0; i < roster.Count; i++)
            Assert.Equal(party.Contains(roster[i]) ? Math.Max(0, loyalty[i] - 5) : loyalty[i], roster[i].Loyalty);
        Assert.Null(Program.FindActive("PrepareForDungeonScreen(Clone)"));
        Assert.Equal("Quest.Repeatable.RoadBandits", PartyManager.Instance.CurrentlActiveQuestBeingRun);

        // the shrine's coins, looted by a party of two with Midas Touch: a tenth more for each (the month's gold looted)
        Type("addTrait MidasTouch", "/wait 300");
        int looted = GuildManager.Instance.CurrentMonthlyData.GoldLooted;
        Type("/click TextChoice1");
        // The shrine gives 40. With two members, a tenth each adds 4 twice.
        Assert.Equal(looted + 40 + 2 * 4, GuildManager.Instance.CurrentMonthlyData.GoldLooted);
    }

    [Fact]
    public void PartyAndProvisionsKeepTheirLimitsAndTheScreenCanBeLeft()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        Type("addPlayer guardian");   // a fifth member, one more than a party holds
        TakeContractAndGoToItsSite();
        int gold = Gold;

        // no one chosen: the code's own alert, and no provisions page
        Type("/click Continue", "/wait 5");
        Assert.Contains("You need at least 1 person in your party to continue.", Screen());
        Type("/click Ok", "/wait 5");
        Assert.False(Merchant.gameObject.activeSelf);

        // four join; the fifth card stays in the roster list; a party card clicked takes its member out again
        Type("/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)",
            "/click PartySelectCard(Clone)", "/wait 5");
        // Five cards were clicked, but a party holds four.
        Assert.Equal(4, PartyManager.Instance.GetCurrentParty().Count);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<PartySelectCompactListItem>());
        // The first party card's member is the one the click below removes.
        BaseClass left = Program.FindActive("PartyCard(Clone)").GetComponent<GuildMemberPartySelectCard>().Character;
        int[] pos = left.CombatPos;
        Type("/click PartyCard(Clone)", "/wait 5");
        Assert.Equal(3, PartyManager.Instance.GetCurrentParty().Count);
        Assert.DoesNotContain(left, PartyManager.Instance.GetCurrentParty());
        // The member's combat position is freed along with them.
        Assert.False(PartyManager.Instance.IsCombatPosTaken((CombatPositionCol)pos[0], (CombatPositionRow)pos[1]));
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PartySelectCompactListItem>().Length);

        // provisions up to the satchel's room (four, and the campsite): one more is refused
        Type("/click Continue", "/wait 10");
        // Five clicks: four goods fit beside the campsite, and the fifth gets the capacity alert.
        for (int i = 0; i < 5; i++) Type("/click Store/Viewport/Content/Item(Clone)", "/wait 2");
        Assert.Equal(5, Merchant.ProvisionsForMission.Count);
        Assert.Contains("You've reached your capacity.", Screen());
        Type("/click Ok", "/wait 5");

        // back to the party: what was taken is handed back; with too little coin, a good is refused
        Type("/click Back", "/wait 5");
        Assert.Empty(Merchant.ProvisionsForMission);
        Assert.True(UnityEngine.Object.FindObjectOfType<NewMissionPartySelectScreen>().gameObject.activeSelf);
        // Sets the gold to 30: with 250, giveCoin -220.
        Type("giveCoin " + (30 - gold), "/click Continue", "/wait 10", "/click Store/Viewport/Content/Item(Clone)", "/wait 5");
        Assert.Contains("Out of Coin", Screen());
        // Only the campsite: the bought good was refused.
        Assert.Single(Merchant.ProvisionsForMission);
        Type("/click Ok", "/wait 5");

        // closed (the way out is open at a site on the map): nothing paid, the company back on the map
        Type("/click Close", "/wait 10");
        Assert.Null(Program.FindActive("PrepareForDungeonScreen(Clone)"));
        // Still 30, since closing pays for nothing.
        Assert.Equal(30, Gold);
        Assert.Equal(GameState.PlayerControl, StateManager.Instance.CurrentGameState);
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
    }

    // W10: ten bounties on the company in Haestenhold's kingdom (the inn's rumour event, its third choice; one chance in
    // ten each that hunters wait in a dungeon there), then two members into the contract's dungeon, where the shrine is
    // prayed at; the bounty hunters' event is on the room beside the entrance. The party walks in and gets the choices.
    static BountyTile MeetTheBountyHunters()
    {
        NewCampaign();
        // The rumour event ten times, its third choice each time, for ten bounties on the company.
        for (int i = 0; i < 10; i++) Type("runEvent SE.Inn.Rumours", "/wait 300", "/click TextChoice2", "/wait 300");
        TakeContractAndGoToItsSite();
        Type("/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click Continue", "/wait 10", "/click EnterDungeon");
        Assert.True(UnityHost.RunUntil(() => SceneManager.GetActiveScene().name == "Dungeon", 500));
        // The shrine's event, its first choice.
        Type("/wait 300", "/click TextChoice0", "/wait 100");
        BountyTile hunters = TioDungeons.Instance.MapManager.BountyEvent;
        Assert.Equal("SE.BountyDungeon.Hunters", hunters.Event.EventName);
        // The bounty event sits on the fourth tile, the one clicked next.
        Assert.Same(hunters.Tile, Program.FindActive("MapTileNormal(Clone)#4").GetComponent<TioDungeonTile>().TileObject);
        Type("/click MapTileNormal(Clone)#4");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("TextChoice1") != null, 1500));
        Assert.Contains("ScriptedEventUi(Clone)/Content/Header: Bounty Hunters", Screen());
        Assert.Equal("Pay them " + hunters.Event.Bounty.GetBribeAmount() + " to look the other way.", Game.Text("TextChoice0"));
        Assert.Equal("Stand and fight.", Game.Text("TextChoice1"));
        return hunters;
    }

    [Fact]
    public void W10_BountyHuntersInADungeonTakeTheirBribeAndTheMapIsBack()
    {
        if (Isolated.Run()) return;
        BountyTile hunters = MeetTheBountyHunters();
        int gold = Gold, bribe = hunters.Event.Bounty.GetBribeAmount();
        string log = Game.Logged(() => Type("/click TextChoice0", "/wait 300"));
        Assert.DoesNotContain("Exception", log);
        Assert.Equal(gold - bribe, Gold);
        Assert.Null(Program.FindActive("ScriptedEventUi(Clone)"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<TioDungeonSceneTheme>());   // the room's stage is gone, the map back
        Assert.Equal(GameState.DungeonTileView, StateManager.Instance.CurrentGameState);
    }

    [Fact]
    public void W10_BountyHuntersInADungeonFightTheParty()
    {
        if (Isolated.Run()) return;
        MeetTheBountyHunters();
        int gold = Gold;
        string log = Game.Logged(() => Type("/click TextChoice1", "/wait 300"));
        Assert.DoesNotContain("Exception", log);
        Assert.Equal(GameState.Deployment, StateManager.Instance.CurrentGameState);
        Assert.NotEmpty(CombatEngineTIO.Instance.GetEnemies());
        Assert.All(Game.Texts("EnemyStats(Clone)/CharacterName"), n => Assert.StartsWith("Outlaw", n));
        // Choosing to fight costs no coin.
        Assert.Equal(gold, Gold);
    }
}
