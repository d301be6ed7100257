// Terror: the Risen General strikes and fills the target with fear of him.
public class AbilityRisenGeneralTerror : SimpleSkillWithCallback
{
    public AbilityRisenGeneralTerror(BaseClass character) : base("Terror", character)
    {
        InitWeaponAttack(ResistType.DARK, "Terror", "Strikes and frightens the target.", 0.1f, FModEvents.Count, "", 1, "Attack2", OnHit, SkillTypeClassification.MELEE_DMG);
        CooldownRounds = 2;
    }

    private void OnHit(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        if (ApplyDmgToTarget(0.8f, target.StageObject) != null && target.IsAlive)
        {
            target.AddDebuff(new DebuffFear(target, caster, 1));
        }
    }
}
