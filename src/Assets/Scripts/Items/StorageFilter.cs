/// <summary>
/// Seven storage filter categories; Total equals 7, one past Offhand.
/// </summary>
public enum StorageFilter
{
    Weapons,
    Armor,
    Accessories,
    Consumables,
    Other,
    Resources,
    Offhand,
    Total
}
