/// <summary>Charmed: the owner fights for the other side (BaseClass reads the "charmed" icon).</summary>
public class DebuffCharm : DebuffBase
{
    public DebuffCharm(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.CHARM)
    {
    }
}
