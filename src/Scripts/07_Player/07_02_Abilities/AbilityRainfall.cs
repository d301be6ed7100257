/*
 * Rainfall marks a cell and heals whatever stands there at later end-of-turn events; out of combat
 * it heals in one lump sum instead. DoSkill resets the use counter and drops any listeners left
 * from an earlier cast. DealDamage then registers EndOfTurn and OnCombatEnd with the EventManager.
 * Each EndOfTurn call counts one use and starts DoHeal, and the listeners are removed after
 * TotalUses calls or when combat ends. DoHeal holds an end-of-round block while it heals, clears
 * burn and casts water on the cell.
 */
using UnityEngine;

public class AbilityRainfall : PlayerSkill {
	/// <summary>
	/// CurTimesUsed counts EndOfTurn calls since the last cast. TotalUses is how many heals one
	/// cast gives: 3, or 1 once upgrade (1,2) widens the area.
	/// </summary>
	private int CurTimesUsed = 0;
	private int TotalUses = 3;

	public AbilityRainfall( BaseClass c ) : base( c ) {
		IdName = "Rainfall";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
		CanTargetSelf = false;
		CanTargetEmptyCell = true;
		CanTargetAlly = true;
		ForUseOnAlly = true;
		CanWeCrit = false;
		RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;

		mResourceSkillAnimation = "Attack6";
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "Instant";

		SkillBarInfoType = InfoBarDetailEnum.SelectLocation;
		CanUseOutOfCombat = true;
	}

	public override void PostInit() {
		base.PostInit();
		UpgradeData.GetUpgrade( 0, 0 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 0, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 1, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 1, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1 );
		UpgradeData.GetUpgrade( 1, 2 ).SetEffect( AbilityUpgradeEffectEnum.CUSTOM, 1 );
		UpgradeData.GetUpgrade( 1, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 2 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 2, 3 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 0 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
		UpgradeData.GetUpgrade( 3, 1 ).SetEffect( AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1 );
	}

	public override void OnPlayAudio() {
		FModSounds.Instance.PlayOneShot( FModEvents.StormcallerRainfallCast, mLastUser.StageObject.transform.position );
	}

	protected override void DealDamage( float attackStrength ) {
		base.DealDamage( attackStrength );
		EventManager.Instance.AddEndOfTurnCombatListener( EndOfTurn );
		EventManager.Instance.OnCombatEnd += OnCombatEnd;
	}

	private void OnCombatEnd( EndOfCombatReason r ) {
		RemoveListeners();
	}

	private void RemoveListeners() {
		EventManager.Instance.RemoveEndOfTurnCombatListener( EndOfTurn );
		EventManager.Instance.OnCombatEnd -= OnCombatEnd;
	}

	/// <summary>
	/// The passed unit is ignored, so every end-of-turn event the EventManager raises counts as one
	/// use. With TotalUses 3, the third call starts the last heal and unsubscribes.
	/// </summary>
	private void EndOfTurn( BaseClass bc ) {
		CurTimesUsed++;
		SystemsManager.Instance.StartChildCoroutine( DoHeal() );
		if ( CurTimesUsed >= TotalUses ) {
			RemoveListeners();
		}
	}

	private System.Collections.IEnumerator DoHeal() {
		// This block is released only after the final 0.8 s wait, so it must stay paired with
		// RemoveEndOfRoundBlock. Each cell's work sits in its own try, so an exception is logged
		// and the loop still reaches the release.
		ShortGuid blockingListener = CombatEngineTIO.Instance.AddEndOfRoundBlock( "Rainfall DOT" );

		yield return new WaitForSeconds( 0.4f );

		System.Collections.Generic.List<Cell> renewableAllies = new System.Collections.Generic.List<Cell>();
		// If collecting cells throws, the exception is dropped and the list keeps whatever was
		// added before it.
		try {
			renewableAllies.Add( mLastCellTargetted );

			if ( CheckForUpgrade( 1, 2 ) ) {
				renewableAllies.AddRange( mLastCellTargetted.GetValidCellNeighbours() );
			}
		} catch ( System.Exception ) {

		}

		FModSounds.Instance.PlayOneShot( FModEvents.StormcallerRainfallProc );
		for ( int i = 0; i < renewableAllies.Count; i++ ) {
			try {
				// Cells that are not valid for combat, or are forced untargettable, get no visual,
				// heal or water trigger.
				if ( renewableAllies[i].ValidHexInCombat && !renewableAllies[i].ForceUntargettable ) {
					GameObject tempGO = GameObject.Instantiate( Loader.Instance.LoadAsset( "Prefabs/Combat/CharacterAbilities/Stormcaller/Rainfall/rainfall.prefab" ) );
					tempGO.transform.position = renewableAllies[i].transform.position;
					( tempGO.transform.GetChild( 0 ) ).GetComponent<AbilityArtPrefabBase>().Skill = this;

					( ( MyHexagon ) renewableAllies[i] ).MarkAsAllyTargetAffected( false );

					Unit allyAtCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell( renewableAllies[i] );
					if ( allyAtCell != null ) {
						// The heal is GetHealAmount rounded. Spirit rises by 2, or by 4 with
						// upgrade (0,0). Burn is removed, then blocked for 3, along with fire
						// resist for 3.
						mLastUser.CastHeal( allyAtCell.CharacterClass, Utility.RoundToInt( GetHealAmount( mLastUser, mDamageStrength ) ) );
						allyAtCell.CharacterClass.ModifySpirit( CheckForUpgrade( 0, 0 ) ? 4 : 2, true );

						allyAtCell.CharacterClass.RemoveDebuffByType( ResistType.BURN );
						allyAtCell.CharacterClass.AddTempImmunity( ResistType.BURN, 3 );
						allyAtCell.CharacterClass.AddTempResist( ResistType.FIRE, 3 );
					}

					// The water element is cast on the cell whether or not a unit stands there.
					EventManager.Instance.TriggerCastElementTypeOnCell( renewableAllies[i], ElementType.WATER );
				}
			} catch ( System.Exception s ) {
				Debug.LogError( s.Message );
			}
		}

		yield return new WaitForSeconds( 0.8f );
		CombatEngineTIO.Instance.RemoveEndOfRoundBlock( blockingListener );
	}

	public override string OutOfCombatDescription {
		get {
			// Out of combat all uses land at once, so a per-tick heal of 12 with TotalUses 3 shows
			// and heals 36.
			string healAmount = Utility.RoundToInt( GetHealAmount( mLastUser, mDamageStrength ) * ( TotalUses ) ).ToString();
			return "恢复单个目标 " + healAmount + "HP";
		}
	}

	public override void OutOfCombatUse( BaseClass bc ) {
		base.OutOfCombatUse( bc );
		float healAmount = Utility.RoundToInt( GetHealAmount( mLastUser, mDamageStrength ) * ( TotalUses ) );
		mLastUser.CastHeal( bc, ( int ) healAmount );
	}

	public override void DoSkill( BaseClass user, Cell cell, bool costsSpirit, float attackStrength ) {
		base.DoSkill( user, cell, costsSpirit, attackStrength );

		if ( CheckForUpgrade( 1, 2 ) ) {
			TotalUses = 1;
		}

		RemoveListeners();
		CurTimesUsed = 0;

		SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", 0.1f );
	}
}
