/*
 * Huntress reaction skill: after casting, her turn ends a second later, and she fires at enemies
 * that step within range until her next turn starts. DoSkill subscribes four EventManager
 * handlers. Cell-entry events pick a target, doAttackChecks waits for it to come close on screen
 * and then triggers the shot animation, and MiscCallback applies damage to mLastTarget.
 * usedThisTurn allows one shot per turn start, and numTargetsFound caps the total at two.
 * RemoveCallbacks ends the watch; it is reached on her next turn, on the second target, or on
 * interrupt, death, knockout or combat end.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Huntress watches the area around her until her next turn and shoots
/// enemies that move into range (up to two targets, one per turn)
/// </summary>
public class AbilityOverwatch : PlayerSkill
{
    /// <summary>
    /// Set when a shot starts and cleared at every turn start, so at most one shot can start per
    /// turn.
    /// </summary>
    private bool usedThisTurn;

    /// <summary>
    /// Counts the shots started since the cast. Reaching 2 ends the watch in doAttackChecks.
    /// </summary>
    private int numTargetsFound;

    public override void PostInit()
    {
        base.PostInit();


        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.ONE, (int)AbilityOverwatchTierOne.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        // Tree one mastery adds 25% damage and tree two stunner adds 30%. The two CUSTOM tree-two
        // tiers are read elsewhere in this class: normal by MiscCallback for the slow, and mastery
        // by the cell-entry handler for the range.
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.ONE, (int)AbilityOverwatchTierOne.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, .25f);//+25%atk


        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.NORMAL).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.MASTERY).SetEffect(AbilityUpgradeEffectEnum.CUSTOM, 1);


        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.BATTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.STUNNER).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, .3f);//+30% atk


        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.THREE, (int)AbilityOverwatchTierThree.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.THREE, (int)AbilityOverwatchTierThree.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus

        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.THREE, (int)AbilityOverwatchTierThree.SCOUT).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.THREE, (int)AbilityOverwatchTierThree.AUTOMATED).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus

        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.FOUR, (int)AbilityOverwatchTierFour.NORMAL).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
        UpgradeData.GetUpgrade((int)AbilityOverwatchBranch.FOUR, (int)AbilityOverwatchTierFour.MASTERY).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1);//-1 focus
    }

    public AbilityOverwatch(BaseClass c)
        : base(c)
    {
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        IdName = "Overwatch";
        CanTargetSelf = true;
        ForUseOnAlly = true;
        CanWeCrit = false;
        CanTargetEmptyCell = true;
        AnimationIsBool = true;
        IsDodgeOrBlockable = false;

        mResourceSkillAnimation = "Channel0";

        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";

        SkillBarInfoType = InfoBarDetailEnum.SelectAlly;
    }

    /// <summary>
    /// Play specific sound
    /// </summary>
    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.BowPull);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", .1f);

        SystemsManager.Instance.StartChildCoroutine(_delayStart());

        // The counters are reset before subscribing, so a new watch starts with no shots used.
        numTargetsFound = 0;
        usedThisTurn = false;
        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnCombatEnd += CombatOver;
        EventManager.Instance.OnCharacterKnockedOutEvent += KnockedOut;
    }

    /// <summary>
    /// Waits one second of game time, then passes the turn on from mLastUser. The watch therefore
    /// runs through the other characters' turns.
    /// </summary>
    IEnumerator _delayStart()
    {
        yield  return new WaitForSeconds(1);
        CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
    }

    /// <summary>
    /// Resolves a shot on mLastTarget. A block or dodge cancels everything. Otherwise it deals
    /// damage from mDamageStrength, checks for a crit with no bonus chance, and adds a DebuffSlow
    /// of 1 if tree two normal is owned.
    /// </summary>
    public override void MiscCallback()
    {
        base.MiscCallback();

        if (mLastTarget != null && !CheckForBlockOrDodge(mLastTarget.CharacterClass))
        {
            float damage = GetDamageAmount(mLastUser, mDamageStrength);

            bool bDidCrit = false;
            if (_CheckForCrit(mLastUser, mLastTarget.CharacterClass, 0))
            {
                bDidCrit = true;
                damage = GetCritDamageAmount(damage);
            }

            mLastTarget.CharacterClass.TakeDamage(this, mDamageType, damage, mLastUser, bDidCrit);

            if (CheckForUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.NORMAL))
            {
                mLastTarget.CharacterClass.AddDebuff(new DebuffSlow(mLastTarget.CharacterClass, null, 1));
            }
        }

    }

    public override void InterruptCasting()
    {
        base.InterruptCasting();
        RemoveCallbacks();
    }

    private void CombatOver(EndOfCombatReason reason)
    {
        RemoveCallbacks();
    }

    public override void OnCasterDeath()
    {
        base.OnCasterDeath();
        RemoveCallbacks();
    }


    private void KnockedOut(BaseClass character)
    {
        if (character == mLastUser)
        {
            RemoveCallbacks();
        }
    }

    /// <summary>
    /// Any character's turn start clears usedThisTurn and allows one more shot. The user's own turn
    /// start ends the watch.
    /// </summary>
    void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        usedThisTurn = false;
        if (user == mLastUser)
        {
            RemoveCallbacks();
        }
    }

    /// <summary>
    /// Besides unsubscribing, this zeroes both counters and clears the Channel0 animation bool, so
    /// the skill is ready for a fresh cast.
    /// </summary>
    private void RemoveCallbacks()
    {
        usedThisTurn = false;
        numTargetsFound = 0;

        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnCombatEnd -= CombatOver;
        EventManager.Instance.OnCharacterKnockedOutEvent -= KnockedOut;
        mLastUser.SetAnimBool("Channel0", false);
    }

    /// <summary>
    /// Only non-allies trigger a shot. Example: an enemy enters a cell 3 hexes away. With tree two
    /// mastery the range is 3 and a shot starts; without it the range is 2 and the move is ignored.
    /// </summary>
    void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass bc)
    {
        if (numTargetsFound < 2 && !usedThisTurn)
        {
            int range = 2;
            if (CheckForUpgrade((int)AbilityOverwatchBranch.TWO, (int)AbilityOverwatchTierTwo.MASTERY))
            {
                range = 3;
            }

            if (bc.IsGoodGuy == false && bc.StageObject.Cell.GetDistance(mLastUser.StageObject.Cell) <= range)
            {
                usedThisTurn = true;
                numTargetsFound++;
                // mLastTarget is overwritten here, so MiscCallback applies to whoever triggered
                // the latest shot.
                mLastTarget = bc.StageObject.CharacterUnit; 
                SystemsManager.Instance.StartChildCoroutine(doAttackChecks(range));
            }
        }
    }

    /// <summary>
    /// Polls once per frame until user and target are within range cell widths plus 0.65 world
    /// units, or until 3 seconds have passed. For example, at range 2 the threshold is 2 widths
    /// plus 0.65. Any exception while reading the positions also ends the wait.
    /// </summary>
    IEnumerator doAttackChecks(int range)
    {
        float time = 0;

        while (true)
        {
            try
            {
                time += Time.deltaTime;
                if (Vector2.Distance(mLastUser.StageObject.transform.position, mLastTarget.transform.position) <= CellGrid.WIDTH_OF_CELL * range + .65f || time>3)
                {
                    break;
                }
            }
            catch (System.Exception)
            {
                break;
            }

            yield return null;
        }

        

        // This check runs after the wait, so the second shot still fires. RemoveCallbacks also
        // resets numTargetsFound to 0.
        if (numTargetsFound >= 2)
        {
            RemoveCallbacks();
        }

        // The shot only plays if both characters are alive and the user still has a stage object.
        // The cast to Huntress needs the caster to be one.
        if (mLastUser.IsAlive && mLastUser.StageObject!=null && mLastTarget!=null && mLastTarget.CharacterClass.IsAlive)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ArrowShot);
            ((Huntress)mLastUser).TriggerShootArrowAtTargetAnim(mLastUser.StageObject.GetCenterOfCharacter().position, mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), this);
            mLastUser.SetTriggerAnim("Attack2");
        }
    }
}
