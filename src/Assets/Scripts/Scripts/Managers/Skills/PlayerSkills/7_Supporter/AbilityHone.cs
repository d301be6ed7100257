/*
 * Huntress self-buff: each cast puts a fresh BuffHone on the caster and replaces the one this
 * skill placed the previous time. DoSkill takes off the stored buff before the base cast runs.
 * DealDamage then creates the new buff and stores it in mBuffHone. PostInit sets the effect of
 * each upgrade tier.
 */
using UnityEngine;

/// <summary>
/// Huntress applies a hone buff to herself
/// </summary>
public class AbilityHone : PlayerSkill
{
    /// <summary>
    /// The buff this skill last added, kept so the next cast can remove it. It is null before the
    /// first cast.
    /// </summary>
    BuffHone mBuffHone;

    /// <summary>
    /// The skill only applies a buff, so it reports no attack power.
    /// </summary>
    public override bool HasAttackPower
    {
        get
        {
            return false;
        }
    }
    public AbilityHone(BaseClass c)
        : base(c)
    {
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        IdName = "Hone";
        CanTargetSelf = true;
        ForUseOnAlly = true;
        CanWeCrit = false;
        // Empty cells are accepted as targets, even though DealDamage always buffs the caster.
        CanTargetEmptyCell = true;
        IsDodgeOrBlockable = false;

        mResourceSkillAnimation = "Attack1";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";

        SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
    }


    public override void PostInit()
    {
        base.PostInit();

        // Each tier gets an effect kind and size. Nine tiers lower the charge cost by 1, and three
        // are CUSTOM: tree one mastery, tree two mastery and tree two attack.
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.ONE, (int)AbilityHoneTierOne.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.ONE, (int)AbilityHoneTierOne.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);//atk when used

        UpgradeData.GetUpgrade((int)AbilityHoneBranch.TWO, (int)AbilityHoneTierTwo.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.TWO, (int)AbilityHoneTierTwo.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);//range boost
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.TWO, (int)AbilityHoneTierTwo.ATTACK).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.TWO, (int)AbilityHoneTierTwo.BLANKET).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target


        UpgradeData.GetUpgrade((int)AbilityHoneBranch.THREE, (int)AbilityHoneTierThree.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.THREE, (int)AbilityHoneTierThree.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target

        UpgradeData.GetUpgrade((int)AbilityHoneBranch.THREE, (int)AbilityHoneTierThree.SAVAGERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.THREE, (int)AbilityHoneTierThree.DEFIANCE).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target

        UpgradeData.GetUpgrade((int)AbilityHoneBranch.FOUR, (int)AbilityHoneTierFour.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target
        UpgradeData.GetUpgrade((int)AbilityHoneBranch.FOUR, (int)AbilityHoneTierFour.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus to target

    }

    /// <summary>
    /// The buff always goes on mLastUser, whatever cell was targeted. The reference is kept so
    /// DoSkill can take the buff off on the next cast.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        mBuffHone = new BuffHone(mLastUser, null, 2, this);
        mLastUser.AddBuff(mBuffHone);
    }

    /// <summary>
    /// Play specific sound
    /// </summary>
    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HuntressHone);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // This is queued before the base cast, but DoAnimation still waits 0.1 seconds.
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", .1f);

        // Removing the old buff first keeps at most one BuffHone from this skill on the caster.
        // The null check covers the first cast.
        if (mBuffHone != null)
        {
            user.RemoveBuff(mBuffHone);
            mBuffHone = null;
        }

        base.DoSkill(user, cell, costsSpirit, attackStrength);
    }
}
