/// <summary>
/// Three special tile properties, FarthestTile, RoomMidHallway and IsEndCap, numbered 0 to 2.
/// </summary>
public enum TilePropertiesSpecial
{
    FarthestTile,
    RoomMidHallway,
    IsEndCap
}
