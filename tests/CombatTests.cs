using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IronOath.Start;
using UnityEngine;
using Xunit;

// Combat (jobs B1 to B6) through the Player: a new campaign that plays the prologue reaches its dungeon; the party
// enters the level's combat tile (the Outlaws encounter the level puts there); the deployment panel's StartCombat
// button begins the fight; then the turns as a player plays them: clicks on the grid's cells (Hexagon#n) to move and
// attack, the skill bar's slots (Ability<n>) for Guard and Undo Movement, while the enemies' AI plays theirs.
public class CombatTests
{
    static CombatEngineTIO Engine => CombatEngineTIO.Instance;
    static string GridState => Engine.CellGrid.GetNameOfCellGridState();
    static float Hp(BaseClass c) => c.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;

    // the grid's cells as the Player names them: Hexagon#n, n from 1 in tree order
    static string CellName(Cell cell) =>
        "Hexagon#" + (UnityHost.AllGameObjects().Where(g => g.activeInHierarchy && g.name == "Hexagon").ToList().IndexOf(cell.gameObject) + 1);

    static T StateField<T>(string name) =>
        (T)Engine.CellGrid.CellGridState.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine.CellGrid.CellGridState);

    static void ClickCell(Cell cell)
    {
        Program.Handle("/click " + CellName(cell));
        if (cell.transform.position != Engine.GetCurrentCharactersTurn().StageObject.transform.position && GridState == "CellGridStateUnitSelected")
            Program.Handle("/click " + CellName(cell));   // the cells take clicks again a frame after the turn began
    }

    // a party member's turn with the grid waiting for the player
    static bool WaitForPartyTurn() =>
        UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected" && Engine.GetCurrentCharactersTurn().IsGoodGuy || !Engine.IsCombatActive, 3000)
        && Engine.IsCombatActive;

    static bool Guard(BaseClass member)
    {
        int slot = ((PlayerBaseClass)member).GetCombatActiveSkills().FindIndex(s => s is GuardSkill);
        Program.Handle("/click Ability" + slot);
        bool raised = member.HasBuff("DefenseUp");   // put on as the skill is used
        Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 600));
        return raised;
    }

    [Fact]
    public void B1_B2_B5_TheCombatTileStartsTheFightTurnsGoBySpeedAndBuffsRunOut()
    {
        if (Isolated.Run()) return;
        Game.StartPrologueFight();

        // B1: the encounter's enemies on the grid, the party on its other side, no ambush (so a deployment)
        Assert.True(Engine.IsCombatActive);
        Assert.False(Engine.Ambushed);
        List<BaseEnemy> enemies = Engine.GetEnemies();
        Assert.Equal(Engine.CurrentCombatEncounter.mEnemies.Count, enemies.Count);
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        Assert.Equal(4, party.Count);
        foreach (BaseClass c in party.Concat(enemies))
            Assert.Same(c.StageObject, c.StageObject.Cell.Unit);
        float partyX = party.Average(c => c.StageObject.Cell.transform.position.x), enemyX = enemies.Average(c => c.StageObject.Cell.transform.position.x);
        Assert.True(Engine.StartCombatOnLeft ? partyX < enemyX : partyX > enemyX);
        Program.Handle("/click StartCombat");
        Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);

        // B2: the first round by speed, highest first, and the first in it has the turn
        List<TurnOrderCalculationObject> round = Engine.GetTurnOrder().TakeWhile(t => t.character != null).ToList();
        Assert.Equal(party.Count + enemies.Count, round.Count);
        for (int i = 1; i < round.Count; i++)
            Assert.True(round[i - 1].speedPool >= round[i].speedPool);
        Assert.Same(round[0].character, Engine.GetCurrentCharactersTurn());
        Assert.Equal(0, Engine.NumRounds);

        // each party member guards, the enemies play theirs: the round ends and the next begins
        while (Engine.NumRounds == 0 && WaitForPartyTurn())
            Guard(Engine.GetCurrentCharactersTurn());
        Assert.Equal(1, Engine.NumRounds);

        // B5: the one-round Defense Up from round 0 runs out as its owner's next turn ends (guarding again keeps the
        // older of two equal buffs)
        Assert.True(WaitForPartyTurn());
        BaseClass next = Engine.GetCurrentCharactersTurn();
        Assert.True(next.HasBuff("DefenseUp"));
        Guard(next);
        Assert.False(next.HasBuff("DefenseUp"));
    }

    [Fact]
    public void B3_B4_B5_B6_MoveUndoAttackGuardAndTheEnemiesTurns()
    {
        if (Isolated.Run()) return;
        Game.StartPrologueFight();
        Program.Handle("/click StartCombat");
        List<BaseEnemy> enemies = Engine.GetEnemies();
        float enemyHpBefore = enemies.Sum(Hp);
        bool moved = false, undone = false, attacked = false, guarded = false;
        int enemyTurns = 0;
        EventManager.Instance.OnStartCombatTurnEvent += c => { if (c != null && !c.IsGoodGuy) enemyTurns++; };

        for (int turn = 0; turn < 12 && WaitForPartyTurn() && !(attacked && guarded && enemyTurns > 0); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            List<Cell> attackable = StateField<List<Cell>>("AttackableCells");
            if (attackable.Count > 0 && !attacked)
            {
                // B4: a click on an enemy in reach uses the basic attack: it lands (or misses) and the turn passes
                BaseClass target = attackable[0].Unit.CharacterClass;
                float before = Hp(target);
                ClickCell(attackable[0]);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 1000));
                attacked = true;
                Assert.True(Hp(target) <= before);
                continue;
            }
            if (!moved)
            {
                // B3: a click on a cell in reach walks there; Undo Movement puts the member back
                Cell start = member.StageObject.Cell;
                int reach = member.MovementPoints;
                Cell enemyCell = enemies.First(e => e.IsAlive).StageObject.Cell;
                // a click on a cell out of reach moves nobody
                List<Cell> reachable = StateField<List<Cell>>("_allPathsInRange");
                Cell far = Engine.CellGrid.Cells.Where(c => !c.IsTaken && c.ValidHexInCombat && !reachable.Contains(c)).OrderBy(c => c.GetDistance(start)).First();
                ClickCell(far);
                UnityHost.Run(50);
                Assert.Same(start, member.StageObject.Cell);
                Assert.Equal("CellGridStateUnitSelected", GridState);
                Cell to = StateField<List<Cell>>("_pathsInRange").Where(c => !c.IsTaken).OrderBy(c => c.GetDistance(enemyCell)).First();
                ClickCell(to);
                Assert.True(UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected", 600));
                Assert.Same(to, member.StageObject.Cell);
                Assert.Equal(to.transform.position.x, member.StageObject.transform.position.x);
                Assert.True(start.GetDistance(to) <= reach);
                moved = true;
                int undo = ((PlayerBaseClass)member).GetCombatActiveSkills().FindIndex(s => s is UndoMoveSkill);
                Program.Handle("/click Ability" + undo);
                UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected", 600);
                undone = member.StageObject.Cell == start;
                continue;
            }
            // B5: Guard raises the member's defense (a one-round buff) and ends its turn
            Assert.True(Guard(member));
            guarded = true;
        }
        Assert.True(moved && undone, "move and undo");
        Assert.True(attacked, "attack");
        Assert.True(enemies.Sum(Hp) < enemyHpBefore || !enemies.All(e => e.IsAlive));
        Assert.True(guarded, "guard");
        // B6: the enemies took turns of their own between the party's
        Assert.True(enemyTurns > 0);
    }
}
