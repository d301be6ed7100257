/// <summary>
/// Tier-one values of Healing Trance: NORMAL or MASTERY.
/// </summary>
public enum HealingTranceTierOne
{
    NORMAL,
    MASTERY,
}
