/*
 * Holds a level's id, difficulty, size override, allowed tilesets and count of numbered events.
 * ParseOptions fills the id and tilesets from level JSON, while SaveData and LoadData persist the
 * scalar fields in one fixed order.
 */
using System.Collections.Generic;
using ES2Types;

public class LevelOptions
{
    /// <summary>
    /// Each new instance gets a fresh id, and LoadData replaces it with the saved one.
    /// </summary>
    public ShortGuid UniqueId = ShortGuid.NewGuid();
    public string NameIdentifier = "";

    public int Difficulty = -1;
    public int SizeOverride = -1;

    public List<TileSetType> TileSets = new List<TileSetType>();
    public int NumDynamicScriptedEvents;

    /// <summary>
    /// The write order must match LoadData's read order. TileSets is not written, so loaded options
    /// keep an empty tileset list.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(UniqueId.Value);

        writer.Write(NameIdentifier);

        writer.Write(Difficulty);
        writer.Write(SizeOverride);

        writer.Write(NumDynamicScriptedEvents);
    }

    public void LoadData(ES2Reader reader)
    {
        UniqueId = new ShortGuid(reader.Read<string>());
        NameIdentifier = reader.Read<string>();

        Difficulty = reader.Read<int>();
        SizeOverride = reader.Read<int>();
        NumDynamicScriptedEvents = reader.Read<int>();
    }

    public void ParseOptions(TioLevelJson level)
    {
        NameIdentifier = level.Values.Id;

        // Matching ignores case, so "Sewer" and "sewer" give the same result.
        var ts = level.Values.Tileset.ToLowerInvariant();

        switch (ts)
        {
            case "sewer":
                TileSets.Add(TileSetType.sewer);
                break;
            case "crypt":
                TileSets.Add(TileSetType.crypt);
                break;
            case "fort":
                TileSets.Add(TileSetType.fort);
                break;
            // One "plains" level serves four tilesets: plains, snow, marsh and sand.
            case "plains":
                TileSets.Add(TileSetType.plains);
                TileSets.Add(TileSetType.snow);
                TileSets.Add(TileSetType.marsh);
                TileSets.Add(TileSetType.sand);
                break;
            case "citygreen":
                TileSets.Add(TileSetType.cityGreen);
                break;
            case "citysnow":
                TileSets.Add(TileSetType.citySnow);
                break;
            case "cave":
                TileSets.Add(TileSetType.cave);
                break;
            default:
                {
                    // An unrecognized tileset name allows the first 15 enum values, cast by their
                    // numbers 0 to 14.
                    for (int i = 0; i < 15; i++)
                    {
                        TileSets.Add((TileSetType)i);
                    }
                }
                break;
        }
    }
}
