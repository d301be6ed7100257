/// <summary>
/// Tier-two Body Mind Soul values: NORMAL, MASTERY, PENETRATE, PERMEATION.
/// </summary>
public enum AbilityBodyMindSoulTierTwo
{
    NORMAL,
    MASTERY,
    PENETRATE,
    PERMEATION,
}
