using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// Quests and dialogue through the Player: the Yarn scripts (StreamingAssets/Data/Dialogue) load into the quest, bounty,
// event and bark databases (W7); a town contract is taken through its intro event and its dungeon site shown (W8); the
// journal shows it, abandons it, and a finished quest is turned in for its reward (W9); an event's choice raises a
// bounty on the company (W10); events show their text and choices (W11); a member barks on a trigger (W12);
// notices are posted and codex phrases linked (W13).
public class QuestTests
{
    // a new campaign with the debug console on, once the world and its scripts are loaded
    static void NewCampaign()
    {
        Game.NewCampaign(debugConsole: true);
        Assert.True(UnityHost.RunUntil(() => RealmSimManager.Instance.WorldFinishedLoading && TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED, 500));
        UnityHost.Run(200);
    }

    static string Screen() => string.Join("\n", UnityHost.ScreenTexts().Select(t => t.path + ": " + t.text));

    static int Gold => GuildManager.Instance.Gold;

    [Fact]
    public void W7_W11_W12_W13_ScriptsLoadAndEventsBarksAndNoticesShow()
    {
        if (Isolated.Run()) return;
        NewCampaign();

        // W7: quest nodes become quests (a repeatable one with its mission type), bounty nodes bounties, barks catalysts
        Assert.Equal("The Road to Andilon", QuestEngine.Instance.GetQuestByNodeName("Quest.CampaignPrologue").Name);
        Quest bandits = QuestEngine.Instance.GetQuestByNodeName("Quest.Repeatable.RoadBandits");
        Assert.Equal(WorldEventsMissionsGeneratedEnum.RetrieveStolenGoods, bandits.RepeatableDetails.Type);
        Assert.Equal(150, bandits.GetCopyOfRewards().goldReward);
        Assert.Null(QuestEngine.Instance.GetQuestByNodeName("Bounty.WolfPelts"));
        Assert.Equal("Wolf Pelts Wanted", QuestEngine.Instance.GetBountyByNodeName("Bounty.WolfPelts").Name);
        Assert.Equal(new[] { "0:Pack it up, we march at first light." },
            DynamicDialogueManager.Instance.GetDynamicDialogues(DialogueTriggerEnum.CONFIRM_TRAVEL_OVERWORLD, "Bark.TravelConfirmed").DialogueText);
        Assert.Equal(3, RealmSimManager.Instance.GetCities().Count(c => c.QuestByLoc[QuestGiverLoc.Citizen].Contains(bandits)));

        // W11: an event shows its title, text and choices; a choice runs its commands (a drink costs 5 coin)
        int gold = Gold;
        Game.Do("runEvent SE.Inn.Rumours", "/wait 300");
        string screen = Screen();
        Assert.Contains("ScriptedEventUi(Clone)/Content/Header: Talk at the Inn", screen);
        Assert.Contains("Outlaws on the old roads again.", screen);
        Assert.Contains("TextChoice0: Buy him a drink.", screen);
        Assert.Contains("TextChoice2: Throw him out.", screen);
        Game.Do("/click TextChoice0", "/wait 300");
        Assert.Equal(gold - 5, Gold);
        Assert.Null(Program.FindActive("ScriptedEventUi(Clone)"));
        Assert.Equal(GameState.PlayerControl, StateManager.Instance.CurrentGameState);

        // a mistake: an event no script holds shows nothing and leaves the map in control
        Game.Do("runEvent SE.NoSuchEvent", "/wait 50");
        Assert.Null(Program.FindActive("ScriptedEventUi(Clone)"));
        Assert.Equal(GameState.PlayerControl, StateManager.Instance.CurrentGameState);

        // W10: the third choice makes an enemy, who puts a bounty on members of the company in this kingdom
        Game.Do("runEvent SE.Inn.Rumours", "/wait 300", "/click TextChoice2", "/wait 300");
        BountyAgainstPlayer bounty = RealmSimManager.Instance.BountiesManager.Bounties.Single();
        Assert.Equal("the Traveller", bounty.BountyCreator);
        Assert.Contains(GuildManager.Instance.GetCurrentKingdom(), bounty.EffectedKingdoms);
        Assert.True(bounty.ExpirationDate > WorldInfo.Instance.CurrentDaySinceStartOfTime);

        // W13: a codex phrase in an event's text is a link, whose hover shows its entry; the script's command adds a
        // dated entry, and the name links to it in the event's text from then on; a posted notice is listed and logged
        string[] ShownLinks() => UnityEngine.Object.FindObjectsOfType<EventTextListItem>()
            .SelectMany(line => line.GetComponentInChildren<TMPro.TextMeshProUGUI>().textInfo.linkInfo)
            .Select(link => link.GetLinkText()).ToArray();
        string Hover(string link) => CodexDatabase.Instance.GetLinkInfo(link).GetText().Trim();   // as LinkText shows it
        Game.Do("runEvent SE.PathOfVengenceSetup", "/wait 300");
        Assert.Equal(new[] { "Andilon" }, ShownLinks());
        Assert.Equal("The crown city of the Midland, where the company began.", Hover("Andilon"));   // its city's
        Game.Do("/click TextChoice0", "/wait 300", "runEvent SE.PathOfVengenceSetup", "/wait 300");
        Assert.Equal(new[] { "Andilon", "Torin Bloodhand" }, ShownLinks());
        Assert.Equal("Leader of the raiders who burned the company's old hall in Andilon.", Hover("Torin Bloodhand"));
        Assert.Equal(WorldInfo.Instance.GetDateStringSimple(),
            CodexDatabase.Instance.GetLinkInfo("Torin Bloodhand").GetEntryUpdates().Single().DateOfEntry);
        Game.Do("/click TextChoice0", "/wait 300");
        Game.Do("PostWorldEvent Wolves_seen_near_Terham");
        NotificationEvent notice = NotificationManager.Instance.Notifications.Last();
        Assert.Equal(NotificationType.WorldEvent, notice.Type);
        Assert.Equal("Wolves_seen_near_Terham", notice.Text);

        // W12: confirming a journey makes a member bark, shown in the dialogue bubble
        Game.Do("/click terham", "/wait 5");
        Assert.Contains("DialogueUi(Clone)/Text: Pack it up, we march at first light.", Screen());
    }

