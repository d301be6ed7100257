/// <summary>
/// What kind of item it is, and so which gear slot it goes in.
/// </summary>
public enum ItemType
{
    Weapon,
    Armor,
    OffHand,
    Head,
    Accessory,
    Ring,
    Consumable,
    Resource,
    Readable
}
