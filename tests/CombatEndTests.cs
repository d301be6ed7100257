using System;
using System.IO;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class CombatEndTests
{
    readonly ITestOutputHelper output;
    public CombatEndTests(ITestOutputHelper o) { output = o; }

    static void BootToPrologueDungeon()
    {
        //UnityHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ironoath-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Options.json"), "{ DebugEnabled: \"True\" }");
        Program.Start();
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("Mainmenu") != null, 1500));
        UnityHost.Run(150);
        foreach (string line in new[] { "/click New", "/type CompanyName Iron Wolves", "/click Next", "/click Start" })
            Program.Handle(line);
        for (int i = 0; i < 40 && SceneManager.GetActiveScene().name != "Dungeon"; i++)
        {
            UnityHost.PressKey("Space");
            UnityHost.Run(100);
        }
        UnityHost.Run(200);
    }

    [Fact]
    public void Scratch()
    {
        BootToPrologueDungeon();
        var combatTile = UnityEngine.Object.FindObjectsOfType<TioDungeonTile>().First(t => t.TileObject.battleEncounter.Count > 0);
        TioDungeons.Instance.MapManager.CurrentTile.TileObject.battleEncounter.Add(combatTile.TileObject.battleEncounter[0]);
        TioDungeons.Instance.ShowParty();
        UnityHost.Run(600);
        var ce = CombatEngineTIO.Instance;
        output.WriteLine("active=" + ce.IsCombatActive + " enemies=" + ce.GetEnemies().Count + " cells=" + ce.CellGrid.Cells.Count + " state=" + StateManager.Instance.CurrentGameState);
        ce.FinishedDeployment();
        UnityHost.Run(400);
        output.WriteLine("after deploy: state=" + StateManager.Instance.CurrentGameState + " turn=" + ce.GetCurrentCharactersTurnIfInCombat()?.CharacterInfo.FirstLastName + " good=" + ce.GetCurrentCharactersTurnIfInCombat()?.IsGoodGuy);
        output.WriteLine("turns: " + string.Join(",", ce.GetTurnOrder().Select(t => t.character?.CharacterInfo.FirstLastName)));
        foreach (var e in ce.GetEnemies().ToList()) { e.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999; e.DEBUG_ON_DEATH(); }
        UnityHost.Run(20);
        ce.GoToNextTurn(ce.GetCurrentCharactersTurn(), 0);
        UnityHost.Run(400);
        output.WriteLine("after kill: active=" + ce.IsCombatActive + " result=" + GuildManager.Instance.LastCombatEncounterResult + " state=" + StateManager.Instance.CurrentGameState);
        foreach (var sr in UnityEngine.Object.FindObjectsOfType<TioScrollRect>()) { string pth = sr.name; for (var t = sr.transform.parent; t != null; t = t.parent) pth = t.name + "/" + pth; output.WriteLine("SR " + pth + " content=" + (sr.content != null)); }
        return;
        UnityHost.Run(300);
        foreach (var g in UnityHost.ScreenTexts()) output.WriteLine(g.path + ": " + g.text);
        Program.Handle("/click Ok"); UnityHost.Run(5); output.WriteLine("popup=" + PopupManager.Instance.DoesPopupExist);
        UnityHost.Run(300);
        output.WriteLine("after flee: active=" + ce.IsCombatActive + " result=" + GuildManager.Instance.LastCombatEncounterResult + " state=" + StateManager.Instance.CurrentGameState);
        foreach (var g in UnityHost.ScreenTexts()) output.WriteLine(g.path + ": " + g.text);
        UnityHost.Run(200);
        Program.Handle("/click Continue");
        UnityHost.Run(20);
        foreach (var g in UnityHost.ScreenTexts()) output.WriteLine("C " + g.path + ": " + g.text);
        Program.Handle("/click Yes");
        UnityHost.Run(100);
        output.WriteLine("post=" + (Program.FindActive("PostCombatScreen(Clone)") != null) + " state=" + StateManager.Instance.CurrentGameState + " inv=" + PartyManager.Instance.InventoryItems.Count + " gold=" + GuildManager.Instance.Gold);
    }
}
