/*
 * Aegis shields its own caster and pulls adjacent enemies onto it. DoSkill runs the base skill
 * flow and schedules DoAnimation 0.1 s later. PrepareDamage then applies everything to mLastUser
 * rather than to a chosen ally: it may shorten the caster's debuffs, spawns the shield visual,
 * adds a BuffAegis and taunts every adjacent opponent. The buff and the taunts share one duration,
 * 1 plus the upgrade bonus, and PrepareDamage reads upgrade slots (0,0) and (1,1) directly.
 */
using UnityEngine;

public class AbilityAegis : PlayerSkill {
	private int CurRoundTaunting = 0;
	public override bool HasAttackPower => false;

	public AbilityAegis( BaseClass c ) : base( c ) {
		IdName = "Aegis";

		CanWeCrit = false;

		mResourceSkillAnimation = "Attack3";

		ForUseOnAlly = true;
		CanTargetSelf = true;

		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";
		mToolTipInfo.hexPreviewAnim = "AllAdjacent";
		CanBeRedirected = false;
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;

		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
	}

	public override void PostInit() {
		base.PostInit();
		// The CUSTOM slots (0,0) and (1,1) are the two that PrepareDamage checks itself.
		UpgradeData.GetUpgrade( 0, 0 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 0, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_DURATION, 1 );
		UpgradeData.GetUpgrade( 1, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 1 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_DURATION, 1 );
		UpgradeData.GetUpgrade( 2, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
	}

	public override void PrepareDamage() {
		if ( UpgradeData.GetUpgrade( 1, 1 ).IsUnlocked ) mLastUser.ReduceDebuffDuration( 1 );
		ShowShield( mLastUser.StageObject.GetHeadOfCharacter() );
		// Duration is 1 plus GetAdditionalDuration(), so it is 3 if that returns 2. The third
		// argument is 50 with upgrade (0,0) unlocked and 40 otherwise.
		mLastUser.AddBuff( new BuffAegis( mLastUser, 1 + UpgradeData.GetAdditionalDuration(), UpgradeData.GetUpgrade( 0, 0 ).IsUnlocked ? 50 : 40, 0 ) );

		// Each taunt uses the caster as its source and the same duration as the buff, so with a
		// bonus of 2 every adjacent opponent stays taunted for 3.
		foreach ( Unit nextTarget in mLastUser.StageObject.Cell.GetNeighbourOpponents( false, mLastUser.StageObject.Cell ) ) {
			nextTarget.CharacterClass.AddDebuff( new DebuffTaunt( nextTarget.CharacterClass, mLastUser, 1 + UpgradeData.GetAdditionalDuration() ) );
		}
	}

	private void ShowShield( Transform t ) {
		GameObject.Instantiate( Loader.Instance.LoadAsset( "Prefabs/Combat/CharacterAbilities/Valkyrie/Aegis/AegisShield.prefab" ), t.position, Quaternion.identity );
	}

	public override void DoSkill( BaseClass user, Cell cell, bool costsSpirit, float attackStrength ) {
		base.DoSkill( user, cell, costsSpirit, attackStrength );
		SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", 0.1f );
	}

	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot( FModEvents.ValkyrieAegis );
	}
}
