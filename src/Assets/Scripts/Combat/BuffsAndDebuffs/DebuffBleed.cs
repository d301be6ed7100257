/// <summary>Bleeding: loses 8% of max HP at the start of each turn.</summary>
public class DebuffBleed : DebuffBase
{
    public DebuffBleed(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.BLEED)
    {
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        DealDamageOverTime(0.08f, ResistType.BLEED);
        return !Character.IsAlive;
    }
}
