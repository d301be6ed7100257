/*
 * Defines a melee undead that can sacrifice itself to heal a neighbouring unit. The Sacrificial
 * Lamb callback picks the lowest-HP unit returned by GetNeighbourOpponents(false, ...) around the
 * ghoul's cell. It heals that unit by 1.5 times the ghoul's max HP. EndOfSacrifice, hooked in as
 * the skill's MiscCB, then kills the ghoul and moves its stage object far away. The AI scores the
 * sacrifice only when a unit near the candidate cell is below the ghoul's max HP.
 */
using System.Collections.Generic;
using UnityEngine;

public class RisenGhoul : BaseEnemy
{
    protected override bool CanShowViolentDeath
    {
        get { return true; }
    }

    public override FModEvents BasicWeaponSfx
    {
        get { return FModEvents.SquishyImpact; }
    }

    public RisenGhoul()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.RemoveFromTurnOrderOnDeath = false;
        this.MainDamageType = ResistType.DARK;

        WeaponAttack attack = new WeaponAttack("attack", this);
        attack.InitWeaponAttack(ResistType.DARK, "", "I dunno", 1f, 1f, FModEvents.RisenGhoulSwing);
        mSkills.Add(attack);

        SimpleSkillWithCallback ss = new SimpleSkillWithCallback("SacrificialLamb", this);
        ss.InitWeaponAttack(ResistType.NONE, "Sacrificial Lamb", "", 0f, FModEvents.RisenGhoulSacrifice, "", 1, "Attack1", SacrificeCallback, SkillTypeClassification.SPELL_BUFF);
        // The sacrifice is cast on allies, so ally targeting must be allowed.
        ss.CanTargetAlly = true;
        ss.CanWeCrit = false;
        ss.ShowTargettingOnCell = false;
        // EndOfSacrifice is the step that removes the ghoul after the sacrifice.
        ss.MiscCB = EndOfSacrifice;
        mSkills.Add(ss);

        this.ClassName = "RisenGhoul";
        this.ClassDescription = "<elementdark>Dark</elementdark> Undead";

        DeathCry = FModEvents.Count;
        this.PreferredCol = CombatPositionCol.MIDDLE;
    }

    public void EndOfSacrifice(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The 9999 damage comes from the ghoul itself. The stage object is then moved to a far-off
        // position so it no longer shows on the grid.
        TakeDamage(null, ResistType.NONE, 9999, this, false, false, false, false);
        StageObject.transform.position = new Vector3(9999f, 9999f, 99999f);
    }

    public void SacrificeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Set before the death that EndOfSacrifice causes, so no death animation plays.
        AllowDeathAnim = false;
        Unit lowestHpAllyUnit = null;
        foreach (var item in StageObject.Cell.GetNeighbourOpponents(false, StageObject.Cell))
        {
            // Because the comparison is strict, the first unit found wins a tie on HP.
            if (lowestHpAllyUnit == null || lowestHpAllyUnit.CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) > item.CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP))
            { lowestHpAllyUnit = item; }
        }
        // With no neighbours found, nobody is healed.
        if (lowestHpAllyUnit != null)
        {
            // A ghoul with 40 max HP heals for 60.
            float numToHealBasedOnSelf = this.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 1.5f;
            lowestHpAllyUnit.CharacterClass.HealSelf(Utility.RoundToInt(numToHealBasedOnSelf));
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "SacrificialLamb")
        {
            // The score is 1 if any unit near the candidate cell has current HP below the ghoul's
            // max HP, otherwise 0.
            foreach (var item in cell.GetNeighbourOpponents(false, this.StageObject.Cell))
            {
                if (item.CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) < this.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP))
                { return 1f; }
            }
            return 0f;
        }

        return 1f;
    }


    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> abilities = new List<AiCombatDesire>();

        // At weight 0.9 the sacrifice is offered slightly below the basic attack.
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("SacrificialLamb"), 0.9f));
        abilities.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"), 1f));

        return abilities;
    }
}
