/*
 * TimePartyModifier holds a modifier's definition: its weight, limits and display text.
 * TimePartyModifierCached keeps only the enum, the text and an active flag, and writes and reads
 * those three values in a fixed order.
 */
using UnityEngine;

public class TimePartyModifier
{
    public string Mod;
    public string Image;
    public TimePartyModEnum ModEnum;

    public int MaxTimes = 1;
    public float Weight;
    public bool Enabled = true;
    public int MinTimeSinceCamp;
    public int MinTier;
    public int IsPositive;

    public string Description;
    public string Name;
    public string PlainText;
}

public class TimePartyModifierCached
{
    public TimePartyModEnum ModEnum;
    public string PlainText;
    public bool Active = true;

    /// <summary>
    /// RT is neither saved nor loaded, so it is null after LoadData until assigned.
    /// </summary>
    public RectTransform RT;

    public void SaveData(ES2Writer writer)
    {
        writer.Write(ModEnum);
        writer.Write(PlainText);
        writer.Write(Active);
    }

    /// <summary>
    /// The values must be read in the same order SaveData wrote them (enum, string, bool), or they
    /// will be read into the wrong fields.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        ModEnum = reader.Read<TimePartyModEnum>();
        PlainText = reader.Read<string>();
        Active = reader.Read<bool>();
    }
}
