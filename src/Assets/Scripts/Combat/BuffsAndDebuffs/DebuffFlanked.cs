/// <summary>Flanked: attacks on the owner hit harder (PercentChange, or PercentChangeIncreased if claustrophobic).</summary>
public class DebuffFlanked : DebuffBase
{
    public static float PercentChange = 1.25f;
    public static float PercentChangeIncreased = 1.5f;

    public DebuffFlanked(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = -1) : base(character, secondaryCharacter, roundsToLast, ResistType.FLANKED)
    {
    }
}
