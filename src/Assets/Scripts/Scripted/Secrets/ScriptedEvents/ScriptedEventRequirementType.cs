/// <summary>
/// The numbers in the trailing notes are not these members' values, which run 0 to 10.
/// </summary>
public enum ScriptedEventRequirementType
{
    CharacterInjury,//no data.  9 C#x2
    Trap,//SectionMatch. 2 C#x2
    BlockedPath,//SectionMatch 0 C#x2
    LockedPath,//SectionMatch 3 C#x2
    Secrets,//SectionMatch 8 C#x2
    CompanyMoment, //SwitchEnum 0
    Party, //SwitchEnum 1
    Category, //SwitchEnum 2
    Tileset, //SwitchEnumCategory:2
    EnemyOfLocalCivilians,
    EnemyOfLocalHouse
}
