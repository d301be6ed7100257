/*
 * Guardian line attack that strikes 2 cells outward from the caster, or 3 with upgrade (0,0), in
 * the direction of the chosen cell. DealDamage starts a coroutine that spawns one effect prefab
 * per cell at 0.4-second intervals and then ends the caster's turn. Each prefab is handed this
 * skill. AdditionalDamageCallback resolves one cell per call, using mCurCell as a shared cursor
 * that DoSkill resets to 0. Without upgrade (0,1), damage falls off by 15% for each cell further
 * along the line, both in the hit and in the damage preview.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityRushOfLight : PlayerSkill
{
	/// <summary>
	/// Index into the targeted line of the next cell to resolve. It is reset in DoSkill and
	/// advanced on every callback.
	/// </summary>
	private int mCurCell;

	public AbilityRushOfLight(BaseClass c)
		: base(c)
	{
		IdName = "HolyBarrage";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
		mResourceSkillAnimation = "Attack3";
		mToolTipInfo.aoeDetails = "3";
		mToolTipInfo.castTimeInfo = "Instant";
		mToolTipInfo.hexPreviewAnim ="MiddleRow";
	}

	public override void PostInit()
	{
		base.PostInit();

		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	/// <summary>
	/// Each call resolves only the cell at mCurCell, then advances the cursor, so successive calls
	/// walk the line in order. Calls after the line ends only increment the cursor.
	/// </summary>
	public override void AdditionalDamageCallback()
	{
		float damageAmount = GetDamageAmount(mLastUser, mDamageStrength);

		if (!CheckForUpgrade(0, 1))
        {
			// Linear falloff by cell index: with a base of 100, cell 0 takes 100, cell 1 takes 85,
			// and cell 2 takes 70.
			damageAmount *= 1 - (mCurCell * 0.15f);
        }
		// The line is rebuilt from the current caster cell on every call, not stored.
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
		if (mCurCell < cells.Count)
		{
			// A cell with a unit is hit or missed; an empty cell tries the obstacles instead, with
			// the sound chosen by whether that succeeded.
			Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[mCurCell]);
			if (unitOfCell != null)
			{
				BaseClass target = unitOfCell.CharacterClass;
				if (!CheckForBlockOrDodge(target))
				{
					FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageHit, mLastUser.StageObject.transform.position);
					bool crit = false;
					if (_CheckForCrit(mLastUser, unitOfCell.CharacterClass))
					{
						crit = true;
						// The crit multiplier is applied after falloff, so a crit on a far cell
						// scales the reduced amount.
						damageAmount = GetCritDamageAmount(damageAmount);
					}
					unitOfCell.CharacterClass.TakeDamage(this, mDamageType, damageAmount, mLastUser, crit);
				}
				else
				{
					FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageMiss, mLastUser.StageObject.transform.position);

				}
			}
			else
			{
				if (DealDamageToObstacles(cells[mCurCell] as MyHexagon))
				{
					FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageHit, mLastUser.StageObject.transform.position);
				}
				else
				{
					FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrageMiss, mLastUser.StageObject.transform.position);
				}
			}
		}
		// Advances even on a miss or an empty cell, so a later cell is never hit twice or skipped.
		mCurCell++;
	}

	/// <summary>
	/// The visual sequence runs as a coroutine hosted on SystemsManager; damage arrives through
	/// AdditionalDamageCallback, not here.
	/// </summary>
	protected override void DealDamage(float attackStrength)
	{
		SystemsManager.Instance.StartCoroutine(DoAttacks());
	}

	/// <summary>
	/// Spawns one barrage prefab per cell and ends the turn one second after the last spawn, so the
	/// total time is 0.4 seconds per cell plus 1 second.
	/// </summary>
	private IEnumerator DoAttacks()
	{
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
		for (int i = 0; i < cells.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Guardian/HolyBarrage/HolyBarrage.prefab"));
			gameObject.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
			gameObject.transform.position = cells[i].transform.position;
			gameObject.transform.SetParent(cells[i].transform, true);
			// Mirrors the effect horizontally for cells left of the caster so it faces away from
			// them.
			if (cells[i].transform.position.x < mLastUser.StageObject.transform.position.x)
			{
				gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			yield return new WaitForSeconds(0.4f);
		}
		yield return new WaitForSeconds(1f);
		CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		// The line is 2 cells long, or 3 with upgrade (0,0); GetTargettableCells uses the same
		// size so the two stay in step.
		int num = (CheckForUpgrade(0, 0) ? 3 : 2);
		HexDirection hexDirection = Hexagon.GetHexDirection(castingCell, targetCell);
		List<Cell> cellsInDirectionFromStart = GetCellsInDirectionFromStart(castingCell, hexDirection, num);

		// The preview gives each unit on the line its own falloff-scaled estimate and passes the
		// first unit's cell as the reference cell for every estimate.
		if (showDamagePreview)
        {
			BaseClass curTarget = null;
			for (int i = 0; i < cellsInDirectionFromStart.Count; i++)
			{
				if (cellsInDirectionFromStart[i].Unit != null)
				{
					// curTarget is set once and stays the first unit found along the line.
					if (curTarget == null)
                    {
						curTarget = cellsInDirectionFromStart[i].Unit.CharacterClass;
                    }
					float damageScale = 1f;
					if (!CheckForUpgrade(0, 1))
                    {
						// Uses the same 15%-per-index falloff as the real hit, so the preview
						// matches it.
						damageScale *= 1 - (i * 0.15f);
                    }
					float error = EstimatePotentialDamageFromAttack(cellsInDirectionFromStart[i], castingCell, damageScale,
						curTarget.StageObject.Cell);
					cellsInDirectionFromStart[i].Unit.CharacterClass.UpdateDamagePreview(error);
				}
			}
		}

		return cellsInDirectionFromStart;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		int size = (CheckForUpgrade(0, 0) ? 3 : 2);

		return GetAdjacentlyTargettableCells(unit, size);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		// The cursor is reset before the animation is scheduled, so a new cast always starts at
		// the first cell.
		mCurCell = 0;
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianHolyBarrage, mLastUser.StageObject.transform.position);
	}
}
