/// <summary>
/// Four Hone branch values, named ONE through FOUR.
/// </summary>
public enum AbilityHoneBranch
{
    ONE,
    TWO,
    THREE,
    FOUR,
}
