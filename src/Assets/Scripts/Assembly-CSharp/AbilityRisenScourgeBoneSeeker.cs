// Bone Seeker: the Risen Scourge hurls a bone shard at a distant target.
public class AbilityRisenScourgeBoneSeeker : SimpleSkillWithCallback
{
    public AbilityRisenScourgeBoneSeeker(BaseClass character) : base("BoneSeeker", character)
    {
        InitWeaponAttack(ResistType.PIERCING, "Bone Seeker", "Hurls a bone shard at a distant target.", 0.1f, FModEvents.Count, "", 5, "Attack2", OnHit, SkillTypeClassification.RANGE_DMG);
    }

    private void OnHit(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        ApplyDmgToTarget(1f, target.StageObject);
    }
}
