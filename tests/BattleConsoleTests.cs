using System.Linq;
using IronOath.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The debug console's startBattle typed on the world map (jobs C8, B1): the preparation screen, a one-tile regional
// dungeon whose tileset comes from the nearest road node, and its debug event (SE.DEBUG_BATTLE) that puts the named
// encounter group on the hex grid; the deployment panel starts the fight. The undead, whose enemy classes are named
// apart from their ids (SkeletonEnemy is the Skeleton), come on as the stage objects loaded by their ids; the
// console's addEnemy brings in more in a fight.
public class BattleConsoleTests
{
    [Fact]
    public void StartBattleFromTheWorldMapPutsTheGroupOnTheGrid()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(debugConsole: true);

        // without the group's name the command fails and the company stays on the world map
        Game.Do("startBattle", "/wait 30");
        // A failed console command is logged as a line starting with this prefix, and the game
        // state must not have moved on.
        Assert.Contains(ConsoleLog.Instance.Lines, l => l.StartsWith("Command startBattle failed"));
        Assert.Equal(GameState.PlayerControl, StateManager.Instance.CurrentGameState);

        // with it: the party is picked on the preparation screen, then the dungeon and its event lead to the fight
        Game.Do("startBattle Undead", "/wait 30");
        Assert.NotNull(Program.FindActive("PrepareForDungeonScreen(Clone)"));
        // Each click picks one party card, so two clicks give the two members that the party count
        // below expects.
        Game.Do("/click PartySelectCard(Clone)", "/click PartySelectCard(Clone)", "/click Continue");
        Assert.True(UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Deployment, 1500));
        Assert.Equal("Dungeon", SceneManager.GetActiveScene().name);
        Assert.Equal(TileSetType.plains, TioDungeons.Instance.GetCurrentTileSettingsDetails().Type);   // the road node's grassland

        var enemies = CombatEngineTIO.Instance.GetEnemies();
        Assert.True(enemies.Count >= 3);   // the Undead encounter's two skeletons and archer; the difficulty adjusting may add more
        Assert.All(enemies, e => Assert.Contains(((BaseEnemyStageObject)e.StageObject).EnemyId, new[] { EnemyIds.Skeleton, EnemyIds.SkeletonArcher }));
        // ClassName must carry the enemy id (Skeleton), not the name of the enemy's class such as
        // SkeletonEnemy.
        Assert.All(enemies, e => Assert.Equal(((BaseEnemyStageObject)e.StageObject).EnemyId.ToString(), e.ClassName));
        // Being listed as an enemy is not enough: each one must stand on a hex that is valid in
        // combat.
        Assert.All(enemies, e => Assert.True(e.StageObject.Cell != null && e.StageObject.Cell.ValidHexInCombat));
        Assert.Equal(2, PartyManager.Instance.GetCurrentParty().Count);
        Assert.All(PartyManager.Instance.GetCurrentParty(), m => Assert.NotNull(m.StageObject.Cell));

        // the deployment panel's button begins the fight
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("StartCombat") != null, 500));
        Game.Do("/click StartCombat");
        Assert.True(UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Combat, 500));

        // the group's boss encounter is for a quest's boss event (startBattle takes a regular one): its Death Lord and
        // Soul Conjurer come in by the console's addEnemy, at the next round, with their stat boxes, and take turns
        Game.Do("addEnemy DeathLord", "addEnemy SoulConjurer");
        // Collects the enemy classes that begin a turn. The handler is attached after addEnemy and
        // before any turn passes, so only turns from here on count.
        var acted = new System.Collections.Generic.HashSet<string>();
        EventManager.Instance.OnStartCombatTurnEvent += c => { if (c != null && !c.IsGoodGuy) acted.Add(c.ClassName); };
        string log = Game.Logged(() =>
        {
            // At most 12 passes. The loop stops early once both bosses have acted, or when
            // WaitForPartyTurn returns false.
            for (int turn = 0; turn < 12 && !(acted.Contains("DeathLord") && acted.Contains("SoulConjurer")) && Fight.WaitForPartyTurn(); turn++)
                Fight.PassTurn(CombatEngineTIO.Instance.GetCurrentCharactersTurn());
        });
        // Game.Logged collects what was logged during the turns, so an exception that is only
        // logged still fails the test.
        Assert.DoesNotContain("Exception", log);
        Assert.Contains("DeathLord", acted);
        Assert.Contains("SoulConjurer", acted);
        Assert.Contains("DeathLord", Game.Texts("EnemyStats(Clone)/CharacterName"));
    }

    // a boss event on a dungeon's floor (the prologue's outlaw chief, run by the console where the party stands): its
    // boss encounter comes on the room's stage, where the party is brought up by the event, and the deployment follows
    [Fact]
    public void TheProloguesOutlawChiefBringsHisBossEncounterToTheDeployment()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(debugConsole: true, skipPrologue: false);
        Game.Do("/wait 200", "runEvent SE.PrologueOutlawChief");
        Assert.True(UnityHost.RunUntil(() => Program.FindActive("TextChoice0") != null, 1500));
        string log = Game.Logged(() =>
        {
            // The first choice of the chief's event leads to the fight. It runs inside Logged so
            // that exceptions during the event and the deployment are caught.
            Game.Do("/click TextChoice0");
            UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.Deployment, 1500);
        });
        Assert.DoesNotContain("Exception", log);
        // The RunUntil result is checked here, after the log check, so a logged exception fails
        // the test before a missed deployment does.
        Assert.Equal(GameState.Deployment, StateManager.Instance.CurrentGameState);
        Assert.NotEmpty(CombatEngineTIO.Instance.GetEnemies());
    }
}
