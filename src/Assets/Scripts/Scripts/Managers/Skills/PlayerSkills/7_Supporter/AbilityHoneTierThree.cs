/// <summary>
/// Tier-three Hone values: NORMAL, MASTERY, SAVAGERY, DEFIANCE.
/// </summary>
public enum AbilityHoneTierThree
{
    NORMAL,
    MASTERY,
    SAVAGERY,
    DEFIANCE,
}
