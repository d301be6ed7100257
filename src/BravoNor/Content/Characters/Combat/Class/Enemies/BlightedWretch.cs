/*
 * Defines a melee demon that either mutilates an adjacent foe or "sheds". Shedding poisons every
 * neighbour and clears the demon's own conditions. DoCombatAi rolls a chance for Shed that grows
 * with the adjacent good guys and the debuffs on the wretch, and it always adds Mutilate as a
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BlightedWretch : BaseEnemy
{
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.Count;
        }
    }
    public BlightedWretch() : base()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;

        this.CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.PIERCING;
        WeaponAttack attack = new WeaponAttack("Mutilate", this);
        attack.InitWeaponAttack(ResistType.SLASHING, "Mutilate", "", 1, 0f, FModEvents.BlightedSwipeSmall, "", 1, "Attack0", OnTouch);
        mSkills.Add(attack);
        AttackOfOpportunitySkill = attack;

        SimpleSkillWithCallback attack2 = new SimpleSkillWithCallback("Shed", this);
        attack2.OnHitLandedSound = FModEvents.SliceBodyImpact;
        attack2.InitWeaponAttack(ResistType.SLASHING, "Shed", "", 0f, FModEvents.BlightedShed, "", 1, "Attack1", OnShed, SkillTypeClassification.SPELL_BUFF);
        mSkills.Add(attack2);


        ClassName = "BlightedWretch";
        ClassDescription = "<elementdark></elementdark>Demon";

        PreferredCol = CombatPositionCol.FRONT;

        BlockDodgeSoundEffect = FModEvents.DodgeSound;

        DeathCry = FModEvents.Count;
    }



    /// <summary>
    /// Poisons each unit in a neighbouring cell with no side check, so allies standing next to it
    /// are poisoned too. It then clears its own conditions.
    /// </summary>
    public void OnShed(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        foreach (Cell c in StageObject.Cell.GetValidCellNeighboursWithUnits())
        {
            c.Unit.CharacterClass.AddDebuff(new DebuffPoison(c.Unit.CharacterClass, this, 3));
        }

        this.ClearConditions(true, true, false);
    }
    /// <summary>
    /// Hit callback for Mutilate. Returning 0 adds no extra damage.
    /// </summary>
    public float OnTouch(BaseClass target, bool didWeCrit, float damageDealt)
    {
        return 0;
    }
    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> desires = new List<AiCombatDesire>();

        int numberOfTargets = StageObject.Cell.GetValidCellNeighboursWithUnits().Where(d => d.Unit.CharacterClass.IsGoodGuy).ToList().Count;
        int numberOfDebuffs = CurrentDebuffs.Count;

        // The chance in percent is 30 per adjacent good guy plus 15 per current debuff. For
        // example, two adjacent foes and one debuff give 75. Random.Range(0, 100) yields 0 to 99,
        // so Shed is added 75% of the time. At 100 or more it is always added, and at 0 it is
        // never added.
        float randomValue = ((numberOfTargets * 30) + (numberOfDebuffs * 15));
        if(UnityEngine.Random.Range(0, 100) < randomValue)
        {
            var desire = new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Shed"), 1);
            // With debuffs present, Shed is still worth casting with no target nearby, because
            // clearing them is useful on its own.
            desire.CanStillAttackWithoutTarget = CurrentDebuffs.Count > 0;
            desires.Add(desire);
        }
        desires.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Mutilate"), 1));

        return desires;
    }
}
