/// <summary>
/// StairsMid_Down (0), StairsRight_Down (1) and StairsLeft_Down (2), in the same order as the
/// up-stair values.
/// </summary>
public enum StairsDownTileTypes
{
    StairsMid_Down,
    StairsRight_Down,
    StairsLeft_Down
}
