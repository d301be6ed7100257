/*
 * Defines a melee undead enemy that becomes a bone pile the first time its HP reaches zero, then
 * reanimates at half HP after a countdown. mIsBonePile is the shared state: CheckForDeathSave sets
 * it, StartCombatTurn counts down and clears it, and the overridden capability properties and
 * GetBlockOrDodgeValue switch off attacking, evading, fear and block or dodge while it is set.
 * Slice and Scorn both do more against feared targets, and Terror is the ability that appears to
 * supply that fear. ConsiderTargetViabilityFromCell and DoCombatAi steer the AI among these
 * skills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RisenGeneral : BaseEnemy
{
    /// <summary>
    /// A bone pile cannot attack, whatever the base class allows.
    /// </summary>
    public override bool CanAttack
    {
        get { return base.CanAttack && !mIsBonePile; }
    }

    public override bool CanEvade
    {
        get { return !mIsBonePile && base.CanEvade; }
    }

    public override bool CanBeFeared
    {
        // This ignores the base value and depends only on the pile state.
        get { return !mIsBonePile; }
    }

    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }

    /// <summary>
    /// Countdown to reanimation. CheckForDeathSave resets it to 2 each time it runs.
    /// </summary>
    private int mResInTurns = 2;

    public RisenGeneral()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.CanBleed = false;
        this.RemoveFromTurnOrderOnDeath = false;
        this.MainDamageType = ResistType.CRUSHING;

        WeaponAttack a = new WeaponAttack("slice", this);
        a.InitWeaponAttack(ResistType.SLASHING, "Slice", "I dunno", 1f, 1f, FModEvents.HeavySwing, "", 1, "Attack0", SliceCallback);
        // Fear also matters in SliceCallback, which scales damage when the target has fear.
        a.AddBonusDamageIfDebuffExists(Resist.GetNameFromEnum(ResistType.FEAR));
        a.OnHitLandedSound = FModEvents.ClawHit;
        mSkills.Add(a);

        mSkills.Add(new AbilityRisenGeneralTerror(this));
        SimpleSkillWithCallback scorn = new SimpleSkillWithCallback("Scorn", this);
        scorn.CooldownRounds = 2;
        scorn.InitWeaponAttack(ResistType.PIERCING, "Scorn", "", 0f, FModEvents.Crushing, "", 2, "Attack1", OnScorn);
        scorn.OnHitLandedSound = FModEvents.ClawHit;
        mSkills.Add(scorn);

        this.ClassName = "RisenGeneral";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";
        this.PreferredCol = CombatPositionCol.FRONT;
        this.AwakeningSound = FModEvents.SkeletonRes;
    }

    /// <summary>
    /// didWeCrit is not used. A feared target takes 1.5 times the damage, so 20 becomes 30.
    /// </summary>
    public float SliceCallback(BaseClass target, bool didWeCrit, float damageTotal)
    {
        return target.HasDebuff(ResistType.FEAR) ? damageTotal * 1.5f : damageTotal;
    }

    public void OnScorn(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Scorn starts at the caster's neighbour in the direction of the target and walks two
        // cells along that line. Each cell takes a full hit, and any unit hit that has fear is
        // disabled for 1.
        HexDirection dirToTarget = Hexagon.GetHexDirection(caster.StageObject.Cell, target.StageObject.Cell);

        int i = 0;
        Cell hex = caster.StageObject.Cell.GetCelInDirection(dirToTarget);
        while (i++ < 2)
        {
            BaseClass c = s.ApplyDmgToTarget(1f, hex);
            if (c != null && c.HasDebuff(ResistType.FEAR))
            { c.AddDebuff(new DebuffDisabled(c, null, 1)); }
            hex = hex.GetCelInDirection(dirToTarget);
        }
    }

    public override bool StartCombatTurn()
    {
        bool endTurnEarly = false;

        if (mIsBonePile)
        {
            // This is a post-decrement, so the old value is compared. Starting from 2, the first
            // pile turn leaves 1, the second leaves 0, and the third start of turn reanimates.
            if (mResInTurns-- == 0)
            {
                AddStatusText("Reanimate");
                mIsBonePile = false;
                SetAnimBool("IsKnockedDown", false, true);
                GetAnimator().Play("Awakening");
                // HP is set to half of max, rounded down, so a max of 45 gives 22.
                GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = Mathf.FloorToInt(GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat * 0.5f);
            }
            else if (mResInTurns == 1)
            { AddStatusText("Revives in 1 round"); }
            else
            { AddStatusText("Revives in " + mResInTurns + " rounds"); }

            // Every pile turn ends early, including the turn on which it reanimates.
            endTurnEarly = true;
        }

        return base.StartCombatTurn(endTurnEarly);
    }

    public override bool CheckForDeathSave()
    {
        // Conditions are cleared and the countdown is reset on every call, even when it is already
        // a pile.
        ClearConditions(true, true, false);
        mResInTurns = 2;
        if (!mIsBonePile)
        {
            // HP is set to 1 before _HpHitZero(true) runs the knocked-down handling. The method
            // then returns true, so the unit survives as a pile. A pile returns false, so it gets
            // no second save.
            GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 1;
            _HpHitZero(true);
            mIsBonePile = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    public override float GetBlockOrDodgeValue()
    {
        // A bone pile can neither block nor dodge.
        return mIsBonePile ? 0f : base.GetBlockOrDodgeValue();
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        // Scorn scores one point per player unit in the two cells it would hit, so two players
        // score 2. Any non-player unit in the line scores 0, so allies are never chosen as part of
        // a Scorn.
        if (skill.IdName == "Scorn")
        {
            HexDirection dirToTarget = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            float ret = 0f, numFears = 0f;

            int i = 0;
            var hex = cell.GetCelInDirection(dirToTarget);
            while (i++ < 2)
            {
                if (hex.Unit != null)
                {
                    if (!hex.Unit.CharacterClass.IsGoodGuy) { return 0f; }
                    ret++;
                    if (hex.Unit.CharacterClass.HasDebuff(ResistType.FEAR)) { numFears++; }
                }
                hex = hex.GetCelInDirection(dirToTarget);
            }
            return ret;
        }
        else if (skill.IdName == "Terror")
        { if (target.IsKnockedDown) { return 0f; } }

        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        var desires = new List<AiCombatDesire>();
        // Random.Range(0, 100) gives 0 to 99, so Terror is offered on 30 of 100 rolls.
        if (UnityEngine.Random.Range(0, 100) < 30)
        { desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Terror"), 1f)); }
        desires.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Scorn"), 1f));
        desires.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("slice"), 1f));

        return desires;
    }

    #region Dying and Resurrection

    /// <summary>
    /// Set by CheckForDeathSave and cleared on reanimation in StartCombatTurn.
    /// </summary>
    private bool mIsBonePile = false;


    #endregion
}
