/// <summary>
/// A trap the quest scripts place in the dungeon: its kind and the scripted event that runs when the party meets it.
/// </summary>
public class TrapObject
{
    public TrapType Type;
    public string EventName = "";

    public TrapObject()
    {
    }

    public TrapObject(TrapType type, string eventName)
    {
        Type = type;
        EventName = eventName;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(Type);
        writer.Write(EventName);
    }

    public void LoadData(ES2Reader reader)
    {
        Type = reader.Read<TrapType>();
        EventName = reader.Read<string>();
    }
}
