/// <summary>
/// Tier-one values of the Overwatch ability: NORMAL or MASTERY.
/// </summary>
public enum AbilityOverwatchTierOne
{
    NORMAL,
    MASTERY,
}
