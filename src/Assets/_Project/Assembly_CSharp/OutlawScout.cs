/*
 * Defines a ranged enemy with two skills: Pecking Order, a thrown effect that damages and marks
 * the target, and Construct, which places a trap tile next to the scout. PeckingCallback only
 * starts the _pecking coroutine, which flies the effect out and back and then reports the attack's
 * end through OnAttackAnimComplete. SetTrap prefers a free cell beside the scout that lies behind
 * the target as seen from a unit next to it. ConsiderTargetViabilityFromCell raises Construct's
 * score when the cell behind the target from such a unit is untaken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutlawScout : BaseEnemy
{
	protected override bool CanShowViolentDeath
	{
		get
		{
			return true;
		}
	}

	public override bool CanDoAttackOfOpportunity
	{
		get
		{
			return false;
		}
	}

	public OutlawScout()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.FEMALE0);
		SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("peckingOrder", this);
		simpleSkillWithCallback.InitWeaponAttack(ResistType.NONE, "Pecking Order", "", 0f, FModEvents.OutlawScoutPeckingOrder, "", 3, "Attack0", PeckingCallback, SkillTypeClassification.RANGE_DMG, null, 0f);
		mSkills.Add(simpleSkillWithCallback);
		SimpleSkillWithCallback simpleSkillWithCallback2 = new SimpleSkillWithCallback("construct", this);
		simpleSkillWithCallback2.InitWeaponAttack(ResistType.NONE, "Construct", "", 0f, FModEvents.OutlawScoutTrap, "", 1, "Attack1", SetTrap, SkillTypeClassification.MELEE_DMG, null, 0f);
		simpleSkillWithCallback2.CooldownRounds = 2;
		simpleSkillWithCallback2.CanWeCrit = false;
		simpleSkillWithCallback2.ShowTargettingOnCell = false;
		mSkills.Add(simpleSkillWithCallback2);
		ClassName = "OutlawScout";
		ClassDescription = "Outlaw";
		DeathCry = FModEvents.OutlawDeath;
		PreferredCol = CombatPositionCol.FRONT;
	}

	public void SetTrap(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		Cell cell = null;
		Cell cellBehind;
		List<Cell> list = new List<Cell>();
		// For each unit that GetNeighbourOpponents returns around the target, the cell behind the
		// target, away from that unit, is kept only if it is a free neighbour of the scout.
		foreach (Unit neighbourOpponent in target.StageObject.Cell.GetNeighbourOpponents(false, StageObject.Cell))
		{
			cellBehind = target.StageObject.Cell.GetCellBehind(neighbourOpponent.Cell);
			if (StageObject.Cell.GetValidCellNeighboursNotOccupied().Contains(cellBehind))
			{
				list.Add(cellBehind);
			}
		}
		// Without such a cell, the trap goes on a random free neighbour of the scout; if there is
		// none at all, only a warning is logged.
		if (list.Count == 0)
		{
			list = StageObject.Cell.GetValidCellNeighboursNotOccupied();
		}
		if (list.Count > 0)
		{
			cell = list[Random.Range(0, list.Count)];
			// EffectPrefabs[1] is instantiated as the trap, parented to the chosen cell, and its
			// OurCell is set to that cell.
			TrapTile trapTile = (Object.Instantiate(StageObject.EffectPrefabs[1], cell.transform.position, Quaternion.identity, cell.transform) as GameObject).GetComponent<TrapTile>();
			trapTile.OurCell = cell;
		}
		else
		{
			Debug.LogWarning("Couldnt find a hex to put a trap in");
		}
	}

	public void PeckingCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		SystemsManager.Instance.StartChildCoroutine(_pecking(s, caster, target));
	}

	private IEnumerator _pecking(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		yield return new WaitForSeconds(0.1f);
		// EffectPrefabs[0] starts at the caster's hand transform and reaches the target's head in
		// 0.2 s.
		GameObject effect = Object.Instantiate(StageObject.EffectPrefabs[0], caster.StageObject.CharacterObject.transform.Find("hand").position, Quaternion.identity, caster.StageObject.transform);
		TinyTween.Vector3Tween posTween = new TinyTween.Vector3Tween();
		posTween.Start(effect.transform.position, target.StageObject.GetHeadOfCharacter().position, 0.2f, TinyTween.ScaleFuncs.Linear);
		while (posTween.State == TinyTween.TweenState.Running)
		{
			posTween.Update(Time.deltaTime);
			effect.transform.position = posTween.CurrentValue;
			yield return null;
		}
		// The one-round mark is added only when ApplyDmgToTarget returns a non-null result.
		if (s.ApplyDmgToTarget(1f, target.StageObject) != null)
		{
			target.AddDebuff(new DebuffMarked(target, null, 1));
		}
		yield return new WaitForSeconds(0.4f);
		posTween.Start(effect.transform.position, caster.StageObject.CharacterObject.transform.Find("hand").position, 0.7f, TinyTween.ScaleFuncs.SineEaseIn);
		while (posTween.State == TinyTween.TweenState.Running)
		{
			posTween.Update(Time.deltaTime);
			// Unity's overloaded null check also catches an effect destroyed during the return
			// trip, so the position is not written to it.
			if (effect != null)
			{
				effect.transform.position = posTween.CurrentValue;
			}
			yield return null;
		}
		yield return new WaitForSeconds(0.2f);
		// Called last, after the return trip and a 0.2 s pause, so the skill ends only once the
		// effect is back at the hand.
		s.OnAttackAnimComplete();
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "construct")
		{
			foreach (Unit neighbourOpponent in target.StageObject.Cell.GetNeighbourOpponents(false, StageObject.Cell))
			{
				// Construct scores 1.35 if any unit beside the target leaves the cell behind the
				// target untaken; otherwise it scores 0.5.
				if (!target.StageObject.Cell.GetCellBehind(neighbourOpponent.Cell).IsTaken)
				{
					return 1.35f;
				}
			}
			return 0.5f;
		}
		// Pecking Order scores 0.5 from any cell other than the current one that has opponents
		// adjacent to it.
		if (skill.IdName == "peckingOrder" && cell != StageObject.Cell && cell.GetNeighbourOpponents(true, StageObject.Cell).Count > 0)
		{
			return 0.5f;
		}
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		return new List<AiCombatDesire>
		{
			new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("construct")),
			new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("peckingOrder"))
		};
	}
}