    [Fact]
    public void W8_W9_AContractIsTakenShownInTheJournalAndAbandonedAndAFinishedQuestIsTurnedIn()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        Game.Do("addQuestToCurrentCity Quest.Repeatable.RoadBandits", "/click haestenhold", "/wait 30", "/click EnterCity", "/wait 60");

        // W8: the town's notice lists the contract; taking it plays its intro event, whose first choice assigns it
        Game.Do("/click NewQuestNotification(Clone)", "/wait 10");
        Assert.Contains("QuestContractButton(Clone)/Name: Bandits on the Road", Screen());
        Game.Do("/click QuestContractButton(Clone)", "/wait 300");
        Assert.Contains("TextChoice0: Take the contract.", Screen());
        Game.Do("/click TextChoice0", "/wait 300");
        Game.Do("/click Bounty", "/click BountyNotice(Clone)", "/click CloseButtonX");   // and a bounty from the board
        Assert.Single(GuildManager.Instance.ActiveBounties);
        CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName("Quest.Repeatable.RoadBandits");
        Assert.Equal(QuestState.ACTIVE, quest.CurrentQuestState);
        Assert.Equal("site_haestenhold", quest.DungeonLocation);   // the hideout beside the town, shown on the map
        DungeonTravelDestinationObj site = UnityEngine.Object.FindObjectsOfType<DungeonTravelDestinationObj>().Single();
        Assert.Equal(quest.Quest.NodeName, site.QuestNodeName);
        Assert.Empty(GuildManager.Instance.GetCurrentCity().QuestByLoc[QuestGiverLoc.Citizen]);

        // W9: the journal (J) lists it, sorted newest first (Tab: oldest), with nothing chosen yet (no Abandon);
        // selecting it shows its objective and rewards; abandoning fails it
        Game.Do("/click Exit", "/wait 30", "/key J", "/wait 30");
        Assert.Equal("Sort: Newest", Game.Text("QuestLog(Clone)/SortHint/Text"));
        Assert.Null(Program.FindActive("Abandon"));
        Game.Do("/key Tab", "/click QuestTitle(Clone)#2", "/wait 10");
        Assert.Equal("Sort: Oldest", Game.Text("QuestLog(Clone)/SortHint/Text"));
        string screen = Screen();
        Assert.Contains("QuestInfo/QuestName: Bandits on the Road", screen);
        Assert.Contains("Clear the bandit hideout near Haestenhold", screen);
        Game.Do("/click Abandon", "/wait 10");
        Assert.Contains("Are you sure you want to abandon this quest?", Screen());
        Game.Do("/click Yes", "/wait 30");
        Assert.True(quest.DidWeFailQuest);
        Assert.Null(GuildManager.Instance.GetActiveQuestByNodeName("Quest.Repeatable.RoadBandits"));
        Assert.False(site.gameObject.activeSelf);
        // the bounty chosen in it is abandoned too
        Assert.True(UnityHost.Click(UnityEngine.Object.FindObjectsOfType<QuestTitleUI>().Single(t => t.CurrentBounty != null).gameObject));
        Game.Do("/wait 10", "/click Abandon", "/wait 10", "/click Yes", "/wait 30");
        Assert.Empty(GuildManager.Instance.ActiveBounties);
        Game.Do("/key Escape", "/wait 60", "/key Escape", "/wait 30");

