/// <summary>
/// Tier-three Overwatch values: NORMAL, MASTERY, SCOUT, AUTOMATED.
/// </summary>
public enum AbilityOverwatchTierThree
{
    NORMAL,
    MASTERY,
    SCOUT,
    AUTOMATED,
}
