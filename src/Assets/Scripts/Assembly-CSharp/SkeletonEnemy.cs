/*
 * Defines a melee skeleton that becomes a bone pile instead of dying the first time. It reanimates
 * at half HP after a short countdown, or at once if it is healed. CheckForDeathSave sets
 * mIsBonePile, and StartCombatTurn and HealSelf both run DoResCheck, which decrements mResInTurns
 * and reanimates at zero or below. While it is a pile, it cannot attack, evade, be feared, block
 * or dodge, and any debuff is shut down. EndOfTurn keeps its knocked-down animation in place, and
 * subclasses such as the archer inherit all of this.
 */
using CharacterEnums;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using I2.Loc;
using UnityEngine;

public class SkeletonEnemy : BaseEnemy
{
    protected override bool CanShowViolentDeath
    {
        get
        {
            return false;
        }
    }

    public override bool CanEvade
    {
        get
        {
            return !mIsBonePile && base.CanEvade;
        }
    }

    public override bool CanAttack
    {
        get
        {
            return base.CanAttack && !mIsBonePile;
        }
    }

    public override bool CanBeFeared
    {
        get
        {
            return !mIsBonePile;
        }
    }

    public override FModEvents BasicWeaponSfx
    {
        get { return FModEvents.GenericSwing; }
    }

    public SkeletonEnemy()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.CanBleed = false;
        this.RemoveFromTurnOrderOnDeath = false;
        this.MainDamageType = ResistType.CRUSHING;

        this.GroupClassifications.Add(EnemyGroupClassification.SKELETON);
        WeaponAttack grave = new WeaponAttack("bash", this);
        grave.InitWeaponAttack(ResistType.CRUSHING, "Grave Bash", "I dunno", 1f, 1f, FModEvents.SkeletonSwingWeapon);
        mSkills.Add(grave);

        SimpleSkillWithCallback s1 = new SimpleSkillWithCallback("ShieldBash", this);
        s1.InitWeaponAttack(ResistType.CRUSHING, "Shield Stunner", "", 0f, FModEvents.HeavyImpact, "", 1, "Attack1", OnShieldBash);
        s1.CooldownRounds = 2;
        mSkills.Add(s1);
        this.ClassName = "Skeleton";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";
        this.PreferredCol = CombatPositionCol.FRONT;
        this.AwakeningSound = FModEvents.SkeletonRes;
    }

    /// <summary>
    /// A pile rejects every debuff by shutting it down instead of applying it.
    /// </summary>
    public override void AddDebuff(DebuffBase debuff, bool canResist)
    {
        if (!mIsBonePile)
        { base.AddDebuff(debuff, canResist); }
        else { debuff.Shutdown(); }
    }

    public override void OnStageObjectSet()
    {
        base.OnStageObjectSet();

        // The 999-duration buff has no effect in combat. It exists to show the reanimate rule on
        // the unit.
        AddBuff(new DoesNothingBuff(this, 999, "Reanimate", "When hitting 0 HP they will turn into a pile of bones. If the bones aren't destroyed quickly then in a few rounds they will resurrect with half health.", "reanimate"));
    }

    public override void EndOfTurn()
    {
        base.EndOfTurn();

        // The knockdown animation is restored if anything cleared it during the turn.
        if (mIsBonePile && !StageObject.GetAnimator().GetBool("IsKnockedDown"))
        {
            SetAnimBool("IsKnockedDown", true, true);
            SetTriggerAnim("TriggerKnockDown", true);
        }
    }

    public override int HealSelf(int hpAmount, bool showHealEffect)
    {
        int ret = base.HealSelf(hpAmount, showHealEffect);
        if (mIsBonePile)
        {
            // With the counter at 0, DoResCheck drops it to -1 and reanimates at once. That resets
            // HP to half of max, replacing the amount just healed, while the return value is still
            // the base heal amount.
            mResInTurns = 0;
            DoResCheck();
        }

        return ret;
    }

    public void OnShieldBash(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The hit uses a 0.5 multiplier, and the 1-round disable is added only if the hit returns
        // a unit.
        var targ = s.ApplyDmgToTarget(.5f, target.StageObject.Cell);
        if (targ != null) { target.AddDebuff(new DebuffDisabled(target, null, 1)); }
    }

    protected override bool DoFinalStartOfTurnCheck(bool endTurnEarly)
    {
        // A pile always ends its turn early.
        if (!endTurnEarly && mIsBonePile) { return true; }
        return endTurnEarly;
    }

    public override bool StartCombatTurn()
    {
        bool endTurnEarly = false;

        if (mIsBonePile)
        {
            // Starting from 2, the first pile turn leaves 1 and shows "Revives in 1 round". The
            // second reaches 0 and reanimates. The turn still ends early on that second turn.
            DoResCheck();
            SkipNextCombatTurn = true;
            endTurnEarly = true;
        }

        return base.StartCombatTurn(endTurnEarly);
    }

    private void DoResCheck()
    {
        if (--mResInTurns <= 0)
        {
            AddStatusText("Reanimate");
            mIsBonePile = false;
            SetAnimBool("IsKnockedDown", false, true);
            GetAnimator().Play("Awakening");
            // A max of 45 gives 22 HP.
            GetSubStat(CharacterSubStats.HP).BaseValue = Mathf.FloorToInt(GetSubStat(CharacterSubStats.HP).MaxStat * 0.5f);
            // The stats UI is refreshed so the new HP shows.
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
        }
        else if (mResInTurns == 1)
        {
            AddStatusText("Revives in 1 round");
        }
        else { AddStatusText("Revives in " + mResInTurns + " round"); }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "ShieldBash")
        {
            // ShieldBash is scored by the shared knockback helper with a factor of 0.8.
            return TioAiPlayer.CellValueForKnockback(skill, cell, target, 0.8f);
        }
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> abilities = new List<AiCombatDesire>();
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("ShieldBash"), 1f));
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("bash"), 1f));

        return abilities;
    }

    #region Dying and Resurrection

    private bool mIsBonePile = false;
    /// <summary>
    /// Reset to 2 on each death save.
    /// </summary>
    private int mResInTurns = 2;

    public override float GetBlockOrDodgeValue()
    {
        return mIsBonePile ? 0f : base.GetBlockOrDodgeValue();
    }

    public override bool CheckForDeathSave()
    {
        // The countdown is reset on every call. Only a unit that is not yet a pile is saved: it
        // drops to 1 HP, runs _HpHitZero(true) and returns true. A pile returns false.
        mResInTurns = 2;
        if (!mIsBonePile)
        {
            ClearConditions(true, true, false);
            Debug.Log("Skeleton death saved! Turn to bones!");
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENEMY_DEATH_SAVED, this);
            GetSubStat(CharacterSubStats.HP).BaseValue = 1;
            _HpHitZero(true);
            mIsBonePile = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    #endregion
}
