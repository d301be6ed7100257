/*
 * Grappler support skill that cleanses and heals one ally, who can be the caster. PostInit gives
 * each upgrade tier an effect type and size. DoSkill runs the base cast and then schedules
 * DoAnimation 0.1 seconds later. DealDamage applies the result to mLastTarget, with mLastUser as
 * the source. Of the upgrades, DealDamage checks the two CUSTOM ones itself: tree one mastery and
 * tree two normal.
 */
using UnityEngine;

public class AbilityBodyMindSoul : PlayerSkill
{
    /// <summary>
    /// The skill only cleanses, heals and buffs, so it reports no attack power.
    /// </summary>
    public override bool HasAttackPower
    {
        get
        {
            return false;
        }
    }

    public override void PostInit()
    {
        base.PostInit();

        // Each call looks up one upgrade by tree and tier index and sets its effect kind and size.
        // The CUSTOM entries get their behaviour from the CheckForUpgrade tests in DealDamage.
        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.ONE, (int)AbilityBodyMindSoulTierOne.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith

        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.ONE, (int)AbilityBodyMindSoulTierOne.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);//attack buff per condition removed


        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.TWO, (int)AbilityBodyMindSoulTierTwo.NORMAL).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);//renew mind

        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.TWO, (int)AbilityBodyMindSoulTierTwo.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith

        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.TWO, (int)AbilityBodyMindSoulTierTwo.PENETRATE).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith
        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.TWO, (int)AbilityBodyMindSoulTierTwo.PERMEATION).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1);//+1 range


        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.THREE, (int)AbilityBodyMindSoulTierThree.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith
        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.THREE, (int)AbilityBodyMindSoulTierThree.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith

        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.THREE, (int)AbilityBodyMindSoulTierThree.TRANSFIX).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith
        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.THREE, (int)AbilityBodyMindSoulTierThree.RENEWED_PATH).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith

        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.FOUR, (int)AbilityBodyMindSoulTierFour.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith
        UpgradeData.GetUpgrade((int)AbilityBodyMindSoulTree.FOUR, (int)AbilityBodyMindSoulTierFour.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 faith

    }


    public AbilityBodyMindSoul(BaseClass c)
        : base(c)
    {

        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        IdName = "MindBodySoul";
        CanTargetSelf = true;
        ForUseOnAlly = true;
        CanWeCrit = false;
        IsDodgeOrBlockable = false;

        mResourceSkillAnimation = "Attack2";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";

        SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
    }

    /// <summary>
    /// The cleanse runs first so that its count of removed conditions can size the attack buff. The
    /// heal uses mDamageStrength, not the attackStrength argument, and is rounded to an int.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        //remove debuffs and heal


        //if we have spirit regen upgrade give spirit to the target
        int conditionsRemoved = mLastTarget.CharacterClass.ClearConditions(false, true, true);

        if (CheckForUpgrade((int)AbilityBodyMindSoulTree.TWO, (int)AbilityBodyMindSoulTierTwo.NORMAL))
        {
            mLastTarget.CharacterClass.ModifySpirit(10);
        }

        // The buff is only granted when at least one condition was cleared. For example, three
        // cleared conditions build BuffAttack with 3 and 1.1f, while zero skips the buff.
        if (CheckForUpgrade((int)AbilityBodyMindSoulTree.ONE, (int)AbilityBodyMindSoulTierOne.MASTERY) && conditionsRemoved>0)
        {
            mLastUser.AddBuff(new BuffAttack(mLastUser, null, conditionsRemoved, 1.1f));
        }

        mLastUser.CastHeal(mLastTarget.CharacterClass, Utility.RoundToInt(GetHealAmount(mLastUser, mDamageStrength)));  //cast the heal on this ally then give spirit.

        mLastTarget.CharacterClass.ApplyBandage();

        // This runs after the heal and bandage so the ally's stats UI shows every change from this
        // cast.
        CombatEngineTIO.Instance.UpdatePlayerStatsUI(mLastTarget.CharacterClass);

    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.GrapplerBodyMindSoul);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // The base cast runs before the animation is queued, so DoAnimation fires 0.1 seconds
        // after the cast state is set.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", .1f);
    }
}
