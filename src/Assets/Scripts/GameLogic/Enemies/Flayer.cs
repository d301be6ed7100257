/*
 * Builds the Flayer enemy with three skills and an AI that reacts to its own health. Rend is the
 * plain attack. Bloodletting hits at 0.7 and adds a bleed to a survivor. Transfusion only harms
 * targets that are already bleeding and heals the Flayer for each one it hits. So Bloodletting
 * sets up Transfusion, and the AI offers Transfusion only while the Flayer is below 60% HP, where
 * it outranks the others.
 */
using System.Collections.Generic;

// Flayer: rends its prey, making it bleed, and heals itself from the wounds it opens (Transfusion).
public class Flayer : BaseEnemy
{
    public Flayer()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        MainDamageType = ResistType.SLASHING;
        CanBleed = true;

        WeaponAttack rend = new WeaponAttack("attack", this);
        rend.InitWeaponAttack(ResistType.SLASHING, "Rend", "", 1f, 0f, FModEvents.FlayerRend, "", 1, "Attack0", null, null);
        mSkills.Add(rend);

        SimpleSkillWithCallback bloodletting = new SimpleSkillWithCallback("Bloodletting", this);
        bloodletting.InitWeaponAttack(ResistType.SLASHING, "Bloodletting", "", 0f, FModEvents.FlayerBloodletting, "", 1, "Attack1", OnBloodletting, SkillTypeClassification.MELEE_DMG);
        bloodletting.CooldownRounds = 2;
        mSkills.Add(bloodletting);

        SimpleSkillWithCallback transfusion = new SimpleSkillWithCallback("Transfusion", this);
        // Transfusion has no damage type of its own, reaches 3 cells, cannot crit and waits three
        // rounds between uses.
        transfusion.InitWeaponAttack(ResistType.NONE, "Transfusion", "", 0f, FModEvents.FlayerTransfusion, "", 3, "Attack2", OnTransfusion, SkillTypeClassification.SPELL_DMG);
        transfusion.CooldownRounds = 3;
        transfusion.CanWeCrit = false;
        mSkills.Add(transfusion);

        ClassName = "Flayer";
        ClassDescription = "<elementdark>Dark</elementdark> Demon";
        PreferredCol = CombatPositionCol.FRONT;
        DeathCry = FModEvents.Count;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    private void OnBloodletting(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // The bleed is added only when the hit returned a result and the target survived it.
        if (s.ApplyDmgToTarget(0.7f, target.StageObject) != null && target.IsAlive)
        {
            target.AddDebuff(new DebuffBleed(target, caster, 3));
        }
    }

    // drains every bleeding target in range: each bleed heals the Flayer
    private void OnTransfusion(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Targets without a bleed are skipped before any damage. Each bleeding target hit heals
        // 15% of max HP: a 120 HP Flayer regains 18 per target.
        if (target.HasDebuff(ResistType.BLEED) && s.ApplyDmgToTarget(0.5f, target.StageObject) != null)
        {
            caster.HealSelf(UnityEngine.Mathf.RoundToInt(caster.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP) * 0.15f));
        }
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        // The keys must match the names given to the skill constructors above.
        List<AiCombatDesire> desires = new List<AiCombatDesire>
        {
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Bloodletting"), 1.1f),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"), 1f)
        };
        // At 59 of 100 HP, Transfusion is added at weight 1.3, above Bloodletting's 1.1; at
        // exactly 60% it is left out.
        if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.6f)
        {
            desires.Add(new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Transfusion"), 1.3f));
        }
        return desires;
    }
}
