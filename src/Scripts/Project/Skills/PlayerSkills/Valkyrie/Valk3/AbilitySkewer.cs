/*
 * A melee thrust along a two-cell line from the caster toward the target, with damage dropping by
 * a quarter at each step. If the line holds exactly one unit, a unit in the first cell is knocked
 * back (upgrade 0,0 only) and a unit in the second cell is pulled toward the caster.
 * GetIsPushAbility and GetIsPullAbility report these conditions from the clicked cell's distance.
 * Upgrades may add bleed and slow to every unit hit. Obstacles in taken cells without a unit are
 * damaged instead.
 */
using System.Collections.Generic;
using UnityEngine;
public class AbilitySkewer : PlayerSkill
{
	public AbilitySkewer(BaseClass c)
		: base(c)
	{
		IdName = "Skewer";
		mResourceSkillAnimation = "Attack1";
		mToolTipInfo.aoeDetails = "2";
		mToolTipInfo.hexPreviewAnim = "CenterPlusLeftOrRight";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
	}

	public override bool GetIsPushAbility(Cell target)
	{
		// Push needs upgrade (0,0), an adjacent clicked cell, and exactly one unit in the two-cell
		// line.
		if (CheckForUpgrade(0, 0) && target.GetDistance(mLastUser.StageObject.Cell) == 1 && GetTargettedCells(target, mLastUser.StageObject.CharacterUnit.Cell).FindAll((Cell d) => d.Unit != null).Count == 1)
		{
			return true;
		}
		return false;
	}

	public override bool GetIsPullAbility(Cell target)
	{
		// Pull needs no upgrade: the clicked cell is two away and the line holds exactly one unit.
		if (target.GetDistance(mLastUser.StageObject.Cell) == 2 && GetTargettedCells(target, mLastUser.StageObject.CharacterUnit.Cell).FindAll((Cell d) => d.Unit != null).Count == 1)
		{
			return true;
		}
		return false;
	}

	public override void PostInit()
	{
		base.PostInit();
		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		List<Cell> targettedCells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
		// The starting damage is computed once and then reduced along the line, not recomputed per
		// target.
		float num = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
		bool flag = false;
		// Units are counted before any rolls, so a unit that blocks or dodges still counts toward
		// the exactly-one-unit rule for push and pull.
		int count = targettedCells.FindAll((Cell d) => d.Unit != null).Count;
		for (int i = 0; i < targettedCells.Count; i++)
		{
			if (targettedCells[i].IsTaken)
			{
				Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targettedCells[i]);
				// mLastTarget is overwritten for each taken cell, even when no unit is found
				// there.
				mLastTarget = unitOfCell;
				if (unitOfCell != null)
				{
					// A unit that blocks or dodges gets no damage, debuff, knockback or pull.
					if (!CheckForBlockOrDodge(unitOfCell.CharacterClass))
					{
						// Marks that at least one unit was hit, so the hit sound below plays only
						// then.
						flag = true;
						bool isCrit = false;
						float hitDamage = num;
						if (_CheckForCrit(mLastUser, unitOfCell.CharacterClass))
						{
							isCrit = true;
							hitDamage = GetCritDamageAmount(num);
						}
						unitOfCell.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, isCrit);
						if (CheckForUpgrade(1, 3))
						{
							unitOfCell.CharacterClass.AddDebuff(new DebuffBleed(unitOfCell.CharacterClass, mLastUser, 3));
						}
						if (CheckForUpgrade(1, 1))
						{
							unitOfCell.CharacterClass.AddDebuff(new DebuffSlow(unitOfCell.CharacterClass, null, 1));
						}
						// Index 0 is the cell next to the caster (knockback). Any later index is
						// the far cell (pull toward the caster).
						if (i == 0)
						{
							if (CheckForUpgrade(0, 0) && count == 1)
							{
								unitOfCell.KnockbackCharacter(mLastUser.StageObject.Cell);
							}
						}
						else if (count == 1)
						{
							unitOfCell.PullCharacter(mLastUser.StageObject.Cell);
						}
					}
				}
				else
				{
					// A taken cell without a unit is treated as an obstacle and damaged as one.
					DealDamageToObstacles(targettedCells[i] as MyHexagon);
				}
			}
			// Falloff applies after every cell, occupied or not: 100 damage on the first cell
			// becomes 75 on the second.
			num -= num * 0.25f;
		}
		if (flag)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieAttackHit, mLastUser.StageObject.transform.position);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		HexDirection hexDirection = Hexagon.GetHexDirection(castingCell, targetCell);
		List<Cell> cellsInDirectionFromStart = GetCellsInDirectionFromStart(castingCell, hexDirection, 2);
		// In the preview, each unit's estimate uses the first unit found in the line as the
		// reference cell.
		if (showDamagePreview)
		{
			BaseClass baseClass = null;
			for (int i = 0; i < cellsInDirectionFromStart.Count; i++)
			{
				if (cellsInDirectionFromStart[i].Unit != null)
				{
					if (baseClass == null)
					{
						baseClass = cellsInDirectionFromStart[i].Unit.CharacterClass;
					}
					if (baseClass != null)
					{
						float num = EstimatePotentialDamageFromAttack(cellsInDirectionFromStart[i], castingCell, 1f, baseClass.StageObject.Cell);
						cellsInDirectionFromStart[i].Unit.CharacterClass.UpdateDamagePreview(num);
					}
				}
			}
		}
		return cellsInDirectionFromStart;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Clicks may be up to two cells away in any direction; GetTargettedCells turns the click
		// into a direction only.
		return GetAdjacentlyTargettableCells(unit, 2);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieSkewer, mLastUser.StageObject.transform.position);
	}
}
