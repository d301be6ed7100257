/*
 * Two melee piercing enemies, each built in its constructor from skills with callbacks and steered
 * by the AI through ConsiderTargetViabilityFromCell and DoCombatAi. The first enemy's AI list
 * holds only its poison and mark attacks. Vanish blinds the units next to it and then jumps to a
 * free cell within range 3. Way Of The Blade runs as a coroutine that hits, steps past the target
 * and hits again. The second enemy mixes the puncture and vanish abilities with a Hone self-buff.
 * Its Hone callback only sets RoundsToAddBleed, and its scoring reads HasVanished.
 */
using System.Collections;
using System.Collections.Generic;
using CharacterEnums;
using UnityEngine;

public class Assassin : BaseEnemy
{
    public int RoundsToAddBleed = 0;
    public bool HasVanished = false;
    protected override bool CanShowViolentDeath => true;
    public override FModEvents BasicWeaponSfx => FModEvents.GenericSwing;

    public Assassin()
        : base()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.PIERCING;

        var mark = new SimpleSkillWithCallback("mark", this);
        // Mark is also the attack of opportunity, so free strikes apply the Marked debuff through
        // MarkCallback.
        mark.InitWeaponAttack(ResistType.NONE, "Assassin's Mark", "", 0, FModEvents.SwordImpale, "", 1, "Attack0", MarkCallback);
        mSkills.Add(mark);
        AttackOfOpportunitySkill = mark;

        var vanish = new SimpleSkillWithCallback("vanish", this);
        // Vanish is classed as a self-buff, so the caster is the target; VanishCallback works from
        // StageObject.Cell and ignores the target argument.
        vanish.InitWeaponAttack(ResistType.NONE, "Vanish", "", 0, FModEvents.VanishOut, "", 1, "Attack1", VanishCallback, SkillTypeClassification.BUFF_SELF);
        vanish.CooldownRounds = 3;
        vanish.PreventMovement = true;
        vanish.CanWeCrit = false;;
        mSkills.Add(vanish);

        mark = new SimpleSkillWithCallback("poison", this);
        mark.InitWeaponAttack(ResistType.NONE, "Poison Daggers", "", 0, FModEvents.SwordImpale, "", 1, "Attack2", PoisonCallback);
        mark.CooldownRounds = 2;
        mark.ShowTargettingOnCell = false;
        mSkills.Add(mark);

        mark = new SimpleSkillWithCallback("blade", this);
        // Way Of The Blade has range 3, unlike the other skills here with range 1, so the assassin
        // can start it from a distance before _blade moves it next to the target.
        mark.InitWeaponAttack(ResistType.NONE, "Way Of The Blade", "", 0, FModEvents.Count, "", 3, "Attack3", BladeCallback, SkillTypeClassification.RANGE_DMG);
        mark.CooldownRounds = 3;
        mSkills.Add(mark);


