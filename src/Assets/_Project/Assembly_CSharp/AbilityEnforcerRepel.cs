// Repel: the Enforcer shoves the target one cell away.
public class AbilityEnforcerRepel : SimpleSkillWithCallback
{
    public AbilityEnforcerRepel(BaseClass character) : base("Repel", character)
    {
        InitWeaponAttack(ResistType.CRUSHING, "Repel", "Strikes and knocks the target back.", 0.1f, FModEvents.SwordImpale, "", 1, "Attack1", OnHit, SkillTypeClassification.MELEE_DMG);
        CooldownRounds = 2;
    }

    /// <summary>
    /// Reports a push for any target cell.
    /// </summary>
    public override bool GetIsPushAbility(Cell target)
    {
        return true;
    }

    private void OnHit(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        // Damage is dealt at a 0.75 multiplier; the one-cell knockback away from the caster's cell
        // follows only if that returned a result, the target lives and it does not resist
        // knockback.
        if (ApplyDmgToTarget(0.75f, target.StageObject) != null && target.IsAlive && !target.ResistKnockback)
        {
            target.StageObject.KnockbackCharacter(caster.StageObject.Cell, 1);
        }
    }
}
