/*
 * Defines a frontline melee enemy built from four ability classes, with Pulverize reused as its
 * attack of opportunity. Each DoCombatAi call counts down a private counter before Hold the Line
 * may be offered, and then lists Unburden, Cripple and Pulverize. ConsiderTargetViabilityFromCell
 * scores cells for Cripple and Unburden and gives every other skill 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class HouseCommander : BaseEnemy
{
    protected override bool CanShowViolentDeath
    {
        get
        {
            return true;
        }
    }
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }

    /// <summary>
    /// Decremented on every DoCombatAi call, so Hold the Line is first considered on the second
    /// call, when it reaches 0.
    /// </summary>
    private int TurnsTillWeCanHoldTheLine = 2;

    public HouseCommander()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;

        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;

        MainDamageType = ResistType.CRUSHING;

        mSkills.Add(new AbilityHouseCommanderPulverize(this));
        mSkills.Add(new AbilityHouseCommanderCripple(this));
        mSkills.Add(new AbilityHouseCommanderUnburden(this));
        mSkills.Add(new AbilityHouseCommanderHoldTheLine(this));
        // Matches by exact runtime type, picking the Pulverize instance added just above.
        AttackOfOpportunitySkill = mSkills.Find((f) => { return f.GetType() == typeof(AbilityHouseCommanderPulverize); });

        ClassName = "HouseCommander";
        ClassDescription = "<elementdark></elementdark>Human";

        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.HouseCommanderDeath;
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Cripple")
        {
            return TioAiPlayer.CellValueForArcInFrontOf(skill, cell, target, true);
        }
        else if (skill.IdName == "Unburden")
        {
            // Unburden is worth as much as the target's debuff count, but only from a cell next to
            // the target. For example, an adjacent target with 3 debuffs scores 3, and a target
            // with none, or out of reach, scores 0.
            if (cell.GetValidCellNeighboursWithUnits().Contains(target.StageObject.Cell))
            {
                return target.CurrentDebuffs.Count;
            }
            return 0;
        }
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> ret = new List<AiCombatDesire>();

        // Acts as a percent chance rather than a cooldown. With 20, values 0 to 20 pass the check
        // below, 21 in 100; at half HP or less it becomes 50, which gives 51 in 100.
        var holdLineCooldown = 20f;
        TurnsTillWeCanHoldTheLine--;
        if (TurnsTillWeCanHoldTheLine <= 0)
        {
            if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) <= 0.5f)
            {
                holdLineCooldown += 30;
            }

            if (Random.Range(0, 100) <= holdLineCooldown)
            {
                ret.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("HoldTheLine"), 1f));
            }
        }

        // These three are added on every call, after Hold the Line when it was rolled.
        ret.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("Unburden"), 1f));
        ret.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Cripple"), 1f));
        ret.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Pulverize"), 1f));

        return ret;
    }
}
