/// <summary>
/// Tier-four values of Body Mind Soul: NORMAL or MASTERY.
/// </summary>
public enum AbilityBodyMindSoulTierFour
{
    NORMAL,
    MASTERY,
}
