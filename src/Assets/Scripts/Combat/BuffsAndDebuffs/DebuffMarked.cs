/// <summary>Marked: takes 20% more damage (BaseClass).</summary>
public class DebuffMarked : DebuffBase
{
    /// <summary>
    /// Marks the owner, one round by default; it only passes the MARKED resist type.
    /// </summary>
    public DebuffMarked(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.MARKED)
    {
    }
}
