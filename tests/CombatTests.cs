using System;
using System.IO;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class CombatTests
{
    readonly ITestOutputHelper output;
    public CombatTests(ITestOutputHelper o) { output = o; }

    static void BootToPrologueDungeon()
    {
        //UnityHost.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "ironoath-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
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
        var hb = TioInputManager.Instance.HintBar;
        output.WriteLine("bar " + hb.name + " active=" + hb.gameObject.activeInHierarchy + " parent=" + hb.transform.parent?.name);
        TioInputManager.Instance.ShowHintBar(false);
        output.WriteLine("bar " + hb.name + " active=" + hb.gameObject.activeInHierarchy + " self=" + hb.gameObject.activeSelf);
        TioDungeons.Instance.ShowParty();
        UnityHost.Run(600);
        Program.Handle("/click StartCombat");
        var ce0 = CombatEngineTIO.Instance;
        for (int k = 0; k < 6; k++)
        {
            UnityHost.RunUntil(() => ce0.CellGrid.GetNameOfCellGridState() == "CellGridStateUnitSelected", 3000);
            var cur = ce0.GetCurrentCharactersTurn();
            var st = ce0.CellGrid.CellGridState;
            output.WriteLine("turn " + cur?.GetType().Name + " state " + ce0.CellGrid.GetNameOfCellGridState() + " round " + ce0.GetType().GetField("mNumRounds", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ce0) + " hp " + string.Join(",", ce0.GetEnemies().Select(e => e.GetType().Name + ":" + e.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue)));
            if (ce0.CellGrid.GetNameOfCellGridState() != "CellGridStateUnitSelected") break;
            var inRange = (System.Collections.Generic.List<Cell>)st.GetType().GetField("_pathsInRange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(st);
            var hexes = UnityHost.AllGameObjects().Where(g => g.activeInHierarchy && g.name == "Hexagon").ToList();
            output.WriteLine(" at " + hexes.IndexOf(cur.StageObject.Cell.gameObject) + " inRange " + inRange.Count + " -> " + string.Join(" ", inRange.Take(8).Select(c => hexes.IndexOf(c.gameObject) + 1)));
            var target = inRange.LastOrDefault();
            if (target == null) break;
            Program.Handle("/click Hexagon#" + (hexes.IndexOf(target.gameObject) + 1));
            UnityHost.Run(200);
            output.WriteLine(" moved to " + hexes.IndexOf(cur.StageObject.Cell.gameObject) + " state " + ce0.CellGrid.GetNameOfCellGridState() + " pos " + cur.StageObject.transform.position + " cell " + cur.StageObject.Cell.transform.position + " moving " + cur.StageObject.isMoving + " ts " + Time.timeScale + " camanim " + CameraAnimManager.Instance.IsCombatCameraAnimating + " " + CameraAnimManager.Instance.GetIsAnimating() + " speed " + cur.StageObject.MovementSpeed);
            Program.Handle("/key Space");
            UnityHost.Run(200);
        }
        var mm = TioDungeons.Instance.MapManager;
        output.WriteLine("camanim=" + mm.IsCamAnimating + " fadedout=" + Loader.Instance.IsScreenFadedOut + " prefab=" + mm.CurrentTile.TileObject.tilePrefabName + " entrance=" + mm.CurrentTile.TileObject.isEntrance);
        var ce = CombatEngineTIO.Instance;
        output.WriteLine("active=" + ce.IsCombatActive + " enemies=" + ce.GetEnemies().Count + " cells=" + ce.CellGrid.Cells.Count);
        foreach (var g in UnityHost.ScreenTexts()) output.WriteLine(g.path + ": " + g.text);
    }
}
