/*
 * Defines a wraith melee enemy with two skills: a full-damage thrust, which also serves as its
 * attack of opportunity, and an impaling rush with a three-round cooldown. The rush runs as a
 * coroutine. It strikes the two cells in a line toward the target, then moves the unit to the
 * third cell, or deals the unit 9999 damage if that cell is taken or invalid.
 * ConsiderTargetViabilityFromCell scores rush lines with the same two-cells-then-landing shape,
 * and DoCombatAi offers both skills to the AI at equal weight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpectralSoulpiercer : BaseEnemy
{
    public override FModEvents BasicWeaponSfx => FModEvents.Count;
    protected override bool CanShowViolentDeath => false;

    public SpectralSoulpiercer()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.DARK;
        mCanBeHitWithAttackOfOpportunity = false;
        TeleportOnMove = true;
        SimpleSkillWithCallback thrust = new SimpleSkillWithCallback("Thrust", this);
        thrust.InitWeaponAttack(ResistType.SPIRIT, "Thrust",
            "", 0, FModEvents.SliceBodyImpact, "",
            1, "Attack0", OnThrust,
            SkillTypeClassification.MELEE_DMG, null);
        mSkills.Add(thrust);
        AttackOfOpportunitySkill = thrust;

        SimpleSkillWithCallback impalingRush = new SimpleSkillWithCallback("ImpalingRush", this);
        impalingRush.InitWeaponAttack(ResistType.DARK, "Impaling Rush",
            "", 0, FModEvents.SpectralSoulpiercerRush, "",
            1, "Attack1", OnRush,
            SkillTypeClassification.MELEE_DMG, null);
        impalingRush.CooldownRounds = 3;
        impalingRush.CanWeCrit = false;
        mSkills.Add(impalingRush);


        ClassName = "SpectralSoulpiercer";
        ClassDescription = "<elementdark></elementdark>Wraith";
        PreferredCol = CombatPositionCol.FRONT;
        CanBleed = false;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.SpectralSoulpiercerDeath;
    }

    public void OnThrust(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        s.ApplyDmgToTarget(1, target.StageObject.Cell);
    }

    public void OnRush(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The rush waits between its steps, so it runs as a coroutine on the SystemsManager
        // instance. OnRush returns before any spike lands or the unit moves.
        SystemsManager.Instance.StartCoroutine(_rush(s, caster, target));
    }

    public override void OnTeleport()
    {
        base.OnTeleport();
        FModSounds.Instance.PlayOneShot(FModEvents.SpectralSoulpiercerTeleport);
    }

    IEnumerator _rush(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        HexDirection dir = Hexagon.GetHexDirection(StageObject.Cell, target.StageObject.Cell);
        FModSounds.Instance.PlayOneShot(FModEvents.ImpalingRushSpikes);
        Cell c = StageObject.Cell.GetCelInDirection(dir);
        GameObject.Instantiate(StageObject.EffectPrefabs[0], c.transform.position, Quaternion.identity);
        if (c.Unit != null)
        {
            s.ApplyDmgToTarget(0.75f, c);
        }
        yield return new WaitForSeconds(0.35f);
        FModSounds.Instance.PlayOneShot(FModEvents.ImpalingRushSpikes);
        c = c.GetCelInDirection(dir);
        GameObject.Instantiate(StageObject.EffectPrefabs[0], c.transform.position, Quaternion.identity);
        if (c.Unit != null)
        {
            s.ApplyDmgToTarget(0.75f, c);
        }
        yield return new WaitForSeconds(0.2f);
        c = c.GetCelInDirection(dir);
        
        // The landing cell is the third cell along the fixed direction. If it is taken or not a
        // valid combat hex, the unit deals 9999 damage to itself instead of moving.
        if(c.IsTaken || !c.ValidHexInCombat)
        {
            TakeDamage(null, ResistType.NONE, 9999, this, false, false, false);
        }
        else
        {
            // The old cell is cleared before the new one is claimed. The transform and
            // StageObject.Cell are then both set, so the grid and the unit agree on where it
            // stands.
            StageObject.Cell.SetOccupiedObject(null);
            c.SetOccupiedObject(StageObject);
            StageObject.transform.position = c.transform.position;
            StageObject.Cell = c;
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        // For the rush, a candidate cell scores 0 if a non-good-guy unit or a unit-less blockage
        // lies in the next two cells, or if no standable cell follows them. Otherwise one good-guy
        // target gives 0.5 and two give 2.
        if(skill.IdName == "ImpalingRush")
        {
            int numTargets = 0;
            HexDirection dir = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            Cell c = cell;
            // Example: heroes in both of the next two cells, with an empty standable cell beyond,
            // give numTargets 2 and a score of 2.
            for (int i = 0; i < 2; i++)
            {
                Cell n = c.GetCelInDirection(dir);
                if (n == null || (n.Unit != null && n.Unit.CharacterClass.IsGoodGuy == false) ||
                    (n.IsTaken && n.Unit == null) || !c.ValidHexInCombat)
                    return 0;
                if (n.Unit != null && n.Unit.CharacterClass.IsGoodGuy == true)
                    numTargets++;
                c = n;
            }
            c = c.GetCelInDirection(dir);
            if(c == null || !c.CanWeStandHere || numTargets == 0)
            {
                return 0;
            }
            if (numTargets == 1)
                return 0.5f;
            return 2f;
        }
        // Thrust and any other skill get the neutral score 1.
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        return new List<AiCombatDesire>()
        {
            new AiCombatDesire(AiCombatDesireType.MeleeAttack ,SkillsByName.GetValue("ImpalingRush", null), 1),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack ,SkillsByName.GetValue("Thrust", null), 1),
        };
    }
}
