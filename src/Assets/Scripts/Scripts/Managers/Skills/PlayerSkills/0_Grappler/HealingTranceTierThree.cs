/// <summary>
/// Tier-three Healing Trance values: NORMAL, MASTERY, TRANSFER, WILLINGNESS.
/// </summary>
public enum HealingTranceTierThree
{
    NORMAL,
    MASTERY,
    TRANSFER,
    WILLINGNESS,
}
