using Newtonsoft.Json;

/// <summary>
/// A layer of a TioLevelJson level: an entity layer (Entities) or a tile layer (Data, one value a grid cell).
/// </summary>
public class Layer
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("entities", NullValueHandling = NullValueHandling.Ignore)]
    public Entity[] Entities { get; set; } = new Entity[0];

    [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
    public long[] Data { get; set; } = new long[0];
}
