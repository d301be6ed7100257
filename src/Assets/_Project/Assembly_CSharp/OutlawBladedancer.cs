/*
 * Defines a melee enemy with four skills: Slice, Hone, a channelled skill named Channel, and the
 * DanceOfDeath strike that ends it. Hone arms RoundsToAddBleed, which StartCombatTurn counts down
 * and OnSlice reads to decide whether to add bleed. DanceCallback starts the channel by setting
 * danceAttackChanneling and warning the hexes left and right of the dancer. While that flag is
 * set, DoCombatAi offers only DanceOfDeath, whose callback clears the flag and strikes one side.
 * InterruptCasting resets both dance flags, and ConsiderTargetViabilityFromCell scores candidate
 * cells for Hone and Channel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OutlawBladedancer : BaseEnemy
{
	/// <summary>
	/// Counts the rounds in which Slice still adds bleed. Hone sets it to 2, and each turn start
	/// lowers it by one, clamped at zero.
	/// </summary>
	private int RoundsToAddBleed;

	/// <summary>
	/// True from the start of the channel until the strike or an interrupt. While true, DoCombatAi
	/// offers only the finishing strike.
	/// </summary>
	private bool danceAttackChanneling;

	private SimpleSkillWithCallback danceChargeSkill;

	/// <summary>
	/// Picks which side DanceAttackCallback strikes: behind while true, in front once a strike has
	/// cleared it.
	/// </summary>
	private bool hitBehindFirst = true;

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

	public OutlawBladedancer()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.PIERCING;
		RoundsToAddBleed = 0;
		VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.FEMALE0);
		WeaponAttack weaponAttack = new WeaponAttack("Slice", this);
		weaponAttack.InitWeaponAttack(ResistType.SLASHING, "Slice", "", 1f, 1f, FModEvents.BladeDancerSlice, "", 1, "Attack0", OnSlice, null);
		weaponAttack.VoiceTrack = VoicePack.OnDealDamage0;
		weaponAttack.OnHitLandedSound = FModEvents.SliceBodyImpact;
		mSkills.Add(weaponAttack);
		SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("Hone", this);
		simpleSkillWithCallback.InitWeaponAttack(ResistType.NONE, "Hone", "", 0f, FModEvents.BladeDancerHone, "", 1, "Attack2", HoneCallback, SkillTypeClassification.BUFF_SELF, null, 0f);
		simpleSkillWithCallback.CooldownRounds = 4;
		simpleSkillWithCallback.CanWeCrit = false;
		simpleSkillWithCallback.PreventMovement = true;
		simpleSkillWithCallback.PanToTargetOnUse = (simpleSkillWithCallback.ShowTargettingOnCell = false);
		mSkills.Add(simpleSkillWithCallback);
		danceChargeSkill = new SimpleSkillWithCallback("Channel", this);
		danceChargeSkill.InitWeaponAttack(ResistType.NONE, "Dance of Death", "", 0f, FModEvents.BladeDancerDanceStart, "", 1, "Channel0", DanceCallback, SkillTypeClassification.SPELL_DMG, null, 0f);
		danceChargeSkill.AnimationIsBool = true;
		danceChargeSkill.CanWeCrit = false;
		danceChargeSkill.ChannelTurnLength = 4;
		danceChargeSkill.PanToTargetOnUse = (danceChargeSkill.ShowTargettingOnCell = false);
		mSkills.Add(danceChargeSkill);
		SimpleSkillWithCallback simpleSkillWithCallback2 = new SimpleSkillWithCallback("DanceOfDeath", this);
		simpleSkillWithCallback2.InitWeaponAttack(ResistType.NONE, "Dance of Death", "", 0f, FModEvents.BladeDancerDanceAttack, "", 1, "Attack1", DanceAttackCallback, SkillTypeClassification.RANGE_DMG, null, 0f);
		simpleSkillWithCallback2.PreventMovement = true;
		// The strike may target an empty cell because DanceAttackCallback finds its victim from
		// the caster's own facing, not from the chosen target.
		simpleSkillWithCallback2.CanTargetEmptyCell = true;
		simpleSkillWithCallback2.VoiceTrack = VoicePack.OnDealDamage1;
		simpleSkillWithCallback2.ShowTargettingOnCell = false;
		mSkills.Add(simpleSkillWithCallback2);
		ClassName = "OutlawBladedancer";
		ClassDescription = "<elementdark></elementdark>Human";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
		ChannelingAudio0 = FModEvents.BladeDancerDanceLoop;
	}

	public override void InterruptCasting(List<ResistType> conditionsToRemove)
	{
		base.InterruptCasting(conditionsToRemove);
		// Clearing both flags puts DoCombatAi back on the normal skill list, and the next dance
		// again strikes behind first.
		danceAttackChanneling = false;
		hitBehindFirst = true;
	}

	public void HoneCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// Example: Hone sets 2 during a turn. The next turn start lowers it to 1, so that turn's
		// Slice bleeds; the turn after reaches 0 and stops it. The same count is passed to the
		// buff.
		RoundsToAddBleed = 2;
		caster.AddBuff(new BuffGenericStatMod(caster, null, RoundsToAddBleed, 0f, "Hone", "Slice attack will add bleed", CharacterEnums.CharacterSubStats.NUM_STATS, true, "hone"));
	}

	public void DanceCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		// The side hexes are warned before the flag is raised, so the warned cells are the same
		// two cells the AI scored for Channel.
		SetChanneledTargets();
		danceAttackChanneling = true;
		hitBehindFirst = true;
	}

	public override void SetChanneledTargets()
	{
		base.SetChanneledTargets();
		// Only the left and right neighbours are warned, matching the two cells
		// DanceAttackCallback can hit.
		AddHexAttackWarning(StageObject.Cell.GetCelInDirection(HexDirection.RIGHT) as MyHexagon);
		AddHexAttackWarning(StageObject.Cell.GetCelInDirection(HexDirection.LEFT) as MyHexagon);
	}

	public void DanceAttackCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
	{
		SetAnimBool("Channel0", false, true);
		danceAttackChanneling = false;
		HexDirection direction = HexDirection.TOTAL_DIRECTIONS;
		// Behind is the side opposite the facing: a dancer facing right strikes LEFT first, and
		// RIGHT on a later call.
		if (hitBehindFirst)
		{
			direction = (StageObject.IsFacingRight ? HexDirection.LEFT : HexDirection.RIGHT);
		}
		else
		{
			direction = (StageObject.IsFacingRight ? HexDirection.RIGHT : HexDirection.LEFT);
		}
		hitBehindFirst = false;
		Cell celInDirection = StageObject.Cell.GetCelInDirection((int)direction);
		// At the grid edge there is no cell on that side, and the strike does nothing.
		if (!(celInDirection != null))
		{
			return;
		}
		Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(celInDirection);
		if (unitOfCell != null)
		{
			BaseClass characterClass = unitOfCell.CharacterClass;
			// Damage uses a 1.5 multiplier and is applied as slashing to whichever unit stands
			// there, with no check of its side.
			float damageAmount = s.GetDamageAmount(characterClass, 1.5f);
			characterClass.TakeDamage(s, ResistType.SLASHING, damageAmount, this, false);
		}
	}

	public float OnSlice(BaseClass target, bool didWeCrit, float damageDealt)
	{
		// The bleed lasts three rounds on the target, however many Hone rounds remain.
		if (RoundsToAddBleed > 0)
		{
			target.AddDebuff(new DebuffBleed(target, this, 3));
		}
		// Only diagonal targets are pushed. An up-left or down-left target moves to the cell
		// directly left of the dancer, and the right-hand diagonals move to its right; any other
		// direction gets no knockback.
		HexDirection hexDirection = Hexagon.GetHexDirection(StageObject.Cell, target.StageObject.Cell);
		if (hexDirection == HexDirection.DOWN_LEFT || hexDirection == HexDirection.UP_LEFT)
		{
			hexDirection = HexDirection.LEFT;
		}
		else if (hexDirection == HexDirection.DOWN_RIGHT || hexDirection == HexDirection.UP_RIGHT)
		{
			hexDirection = HexDirection.RIGHT;
		}
		else
		{
			return 0f;
		}
		Cell celInDirection = StageObject.Cell.GetCelInDirection(hexDirection);
		// The push happens only into a valid, unoccupied combat hex.
		if (celInDirection != null && celInDirection.ValidHexInCombat && !celInDirection.IsTaken)
		{
			target.StageObject.KnockbackCharacterToCell(celInDirection);
		}
		return 0f;
	}

	public override bool StartCombatTurn()
	{
		RoundsToAddBleed = Mathf.Max(0, RoundsToAddBleed - 1);
		return base.StartCombatTurn();
	}

	public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
	{
		if (skill.IdName == "Hone")
		{
			// Hone is worth using only from a cell with no adjacent opponents.
			if (cell.GetNeighbourOpponents(true, StageObject.Cell).Count <= 0)
			{
				return 1f;
			}
			return 0f;
		}
		if (skill.IdName == "Channel")
		{
			Cell celInDirection = cell.GetCelInDirection(HexDirection.LEFT);
			Cell celInDirection2 = cell.GetCelInDirection(HexDirection.RIGHT);
			// Both side cells must exist and be valid, and any non-player occupant vetoes the
			// cell. Example: player units on both left and right score 10; one player unit with
			// one empty side scores 0.
			if (celInDirection == null || !celInDirection.ValidHexInCombat || celInDirection2 == null || !celInDirection2.ValidHexInCombat)
			{
				return 0f;
			}
			int num = 0;
			if (celInDirection.Unit != null)
			{
				if (!celInDirection.Unit.CharacterClass.IsGoodGuy)
				{
					return 0f;
				}
				num++;
			}
			if (celInDirection2.Unit != null)
			{
				if (!celInDirection2.Unit.CharacterClass.IsGoodGuy)
				{
					return 0f;
				}
				num++;
			}
			return (num == 2) ? 10 : 0;
		}
		return 1f;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		if (danceAttackChanneling)
		{
			AiCombatDesire aiCombatDesire = new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("DanceOfDeath"));
			aiCombatDesire.CanStillAttackWithoutTarget = true;
			list.Add(aiCombatDesire);
		}
		else
		{
			AiCombatDesire item = new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Channel"));
			list.Add(item);
			// Hone is offered only when no opponent is adjacent, mirroring its viability check.
			if (StageObject.Cell.GetNeighbourOpponents(true, StageObject.Cell).Count == 0)
			{
				item = new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("Hone"));
				item.CanStillAttackWithoutTarget = true;
				list.Add(item);
			}
			list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName["Slice"]));
		}
		return list;
	}
}
