/// <summary>
/// Tier-two Rapid Fire values: NORMAL, MASTERY, DOUBLE, MODIFIER.
/// </summary>
public enum AbilityRapidFireTierTwo
{
    NORMAL,
    MASTERY,
    DOUBLE,
    MODIFIER,
}
