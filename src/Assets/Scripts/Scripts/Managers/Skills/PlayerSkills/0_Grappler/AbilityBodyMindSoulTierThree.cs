/// <summary>
/// Tier-three Body Mind Soul values: NORMAL, MASTERY, TRANSFIX, RENEWED_PATH.
/// </summary>
public enum AbilityBodyMindSoulTierThree
{
    NORMAL,
    MASTERY,
    TRANSFIX,
    RENEWED_PATH,
}
