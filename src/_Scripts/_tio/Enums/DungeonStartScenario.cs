/// <summary>
/// How a quest's dungeon starts: normally, or with a fight on the first tile.
/// </summary>
public enum DungeonStartScenario
{
    /// <summary>
    /// NORMAL is 0, so a dungeon starts normally unless START_WITH_FIGHT is set.
    /// </summary>
    NORMAL,
    START_WITH_FIGHT
}
