using System.IO;
using System.Linq;
using EasyFeedback;
using IronOath.Start;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs C2 to C7 through the Player's typed input: the title menu, the new-campaign options, saves (save, continue,
// load, delete), the pause menu, the settings screen and key rebinding, and the input routing between screens.
public class CoreMenuTests
{
    static bool Active(string name) => Program.FindActive(name) != null;

    // from the title menu to the world map, with the `company` and `difficulty` page choices (Game.StartCampaign)
    static void NewCampaign(string[] company = null, string[] difficulty = null)
    {
        Game.StartCampaign(true, company, difficulty);
        UnityHost.Run(50);
    }

    static string[] SaveFiles(string data) =>
        Directory.GetFiles(Path.Combine(data, SaveLoadManager.FILE_LOCATION), "*.txt").Select(Path.GetFileNameWithoutExtension).ToArray();

    [Fact]
    public void C2_TitleMenuOpensAndClosesItsPanelsAndQuits()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        Assert.False(Active("Continue"));   // no save yet
        Assert.False(Active("Load"));

        Game.Do("/click Credits");
        Assert.True(Active("CreditsContainer"));
        Game.Do("/click CreditsContainer/Close");
        Assert.False(Active("CreditsContainer"));

        bool notes = Active("PatchNotesContainer");
        Game.Do("/click PatchNotes");
        Assert.NotEqual(notes, Active("PatchNotesContainer"));

        Game.Do("/click Settings");
        Assert.True(Active("OptionsScreen(Clone)"));
        Game.Do("/click OptionsScreen(Clone)/Close");
        UnityHost.Run(2);
        Assert.False(Active("OptionsScreen(Clone)"));

        Game.Do("/click Quit");
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void C3_PresetIronManAndAnEmptyNameAreHeeded()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        Game.Do("/click New", "/type CompanyName  ", "/click Next");
        Assert.True(Active("CompanyList"));   // no name: the company page stays
        Assert.False(Active("DifficultyList"));
        Game.Do("/click DifficultyOptionsScreen(Clone)/Close");
        UnityHost.Run(2);
        Assert.False(Active("DifficultyOptionsScreen(Clone)"));

        NewCampaign(new[] { "/click IronmanSelector/Right" }, new[] { "/click Easy" });
        DifficultyOptions options = SystemsManager.Instance.DifficultyOptions;
        Assert.Equal(DifficultyPresetEnum.Adventurer, options.DifficultyPreset);
        Assert.Equal(1500f, options.StartingCoin);
        Assert.Equal(1500, GuildManager.Instance.Gold);
        Assert.Equal(IronManMode.ENABLED, options.IronManMode);
        Assert.False(options.AllowMultipleSaveFiles);

