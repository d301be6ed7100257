using UnityEngine;
using System.Collections.Generic;

public class AbilityHealingTrance : PlayerSkill
{
    public AbilityHealingTrance(BaseClass c)
        : base(c)
    {
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        IdName = "HealingTrance";
        CanTargetSelf = true;
        ForUseOnAlly = true;
        CanWeCrit = false;
        IsDodgeOrBlockable = false;

        mResourceSkillAnimation = "Channel0";

        mRange = 1;

        AnimationIsBool = true;

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";

        SkillBarInfoType = InfoBarDetailEnum.SelectAlly;

        CanUseOutOfCombat = true;
    }

    /// <summary>
    /// Get OOC description of skill
    /// </summary>
    public override string OutOfCombatDescription
    {
        get
        {

            string healAmount = GetToolTipHealAmount();

            return "Heal a target for " + healAmount + "HP";
        }
    }
    /// <summary>
    /// Five turns, or four with tier-one mastery.
    /// </summary>
    public override int LengthOfChannel
    {
        get
        {
            //if we have mastered the healing trance 1 we reduce the channel by 1 turn

            if (CheckForUpgrade((int)HealingTranceBranch.ONE, (int)HealingTranceTierOne.MASTERY))
                return 4;
            else
                return 5;
        }
    }
    public override void PostInit()
    {
        base.PostInit();

        //tree 1
        UpgradeData.GetUpgrade((int)HealingTranceBranch.ONE, (int)HealingTranceTierOne.NORMAL).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);
        // Tier-one mastery is read in LengthOfChannel. Tier-one normal is the 1.15 heal
        // multiplier, tier-two mastery adds bleed-out pips, and tier-two condition adds the
        // knocked-down bonus.
        UpgradeData.GetUpgrade((int)HealingTranceBranch.ONE, (int)HealingTranceTierOne.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);

        //tree 2
        UpgradeData.GetUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn collaspse

