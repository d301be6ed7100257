/*
 * Three tile visuals, SmallHallway, LargeHallway and BossRoom, in the Tiles.pipeline namespace.
 */
namespace Tiles.pipeline
{
    public enum TileVisual
    {
        SmallHallway,
        LargeHallway,
        BossRoom
    }
}
