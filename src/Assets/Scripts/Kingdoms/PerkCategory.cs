/// <summary>
/// Four perk categories; COUNT equals 4, one past Alchemy.
/// </summary>
public enum PerkCategory
{
    General,
    Expeditions,
    Council,
    Alchemy,
    COUNT
}
