/// <summary>
/// Four dungeon sizes, SMALL (0) up to HUMONGOUS (3); SMALL is the default.
/// </summary>
public enum DungeonSize
{
    SMALL,
    MEDIUM,
    LARGE,
    HUMONGOUS
}
