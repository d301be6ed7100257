/*
 * Builds the Temptress enemy with a basic dark melee attack and Subjugate. Subjugate reaches three
 * cells, cannot crit, has a three-round cooldown, and its callback applies a charm but no damage.
 * Her AI lists Subjugate at weight 1.2, ahead of the basic attack at 1.0.
 */
using System.Collections.Generic;

// Temptress: a demon that subjugates (charms) her target and drains with a corrupting touch.
public class Temptress : BaseEnemy
{
    public Temptress()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        MainDamageType = ResistType.DARK;
        CanBleed = true;

        WeaponAttack touch = new WeaponAttack("attack", this);
        // Unlike the Dreadknight's skill of the same name, this basic attack has no callback and
        // adds no debuff.
        touch.InitWeaponAttack(ResistType.DARK, "Corrupting Touch", "", 1f, 0f, FModEvents.TemptressCorruptingTouch, "", 1, "Attack0", null, null);
        mSkills.Add(touch);

        SimpleSkillWithCallback subjugate = new SimpleSkillWithCallback("Subjugate", this);
        subjugate.InitWeaponAttack(ResistType.CHARM, "Subjugate", "", 0f, FModEvents.TemptressSubjugate, "", 3, "Attack1", OnSubjugate, SkillTypeClassification.SPELL_DMG);
        subjugate.CooldownRounds = 3;
        subjugate.CanWeCrit = false;
        mSkills.Add(subjugate);

        ClassName = "Temptress";
        ClassDescription = "<elementdark>Dark</elementdark> Demon";
        PreferredCol = CombatPositionCol.MIDDLE;
        DeathCry = FModEvents.TemptressDeath;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
    }

    private void OnSubjugate(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Dead targets and targets with the IronWill trait get no charm, and nothing else happens
        // to them.
        if (target.IsAlive && !target.HasTrait(CharacterTrait.IronWill))
        {
            target.AddDebuff(new DebuffCharm(target, caster, 2));
        }
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        return new List<AiCombatDesire>
        {
            new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("Subjugate"), 1.2f),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("attack"), 1f)
        };
    }
}
