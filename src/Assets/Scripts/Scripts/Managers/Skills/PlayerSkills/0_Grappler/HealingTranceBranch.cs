/// <summary>
/// Four Healing Trance branch values, named ONE through FOUR.
/// </summary>
public enum HealingTranceBranch
{
    ONE,
    TWO,
    THREE,
    FOUR,
}
