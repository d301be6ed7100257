/// <summary>
/// Five door layouts for room tiles, DoorUp (0) through DoorLeftRight (4).
/// </summary>
public enum RoomTileTypes
{
    DoorUp,
    DoorDown,
    DoorLeft,
    DoorRight,
    DoorLeftRight  //AKA Hallway
}
