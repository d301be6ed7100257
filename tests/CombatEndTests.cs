using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;

// Jobs B7 to B11 through the Player: the prologue's fight (the third room of its dungeon, reached by clicking the
// rooms as DungeonMapTests does) is started with the deployment's Start button; then injuries, knockdown and death
// (B7), a fire and a breakable obstacle on the grid (B8), fleeing by the Flee slot (B9), the end of the fight with
// its XP and loot (B10) and the HUD's stat boxes (B11). Hits, kills and cell events go through the game's own calls.
public class CombatEndTests
{
    static CombatEngineTIO Engine => CombatEngineTIO.Instance;

    static void StartThePrologueFight()
    {
        Game.StartPrologueFight(debugConsole: true);
        Program.Handle("/click StartCombat");   // ends the deployment
        UnityHost.Run(300);
        Assert.Equal(GameState.Combat, StateManager.Instance.CurrentGameState);
    }

    static void Hit(BaseClass target, float amount) =>
        target.TakeDamage(null, null, ResistType.SLASHING, amount, Engine.GetEnemies()[0], false, ignoresDefense: true);

    [Fact]
    public void B7_B8_B10_B11_AFightWithAKnockdownADeathFireAndAnObstacleIsWonForXpAndLoot()
    {
        if (Isolated.Run()) return;
        StartThePrologueFight();
        var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
        int enemies = Engine.GetEnemies().Count;

        // B11: a stat box per member (name, HP) and per enemy
        Assert.Equal(party.Select(c => c.CharacterInfo.FirstLastName).OrderBy(n => n), Game.Texts("TioPlayerStats(Clone)/CharacterName").OrderBy(n => n));
        Assert.Contains(party[0].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP).ToString(), Game.Texts("TioPlayerStats(Clone)/HpText"));
        Assert.Equal(enemies, Game.Texts("EnemyStats(Clone)/CharacterName").Count);

        // B8: fire on a member's cell burns him at the start of his turn; it goes out when the fight ends
        var waiting = party.Where(c => c != Engine.GetCurrentCharactersTurn()).ToList();   // not the one whose turn it is
        BaseClass burnt = waiting.First(c => !(c is Pyrolancer));   // a fire mage does not burn
        var others = waiting.Where(c => c != burnt).ToList();
        burnt.StageObject.Cell.ApplyFireToCell(HexDirection.LEFT, 3);
        Assert.Single(Engine.EffectedTiles);
        EventManager.Instance.TriggerOnStartCombatTurnEvent(burnt);
        Assert.True(burnt.HasDebuff(ResistType.BURN));

        // B8: a breakable obstacle holds a free cell until its health is gone
        MyHexagon free = Engine.CellGrid.Cells.OfType<MyHexagon>().First(c => c.ValidHexInCombat && !c.IsTaken);
        CombatGridObstacle crate = new GameObject("Crate").AddComponent<CombatGridObstacle>();
        crate.IsTargettable = true;
        crate.Health = 2;
        crate.SetHex(free);
        Assert.True(free.IsTaken && free.Obstacle == crate);
        crate.TakeDamage(1);
        Assert.Same(crate, free.Obstacle);
        crate.TakeDamage(1);
        Assert.Null(free.Obstacle);
        Assert.False(free.IsTaken);