        UpgradeData.GetUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);

        UpgradeData.GetUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.REFLECTIVE).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn reflect

        UpgradeData.GetUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.CONDITION).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);


        //tree 3
        UpgradeData.GetUpgrade((int)HealingTranceBranch.THREE, (int)HealingTranceTierThree.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn willingness
        UpgradeData.GetUpgrade((int)HealingTranceBranch.THREE, (int)HealingTranceTierThree.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn repair

        UpgradeData.GetUpgrade((int)HealingTranceBranch.THREE, (int)HealingTranceTierThree.TRANSFER).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn transfer

        UpgradeData.GetUpgrade((int)HealingTranceBranch.THREE, (int)HealingTranceTierThree.WILLINGNESS).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn willingness


        //tree 4
        UpgradeData.GetUpgrade((int)HealingTranceBranch.FOUR, (int)HealingTranceTierFour.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn resurgence

        UpgradeData.GetUpgrade((int)HealingTranceBranch.FOUR, (int)HealingTranceTierFour.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 turn sustain
    }

    /// <summary>
    /// returns healing value tooltip
    /// </summary>
    public override string GetToolTipHealAmount() { return Utility.RoundToInt(GetHealAmount(mLastUser, mDamageStrength)).ToString(); }

    /// <summary>
    /// Tooltip of the skills damage value
    /// </summary>
    /// <returns></returns>
    public override string GetTooltipDamage()
    {
        // Shows "N/A" whenever mDamageStrength is zero or less.
        if(mDamageStrength>0)
        {
            return GetToolTipHealAmount();
        }

        return "N/A";
    }

    /// <summary>
    /// OOC cast of skill
    /// </summary>
    /// <param name="bc"></param>
    public override void OutOfCombatUse(BaseClass bc)
    {
        base.OutOfCombatUse(bc);
        float healAmount = GetHealAmount(mLastUser, mDamageStrength);

        // Adds 15%, and the int cast then truncates, e.g. 41 becomes 47.15 and heals 47.
        if (CheckForUpgrade((int)HealingTranceBranch.ONE, (int)HealingTranceTierOne.NORMAL))
        {
            healAmount *= 1.15f;
        }
        mLastUser.CastHeal(bc, (int)healAmount);
    }

    /// <summary>
    /// What happens when we interrupt the skill - remove callbacks
    /// </summary>
    public override void InterruptCasting()
    {
        base.InterruptCasting();

        RemoveListeners();

        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0";
    }

    /// <summary>
    /// What we do at the completion of a skill cast
    /// </summary>
    /// <param name="attackStrength"></param>
    protected override void DealDamage(float attackStrength)
    {
        //heal the user
        float healAmount = GetHealAmount(mLastUser, mDamageStrength);


        if (CheckForUpgrade((int)HealingTranceBranch.ONE, (int)HealingTranceTierOne.NORMAL))
        {
            healAmount *= 1.15f;
        }

        // The self heal truncates to int, while the ally heals below use RoundToInt.
        mLastUser.CastHeal(mLastUser, (int)healAmount);

        //generate spirit
        CombatEngineTIO.Instance.GenerateSpirit(mLastTarget.CharacterClass, SpiritChangeAction.HEAL_RECEIVED);
        // Spirit goes to mLastTarget. The heal is then halved for neighbours, e.g. 46 on self
        // gives 23 to each adjacent ally.
        healAmount *= .5f;

        //apply half the heal to all allies in cells around the user
        List<Cell> neighbourCells = mLastUser.StageObject.Cell.GetValidCellNeighbours();

        foreach (Cell cellN in neighbourCells)
        {
            Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cellN);

            // Only IsGoodGuy units are healed; empty cells and enemies are skipped.
            if (unit != null && unit.CharacterClass.IsGoodGuy)
            {
                float bonusDmg = 0;

                //extra bleed out pips
                if (CheckForUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.MASTERY))
                {
                    // Adds 2 bleed-out pips to every healed ally each time the channel completes.
                    unit.CharacterClass.CurrentBleedOutPips += 2;
                }

                //bonus heal for knocked down allies
                if (CheckForUpgrade((int)HealingTranceBranch.TWO, (int)HealingTranceTierTwo.CONDITION) && unit.CharacterClass.IsKnockedDown)
                {
                    // A knocked-down ally gets its share twice, so 23 plus 23 heals 46.
                    bonusDmg = healAmount;
                }

                mLastUser.CastHeal(unit.CharacterClass, Utility.RoundToInt(healAmount + bonusDmg)); //cast the heal on this ally then give spirit.
                CombatEngineTIO.Instance.GenerateSpirit(unit.CharacterClass, SpiritChangeAction.HEAL_RECEIVED);
            }
        }


        // Restores the channel animation state so the next cast starts in Channel0 as a bool
        // animation.
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0"; // go back into channel mode .
    }

    /// <summary>
    /// What sound to play
    /// </summary>
    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.GrapplerHealingTranceStart);
    }

    /// <summary>
    /// What to do when the skill is cast
    /// </summary>
    /// <param name="user"></param>
    /// <param name="cell"></param>
    /// <param name="costsSpirit"></param>
    /// <param name="attackStrength"></param>
    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // The animation call is queued before base.DoSkill, and it fires 0.1 s later either way.
        SystemsManager.Instance.DelaySkillCall( this, "DoAnimation", .1f);

        base.DoSkill(user, cell, costsSpirit, attackStrength);

        // Set after base.DoSkill. FinishChanneling heals only while this flag is still true.
        IsCurrentlyChanneling = true;

        //start channel
        CombatEngineTIO.Instance.StartChanneling(user, LengthOfChannel);

        //add some callbacks and states
        EventManager.Instance.OnBaseClassTakeDamageEvent += Instance_OnBaseClassTakeDamageEvent;
        // Every handler added here must be removed in RemoveListeners, or it keeps firing for this
        // skill after the channel ends.
        EventManager.Instance.OnCharacterKnockedOutEvent += OnKnockedDown;
        EventManager.Instance.OnCharacterDiedEvent += DispellChannel;
        EventManager.Instance.OnCombatEnd += EndOfCombat;
    }

    private void Instance_OnBaseClassTakeDamageEvent(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount)
    {
    }

    /// <summary>
    /// Try to finish channeling by healing ability
    /// </summary>
    /// <returns></returns>
    protected override bool FinishChanneling()
    {
        base.FinishChanneling();

        if (IsCurrentlyChanneling)
        {
            // RemoveListeners resets to Channel0 in bool mode, so it must run before the switch to
            // the Attack4 trigger below.
            RemoveListeners();

            FModSounds.Instance.PlayOneShot(FModEvents.GrapplerHealingTranceEnd);

            // The ability is queued before DoAnimation starts the finishing animation.
            CombatEngineTIO.Instance.SetQueuedAbility(this);

            mResourceSkillAnimation = "Attack4";
            AnimationIsBool = false;
            Caster.SetAnimBool("Channel0", false);

            DoAnimation();
        }
        else
        {
            // The channel was already dropped by knockout, death or combat end, so this only
            // cleans up and does not heal.
            RemoveListeners();
            Caster.SetAnimBool("Channel0", false);
        }

        return true;
    }

    /// <summary>
    /// What to do at the end of combat
    /// </summary>
    /// <param name="reason"></param>
    private void EndOfCombat(EndOfCombatReason reason)
    {
        // Passes the caster, so the id check in DispellChannel always matches.
        DispellChannel(mLastUser, null);
    }

    /// <summary>
    /// What happens when someone gets knocked down
    /// </summary>
    /// <param name="c"></param>
    private void OnKnockedDown(BaseClass c)
    {
        DispellChannel(c, null);
    }

    /// <summary>
    /// Dispell the ability channel
    /// </summary>
    public void DispellChannel(BaseClass c, Cell cell)
    {
        // Knockouts and deaths of other characters are ignored; only the caster's own ends the
        // channel.
        if (c.UNIQUE_ID == mLastUser.UNIQUE_ID)
        {
            RemoveListeners();
        }
    }

    /// <summary>
    /// Clear out the listeners when needed
    /// </summary>
    private void RemoveListeners()
    {
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0";

        // Clears the caster's channel bool so the looping animation stops.
        mLastUser.SetAnimBool("Channel0", false);
        IsCurrentlyChanneling = false;

        EventManager.Instance.OnBaseClassTakeDamageEvent -= Instance_OnBaseClassTakeDamageEvent;

        EventManager.Instance.OnCharacterKnockedOutEvent -= OnKnockedDown;
        EventManager.Instance.OnCharacterDiedEvent -= DispellChannel;
        EventManager.Instance.OnCombatEnd -= EndOfCombat;
    }
}
