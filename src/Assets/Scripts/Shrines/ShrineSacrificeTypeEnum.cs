/// <summary>
/// None (0) is the default; four sacrifice kinds follow it, ending with Gold.
/// </summary>
public enum ShrineSacrificeTypeEnum
{
    None,
    SpecificItem,
    ItemGodType,
    ItemWorth,
    Gold
}
