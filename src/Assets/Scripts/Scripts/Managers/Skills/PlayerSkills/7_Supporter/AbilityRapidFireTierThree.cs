/// <summary>
/// Tier-three Rapid Fire values: NORMAL, MASTERY, BRIER, CHASER.
/// </summary>
public enum AbilityRapidFireTierThree
{
    NORMAL,
    MASTERY,
    BRIER,
    CHASER,
}
