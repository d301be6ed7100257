/*
 * Single-target fire lance for the Pyrolancer. DealDamage announces fire on the targeted cell,
 * then checks for block or dodge. On a hit, it deals damage scaled by the caster's burning
 * multiplier, applies burn stacks, and adds whichever debuffs the upgrades grant. A kill with
 * upgrade (3,0) refills the caster's overshield. If the cell is empty or the attack is blocked,
 * the obstacles on the cell are hit instead. The damage preview uses the same burning multiplier,
 * and both paths require mLastUser to be a Pyrolancer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityBlazingLance : PlayerSkill
{
	public AbilityBlazingLance(BaseClass c)
		: base(c)
	{
		IdName = "BlazingLance";
		mResourceSkillAnimation = "Attack3";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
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
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	/// <summary>
	/// One burn stack, or two with upgrade (0,1).
	/// </summary>
	private int BurnStackBonus()
    {
		int stacks = 1;
		if (CheckForUpgrade(0, 1))
        {
			stacks++;
		}
		return stacks;
	}

	/// <summary>
	/// Unlike the Guardian skills, this scales mDamageStrength by the incoming attackStrength.
	/// </summary>
	protected override void DealDamage(float attackStrength)
	{
		// The fire element event fires on the cell whether the attack later hits, misses or finds
		// no unit.
		EventManager.Instance.TriggerCastElementTypeOnCell(mLastCellTargetted, ElementType.FIRE);
		Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
		// An empty cell and a blocked or dodged attack both fall through to obstacle damage.
		if (unitOfCell != null && !CheckForBlockOrDodge(unitOfCell.CharacterClass))
		{
			float damageAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);
			bool crit = false;
			if (_CheckForCrit(mLastUser, unitOfCell.CharacterClass))
			{
				crit = true;
				damageAmount = GetCritDamageAmount(damageAmount);
			}
			// The burning multiplier is applied after the crit, so both stack: with 50 after the
			// crit and a multiplier of 1.5, the target takes 75.
			float damage = damageAmount * ((Pyrolancer)mLastUser).GetBurningMultiplier();

			unitOfCell.CharacterClass.TakeDamage(this, mDamageType, damage, mLastUser, crit);
			// Burn is applied after the damage, so the multiplier above reflects the burning state
			// before this hit.
			unitOfCell.CharacterClass.ApplyBurnToTarget(BurnStackBonus());
			if (CheckForUpgrade(0, 0))
            {
				// With upgrade (0,0), the target is taunted to the caster for 2 turns, or 3 if
				// upgrade (2,0) is also held.
				DebuffTaunt debuff = new DebuffTaunt(unitOfCell.CharacterClass, mLastUser, CheckForUpgrade(2, 0) ? 3 : 2);
				unitOfCell.CharacterClass.AddDebuff(debuff);

			}
			// Upgrades (3,1) and (2,0) each add a one-turn debuff: Marked and Disabled
			// respectively.
			if (CheckForUpgrade(3, 1))
            {
				unitOfCell.CharacterClass.AddDebuff(new DebuffMarked(unitOfCell.CharacterClass, null, 1));
			}
			if (CheckForUpgrade(2, 0))
            {
				unitOfCell.CharacterClass.AddDebuff(new DebuffDisabled(unitOfCell.CharacterClass, null, 1));
			}
			// Upgrade (1,3) adds a one-turn FOCUS stat modifier of 0.1 labelled as reduced
			// healing.
			if (CheckForUpgrade(1, 3))
            {
				unitOfCell.CharacterClass.AddDebuff(new DebuffGenericStatMod(unitOfCell.CharacterClass, null, 1, .1f, "Healing Reduced",
					"Greatly reduces incoming heals", CharacterEnums.CharacterSubStats.FOCUS, true));
            }
			// Checked after all debuffs are applied; only a hit that leaves the target dead
			// triggers the shield refill.
			if (!unitOfCell.CharacterClass.IsAlive)
            {
				if (CheckForUpgrade(3, 0))
                {
					if (mLastUser.HasBuff(ResistType.OVERSHIELD))
                    {
						// Only the first overshield found is refilled, to its FullShieldValue.
						foreach (BuffBase buff in mLastUser.CurrentBuffs)
                        {
							if (buff.Type == ResistType.OVERSHIELD)
                            {
								((BuffOvershield)buff).TempHp = ((BuffOvershield)buff).FullShieldValue;
								break;
							}
                        }
                    }
                }
			}
		}
		else
		{
			// The lance falls back to hitting obstacles on the targeted hexagon.
			DealDamageToObstacles(mLastCellTargetted as MyHexagon);
		}
	}

	/// <summary>
	/// Targeting is the base single cell; the preview is added here only when the target cell holds
	/// a unit.
	/// </summary>
	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
	{
		List<Cell> result = base.GetTargettedCells(targetCell, castingCell, false);
		if (showDamagePreview && targetCell.Unit != null)
		{
			// The preview scale includes the burning multiplier but not burn stacks or crit.
			float damageScale = 1 * ((Pyrolancer)mLastUser).GetBurningMultiplier();
			float num = EstimatePotentialDamageFromAttack(targetCell, castingCell, damageScale);
			targetCell.Unit.CharacterClass.UpdateDamagePreview(num);
		}
		return result;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerBlazingLance);
	}
}
