using Newtonsoft.Json;

/// <summary>
/// A dungeon level as the level editor (Ogmo Editor) saves it in Data/Dungeons/LevelEditor/*.json: its size in pixels
/// (32 a tile), its values (ID, Tileset...) and its layers: layer 0 holds the entities (Start, Event, Combat, Config...),
/// layer 1 the tile grid row by row (0 a room, 2 a path between rooms, -1 nothing).
/// </summary>
public class TioLevelJson
{
    [JsonProperty("width")]
    public long Width { get; set; }

    [JsonProperty("height")]
    public long Height { get; set; }

    [JsonProperty("values")]
    public TioLevelJsonValues Values { get; set; }

    [JsonProperty("layers")]
    public Layer[] Layers { get; set; }
}
