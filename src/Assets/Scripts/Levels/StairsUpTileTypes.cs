/// <summary>
/// Up-stair values follow the same Mid, Right, Left order as the down-stair ones.
/// </summary>
public enum StairsUpTileTypes
{
    StairsMid_Up,
    StairsRight_Up,
    StairsLeft_Up
}
