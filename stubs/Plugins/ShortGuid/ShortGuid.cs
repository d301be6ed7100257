// Stand-in for the ShortGuid helper: a Guid shown as a 22-character url-safe base64 string,
// convertible to and from string and Guid, compared by its Guid, and saved (JSON) as its string form.
using System;
using Newtonsoft.Json;

[JsonConverter(typeof(ShortGuidJsonConverter))]
public struct ShortGuid : IEquatable<ShortGuid>
{
    public static readonly ShortGuid Empty = new ShortGuid(Guid.Empty);

    private readonly Guid guid;
    private readonly string value;

    public ShortGuid(Guid guid)
    {
        this.guid = guid;
        value = Encode(guid);
    }

    // Takes the 22-character form, a full Guid string, or "" / null for Empty.
    public ShortGuid(string value)
    {
        if (string.IsNullOrEmpty(value)) { guid = Guid.Empty; }
        else if (value.Length == 22) { guid = Decode(value); }
        else { guid = Guid.Parse(value); }
        this.value = Encode(guid);
    }

    public Guid Guid => guid;
    public string Value => value ?? Encode(guid);

    public static ShortGuid NewGuid() => new ShortGuid(Guid.NewGuid());

    public static string Encode(Guid guid) =>
        Convert.ToBase64String(guid.ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);

    public static Guid Decode(string value) =>
        new Guid(Convert.FromBase64String(value.Replace("_", "/").Replace("-", "+") + "=="));

    public override string ToString() => Value;
    public bool Equals(ShortGuid other) => guid == other.guid;
    public override bool Equals(object obj) =>
        obj is ShortGuid s ? Equals(s) : obj is Guid g ? guid == g : obj is string str && Value == str;
    public override int GetHashCode() => guid.GetHashCode();

    public static bool operator ==(ShortGuid x, ShortGuid y) => x.guid == y.guid;
    public static bool operator !=(ShortGuid x, ShortGuid y) => x.guid != y.guid;

    public static implicit operator string(ShortGuid shortGuid) => shortGuid.Value;
    public static implicit operator Guid(ShortGuid shortGuid) => shortGuid.guid;
    public static implicit operator ShortGuid(string shortGuid) => new ShortGuid(shortGuid);
    public static implicit operator ShortGuid(Guid guid) => new ShortGuid(guid);
}

public class ShortGuidJsonConverter : JsonConverter<ShortGuid>
{
    public override void WriteJson(JsonWriter writer, ShortGuid value, JsonSerializer serializer) => writer.WriteValue(value.Value);
    public override ShortGuid ReadJson(JsonReader reader, Type objectType, ShortGuid existingValue, bool hasExistingValue, JsonSerializer serializer) =>
        new ShortGuid(reader.Value as string);
}
