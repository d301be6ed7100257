/// <summary>Waiting: the character passed its turn to act later in the round (shown in the turn order).</summary>
public class BuffWait : BuffBase
{
    public BuffWait(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Wait";
        UniqueNameId = "Wait";
        Description = "Waiting to act later this round";
        ResourceIcon = "wait";
    }
}
