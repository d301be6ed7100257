/// <summary>Void Shroud: Hidden in the void: cannot be harmed until its next turn (BaseClass tests it by UniqueNameId "VoidShroud").</summary>
public class BuffVoidOfTheShroud : BuffBase
{
    public BuffVoidOfTheShroud(BaseClass character, int roundsToLast) : base(character, null, roundsToLast)
    {
        Name = "Void Shroud";
        UniqueNameId = "VoidShroud";
        Description = "Hidden in the void: cannot be harmed until its next turn";
    }
}
