/*
 * Defines a ranged enemy that either fires Quickdraw or channels Full Draw, a piercing shot down
 * one hex line. ChannelCallback stores the direction to the target, warns up to five cells along
 * it, sets IsCharging and ends the turn after one second. While IsCharging is set, DoCombatAi
 * offers only ChargeAttack, which IsCellViableToAttack allows only from the marksman's own cell.
 * ChargeAttack's callback clears the flag and starts DoArrowAnim, which walks the same line, flies
 * an arrow to its end and damages each unit as the arrow passes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OutlawMarksman : BaseEnemy
{
	/// <summary>
	/// Set by ChannelCallback and cleared by ChargeAttackCallback; it decides which skill list the
	/// AI returns.
	/// </summary>
	private bool IsCharging;

	private SimpleSkillWithCallback ChargeSkill;

	private SimpleSkillWithCallback ChargeAttack;

	/// <summary>
	/// Holds the direction from caster to target when the channel began. SetChanneledTargets and
	/// DoArrowAnim both walk it, so the warning and the damage cover the same cells.
	/// </summary>
	private HexDirection FullDrawDirection;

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

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.ArrowReleased;
		}
	}

	public OutlawMarksman()
	{
		mIsGoodGuy = false;
		Type = EnemyType.RANGED;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		mSkills.Add(new AbilityArrowShot("Quickdraw", 1f, this));
		ChargeSkill = new SimpleSkillWithCallback("Channel", this);
		ChargeSkill.InitWeaponAttack(ResistType.PIERCING, "Full Draw", "", 0f, FModEvents.Count, "", 2, "Channel0", ChannelCallback, SkillTypeClassification.RANGE_DMG, null, 0f);
		ChargeSkill.AnimationIsBool = true;
		ChargeSkill.OnHitLandedSound = FModEvents.SquishyImpact;
		ChargeSkill.CanWeCrit = false;
		ChargeSkill.ChannelTurnLength = 4;
		ChargeSkill.CooldownRounds = 3;
		ChargeSkill.PreventMovement = true;
		mSkills.Add(ChargeSkill);
		ChargeAttack = new SimpleSkillWithCallback("ChargeAttack", this);
		ChargeAttack.InitWeaponAttack(ResistType.PIERCING, "Full Draw", "", 0f, FModEvents.ArrowReleased, "", 1, "Attack1", ChargeAttackCallback, SkillTypeClassification.RANGE_DMG, null, 0f);
		ChargeAttack.PreventMovement = true;
		mSkills.Add(ChargeAttack);
		ClassName = "OutlawMarksman";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		PreferredCol = CombatPositionCol.BACK;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Channel")
		{
			// Walks up to five cells toward the target, starting with the candidate cell itself,
			// and counts party members standing on them. Exactly two scores 2.5; any other count
			// scores 10.
			HexDirection hexDirection = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
			Cell cell2 = cell;
			int num = 0;
			for (int i = 0; i < 5; i++)
			{
				foreach (BaseClass item in PartyManager.Instance.GetCurrentAliveParty(false, true))
				{
					if (item.StageObject.Cell == cell2)
					{
						num++;
						break;
					}
				}
				if (cell2 == null)
				{
					break;
				}
				cell2 = cell2.GetCelInDirection(hexDirection);
			}
			if (num == 2)
			{
				return 2.5f;
			}
			return 10f;
		}
		return base.ConsiderTargetViabilityFromCell(skill, cell, target);
	}

	public void ChannelCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		FullDrawDirection = Hexagon.GetHexDirection(caster.StageObject.Cell, target.StageObject.Cell);
		SetChanneledTargets();
		IsCharging = true;
		// The channel uses up the turn: after one second the coroutine calls GoToNextTurn for this
		// unit.
		SystemsManager.Instance.StartChildCoroutine(_delayStart());
	}

	public override void SetChanneledTargets()
	{
		base.SetChanneledTargets();
		Cell cell = StageObject.Cell;
		// The walk stops at the grid edge or at the first cell that blocks line of sight, which is
		// not itself warned, and covers at most five cells.
		for (int i = 0; i < 5; i++)
		{
			Cell celInDirection = cell.GetCelInDirection(FullDrawDirection);
			if (celInDirection == null || celInDirection.CheckIfBlocksLineOfSight())
			{
				break;
			}
			cell = celInDirection;
			AddHexAttackWarning(cell as MyHexagon);
		}
	}

	private IEnumerator _delayStart()
	{
		yield return new WaitForSeconds(1f);
		CombatEngineTIO.Instance.GoToNextTurn(this, 0);
	}

	public void ChargeAttackCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		IsCharging = false;
		SetAnimBool("Channel0", false, true);
		SystemsManager.Instance.StartChildCoroutine(DoArrowAnim(caster));
	}

	private IEnumerator DoArrowAnim(BaseClass caster)
	{
		BaseUnitStageObject bso = caster.StageObject;
		GameObject mArrow = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/ArrowProjectile.prefab"));
		mArrow.transform.position = bso.GetCenterOfCharacter().position + new Vector3(0f, 0f, 0f);
		mArrow.transform.localScale = new Vector3(-1f, 1f, 1f);
		// yOffset is the character's centre height above its cell, reused so the arrow flies level
		// toward the last cell.
		float yOffset = bso.GetCenterOfCharacter().position.y - bso.Cell.transform.position.y;
		Vector3 targetPos = bso.GetCenterOfCharacter().position;
		List<BaseClass> targets = new List<BaseClass>();
		Cell mCell = bso.Cell;
		// Each walked cell adds one slot, null when it is empty, so slot k stands for the k-th
		// cell along the line and the hit timing below stays spaced by distance.
		for (int l = 0; l < 5; l++)
		{
			Cell celInDirection = mCell.GetCelInDirection(FullDrawDirection);
			if (celInDirection == null || celInDirection.CheckIfBlocksLineOfSight())
			{
				break;
			}
			if (celInDirection.Unit != null)
			{
				targets.Add(celInDirection.Unit.CharacterClass);
			}
			else
			{
				targets.Add(null);
			}
			mCell = celInDirection;
		}
		targetPos = new Vector3(mCell.transform.position.x, mCell.transform.position.y + yOffset, bso.transform.position.z);
		Vector3 vector = targetPos - mArrow.transform.position;
		// 57.29578 is 180/π, turning the Atan2 angle into degrees; 180 more is added before the
		// rotation is applied to the x-mirrored arrow.
		float f = Mathf.Atan2(vector.y, vector.x) * 57.29578f;
		Quaternion rotation = Quaternion.LookRotation(Vector3.forward);
		rotation *= Quaternion.Euler(0f, 0f, f + 180f);
		mArrow.transform.localRotation = rotation;
		TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
		// The arrow flies at 2000 units per second, so a 1000-unit path gives a 0.5 s flight.
		float duration = Vector3.Distance(targetPos, mArrow.transform.position) / 2000f;
		tween.Start(mArrow.transform.position, targetPos, duration, TinyTween.ScaleFuncs.Linear);
		int curTarget = 0;
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			mArrow.transform.position = tween.CurrentValue;
			// Slot k is hit once the tween time reaches (k+1)/count of the duration; with five
			// slots and 0.5 s, hits land at 0.1, 0.2, up to 0.5 s. When the tween ends, any slots
			// not yet reached are hit in the same frame.
			while (curTarget < targets.Count && (tween.State != TinyTween.TweenState.Running || tween.CurrentTime >= (float)(curTarget + 1) * (tween.Duration / (float)targets.Count)))
			{
				if (targets[curTarget] != null)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.HitByArrow);
					ChargeAttack.ApplyDmgToTarget(1.5f, null, false, targets[curTarget].StageObject);
				}
				curTarget++;
			}
			yield return null;
		}
		Object.Destroy(mArrow);
	}

	public override bool IsCellViableToAttack(Cell c, BaseSkill skill)
	{
		if (skill.IdName == "ChargeAttack")
		{
			// ChargeAttack fires from where the marksman stands, so only its own cell is viable.
			return c == StageObject.Cell;
		}
		if (skill.IdName == "Channel")
		{
			// Channel is viable from c if some direction has at least two party members within
			// five cells, counted outward from c's neighbour.
			for (HexDirection hexDirection = HexDirection.LEFT; hexDirection < HexDirection.TOTAL_DIRECTIONS; hexDirection++)
			{
				Cell celInDirection = c.GetCelInDirection(hexDirection);
				if (!(celInDirection != null))
				{
					continue;
				}
				int num = 0;
				for (int i = 0; i < 5; i++)
				{
					foreach (BaseClass item in PartyManager.Instance.GetCurrentAliveParty(false, true))
					{
						if (item.StageObject.Cell == celInDirection)
						{
							num++;
							if (num > 1)
							{
								return true;
							}
							break;
						}
					}
					celInDirection = celInDirection.GetCelInDirection(hexDirection);
					if (celInDirection == null)
					{
						break;
					}
				}
			}
			return false;
		}
		return base.IsCellViableToAttack(c, skill);
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		if (IsCharging)
		{
			AiCombatDesire item = new AiCombatDesire(AiCombatDesireType.RangeAttack, ChargeAttack);
			list.Add(item);
		}
		else
		{
			list.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("Channel"), 2f));
			list.Add(new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("Quickdraw")));
		}
		return list;
	}
}
