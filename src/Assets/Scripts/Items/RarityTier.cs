/// <summary>
/// Rarity tiers Common (0) to Masterwork (4); TOTAL equals 5.
/// </summary>
public enum RarityTier
{
    Common,
    Rare,
    Epic,
    Legendary,
    Masterwork,
    TOTAL
}
