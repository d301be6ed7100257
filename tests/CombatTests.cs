using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IronOath.Start;
using UnityEngine;
using Xunit;
using static Fight;

// Combat (jobs B1 to B6) through the Player: a new campaign that plays the prologue reaches its dungeon; the party
// enters the level's combat tile (the Outlaws encounter the level puts there); the deployment panel's StartCombat
// button begins the fight; then the turns as a player plays them: clicks on the grid's cells (Hexagon#n) to move and
// attack (the blow's damage is checked in CombatEndTests' B10), the skill bar's slots (Ability<n>) and their hotkeys
// (1 to 0), while the enemies' AI plays theirs.
public class CombatTests
{
    [Fact]
    public void B1_B2_B5_TheCombatTileStartsTheFightTurnsGoBySpeedAndBuffsRunOut()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(skipPrologue: false);
        UnityHost.Run(200);
        Game.WalkToTheCart();
        // the time meter's Enemy Reinforcements ("encounters are larger")
        TioDungeons.Instance.MapManager.DungeonTime.ActiveTimeMods.Add(new TimePartyModifierCached { ModEnum = TimePartyModEnum.ENEMY_REINFORCEMENTS });
        string log = Game.Logged(() =>
        {
            Program.Handle("/click MapTileNormal(Clone)#3");
            Assert.True(UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Deployment, 1500));
        });
        Assert.DoesNotContain("Exception", log);   // the HUD's panels fade in as their prefabs let them

        // B1: the encounter's enemies on the grid, the party on its other side, no ambush (so a deployment)
        Assert.True(Engine.IsCombatActive);
        Assert.False(Engine.Ambushed);
        List<BaseEnemy> enemies = Engine.GetEnemies();
        Assert.Equal(Engine.CurrentCombatEncounter.mEnemies.Count, enemies.Count);
        Assert.Equal(5, enemies.Count);   // the level's three outlaws filled up to an easy dungeon's four, and one more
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

        // each party member guards (raising a one-round Defense Up), the enemies play theirs: the round ends
        while (Engine.NumRounds == 0 && WaitForPartyTurn())
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            PassTurn(member);
            Assert.True(member.HasBuff("DefenseUp"));
        }
        Assert.Equal(1, Engine.NumRounds);

        // B5: the Defense Up from round 0 runs out as its owner's next turn ends (guarding again keeps the older of
        // two equal buffs)
        Assert.True(WaitForPartyTurn());
        BaseClass next = Engine.GetCurrentCharactersTurn();
        Assert.True(next.HasBuff("DefenseUp"));
        PassTurn(next);
        Assert.False(next.HasBuff("DefenseUp"));

        // B2: the turn order bar's slots slide to their places in it, the first at its left end
        Assert.True(WaitForPartyTurn());
        UnityHost.Run(50);
        BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        float x = -TurnOrderUI.NUM_VISIBLE * TurnOrderUI.SIZE * 0.5f;
        foreach (TurnOrderSlotUI slot in (List<TurnOrderSlotUI>)typeof(TurnOrderUI).GetField("TurnOrderObjectList", hidden).GetValue(Engine.TurnOrderUI))
        {
            Assert.Equal(x, ((RectTransform)typeof(TurnOrderSlotUI).GetField("Rect", hidden).GetValue(slot)).anchoredPosition.x);
            x += slot.Character != null ? TurnOrderUI.SIZE : TurnOrderUI.DIV_SIZE;
        }
    }

    [Fact]
    public void B3_B6_MoveUndoAndTheEnemiesTurns()
    {
        if (Isolated.Run()) return;
        Start();
        List<BaseEnemy> enemies = Engine.GetEnemies();
        bool moved = false, undone = false;
        int enemyTurns = 0;
        EventManager.Instance.OnStartCombatTurnEvent += c => { if (c != null && !c.IsGoodGuy) enemyTurns++; };
        // B6: an enemy that begins its turn beside a member, with movement left, ends it on that cell
        Cell beside = null;
        var stayed = new List<bool>();
        EventManager.Instance.OnStartCombatTurnEvent += c => beside = c != null && !c.IsGoodGuy && c.MovementPoints > 0 && c.StageObject.Cell.GetValidCellNeighbours().Any(n => n.Unit != null && n.Unit.CharacterClass.IsGoodGuy) ? c.StageObject.Cell : null;
        EventManager.Instance.AddEndOfTurnCombatListener(c => { if (beside != null) stayed.Add(c.StageObject.Cell == beside); beside = null; });

        for (int turn = 0; turn < 20 && WaitForPartyTurn() && !(moved && enemyTurns > 0 && stayed.Count > 0); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            if (!moved)
            {
                // B3: a click on a cell out of reach moves nobody; one in reach walks there; Undo Movement puts the
                // member back
                Cell start = member.StageObject.Cell;
                int reach = member.MovementPoints;
                Cell enemyCell = enemies.First(e => e.IsAlive).StageObject.Cell;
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
            }
            else Toward(member, enemies.Where(e => e.IsAlive).OrderBy(e => e.StageObject.Cell.GetDistance(member.StageObject.Cell)).First().StageObject.Cell);
            if (Engine.GetCurrentCharactersTurn() == member) PassTurn(member);
        }
        Assert.True(moved && undone, "move and undo");
        Assert.True(stayed.Count > 0 && stayed.All(s => s), "stayed beside a member: " + string.Join(", ", stayed));
        // B6: the enemies took turns of their own between the party's
        Assert.True(enemyTurns > 0);
    }

    // B4: each class skill comes from its own config, so each slot queues its own skill, with its
    // range and its uses (six, the config's default). The prologue's Stormcaller has Arc Lightning and Conduit, its
    // Guardian Dawn and Safeguard (slots 1 and 2, hotkeys 2 and 3).
    [Fact]
    public void B4_EachSlotQueuesItsOwnSkillWithItsRangeAndItsUses()
    {
        if (Isolated.Run()) return;
        Start();
        bool stormcaller = false, usedUp = false;
        for (int turn = 0; turn < 40 && WaitForPartyTurn() && !(stormcaller && usedUp); turn++)
        {
            PlayerBaseClass member = (PlayerBaseClass)Engine.GetCurrentCharactersTurn();
            if (member is Stormcaller && !stormcaller)
            {
                // Arc Lightning reaches 5 cells: an enemy farther off is refused; Conduit has a slot of its own
                Program.Handle("/key 2");
                BaseSkill arc = Queued();
                Assert.Equal(("ArcLightning", "Arc Lightning", 5), (arc.IdName, arc.Name, arc.Range));
                Assert.NotEmpty(Targets());
                Assert.All(Targets(), c => Assert.True(c.GetDistance(member.StageObject.Cell) <= 5));
                BaseEnemy far = Engine.GetEnemies().First(e => e.StageObject.Cell.GetDistance(member.StageObject.Cell) > 5);
                float hp = Hp(far);
                ClickCell(far.StageObject.Cell);
                UnityHost.Run(50);
                Assert.Same(arc, Queued());
                Assert.Same(member, Engine.GetCurrentCharactersTurn());
                Assert.Equal(hp, Hp(far));
                Program.Handle("/key 3");
                Assert.Equal(("Conduit", "Conduit"), (Queued().IdName, Queued().Name));
                stormcaller = true;
            }
            else if (member is Guardian)
            {
                // Dawn heals the Guardian or an ally next to him (range 1); each use spends one of its six; used up,
                // its slot queues nothing
                PlayerSkill dawn = (PlayerSkill)member.GetCombatActiveSkills()[1];
                int uses = dawn.UsesRemaining;
                Program.Handle("/key 2");
                if (uses == 0)
                {
                    Assert.Null(Queued());
                    Assert.Equal("No uses remaining", dawn.ExtraToolTipInfo);
                    usedUp = true;
                    PassTurn(member);
                    continue;
                }
                Assert.Same(dawn, Queued());
                Assert.Equal(("Dawn", "Dawn", 1), (dawn.IdName, dawn.Name, dawn.Range));
                Assert.Contains(member.StageObject.Cell, Targets());
                Assert.All(Targets(), c => Assert.True(c.GetDistance(member.StageObject.Cell) <= 1));
                if (uses == 6)
                {
                    Program.Handle("/key 3");
                    Assert.Equal(("Safeguard", "Safeguard"), (Queued().IdName, Queued().Name));
                    Program.Handle("/key 2");
                }
                ClickCell(member.StageObject.Cell);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 600));
                Assert.Equal(uses - 1, dawn.UsesRemaining);
                continue;
            }
            PassTurn(member);
        }
        Assert.True(stormcaller, "the Stormcaller's slots");
        Assert.True(usedUp, "Dawn used up");
    }

    // the skill bar's hotkeys act while a member chooses an action; on an enemy's turn they do nothing
    [Fact]
    public void B4_HotkeysActOnAMembersTurnAndNotOnAnEnemys()
    {
        if (Isolated.Run()) return;
        Start();
        Assert.True(WaitForPartyTurn());
        BaseClass member = Engine.GetCurrentCharactersTurn();
        Program.Handle("/key 0");   // Guard: the member braces and the turn passes
        Assert.True(member.HasBuff("DefenseUp"));
        Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 600));

        // every enemy has a Guard, Move, Flee... of its own: none of the keys reaches them
        Assert.True(UnityHost.RunUntil(() => !Engine.GetCurrentCharactersTurn().IsGoodGuy, 1500));
        BaseClass enemy = Engine.GetCurrentCharactersTurn();
        foreach (string key in new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" })
        {
            Program.Handle("/key " + key);
            Assert.Null(Queued());
            Assert.NotEqual("CellGridStateUnitSelected", GridState);
            Assert.Same(enemy, Engine.GetCurrentCharactersTurn());
        }
        Assert.False(enemy.HasBuff("DefenseUp"));
        Assert.True(Engine.IsCombatActive);
    }

    // every skill of the four classes a new campaign hires (Pyrolancer, Guardian, Stormcaller,
    // Pugilist: six each) is cast in the prologue's fight, and casting each logs no exception; Arc Lightning's strike
    // takes the HP the combat log reports. Each member has all six unlocked, four on the skill bar (as the Abilities
    // tab's unlock and toggle set them), those not yet cast first; a member with none in reach walks toward the
    // nearest enemy. The console's addEnemy keeps the fight going with Death Lords (who summon skeletons); the
    // campaign's Custom difficulty (enemies' health 250%, their attack 25%) keeps the party from winning or falling
    // before all are cast, whatever the rolls.
    [Fact]
    public void B4_EveryClassSkillOfTheStartingClassesIsCastWithoutAnException()
    {
        if (Isolated.Run()) return;
        Game.StartPrologueFight(true, new[] { "/click Custom" }.Concat(Enumerable.Repeat("/click EnemyHealth/Right", 5)).Concat(Enumerable.Repeat("/click EnemyAttackPower/Left", 3)).ToArray());
        var cast = new HashSet<string>();
        void Loadout(PlayerBaseClass m)
        {
            var skills = m.GetPlayerSkills().OrderBy(s => cast.Contains(s.IdName)).ToList();
            for (int i = 0; i < skills.Count; i++) (skills[i].IsUnlocked, skills[i].IsBeingUsedForCombat) = (true, i < 4);
        }
        var party = PartyManager.Instance.GetCurrentAliveParty().Cast<PlayerBaseClass>().ToList();
        party.ForEach(Loadout);
        // upgrades as the upgrade screen sets them: Infernal Pillar without its 0,0 (no falloff), Cyclone with its 3,0 (an overshield)
        var skills = party.SelectMany(m => m.GetPlayerSkills()).ToDictionary(s => s.IdName);
        skills["InfernalPillar"].UpgradeData.GetUpgrade(0, 0).IsUnlocked = false;
        skills["Cyclone"].UpgradeData.GetUpgrade(3, 0).IsUnlocked = true;
        Program.Handle("/click StartCombat");
        int round = 0, added = 0;
        for (int turn = 0; turn < 150 && cast.Count < 24 && WaitForPartyTurn(); turn++)
        {
            if (Engine.NumRounds != round) (round, added) = (Engine.NumRounds, 0);
            if (Engine.GetEnemies().Count + added < 6 && added++ < 2) Program.Handle("addEnemy DeathLord");   // two a round at most
            var member = (PlayerBaseClass)Engine.GetCurrentCharactersTurn();
            string skill = CastNew(member, cast);
            if (skill == null && Engine.GetCurrentCharactersTurn() == member)
            {
                Toward(member, Engine.GetEnemies().OrderBy(e => e.StageObject.Cell.GetDistance(member.StageObject.Cell)).First().StageObject.Cell);
                if (Engine.GetCurrentCharactersTurn() == member) skill = CastNew(member, cast);
            }
            if (skill != null) { cast.Add(skill); Loadout(member); }
            else if (Engine.GetCurrentCharactersTurn() == member) Program.Handle("/key 0");   // Guard
            UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member || !Engine.IsCombatActive, 600);   // (a channel's end may give him the next turn)
        }
        Assert.Equal(party.SelectMany(m => m.GetPlayerSkills()).Select(s => s.IdName).OrderBy(n => n), cast.OrderBy(n => n));
    }

    // the first class skill on the member's bar not yet cast that has a target (an enemy, or an ally for an ally's
    // skill, or an empty cell for one that takes it, not one holding a Return to Cinder trap: Fists of Fury's dash onto
    // it springs it, its blast throws him aside and stops his flurry, and the game's code then never ends his turn;
    // the second cell of a two-cell skill is its first marked one; Cyclone's at the end of an empty line, Infernal
    // Pillar's two cells off past an empty one), cast, logging no exception: its name. Arc Lightning's target loses the
    // HP the log reports (or dodged).
    static string CastNew(PlayerBaseClass member, HashSet<string> cast)
    {
        List<BaseSkill> bar = member.GetCombatActiveSkills();
        for (int i = 1; i <= 4; i++)
        {
            if (!(bar[i] is PlayerSkill s) || cast.Contains(s.IdName)) continue;
            Program.Handle("/click Ability" + i);
            Cell at = member.StageObject.Cell;
            Cell target = Queued() == null ? null : s.ForUseOnAlly ? Targets().FirstOrDefault(c => c.Unit != null)
                : s.CanOnlyTargetEmptyCell ? Targets().FirstOrDefault(c => !c.IsTaken && !c.ContainsTurnEndingTrap
                    && (s.IdName != "Cyclone" || !Engine.CellGrid.Cells.Any(m => m.IsTaken && m != at && m.GetDistance(c) + m.GetDistance(at) == c.GetDistance(at))))
                : Targets().FirstOrDefault(c => c.Unit != null && !c.Unit.CharacterClass.IsGoodGuy && (s.IdName != "InfernalPillar"
                    || c.GetDistance(at) == 2 && Engine.CellGrid.Cells.Where(m => m.GetDistance(c) == 1 && m.GetDistance(at) == 1).All(m => !m.IsTaken)));
            if (target == null)
            {
                if (Queued() != null) Program.Handle("/click Ability" + bar.FindIndex(x => x is MoveSkill));   // back to moving
                UnityHost.Run(2);   // (the cells take clicks a frame later)
                continue;
            }
            BaseClass enemy = target.Unit?.CharacterClass;
            float hp = enemy == null ? 0 : Hp(enemy);
            string log = Game.Logged(() =>
            {
                if (s.IdName == "InfernalPillar") s.ShowDamagePreview(target);   // as a hover over the cell shows it
                ClickCell(target);
                UnityHost.Run(5);
                if (Queued() != null) ClickCell(Targets()[0]);
                UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member || !Engine.IsCombatActive, 600);
                UnityHost.Run(s.IdName == "InfernalPillar" ? 150 : 20);   // (the pillar's blasts land after the turn passes)
            });
            if (s.IdName == "Cyclone")   // down an empty line, its 3,0 shields the Stormcaller and the turn passes
                Assert.True(Engine.GetCurrentCharactersTurn() != member && member.HasBuff(ResistType.OVERSHIELD), "Cyclone's overshield");
            Assert.DoesNotContain("Exception", log);
            if (s.IdName == "ArcLightning") HpFellAsLogged(log, member, enemy, hp);
            if (s.IdName == "InfernalPillar")   // past an empty cell, its target takes the damage the preview showed
            {
                float preview = float.Parse(Regex.Match(log, @"Damage Preview Amount = ([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
                Assert.Equal(Math.Round(preview).ToString(), Regex.Match(log, " attacks " + Regex.Escape(enemy.CharacterInfo.FirstLastName) + @" for (\d+) ").Groups[1].Value);
            }
            return s.IdName;
        }
        return null;
    }

    // Fists of Fury takes two cells. The Pugilist's /key 2 (once he has walked up to where an empty
    // cell beside him has an enemy next to it): the first click, on that cell, spends nothing and marks the enemies
    // next to it; a click on an unmarked cell is refused; the click on a marked enemy dashes him to the first cell and
    // strikes it.
    [Fact]
    public void B4_FistsOfFuryTakesACellThenAnEnemyBesideIt()
    {
        if (Isolated.Run()) return;
        Start();
        for (int turn = 0; turn < 30 && WaitForPartyTurn(); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            if (member is Pugilist)
            {
                Program.Handle("/key 2");
                if (Queued() == null)
                {
                    Toward(member, Engine.GetEnemies().OrderBy(e => e.StageObject.Cell.GetDistance(member.StageObject.Cell)).First().StageObject.Cell);
                    if (Engine.GetCurrentCharactersTurn() == member) Program.Handle("/key 2");
                }
            }
            if (!(Queued() is PlayerSkill fury))
            {
                if (Engine.GetCurrentCharactersTurn() == member) PassTurn(member);
                continue;
            }
            Assert.Equal("FistsOfFury", fury.IdName);
            int uses = fury.UsesRemaining;
            Cell start = member.StageObject.Cell, first = Targets()[0];
            ClickCell(first);
            UnityHost.Run(50);
            Assert.Same(fury, Queued());
            Assert.Same(first, fury.FirstCell);
            Assert.Equal((uses, start), (fury.UsesRemaining, member.StageObject.Cell));
            Assert.NotEmpty(Targets());
            Assert.All(Targets(), c => Assert.True(c.GetDistance(first) == 1 && !c.Unit.CharacterClass.IsGoodGuy));

            Cell unmarked = Engine.CellGrid.Cells.First(c => c.ValidHexInCombat && !c.IsTaken && c != first);
            ClickCell(unmarked);
            UnityHost.Run(50);
            Assert.Same(fury, Queued());
            Assert.Equal((uses, start), (fury.UsesRemaining, member.StageObject.Cell));

            BaseClass enemy = Targets()[0].Unit.CharacterClass;
            float hp = Hp(enemy), own = Hp(member);
            string log = Game.Logged(() =>
            {
                ClickCell(enemy.StageObject.Cell);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member || !Engine.IsCombatActive, 1000));
            });
            Assert.Same(first, member.StageObject.Cell);
            Assert.Equal(uses - 1, fury.UsesRemaining);
            Assert.Contains("[Combat] " + member.CharacterInfo.FirstLastName + " attacks " + enemy.CharacterInfo.FirstLastName + " for ", log);
            Assert.True(Hp(enemy) < hp);
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(own, Hp(member));
            Assert.False(member.HasDebuff(ResistType.STAGGERED));
            return;
        }
        Assert.Fail("the Pugilist's Fists of Fury");
    }
}

