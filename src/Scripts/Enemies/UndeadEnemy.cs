/// <summary>
/// Melee undead enemy that cannot bleed, stays in the turn order after death, and deals crushing
/// damage with a single weapon attack. SelectAbility returns the first skill whose Name equals the
/// given string, or null if none match. GetBlockOrDodgeValue always returns 0.
/// </summary>
public class UndeadEnemy : BaseEnemy
{
    override public FModEvents BasicWeaponSfx { get => FModEvents.GenericSwing; }

    public UndeadEnemy()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = false;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.CRUSHING;

        var slam = new WeaponAttack(this);
        slam.InitWeaponAttack(ResistType.CRUSHING, "Icky Punch", "I dunno", 1f, 1f);
        mSkills.Add(slam);

        ClassName = "Undead";
        ClassDescription = "<elementdark>Dark</elementdark> Undead";
        PreferredCol = CombatPositionCol.FRONT;
    }

    public override BaseSkill SelectAbility(string abilityName)
    {
        foreach (var t in mSkills) {
            if (abilityName == t.Name) {
                return t;
            }
        }

        return null;
    }

    public override float GetBlockOrDodgeValue()
    {
        return 0f;
    }
}