        // B7: a hit to 0 HP knocks down, costs a bleed-out pip and injures; the HUD shows the pips
        BaseClass downed = others[0];
        Hit(downed, downed.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) + 1);
        UnityHost.Run(20);
        Assert.True(downed.IsKnockedDown && downed.IsAlive);
        Assert.Equal(downed.TotalBleedOutPips - 1, downed.CurrentBleedOutPips);
        Assert.NotEmpty(downed.GetInjuries());
        PlayerStatsUI box = Engine.GetPlayerStatsUI(downed);
        Assert.True(box.transform.Find("Status/BleedOut").gameObject.activeSelf);
        Assert.Equal(downed.CurrentBleedOutPips, Enumerable.Range(0, 6).Count(i => box.transform.Find("Status/BleedOut/Pip" + i + "/Filled").gameObject.activeSelf));

        // B7: with its last pip lost a member dies and leaves the turn order and the roster
        BaseClass dead = others[1];
        Hit(dead, dead.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) + 1);
        dead.CurrentBleedOutPips = 1;
        Hit(dead, 10);
        UnityHost.Run(100);
        Assert.False(dead.IsAlive);
        Assert.DoesNotContain(Engine.GetTurnOrder(), t => t.character == dead);
        Assert.DoesNotContain(dead, GuildManager.Instance.GetRoster());

        // B10: the enemies fall (as the debug key Z does) and the turn ends (F10): victory, XP and loot
        int gold = GuildManager.Instance.Gold;
        int worth = Engine.GetEnemies().Sum(e => e.GetXpWorth());
        float xp = burnt.GetXpToLevelPercent();
        foreach (BaseEnemy e in Engine.GetEnemies().ToList())
        {
            e.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
            e.DEBUG_ON_DEATH();
        }
        Program.Handle("/key F10");
        UnityHost.RunUntil(() => Program.FindActive("PostCombatScreen(Clone)") != null, 1500);
        UnityHost.Run(300);
        Assert.False(Engine.IsCombatActive);
        Assert.Equal(EndOfCombatReason.VICTORY, GuildManager.Instance.LastCombatEncounterResult);
        Assert.Empty(Engine.EffectedTiles);
        Assert.Equal(new[] { "Victory" }, Game.Texts("PostCombatScreen(Clone)/VictoryText"));
        Assert.Equal(3, Game.Texts("EndOfCombatPartyXPGet(Clone)/Name").Count);   // the three still standing
        Assert.Equal(new[] { "Each survivor gains " + worth * 4 / 3 + " XP." }, Game.Texts("PostCombatScreen(Clone)/DescriptionText"));   // shared as by four
        Assert.True(burnt.GetXpToLevelPercent() > xp);
        Assert.True(GuildManager.Instance.Gold > gold);   // the encounter's gold

        Program.Handle("/click Continue");
        UnityHost.Run(20);
        if (Program.FindByText("Yes") != null) Program.Handle("/click Yes");   // leave the rest of the loot
        UnityHost.Run(100);
        Assert.Null(Program.FindActive("PostCombatScreen(Clone)"));
        Assert.Equal(GameState.DungeonTileView, StateManager.Instance.CurrentGameState);
    }

    [Fact]
    public void B9_FleeingCostsSpiritAndEndsTheFightAsRun()
    {
        if (Isolated.Run()) return;
        StartThePrologueFight();
        var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
        float[] spirit = party.Select(c => (float)c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT)).ToArray();

        SkillUI flee = Object.FindObjectsOfType<SkillUI>().First(s => s.Skill != null && s.Skill.IdName == "Flee");
        Program.Handle("/click " + flee.name);
        UnityHost.RunUntil(() => Program.FindByText("Summary") != null, 600);
        Program.Handle("/click Ok");   // the summary of who got hurt running away
        UnityHost.Run(200);

        Assert.False(Engine.IsCombatActive);
        Assert.Equal(EndOfCombatReason.RUN, GuildManager.Instance.LastCombatEncounterResult);
        Assert.Contains(party, c => c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) < spirit[party.IndexOf(c)]);
    }

    [Fact]
    public void B7_InjuriesWorsenByTheirTiersAndTheWorstKills()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true, false);   // the debug console on, the prologue not skipped
        UnityHost.Run(200);
        BaseClass cut = PartyManager.Instance.GetCurrentAliveParty()[0], hit = PartyManager.Instance.GetCurrentAliveParty()[1];

        cut.ApplyInjuryToBodyPart(BodyPartLocationEnum.LeftArmLaceration, false);
        Assert.Equal("Left Arm Laceration", cut.GetInjuries().Single().InjuryLabel);
        cut.ApplyInjuryToBodyPart(BodyPartLocationEnum.LeftArmLaceration, false);   // an untreated cut festers
        Assert.Contains(cut.GetInjuries(), j => j.TypeEnum == BodyPartLocationEnum.LeftArmComplication && j.Description == "The cut has festered.");

        Program.Handle("setBleedOutPips two");   // a bad argument: the console reports the failure, nothing changes
        Assert.Equal(cut.TotalBleedOutPips, cut.CurrentBleedOutPips);
        Program.Handle("setBleedOutPips 2");
        Assert.Equal(2, cut.CurrentBleedOutPips);

        for (int i = 0; i < 3 && hit.IsAlive; i++)   // each blow to the skull is at least a tier worse; the last kills
            hit.ApplyInjuryToBodyPart(BodyPartLocationEnum.Skull, false);
        UnityHost.Run(50);
        Assert.False(hit.IsAlive);
        Assert.DoesNotContain(hit, GuildManager.Instance.GetRoster());
        Assert.Contains(UnityHost.ScreenTexts(), t => t.text.StartsWith(hit.CharacterInfo.FirstLastName + " has succumbed"));
    }
}
