/// <summary>
/// Four terrain types; Total equals 4, their count, and is no terrain.
/// </summary>
public enum WorldMapTerrainType {
    Grass,
    Snow,
    Marsh,
    Sand,
    Total
}
