/*
 * Defines a melee enemy with three crushing skills. Crush is its basic attack and its attack of
 * opportunity. Skull Hunter strikes a cell and passes along whether the target is stunned. Bull
 * Rush runs a coroutine that damages the target, knocks it back and moves the knight into the cell
 * the target stood on. DoCombatAi lists desires for Bull Rush, Skull Hunter and Crush.
 * ConsiderTargetViabilityFromCell scores candidate cells so the first two are only chosen where
 * they can work.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HouseKnight : BaseEnemy
{
	public bool HasSummoned;

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.Count;
		}
	}

	protected override bool CanShowViolentDeath
	{
		get
		{
			return true;
		}
	}

	public int RoundsUntilSummon = -1;

	public HouseKnight()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		WeaponAttack weaponAttack = new WeaponAttack("Crush", this);
		// Crush's callback, OnCrush, just returns 0. The same attack is reused as the attack of
		// opportunity.
		weaponAttack.InitWeaponAttack(ResistType.CRUSHING, "Crush", "", 1f, 0f, FModEvents.BluntImpact, "", 1, "Attack0", OnCrush);
		mSkills.Add(weaponAttack);
		AttackOfOpportunitySkill = weaponAttack;
        SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("SkullHunter", this);
        simpleSkillWithCallback.InitWeaponAttack(ResistType.CRUSHING, "Skull Hunter", "", 0f, FModEvents.BluntImpact, "", 1, "Attack1", OnSkullHunter);
		// Skull Hunter has a two-round cooldown. Bull Rush below sets none.
		simpleSkillWithCallback.CooldownRounds = 2;
		mSkills.Add(simpleSkillWithCallback);
        SimpleSkillWithCallback simpleSkillWithCallback2 = new SimpleSkillWithCallback("BullRush", this);
        simpleSkillWithCallback2.InitWeaponAttack(ResistType.CRUSHING, "BullRush", "", 0f, FModEvents.HouseKnightBullRushCast, "", 1, "Attack2", OnBullRush);
		mSkills.Add(simpleSkillWithCallback2);
		ClassName = "HouseKnight";
		ClassDescription = "<elementdark></elementdark>Warrior";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.Count;
	}

	public float OnCrush(BaseClass target, bool didWeCrit, float damageDealt)
	{
		return 0f;
	}

    public void OnSkullHunter(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
		// The target's stun state is passed as the third argument of ApplyDmgToTarget, together
		// with the target's cell.
		bool justHit = target.HasDebuff(ResistType.STUN);
		s.ApplyDmgToTarget(1f, target.StageObject.Cell, justHit);
	}

	public void OnBullRush(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Runs as a coroutine on SystemsManager so the rush can pause between damage, knockback
		// and movement.
		SystemsManager.Instance.StartChildCoroutine(_doRush(s, caster, target));
	}

	private IEnumerator _doRush(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
		// Saved before any delay. After the knockback pushes the target off this cell, the knight
		// moves into it at the end of the rush.
		var myCell = target.StageObject.Cell;
		yield return new WaitForSeconds(.1f);
		// Knockback happens only when ApplyDmgToTarget returns non-null. Either way, the end sound
		// plays and the knight moves to myCell.
		if (s.ApplyDmgToTarget(1, (Unit)target.StageObject) != null)
		{
			target.StageObject.KnockbackCharacter(caster.StageObject.Cell);
		}
		FModSounds.Instance.PlayOneShot(FModEvents.HouseKnightBullRushEnd);
		yield return new WaitForSeconds(.1f);
		caster.SetTriggerAnim("PlayExtraAnim0");
		caster.StageObject.MoveToNewLocationGradually(myCell, .2f);
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
		// Scores 1 if any opponent next to the candidate cell is stunned, else 0. The AI therefore
		// only moves to use Skull Hunter beside a stunned target.
		if(skill.IdName == "SkullHunter")
        {
			var neighbours = cell.GetNeighbourOpponents(true, StageObject.Cell);
			foreach(var neighbour in neighbours)
            {
				if(neighbour.CharacterClass.HasDebuff(ResistType.STUN))
                {
					return 1f;
                }
            }
			return 0f;
        }
		else if(skill.IdName == "BullRush")
        {
			// Bull Rush needs the target adjacent to the candidate cell and a standable cell
			// behind the target, seen from that cell, so the knockback has somewhere to go.
			// Otherwise it scores 0.
			if (cell.GetValidCellNeighboursWithUnits().Contains(target.StageObject.Cell))
			{
				var behindCell = target.StageObject.Cell.GetCellBehind(cell);
				if (behindCell != null && behindCell.CanWeStandHere)
				{
					return 1;
				}
			}
			return 0f;
        }
		// Any other skill, such as Crush, scores 1 from every cell.
		return 1f;
    }

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		// Bull Rush is entered as a RangeAttack desire. Skull Hunter and Crush are MeleeAttack
		// desires.
		AiCombatDesire item = new AiCombatDesire(AiCombatDesireType.RangeAttack, Utility.GetValue(SkillsByName, "BullRush"));
		list.Add(item);
		item = new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "SkullHunter"));
		item.CanStillAttackWithoutTarget = true;
		list.Add(item);
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "Crush")));
		return list;
	}
}
