/// <summary>
/// BOTH is its own value (2), not MELEE and MAGIC combined as flags.
/// </summary>
public enum SourceOfDamage
{
    MELEE,
    MAGIC,
    BOTH
}
