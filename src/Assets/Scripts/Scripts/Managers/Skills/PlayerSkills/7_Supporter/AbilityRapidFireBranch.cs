/// <summary>
/// Four Rapid Fire branch values, named ONE through FOUR.
/// </summary>
public enum AbilityRapidFireBranch
{
    ONE,
    TWO,
    THREE,
    FOUR,
}
