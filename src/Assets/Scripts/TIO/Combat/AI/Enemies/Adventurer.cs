/*
 * Defines a melee enemy with a basic crushing attack and Mend, a four-round-cooldown ally heal
 * that cannot crit. MendCallback heals the target and spawns an effect on it.
 * ConsiderTargetViabilityFromCell only rates Mend on wounded non-good-guy targets. DoCombatAi
 * lists Mend first, then the basic attack.
 */
using System.Collections.Generic;
using UnityEngine;

public class Adventurer : BaseEnemy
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
			return FModEvents.HeavyImpact;
		}
	}

	public Adventurer()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		WeaponAttack weaponAttack = new WeaponAttack("attack", this);
		weaponAttack.InitWeaponAttack(ResistType.CRUSHING, "", "I dunno", 1f, 1f, FModEvents.HitByAxe);
		mSkills.Add(weaponAttack);
		SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("mend", this);
		simpleSkillWithCallback.InitWeaponAttack(ResistType.NONE, "Mend", "", 0f, FModEvents.Count, "", 1, "Attack1", MendCallback, SkillTypeClassification.SPELL_BUFF);
		simpleSkillWithCallback.CooldownRounds = 4;
		simpleSkillWithCallback.CanWeCrit = false;
		simpleSkillWithCallback.CanTargetAlly = true;
		simpleSkillWithCallback.ShowTargettingOnCell = false;
		mSkills.Add(simpleSkillWithCallback);
		ClassName = "Adventurer";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		DeathCry = FModEvents.GenericMaleDeath;
		PreferredCol = CombatPositionCol.FRONT;
	}

	public void MendCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// The heal is half the caster's max HP, not the target's. For example, a caster with 40
		// max HP heals 20, whatever the target's own maximum is.
		target.HealSelf(Utility.RoundToInt((float)caster.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat / 2f), true);
		// The effect comes from the caster's first effect prefab. It is placed at the target and
		// flipped on x to match the target's facing.
		GameObject gameObject = Object.Instantiate(StageObject.EffectPrefabs[0]);
		gameObject.transform.position = target.StageObject.transform.position;
		gameObject.transform.localScale = new Vector3((target.StageObject.IsFacingRight ? 1 : (-1)), 1f, 1f);
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if(skill.IdName == "mend")
        {
			if (!target.IsGoodGuy)
			{
				if (target.GetSubStat(CharacterEnums.CharacterSubStats.HP).Percent <= .5f)
				{
					// A non-good-guy target at or below half HP scores 1.1, above the 1 returned
					// for other skills. For example, a target at 40% scores 1.1 and one at 60%
					// scores 0.
					return 1.1f;
				}

			}
			return 0f;
        }
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		return new List<AiCombatDesire>
		{
		new AiCombatDesire(AiCombatDesireType.BuffUnit, Utility.GetValue(SkillsByName, "mend")),
		new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "attack"))
		};
	}
}
