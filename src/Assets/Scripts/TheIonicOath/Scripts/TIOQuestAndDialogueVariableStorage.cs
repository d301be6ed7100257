/*
 * Each Yarn variable sits in one dictionary keyed by its name. The dialogue runtime reads and
 * writes it through GetValue and SetValue, and the save code calls SaveData and LoadData, which
 * must read the fields back in the order they were written. A value is saved as its type and its
 * text, and rebuilt from those two on load.
 */
using System.Collections.Generic;
using Yarn;
using Yarn.Unity;

// The Yarn variable storage beside QuestAndDialogueLoader: the $variables the quest and event scripts set and read,
// kept in memory and written into the save.
public class TIOQuestAndDialogueVariableStorage : VariableStorageBehaviour
{
    private Dictionary<string, Value> mVariables = new Dictionary<string, Value>();

    public override Value GetValue(string variableName)
    {
        Value value;
        // A name that was never set reads as Value.NULL rather than failing.
        return mVariables.TryGetValue(variableName, out value) ? value : Value.NULL;
    }

    public override void SetValue(string variableName, Value value)
    {
        mVariables[variableName] = new Value(value);
    }

    public override void Clear()
    {
        mVariables.Clear();
    }

    /// <summary>
    /// There are no default values, so a reset leaves the storage empty.
    /// </summary>
    public override void ResetToDefaults()
    {
        Clear();
    }

    public void SaveData(ES2Writer writer)
    {
        // Layout: the count, then for each variable its name, its type as an int and its value as
        // text.
        writer.Write(mVariables.Count);
        foreach (KeyValuePair<string, Value> v in mVariables)
        {
            writer.Write(v.Key);
            writer.Write((int)v.Value.type);
            writer.Write(v.Value.AsString);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // The loaded set replaces whatever was stored, so variables from the current session don't
        // mix into the save.
        mVariables.Clear();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            string name = reader.Read<string>();
            Value.Type type = (Value.Type)reader.Read<int>();
            string text = reader.Read<string>();
            switch (type)
            {
                case Value.Type.Number:
                    // The number is read back from its text, e.g. a saved "3" becomes the number 3
                    // again.
                    mVariables[name] = new Value(new Value(text).AsNumber);
                    break;
                case Value.Type.Bool:
                    // Any text other than "true", in any letter case, loads as false.
                    mVariables[name] = new Value(string.Equals(text, "true", System.StringComparison.OrdinalIgnoreCase));
                    break;
                case Value.Type.String:
                    mVariables[name] = new Value(text);
                    break;
                // Any other type, such as a null value, loads as Value.NULL and keeps no text.
                default:
                    mVariables[name] = Value.NULL;
                    break;
            }
        }
    }
}
