// Stagger: the Chief's heavy blow leaves the target unable to dodge.
public class AbilityChiefStagger : SimpleSkillWithCallback
{
    public AbilityChiefStagger(BaseClass character) : base("Stagger", character)
    {
        // Registers OnHit as the callback run when this crushing melee attack lands.
        InitWeaponAttack(ResistType.CRUSHING, "Stagger", "A heavy blow that staggers the target.", 0.1f, FModEvents.HeavyImpact, "", 1, "Attack1", OnHit, SkillTypeClassification.MELEE_DMG);
        CooldownRounds = 2;
    }

    private void OnHit(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        // Applies the hit at a 1.0 multiplier; the stagger debuff is added only when that returned
        // a result and the target is still alive.
        if (ApplyDmgToTarget(1f, target.StageObject) != null && target.IsAlive)
        {
            target.AddDebuff(new DebuffStaggered(target, caster, 1));
        }
    }
}
