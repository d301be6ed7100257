/// <summary>Staggered: cannot dodge (evasion 0, SubStatObject).</summary>
public class DebuffStaggered : DebuffBase
{
    /// <summary>
    /// Staggers the owner, one round by default; the constructor only passes the STAGGERED resist
    /// type.
    /// </summary>
    public DebuffStaggered(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.STAGGERED)
    {
    }
}
