/// <summary>
/// Raw ability entry in which the damage type is a string. Unless set otherwise, damage is 1,
/// charges are 6 and range is 1. CharacterAbilityConfig copies the shared fields and turns DmgType
/// into a ResistType.
/// </summary>
public class CharacterAbilityConfigJson
{
    public string Character = "";
    public string UniqueId = "";
    public string AbilityName = "";
    public string Description = "";
    public string DmgType = "";
    public float DmgValue = 1;
    public int Charges = 6;
    public string DmgStat = "";
    public int Range = 1;
}
public class CharacterAbilityConfig
{
    public string Character = "";
    public string UniqueId = "";
    public string AbilityName = "";
    public string Description = "";
    public ResistType DmgType = ResistType.NONE;
    public float DmgValue = 1;
    public int Charges = 6;
    public int Range = 1;
    public CharacterAbilityConfig(CharacterAbilityConfigJson json)
    {
        Character = json.Character;
        UniqueId = json.UniqueId;
        AbilityName = json.AbilityName;
        Description = json.Description;
        DmgValue = json.DmgValue;
        Charges = json.Charges;
        Range = json.Range;
        // The string is converted with Utility.GetEnumFromString. DmgStat has no counterpart in
        // this class and is not copied.
        DmgType = Utility.GetEnumFromString<ResistType>(json.DmgType);
    }
}
