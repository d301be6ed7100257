/*
 * Makes a single-target melee hit and marks the target. DealDamage resolves damage against the
 * unit on the targeted cell, or against obstacles when the cell is empty. MiscCallback separately
 * adds the marked debuff to mLastTarget. With a cooldown of 0, it can be used every turn.
 */
using UnityEngine;

public class AbilityChiefMarkAndCleave : BaseSkill
{
    public AbilityChiefMarkAndCleave(BaseClass c) : base(c)
    {
        Name = "Mark And Cleave";
        mResourceSkillIcon = "";
        Description = " ";
        IdName = "MarkAndCleave";
        mDamageType = ResistType.SLASHING;
        mDamageStrength = 1.0f;
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack0";
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mRange = 1;
        OnHitLandedSound = FModEvents.HitByAxe;
    }

    protected override void DealDamage(float attackStrength)
    {
        // The unit is looked up again on the next line; both lookups use the same cell.
        if (CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted) != null)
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
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();

        // The mark does not depend on the block or dodge check in DealDamage, so a dodged cleave
        // still marks; it needs mLastTarget to be set.
        mLastTarget.CharacterClass.AddDebuff(new DebuffMarked(mLastTarget.CharacterClass, mLastUser, 3)); // 3 = expiry
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefCleave, mLastUser.StageObject.transform.position);
    }
}
