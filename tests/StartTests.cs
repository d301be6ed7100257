using System;
using System.IO;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start through the Player's scenes, prefabs and typed input: Boot to the main menu (job C1), a new campaign
// through DifficultyOptionsScreen to the world map with the four heroes hired (job C3).
public class StartTests
{
    static void BootToMainMenu()
    {
        UnityHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ironoath-tests", Guid.NewGuid().ToString("N"));
        Program.Start();
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        UnityHost.Run(150);
    }

    [Fact]
    public void C1_BootShowsTheMainMenuWithVersionAndPatchNotes()
    {
        if (Isolated.Run()) return;
        BootToMainMenu();
        var texts = UnityHost.ScreenTexts();
        string notes = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Data", "PatchNotes.txt"))[0];
        Assert.Contains(texts, t => t.path == "Canvas/Mainmenu/VersionNumber" && t.text == "Early Access " + Loader.Instance.Version);
        Assert.Contains(texts, t => t.path.EndsWith("PatchNotesText") && t.text.StartsWith(notes));
    }

    [Fact]
    public void C3_NewCampaignReachesTheWorldMapWithFourHeroes()
    {
        if (Isolated.Run()) return;
        BootToMainMenu();
        foreach (string line in new[] { "/click New", "/type CompanyName Iron Wolves", "/click SkipPrologueSelector/Right", "/click Next", "/click Start" })
            Program.Handle(line);
        for (int i = 0; i < 40 && (Loader.Instance.IsNewGame || SceneManager.GetActiveScene().name != "WorldMap"); i++)
        {
            UnityHost.PressKey("Space");   // through the intro text
            UnityHost.Run(100);
        }
        Assert.Equal("WorldMap", SceneManager.GetActiveScene().name);
        Assert.Equal("Iron Wolves", GuildManager.Instance.GuildName);
        Assert.Equal(4, GuildManager.Instance.GetRoster().Count);
        Assert.True(SystemsManager.Instance.DifficultyOptions.SkipTutorial);
        Assert.NotNull(GuildManager.Instance.GetActiveOrFinishedQuestByNodeName("Quest.CampaignPrologue"));
    }
}
