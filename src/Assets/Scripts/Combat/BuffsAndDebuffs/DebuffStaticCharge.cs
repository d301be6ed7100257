/// <summary>
/// The Stormcaller's passive: every hit the owner takes adds a charge, and each charge is a 10% chance
/// that the hit stuns it (the charges are then spent).
/// </summary>
public class DebuffStaticCharge : DebuffBase
{
    public DebuffStaticCharge(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.LIGHTNING)
    {
        Name = "Static Charge";
        UniqueNameId = "staticCharge";
    }

    public override bool OnDamageReceived()
    {
        Value++;
        if (Character.IsAlive && UnityEngine.Random.Range(0, 100) < Value * 10f)
        {
            Value = 0;
            Character.AddDebuff(new DebuffDisabled(Character, SecondaryCharacter, 1));
        }
        return false;
    }
}
