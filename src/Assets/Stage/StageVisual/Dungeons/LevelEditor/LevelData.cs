/*
 * Pairs a level file path with its options. SaveData writes the path and then the options, and
 * LoadData reads them back in that same order into a fresh LevelOptions.
 */
using ES2Types;
using UnityEngine;

public class LevelData
{
    public LevelOptions Options;
    public string FilePath;

    public void SaveData(ES2Writer writer)
    {
        writer.Write(FilePath);
        Options.SaveData(writer);
    }

    public void LoadData(ES2Reader reader)
    {
        FilePath = reader.Read<string>();
        Options = new LevelOptions();
        Options.LoadData(reader);
    }
}
