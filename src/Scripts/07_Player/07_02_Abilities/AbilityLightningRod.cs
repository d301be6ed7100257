/// <summary>
/// Grants a chosen ally, or the caster, a wind-surge buff without dealing damage. DealDamage adds a
/// BuffWindSurge to mLastTarget's character for 2 turns, or 3 with upgrade (0,1), then calls
/// ClearConditions on it. With upgrade (0,0) it also grants temporary immunity to slow, restrain
/// and staggered for that same duration. DoSkill runs the base flow and schedules DoAnimation 0.1 s
/// later, and GetTargettableCells offers the whole grid to the unit's target filter.
/// </summary>
public class AbilityLightningRod : PlayerSkill {
	public override bool HasAttackPower => false;

	public AbilityLightningRod( BaseClass c ) : base( c ) {
		IdName = "StaticCharge";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;

		CanTargetSelf = true;
		ForUseOnAlly = true;
		CanTargetEmptyCell = false;
		CanWeCrit = false;
		IsDodgeOrBlockable = false;

		mResourceSkillAnimation = "Attack4";
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";

		SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
	}

	public override void PostInit() {
		base.PostInit();
		UpgradeData.GetUpgrade( 0, 0 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 0, 1 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 1, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 2, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
	}

	protected override void DealDamage( float attackStrength ) {
		// One duration drives both the buff and any immunities, so each lasts 3 when both (0,1)
		// and (0,0) are unlocked.
		int duration = CheckForUpgrade( 0, 1 ) ? 3 : 2;

		BaseClass target = mLastTarget.CharacterClass;
		target.AddBuff( new BuffWindSurge( target, null, duration ) );
		target.ClearConditions( false, true, false );

		if ( CheckForUpgrade( 0, 0 ) ) {
			target.AddTempImmunity( ResistType.SLOW, duration );
			target.AddTempImmunity( ResistType.RESTRAIN, duration );
			target.AddTempImmunity( ResistType.STAGGERED, duration );
		}
	}

	public override void DoSkill( BaseClass user, Cell cell, bool costsSpirit, float attackStrength ) {
		base.DoSkill( user, cell, costsSpirit, attackStrength );
		SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", 0.1f );
	}

	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot( FModEvents.StormcallerStaticCharge, mLastUser.StageObject.transform.position );
	}

	/// <summary>
	/// Every cell of the grid is passed in, which leaves all filtering, any range limit included,
	/// to GetAvailableTargets.
	/// </summary>
	public override System.Collections.Generic.List<Cell> GetTargettableCells( Unit unit ) {
		return unit.GetAvailableTargets( CombatEngineTIO.Instance.CellGrid.Cells, this );
	}
}
