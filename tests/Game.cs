using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What the tests share to drive the game through the Player: a start to the title menu, a new campaign to the world
// map (or to the prologue's dungeon), typed lines, and the texts on screen.
public static class Game
{
    // A new, empty persistentDataPath.
    public static string NewDataFolder() =>
        Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ironoath-tests", Guid.NewGuid().ToString("N"))).FullName;

    // Starts the game as a fresh launch on the data folder `data` (a new one if null) and waits for the title menu.
    // With debugConsole, Options.json turns the debug console on first, as a user edits it (keeping the combat speed
    // the game writes there, 100%: a file without it plays fights at 1%).
    public static void BootToMainMenu(bool debugConsole = false, string data = null)
    {
        UnityHost.Reset();
        Boot.ALLOW_DEBUG = false;   // as at a fresh launch: the options read by the boot set it
        // The folder is set before Options.json is written and before the boot, since both go by
        // persistentDataPath.
        Application.persistentDataPath = data ?? NewDataFolder();
        if (debugConsole)
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Options.json"), "{ DebugEnabled: \"True\", CombatSpeed: \"100\" }");
        Program.Start();
        // RunUntil fails the boot if the menu is not up within 1500 steps. The further 150 steps
        // run before the first typed line is handled.
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        UnityHost.Run(150);
    }

    // From the title menu: New, the company's name (then the `company` lines), Next, (the `difficulty` lines), Start,
    // then Space through the intro text until the world map is loaded, or the prologue's dungeon if not skipped.
    public static void StartCampaign(bool skipPrologue = true, string[] company = null, string[] difficulty = null)
    {
        Do("/click New", "/type CompanyName Iron Wolves");
        // A null `company` or `difficulty` types nothing on that page.
        Do(company ?? new string[0]);
        if (skipPrologue) Do("/click SkipPrologueSelector/Right");
        Do("/click Next");
        Do(difficulty ?? new string[0]);
        Do("/click Start");
        string scene = skipPrologue ? "WorldMap" : "Dungeon";
        // On the world map the scene's name alone is not enough: its map must also have finished
        // loading.
        Func<bool> there = () => !Loader.Instance.IsNewGame && SceneManager.GetActiveScene().name == scene
            && (!skipPrologue || WorldInfo.Instance.WorldMap.WorldMapIsLoaded);
        // At most 40 Spaces, 100 steps apart. The asserts after the loop fail the test if the
        // intro never ends.
        for (int i = 0; i < 40 && !there(); i++)
        {
            UnityHost.PressKey("Space");
            UnityHost.Run(100);
        }
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.True(there());
    }

    // A new campaign on a new data folder (see BootToMainMenu and StartCampaign).
    public static void NewCampaign(bool debugConsole = false, bool skipPrologue = true, string[] difficulty = null)
    {
        BootToMainMenu(debugConsole);
        StartCampaign(skipPrologue, null, difficulty);
    }

    // In the prologue's dungeon: walks to the second room (clicking its tile), where the overturned cart's event
    // runs, takes its first choice (search the cart) and reads on to the event's end.
    public static void WalkToTheCart()
    {
        Program.Handle("/click MapTileNormal(Clone)#2");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("TextChoice0") != null, 1500));
        Program.Handle("/click TextChoice0");
        UnityHost.RunUntil(() => !ScriptedDialogueSceneManager.Instance.IsEventRunning, 1500);
        for (int i = 0; i < 4; i++) { UnityHost.PressKey("Space"); UnityHost.Run(60); }
    }

    // A new campaign that plays the prologue (with the `difficulty` page choices), walked to the third room of its
    // dungeon: the fight's deployment.
    public static void StartPrologueFight(bool debugConsole = false, string[] difficulty = null)
    {
        NewCampaign(debugConsole, skipPrologue: false, difficulty);
        UnityHost.Run(200);
        WalkToTheCart();
        Program.Handle("/click MapTileNormal(Clone)#3");
        Assert.True(UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Deployment, 1500));
    }

    // What the game logs while `act` runs.
    public static string Logged(Action act)
    {
        TextWriter was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        // Console.Out is restored even when `act` throws. The captured text is passed on only when
        // `act` returns.
        try { act(); }
        finally { Console.SetOut(was); }
        // The captured lines still reach the previous writer, so the test's own output shows them.
        was.Write(log.ToString());
        return log.ToString();
    }

    // Typed lines, as the Player reads them.
    public static void Do(params string[] lines)
    {
        foreach (string line in lines) Program.Handle(line);
    }

    // The texts shown under objects whose path ends with `pathEnd`, in screen order.
    public static List<string> Texts(string pathEnd) =>
        UnityHost.ScreenTexts().Where(t => t.path.EndsWith(pathEnd)).Select(t => t.text).ToList();

    // The text shown at the end of `pathEnd` (the last one so named), or null.
    public static string Text(string pathEnd) => Texts(pathEnd).LastOrDefault();
}
