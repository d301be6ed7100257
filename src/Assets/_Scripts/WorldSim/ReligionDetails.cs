/*
 * A person's tie to one religion: id and name copied from ReligionStats plus randomized support
 * and devotion, saved and loaded through ES2 in one fixed field order.
 */
using UnityEngine;
using System;

public class ReligionDetails
{
    public string UniqueId;
    public string ReligionName;
    public float SupportForReligion;
    public ReligiousDevotionStatus DevotionToReligion;
    public bool IsEnforced = true;

    public ReligionDetails()
    {

    }

    /// <summary>
    /// Support is drawn from 0.4 to 1 inclusive, and devotion from the enum's underlying values 0
    /// to 3, since the integer maximum 4 is excluded.
    /// </summary>
    public ReligionDetails(ReligionStats stats)
    {
        UniqueId = stats.UniqueId;
        ReligionName = stats.Name;
        SupportForReligion = UnityEngine.Random.Range(0.4f, 1f);
        DevotionToReligion = (ReligiousDevotionStatus)UnityEngine.Random.Range(0, 4);
        IsEnforced = true;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(UniqueId);
        writer.Write(ReligionName);
        writer.Write(SupportForReligion);
        writer.Write(DevotionToReligion);
        writer.Write(IsEnforced);
    }

    public void LoadData(ES2Reader reader)
    {
        UniqueId = reader.Read<string>();
        ReligionName = reader.Read<string>();
        SupportForReligion = reader.Read<float>();
        DevotionToReligion = reader.Read<ReligiousDevotionStatus>();
        IsEnforced = reader.Read<bool>();
    }
}
