/// <summary>
/// Top-level game state: dungeon, world map, or the boot flow.
/// </summary>
public enum WorldState
{
	DUNGEON,
	WORLD_MAP,
	BOOTFLOW
}
