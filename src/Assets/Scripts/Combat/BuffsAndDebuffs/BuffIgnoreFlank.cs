/// <summary>Resilience: the owner cannot be flanked while it lasts.</summary>
public class BuffIgnoreFlank : BuffBase
{
    public BuffIgnoreFlank(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Resilience";
        UniqueNameId = "IgnoreFlank";
        Description = "Cannot be flanked";
        // Removes any flank already on the owner when the buff is applied.
        ClearFlank();
    }

    private void ClearFlank()
    {
        Character.RemoveDebuffByType(ResistType.FLANKED);
        if (Character.StageObject != null)
        {
            Character.StageObject.IsFlanked = false;
        }
    }

    public override bool ProcessEndOfTurn()
    {
        // Clears any flank gained since the last clear, before base counts the round, so the flank
        // never survives the owner's turn end.
        ClearFlank();
        return base.ProcessEndOfTurn();
    }
}
