/// <summary>
/// Tier-two Overwatch values: NORMAL, MASTERY, BATTERY, STUNNER.
/// </summary>
public enum AbilityOverwatchTierTwo
{
    NORMAL,
    MASTERY,
    BATTERY,
    STUNNER,
}
