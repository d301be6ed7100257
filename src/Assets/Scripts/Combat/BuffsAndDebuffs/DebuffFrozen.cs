/// <summary>Frozen: loses its turns, takes no damage and gets no other debuff (BaseClass).</summary>
public class DebuffFrozen : DebuffBase
{
    public DebuffFrozen(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.FREEZE)
    {
        AttackDisabled = true;
    }
}
