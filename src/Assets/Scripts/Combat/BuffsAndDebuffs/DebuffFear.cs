/// <summary>Feared: the AI runs from the one who caused it (SecondaryCharacter).</summary>
public class DebuffFear : DebuffBase
{
    public DebuffFear(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.FEAR)
    {
    }
}
