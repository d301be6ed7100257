/*
 * Tempest drops a series of strikes around a chosen cell, one every 0.35 s. DoSkill resets the
 * strike counter and the list of struck unit IDs before scheduling DoAnimation, and DealDamage
 * starts the CastOnRandomSpot coroutine that does the work. The first strike hits the targeted
 * cell and later ones hit cells from GetRandomAdjacentCell. A unit on the cell takes damage,
 * possibly critical, and gets a static-charge debuff; an empty cell damages obstacles instead.
 */
using UnityEngine;

public class AbilityTempest : PlayerSkill {
	/// <summary>
	/// DoSkill and the coroutine share mNumCasts. It is reset both before a cast and after the
	/// coroutine finishes.
	/// </summary>
	private int mNumCasts;
	private System.Collections.Generic.List<string> mTargetsStruck;

	public AbilityTempest( BaseClass c ) : base( c ) {
		IdName = "Tempest";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		CanTargetEmptyCell = true;
		CanTargetAlly = true;

		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;

		mResourceSkillAnimation = "Attack3";
		mToolTipInfo.aoeDetails = "7";
		mToolTipInfo.hexPreviewAnim = "Random";
		mToolTipInfo.castTimeInfo = "Instant";
	}

	public override void PostInit() {
		base.PostInit();
		UpgradeData.GetUpgrade( 0, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 0, 1 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 0 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f );
		UpgradeData.GetUpgrade( 1, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 2, 3 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 3, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
	}

	private System.Collections.IEnumerator CastOnRandomSpot() {
		// Strikes start at 4; (0,1) adds 2, (1,0) adds 1 and (2,3) adds 2, so the count runs from
		// 4 to 9.
		int numStrikes = 4;
		if ( CheckForUpgrade( 0, 1 ) ) numStrikes += 2;
		if ( CheckForUpgrade( 1, 0 ) ) numStrikes ++;
		if ( CheckForUpgrade( 2, 3 ) ) numStrikes += 2;

		// The post-increment makes mNumCasts 1 on the first pass, which selects the targeted cell.
		// With 4 strikes, the body runs for values 1 to 4.
		while ( mNumCasts++ < numStrikes ) {
			FModSounds.Instance.PlayOneShot( FModEvents.StormcallerTempestStrike );
			
			Cell castHere = null;
			// The pick is retried until it gives a non-null cell whose GameObject is active in the
			// hierarchy. Nothing stops several strikes from choosing the same cell.
			while ( castHere == null || !castHere.gameObject.activeInHierarchy ) {
				castHere = mNumCasts == 1 ? mLastCellTargetted : CombatEngineTIO.Instance.CellGrid.GetRandomAdjacentCell( mLastCellTargetted, true, false );
			}
			GameObject tempGO = GameObject.Instantiate( Loader.Instance.LoadAsset( "Prefabs/Combat/CharacterAbilities/Stormcaller/Tempest/tempest.prefab" ) );
			tempGO.transform.position = castHere.transform.position;
			( tempGO.transform.GetChild( 0 ) ).GetComponent<AbilityArtPrefabBase>().Skill = this;

			Unit enemyAtCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell( castHere );
			// No side check is made, so any unit GetUnitOfCell returns is hit, allies included.
			if ( enemyAtCell != null ) {
				FModSounds.Instance.PlayOneShot( FModEvents.StormcallerTempestHitLanded );
				BaseClass defender = enemyAtCell.CharacterClass;
				float damage = GetDamageAmount( mLastUser, mDamageStrength );

				bool isCrit = false;
				if ( _CheckForCrit( mLastUser, defender, 0f ) ) {
					isCrit = true;
					damage = GetCritDamageAmount( damage );
				}

				defender.TakeDamage( this, mDamageType, damage, mLastUser, isCrit );

				// The debuff is added only when none with id staticCharge is present, so repeated
				// strikes never stack it. 999 is its duration argument.
				if ( defender.CurrentDebuffs.Find( ( d ) => d.UniqueNameId == "staticCharge" ) == null ) {
					defender.AddDebuff( new DebuffStaticCharge( defender, null, 999 ) );
				}

				mTargetsStruck.Add( defender.UNIQUE_ID.ToString() );
			} else {
				DealDamageToObstacles( castHere as MyHexagon );
			}

			yield return new WaitForSeconds( 0.35f );
		}

		yield return new WaitForSeconds( 0.3f );
		CheckIfDone();
		mNumCasts = 0;
	}

	protected override void DealDamage( float attackStrength ) {
		base.DealDamage( attackStrength );

		SystemsManager.Instance.StartChildCoroutine( CastOnRandomSpot() );
	}

	protected override System.Collections.Generic.List<Cell> GetTargettedCells( Cell targetCell, Cell castingCell, bool showDamagePreview = false ) {
		System.Collections.Generic.List<Cell> targets = new System.Collections.Generic.List<Cell>();

		// A null target cell yields an empty preview list. Otherwise the preview is the target
		// plus its neighbours, matching the aoe count of 7 on a full hex ring.
		if ( targetCell != null ) {
			targets = targetCell.GetNeighbours();
			targets.Add( targetCell );
		}

		return targets;
	}

	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot( FModEvents.StormcallerTempest );
	}

	public override void DoSkill( BaseClass user, Cell cell, bool costsSpirit, float attackStrength ) {
		mNumCasts = 0;
		base.DoSkill( user, cell, costsSpirit, attackStrength );
		mTargetsStruck = new System.Collections.Generic.List<string>();
		SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", 0.1f );
	}
}
