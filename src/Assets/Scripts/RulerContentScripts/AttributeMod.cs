/// <summary>A change to one ruler attribute (Diplomacy, Warfare...) and where it comes from (a trait's opinion modifier).</summary>
public class AttributeMod
{
    public RulerAttribute Type;
    public int Value;
    public OpinionModifier From;

    /// <summary>False once the opinion modifier it comes from has run out.</summary>
    public bool CheckIfStillValid()
    {
        return From == null || From.LastDay < 0 || WorldInfo.Instance.CurrentDaySinceStartOfTime < From.LastDay;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Type);
        writer.Write(Value);
        writer.Write(From != null);
        if (From != null)
        {
            From.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        Type = reader.Read<RulerAttribute>();
        Value = reader.Read<int>();
        if (reader.Read<bool>())
        {
            From = new OpinionModifier(null);
            From.LoadData(reader);
        }
    }
}
