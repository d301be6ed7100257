/*
 * Makes a single-target crushing hit that knocks the target back one cell. DealDamage hits the
 * unit on the targeted cell, or obstacles if the cell is empty. DoSkill queues the animation with
 * a 0.1 second delay.
 */
using UnityEngine;

public class AbilityHouseCommanderPulverize : BaseSkill
{
    public AbilityHouseCommanderPulverize(BaseClass c) : base(c)
    {
        Name = "Pulverize";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "Pulverize";
        mDamageType = ResistType.CRUSHING;
        mDamageStrength = 1.0f;
        mResourceSkillAnimation = "Attack0";
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
    }

    protected override void DealDamage(float attackStrength)
    {
        if(CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted) != null)
        {
            BaseClass targetChar = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(targetChar))
            {
                float damage = GetDamageAmount(mLastUser, mDamageStrength);
                bool crit = false;
                if (_CheckForCrit(mLastUser, targetChar, 0))
                {
                    crit = true;
                    damage = GetCritDamageAmount(damage);
                }

                targetChar.TakeDamage(this, mDamageType, damage, mLastUser, crit);
                // Knockback follows only a hit that was not blocked or dodged. It pushes from the
                // caster's cell, so the target moves one cell away from the caster.
                targetChar.StageObject.KnockbackCharacter(mLastUser.StageObject.Cell, 1);
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Crushing);
    }
}
