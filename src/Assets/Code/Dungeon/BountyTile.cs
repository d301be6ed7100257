/// <summary>
/// BountyTile holds along event and tile to launch the encounter
/// </summary>
public class BountyTile {
    /// <summary>
    /// Plain data holder; both fields stay null until a caller assigns them.
    /// </summary>
    public TileObject Tile;
    public BountyDungeonEvent Event;
}
