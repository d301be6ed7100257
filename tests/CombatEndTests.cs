using System.Collections.Generic;
using System.Linq;
using IronOath.Start;
using UnityEngine;
using Xunit;
using static Fight;

// Jobs B7 to B11 through the Player, in the prologue's fight (see CombatTests): injuries, knockdown and death by the
// game's debug console (B7), the stage's water and crates (B8), fleeing by the Flee slot (B9), a fight played to
// its end for XP and loot (B10) with the HUD's stat boxes kept up to date (B11).
public class CombatEndTests
{
    [Fact]
    public void B7_TheConsoleInjuresKnocksDownAndBleedsOutAMemberWhoDiesAtHisTurn()
    {
        if (Isolated.Run()) return;
        Start(debugConsole: true);
        Assert.True(WaitForPartyTurn());

        // an injury to the first of the party
        BaseClass first = PartyManager.Instance.GetCurrentAliveParty(true, true)[0];
        Program.Handle("applyInjury");
        Assert.Contains(ConsoleLog.Instance.Lines, l => l.Contains("Injury applied"));
        Assert.Single(first.GetInjuries());

        // a member brought to 0 HP is down, not dead; his box shows the HP and his bleed-out pips
        IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();
        int index = Enumerable.Range(0, party.Count).First(i => party[i] != Engine.GetCurrentCharactersTurn());
        BaseClass downed = party[index];
        Program.Handle("setPartyHp " + index + " 0");
        Assert.True(downed.IsKnockedDown && downed.IsAlive);
        PlayerStatsUI box = Engine.GetPlayerStatsUI(downed);
        Assert.Equal("0", box.transform.Find("HpText").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.True(box.transform.Find("Status/BleedOut").gameObject.activeSelf);
        Assert.Equal(downed.CurrentBleedOutPips, Enumerable.Range(0, 6).Count(i => box.transform.Find("Status/BleedOut/Pip" + i + "/Filled").gameObject.activeSelf));
        Program.Handle("setBleedOutPips two");   // a bad argument: the console reports the failure, nothing changes
        Assert.Contains(ConsoleLog.Instance.Lines, l => l.StartsWith("Command setBleedOutPips failed"));
        Assert.Equal(downed.TotalBleedOutPips, downed.CurrentBleedOutPips);
        Program.Handle("setBleedOutPips 1");
        Assert.Equal(1, downed.CurrentBleedOutPips);

        // his turn comes while he is down: the last pip runs out and he dies, leaving the turn order and the roster
        for (int turn = 0; turn < 12 && downed.IsAlive; turn++)
        {
            UnityHost.RunUntil(() => !downed.IsAlive || GridState == "CellGridStateUnitSelected" && Engine.GetCurrentCharactersTurn().IsGoodGuy, 3000);
            if (downed.IsAlive) { UnityHost.Run(2); PassTurn(Engine.GetCurrentCharactersTurn()); }
        }
        UnityHost.Run(100);
        Assert.False(downed.IsAlive);
        Assert.DoesNotContain(Engine.GetTurnOrder(), t => t.character == downed);
        Assert.DoesNotContain(downed, GuildManager.Instance.GetRoster());
    }

    [Fact]
    public void B7_InjuriesWorsenByTheirTiersAndTheWorstKills()
    {
        if (Isolated.Run()) return;
        Game.NewCampaign(true, false);   // the debug console on, the prologue not skipped
        UnityHost.Run(200);
        BaseClass cut = PartyManager.Instance.GetCurrentAliveParty()[0], hit = PartyManager.Instance.GetCurrentAliveParty()[1];

        // the console's applyInjury picks the body part at random: the tiers of one part are applied as a hit would
        cut.ApplyInjuryToBodyPart(BodyPartLocationEnum.LeftArmLaceration, false);
        Assert.Equal("Left Arm Laceration", cut.GetInjuries().Single().InjuryLabel);
        cut.ApplyInjuryToBodyPart(BodyPartLocationEnum.LeftArmLaceration, false);   // an untreated cut festers
        Assert.Contains(cut.GetInjuries(), j => j.TypeEnum == BodyPartLocationEnum.LeftArmComplication && j.Description == "The cut has festered.");

        for (int i = 0; i < 3 && hit.IsAlive; i++)   // each blow to the skull is at least a tier worse; the last kills
            hit.ApplyInjuryToBodyPart(BodyPartLocationEnum.Skull, false);
        UnityHost.Run(50);
        Assert.False(hit.IsAlive);
        Assert.DoesNotContain(hit, GuildManager.Instance.GetRoster());
        Assert.Contains(UnityHost.ScreenTexts(), t => t.text.StartsWith(hit.CharacterInfo.FirstLastName + " has succumbed"));
    }

    // the stage's crates, water and tar pit (Player/CombatPrefabs.cs). Nobody walks through the
    // crates. The Stormcaller steps next to them with an enemy on the straight line beyond: they block the line (of
    // the 16 lines between the two cells' corners at least 15 cross the crates' hex), so his Arc Lightning can't reach
    // it; then his blow breaks them. The Pugilist steps into the tar pit and the Pyrolancer's Infernal Pillar, cast
    // over it, sets it ablaze: the Pugilist burns. The Guardian steps into the water and is Wet.
    [Fact]
    public void B8_CratesBlockTheWayAndTheLineUntilBrokenFireSetsTheTarAblazeWaterWets()
    {
        if (Isolated.Run()) return;
        Start();
        Cell water = Tile("Water"), pit = Tile("Tar Pit");
        MyHexagon crates = Engine.CombatObstacles.Single().Hex;
        Cell west = crates.GetCelInDirection(0).GetCelInDirection(0);   // two cells west of the crates: the enemies follow the party round them
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        BaseClass storm = party.Single(c => c is Stormcaller), guardian = party.Single(c => c is Guardian);
        BaseClass pugilist = party.Single(c => c is Pugilist), pyro = party.Single(c => c is Pyrolancer);
        bool blocked = false, burnt = false, wet = false;
        for (int turn = 0; turn < 40 && WaitForPartyTurn() && !(blocked && burnt && wet); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            List<Cell> paths = StateField<List<Cell>>("_pathsInRange");
            Assert.True(blocked || crates.IsTaken && !StateField<List<Cell>>("_allPathsInRange").Contains(crates));
            // a free cell next to the crates within the Stormcaller's reach, with an enemy on the line beyond them
            var line = member != storm || blocked ? default : (from d in Enumerable.Range(0, 6)
                let at = crates.GetCelInDirection((d + 3) % 6)
                where at != null && (at == member.StageObject.Cell || !at.IsTaken && paths.Contains(at))
                from k in Enumerable.Range(1, 4)
                let beyond = Enumerable.Range(0, k).Aggregate((Cell)crates, (c, _) => c?.GetCelInDirection(d))
                where beyond?.Unit != null && !beyond.Unit.CharacterClass.IsGoodGuy
                select (at, beyond)).FirstOrDefault();
            if (line.at != null)
            {
                if (line.at != member.StageObject.Cell) Toward(member, line.at);
                Program.Handle("/click Ability" + Slot(member, "ArcLightning"));
                Assert.True(line.beyond.GetDistance(line.at) <= Queued().Range);
                Assert.DoesNotContain(line.beyond, Targets());
                Assert.NotEmpty(Engine.LineOfSightObjects);   // the "no line of sight" mark over the enemy
                Program.Handle("/click Ability0");   // the basic attack: a blow breaks the crates
                ClickCell(crates);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 1000));
                Assert.Null(crates.Obstacle);
                Assert.False(crates.IsTaken);
                blocked = true;
                continue;
            }
            if (member == pyro && pugilist.StageObject.Cell == pit && member.StageObject.Cell.GetDistance(pit) == 1 && !burnt)
            {
                Assert.False(pugilist.HasDebuff(ResistType.BURN));
                Program.Handle("/click Ability" + Slot(member, "InfernalPillar"));
                ClickCell(pit);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 1000));
                Assert.Contains(Engine.EffectedTiles, t => t.TooltipName == "Fire" && t.OurCell == pit);
                Assert.True(pugilist.HasDebuff(ResistType.BURN));
                burnt = true;
                continue;
            }
            Cell goal = member == storm ? (blocked ? null : crates) : member == pugilist ? (burnt ? west : pit) : member == guardian ? water
                : burnt ? west.GetCelInDirection(0) : member.StageObject.Cell.GetDistance(pit) > 1 ? pit.GetValidCellNeighboursNotOccupied().OrderBy(c => c.GetDistance(member.StageObject.Cell)).FirstOrDefault() : null;
            if (goal != null && member.StageObject.Cell != goal)
            {
                Toward(member, goal);
                if (member == guardian)
                {
                    wet = member.StageObject.Cell == water;
                    Assert.Equal(wet, member.HasDebuff(ResistType.WET));
                }
            }
            if (Engine.GetCurrentCharactersTurn() == member) PassTurn(member);
        }
        Assert.True(blocked, "the crates across the line, broken");
        Assert.True(burnt, "the tar pit ablaze");
        Assert.True(wet, "into the water");
    }

    // crates sturdier than a blow (150 health; a blow on an obstacle deals 100): the first blow leaves them standing,
    // the second breaks them. Each member walks up to them and strikes them with the basic attack.
    [Fact]
    public void B8_CratesThatTakeTwoBlowsBreakAtTheSecond()
    {
        if (Isolated.Run()) return;
        Start();
        CombatGridObstacle stack = Engine.CombatObstacles.Single();
        MyHexagon crates = stack.Hex;
        stack.Health = 150;
        int blows = 0;
        for (int turn = 0; turn < 40 && blows < 2 && WaitForPartyTurn(); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            if (member.StageObject.Cell.GetDistance(crates) > 1) Toward(member, crates);
            if (Engine.GetCurrentCharactersTurn() == member && member.StageObject.Cell.GetDistance(crates) == 1)
            {
                Program.Handle("/click Ability0");
                ClickCell(crates);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 1000));
                Assert.Equal(++blows == 2, crates.Obstacle == null);
                continue;
            }
            if (Engine.GetCurrentCharactersTurn() == member) PassTurn(member);
        }
        Assert.Equal(2, blows);
    }

    // the Pyrolancer's Crossfire (on his bar, as the Abilities tab's unlock and toggle put it), cast from beside the
    // crates toward them: their cell holds no unit, and its blast breaks them
    [Fact]
    public void B8_CrossfireBesideTheCratesBreaksThem()
    {
        if (Isolated.Run()) return;
        Game.StartPrologueFight();
        Pyrolancer pyro = PartyManager.Instance.GetCurrentAliveParty().OfType<Pyrolancer>().Single();
        var skills = pyro.GetPlayerSkills().OrderBy(s => s.IdName != "Crossfire").ToList();
        for (int i = 0; i < skills.Count; i++) (skills[i].IsUnlocked, skills[i].IsBeingUsedForCombat) = (true, i < 4);
        Program.Handle("/click StartCombat");
        MyHexagon crates = Engine.CombatObstacles.Single().Hex;
        for (int turn = 0; turn < 40 && WaitForPartyTurn(); turn++)
        {
            BaseClass member = Engine.GetCurrentCharactersTurn();
            if (member == pyro && member.StageObject.Cell.GetDistance(crates) > 1) Toward(member, crates);
            if (member == pyro && Engine.GetCurrentCharactersTurn() == member && member.StageObject.Cell.GetDistance(crates) == 1)
            {
                Program.Handle("/click Ability" + Slot(member, "Crossfire"));
                ClickCell(crates);
                Assert.True(UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member, 1000));
                UnityHost.Run(20);
                Assert.Null(crates.Obstacle);
                return;
            }
            if (Engine.GetCurrentCharactersTurn() == member) PassTurn(member);
        }
        Assert.Fail("the Pyrolancer beside the crates");
    }

    static Cell Tile(string name) => Engine.EffectedTiles.Single(t => t.TooltipName == name).OurCell;

    static int Slot(BaseClass member, string skill) => ((PlayerBaseClass)member).GetCombatActiveSkills().FindIndex(s => s.IdName == skill);

    [Fact]
    public void B9_FleeingCostsSpiritAndEndsTheFightAsRun()
    {
        if (Isolated.Run()) return;
        Start();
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
    public void B10_B11_AFightPlayedToTheEndIsWonForXpAndLootWithTheHudKeptUpToDate()
    {
        if (Isolated.Run()) return;
        Start();
        var party = PartyManager.Instance.GetCurrentAliveParty().ToList();
        List<BaseEnemy> enemies = Engine.GetEnemies();
        int worth = enemies.Sum(e => e.GetXpWorth());
        int gold = GuildManager.Instance.Gold;
        float xp = party[0].GetXpToLevelPercent();

        // B11: a stat box per member (name, HP) and per enemy
        Assert.Equal(party.Select(c => c.CharacterInfo.FirstLastName).OrderBy(n => n), Game.Texts("TioPlayerStats(Clone)/CharacterName").OrderBy(n => n));
        Assert.True(UnityHost.RunUntil(() => Game.Texts("EnemyStats(Clone)/CharacterName").Count == enemies.Count, 300));

        // each member attacks an enemy in reach, or walks toward the nearest and attacks if he then can; blood spurts
        // and damage numbers with their smears come and go without an exception
        bool blow = false;   // the first blow's damage is checked (B4)
        string log = Game.Logged(() =>
        {
            for (int turn = 0; turn < 60 && WaitForPartyTurn(); turn++)
            {
                BaseClass member = Engine.GetCurrentCharactersTurn();
                if (!Attack(member, ref blow))
                {
                    BaseEnemy nearest = enemies.Where(e => e.IsAlive).OrderBy(e => e.StageObject.Cell.GetDistance(member.StageObject.Cell)).First();
                    Cell to = StateField<List<Cell>>("_pathsInRange").Where(c => !c.IsTaken).OrderBy(c => c.GetDistance(nearest.StageObject.Cell)).FirstOrDefault();
                    if (to != null)
                    {
                        ClickCell(to);
                        UnityHost.Run(5);
                        UnityHost.RunUntil(() => GridState == "CellGridStateUnitSelected" || Engine.GetCurrentCharactersTurn() != member, 600);
                    }
                    if (Engine.GetCurrentCharactersTurn() == member && !Attack(member, ref blow))
                        PassTurn(member);
                }
            }
        });
        Assert.DoesNotContain("Exception", log);

        // B11: the boxes of the survivors show their HP as the fight left it
        var survivors = PartyManager.Instance.GetCurrentAliveParty(false, false).ToList();
        foreach (BaseClass c in survivors)
            Assert.Equal(c.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP).ToString(), Engine.GetPlayerStatsUI(c).transform.Find("HpText").GetComponent<TMPro.TextMeshProUGUI>().text);

        // B10: victory; the enemies' XP shared as by four among the survivors; the encounter's gold
        UnityHost.RunUntil(() => Program.FindActive("PostCombatScreen(Clone)") != null, 1500);
        UnityHost.RunUntil(() => Object.FindObjectsOfType<EndOfCombatPartyXPGet>() is var panels && panels.Length == survivors.Count && panels.All(x => !x.IsAnimating), 300);   // the XP meters filled
        Assert.False(Engine.IsCombatActive);
        Assert.Equal(EndOfCombatReason.VICTORY, GuildManager.Instance.LastCombatEncounterResult);
        Assert.Equal(new[] { "Victory" }, Game.Texts("PostCombatScreen(Clone)/VictoryText"));
        Assert.Equal(survivors.Count, Game.Texts("EndOfCombatPartyXPGet(Clone)/Name").Count);
        Assert.Equal(new[] { "Each survivor gains " + worth * 4 / survivors.Count + " XP." }, Game.Texts("PostCombatScreen(Clone)/DescriptionText"));
        Assert.True(!party[0].IsAlive || party[0].GetXpToLevelPercent() > xp);
        Assert.True(GuildManager.Instance.Gold > gold);

        // B2: each round's "ROUND n" banner goes after its time; the last round's shows at most
        Assert.True(UnityHost.ScreenTexts().Count(t => t.text.StartsWith("ROUND ")) <= 1);

        // B10: a loot item shows its tooltip under the pointer; a click takes it into the stash
        Item item = Object.FindObjectsOfType<InvItemGraphic>().First(i => i.transform.parent.name == "Content" && i.item != null).item;
        int Held() => PartyManager.Instance.InventoryItems.Where(i => i.uniqueID == item.uniqueID).Sum(i => i.itenCount);
        int held = Held();
        Assert.DoesNotContain("Exception", Game.Logged(() => { Program.Handle("/hover Loot/Content/Item(Clone)#1"); UnityHost.Run(10); }));
        Assert.Contains(item.DisplayName, Game.Texts("ItemDescriptionCondensedHover(Clone)/EquippedItemName"));
        Program.Handle("/click Loot/Content/Item(Clone)#1");
        UnityHost.Run(10);
        Assert.Equal(held + item.itenCount, Held());

        Program.Handle("/click Continue");
        UnityHost.Run(20);
        if (Program.FindByText("Yes") != null) Program.Handle("/click Yes");   // leave the rest of the loot
        UnityHost.RunUntil(() => StateManager.Instance.CurrentGameState == GameState.DungeonTileView && Program.FindActive("PostCombatScreen(Clone)") == null, 600);
        Assert.Null(Program.FindActive("PostCombatScreen(Clone)"));
        Assert.Equal(GameState.DungeonTileView, StateManager.Instance.CurrentGameState);
    }

    // a click on an enemy within the basic attack's reach; true if the turn passed. B4: the first blow's target's HP
    // falls by the damage the combat log reports, or a miss was rolled.
    static bool Attack(BaseClass member, ref bool checkedBlow)
    {
        Cell cell = StateField<List<Cell>>("AttackableCells").FirstOrDefault(c => c.Unit != null);
        if (cell == null) return false;
        BaseClass target = cell.Unit.CharacterClass;
        float before = Hp(target);
        bool passed = false;
        string log = Game.Logged(() =>
        {
            ClickCell(cell);
            passed = UnityHost.RunUntil(() => Engine.GetCurrentCharactersTurn() != member || !Engine.IsCombatActive, 1000);
        });
        if (!checkedBlow) HpFellAsLogged(log, member, target, before);
        checkedBlow = true;
        return passed;
    }
}
