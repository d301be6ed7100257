/// <summary>
/// Off-hand item kind, as the offhand.json "type" names it (the loot tables hold one kind).
/// </summary>
public enum OffhandTypeEnum
{
    shield
}
