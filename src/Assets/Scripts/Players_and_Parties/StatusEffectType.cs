/// <summary>
/// Five status effect kinds, from POSITIVE (0) through CRIT (4).
/// </summary>
public enum StatusEffectType
{
    POSITIVE,
    NEGATIVE,
    NORMAL,
    DMG_TXT,
    CRIT
}
