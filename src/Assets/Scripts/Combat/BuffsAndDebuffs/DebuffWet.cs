/// <summary>Wet: lightning hurts 50% more and burning is resisted (BaseClass).</summary>
public class DebuffWet : DebuffBase
{
    public DebuffWet(BaseClass character, int roundsToLast) : base(character, null, roundsToLast, ResistType.WET)
    {
    }
}
