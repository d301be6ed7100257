using System;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// Towns and the company's renown through the Player's scenes, prefabs and typed input (jobs G8 and G11 to G14):
// company upgrades bought with renown, a town's hub and its services (merchant, infirmary, inn, bounty board).
public class TownTests
{
    // typed lines, then 60 frames
    static void Do(params string[] lines)
    {
        Game.Do(lines);
        // Gives the screens that the typed lines open time to appear before anything is read.
        UnityHost.Run(60);
    }

    static void EnterTown(string city) => Do("/click " + city, "/click EnterCity");

    // clicks the first active T that `which` picks, as a click on it on screen
    static void Click<T>(Func<T, bool> which) where T : Component
    {
        // First throws when nothing matches. FindObjectsOfType returns only active objects, so a
        // hidden T is never clicked.
        T target = UnityEngine.Object.FindObjectsOfType<T>().First(which);
        Assert.True(UnityHost.Click(target.gameObject));
        UnityHost.Run(10);
    }

    /// <summary>
    /// The button is found by its visible label; the first one whose label matches is clicked.
    /// </summary>
    static void ClickPopupButton(string label) =>
        Click<PopupButtonObject>(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == label);

    [Fact]
    public void G11_TownHubShowsTheCityAndItsServicesOpenInside()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Do("/click haestenhold");
        Assert.Equal("Haestenhold", Game.Text("TownHubScreen(Clone)/CityNameText"));
        Assert.Equal("Northern Hold", Game.Text("TownHubScreen(Clone)/KingdomText"));
        Assert.Equal("Peaceful", Game.Text("Status/Value"));
        Assert.Equal("Haest", Game.Text("RulingHouse/Value"));
        Assert.Contains("Iron", Game.Text("MainExport/Value"));

        Do("/click EnterCity");
        Assert.True(CityViewerController.Instance.IsInCity);
        Assert.Equal("haestenhold", CityViewerController.Instance.InsideTownHubScreen.City.UniqueId);
        Assert.Equal("Haestenhold", Game.Text("InTownHubScreen(Clone)/CityNameText"));

        // the pause menu in town has no Save
        Do("/key Escape");
        Assert.NotNull(Program.FindActive("OptionsMenu(Clone)"));
        Assert.Null(Program.FindActive("OptionsMenu(Clone)/Save"));
        Do("/key Escape");
        Do("/click Merchant");
        Assert.Equal("Merchant", Game.Text("MerchantScreen(Clone)/Header"));
        Do("/click MerchantScreen(Clone)/Close");

