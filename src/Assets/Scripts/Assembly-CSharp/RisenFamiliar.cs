/*
 * Defines a dark-damage melee undead enemy with three skills: a plain claw, Frenzy and Breath of
 * Decay (id "Decay"). The two special skills do their work in callbacks. Frenzy runs a coroutine
 * of three delayed partial hits and adds a bleed only if every hit lands. Decay damages units in
 * an arc beside the caster and adds a decay debuff to each unit it hits.
 * ConsiderTargetViabilityFromCell scores targets for the AI by skill id, and DoCombatAi offers all
 * three skills, so the id strings given to the constructors must match those comparisons and
 * lookups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RisenFamiliar : BaseEnemy
{
    protected override bool CanShowViolentDeath
    {
        get { return false; }
    }

    public override FModEvents BasicWeaponSfx
    {
        get { return FModEvents.SquishyImpact; }
    }

    public RisenFamiliar()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.RemoveFromTurnOrderOnDeath = false;
        this.MainDamageType = ResistType.DARK;

        // The id "Claw" is the key DoCombatAi uses to find this skill.
        WeaponAttack claw = new WeaponAttack("Claw", this);
        claw.InitWeaponAttack(ResistType.DARK, "Claw", "I dunno", 1f, 1f, FModEvents.ClawHit);
        mSkills.Add(claw);

        // The damage comes from the three hits that FrenzyCallback deals, not from the skill's own
        // attack.
        SimpleSkillWithCallback frenzy = new SimpleSkillWithCallback("Frenzy", this);
        frenzy.InitWeaponAttack(ResistType.NONE, "Frenzy", "", 0f, FModEvents.RisenFamiliarFrenzy, "", 1, "Attack1", FrenzyCallback, SkillTypeClassification.MELEE_DMG);
        frenzy.CooldownRounds = 2;
        mSkills.Add(frenzy);

        SimpleSkillWithCallback breath = new SimpleSkillWithCallback("Decay", this);
        breath.InitWeaponAttack(ResistType.DARK, "Breath of Decay", "", 0f, FModEvents.RisenFamiliarBreath, "", 1, "Attack2", DecayCallback, SkillTypeClassification.MELEE_DMG);
        breath.CooldownRounds = 3;
        mSkills.Add(breath);

        this.ClassName = "RisenFamiliar";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";

        DeathCry = FModEvents.Count;
        this.PreferredCol = CombatPositionCol.FRONT;
    }

    public void FrenzyCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The hits need delays between them, so they run as a coroutine on SystemsManager and the
        // callback returns before any hit lands.
        SystemsManager.Instance.StartChildCoroutine(_frenzy(s, caster, target));
    }

    IEnumerator _frenzy(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Each hit uses a 0.4 multiplier and counts only when ApplyDmgToTarget returns non-null.
        // If two of three land, hitsLanded ends at 2 and no bleed is added.
        int hitsLanded = 0;
        if (s.ApplyDmgToTarget(0.4f, target.StageObject) != null) { hitsLanded++; }
        yield return new WaitForSeconds(0.22f);
        if (s.ApplyDmgToTarget(0.4f, target.StageObject) != null) { hitsLanded++; }
        yield return new WaitForSeconds(0.22f);
        if (s.ApplyDmgToTarget(0.4f, target.StageObject) != null) { hitsLanded++; }

        // The bleed lasts 2 and names this familiar as its source.
        if (hitsLanded >= 3) { target.AddDebuff(new DebuffBleed(target, this, 2)); }
    }

    void DecayCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Despite its name, this list holds the cells that get hit.
        List<Cell> ignoredCells = new List<Cell>();
        // If the target's x is greater than the caster's, the arc is taken from the caster's
        // down-left neighbour. Otherwise, including equal x, it comes from the up-left neighbour.
        if (target.StageObject.Cell.transform.position.x > caster.StageObject.Cell.transform.position.x)
        { ignoredCells.AddRange( s.GetNeighborCellsInArc(caster.StageObject.Cell.GetCelInDirection((int)HexDirection.DOWN_LEFT)) ); }
        else
        { ignoredCells.AddRange( s.GetNeighborCellsInArc(caster.StageObject.Cell.GetCelInDirection((int)HexDirection.UP_LEFT)) ); }

        for (int i = 0; i < ignoredCells.Count; ++i)
        {
            var u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(ignoredCells[i]);
            // Empty cells in the arc are skipped.
            if (u == null) { continue; }
            // Each unit takes a 0.25 hit. The decay, lasting 2 with no source, is added only when
            // that hit returns non-null.
            if (s.ApplyDmgToTarget(0.25f, u) != null) { u.CharacterClass.AddDebuff(new DebuffDecay(u.CharacterClass, null, 2)); }
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Frenzy")
        {
            // Random.Range with ints excludes the top value, so this returns 9.8, 9.9, 10.0 or
            // 10.1 for targets above half HP, and 0.7 otherwise.
            if (target.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) > 0.5f)
            { return (UnityEngine.Random.Range(98, 102) * 0.1f); }
            return 0.7f;
        }
        else if (skill.IdName == "Decay")
        {
            float val = 0f;
            List<Cell> ignoredCells = new List<Cell>();
            // The arc direction is chosen by comparing the target's x with the candidate cell's x.
            HexDirection dir = target.StageObject.Cell.transform.position.x < cell.transform.position.x ? 
                HexDirection.UP_LEFT : HexDirection.DOWN_LEFT;
            ignoredCells.AddRange (cell.GetValidCellNeighboursInArc(dir));
            for (int i = 0; i < ignoredCells.Count; ++i)
            {
                // Empty or null cells and non-player units add nothing. Each player unit adds 0.6,
                // so two in the arc score 1.2 and none scores 0.
                if (ignoredCells[i] == null || ignoredCells[i].Unit == null || !ignoredCells[i].Unit.CharacterClass.IsGoodGuy) { continue; }
                val += 0.6f;
            }

            return val;
        }
        // Claw and any other skill get a neutral score of 1.
        return 1f;
    }


    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> abilities = new List<AiCombatDesire>();

        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Decay"), 1f));
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Frenzy"), 1f));
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Claw"), 1f));

        return abilities;
    }
}
