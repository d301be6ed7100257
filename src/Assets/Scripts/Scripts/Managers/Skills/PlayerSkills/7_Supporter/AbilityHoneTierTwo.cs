/// <summary>
/// Tier-two Hone values: NORMAL, MASTERY, ATTACK, BLANKET.
/// </summary>
public enum AbilityHoneTierTwo
{
    NORMAL,
    MASTERY,
    ATTACK,
    BLANKET,
}