        // the raid: the company picks whom to rob; called off, nothing is taken and it stays in town
        int gold = GuildManager.Instance.Gold;
        Do("/click Raid");
        Assert.Equal("A Raid", Game.Text("ScriptedEventUi(Clone)/Content/Header"));
        // The fourth choice is awaited so that all four labels exist before they are read.
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("TextChoice3") != null, 600));
        Assert.Equal(new[] { "The market stalls.", "The nobles' houses.", "All of it.", "Call it off." },
            new[] { 0, 1, 2, 3 }.Select(i => Game.Text("ListContent/TextChoice" + i)));
        Do("/click TextChoice3");
        Assert.True(UnityHost.RunUntil(() => !ScriptedDialogueSceneManager.Instance.IsEventRunning, 600));
        // Calling the raid off leaves the Yarn variable $PillagedFrom at "none".
        Assert.Equal("none", TIO.Quests.QuestAndDialogueLoader.Instance.GetVariable("$PillagedFrom"));
        Assert.Equal(gold, GuildManager.Instance.Gold);
        Assert.True(CityViewerController.Instance.IsInCity);

        // robbing it all, the company is seen (unseen, it takes its loot and leaves: it comes back and tries again);
        // the party is picked and stands, the town's hired blades take the grid under the hidden hub
        string log = Game.Logged(() =>
        {
            // At most ten raids. An unseen raid ends with the company out of town, so the loop
            // tries again until one is seen and the prepare screen opens. If none is seen, the
            // clicks after the loop fail.
            for (int i = 0; i < 10 && Program.FindActive("PrepareForDungeonScreen(Clone)") == null; i++)
            {
                if (!CityViewerController.Instance.IsInCity) EnterTown("haestenhold");
                Do("/click Raid", "/waitfor TextChoice3", "/click TextChoice2");
                UnityHost.RunUntil(() => Program.FindActive("PrepareForDungeonScreen(Clone)") != null || !CityViewerController.Instance.IsInCity, 1500);
            }
            Do("/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click Continue", "/click EnterDungeon",
                "/wait 200", "/click TextChoice0");   // the town's stage up, the company stands and fights
            Assert.True(UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Deployment, 1500));
            Assert.NotEmpty(Fight.Engine.GetEnemies());
            Assert.All(Fight.Engine.GetEnemies(), e => Assert.NotNull(e.StageObject.Cell));
            Assert.All(Game.Texts("EnemyStats(Clone)/CharacterName"), n => Assert.StartsWith("Outlaw", n));
            // The hub's city name is gone while the fight is set up, since the hub is hidden under
            // the grid.
            Assert.Null(Game.Text("InTownHubScreen(Clone)/CityNameText"));

            // the fight, fled at the party's first turn; then the hub pays for what was taken and posts a bounty
            Do("/click StartCombat");
            Assert.True(Fight.WaitForPartyTurn());
            Do("/key 9");
            Assert.True(UnityHost.RunUntil(() => Program.FindByText("Summary") != null, 600));   // who got hurt running away
            Do("/click Ok", "/waitfor PostCombatScreen(Clone)", "/wait 300");   // the survivors' XP counted up
            // Gold is read after the post-combat screen and before Continue, so the difference
            // below counts only what the hub pays.
            gold = GuildManager.Instance.Gold;
            Do("/click Continue", "/wait 20");
            // A Yes prompt may come up here; it is answered only when it does.
            if (Program.FindByText("Yes") != null) Do("/click Yes");
            Assert.True(UnityHost.RunUntil(() => Game.Text("Panel/Header") == "Success", 600));
        });
        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain(" failed", log);
        // All digits in the popup text are joined into one number, so the text must hold a single
        // figure: "1750 gold" gives 1750.
        int taken = int.Parse(new string(Game.Text("Popup(Clone)/Panel/Text").Where(char.IsDigit).ToArray()));
        Assert.InRange(taken, 1500, 1999);   // "all" was robbed
        // The owners' share keeps the gain between 90% and 100% of the loot; if 1600 was taken,
        // the gain must fall between 1440 and 1600. Integer division rounds the lower bound down.
        Assert.InRange(GuildManager.Instance.Gold - gold, taken * 9 / 10, taken);   // less the owners' share of income
        BountyAgainstPlayer bounty = RealmSimManager.Instance.BountiesManager.Bounties.Single();
        Assert.Contains("Iron Wolves", bounty.BountyDescription);
        Assert.Contains("Haestenhold", bounty.BountyDescription);
        Do("/click Ok");
        UnityHost.Run(100);
        Assert.False(CityViewerController.Instance.IsInCity);

        // a second town: the company moves to Andilon, where the citizens think well of it
        Do("travelTo andilon", "/click andilon");
        Assert.Equal("Andilon", Game.Text("TownHubScreen(Clone)/CityNameText"));
        Assert.Equal("Friendly", Game.Text("TownHubScreen(Clone)/CitizenMeter/Text"));
    }

    [Fact]
    public void G12_MerchantBuysFromTheStashAndPaysFromItsOwnCoin()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Do("giveItem tio_ironLance 2");
        EnterTown("haestenhold");
        Do("/click Merchant");
        CityDetails city = GuildManager.Instance.GetCurrentCity();
        // The stash's lance is looked up again on each use, so a list rebuilt after a sale is
        // still found. Only the entry under StashScrollList counts, not the merchant's own.
        Func<InvItemGraphic> lance = () => UnityEngine.Object.FindObjectsOfType<InvItemGraphic>()
            .First(g => g.item != null && g.item.uniqueID == "tio_ironLance" && g.GetComponentInParent<TioScrollRect>().name == "StashScrollList");
        int gold = GuildManager.Instance.Gold, cityCoin = city.CoinOnHand, value = lance().item.GetCost(true, true);
        Assert.True(value > 0);
        Assert.True(UnityHost.Click(lance().gameObject));
        UnityHost.Run(10);
        Assert.Equal(cityCoin - value, city.CoinOnHand);
        // With a value of 50, the gain must fall between 45 and 50.
        Assert.InRange(GuildManager.Instance.Gold - gold, value * 9 / 10, value);   // less the owners' share of income
        Assert.Single(GuildManager.Instance.GuildInventoryItemsNotEquipped, i => i.uniqueID == "tio_ironLance");

        // a merchant short of coin buys nothing
        city.CoinOnHand = value - 1;
        gold = GuildManager.Instance.Gold;
        Assert.True(UnityHost.Click(lance().gameObject));
        UnityHost.Run(10);
        Assert.Equal(gold, GuildManager.Instance.Gold);
        Assert.Single(GuildManager.Instance.GuildInventoryItemsNotEquipped, i => i.uniqueID == "tio_ironLance");
    }

    [Fact]
    public void G13_InfirmaryAdmitsForAFeeAndRestAtTheInnPassesTheDays()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Do("applyInjury");
        BaseClass patient = GuildManager.Instance.GetRoster().First(c => c.GetInjuries().Count > 0);
        EnterTown("haestenhold");
        Do("/click Infirmary", "/click Patient(Clone)");
        CityDetails city = GuildManager.Instance.GetCurrentCity();
        // The cost uses the city's reputation discount, the same one the infirmary charges, so the
        // check below can use exact equality.
        int cost = patient.CostToTreatInjuries(city.GetReputationDiscount()), gold = GuildManager.Instance.Gold;
        ClickPopupButton("Confirm");
        Assert.Equal(gold - cost, GuildManager.Instance.Gold);
        Assert.Contains(patient, city.Infirmary.Patients);

        // a night at the inn for the tired company: the days pass and the fee is paid
        Do("/click Close", "giveFatigue", "/click Tavern", "/click TextChoice1", "/click Rest");
        Assert.Equal(new[] { "Buy A Round", "Recruit" },   // the inn's buttons, as its Awake labels them
            new[] { "BuyRound", "RecruitNewMember" }.Select(b => Game.Text(b + "/Text")));
        float day = WorldInfo.Instance.TotalDaysPlayed;
        gold = GuildManager.Instance.Gold;
        ClickPopupButton("Confirm");
        UnityHost.Run(400);
        // The rest passes exactly one day.
        Assert.Equal(day + 1, WorldInfo.Instance.TotalDaysPlayed);
        Assert.True(GuildManager.Instance.Gold < gold);

        // a round for the company with too little coin is refused, and nothing is paid
        GuildManager.Instance.ModifyGold(5 - GuildManager.Instance.Gold, GuildManager.GoldOriginType.MiscExpenses);
        Do("/click BuyRound");
        ClickPopupButton("Drink up!");
        Assert.Equal(5, GuildManager.Instance.Gold);
        Assert.Contains(UnityHost.ScreenTexts(), t => t.text == "You lack the required coin to buy a round.");
    }

    [Fact]
    public void G14_BountyNoticeTakenCountsItsItemsAndPaysTheRewardShown()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        EnterTown("haestenhold");
        Do("/click Bounty", "/hover BountyNotice(Clone)");   // the notice under the pointer: its item and count, its reward
        BountyQuest notice = GuildManager.Instance.GetCurrentCity().BountyBoardNotices.Single();
        Assert.Equal($"Bring {notice.GoalAmount} furs to the tanner", Game.Text("BountyView(Clone)/Objectives"));
        // The two reward figures are separated by two spaces; the first, 80, is the gold paid at
        // the end.
        Assert.Equal("80  20", Game.Text("BountyView(Clone)/Rewards"));
        Do("/click BountyNotice(Clone)", "/click CloseButtonX");
        CachedBounty bounty = Assert.Single(GuildManager.Instance.ActiveBounties);
        Assert.Empty(GuildManager.Instance.GetCurrentCity().BountyBoardNotices);
        Assert.Equal("tio_furs", bounty.Bounty.BountyItem);

        // ten days of camp later the board is drawn again: the bounty taken (used up, not yet done) is not on it
        Do("/click Exit");
        UnityHost.Run(100);
        float day = WorldInfo.Instance.TotalDaysPlayed;
        // R opens the wait dialog. Nine steps right from its starting value give the ten days
        // checked below.
        Do(new[] { "/key R" }.Concat(Enumerable.Repeat("/click DaysToWait/Right", 9)).Append("/click Confirm").ToArray());
        // Waits for the day count and for the simulation to stop, so the board has been drawn
        // again before the town is entered.
        Assert.True(UnityHost.RunUntil(() => WorldInfo.Instance.TotalDaysPlayed == day + 10 && !WorldInfo.Instance.IsSimRunning, 3000));
        EnterTown("haestenhold");
        Do("/click Bounty");
        Assert.Null(Program.FindActive("BountyNotice(Clone)"));
        Do("/click CloseButtonX");

        int gold = GuildManager.Instance.Gold;
        // One fur short of the goal leaves the bounty open; the last fur finishes it, so it
        // completes exactly at the goal.
        Do("giveItem tio_furs " + (bounty.ProgressGoal - 1));
        Assert.False(bounty.IsBountyFinished);
        Do("giveItem tio_furs 1");
        Assert.True(bounty.IsBountyFinished);
        Assert.Equal("Bounty Complete", Game.Text("AdvisorMessage(Clone)/mHeader"));
        Do("/click Button0");
        Assert.Empty(GuildManager.Instance.ActiveBounties);
        // the reward shown on the notice (80), less the owners' share of income
        Assert.InRange(GuildManager.Instance.Gold - gold, bounty.Rewards.goldReward * 9 / 10, bounty.Rewards.goldReward);
        // Completing the bounty hands in the furs, so none stay in the stash.
        Assert.DoesNotContain(GuildManager.Instance.GuildInventoryItemsNotEquipped, i => i.uniqueID == "tio_furs");
    }

    [Fact]
    public void G9_HistoryRenamesTheCompanyAndReputationListsCitiesBestFirst()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        Do("/key G", "/click History");
        Assert.Contains(" was founded", Game.Text("HistoryScreen(Clone)/Achievements/Viewport/Content/ListItemPrefab(Clone)/Text"));
        Assert.Equal("Iron Wolves", Game.Text("HistoryScreen(Clone)/GuildName"));
        // A name of only spaces counts as blank.
        Do("/type GuildNameInput    ", "/click Rename");   // a blank name is ignored
        Assert.Equal("Iron Wolves", GuildManager.Instance.GuildName);
        Do("/type GuildNameInput Iron Hounds", "/click Rename");
        Assert.Equal("Iron Hounds", GuildManager.Instance.GuildName);

        Do("/click RosterHistory");
        Assert.Equal(4, UnityHost.ScreenTexts().Count(t => t.path.EndsWith("MemberHistoryScreen(Clone)/Members/Viewport/Content/Member(Clone)/Name")));

        // its hints, the locate-on-map key's among them, with no exception
        Assert.DoesNotContain("Exception", Game.Logged(() => Do("/click Reputation")));
        Assert.Equal(new[] { "Navigate", "Locate On Map", "Sort", "Close" }, Game.Texts("HintBar/UiHint(Clone)/Text"));
        // The second hint, Locate On Map, is bound to H.
        Assert.Equal("H", Game.Texts("HintBar/UiHint(Clone)/Key")[1]);
        Do("/click Cities");
        var names = UnityHost.ScreenTexts().Where(t => t.path.EndsWith("Reputation(Clone)/Name")).Select(t => t.text).ToList();
        Assert.Equal(RealmSimManager.Instance.GetCities().Count(), names.Count);
        Assert.Equal("Andilon", names[0]);   // the citizens of Andilon think best of the company
    }

    [Fact]
    public void G8_RenownGrantsAPerkPointThatBuysATierAndItsBonus()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        GuildUpgrades upgrades = GuildManager.Instance.Upgrades;
        Do("giveRenown 99");
        // 99 renown reaches no level and gives no point.
        Assert.Equal((0, 0), (upgrades.RenownLevel, upgrades.PerkPoints));
        Do("giveRenown 1");   // exactly the 100 the first level needs
        Assert.Equal((1, 1), (upgrades.RenownLevel, upgrades.PerkPoints));

        Do("/click Button1");   // the adviser's "Show me the upgrades"
        Assert.Equal("Company Upgrades", Game.Text("UpgradesScreen(Clone)/Header"));
        Click<PerkScreenItem>(p => p.Perk.Type == PerkUpgradeType.Tents);
        Assert.Equal((10, 0), (GuildManager.Instance.MaxRosterSize, upgrades.PerkPoints));
        Do("/click Undo");
        // Undo before Apply returns the point and the roster size of 8.
        Assert.Equal((8, 1), (GuildManager.Instance.MaxRosterSize, upgrades.PerkPoints));
        Click<PerkScreenItem>(p => p.Perk.Type == PerkUpgradeType.Tents);
        Do("/click Apply");

        // the next tier needs renown level 2 and a point: refused
        Do("giveRenown 124");
        Click<PerkScreenItem>(p => p.Perk.Type == PerkUpgradeType.Tents);
        Assert.Equal((1, 10), (upgrades.RenownLevel, GuildManager.Instance.MaxRosterSize));
        Do("giveRenown 1");
        Click<PerkScreenItem>(p => p.Perk.Type == PerkUpgradeType.Tents);
        Assert.Equal((2, 12), (upgrades.RenownLevel, GuildManager.Instance.MaxRosterSize));
    }

    [Fact]
    public void G8_DraftHorseRaisesTheStashsRoomAndWarehouseTheMerchantsLevel()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true);
        // 100 renown gives the first level and a point; Draft Horse makes the stash hold 45.
        Do("giveRenown 100", "/click Button1", "/click Draft Horse", "/click Apply", "/key Escape", "/key G", "/click Storage");
        Assert.Equal("Total (0/45)", Game.Text("StorageScreen(Clone)/FilterName"));

        // 125 more renown reaches level 2 and its point, which Warehouse spends.
        Do("/key Escape", "/key Escape", "giveRenown 125", "/click Button1", "/click Warehouse", "/click Apply");
        Assert.Equal((0, 45), (GuildManager.Instance.Upgrades.GetMerchantUnlockLevel(), GuildManager.Instance.GetStashSize()));
    }
}
