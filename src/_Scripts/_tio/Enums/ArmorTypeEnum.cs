/// <summary>
/// Armour weight class, as the armor.json "type" names it. The loot tables loop over the first three.
/// </summary>
public enum ArmorTypeEnum
{
    light,
    medium,
    heavy,
    TOTAL
}
