/*
 * Player-side lance class that starts with six abilities locked and a basic piercing Thrust.
 * Thrust's hit callback multiplies the damage dealt by GetBurningMultiplier, which adds 5% for
 * each neighbouring cell holding a burning unit or, if the cell is empty, a fire tile. Init forces
 * a locked starting skill set and overwrites the first name with a fixed label.
 */
using System.Collections.Generic;
using UnityEngine;

public class VanguardSoldierAlly : PlayerBaseClass
{
	public override Color ClassTextColor { get {return Color.red;} }

	public override SexEnum PreferredSex { get {return SexEnum.MALE;} }

	public override string ClassIcon { get { return ""; } }

	public override string DialoguePortrait {
		get {
			return "pyrolancer";
		}
	}

	public VanguardSoldierAlly()
	{
		HasAlternativePalettes = false;
		EvasionType = EvasionType.BLOCK;
		Archetype = ClassArchetype.OFFENSE;

		MainDamageType = ResistType.PIERCING;

		WeaponAttack slashTest = new WeaponAttack("vanguardStab", this);
		// OnMeleeHitCallback is passed here, so every landed Thrust goes through the burning
		// multiplier.
		slashTest.InitWeaponAttack(ResistType.PIERCING, "Thrust", "Deal [dmg] piercing damage.", 1f, 0, FModEvents.SwordImpale, "", 1, "Attack0", null, OnMeleeHitCallback);
		slashTest.OnHitLandedSound = FModEvents.SwordImpale;
		mSkills.Add(slashTest);

		PlayerSkill ability = new AbilityBlazingLance(this);
		// Each of the six abilities is added to the skill list but starts locked.
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		ability = new AbilityPyromania(this);
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		ability = new AbilityWildfire(this);
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		ability = new AbilityReturnToCinder(this);
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		ability = new AbilityCrossfire(this);
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		ability = new AbilityInfernalPillar(this);
		ability.IsUnlocked = false;
		mSkills.Add(ability);

		mWeaponType = WeaponType.Lance;

		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));

		ClassName = "VanguardSoldierAlly";
		PassiveDescription = "";

		AutoDeathOnZeroHp = true;
    }

    public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
    {
		// RequiredSkillsAtCreation is set before base.Init so it is already in place when the base
		// runs. FirstName is written after base.Init, so it replaces whatever name the base
		// assigned.
		RequiredSkillsAtCreation = new List<string>() { "AllLocked" };
		base.Init(isLoadedFromFile, firstName, lastName, age);
		CharacterInfo.FirstName = "Vanguard Soldier";
    }

    float OnMeleeHitCallback(BaseClass target, bool didWeCrit, float damageDealt)
	{
		return damageDealt * GetBurningMultiplier();
	}

	/// <summary>
	/// Example: two neighbours with burning units and one empty cell with FireOnTile give 1 + 0.15
	/// = 1.15, so 100 damage becomes 115. An occupied cell counts only for its unit's burn debuff,
	/// never for a fire tile under that unit.
	/// </summary>
	public float GetBurningMultiplier()
	{
		float extraDamage = 0;
		foreach (var c in StageObject.Cell.GetValidCellNeighbours()) {
			if (c.Unit != null) {
				if (c.Unit.CharacterClass.HasDebuff(ResistType.BURN)) {
					extraDamage += 0.05f;
				}
			} else if (c.GetComponent<FireOnTile>() != null) {
				extraDamage += 0.05f;
			}
		}

		return (1 + extraDamage);
	}

	protected override void SetDefaultPortrait() {
		// The face id is set before the base call so the default portrait is built from it.
		PortraitFaceTypeId = "male3";
		base.SetDefaultPortrait();
	}
}
