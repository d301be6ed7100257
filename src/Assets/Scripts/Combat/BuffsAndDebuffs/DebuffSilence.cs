/// <summary>Silenced: cannot use focus abilities (BaseClass).</summary>
public class DebuffSilence : DebuffBase
{
    public DebuffSilence(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.SILENCE)
    {
    }
}