        ClassName = "Assassin";
        ClassDescription = "<elementdark>Dark</elementdark> Assassin";
        PreferredCol = CombatPositionCol.FRONT;

        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.OutlawDeath;
    }

    public void VanishCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        var emptyCellsNear = new List<Cell>();
        // A candidate cell must be free and have no opponent next to it, judged relative to the
        // assassin's current cell.
        foreach (var cell in CombatEngineTIO.Instance.CellGrid.GetCellsInRange(StageObject.Cell, 3))
        {
            if (cell.GetNeighbourOpponents(true, StageObject.Cell).Count == 0 && !cell.IsTaken)
            {
                emptyCellsNear.Add(cell);
            }
        }

        // Blinding runs before the jump, so it hits the units around the starting cell, not the
        // destination.
        foreach (var cell in StageObject.Cell.GetValidCellNeighboursWithUnits())
        {
            cell.Unit.CharacterClass.AddDebuff(new DebuffBlind(cell.Unit.CharacterClass, null));
        }

        if (emptyCellsNear.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index stays in
            // 0..Count-1. If no cell qualifies, the assassin stays put but the blind still
            // applies.
            var destination = emptyCellsNear[Random.Range(0, emptyCellsNear.Count)];
            StageObject.transform.position = destination.transform.position;
            // The old cell is cleared before Cell is reassigned. Reversed, the new cell would be
            // cleared and the old one left occupied.
            StageObject.Cell.SetOccupiedObject(null);
            StageObject.Cell = destination;
            StageObject.Cell.SetOccupiedObject(StageObject);
        }

    }

    public void MarkCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The debuff is added only when ApplyDmgToTarget returns a unit; a null result adds no
        // Mark.
        var hitTarget = s.ApplyDmgToTarget(1.0f, target.StageObject.Cell);
        if (hitTarget != null)
        {
            hitTarget.AddDebuff(new DebuffMarked(hitTarget, null, 3));
        }
    }

    public void PoisonCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The arc faces the side the target is on; equal x positions choose RIGHT.
        var direction = target.StageObject.Cell.transform.position.x < StageObject.Cell.transform.position.x
            ? HexDirection.LEFT
            : HexDirection.RIGHT;
        foreach (var cell in StageObject.Cell.GetValidCellNeighboursInArc(direction))
        {
            // Only units with IsGoodGuy set are hit, so other enemies in the arc are spared. Each
            // hit deals 70% damage and 3 rounds of poison.
            if (cell != null && cell.Unit != null && cell.Unit.CharacterClass.IsGoodGuy)
            {
                var hitTarget = s.ApplyDmgToTarget(0.70f, cell);
                if (hitTarget != null)
                {
                    hitTarget.AddDebuff(new DebuffPoison(hitTarget, null, 3));
                }
            }
        }
    }

    public void BladeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
       // The callback returns at once, and the hits and the move happen later on a coroutine owned
       // by SystemsManager.
       SystemsManager.Instance.StartChildCoroutine( _blade(s, caster, target));
    }

    IEnumerator _blade(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The opening hit is 30%, then a 0.7 s pause lets it play before the move.
        s.ApplyDmgToTarget(0.3f, target.StageObject.Cell);
        yield return new WaitForSeconds(0.7f);
        var dir = Hexagon.GetHexDirection(caster.StageObject.Cell, target.StageObject.Cell);
        // The landing cell is the target's neighbour on the far side from the caster, continuing
        // the caster-to-target direction.
        Cell targetPos = target.StageObject.Cell.GetCelInDirection(dir);

        StageObject.transform.position = targetPos.transform.position;
        StageObject.Cell.SetOccupiedObject(null);
        StageObject.Cell = targetPos;
        StageObject.Cell.SetOccupiedObject(StageObject);
        // Facing is set from the new position, so the assassin turns back toward the target it
        // just passed.
        StageObject.SetFacing(StageObject.transform.position.x < target.StageObject.transform.position.x);
        yield return new WaitForSeconds(0.7f);
        // The second hit is full damage on the target's cell, which can differ from the start if
        // the target moved during the waits.
        s.ApplyDmgToTarget(1.0f, target.StageObject.Cell);

    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "vanish")
        {
            // The vanish rule tests the Count of GetEnemies() for more than one.
            var playerAmount = CombatEngineTIO.Instance.GetEnemies().Count;
            var neighbourUnitNum = cell.GetNeighbourOpponents(true, StageObject.Cell).Count;
            var myHP = GetCurStatPercent(CharacterSubStats.HP);
            // Example: one adjacent opponent at 30% HP with more than one counted scores 0.65; two
            // adjacent score 0.7; three or more score 1.25; anything else scores 0, so vanish is
            // not used.
            if (neighbourUnitNum == 1 && myHP < 0.35f && playerAmount > 1)
            {
                return 0.65f;
            }
            else if (neighbourUnitNum == 2)
            {
                return 0.7f;
            }
            else if (neighbourUnitNum >= 3)
            {
                return 1.25f;
            }
            return 0;
        }
        else if (skill.IdName == "poison")
        {
            float viability = 0;
            // The arc is judged from the candidate cell, not the current one, because the AI
            // scores cells it could move to.
            var direction = target.StageObject.Cell.transform.position.x < cell.transform.position.x
                ? HexDirection.LEFT
                : HexDirection.RIGHT;
            foreach (var neighbour in cell.GetValidCellNeighboursInArc(direction))
            {
                if (neighbour != null && neighbour.Unit != null)
                {
                    if (neighbour.Unit.CharacterClass.IsGoodGuy)
                    {
                        // Example: two good-guy units and one other unit in the arc score 0.75 +
                        // 0.75 - 0.5 = 1.0. An arc with only non-good-guy units scores below zero.
                        viability += 0.75f;
                    }
                    else
                    {
                        viability -= 0.5f;
                    }
                }
            }
            return viability;
        }
        else if (skill.IdName == "blade")
        {
            var dir = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            Cell targetPos = target.StageObject.Cell.GetCelInDirection(dir);
            // Blade needs the cell beyond the target to exist and be free, since _blade moves the
            // assassin there; otherwise it scores 0.
            if (targetPos != null && !targetPos.IsTaken)
            {
                dir = Hexagon.GetHexDirection(target.StageObject.Cell, cell);
                // This looks up the target's neighbour on the side facing the candidate cell. A
                // good-guy unit there scores 1.5, and any other case scores 0.7.
                targetPos = target.StageObject.Cell.GetCelInDirection(dir);
                if (targetPos != null && targetPos.Unit != null)
                {
                    if (targetPos.Unit.CharacterClass.IsGoodGuy)
                    {
                        return 1.5f;
                    }
                    else
                    {
                        return 0.7f;
                    }
                }
                return 0.7f;
            }
            return 0;
        }


        // Skills without a rule above, mark included, get a neutral 1.
        return 1;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var cons = new List<AiCombatDesire>();

        var poisonAttack = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue<string, BaseSkill>("poison"));
        cons.Add(poisonAttack);
        
        var markAttack = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue<string, BaseSkill>("mark"));
        cons.Add(markAttack);
        
        return cons;
    }
}

