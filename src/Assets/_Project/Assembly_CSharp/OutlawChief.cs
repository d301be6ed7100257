/*
 * Defines a melee enemy built from four ability objects. Its AI always offers LeapingStrike,
 * Stagger and MarkAndCleave, and by chance puts NoQuarter ahead of them.
 * ConsiderTargetViabilityFromCell scores cells for Stagger and LeapingStrike and gives 1 to any
 * other skill, while GetPreferredDistance returns one cell for every skill.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlawChief : BaseEnemy
{
	protected override bool CanShowViolentDeath
	{
		get
		{
			return true;
		}
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	public OutlawChief()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.MALE0);
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		mSkills.Add(new AbilityChiefMarkAndCleave(this));
		mSkills.Add(new AbilityChiefStagger(this));
		mSkills.Add(new AbilityChiefLeapingStrike(this));
		mSkills.Add(new AbilityChiefNoQuarter(this));
		ClassName = "OutlawChief";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.AxeBlock;
		DeathCry = FModEvents.OutlawChiefDeath;
	}

	public override int GetPreferredDistance(BaseSkill skill)
	{
		return 1;
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Stagger")
		{
			// Stagger is scored as a knockback with factor 0.5.
			return TioAiPlayer.CellValueForKnockback(skill, cell, target, 0.5f);
		}
		if (skill.IdName == "LeapingStrike")
		{
			try
			{
				// LeapingStrike needs standable cells on both sides of the pair: behind the target
				// as seen from the cell, and behind the cell as seen from the target. Any
				// exception from these lookups is swallowed, and the cell then scores 0.
				if (cell.GetCellBehind(target.StageObject.Cell).CanWeStandHere && target.StageObject.Cell.GetCellBehind(cell).CanWeStandHere)
				{
					switch (cell.GetDistance(target.StageObject.Cell))
					{
					case 1:
						return TioAiPlayer.CellValueForKnockback(skill, cell, target, 0.65f);
					case 2:
					{
						// At distance 2, a target with any unit beside it scores 0.
						if (target.StageObject.Cell.GetValidCellNeighboursWithUnits().Count > 0)
						{
							return 0f;
						}
						cell.GetCelInDirection(Hexagon.GetHexDirection(cell, target.StageObject.Cell));
						if (!cell.IsTaken)
						{
							return 0.95f;
						}
						break;
					}
					}
				}
			}
			catch (System.Exception)
			{
			}
			return 0f;
		}
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		// Random.Range with int bounds yields 0 to 99, and num2 counts adjacent non-player units.
		// One such neighbour gives NoQuarter a 36-in-100 chance and two give 71; three or more
		// always pass, since 105 exceeds 99.
		int num = Random.Range(0, 100);
		int num2 = 0;
		List<Cell> validCellNeighboursWithUnits = StageObject.Cell.GetValidCellNeighboursWithUnits();
		foreach (Cell item in validCellNeighboursWithUnits)
		{
			if (!item.Unit.CharacterClass.IsGoodGuy)
			{
				num2++;
			}
		}
		if (num2 > 0 && num <= num2 * 35)
		{
			AiCombatDesire aiCombatDesire = new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("NoQuarter"));
			aiCombatDesire.CanStillAttackWithoutTarget = true;
			list.Add(aiCombatDesire);
		}
		list.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("LeapingStrike")));
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Stagger")));
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("MarkAndCleave")));
		return list;
	}
}
