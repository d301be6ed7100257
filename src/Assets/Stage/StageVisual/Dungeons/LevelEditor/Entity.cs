using Newtonsoft.Json;

/// <summary>
/// A placed object of a TioLevelJson entity layer: its kind (Name), its position in pixels and its values.
/// </summary>
public class Entity
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("x")]
    public long X { get; set; }

    [JsonProperty("y")]
    public long Y { get; set; }

    [JsonProperty("values")]
    public EntityValues Values { get; set; } = new EntityValues();
}
