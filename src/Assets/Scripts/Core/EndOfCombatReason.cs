/// <summary>
/// Three ways a combat can end: victory, defeat, or running away.
/// </summary>
public enum EndOfCombatReason
{
    VICTORY,
    DEFEAT,
    RUN
}
