/*
 * Huntress line-of-sight ranged shot at one cell. DealDamage saves the attack strength and starts
 * the arrow animation toward the unit in the cell, or toward the obstacle if there is no unit.
 * MiscCallback then resolves the hit, with a possible crit bonus. When no hit lands it damages
 * obstacles, and on a kill it moves mLastCellTargetted to the nearest other living enemy in range.
 * GetTargettedCells shows a doubled damage preview.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Huntress attack with an arrow that has a chance todouble damage -- attacks additional critter if the target is killed
/// 
/// Can destory boxes in the way
/// </summary>
public class AbilityRapidFire : PlayerSkill
{
    /// <summary>
    /// Extra crit chance passed to _CheckForCrit. DoSkill resets it to 0, and each MiscCallback
    /// raises it by 5 when tree one mastery is owned.
    /// </summary>
    float BonusCritChance;

    /// <summary>
    /// Attack strength stored by DealDamage and read by MiscCallback as a multiplier on
    /// mDamageStrength. It starts at 1.
    /// </summary>
    float str = 1;
    public AbilityRapidFire(BaseClass c)
        : base(c)
    {
        IdName = "RapidFire";
        mResourceSkillAnimation = "Attack3";

        //range attack - high damage with % crit
        CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;

        SkillBarInfoType = InfoBarDetailEnum.SelectDestination;
    }

    public override void PostInit()
    {
        base.PostInit();

        // Tree two mastery adds 1 range and tree two modifier adds 25% damage. Tree one mastery is
        // CUSTOM and is read in MiscCallback as +5 crit chance.
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.ONE, (int)AbilityRapidFireTierOne.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.ONE, (int)AbilityRapidFireTierOne.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1); //+5% crit

        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.TWO, (int)AbilityRapidFireTierTwo.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.TWO, (int)AbilityRapidFireTierTwo.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1);//mastery range

        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.TWO, (int)AbilityRapidFireTierTwo.DOUBLE).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.TWO, (int)AbilityRapidFireTierTwo.MODIFIER).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, .25f);//+25% atk



        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.THREE, (int)AbilityRapidFireTierThree.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.THREE, (int)AbilityRapidFireTierThree.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus

        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.THREE, (int)AbilityRapidFireTierThree.BRIER).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.THREE, (int)AbilityRapidFireTierThree.CHASER).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus

        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.FOUR, (int)AbilityRapidFireTierFour.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityRapidFireBranch.FOUR, (int)AbilityRapidFireTierFour.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus

    }

    /// <summary>
    /// This must run before MiscCallback for the same shot, because str is set here. No arrow
    /// animation starts when the cell has neither a unit nor an obstacle.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        Unit target = mLastCellTargetted.Unit as Unit;

        str = attackStrength;

        FModSounds.Instance.PlayOneShot(FModEvents.ArrowShot);
        if (target!=null)
        {
            ((Huntress)mLastUser).TriggerShootArrowAtTargetAnim(target.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), this);
        }
        else if ( (mLastCellTargetted as MyHexagon).Obstacle!=null)
        {
            ((Huntress)mLastUser).TriggerShootArrowAtTargetAnim( (mLastCellTargetted as MyHexagon).transform.position, this);
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();

        Unit target = mLastCellTargetted.Unit as Unit;

        // The else branch below runs both when the cell holds no unit and when the target blocks
        // or dodges.
        if (target != null  && !CheckForBlockOrDodge(target.CharacterClass))
        {
            // Example: mDamageStrength 10 and str 1.5 pass 15 into GetDamageAmount.
            float dmg = GetDamageAmount(mLastUser, mDamageStrength * str);

            if(CheckForUpgrade((int)AbilityRapidFireBranch.ONE, (int)AbilityRapidFireTierOne.MASTERY))
            {
                BonusCritChance += 5;
            }

            bool bDidCrit = false;
            if (_CheckForCrit(mLastUser, target.CharacterClass, BonusCritChance))
            {
                bDidCrit = true;
                dmg = GetCritDamageAmount(dmg);
            }

            target.CharacterClass.TakeDamage(this, mDamageType, dmg, mLastUser, bDidCrit);

            // On a kill, this looks for the nearest living enemy on the grid other than
            // mLastTarget, using the skill's Range as the starting limit.
            if(!target.CharacterClass.IsAlive)
            {
                BaseClass nextTarget = null;
                int range = Range;
                foreach (BaseClass c in CombatEngineTIO.Instance.GetEnemies())
                {
                    if (c.IsAlive)
                    {
                        if (c.StageObject.Cell != null && c != mLastTarget.CharacterClass)
                        {
                            int dist = c.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell);
                            // Using <= and shrinking range to each match keeps the closest enemy,
                            // and ties go to the later one in the list. Example: with Range 4 and
                            // enemies at distances 3 and then 2, the one at 2 is picked.
                            if (dist <= range)
                            {
                                range = dist;
                                nextTarget = c;
                            }
                        }
                    }
                } 

                if (nextTarget != null)
                {
                    // Nothing is attacked here; only the stored target cell and the user's facing
                    // change.
                    mLastCellTargetted = nextTarget.StageObject.Cell;

                    if (nextTarget.StageObject != null)
                    {
                        // Passes true when the new target lies at a greater x than the user.
                        mLastUser.StageObject.SetFacing(nextTarget.StageObject.transform.position.x > mLastUser.StageObject.transform.position.x);
                    }
                }
            }
        }
        else
        {
            //if obstacle - destroy obstacle
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }
    
    /// <summary>
    /// Cells come from the base call with its preview turned off. When a preview is requested and
    /// the target cell has a unit, this shows twice the estimated damage; for example, an estimate
    /// of 20 shows 40.
    /// </summary>
    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        List<Cell> cellsTargetted = base.GetTargettedCells(targetCell, castingCell, false);

        if(showDamagePreview)
        {
            if(targetCell.Unit!=null)
            {
                float dmg = EstimatePotentialDamageFromAttack(targetCell, castingCell);
                targetCell.Unit.CharacterClass.UpdateDamagePreview(dmg * 2);
            }
        }

        return cellsTargetted;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Reset after the base cast so crit bonus built up in an earlier cast does not carry over.
        BonusCritChance = 0;

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", .1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.BowPull);
    }


}
