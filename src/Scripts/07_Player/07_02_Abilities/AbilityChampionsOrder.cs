/*
 * Champion's Order strengthens one ally within range 2 and gives spirit to both that ally and the
 * caster. DoSkill runs the base flow and schedules DoAnimation 0.1 s later. PrepareDamage then
 * spawns the effect prefab on both cells, adds a BuffChampionsOrder to mLastTarget and adds the
 * same spirit amount to each side. It hands completion to a coroutine that calls CheckIfDone 1.5 s
 * later, so the skill only reports itself finished after that pause.
 */
using UnityEngine;

public class AbilityChampionsOrder : PlayerSkill {
	public override bool HasAttackPower => false;

	public AbilityChampionsOrder( BaseClass c ) : base( c ) {
		IdName = "ChampionsOrder";

		mResourceSkillAnimation = "Attack4";
		ForUseOnAlly = true;
		mRange = 2;

		CanWeCrit = false;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;

		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
	}

	public override void PostInit() {
		base.PostInit();
		UpgradeData.GetUpgrade( 0, 0 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 0, 1 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 1 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 2, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
	}

	public override void PrepareDamage() {
		GameObject.Instantiate( Loader.Instance.LoadAsset( "Prefabs/Combat/CharacterAbilities/Valkyrie/ChampionsOrder/ChampionsOrder.prefab" ), mLastTarget.Cell.transform.position, Quaternion.identity );
		GameObject.Instantiate( Loader.Instance.LoadAsset( "Prefabs/Combat/CharacterAbilities/Valkyrie/ChampionsOrder/ChampionsOrder.prefab" ), mLastUser.StageObject.CharacterUnit.Cell.transform.position, Quaternion.identity );

		int duration = 1;
		// Spirit starts at 5 and each of the CUSTOM upgrades (0,0) and (1,1) adds 5, giving 5, 10
		// or 15. With both unlocked, the target and the caster each gain 15.
		int spiritReward = 5;
		if ( CheckForUpgrade( 0, 0 ) ) spiritReward += 5;
		if ( CheckForUpgrade( 1, 1 ) ) spiritReward += 5;

		// The modifier is 1.5, or 1.6 with upgrade (0,1). Duration and rounds stay at 1 whatever
		// is unlocked.
		float modifier = 1.5f;
		int rounds = 1;
		if ( CheckForUpgrade( 0, 1 ) ) {
			modifier = 1.6f;
		}

		mLastTarget.CharacterClass.AddBuff( new BuffChampionsOrder( mLastTarget.CharacterClass, duration, modifier, rounds ) );
		mLastTarget.CharacterClass.ModifySpirit( spiritReward, true );
		mLastUser.ModifySpirit( spiritReward, true );

		// CheckIfDone runs from this coroutine after the 1.5 s wait rather than directly here.
		SystemsManager.Instance.StartChildCoroutine( DelayEndOfTurn() );
	}

	private System.Collections.IEnumerator DelayEndOfTurn() {
		yield return new WaitForSeconds( 1.5f );
		CheckIfDone();
	}

	public override void DoSkill( BaseClass user, Cell cell, bool costsSpirit, float attackStrength ) {
		base.DoSkill( user, cell, costsSpirit, attackStrength );
		SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", 0.1f );
	}

	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot( FModEvents.ValkyrieChampionsOrder, mLastUser.StageObject.transform.position );
	}
}
