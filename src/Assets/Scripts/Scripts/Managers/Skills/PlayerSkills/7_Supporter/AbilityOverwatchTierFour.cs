/// <summary>
/// Tier-four values of the Overwatch ability: NORMAL or MASTERY.
/// </summary>
public enum AbilityOverwatchTierFour
{
    NORMAL,
    MASTERY,
}
