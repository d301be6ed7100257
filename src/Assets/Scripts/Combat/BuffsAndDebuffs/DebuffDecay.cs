/// <summary>Decaying: takes 5% of max HP as necrotic damage at the start of each turn.</summary>
public class DebuffDecay : DebuffBase
{
    public DebuffDecay(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.DECAY)
    {
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        DealDamageOverTime(0.05f, ResistType.NECROTIC);
        return !Character.IsAlive;
    }
}
