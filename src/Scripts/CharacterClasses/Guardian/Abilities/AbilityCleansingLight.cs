/*
 * Casts a light effect onto one cell in line of sight, damaging the unit there or the obstacles on
 * it. DealDamage is empty, so all damage comes through AdditionalDamageCallback. PrepareDamage
 * spawns the effect on the target cell and passes this skill to its AbilityArtPrefabBase. Upgrade
 * (1,3) adds a burn to a unit that is hit. PostInit sets three range upgrades and two damage
 * upgrades.
 */
using UnityEngine;

public class AbilityCleansingLight : PlayerSkill
{
    public AbilityCleansingLight(BaseClass c) : base(c)
    {
        IdName = "CleansingLight";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        mResourceSkillAnimation = "Attack5";
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    public override void PrepareDamage()
    {
        // The effect is created without a position and moved onto the target cell afterwards.
        GameObject obj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Guardian/CleansingLight/CleansingLight.prefab"));

        obj.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;

        obj.transform.position = mLastCellTargetted.transform.position;

        // worldPositionStays true keeps the cell position just set, and parenting ties the effect
        // to the cell's transform.
        obj.transform.SetParent(mLastCellTargetted.transform, true);
    }

    protected override void DealDamage(float attackStrength)
    {
        // no longer needed as it's calling in additional damage now
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.GuardianCleansingLight);
    }

    public override void AdditionalDamageCallback()
    {
        // When no unit is on the cell, the obstacles on it take the hit.
        if (CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted) != null)
        {
            BaseClass unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;

            // Blocked or dodged hits deal no damage and apply no burn.
            if (!CheckForBlockOrDodge(unit))
            {
                float value = GetDamageAmount(mLastUser, mDamageStrength);
                bool isCrit = false;

                if (_CheckForCrit(mLastUser, unit))
                {
                    isCrit = true;
                    value = GetCritDamageAmount(value);
                }

                unit.TakeDamage(this, mDamageType, value, mLastUser, isCrit);

                // The burn only lands after the damage, and only with upgrade (1,3).
                if (CheckForUpgrade(1, 3))
                {
                    unit.ApplyBurnToTarget(1);
                }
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

        // The animation starts 0.1 s after the base call.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }
}
