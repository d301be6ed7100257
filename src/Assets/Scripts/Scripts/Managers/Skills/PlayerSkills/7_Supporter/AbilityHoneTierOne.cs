/// <summary>
/// Tier-one values of the Hone ability: NORMAL or MASTERY.
/// </summary>
public enum AbilityHoneTierOne
{
    NORMAL,
    MASTERY,
}
