/// <summary>
/// Tier-four values of Rapid Fire: NORMAL or MASTERY.
/// </summary>
public enum AbilityRapidFireTierFour
{
    NORMAL,
    MASTERY,
}
