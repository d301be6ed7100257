/// <summary>Asleep: loses its turns until it runs out or the owner takes damage.</summary>
public class DebuffSleep : DebuffBase
{
    public DebuffSleep(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.SLEEP)
    {
        AttackDisabled = true;
    }

    public override bool OnDamageReceived()
    {
        return true;
    }
}
