/*
 * Channelled single-target strike for the Guardian. DoSkill pins the chosen unit with a Restrain
 * debuff, starts a channel lasting LengthOfChannel turns, and subscribes to knockout, death,
 * combat-end and cell-entry events. Any of those events that involves the caster or the target
 * ends the channel through Reset. If the channel completes while still active, FinishChanneling
 * queues this ability and triggers the swing animation. DealDamage then removes the Restrain and
 * deals damage with knockback. The private target field is shared by the hover preview, the
 * channel length and the damage step.
 */
using UnityEngine;

public class AbilityJudgement : PlayerSkill
{
	/// <summary>
	/// The enemy being channelled on. OnCellHighlight sets it while the player hovers, and DoSkill
	/// sets it again from the cast cell.
	/// </summary>
	private BaseClass target;

	public AbilityJudgement(BaseClass c)
		: base(c)
	{
		IdName = "Judgment";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		mResourceSkillAnimation = "Channel1";
		AnimationIsBool = true;
		mToolTipInfo.aoeDetails = "1";
		mToolTipInfo.castTimeInfo = "5 Turns";
	}

    /// <summary>
    /// Starts at 5 turns, loses one if upgrade (0,0) holds and the current target is flanked, and
    /// loses one more with upgrade (1,1); with both, the channel lasts 3 turns.
    /// </summary>
    public override int LengthOfChannel
    {
        get
        {
			int lengthOfChannel = 5;
			// Depends on the target field, so the value can change between hover and cast if a
			// different enemy was last highlighted.
			if (CheckForUpgrade(0, 0) && target != null && target.StageObject.IsFlanked)
			{
				lengthOfChannel--;
			}
			if (CheckForUpgrade(1, 1))
			{
				lengthOfChannel--;
			}
			return lengthOfChannel;
		}
    }
    public override void OnCellHighlight(Unit caster, Cell targetCell, CellGrid cellGrid, bool showFullCellLit)
	{
		// Previews only for this skill's own caster hovering a unit that is not a good guy; the
		// base highlight still runs in every case.
		if (caster.CharacterClass == mLastUser && targetCell != null && targetCell.Unit != null &&!targetCell.Unit.CharacterClass.IsGoodGuy)
		{
			target = targetCell.Unit.CharacterClass;
			CombatEngineTIO.Instance.TurnOrderUI.SetChannelPreview(LengthOfChannel);
		}
		base.OnCellHighlight(caster, targetCell, cellGrid, showFullCellLit);
	}

	public override void PostInit()
	{
		base.PostInit();

		UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
		UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
		UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
		UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
	}

	/// <summary>
	/// Runs the base interruption first, then clears the Restrain, the animation flag and all event
	/// handlers.
	/// </summary>
	public override void InterruptCasting()
	{
		base.InterruptCasting();
		Reset();
	}

	/// <summary>
	/// Resets before the base death handling, while mLastUser and target are still reachable.
	/// </summary>
	public override void OnCasterDeath()
	{
		Reset();
		base.OnCasterDeath();
	}

	/// <summary>
	/// Shared teardown for every way the channel can end. It frees the target, stops the channel
	/// animation, clears the channelling flag and detaches all four handlers that DoSkill attached.
	/// </summary>
	private void Reset()
	{
		if (target != null)
        {
			target.RemoveDebuffByType(ResistType.RESTRAIN);
		}

		if (mLastUser != null)
        {
			mLastUser.SetAnimBool("Channel1", false, true);
		}
		IsCurrentlyChanneling = false;
		EventManager.Instance.OnCharacterKnockedOutEvent -= KnockedOut;
		EventManager.Instance.OnCharacterDiedEvent -= DispellChannel;
		EventManager.Instance.OnCombatEnd -= EndOfCombat;
		EventManager.Instance.OnEnterCombatCellEvent -= OnMovedToNewCell;
	}