        // W9: the prologue, done, is turned in at Andilon for its reward
        int gold = Gold;
        Game.Do("travelTo andilon", "/click andilon", "/wait 30", "/click EnterCity", "/wait 60", "/click CompleteQuestNotification(Clone)", "/wait 60");
        Assert.Contains("missioncompletescreen", Screen().ToLowerInvariant());
        Assert.True(Gold >= gold + 200);   // its 200 coin, and any coin among the loot
        Assert.Equal(QuestState.CLOSED, GuildManager.Instance.GetActiveOrFinishedQuestByNodeName("Quest.CampaignPrologue").CurrentQuestState);
    }

    [Fact]
    public void DeclinedAndExpiredContractsBountiesAndBarksFollowTheirRules()
    {
        if (Isolated.Run()) return;
        NewCampaign();
        var loader = TIO.Quests.QuestAndDialogueLoader.Instance;
        RealmSimManager realm = RealmSimManager.Instance;
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        // a quest that never expires (-1 days) still never does once its objective is done
        CachedQuest prologue = GuildManager.Instance.GetActiveQuestByNodeName("Quest.CampaignPrologue");
        prologue.DaysUntilExpiring = -1;
        prologue.MarkObjectiveComplete();
        Assert.Equal(-1, prologue.DaysUntilExpiring);

        // a declined contract is not taken, and its kind is not offered again before its repeat delay (20 days)
        Game.Do("addQuestToCurrentCity Quest.Repeatable.RoadBandits", "/click haestenhold", "/wait 30", "/click EnterCity", "/wait 60",
            "/click NewQuestNotification(Clone)", "/wait 10", "/click QuestContractButton(Clone)", "/wait 300", "/click TextChoice1", "/wait 300");
        Assert.Null(GuildManager.Instance.GetActiveQuestByNodeName("Quest.Repeatable.RoadBandits"));
        Assert.Null(QuestEngine.Instance.GetRepeatableQuestByType(WorldEventsMissionsGeneratedEnum.RetrieveStolenGoods, RepeatableQuestVariant.Common));
        Game.Do("/click Exit", "/wait 30");

        // a contract not done in its 30 days expires and fails
        loader.AssignQuestToParty("Quest.Repeatable.RoadBandits");
        CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName("Quest.Repeatable.RoadBandits");
        for (int i = 0; i < 29; i++) realm.SimulateDay();
        Assert.Equal(1, quest.DaysUntilExpiring);
        realm.SimulateDay();
        Assert.True(quest.HasExpired && quest.DidWeFailQuest);
        Assert.Null(GuildManager.Instance.GetActiveQuestByNodeName("Quest.Repeatable.RoadBandits"));
        Assert.Equal(WorldInfo.Instance.CurrentDaySinceStartOfTime, quest.Quest.LastDateFinished);   // its repeat delay starts anew
        UnityHost.Run(100);

        // a bounty on the company is bribed away when the coin is there, not when it is not; another expires
        BountiesManager bounties = realm.BountiesManager;
        var kingdoms = new System.Collections.Generic.List<Kingdom> { GuildManager.Instance.GetCurrentKingdom() };
        bounties.AddBounty(new System.Collections.Generic.List<BaseClass>(GuildManager.Instance.GetRoster()), BountySource.REALM, BountySeverity.LIGHT, kingdoms, "Wanted", "House Haest");
        bounties.AddBounty(new System.Collections.Generic.List<BaseClass>(GuildManager.Instance.GetRoster()), BountySource.INDIVIDUAL, BountySeverity.LIGHT, kingdoms, "Wanted", "a farmer");
        BountyAgainstPlayer bribed = bounties.Bounties[0], expiring = bounties.Bounties[1];
        GuildManager.Instance.ModifyGold(5000, GuildManager.GoldOriginType.MiscIncome);   // (members' ownership shares take their cut)
        GuildManager.Instance.ModifyGold(bribed.GetPayoffAmount() - 1 - Gold, GuildManager.GoldOriginType.MiscExpenses);
        bounties.PayOffBounty(bribed);   // a coin short
        Assert.Contains(bribed, bounties.Bounties);
        GuildManager.Instance.ModifyGold(1, GuildManager.GoldOriginType.MiscIncome);
        bounties.PayOffBounty(bribed);
        Assert.DoesNotContain(bribed, bounties.Bounties);
        Assert.Equal(0, Gold);
        expiring.ExpirationDate = WorldInfo.Instance.CurrentDaySinceStartOfTime + 2;   // it ends on that day
        realm.SimulateDay();
        Assert.Contains(expiring, bounties.Bounties);
        realm.SimulateDay();
        Assert.Empty(bounties.Bounties);

        // a bark plays once, then waits its 7 days before it can play again
        DynamicDialogueObjectCatalyst bark = DynamicDialogueManager.Instance.GetDynamicDialogues(DialogueTriggerEnum.ENTER_INFIRMARY, "Bark.EnterInfirmary");
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENTER_INFIRMARY, GuildManager.Instance.GetRoster()[0]);
        DynamicDialogueManager.Instance.PlayDialogue();
        UnityHost.Run(5);
        Assert.Contains("Let's not stay long.", Screen());
        Assert.Equal(1, bark.TimesUsed);
        Assert.False(bark.IsAvailable);
        for (int i = 0; i < 7; i++) realm.SimulateDay();
        Assert.True(bark.IsAvailable);
    }
}
