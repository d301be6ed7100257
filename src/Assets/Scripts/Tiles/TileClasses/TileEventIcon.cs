/*
 * Tile event icons, each pinned to an explicit number from 0 to 16.
 */
namespace Tiles.DungeonEvents
{
    public enum TileEventIcon
    {
        None = 0,
        Boss = 1,
        Combat = 2,
        Entrance = 3,
        Loot = 4,
        LootLocked = 5,
        Mission = 6,
        Npc = 7,
        Reading = 8,
        Secret = 9,
        Shrine = 10,
        Trap = 11,
        VoidBreach = 12,
        FloorUp = 13,
        FloorDown = 14,
        /// <summary>
        /// FloorUpDown is its own value (15), not FloorUp and FloorDown combined.
        /// </summary>
        FloorUpDown = 15,
        Hazard = 16
    }
}
