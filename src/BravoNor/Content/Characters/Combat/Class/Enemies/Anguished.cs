/*
 * Defines a melee dark demon enemy whose main threat is a two-turn self-destruct. The AI normally
 * weighs a basic swipe, a taunting "agony" hit and a "Channel" skill. Starting the channel sets
 * IsChannelingNow, marks the neighbouring hexes as danger cells and ends the turn. While that flag
 * is set, DoCombatAi offers only "EndSuffering", which damages every neighbour and then kills the
 * demon. InterruptCasting clears the flag, which returns the AI to its normal choices.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Anguished : BaseEnemy
{
    /// <summary>
    /// Set by ChannelStart and cleared by InterruptCasting. It decides both the AI's options and
    /// the channeling label.
    /// </summary>
    bool IsChannelingNow = false;

    protected override bool CanShowViolentDeath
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
            return FModEvents.SquishyImpact;
        }
    }
    public Anguished() : base()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        MainDamageType = ResistType.DARK;
        WeaponAttack attack = new WeaponAttack("attack", this);
        attack.InitWeaponAttack(ResistType.DARK, "", "I dunno", 1f, 1f, FModEvents.AnguishedSwipe);
        mSkills.Add(attack);
        AttackOfOpportunitySkill = attack;

        attack = new WeaponAttack("agony", this);
        attack.InitWeaponAttack(ResistType.SPIRIT, "Face Of Agony", "", 1f, 1f, FModEvents.AnguishedAgony, "", 1, "Attack1", OnAgony);
        attack.ShowTargettingOnCell = false;

        mSkills.Add(attack);

        SimpleSkillWithCallback attack0 = new SimpleSkillWithCallback("Channel", this);
        attack0.InitWeaponAttack(ResistType.NONE, "End The Suffering", "", 0f, FModEvents.AnguishedEndSufferingStart, "", 1, "Channel0", ChannelStart);
        attack0.AnimationIsBool = true;
        attack0.CanWeCrit = false;
        attack0.ChannelTurnLength = 5;
        attack0.ShowTargettingOnCell = false;

        mSkills.Add(attack0);

        SimpleSkillWithCallback attack1 = new SimpleSkillWithCallback("EndSuffering", this);
        attack1.InitWeaponAttack(ResistType.NONE, "End The Suffering", "", 0f, FModEvents.AnguishedEndSufferingExplosion, "", 1, "Attack2", EndSufferingAttack);
        attack1.PreventMovement = true;
        attack1.CanTargetEmptyCell = true;
        attack1.CanWeCrit = false;
        attack1.ShowTargettingOnCell = false;

        // EndSufferingMisc runs as this skill's extra callback and moves the body far off-screen.
        // With AllowDeathAnim turned off, the self-kill then leaves no visible corpse.
        attack1.MiscCB = EndSufferingMisc;
        mSkills.Add(attack1);

        ClassName = "Anguished";
        ClassDescription = "<elementdark>Dark</elementdark> Demon";

        VoicePack = FModSounds.Instance.GetVoicePack(VoicePackName.DEMON0);

        PreferredCol = CombatPositionCol.FRONT;
    }
    /// <summary>
    /// Hit callback for "agony". Every opponent next to the demon gets a taunt debuff built with
    /// this demon and the value 2. It returns 0, so the hit deals no extra damage.
    /// </summary>
    public float OnAgony(BaseClass target, bool didWeCrit, float damageDealt)
    {
        List<Unit> units = this.StageObject.Cell.GetNeighbourOpponents(true, StageObject.Cell);

        if (units.Count > 0)
        {
            foreach (Unit u in units)
            {
                u.CharacterClass.AddDebuff(new DebuffTaunt(u.CharacterClass, this, 2));
            }
        }
        return 0;
    }

    public override void InterruptCasting(List<ResistType> conditionsToRemove)
    {
        base.InterruptCasting(conditionsToRemove);
        // Clearing the flag after the base interrupt means the next DoCombatAi call offers the
        // normal three skills instead of "EndSuffering".
        IsChannelingNow = false;
    }
    /// <summary>
    /// The flag guard stops a second channel from marking the cells again or starting another
    /// end-of-turn coroutine while one is already running.
    /// </summary>
    public void ChannelStart(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        if (!IsChannelingNow)
        {
            SetChanneledTargets();
            IsChannelingNow = true;
            SystemsManager.Instance.StartChildCoroutine(_startChannelEndTurn());
        }
    }

    /// <summary>
    /// Adds an attack warning on each valid neighbouring hex, so the cells that "EndSuffering" will
    /// hit are shown a turn ahead.
    /// </summary>
    public override void SetChanneledTargets()
    {
        base.SetChanneledTargets();
        foreach (Cell c in StageObject.Cell.GetValidCellNeighbours())
        {
            this.AddHexAttackWarning(c as MyHexagon);
        }
    }

    /// <summary>
    /// Waits 1.25 seconds so the channel start can play out, then hands the turn on. Starting the
    /// channel therefore uses up the whole turn.
    /// </summary>
    IEnumerator _startChannelEndTurn()
    {
        yield return new WaitForSeconds(1.25f);
        CombatEngineTIO.Instance.GoToNextTurn(this, 0);
    }

    public void EndSufferingMisc(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        StageObject.transform.position = new Vector3(9999, 9999, 99999);
    }

    public override string GetChannelingText()
    {
        if (IsChannelingNow)
        {
            return "(Channeling : End The Suffering)";
        }
        return "";
    }

    protected override void _OnDeath()
    {
        base._OnDeath();
    }
    public void EndSufferingAttack(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Clears the looping channel animation before the explosion.
        this.SetAnimBool("Channel0", false);
        this.AllowDeathAnim = false;

        List<CombatGridObstacle> obstacles = new List<CombatGridObstacle>();

        // Neighbours holding a unit take dark damage from the skill. Empty cells that hold a grid
        // obstacle are collected here.
        foreach (Cell c in StageObject.Cell.GetValidCellNeighbours())
        {
            if (c.Unit != null)
            {
                c.Unit.CharacterClass.TakeDamage(s, ResistType.DARK, s.GetDamageAmount(this, 5), this, false);
            }
            else if (c.OccupyingObject != null)
            {
                if (c.OccupyingObject is CombatGridObstacle)
                {
                    obstacles.Add(c.OccupyingObject as CombatGridObstacle);
                }
            }
        }

        // Obstacles are damaged only after the neighbour scan ends, each for a flat 500.
        foreach (CombatGridObstacle co in obstacles)
        {
            co.TakeDamage(500);
        }

        // The 9999 self-damage comes last, so the demon dies only after every neighbour has been
        // hit.
        this.TakeDamage((DebuffBase)null, ResistType.NONE, 9999, this, false, false);
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Channel")
        {
            // "Channel" scores 100 when the demon is below 55% HP or is the last enemy left.
            // Otherwise it scores 0. For example, at 50% HP it scores 100, and at 60% HP with
            // allies alive it scores 0.
            if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.55f || CombatEngineTIO.Instance.GetEnemies().Count == 1)
            {
                return 100;
            }
            return 0;
        }
        else if (skill.IdName == "agony")
        {
            // "agony" scores 5 if any adjacent opponent is below 65% HP, and 0.7 otherwise.
            foreach (Unit u in StageObject.Cell.GetNeighbourOpponents(false, StageObject.Cell))
            {
                if (u.CharacterClass.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.65f)
                {
                    return 5.0f;
                }
            }
            return 0.7f;
        }
        return 1f;
    }
    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> desires = new List<AiCombatDesire>();
        // While channeling, the only option is to set off the explosion.
        if (IsChannelingNow)
        {
            var desire = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("EndSuffering"), 1);
            desires.Add(desire);
        }
        else
        {
            desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Channel"), 0.9f));
            desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("agony"), 0.5f));
            desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"), 1f));
        }
        return desires;
    }
}