        // an iron man campaign keeps one file: saving writes the autosave file again
        Game.Do("/key Escape", "/click Save");
        Assert.Single(SaveFiles(Application.persistentDataPath));
        Assert.EndsWith("_auto", SaveFiles(Application.persistentDataPath)[0]);
        Assert.NotNull(Program.FindByText("Saved"));
    }

    [Fact]
    public void C4_SaveFromThePauseMenuThenContinueAndLoadFromTheTitleMenu()
    {
        if (Isolated.Run()) return;
        string data = Game.NewDataFolder();
        Game.BootToMainMenu(debugConsole: true, data: data);
        NewCampaign();
        Assert.True(UnityHost.RunUntil(() => SaveFiles(data).Length == 1, 1000));   // the autosave on reaching the world map

        // a bounty on the company, naming members of the roster: the traveller thrown out of the inn
        Game.Do("runEvent SE.Inn.Rumours");
        Assert.True(UnityHost.RunUntil(() => Active("TextChoice2"), 1500));
        Game.Do("/click TextChoice2");
        Assert.True(UnityHost.RunUntil(() => !ScriptedDialogueSceneManager.Instance.IsEventRunning, 1500));
        Assert.Single(RealmSimManager.Instance.BountiesManager.Bounties);

        GuildManager.Instance.ModifyGold(250, GuildManager.GoldOriginType.SoldItems);
        int gold = GuildManager.Instance.Gold;
        int day = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        System.Func<string> faiths = () => string.Join(",", GuildManager.Instance.GetRoster().Select(m => m.CharacterInfo.Religion.UniqueId + " " + m.CharacterInfo.Religion.DevotionToReligion));
        string faith = faiths();
        Game.Do("/key Escape", "/click Save");
        Assert.NotNull(Program.FindByText("Iron Wolves (Auto Save)"));
        Game.Do("/click New Save");
        Assert.Equal(2, SaveFiles(data).Length);

        GuildManager.Instance.ModifyGold(-100, GuildManager.GoldOriginType.MiscExpenses);   // spent after saving
        Game.Do("/click Quit", "/click 退出至主菜单");
        Assert.True(UnityHost.RunUntil(() => Active("Mainmenu"), 1500));
        UnityHost.Run(50);
        Assert.True(Active("Continue"));   // a save exists now
        Assert.True(Active("Load"));
        Game.Do("/click Load");
        Assert.NotNull(Program.FindByText("Load Game"));
        Game.Do("/key Escape");   // Cancel closes the load screen
        UnityHost.Run(2);
        Assert.Null(Program.FindByText("Load Game"));

        Game.Do("/click Continue");   // loads the newest file: the one saved by hand
        Assert.True(UnityHost.RunUntil(() => !SaveLoadManager.Instance.IsCurrentlyLoadingFile && SceneManager.GetActiveScene().name == "WorldMap", 3000));
        Assert.Equal(gold, GuildManager.Instance.Gold);
        Assert.Equal(day, WorldInfo.Instance.CurrentDaySinceStartOfTime);
        Assert.Equal("Iron Wolves", GuildManager.Instance.GuildName);
        Assert.Equal(4, GuildManager.Instance.GetRoster().Count);
        Assert.Equal(faith, faiths());   // each member keeps his faith and devotion
        Assert.NotNull(GuildManager.Instance.GetActiveOrFinishedQuestByNodeName("Quest.CampaignPrologue"));
        // the bounty names the members read back; the world map finishes loading (its autosave writes the bounty)
        // and camping opens
        BountyAgainstPlayer bounty = Assert.Single(RealmSimManager.Instance.BountiesManager.Bounties);
        Assert.All(bounty.Characters, named => Assert.Contains(named.Character, GuildManager.Instance.GetRoster()));
        Assert.True(UnityHost.RunUntil(() => WorldInfo.Instance.WorldMap.WorldMapIsLoaded, 1500));
        Game.Do("/key R");
        Assert.NotNull(Program.FindByText("Camp"));
        Game.Do("/click Cancel");

        // the load screen: the campaign, then its files; delete one of them
        Game.Do("/key Escape", "/click Load", "/click Iron Wolves");
        Assert.NotNull(Program.FindByText("Iron Wolves (Auto Save)"));
        Game.Do("/click Delete", "/click Delete");
        Assert.Single(SaveFiles(data));
    }

    [Fact]
    public void C5_PauseMenuOpensClosesAndReachesSettingsAndTheBugReport()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        NewCampaign();
        Game.Do("/key Escape");
        Assert.True(Active("OptionsMenu(Clone)"));
        Assert.True(Active("OptionsMenu(Clone)/Save"));
        Game.Do("/key Escape");   // Cancel closes it
        UnityHost.Run(2);
        Assert.False(Active("OptionsMenu(Clone)"));

        Game.Do("/key Escape", "/click OptionsMenu(Clone)/Settings");
        Assert.True(Active("OptionsScreen(Clone)"));
        Game.Do("/click OptionsScreen(Clone)/Close");

        // the bug report: while it shows, the game takes no key; submitted (logged) or cancelled, input comes back
        Game.Do("/click ReportBug", "/wait 2", "/key Escape");
        Assert.True(Active("FeedbackForm"));
        Assert.False(Active("OptionsMenu(Clone)"));
        string log = Game.Logged(() => Game.Do("/type Summary Stash full", "/type Details After a raid", "/click Submit"));
        Assert.Contains("Feedback report (not sent): Stash full\nAfter a raid", log);
        Game.Do("/key Escape");
        Assert.True(Active("OptionsMenu(Clone)"));
        Game.Do("/click ReportBug", "/click FeedbackForm/Cancel", "/wait 2", "/key Escape");
        Assert.False(FeedbackForm.IS_VISIBLE);
        Assert.True(Active("OptionsMenu(Clone)"));
    }

    [Fact]
    public void C5_QuittingToTheTitleLogsNoException()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        NewCampaign();
        string log = Game.Logged(() =>
        {
            Game.Do("/key Escape", "/click OptionsMenu(Clone)/Quit", "/click 退出至主菜单");
            Assert.True(UnityHost.RunUntil(() => Active("Mainmenu"), 1500));
            UnityHost.Run(50);
        });
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void C6_SettingsAreAppliedSavedAndReadOnTheNextStart()
    {
        if (Isolated.Run()) return;
        string data = Game.NewDataFolder();
        Game.BootToMainMenu(data: data);
        Game.Do("/click Settings", "/click AudioTab", "/click MusicVolume/Left", "/click MusicVolume/Left", "/click OtherTab",
            "/click CameraSpeedWorldSelector/Right", "/click RunInBackgroundSelector/Right");
        Assert.Equal("On", Game.Text("RunInBackgroundSelector/Text"));   // Run In Background: off at first, turned on
        Game.Do("/click Apply");
        Assert.True(Application.runInBackground);
        string json = File.ReadAllText(Path.Combine(data, "Options.json"));
        Assert.Contains("MUSIC: \"30\"", json);
        Assert.Contains("CameraSpeedWorld: \"3\"", json);
        FMODUnity.RuntimeManager.GetBus("bus:/Music").getVolume(out float volume);
        Assert.Equal(0.3f * 0.5f, volume, 3);

        Game.BootToMainMenu(data: data);   // the next start shows the applied settings
        Game.Do("/click Settings", "/click AudioTab");
        Assert.Equal("30", Game.Text("MusicVolume/Text"));
        Game.Do("/click OtherTab");
        Assert.Equal("150%", Game.Text("CameraSpeedWorldSelector/Text"));
        Assert.Equal(Application.runInBackground ? "On" : "Off", Game.Text("RunInBackgroundSelector/Text"));
    }

    [Fact]
    public void C6_AReboundKeyActsIsKeptAndResets()
    {
        if (Isolated.Run()) return;
        string data = Game.NewDataFolder();
        Game.BootToMainMenu(data: data);
        try
        {
            Game.Do("/click Settings", "/click ControlsTab");
            // a row per action of the game's input actions, each showing its action
            var rows = UnityHost.ScreenTexts().Where(t => t.path.Contains("ControlsContentList/") && t.path.EndsWith("/Label"));
            Assert.Equal(TioInputManager.InputActions.asset.Select(a => a.name), rows.Select(t => t.text));
            Game.Do("/click OpenMenu");   // the menu's row, then the new key
            Assert.Equal("Press a Button", Game.Text("RebindPanel/RebindStatus"));
            Game.Do("/key P");
            Assert.False(Active("RebindPanel"));
            Assert.Equal("<Keyboard>/p", TioInputManager.InputActions.asset.FindAction("OpenMenu").bindings[0].effectivePath);
            Game.Do("/click OptionsScreen(Clone)/Close");

            TioInputManager.InputActions = null;   // a new start: the bindings come from PlayerPrefs again
            Game.BootToMainMenu(data: data);
            NewCampaign();
            Game.Do("/key P");
            Assert.True(Active("OptionsMenu(Clone)"));
            Game.Do("/click OptionsMenu(Clone)/Settings", "/click ControlsTab", "/click Reset", "/click Yes");
            Assert.Equal("<Keyboard>/escape", TioInputManager.InputActions.asset.FindAction("OpenMenu").bindings[0].effectivePath);
        }
        finally { TioInputManager.Instance.ResetAllBindings(); }
    }

    [Fact]
    public void C7_InputGoesToTheTopScreenOnlyAndItsHintsFillTheHintBar()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        NewCampaign();
        Game.Do("/key Escape", "/click OptionsMenu(Clone)/Settings");
        Assert.True(Active("OptionsScreen(Clone)"));

        Game.Do("/key Escape");   // Cancel reaches the settings screen only: the pause menu under it stays
        UnityHost.Run(2);
        Assert.False(Active("OptionsScreen(Clone)"));
        Assert.True(Active("OptionsMenu(Clone)"));
        Game.Do("/key Escape");
        UnityHost.Run(2);
        Assert.False(Active("OptionsMenu(Clone)"));

        // the company's roster: its actions are listed in the hint bar, with their keys
        Game.Do("/key G", "/wait 2");
        var hints = UnityHost.ScreenTexts().Where(t => t.path.Contains("HintBar/")).Select(t => t.text).ToList();
        Assert.Contains("Sort", hints);
        Assert.Contains("Tab", hints);
        Assert.Contains("Close", hints);
        Assert.Contains("Escape", hints);
    }
}
