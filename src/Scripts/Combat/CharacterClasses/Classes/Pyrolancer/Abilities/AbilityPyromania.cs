/*
 * Puts a timed burn effect on an ally: a burning damage mod plus a BuffPyromania that holds it.
 * Upgrades can add a marking mod, an overshield and crit buffs. The mods from the latest cast are
 * kept in fields, and the next DoSkill detaches them from whichever character holds them. As a
 * result, at most one pair from this skill is active at a time. Every duration uses RoundsToLast.
 */
using UnityEngine;

public class AbilityPyromania : PlayerSkill
{
    /// <summary>
    /// Mods from the latest cast. Each is null before the first cast, after it is removed, or, for
    /// the mark, when (2,2) was off.
    /// </summary>
    OnDamageMod mLastDamageModUsed = null;
    OnDamageMod mLastMarkModUsed = null;
    public override bool HasAttackPower
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// Rounds for every effect this skill applies. It starts at 3, and DealDamage raises it to 4
    /// when (2,3) is unlocked.
    /// </summary>
    int RoundsToLast = 3;
    public AbilityPyromania(BaseClass c) : base(c)
    {
        IdName = "Pyromania";
        ForUseOnAlly = true;
        CanTargetEmptyCell = false;
        CanWeCrit = false;

        mResourceSkillAnimation = "Attack1";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
    }

    public override void PostInit()
    {
        base.PostInit();

        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1.0f);
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1.0f);
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);

        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1.0f);

        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1.0f);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // The old mods are removed before the animation is scheduled, so the ones DealDamage
        // creates replace them rather than stacking.
        if(mLastDamageModUsed != null)
        {
            mLastDamageModUsed.Character.RemoveOnDamageMod(mLastDamageModUsed);
            mLastDamageModUsed = null;
        }

        if (mLastMarkModUsed != null)
        {
            mLastMarkModUsed.Character.RemoveOnDamageMod(mLastMarkModUsed);
            mLastMarkModUsed = null;
        }
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    protected override void DealDamage(float attackStrength)
    {
        // attackStrength is not used, and nothing here deals damage.
        if(UpgradeData.GetUpgrade(2, 3).IsUnlocked)
        {
            RoundsToLast = 4;
        }

        // Spawned at the origin and parented with worldPositionStays false, so the effect sits at
        // the target's own position.
        GameObject gameObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Pyrolancer/Pyromania/pyromaniaAnim.prefab"),
            Vector3.zero, Quaternion.identity);
        gameObject.transform.SetParent(mLastTarget.transform, false);

        mLastDamageModUsed = new OnDamageMod(mLastTarget.CharacterClass, mLastUser, RoundsToLast, false, OnDamageModTypes.BURN_FOR_X_ROUNDS, RoundsToLast, "Prefabs/Combat/CharacterAbilities/Pyrolancer/Pyromania/pyromaniaProcAnim.prefab");
        mLastTarget.CharacterClass.AddDamageMod(mLastDamageModUsed);
        if(CheckForUpgrade(2, 2))
        {
            mLastMarkModUsed = new OnDamageMod(mLastTarget.CharacterClass, mLastUser, RoundsToLast, false, OnDamageModTypes.MARK_FOR_X_ROUNDS, RoundsToLast, "");
            mLastTarget.CharacterClass.AddDamageMod(mLastMarkModUsed);
        }

        // The buff receives the same burn mod object that was just added to the target.
        mLastTarget.CharacterClass.AddBuff(new BuffPyromania(mLastTarget.CharacterClass, mLastDamageModUsed, RoundsToLast, CheckForUpgrade(2, 2)));

        // (0,0) adds a 3-round overshield sized by the caster's heal formula at 0.25. (0,1) adds
        // +10 crit chance and +20 crit damage for RoundsToLast rounds.
        if (UpgradeData.GetUpgrade(0, 0).IsUnlocked)
        {
            mLastTarget.CharacterClass.AddBuff(new BuffOvershield(mLastTarget.CharacterClass, mLastUser, 3, GetHealAmount(mLastUser, 0.25f)));
        }

        if (UpgradeData.GetUpgrade(0, 1).IsUnlocked)
        {
            mLastTarget.CharacterClass.AddBuff(new BuffGenericStatMod(mLastTarget.CharacterClass, null, RoundsToLast, 10.0f, "Crit Chance Increased", "Crit Chance Increased by 10%", CharacterEnums.CharacterSubStats.CRIT_CHANCE, false, "genericBuff"));
            mLastTarget.CharacterClass.AddBuff(new BuffGenericStatMod(mLastTarget.CharacterClass, null, RoundsToLast, 20.0f, "Crit Damage Increased", "Crit Damage Increased by 20%", CharacterEnums.CharacterSubStats.CRIT_DAMAGE, false, "genericBuff"));
        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPyromania);
    }
}
