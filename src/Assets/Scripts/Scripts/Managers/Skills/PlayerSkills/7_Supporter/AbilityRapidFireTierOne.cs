/// <summary>
/// Tier-one values of Rapid Fire: NORMAL or MASTERY.
/// </summary>
public enum AbilityRapidFireTierOne
{
    NORMAL,
    MASTERY,
}
