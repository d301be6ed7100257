using UnityEngine;

// An opinion modifier held by one house (or city) about another; the sum of their values is the opinion.
public class OpinionModifier
{
    public OpinionModifierData Data;
    public float CurrentValue;
    public float YearlyChange;
    public int LastDay = -1;
    public string SpecialNotificationMessage = "";

    public OpinionModifier(OpinionModifierData data)
    {
        Data = data;
        if (data != null)
        {
            CurrentValue = data.Value;
            YearlyChange = data.YearlyChange;
            if (data.Duration > 0 && WorldInfo.Instance != null)
            {
                LastDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + data.Duration;
            }
        }
    }

    // A day passes; true when the modifier has run out.
    public bool UpdateLogic()
    {
        if (YearlyChange != 0f)
        {
            float old = CurrentValue;
            CurrentValue += YearlyChange / WorldInfo.DAYS_IN_YEAR;
            if (old != 0f && Mathf.Sign(old) != Mathf.Sign(CurrentValue))
            {
                return true; // faded away
            }
        }
        return LastDay >= 0 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= LastDay;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Data != null); // a ruler trait's attribute mods come from no listed modifier
        if (Data != null) writer.Write(Data.Type);
        writer.Write(CurrentValue);
        writer.Write(YearlyChange);
        writer.Write(LastDay);
        writer.Write(SpecialNotificationMessage);
    }

    public void LoadData(ES2Reader reader)
    {
        Data = reader.Read<bool>() ? DynamicDataManager.Instance.OpinionModifiers[reader.Read<OpinionModifierEnum>()] : null;
        CurrentValue = reader.Read<float>();
        YearlyChange = reader.Read<float>();
        LastDay = reader.Read<int>();
        SpecialNotificationMessage = reader.Read<string>();
    }
}
