using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Dungeon shrines through the Player (job C14): a contract whose quest names a shrine ($Shrine in the Yarn data,
// StreamingAssets/Data/Dungeons/shrines.json) has it on its dungeon's map where the party's leader walks in, and the
// leader on it opens the shrine's screen: its name, text and options; an option applies its effect. An offering of too
// little worth gets the shrine's wrong-sacrifice message; a dungeon whose quest names no shrine has none.
public class ShrineTests
{
    /// <summary>
    /// Joins every on-screen text as "path: text", one per line, so a Contains check can match a
    /// path's end and its text together.
    /// </summary>
    static string Screen() => string.Join("\n", UnityHost.ScreenTexts().Select(t => t.path + ": " + t.text));

    // a new campaign; the contract `quest` taken in Haestenhold, its site reached, two members sent into its dungeon
    static void EnterTheDungeonOf(string quest)
    {
        Game.NewCampaign(debugConsole: true);
        // The debug console is needed for addQuestToCurrentCity. The command also waits for the
        // world and for the quest and dialogue loader, since the quest it adds must already be
        // loaded.
        Assert.True(UnityHost.RunUntil(() => RealmSimManager.Instance.WorldFinishedLoading && TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED, 500));
        UnityHost.Run(200);
        Game.Do("addQuestToCurrentCity " + quest, "/click haestenhold", "/wait 30", "/click EnterCity", "/wait 60",
            "/click NewQuestNotification(Clone)", "/wait 10", "/click QuestContractButton(Clone)", "/wait 300", "/click TextChoice0", "/wait 300",
            "/click Exit", "/wait 60", "/click site_haestenhold", "/wait 60", "/click Confirm");
        // The prepare screen only appears once the site is reached, which is why this limit is far
        // longer than the others.
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("PrepareForDungeonScreen(Clone)") != null, 8000));
        // Two clicks on PartySelectCard(Clone) pick the two members who go in.
        Game.Do("/wait 30", "/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click Continue", "/wait 10", "/click EnterDungeon");
        Assert.True(UnityHost.RunUntil(() => SceneManager.GetActiveScene().name == "Dungeon", 500));
    }

    static bool ShrineScreenShown() => Program.FindActive("ShrineUi(Clone)") != null;

    [Fact]
    public void C14_TheShrineOnTheQuestsDungeonOpensWhereTheLeaderWalksInAndItsOptionAppliesItsEffect()
    {
        if (Isolated.Run()) return;
        EnterTheDungeonOf("Quest.Repeatable.RoadBandits");

        // the quest's shrine is on the map, and the leader set down on it opens its screen
        Assert.True(UnityHost.RunUntil(ShrineScreenShown, 300));
        // Gives the shrine screen frames to settle before its texts are read.
        UnityHost.Run(60);
        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        // The object on the map holds the very instance of the quest's shrine data, so completing
        // the shrine marks the quest's own data as done.
        Assert.Same(quest.ShrineData, Object.FindObjectOfType<ShrineVisualObject>().Data);
        string screen = Screen();
        Assert.Contains("ShrineUi(Clone)/Content/Header: Wayside Shrine", screen);
        Assert.Contains("Content/Text: A moss-grown altar to the old road gods", screen);
        Assert.Contains("TextChoice0: 1. Pray for a quiet night's rest.", screen);
        Assert.Contains("TextChoice1: 2. Take the coins left on the altar.", screen);
        // The shrine screen holds the game in ScriptedEvent until an option is taken; after that
        // the state must be DungeonTileView again.
        Assert.Equal(GameState.ScriptedEvent, StateManager.Instance.CurrentGameState);
        Assert.Empty(PartyManager.Instance.ActiveShrineEffects);

        // the first option joins the party's shrine effects; the shrine is done and the map is back in control
        Assert.DoesNotContain("Exception", Game.Logged(() => Game.Do("/click TextChoice0", "/wait 100")));
        PartyManager.ShrineEffect effect = PartyManager.Instance.ActiveShrineEffects.Single();
        Assert.Equal(ShrineEffectEnum.PreventCampingAmbush, effect.effect);
        Assert.Equal("1", effect.value);
        Assert.True(quest.ShrineData.ShrineCompleted);
        Assert.False(ShrineScreenShown());
        Assert.Equal(GameState.DungeonTileView, StateManager.Instance.CurrentGameState);

        // saved there, then continued from the title menu (C4): the quest's shrine comes back, done
        Game.Do("/key Escape", "/click Save", "/click New Save", "/click Quit", "/click 退出至主菜单");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        Assert.DoesNotContain("Exception", Game.Logged(() => { Game.Do("/wait 50", "/click Continue");
            // The wait's result is not asserted; the ShrineCompleted check after it fails if the
            // load never reached the dungeon.
            UnityHost.RunUntil(() => !SaveLoadManager.Instance.IsCurrentlyLoadingFile && SceneManager.GetActiveScene().name == "Dungeon", 3000); }));
        Assert.True(QuestEngine.Instance.CurrentlyActiveQuest.ShrineData.ShrineCompleted);
    }

    [Fact]
    public void AnOfferingOfTooLittleWorthGetsTheShrinesWrongSacrificeMessage()
    {
        if (Isolated.Run()) return;
        EnterTheDungeonOf("Quest.OfferingStone");
        Assert.True(UnityHost.RunUntil(ShrineScreenShown, 300));
        UnityHost.Run(60);
        Assert.Contains("ShrineUi(Clone)/Content/Header: Offering Stone", Screen());
        // Before any offering, the shrine shows exactly these two choices.
        Assert.Equal(new[] { "Make Sacrifice", "Exit" }, new[] { Game.Text("Choices/SacrificeText"), Game.Text("Choices/ContinueText") });
        int gold = GuildManager.Instance.Gold;

        // the grid's first item, the party's camp supplies, offered (worth less than the stone asks): its message, and
        // nothing given or taken
        Assert.Equal("tio_campsite", Program.FindActive("Slot0/ShrineItem(Clone)").GetComponent<ItemOnObject>().item.uniqueID);
        Game.Do("/click Slot0/ShrineItem(Clone)", "/click SacrificeText", "/wait 100");
        Assert.Equal("The offering smoulders and goes out. The stone wants something of more worth.", Game.Text("ShrineUi(Clone)/Content/Text"));
        // After a refused offering the sacrifice choice is gone, so Text finds nothing, and only
        // Exit is left.
        Assert.Null(Game.Text("Choices/SacrificeText"));
        Assert.Equal("Exit", Game.Text("Choices/ContinueText"));
        Assert.Contains(PartyManager.Instance.InventoryItems, i => i.uniqueID == "tio_campsite");
        Assert.Empty(PartyManager.Instance.ActiveShrineEffects);
        Assert.Equal(gold, GuildManager.Instance.Gold);
    }

    [Fact]
    public void ADungeonWhoseQuestNamesNoShrineHasNone()
    {
        if (Isolated.Run()) return;
        // Without skipping the prologue, the campaign starts in the prologue's dungeon, whose
        // quest names no shrine.
        Game.NewCampaign(skipPrologue: false);   // the prologue's dungeon
        UnityHost.Run(200);
        Assert.Equal("", QuestEngine.Instance.CurrentlyActiveQuest.Quest.Shrine);
        Assert.Empty(Object.FindObjectsOfType<ShrineVisualObject>());
        Assert.False(ShrineScreenShown());
    }
}
