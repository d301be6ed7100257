/// <summary>
/// How long a quest's dungeon is; the level files are picked by "short"/"medium"/"long" in their path. Any: not set.
/// </summary>
public enum DungeonLength
{
    /// <summary>
    /// Any is 0, so a quest that never sets its length reads as Any.
    /// </summary>
    Any,
    Short,
    Medium,
    Long
}
