/*
 * Defines a spear enemy with Thrust, Javelin, Repel and a spearwall built from three skills.
 * Channel sets IsCharging, turns off attacks of opportunity and subscribes to cell-enter events.
 * When a good guy enters a cell next to the skirmisher, the handler unsubscribes and starts
 * _doWallDmg. That coroutine waits until no other skirmisher is mid-strike, hits with
 * ChargeAttack, then resets through InterruptCasting. While IsCharging is set, DoCombatAi offers
 * only ChargeEnd, which ends the channel. Death, ChargeEnd and interrupts each unsubscribe the
 * handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HouseSkirmisher : BaseEnemy
{
	/// <summary>
	/// Set by ChannelCallback. It is cleared when the channel ends, is interrupted or springs.
	/// </summary>
	private bool IsCharging;

	/// <summary>
	/// Toggles on every Repel use. The first use deals full damage without knockback, the next
	/// deals 0.3 damage with knockback, and so on.
	/// </summary>
	private bool firstHit = true;

	/// <summary>
	/// False while channeling. It is exposed through CanDoAttackOfOpportunity.
	/// </summary>
	private bool CanDoAOO = true;

	private SimpleSkillWithCallback ChargeSkill;

	/// <summary>
	/// Only used by _doWallDmg to deal the wall hit. Its callback is null.
	/// </summary>
	private SimpleSkillWithCallback ChargeAttack;

	/// <summary>
	/// True while this skirmisher's wall strike is pending. It is public so other skirmishers'
	/// _doWallDmg can poll it and wait their turn.
	/// </summary>
	public bool isAttackingWithWall;

	private SimpleSkillWithCallback ChargeEndSkill;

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

	public HouseSkirmisher()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		WeaponAttack weaponAttack = new WeaponAttack("Thrust", this);
		weaponAttack.InitWeaponAttack(ResistType.PIERCING, "Thrust", "", 1f, 0f, FModEvents.SwordImpale, "", 1, "Attack2", OnThrust);
		mSkills.Add(weaponAttack);
		AttackOfOpportunitySkill = weaponAttack;
        SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("Javelin", this);
        simpleSkillWithCallback.InitWeaponAttack(ResistType.PIERCING, "Javelin", "", 0f, FModEvents.ThrowSomething, "", 4, "Attack0", OnJavelin, SkillTypeClassification.RANGE_DMG);
		simpleSkillWithCallback.MinRange = 2;
		mSkills.Add(simpleSkillWithCallback);
        SimpleSkillWithCallback simpleSkillWithCallback2 = new SimpleSkillWithCallback("Repel", this);
        simpleSkillWithCallback2.InitWeaponAttack(ResistType.CRUSHING, "Repel", "", 0f, FModEvents.SwordImpale, "", 1, "Attack1", OnRepel);
		simpleSkillWithCallback2.CooldownRounds = 2;
		simpleSkillWithCallback2.PanToTargetOnUse = false;
		simpleSkillWithCallback2.ShowTargettingOnCell = false;
		mSkills.Add(simpleSkillWithCallback2);
		ChargeSkill = new SimpleSkillWithCallback("Channel", this);
		// Spearwall channel: range 3, ChannelTurnLength 8, movement prevented. Its bool animation
		// "Channel0" is cleared on every exit path.
		ChargeSkill.InitWeaponAttack(ResistType.NONE, "Spearwall", "", 0f, FModEvents.Count, "", 3, "Channel0", ChannelCallback, SkillTypeClassification.BUFF_SELF);
		ChargeSkill.AnimationIsBool = true;
		ChargeSkill.CanWeCrit = false;
		ChargeSkill.ChannelTurnLength = 8;
		ChargeSkill.PreventMovement = true;
		mSkills.Add(ChargeSkill);
		ChargeAttack = new SimpleSkillWithCallback("ChargeAttack", this);
		ChargeAttack.InitWeaponAttack(ResistType.NONE, "Spearwall", "", 0f, FModEvents.SwordImpale, "", 1, "Attack3", null, SkillTypeClassification.BUFF_SELF);
		ChargeAttack.CanWeCrit = true;
		ChargeAttack.PreventMovement = true;
		mSkills.Add(ChargeAttack);
		ChargeEndSkill = new SimpleSkillWithCallback("ChargeEnd", this);
		// ChargeEnd has range 99. DoCombatAi offers it only while IsCharging is set.
		ChargeEndSkill.InitWeaponAttack(ResistType.NONE, "No Target", "", 0f, FModEvents.Count, "", 99, "Attack4", ChannelEndCallback, SkillTypeClassification.BUFF_SELF);
		ChargeEndSkill.CanWeCrit = false;
		ChargeEndSkill.PreventMovement = true;
		mSkills.Add(ChargeEndSkill);
		ClassName = "HouseSkirmisher";
		ClassDescription = "<elementdark></elementdark>Warrior";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.Count;
	}

	public float OnThrust(BaseClass target, bool didWeCrit, float damageDealt)
	{
		return 0f;
	}

    public void OnRepel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Starting from firstHit = true: use 1 deals 1x damage to the unit; use 2 deals 0.3x to
        // the cell and knocks the target back if that returned non-null; use 3 is full damage
        // again.
        if (!firstHit)
        {
            if (s.ApplyDmgToTarget(.3f, target.StageObject.Cell) != null)
            {
                target.StageObject.KnockbackCharacter(caster.StageObject.Cell);
            }
        }
        else
        {
            s.ApplyDmgToTarget(1f, (Unit)target.StageObject);
        }
		// Flips after every call, whether or not damage landed.
		firstHit = !firstHit;
    }

    public void ChannelCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		CanDoAOO = false;
		IsCharging = true;
		// Every exit path removes this subscription: spring, ChargeEnd, interrupt and death.
		EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
	}

	protected override void _OnDeath()
	{
		// Unsubscribes before base death handling so a dead skirmisher no longer reacts to
		// movement.
		EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
		base._OnDeath();
	}

	public void ChannelEndCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		CanDoAOO = true; 
		IsCharging = false;
		EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
		SetAnimBool("Channel0", false);
	}

	public override void InterruptCasting(List<ResistType> conditionsToRemove)
	{
		base.InterruptCasting(conditionsToRemove);
		EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
		CanDoAOO = true;
		IsCharging = false;
		SetAnimBool("Channel0", false);
	}

	private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
	{
		try
		{
			// Only good-guy units trigger the wall, and only if this skirmisher still has a stage
			// object and a cell. Any exception is caught and logged, so it does not escape to
			// whatever raised the event.
			if (obj.IsGoodGuy && StageObject != null && StageObject.Cell != null)
			{
				var neighbours = StageObject.Cell.GetNeighbours();

                if (neighbours.Contains(cell))
				{
					// Unsubscribes first, so the wall fires at most once per channel.
					EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
					SystemsManager.Instance.StartChildCoroutine(_doWallDmg(obj));
					IsCharging = false;
					SetAnimBool("Channel0", false);
					SetTriggerAnim("Attack3");
					// The unit that walked in can no longer undo that move.
					obj.CanUndoMovement = false;
				}
			}
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex.Message);
		}
	}

	public override bool CanDoAttackOfOpportunity => CanDoAOO;

	private IEnumerator _doWallDmg(BaseClass target)
	{
		isAttackingWithWall = true;
		// Gathers the other living skirmishers so this strike can wait for any of them that are
		// mid-strike.
		List<HouseSkirmisher> allSkirmishers = new List<HouseSkirmisher>();
        foreach (BaseClass item in CombatEngineTIO.Instance.GetEnemies())
        {
            if (item.IsAlive && item.UNIQUE_ID != UNIQUE_ID && item is HouseSkirmisher)
            {
                allSkirmishers.Add(item as HouseSkirmisher);
            }
        }
        while (allSkirmishers.Find((HouseSkirmisher d) => d.isAttackingWithWall) != null)
        {
            yield return null;
        }
        // Waits one more end-of-frame after the others finish before hitting.
        yield return new WaitForEndOfFrame();
		ChargeAttack.ApplyDmgToTarget(1, (Unit)target.StageObject);
		isAttackingWithWall = false;
		// After 2 seconds, attacks of opportunity come back. InterruptCasting with an empty list
		// then clears IsCharging and the "Channel0" bool and unsubscribes again.
		yield return new WaitForSeconds(2f);
		CanDoAOO = true;
		InterruptCasting(new List<ResistType>());
	}

	public void OnJavelin(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
		SystemsManager.Instance.StartChildCoroutine(_throwJavelin(s,caster,target));
    }

	private IEnumerator _throwJavelin(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
		// dir is -1 when the target is left of the caster. It mirrors the javelin prefab on x.
		float dir = target.StageObject.transform.position.x < caster.StageObject.transform.position.x ? -1 : 1;
		var targetPos = target.StageObject.GetCenterOfCharacter().position;
		var effect = Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/Javelin/Javelin.prefab"), caster.StageObject.GetCenterOfCharacter().position, Quaternion.identity);
		effect.transform.localScale = new Vector3(dir, 1f, 1f);
		var vector3 = targetPos - effect.transform.position;
		// Atan2 returns radians, and 57.29578 converts them to degrees. The sprite is then rotated
		// by that angle plus 180.
		var num = Mathf.Atan2(vector3.y, vector3.x) * 57.29578f;
		Quaternion rotation = Quaternion.LookRotation(Vector3.forward);
		rotation *= Quaternion.Euler(0, 0f, num + 180f);
		effect.transform.localRotation = rotation;
		TinyTween.Vector2Tween tween = new TinyTween.Vector2Tween();
		// Flight time grows with distance: 0.06 seconds per 100 world units. For example, 500
		// units gives 5 × 0.06 = 0.3 seconds.
		float dist = Vector2.Distance(effect.transform.position, target.StageObject.transform.position) / 100f;
		tween.Start(effect.transform.position, targetPos, 0.06f * dist, TinyTween.ScaleFuncs.Linear);
		while (tween.State is TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			Vector2 pos = tween.CurrentValue;
			effect.transform.position = new Vector3(pos.x, pos.y, effect.transform.position.z);
			// Moves the javelin one tween step per frame, keeping its original z.
			yield return 0;
		}
		FModSounds.Instance.PlayOneShot(FModEvents.HitByArrow);
		s.ApplyDmgToTarget(1, (Unit)target.StageObject);
		GameObject.Destroy(effect);
		yield return new WaitForSeconds(0.25f);
		// After the hit and a 0.25-second pause, the caster's animation handler is told the
		// animation is complete.
		caster.StageObject.GetComponentInChildren<CharacterAnimationHandler>().OnAnimComplete();
	}

	public override bool IsCellViableToAttack(Cell c, BaseSkill skill)
	{
		// Javelin and Channel reject any cell with a good-guy unit next to it. Other cases fall
		// through to the base check.
		if (skill.IdName == "Javelin" || skill.IdName == "Channel")
		{
			var neighbours = c.GetValidCellNeighboursWithUnits();
			if (neighbours.Find((Cell d) => d.Unit.CharacterClass.IsGoodGuy) != null)
            {
				return false;
            }
		}
		return base.IsCellViableToAttack(c, skill);
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Channel")
		{
			// Channel prefers standing 2 cells from the target (0.9) over 3 (0.8). Adjacent cells
			// and anything further than 3 score 0.
			var distance = target.StageObject.Cell.GetDistance(cell);
			if (distance == 1)
            {
				return 0f;
            } else if (distance == 2)
            {
				return 0.9f;
            } else if(distance == 3)
            {
				return 0.8f;
            }
			return 0f;
		} else if(skill.IdName == "Javelin")
        {
			// Javelin scores 0 if any living party member, or the target, is adjacent to the cell.
			// Otherwise it scores 1.
			foreach (BaseClass current in PartyManager.Instance.GetCurrentAliveParty())
			{
				if (current.StageObject.Cell.GetDistance(cell) == 1)
				{
					return 0f;
				}
			}
			if (target.StageObject.Cell.GetDistance(cell) == 1)
			{
				return 0f;
			}
			return 1f;
		} else if(skill.IdName == "Repel")
        {
			// Repel uses the shared knockback cell scoring.
			return TioAiPlayer.CellValueForKnockback(skill, cell, target);
        }
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> result = new List<AiCombatDesire>();
		// While channeling, the only desire is ChargeEnd. Otherwise the list is Channel, Javelin,
		// Repel and Thrust, in that order.
		if(IsCharging)
        {
			result.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "ChargeEnd")));
		} else
        {
			AiCombatDesire item = new AiCombatDesire(AiCombatDesireType.BuffSelf, Utility.GetValue(SkillsByName, "Channel"));
			item.CanStillAttackWithoutTarget = true;
			result.Add(item);

			result.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, Utility.GetValue(SkillsByName, "Javelin")));

			item = new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "Repel"));
			result.Add(item);

			result.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, Utility.GetValue(SkillsByName, "Thrust")));
		}
		return result;
	}
}
