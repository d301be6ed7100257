/*
 * The caster flies in a straight line to an empty cell at least two steps away and damages units
 * passed on the way. DoSkill moves the caster's occupancy to the destination at once. It starts
 * DoDamage, which waits 0.45 seconds, launches DoFlightAnim and then checks each path cell but the
 * last at 0.09-second intervals. DoFlightAnim tweens the sprite to the destination over one second
 * and triggers the landing animation when close. It then snaps the sprite to the cell and calls
 * OnAttackAnimComplete half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
public class AbilityTakeFlight : PlayerSkill
{
	/// <summary>
	/// The caster's cell before the move, recorded in DoSkill just before occupancy moves.
	/// </summary>
	private Cell playerCellAtStartOfAttack;

	public AbilityTakeFlight(BaseClass c)
		: base(c)
	{
		IdName = "TakeFlight";
		CanTargetEmptyCell = true;
		mCanOnlyTargetEmptyCell = true;
		CanWeCrit = false;
		RequiresLineOfSight = LineOfSightType.LOS_PARTIAL_TREATED_AS_NOTHING;
		mResourceSkillAnimation = "Attack5";
		IsMovementTypeAbility = true;
		mToolTipInfo.aoeDetails = "4";
		mToolTipInfo.hexPreviewAnim = "MiddleRow";
		mToolTipInfo.castTimeInfo = "Instant";
		SkillBarInfoType = InfoBarDetailEnum.SelectDestination;
	}

	public override void PostInit()
	{
		base.PostInit();
		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	private IEnumerator DoDamage()
	{
		// The path and the damage are both fixed before the first wait, so later changes to the
		// target do not alter them.
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
		// The amount comes from mDamageStrength alone, so every unit on the path takes the same
		// base damage before crits.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength);
		yield return new WaitForSeconds(0.45f);
		SystemsManager.Instance.StartChildCoroutine(DoFlightAnim());
		// Stopping at Count - 1 leaves out the last path cell, which is the landing cell.
		for (int i = 0; i < cells.Count - 1; i++)
		{
			yield return new WaitForSeconds(0.09f);
			// Empty cells are skipped, and so is the cell the caster now occupies.
			if (!cells[i].IsTaken || mLastUser.StageObject.Cell == cells[i])
			{
				continue;
			}
			Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// mLastTarget follows each taken cell, even one without a unit.
			mLastTarget = unitOfCell;
			if (unitOfCell != null)
			{
				if (!CheckForBlockOrDodge(unitOfCell.CharacterClass))
				{
					bool isCrit = false;
					float hitDamage = dmgAmount;
					if (_CheckForCrit(mLastUser, unitOfCell.CharacterClass))
					{
						isCrit = true;
						hitDamage = GetCritDamageAmount(dmgAmount);
					}
					unitOfCell.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, isCrit);
					FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieTakeFlightHitLanded);
				}
			}
			else
			{
				DealDamageToObstacles(cells[i] as MyHexagon);
			}
		}
	}

	private IEnumerator DoFlightAnim()
	{
		Vector3 position = mLastUser.StageObject.transform.position;
		Vector3 position2 = mLastCellTargetted.transform.position;
		// The caster faces the destination. If it is not to the right (equal x included), the
		// caster faces left.
		bool faceRight = position2.x > position.x;
		mLastUser.StageObject.SetFacing(faceRight);
		bool hasPlayedLanding = false;
		Vector2Tween tween = new Vector2Tween();
		tween.Start(mLastUser.StageObject.transform.position, position2, 1f, ScaleFuncs.SineEaseOut);
		while (tween.State == TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			mLastUser.StageObject.transform.position = new Vector3(tween.CurrentValue.x, tween.CurrentValue.y, mLastUser.StageObject.transform.position.z);
			// The landing animation is triggered once, the first frame the caster is within 200
			// units horizontally of the destination.
			if (!hasPlayedLanding && Mathf.Abs(position2.x - mLastUser.StageObject.transform.position.x) < 200f)
			{
				hasPlayedLanding = true;
				mLastUser.SetTriggerAnim("PlayExtraAnim0", true);
			}
			yield return null;
		}
		// After the tween, the caster's current cell is marked and the sprite snaps exactly onto
		// it to remove any tween offset.
		if (mLastUser.StageObject.Cell != null)
		{
			(mLastUser.StageObject.Cell as MyHexagon).MarkAsTurnover();
			mLastUser.StageObject.transform.position = mLastUser.StageObject.Cell.transform.position;
		}
		yield return new WaitForSeconds(0.5f);
		OnAttackAnimComplete();
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		// The path length equals the distance to the clicked cell, so the line ends on the
		// destination.
		List<Cell> cellsInDirectionFromStart = GetCellsInDirectionFromStart(castingCell, Hexagon.GetHexDirection(castingCell, targetCell), castingCell.GetDistance(targetCell));
		if (showDamagePreview)
		{
			foreach (Cell item in cellsInDirectionFromStart)
			{
				// Only units that are not on the good side get a damage preview.
				if (item.Unit != null && !item.Unit.CharacterClass.IsGoodGuy)
				{
					float num = EstimatePotentialDamageFromAttack(item, castingCell, 1f, targetCell);
					item.Unit.CharacterClass.UpdateDamagePreview(num);
				}
			}
		}
		return cellsInDirectionFromStart;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		List<Cell> adjacentlyTargettableCells = GetAdjacentlyTargettableCells(unit, Range, true, true);
		// Occupied cells and cells within one step are removed, so the destination is empty and at
		// least two steps away within Range.
		adjacentlyTargettableCells.RemoveAll((Cell c) => c.IsTaken || c.GetDistance(unit.Cell) <= 1);
		return adjacentlyTargettableCells;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
		SystemsManager.Instance.StartChildCoroutine(DoDamage());
		playerCellAtStartOfAttack = mLastUser.StageObject.Cell;
		// Occupancy moves to the destination before the flight plays, so the grid already treats
		// the caster as landed while the sprite is in the air.
		mLastUser.StageObject.Cell.SetOccupiedObject(null);
		mLastUser.StageObject.Cell = mLastCellTargetted;
		mLastUser.StageObject.Cell.SetOccupiedObject(mLastUser.StageObject);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieTakeFlight);
	}
}
