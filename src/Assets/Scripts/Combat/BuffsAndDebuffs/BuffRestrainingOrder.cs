/// <summary>Restraining Order: Ready to restrain the next foe (BaseClass tests it by UniqueNameId "RestrainingOrder").</summary>
public class BuffRestrainingOrder : BuffBase
{
    public BuffRestrainingOrder(BaseClass character, int roundsToLast) : base(character, null, roundsToLast)
    {
        Name = "Restraining Order";
        UniqueNameId = "RestrainingOrder";
        Description = "Ready to restrain the next foe";
    }
}
