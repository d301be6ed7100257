/*
 * Holds one floor's grid and its list of occupied room tiles, with each tile also placed in the
 * grid at its own x,y. SaveData writes the header fields, the grid dimensions and then each
 * occupied tile. LoadData reads them in the same order, rebuilds the grid at the saved size and
 * puts each tile back into both the grid and the list, so cells that were not listed stay null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One floor of the current dungeon: its grid of rooms and paths, the rooms (mOccupiedTiles), where the party starts,
/// its tileset and theme.
/// </summary>
public class DungeonFloor
{
    public string FloorName = "";
    public string Theme = "";
    public TileSetType mTileSetType;
    public TileObject[,] mTileGrid = new TileObject[TioDungeons.MAPSIZEX, TioDungeons.MAPSIZEY];
    public List<TileObject> mOccupiedTiles = new List<TileObject>();
    public Vector2 mStartingTileLoc;
    public int numCombatEncounters;

    /// <summary>
    /// Casts the float location to ints. A start outside the grid throws, and a start cell holding
    /// no tile yields null.
    /// </summary>
    public TileObject StartingTile => mTileGrid[(int)mStartingTileLoc.x, (int)mStartingTileLoc.y];

    public TilesetDetails TileSettingsDetails => TileEngineHelper.Instance.GetTilesetDetails(mTileSetType);

    /// <summary>saves the rooms; the paths of the current floor are saved by the DungeonMapManager</summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(FloorName);
        writer.Write(Theme);
        writer.Write(mTileSetType);
        writer.Write(mStartingTileLoc.x);
        writer.Write(mStartingTileLoc.y);
        writer.Write(numCombatEncounters);
        writer.Write(mTileGrid.GetLength(0));
        writer.Write(mTileGrid.GetLength(1));
        writer.Write(mOccupiedTiles.Count);
        foreach (TileObject tile in mOccupiedTiles)
        {
            tile.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        FloorName = reader.Read<string>();
        Theme = reader.Read<string>();
        mTileSetType = reader.Read<TileSetType>();
        float startX = reader.Read<float>();
        mStartingTileLoc = new Vector2(startX, reader.Read<float>());
        numCombatEncounters = reader.Read<int>();
        int width = reader.Read<int>();
        mTileGrid = new TileObject[width, reader.Read<int>()];
        mOccupiedTiles = new List<TileObject>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            TileObject tile = new TileObject();
            tile.LoadData(reader);
            // A tile whose saved x or y lies outside the saved width and height throws here.
            mTileGrid[tile.x, tile.y] = tile;
            mOccupiedTiles.Add(tile);
        }
    }
}
