/*
 * Single-target heal buff for the Guardian that can also be used outside combat. The constructor
 * marks it as an instant, ally-or-self target that can't crit or be dodged, and PostInit binds its
 * upgrade slots. Both the combat path (DoSkill, then the delayed animation, then DealDamage) and
 * OutOfCombatUse compute the heal from GetHealAmount with the caster's mDamageStrength. In combat,
 * two optional upgrades add an extra buff on the target or a stack on the caster.
 */
using UnityEngine;

public class AbilityDawn : PlayerSkill
{
	public AbilityDawn(BaseClass c)
		: base(c)
	{
		IdName = "Dawn";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
		CanTargetSelf = true;
		ForUseOnAlly = true;
		CanTargetEmptyCell = false;
		CanWeCrit = false;
		IsDodgeOrBlockable = false;
		mResourceSkillAnimation = "Attack2";
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
		CanUseOutOfCombat = true;

	}

	public override void PostInit()
	{
		base.PostInit();

		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}
	/// <summary>
	/// Out-of-combat description text, built around the same rounded heal figure that the tooltip
	/// shows.
	/// </summary>
	public override string OutOfCombatDescription => "恢复单个目标 " + GetToolTipHealAmount() + "HP";

	/// <summary>
	/// Returns the heal figure only when the skill has a positive strength; a zero or negative
	/// strength shows "N/A".
	/// </summary>
	public override string GetTooltipDamage()
	{
		if (mDamageStrength > 0f)
		{
			return GetToolTipHealAmount();
		}
		return "N/A";
	}

	public override string GetToolTipHealAmount()
	{
		// Rounds for display, while both use paths truncate with an int cast, so a heal of 12.6
		// shows as 13 but restores 12.
		return Utility.RoundToInt(GetHealAmount(mLastUser, mDamageStrength)).ToString();
	}

	public override void OutOfCombatUse(BaseClass bc)
	{
		base.OutOfCombatUse(bc);
		// Heals the character passed in rather than mLastTarget, because no combat cell is chosen
		// on this path.
		float healAmount = GetHealAmount(mLastUser, mDamageStrength);
		mLastUser.CastHeal(bc, (int)healAmount);
	}

	/// <summary>
	/// Called for the combat cast; the heal ignores attackStrength and uses only mDamageStrength.
	/// </summary>
	protected override void DealDamage(float attackStrength)
	{
		float healAmount = GetHealAmount(mLastUser, mDamageStrength);

		mLastUser.CastHeal(mLastTarget.CharacterClass, (int)healAmount);

		// The healed target, not the caster, receives the spirit for a received heal.
		CombatEngineTIO.Instance.GenerateSpirit(mLastTarget.CharacterClass, SpiritChangeAction.HEAL_RECEIVED);

		// With upgrade (0,0), the target also gets BuffInvigorate with a duration of 1.
		if (CheckForUpgrade(0, 0))
        {
			mLastTarget.CharacterClass.AddBuff(new BuffInvigorate(mLastTarget.CharacterClass, 1));
        }
		// With upgrade (0,1), a Radiant stack goes to the caster; this cast needs mLastUser to be
		// a Guardian, or it throws InvalidCastException.
		if (CheckForUpgrade(0, 1))
        {
			((Guardian)mLastUser).IncreaseRadiantStacck(1);
        }
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianDawn);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		// The animation starts 0.1 seconds after the base setup.
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}
}
