/// <summary>Restrained: cannot move (BaseClass).</summary>
public class DebuffRestrain : DebuffBase
{
    /// <summary>
    /// Restrains the owner, one round by default; it only passes the RESTRAIN resist type.
    /// </summary>
    public DebuffRestrain(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.RESTRAIN)
    {
    }
}
