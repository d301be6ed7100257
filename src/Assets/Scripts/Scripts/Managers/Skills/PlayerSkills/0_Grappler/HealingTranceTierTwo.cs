/// <summary>
/// Tier-two Healing Trance values: NORMAL, MASTERY, REFLECTIVE, CONDITION.
/// </summary>
public enum HealingTranceTierTwo
{
    NORMAL,
    MASTERY,
    REFLECTIVE,
    CONDITION,
}
