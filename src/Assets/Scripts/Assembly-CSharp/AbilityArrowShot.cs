using UnityEngine;

// Quickdraw: a bow shot. The attack animation looses the arrow (ShootArrowAnimHelper), which flies to
// FireAtPosition; the hit is dealt when it lands (TargetHitByArrow).
public class AbilityArrowShot : SimpleSkillWithCallback
{
    public Vector3 FireAtPosition;

    public AbilityArrowShot(string name, float dmgStrength, BaseClass character) : base("Quickdraw", character)
    {
        InitWeaponAttack(ResistType.PIERCING, name, "A quick bow shot.", 0.1f, FModEvents.Count, "", 5, "Attack0", OnArrowHit, SkillTypeClassification.RANGE_DMG);
        mDamageStrength = dmgStrength;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        FireAtPosition = cell.Unit != null ? cell.Unit.CharacterClass.StageObject.GetCenterOfCharacterWorldPos() : cell.transform.position;
        base.DoSkill(user, cell, costsSpirit, attackStrength);
    }

    // the animation's hit event only looses the arrow
    protected override void DealDamage(float attackStrength)
    {
    }

    public void TargetHitByArrow()
    {
        base.DealDamage(1f);
    }

    private void OnArrowHit(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        ApplyDmgToTarget(1f, target.StageObject);
    }
}