// What the combat tests share: the prologue's fight begun, the grid's state and cells as the Player names them,
// turns waited for and passed.
static class Fight
{
    public static CombatEngineTIO Engine => CombatEngineTIO.Instance;
    public static string GridState => Engine.CellGrid.GetNameOfCellGridState();
    public static float Hp(BaseClass c) => c.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;

    // the prologue's fight, its deployment ended by the panel's Start button
    public static void Start(bool debugConsole = false)
    {
        Game.StartPrologueFight(debugConsole);
        Program.Handle("/click StartCombat");
        Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);
    }

    public static T StateField<T>(string name) =>
        (T)Engine.CellGrid.CellGridState.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine.CellGrid.CellGridState);

    // the skill a slot queued (the grid waits for its target), or null
    public static BaseSkill Queued() => Engine.CellGrid.CellGridState is CellGridStateAbilitySelected ? StateField<BaseSkill>("_skill") : null;
    public static List<Cell> Targets() => StateField<List<Cell>>("_targetableCells");

    // the grid's cells as the Player names them: Hexagon#n, n from 1 in tree order
    public static string CellName(Cell cell) =>
        "Hexagon#" + (UnityHost.AllGameObjects().Where(g => g.activeInHierarchy && g.name == "Hexagon").ToList().IndexOf(cell.gameObject) + 1);

    public static void ClickCell(Cell cell) => Program.Handle("/click " + CellName(cell));

    // a party member's turn with the grid waiting for the player (its cells take clicks a frame after it begins)
    public static bool WaitForPartyTurn()
    {
        bool turn = UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected" && Engine.GetCurrentCharactersTurn().IsGoodGuy || !Engine.IsCombatActive, 3000);
        UnityHost.Run(2);
        return turn && Engine.IsCombatActive;
    }

    // `target`'s HP fell from `before` by the damage the log reports `member` dealt it (the log rounds it; HP stops at
    // 0), or a miss was rolled
    public static void HpFellAsLogged(string log, BaseClass member, BaseClass target, float before)
    {
        Match hit = Regex.Match(log, Regex.Escape("[Combat] " + member.CharacterInfo.FirstLastName + " attacks " + target.CharacterInfo.FirstLastName + " for ") + @"(\d+) ");
        if (hit.Success)
        {
            float dealt = Math.Min(before, int.Parse(hit.Groups[1].Value)), fell = before - Hp(target);
            Assert.True(fell > 0 && Math.Abs(fell - dealt) <= 1, "fell " + fell + ", logged " + dealt);
        }
        else
        {
            Match roll = Regex.Match(log, @"Chance To Block/Dodge : we rolled : ([\d.]+), needed to roll above ([\d.]+)");
            Assert.True(roll.Success && float.Parse(roll.Groups[1].Value, CultureInfo.InvariantCulture) > float.Parse(roll.Groups[2].Value, CultureInfo.InvariantCulture), log);
            Assert.Equal(before, Hp(target));
        }
    }

    // a walk to `goal`, or to the cell in reach nearest it
    public static void Toward(BaseClass member, Cell goal)
    {
        List<Cell> paths = StateField<List<Cell>>("_pathsInRange");
        Cell to = paths.Contains(goal) && !goal.IsTaken ? goal : paths.Where(c => !c.IsTaken).OrderBy(c => c.GetDistance(goal)).FirstOrDefault();
        if (to == null || to.GetDistance(goal) >= member.StageObject.Cell.GetDistance(goal)) return;
        ClickCell(to);
        UnityHost.Run(5);
        Assert.True(UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected" || Engine.GetCurrentCharactersTurn() != member, 600));
    }

    // the Guard slot: the member guards and the turn passes
    public static void PassTurn(BaseClass member)
    {
        Program.Handle("/click Ability" + ((PlayerBaseClass)member).GetCombatActiveSkills().FindIndex(s => s is GuardSkill));
        Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member || !Engine.IsCombatActive, 600));
    }

}
