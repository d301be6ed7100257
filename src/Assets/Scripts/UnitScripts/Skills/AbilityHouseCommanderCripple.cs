/*
 * Swings at an arc of cells beside the caster and escalates debuffs: a target that is already
 * slowed is disabled, and any other target is slowed. GetTargettedCells chooses the arc, and
 * DealDamage attacks it and applies the debuffs to the list of hit targets.
 */
using System.Collections.Generic;

using UnityEngine;

public class AbilityHouseCommanderCripple : BaseSkill
{
    public AbilityHouseCommanderCripple(BaseClass c) : base(c)
    {
        Name = "Cripple";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "Cripple";
        mDamageType = ResistType.CRUSHING;
        mDamageStrength = 1.0f;
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack3";
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
    }

    /// <summary>
    /// Left empty without calling the base, so the base class's extra on-damage effect does not run
    /// for this skill.
    /// </summary>
    protected override void OnDamageAdditional(BaseClass target, float dmgAmount, bool didWeCrit)
    {
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        return GetNeighborCellsInArc(targetCell.transform.position.x > castingCell.transform.position.x ? castingCell.GetCelInDirection(3) : castingCell.GetCelInDirection(0));
    }

    protected override void DealDamage(float attackStrength)
    {
        List<BaseClass> result = DoAttackAdjacentCells(1f, 0f);
        if (result.Count > 0)
        {

            foreach (BaseClass u in result)
            {
                // The slow is kept when disabled is added, so a slowed target ends with both slow
                // and disabled, the latter with duration 1.
                if (u.HasDebuff(ResistType.SLOW))
                {
                    u.AddDebuff(new DebuffDisabled(u, null, 1));
                }
                else
                {
                    // The slow has duration 4 here, longer than Frost Breath's 3.
                    u.AddDebuff(new DebuffSlow(u, null, 4));
                }
            }

            // The sound plays only when at least one target was hit.
            FModSounds.Instance.PlayOneShot(FModEvents.Count);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.BluntImpact);
    }
}
