/// <summary>
/// Enum that specifies what type of taunt it is.
/// </summary>
public enum TauntType
{
    /// <summary>
    /// any type of taunt that requires no target
    /// </summary>
    ANY,//no target required
    /// <summary>
    /// mock and Taunt from one unit to another
    /// </summary>
    TAKE_ATTACK_FROM_TARGET
}