	/// <summary>
	/// Hits the stored target field, not mLastTarget, so DoSkill must have found a unit on the cast
	/// cell.
	/// </summary>
	protected override void DealDamage(float attackStrength)
	{
		// On a block or dodge, no damage is dealt, and the targeted hexagon's obstacles are tried
		// instead.
		if (!CheckForBlockOrDodge(target))
		{
			target.RemoveDebuffByType(ResistType.RESTRAIN);
			float damageAmount = GetDamageAmount(mLastUser, mDamageStrength);
			bool crit = false;
			if (_CheckForCrit(mLastUser, target))
			{
				crit = true;
				damageAmount = GetCritDamageAmount(damageAmount);
			}
			target.TakeDamage(this, mDamageType, damageAmount, mLastUser, crit);
			// Pushes the target back one step with the skill's damage type after the hit.
			CombatEngineRef.KnockbackCharacter(target, true, mDamageType, 0f, 1);

		}
		else
		{
			DealDamageToObstacles(mLastCellTargetted as MyHexagon);
		}
	}

	/// <summary>
	/// Order matters here: the Restrain and the optional Mark are applied before the channel
	/// starts, and the handlers are attached before CheckIfDone runs.
	/// </summary>
	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);

		Unit targetingUnit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
		if (targetingUnit != null)
		{
			target = targetingUnit.CharacterClass;
			// A duration of 999 keeps the target restrained until Reset or DealDamage removes it
			// explicitly.
			DebuffRestrain debuff = new DebuffRestrain(target, user, 999);
			target.AddDebuff(debuff);
		}
		// With upgrade (0,1), the target is also Marked for 2 turns.
		if (CheckForUpgrade(0, 1) && target != null)
        {
			target.AddDebuff(new DebuffMarked(target, null, 2));
		}

		CombatEngineTIO.Instance.StartChanneling(user, LengthOfChannel);
		IsCurrentlyChanneling = true;

		// Each handler detaches in Reset, which every exit path calls.
		EventManager.Instance.OnCharacterKnockedOutEvent += KnockedOut;
		EventManager.Instance.OnCharacterDiedEvent += DispellChannel;
		EventManager.Instance.OnCombatEnd += EndOfCombat;
		EventManager.Instance.OnEnterCombatCellEvent += OnMovedToNewCell;
		CheckIfDone();
	}

	/// <summary>
	/// Adapts the single-argument knockout event to the death handler's signature.
	/// </summary>
	private void KnockedOut(BaseClass c)
	{
		DispellChannel(c, null);
	}

	/// <summary>
	/// Ends the channel only when the affected character is the caster or mLastTarget's character;
	/// other deaths are ignored.
	/// </summary>
	public void DispellChannel(BaseClass c, Cell cell)
	{
		if (c == mLastUser || (mLastTarget != null && mLastTarget.CharacterClass == c))
		{
			Reset();
		}
	}

	/// <summary>
	/// If the channel was already cancelled, only the animation flag is cleared; otherwise, combat
	/// waits while this ability is queued and the swing plays. Both paths finish with Reset and
	/// report true.
	/// </summary>
	protected override bool FinishChanneling()
    {
		base.FinishChanneling();

		if (IsCurrentlyChanneling)
        {
			FModSounds.Instance.PlayOneShot(FModEvents.GuardianJudgementSwing);
			CombatEngineRef.SetCombatState(CombatState.WAITING);
			CombatEngineTIO.Instance.SetQueuedAbility(this);
			mLastUser.SetTriggerAnim("Attack1", true);
			IsCurrentlyChanneling = false;
			Caster.SetAnimBool("Channel1", false, true);
		}
		else
        {
			Caster.SetAnimBool("Channel1", false, true);
		}
		Reset();
		return true;
    }

	/// <summary>
	/// Moving either the caster or the target onto a new cell cancels the channel.
	/// </summary>
	private void OnMovedToNewCell(Cell c, BaseClass character)
    {
		if (character == mLastUser || target == character)
        {
			Reset();
        }
    }

	/// <summary>
	/// Leaving combat always cancels the channel and frees the target.
	/// </summary>
	private void EndOfCombat(EndOfCombatReason reason)
    {
		Reset();
    }
	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GuardianJudgement);
	}
	
}
