using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start through the Player's scenes, prefabs and typed input: Boot to the main menu (job C1), a new campaign
// through DifficultyOptionsScreen to the world map with the four heroes hired (job C3).
public class StartTests
{
    [Fact]
    public void C1_BootShowsTheMainMenuWithVersionAndPatchNotes()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        var texts = UnityHost.ScreenTexts();
        string notes = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Data", "PatchNotes.txt"))[0];
        Assert.Contains(texts, t => t.path == "Canvas/Mainmenu/VersionNumber" && t.text == "Early Access 0.5146");
        Assert.Contains(texts, t => t.path.EndsWith("PatchNotesText") && t.text.StartsWith(notes));
    }

    [Fact]
    public void C3_NewCampaignReachesTheWorldMapWithFourHeroes()
    {
        if (Isolated.Run()) return;
        string log = Game.Logged(() => Game.NewCampaign());
        Assert.DoesNotContain("Exception", log);
        Assert.Single(log.Split('\n'), l => l.StartsWith("QuestEngine:"));   // the realm and the scripts load once
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.Equal("Iron Wolves", GuildManager.Instance.GuildName);
        Assert.Equal(4, GuildManager.Instance.GetRoster().Count);
        Assert.True(SystemsManager.Instance.DifficultyOptions.SkipTutorial);
        Assert.NotNull(GuildManager.Instance.GetActiveOrFinishedQuestByNodeName("Quest.CampaignPrologue"));
    }

    [Fact]
    public void C3_TheIntroTextOfTheCampaignIsInTheGamesLanguage()
    {
        if (Isolated.Run()) return;
        Game.BootToMainMenu();
        Game.Do("/click New", "/type CompanyName Iron Wolves", "/click Next", "/click Start", "/wait 400");
        Assert.StartsWith("In an era all but forgotten", Game.Text("IntroScrollingText/ScrollingText"));
        Game.Do("/key Space", "/wait 400");
        Assert.StartsWith("Despite centuries of effort", Game.Text("IntroScrollingText/ScrollingText"));
    }
}
