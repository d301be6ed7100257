/*
 * Implements a channelled single-target skill. DoSkill starts a channel lasting LengthOfChannel
 * turns, passes the caster's turn 1.5 seconds later and subscribes to knock-out, death and
 * combat-end events. When the channel finishes, UnleashAbility runs only if IsCurrentlyChanneling
 * is still set; it queues this skill with the combat engine. DealDamage hits mLastTarget with
 * damage and static charge. Reset clears the channel flag and animation and removes the three
 * event handlers. It runs when the caster or target goes down, when combat ends, on interruption
 * and after finishing, so any of these cancels a pending release.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityConduit : PlayerSkill
{
    /// <summary>
    /// AnimationIsBool with "Channel0" makes the channel a held animation bool that Reset later
    /// clears; blocks and dodges never apply.
    /// </summary>
    public AbilityConduit(BaseClass c) : base(c)
    {
        IdName = "Conduit";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        IsDodgeOrBlockable = false;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0";
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "1 Turn";
        CanTargetAlly = false;
    }

    public override void PostInit()
    {
        base.PostInit();
        // The CUSTOM slots are read by this class: (0,1) shortens the channel in LengthOfChannel
        // and (1,1) adds fear in UnleashAbility.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);   
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f); 
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
    }

    protected override void DealDamage(float attackStrength)
    {
        base.DealDamage(attackStrength);

        // Damage lands only when the target is still set, alive and on a cell; otherwise the last
        // targeted cell is treated as an obstacle.
        if (mLastTarget != null && mLastTarget.CharacterClass.IsAlive && mLastTarget.Cell != null)
        {
            // Spawns the impact effect on the target cell. The damage multiplier here includes
            // attackStrength, so a lower attackStrength scales the hit down before the crit roll.
            GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Conduit/conduit.prefab")).transform.position = mLastTarget.Cell.transform.position; float amount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength);

            bool crit = false;
            if (_CheckForCrit(mLastUser, mLastTarget.CharacterClass, 0))
            {
                crit = true;
                amount = GetCritDamageAmount(amount);
            }

            mLastTarget.CharacterClass.TakeDamage(this, mDamageType, amount, mLastUser, crit);
            // Static charge is added only if the target does not already carry it.
            if (mLastTarget.CharacterClass.CurrentDebuffs.Find(d => d.UniqueNameId == "staticCharge") == null)
            {
                mLastTarget.CharacterClass.AddDebuff(new DebuffStaticCharge(mLastTarget.CharacterClass, null, 999));
            }
        }
        else
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
    }

    /// <summary>
    /// Channel length in turns is 4 in a dungeon while the engine's cannot-miss override is set.
    /// Otherwise it is 5, or 4 once upgrade (0,1) is taken. DoSkill passes this value to
    /// StartChanneling.
    /// </summary>
    public override int LengthOfChannel
    {
        get
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.OverrideCannotMiss)
            {
                return 4;
            }
            else if (!CheckForUpgrade(0, 1))
            {
                return 5;
            }
            else
            {
                return 4;
            }
        }
    }

    protected override bool FinishChanneling()
    {
        // The flag is read after the base call because an event handler may already have run
        // Reset. The release fires only for an uninterrupted channel, and Reset runs either way.
        base.FinishChanneling();
        if (IsCurrentlyChanneling)
        {
            UnleashAbility();
        }
        Reset();
        return true;
    }

    private void UnleashAbility()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerConduitExplosion);
        // Setting combat to WAITING and queuing this skill hands the release to the combat engine,
        // while the Attack5 trigger plays the release animation.
        CombatEngineRef.SetCombatState(CombatState.WAITING);
        CombatEngineTIO.Instance.SetQueuedAbility(this);
        mLastUser.SetTriggerAnim("Attack5", true);

        // With upgrade (1,1), every adjacent unit that is not a good guy and can be feared gets a
        // one-turn fear from the caster.
        if(CheckForUpgrade(1, 1))
        {
            List<Cell> cells = mLastUser.StageObject.Cell.GetValidCellNeighboursWithUnits();
            foreach(Cell cc in cells)
            {
                if (!cc.Unit.CharacterClass.IsGoodGuy && cc.Unit.CharacterClass.CanBeFeared)
                {
                    cc.Unit.CharacterClass.AddDebuff(new DebuffFear(cc.Unit.CharacterClass, mLastUser, 1));
                }
            }
        }
    }

    public override void InterruptCasting()
    {
        base.InterruptCasting();
        // Restores the channel animation settings that DoSkill uses before cleaning up.
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0";
        Reset();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // The animation fields are set before the base call so that it starts the held channel
        // animation.
        AnimationIsBool = true;
        mResourceSkillAnimation = "Channel0";
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        IsCurrentlyChanneling = true;
        CombatEngineTIO.Instance.StartChanneling(user, LengthOfChannel);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
        // _delayStart ends the caster's turn after 1.5 seconds, letting the channel run across
        // turns; each subscription below has a matching removal in Reset.
        SystemsManager.Instance.StartChildCoroutine(_delayStart());

        EventManager.Instance.OnCharacterKnockedOutEvent += DispellChannel;
        EventManager.Instance.OnCharacterDiedEvent += OnDied;
        EventManager.Instance.OnCombatEnd += EndOfCombat;
    }

    private void OnDied(BaseClass bc, Cell c)
    {
        DispellChannel(bc);
    }

    private void DispellChannel(BaseClass bc)
    {
        // Cancels only when the downed character is the caster or the current target; other deaths
        // are ignored.
        if (bc == mLastUser || (mLastTarget != null && bc == mLastTarget.CharacterClass))
        {
            Reset();
        }
    }

    private void EndOfCombat(EndOfCombatReason reason)
    {
        Reset();
    }

    private void Reset()
    {
        Caster.SetAnimBool("Channel0", false, true);
        IsCurrentlyChanneling = false;
        EventManager.Instance.OnCharacterKnockedOutEvent -= DispellChannel;
        EventManager.Instance.OnCharacterDiedEvent -= OnDied;
        EventManager.Instance.OnCombatEnd -= EndOfCombat;
    }

    private IEnumerator _delayStart()
    {
        yield return new WaitForSeconds(1.5f);
        CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerConduitCharge);
    }
}
