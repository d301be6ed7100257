/*
 * Builds the Dreadknight enemy from a basic lance and Corrupting Touch, which hits at 0.8 strength
 * and has a two-round cooldown. The AI ranks the touch above the lance by weight. Both skills are
 * looked up later by the names given to their constructors, so those names and the keys in
 * DoCombatAi must stay the same.
 */
using System.Collections.Generic;

// Dreadknight: a void-touched knight. Dark Lance strikes two cells out; Corrupting Touch makes the target decay.
public class Dreadknight : BaseEnemy
{
    public Dreadknight()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        MainDamageType = ResistType.DARK;
        CanBleed = true;

        WeaponAttack lance = new WeaponAttack("attack", this);
        lance.InitWeaponAttack(ResistType.DARK, "Dark Lance", "", 1f, 0f, FModEvents.DreadKnightDarkLance, "", 2, "Attack0", null, null);
        mSkills.Add(lance);

        SimpleSkillWithCallback touch = new SimpleSkillWithCallback("CorruptingTouch", this);
        touch.InitWeaponAttack(ResistType.DARK, "Corrupting Touch", "", 0f, FModEvents.DreadKnightCorruptingTouch, "", 1, "Attack1", OnCorruptingTouch, SkillTypeClassification.MELEE_DMG);
        touch.CooldownRounds = 2;
        mSkills.Add(touch);

        ClassName = "Dreadknight";
        ClassDescription = "<elementdark>Dark</elementdark> Knight";
        PreferredCol = CombatPositionCol.FRONT;
        DeathCry = FModEvents.DreadKnightDeath;
        BlockDodgeSoundEffect = FModEvents.BlockThud;
    }

    private void OnCorruptingTouch(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Decay is added only when the hit returned a result and the target is still alive, so a
        // killing blow adds nothing.
        if (s.ApplyDmgToTarget(0.8f, target.StageObject) != null && target.IsAlive)
        {
            target.AddDebuff(new DebuffDecay(target, caster, 3));
        }
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        // Both desires are MeleeAttack; weight 1.2 puts Corrupting Touch ahead of the basic
        // attack's 1.0.
        return new List<AiCombatDesire>
        {
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("CorruptingTouch"), 1.2f),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"), 1f)
        };
    }
}
