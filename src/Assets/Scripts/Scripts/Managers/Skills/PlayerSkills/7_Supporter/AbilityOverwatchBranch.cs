/// <summary>
/// Four Overwatch branch values, named ONE through FOUR.
/// </summary>
public enum AbilityOverwatchBranch
{
    ONE,
    TWO,
    THREE,
    FOUR,
}