public class OutlawBackstabber : BaseEnemy
{
    public int RoundsToAddBleed = 0;
    public bool HasVanished = false;
    protected override bool CanShowViolentDeath => true;
    public override FModEvents BasicWeaponSfx => FModEvents.GenericSwing;

    public OutlawBackstabber()
        : base()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.PIERCING;

        // Puncture is both a normal attack and the attack of opportunity.
        var punct = new AbilityBackstabberPuncture(this);
        mSkills.Add(punct);
        AttackOfOpportunitySkill = punct;
        mSkills.Add(new AbilityBackstabberVanish(this));
        var hone = new SimpleSkillWithCallback("Hone", this);
        hone.InitWeaponAttack(ResistType.NONE, "Hone", "", 0, FModEvents.BladeDancerHone, "", 1, "Attack3", HoneCallback, SkillTypeClassification.BUFF_SELF);
        hone.CooldownRounds = 3;
        hone.CanWeCrit = false;
        mSkills.Add(hone);
        ClassName = "OutlawBackstabber";
        ClassDescription = "<elementdark>Dark</elementdark> Undead";
        PreferredCol = CombatPositionCol.FRONT;

        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.OutlawDeath;
    }

    public void HoneCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Hone only stores 4 in RoundsToAddBleed; nothing in this class reads it.
        RoundsToAddBleed = 4;
    }

    /// <summary>
    /// Ends the vanished state: snaps the model back onto its cell's position, plays the Attack2
    /// trigger and the return sound.
    /// </summary>
    public void ShowHim()
    {
        HasVanished = false;
        StageObject.transform.position = StageObject.Cell.transform.position;
        SetTriggerAnim("Attack2");
        FModSounds.Instance.PlayOneShot(FModEvents.VanishBackIn);
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        // While vanished, Puncture scores only from the current cell, so the AI attacks in place
        // and does not move.
        if (skill.IdName == "Puncture" && HasVanished)
        {
            if (cell == StageObject.Cell)
            {
                return 1;
            }
            return 0;
        }
        
        if (skill.IdName == "Hone")
        {
            // Hone scores 0 from any cell next to an opponent, so the sharpening only happens out
            // of melee.
            if (cell.GetNeighbourOpponents(true, StageObject.Cell).Count > 0)
            {
                return 0;
            }
        }
        

        return 1;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var cons = new List<AiCombatDesire>();
        // Random.Range(0, 100) gives 0..99, and <= 35 passes for 36 of those values, a 36% chance.
        // It is skipped while vanished, and when added Hone comes before Puncture.
        if (!HasVanished && Random.Range(0, 100) <= 35)
        {
            cons.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue<string, BaseSkill>("Hone")));
        }
        var punctAttack = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue<string, BaseSkill>("Puncture"));
        cons.Add(punctAttack);
        return cons;
    }
}
