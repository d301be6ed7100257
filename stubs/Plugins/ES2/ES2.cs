// Stand-in for Easy Save 2: a save file is the sequence of values an ES2Writer wrote, in order, kept as a JSON array
// (Newtonsoft.Json) in one file; an ES2Reader on that file reads the values back in the same order, so saves round-trip.
// A relative path is taken from Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public static class ES2
{
    public static bool Exists(string path)
    {
        string full = FullPath(path);
        return File.Exists(full) || Directory.Exists(full);
    }

    public static void Delete(string path)
    {
        string full = FullPath(path);
        if (File.Exists(full)) File.Delete(full);
        else if (Directory.Exists(full)) Directory.Delete(full, true);
    }

    internal static string FullPath(string path) =>
        Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);

    internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        ContractResolver = new UnityValueResolver(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
    });

    // Unity's value types (Vector3, Color, ...) are saved by their fields only, not by computed properties like `normalized`.
    private class UnityValueResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            if (type.IsValueType && type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))
            {
                return type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                    .Select(f => { var p = CreateProperty(f, memberSerialization); p.Readable = p.Writable = true; return p; })
                    .ToList();
            }
            return base.CreateProperties(type, memberSerialization);
        }
    }
}

public class ES2Writer : IDisposable
{
    private readonly string path;
    private readonly JArray values = new JArray();

    private ES2Writer(string path) { this.path = ES2.FullPath(path); }

    public static ES2Writer Create(string path) => new ES2Writer(path);

    public void Write<T>(T value)
    {
        values.Add(value == null ? JValue.CreateNull() : JToken.FromObject(value, ES2.Serializer));
    }

    public void Write<T>(List<T> value) => Write<List<T>>(value);

    // Writes everything written so far to the file (creating its folder), replacing what it held.
    public void Save()
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        File.WriteAllText(path, values.ToString(Formatting.Indented));
    }

    public void Dispose() { }
}

public class ES2Reader : IDisposable
{
    private readonly string path;
    private readonly JArray values;
    private int next;

    private ES2Reader(string path)
    {
        this.path = ES2.FullPath(path);
        values = JArray.Parse(File.ReadAllText(this.path));
    }

    public static ES2Reader Create(string path) => new ES2Reader(path);

    public T Read<T>()
    {
        if (next >= values.Count)
            throw new EndOfStreamException("ES2Reader: read past the end of " + path + " (" + values.Count + " values)");
        return values[next++].ToObject<T>(ES2.Serializer);
    }

    public List<T> ReadList<T>() => Read<List<T>>();
    public T[] ReadArray<T>() => Read<T[]>();
    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>() => Read<Dictionary<TKey, TValue>>();

    public void Dispose() { }
}
