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
        var F = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        string St() => ce0.CellGrid.GetNameOfCellGridState();
        for (int k = 0; k < 12; k++)
        {
            UnityHost.RunUntil(() => St() == "CellGridStateUnitSelected" || !ce0.IsCombatActive, 3000);
            var cur = ce0.GetCurrentCharactersTurn();
            output.WriteLine("turn " + cur?.GetType().Name + " state " + St() + " round " + ce0.GetType().GetField("mNumRounds", F).GetValue(ce0) + " enemies " + string.Join(",", ce0.GetEnemies().Select(e => e.GetType().Name + ":" + e.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue)) + " party " + string.Join(",", PartyManager.Instance.GetCurrentAliveParty().Select(e => e.GetType().Name + ":" + e.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue)));
            if (St() != "CellGridStateUnitSelected") break;
            var st = ce0.CellGrid.CellGridState;
            var hexes = UnityHost.AllGameObjects().Where(g => g.activeInHierarchy && g.name == "Hexagon").ToList();
            var att = (System.Collections.Generic.List<Cell>)st.GetType().GetField("AttackableCells", F).GetValue(st);
            if (att.Count == 0)
            {
                var inRange = (System.Collections.Generic.List<Cell>)st.GetType().GetField("_pathsInRange", F).GetValue(st);
                var e0 = ce0.GetEnemies()[0].StageObject.Cell;
                var target = inRange.Where(c => !c.IsTaken).OrderBy(c => c.GetDistance(e0)).FirstOrDefault();
                if (target == null) break;
                Program.Handle("/click Hexagon#" + (hexes.IndexOf(target.gameObject) + 1));
                UnityHost.Run(5);
                Program.Handle("/click Hexagon#" + (hexes.IndexOf(target.gameObject) + 1));
                UnityHost.RunUntil(() => St() == "CellGridStateUnitSelected" || ce0.GetCurrentCharactersTurn() != cur, 1000);
                output.WriteLine(" moved to " + hexes.IndexOf(cur.StageObject.Cell.gameObject) + " state " + St() + " dist " + cur.StageObject.Cell.GetDistance(e0));
                if (ce0.GetCurrentCharactersTurn() != cur) continue;
                st = ce0.CellGrid.CellGridState;
                att = (System.Collections.Generic.List<Cell>)st.GetType().GetField("AttackableCells", F).GetValue(st);
            }
            output.WriteLine(" attackable " + att.Count);
            if (att.Count > 0)
            {
                Program.Handle("/click Hexagon#" + (hexes.IndexOf(att[0].gameObject) + 1));
                UnityHost.Run(5);
                Program.Handle("/click Hexagon#" + (hexes.IndexOf(att[0].gameObject) + 1));
                UnityHost.RunUntil(() => ce0.GetCurrentCharactersTurn() != cur, 1500);
                var inUse = (BaseSkill)typeof(SystemsManager).GetField("mCurrentlyInUseSkill", F).GetValue(SystemsManager.Instance);
                var anim = cur.StageObject.CharacterObject.GetComponent<Animator>();
                output.WriteLine(" inuse " + inUse?.IdName + " zoom " + CameraAnimManager.Instance.Effects.IsZooming + " paused " + inUse?.AnimationPaused + " anim " + (anim == null ? "null" : string.Join(",", ((System.Collections.Generic.HashSet<string>)typeof(Animator).GetField("triggers", F).GetValue(anim)))) + " handler " + (cur.StageObject.CharacterObject.GetComponent<CharacterAnimationHandler>() != null) + " obj " + cur.StageObject.CharacterObject.name + " events " + anim?.clipEvents.Count);
                output.WriteLine(" attacked, state " + St() + " next " + ce0.GetCurrentCharactersTurn()?.GetType().Name);
            }
            else
            {
                var skills = ((PlayerBaseClass)cur).GetCombatActiveSkills();
                output.WriteLine(" skills " + string.Join(",", skills.Select((x, i) => i + ":" + x.GetType().Name)));
                int w = skills.FindIndex(x => x is GuardSkill);
                var sui = Program.FindActive("Ability" + w).GetComponent<SkillUI>();
                output.WriteLine(" slot " + sui.Skill?.GetType().Name + " active " + sui.GetType().GetField("mActive", F).GetValue(sui) + " usable " + sui.GetType().GetField("mIsUsable", F).GetValue(sui) + " gs " + StateManager.Instance.CurrentGameState);
                Program.Handle("/click Ability" + w);
                UnityHost.RunUntil(() => ce0.GetCurrentCharactersTurn() != cur, 1500);
                output.WriteLine(" waited, state " + St() + " next " + ce0.GetCurrentCharactersTurn()?.GetType().Name);
            }
        }
        var mm = TioDungeons.Instance.MapManager;
        output.WriteLine("camanim=" + mm.IsCamAnimating + " fadedout=" + Loader.Instance.IsScreenFadedOut + " prefab=" + mm.CurrentTile.TileObject.tilePrefabName + " entrance=" + mm.CurrentTile.TileObject.isEntrance);
        var ce = CombatEngineTIO.Instance;
        output.WriteLine("active=" + ce.IsCombatActive + " enemies=" + ce.GetEnemies().Count + " cells=" + ce.CellGrid.Cells.Count);
        foreach (var g in UnityHost.ScreenTexts()) output.WriteLine(g.path + ": " + g.text);
    }
}
