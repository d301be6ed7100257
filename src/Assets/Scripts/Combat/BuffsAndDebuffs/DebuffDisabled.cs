/// <summary>Stunned: loses its turns.</summary>
public class DebuffDisabled : DebuffBase
{
    /// <summary>
    /// Stuns the owner by setting AttackDisabled in the constructor, for one round unless told
    /// otherwise.
    /// </summary>
    public DebuffDisabled(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.STUN)
    {
        AttackDisabled = true;
    }
}
