/*
 * JSON-mapped record of a level's ID, tileset, size and tags, all kept as raw strings.
 */
using Newtonsoft.Json;


public class TioLevelJsonValues
{
    [JsonProperty("ID")]
    public string Id { get; set; }

    [JsonProperty("Tileset")]
    public string Tileset { get; set;}

    [JsonProperty("Size")]
    public string Size { get; set; }

    [JsonProperty("Tags")]
    public string Tags { get; set; }
}
