/*
 * Defines a fire-focused player class that blocks to evade. Its constructor sets up the visuals, a
 * basic lance attack, six abilities and four desired combat positions, then asks the base class to
 * guarantee one of two starting skills. The passive is counted from neighbouring cells: each
 * adjacent unit with a burn debuff, or each empty adjacent cell holding a fire tile component,
 * adds one. The melee hit callback scales damage by 5% per count. The turn-start, stop-moving and
 * end-of-turn hooks rebuild the Fuelled by Fire buff so it follows the current position.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.Analytics;

public class Pyrolancer : PlayerBaseClass
{
	public override Color ClassTextColor
	{
		get
		{
			return Color.red;
		}
	}

	public override SexEnum PreferredSex
	{
		get
		{
			return SexEnum.MALE;
		}
	}

	public override string DialoguePortrait { get { return "pyrolancer"; } }

	public Pyrolancer()
		: base()
	{
		EvasionType = global::EvasionType.BLOCK;

		Archetype = ClassArchetype.OFFENSE;
		MainDamageType = ResistType.FIRE;

		mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Pyrolancer/pyrolancerImage";
		mCharacterIdlePosOffset = new Vector2(42f, 0);
		mCharacterIdleSize = new Vector2(178, 134);

		// The basic attack is added to mSkills before the abilities, so it sits first in the list
		// the base class walks; OnMeleeHitCallback is handed in as its hit callback.
		var attack = new WeaponAttack("pyrolancerBasicAttack", this);
		attack.InitWeaponAttack(ResistType.FIRE, LocalizationManager.GetTranslation("tio_PyrolancerBasicAttackName"), LocalizationManager.GetTranslation("tio_PyrolancerBasicAttackDescription"), 1.0f, 0f, FModEvents.PyrolancerBasicAttack, null, 1, "Attack0", null, OnMeleeHitCallback);
		attack.OnHitLandedSound = FModEvents.SwordImpale;

		mSkills.Add(attack);

		PlayerSkill ability = new AbilityBlazingLance(this);
		mSkills.Add(ability);

		ability = new AbilityPyromania(this);
		mSkills.Add(ability);

		ability = new AbilityWildfire(this);
		mSkills.Add(ability);

		ability = new AbilityReturnToCinder(this);
		mSkills.Add(ability);

		ability = new AbilityCrossfire(this);
		mSkills.Add(ability);

		ability = new AbilityInfernalPillar(this);
		mSkills.Add(ability);

		mWeaponType = WeaponType.Lance;

		mDesiredCombatPositions.Add(new BaseClass.DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add(new BaseClass.DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
		mDesiredCombatPositions.Add(new BaseClass.DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add(new BaseClass.DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
		DeathCry = FModEvents.MaleDeaths;
		VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.MALE1);
		ClassName = "Pyrolancer";
		ClassDescription = LocalizationManager.GetTranslation("tio_PyrolancerClassDescription");
		PassiveDescription = "Passive - Fuelled by Fire\nStanding next to a Burning enemy or cell increases Attack Power by 5% per stack";

		// Range(0, 100) yields 0 to 99, so only rolls 51 to 99 pick BlazingLance: 49 in 100,
		// leaving InfernalPillar 51. The chosen name is then unlocked by the base Init.
		string skillOrHam = UnityEngine.Random.Range(0, 100) > 50 ? "BlazingLance" : "InfernalPillar";
		ForceRequiredSkillsAtCreation(new List<string>() { skillOrHam });
	}

	/// <summary>
	/// Runs on each basic-attack hit. When the target stands on a cell, it casts fire there, then
	/// returns the dealt damage times the passive multiplier; e.g. 3 counted neighbours give 1.15,
	/// so 100 damage becomes 115.
	/// </summary>
	private float OnMeleeHitCallback(BaseClass target, bool didWeCrit, float damageDealt)
	{
		// Each link is checked because a target may lack a stage object or cell; the damage
		// scaling below runs either way.
		if (target != null && target.StageObject != null && target.StageObject.Cell != null)
		{
			EventManager.Instance.TriggerCastElementTypeOnCell(target.StageObject.Cell, ElementType.FIRE);
		}
		return damageDealt * GetBurningMultiplier();
	}

	/// <summary>
	/// The base turn start runs first here, while the other two hooks refresh the buff before
	/// calling their base.
	/// </summary>
	public override bool StartCombatTurn()
	{
		var result = base.StartCombatTurn();
		// A fresh buff is built and the old one removed by its unique id, so stacks never pile up.
		// A buff whose Value is not above 0 is not re-added, leaving none.
		var buffToRemove = new BuffFuelledByFire(this);
		RemoveBuff(buffToRemove.UniqueNameId);
		if (buffToRemove.Value > 0)
		{
			AddBuff(buffToRemove);
		}
		return result;
	}

	public override void StoppedMoving()
	{
		var buffToRemove = new BuffFuelledByFire(this);
		RemoveBuff(buffToRemove.UniqueNameId);
		if (buffToRemove.Value > 0)
		{
			AddBuff(buffToRemove);
		}

		base.StoppedMoving();
	}

	public override void EndOfTurn()
	{
		var buffToRemove = new BuffFuelledByFire(this);
		RemoveBuff(buffToRemove.UniqueNameId);
		if (buffToRemove.Value > 0)
		{
			AddBuff(buffToRemove);
		}

		base.EndOfTurn();
	}

	/// <summary>
	/// Adds 5% per counted neighbour to a base of 1, so with no neighbours the result is exactly
	/// 1.0 and damage is unchanged.
	/// </summary>
	public float GetBurningMultiplier()
	{
		float percent = GetPassiveCount() * 0.05f;

		return 1.0f + percent;
	}

	/// <summary>
	/// Reads StageObject.Cell without a null check, so the hero must stand on a cell. An occupied
	/// neighbour counts only through its unit's BURN debuff, and a fire tile under that unit is
	/// ignored. An empty neighbour counts only with a FireOnTile component. Each neighbour adds at
	/// most 1.
	/// </summary>
	public float GetPassiveCount()
	{
		float passiveCount = 0;
		foreach (var cell in StageObject.Cell.GetValidCellNeighbours())
		{
			if (cell.Unit != null)
			{
				if (cell.Unit.CharacterClass.HasDebuff(ResistType.BURN))
				{
					passiveCount += 1;
				}
			}
			else
			{
				if (cell.GetComponent<FireOnTile>() != null)
				{
					passiveCount += 1;
				}
			}
		}
		return passiveCount;
	}

	/// <summary>
	/// The empty list gives this class no innate resistances.
	/// </summary>
	protected override List<ResistType> _GetClassResists()
	{
		return new List<ResistType>();
	}

	protected override void SetDefaultPortrait()
	{
		// Set before the base call so the base sees this face id.
		PortraitFaceTypeId = "male1";

		base.SetDefaultPortrait();
	}
}
