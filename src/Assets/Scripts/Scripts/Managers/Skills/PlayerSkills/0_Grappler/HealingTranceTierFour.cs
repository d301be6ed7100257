/// <summary>
/// Tier-four values of Healing Trance: NORMAL or MASTERY.
/// </summary>
public enum HealingTranceTierFour
{
    NORMAL,
    MASTERY,
}
