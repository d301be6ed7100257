/*
 * Soul Reave is a ranged necrotic skill whose callback strikes at full strength and turns the HP
 * the target actually lost into healing for the caster.
 */
using UnityEngine;

// Soul Reave: a necrotic strike at range that heals the caster by half the damage it deals.
public class AbilitySoulConjurerAbsorb : SimpleSkillWithCallback
{
    public FModEvents Sound
    {
        set { mSound = value; }
    }

    private FModEvents mSound = FModEvents.Count;

    public AbilitySoulConjurerAbsorb(BaseClass character, int range) : base("SoulReave", character)
    {
        InitWeaponAttack(ResistType.NECROTIC, "Soul Reave", "Steals the life of the target.", 0f, FModEvents.Count, "", range, "Attack1", OnAbsorb, SkillTypeClassification.SPELL_DMG);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(mSound);
    }

    private void OnAbsorb(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        // HP is read before and after the hit, so the heal follows the real loss rather than the
        // attack's strength.
        float hpBefore = target.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
        if (ApplyDmgToTarget(1f, target.StageObject) != null)
        {
            // For example, 40 HP falling to 25 gives dealt 15 and an integer heal of 7. A null hit
            // result or no loss heals nothing.
            int dealt = Mathf.RoundToInt(hpBefore - target.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP));
            if (dealt > 0)
            {
                caster.HealSelf(dealt / 2);
            }
        }
    }
}
