/// <summary>
/// Tier-four values of the Hone ability: NORMAL or MASTERY.
/// </summary>
public enum AbilityHoneTierFour
{
    NORMAL,
    MASTERY,
}
