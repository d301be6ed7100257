/*
 * Defines a melee enemy with a basic slashing attack and a Repel ability. Its AI lists Repel,
 * passed with 0.6, ahead of the basic attack. Repel cells are scored by knockback value with
 * factor 1, and every other skill scores 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlawEnforcer : BaseEnemy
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
			return FModEvents.ArrowReleased;
		}
	}

	public OutlawEnforcer()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		WeaponAttack item = new WeaponAttack("attack", this);
		// DoCombatAi looks up this basic attack by its name, attack.
		item.InitWeaponAttack(ResistType.SLASHING, "", "I dunno", 1f, 1f, FModEvents.HitByAxe);
		mSkills.Add(item);
		mSkills.Add(new AbilityEnforcerRepel(this));
		ClassName = "OutlawEnforcer";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		DeathCry = FModEvents.GenericMaleDeath;
		PreferredCol = CombatPositionCol.FRONT;
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Repel")
		{
			return TioAiPlayer.CellValueForKnockback(skill, cell, target, 1f);
		}
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		return new List<AiCombatDesire>
		{
			new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Repel"), 0.6f),
			new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"))
		};
	}
}
