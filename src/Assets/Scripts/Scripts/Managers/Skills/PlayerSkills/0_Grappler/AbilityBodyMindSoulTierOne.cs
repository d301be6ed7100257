/// <summary>
/// Tier-one values of Body Mind Soul: NORMAL or MASTERY.
/// </summary>
public enum AbilityBodyMindSoulTierOne
{
    NORMAL,
    MASTERY,
}
