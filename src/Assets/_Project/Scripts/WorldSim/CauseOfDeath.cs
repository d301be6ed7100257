/// <summary>
/// How a person died: natural causes, an assassin or execution.
/// </summary>
public enum CauseOfDeath
{
    NATURAL_CAUSES,
    ASSASSIN,
    EXECUTION,
}
