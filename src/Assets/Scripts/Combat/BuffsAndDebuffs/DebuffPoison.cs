/// <summary>Poisoned: loses 6% of max HP at the start of each turn.</summary>
public class DebuffPoison : DebuffBase
{
    public DebuffPoison(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.POISON)
    {
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        DealDamageOverTime(0.06f, ResistType.POISON);
        return !Character.IsAlive;
    }
}
