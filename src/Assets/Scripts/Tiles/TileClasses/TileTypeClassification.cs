/// <summary>
/// Six tile classes; NORMAL is 0 and so it is the default.
/// </summary>
public enum TileTypeClassification
{
    NORMAL,
    SMALL_ROOM,
    LARGE_ROOM,
    STAIRS_UP,
    STAIRS_DOWN,
    HALLWAY_CENTER
}
