/*
 * A melee sweep that hits the cells from CellGrid.Get2CellsAroundUserNearTarget beside the caster
 * on the clicked side. Empty cells in that set are damaged as obstacles. If no unit stands in the
 * set, nothing else happens. Otherwise upgrade debuffs go on every unit first, then each unit that
 * does not block or dodge takes the same full damage. The hit sound plays whenever any unit was
 * present.
 */
using System.Collections.Generic;
using UnityEngine;
public class AbilitySweepingSpear : PlayerSkill
{
	public AbilitySweepingSpear(BaseClass c)
		: base(c)
	{
		IdName = "SweepingSpear";
		mResourceSkillAnimation = "Attack2";
		CanTargetEmptyCell = true;
		mToolTipInfo.aoeDetails = "3";
		mToolTipInfo.hexPreviewAnim = "AdjacentLeftOrRight";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	public override void PostInit()
	{
		base.PostInit();
		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		List<Cell> targettedCells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
		// Units gathered from each cell's Unit property decide whether the sweep continues and
		// which units get upgrade debuffs.
		List<BaseClass> list = new List<BaseClass>();
		foreach (Cell item in targettedCells)
		{
			if (item.Unit != null)
			{
				list.Add(item.Unit.CharacterClass);
			}
			else
			{
				DealDamageToObstacles(item as MyHexagon);
			}
		}
		if (list.Count <= 0)
		{
			return;
		}
		// Upgrade (1,1) slows every unit in the sweep. Like the mark below, it is applied before
		// and regardless of the block or dodge roll.
		if (CheckForUpgrade(1, 1))
		{
			foreach (BaseClass item2 in list)
			{
				DebuffSlow property = new DebuffSlow(item2, null, 1);
				item2.AddDebuff(property);
			}
		}
		// Upgrade (1,3) applies a mark with argument 2 to every unit in the sweep.
		if (CheckForUpgrade(1, 3))
		{
			foreach (BaseClass item3 in list)
			{
				DebuffMarked property2 = new DebuffMarked(item3, null, 2);
				item3.AddDebuff(property2);
			}
		}
		for (int i = 0; i < targettedCells.Count; i++)
		{
			Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targettedCells[i]);
			if (!(unitOfCell != null))
			{
				continue;
			}
			BaseClass characterClass = unitOfCell.CharacterClass;
			if (!CheckForBlockOrDodge(characterClass))
			{
				list.Add(characterClass);
				// Damage is recomputed per unit at full strength, with no falloff between cells. A
				// crit replaces it with the crit amount.
				float num = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
				bool isCrit = false;
				if (_CheckForCrit(mLastUser, characterClass))
				{
					isCrit = true;
					num = GetCritDamageAmount(num);
				}
				characterClass.TakeDamage(this, mDamageType, num, mLastUser, isCrit);
			}
		}
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieAttackHit, mLastUser.StageObject.transform.position);
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		// In the preview, every unit's estimate uses the first unit found as the reference cell,
		// with a difficulty modifier of 1.
		List<Cell> list = CellGrid.Get2CellsAroundUserNearTarget(castingCell, targetCell);
		if (showDamagePreview)
		{
			BaseClass baseClass = null;
			float difficultyModifier = 1f;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Unit != null)
				{
					if (baseClass == null)
					{
						baseClass = list[i].Unit.CharacterClass;
					}
					float num = EstimatePotentialDamageFromAttack(list[i], castingCell, difficultyModifier, baseClass.StageObject.Cell);
					list[i].Unit.CharacterClass.UpdateDamagePreview(num);
				}
			}
		}
		return list;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Any valid neighbour of the caster can be clicked, empty or not, because
		// CanTargetEmptyCell is set.
		return unit.Cell.GetValidCellNeighbours();
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieSweepingSpear, mLastUser.StageObject.transform.position);
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}
}
