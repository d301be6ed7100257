/// <summary>Knocked down at 0 HP; removed when the character gets back up.</summary>
public class DebuffDowned : DebuffBase
{
    public DebuffDowned(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 9999) : base(character, secondaryCharacter, roundsToLast, ResistType.DOWNED)
    {
    }
}
