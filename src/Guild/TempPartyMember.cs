/*
 * Persists a temporary party member whose concrete character type varies: the class name is
 * written before the character's own data, so loading can create that type by reflection,
 * initialise it, and then load it.
 */
using System;
public class TempPartyMember
{
    public BaseClass CharacterClass;

    public string QuestNodeId = "";

    public string UniqueId = "";

    public void SaveData(ES2Writer writer)
    {
        writer.Write(CharacterClass.ClassName);
        CharacterClass.SaveData(writer);
        writer.Write(QuestNodeId);
        writer.Write(UniqueId);
    }

    public void LoadData(ES2Reader reader)
    {
        BaseClass baseClass = (BaseClass)Activator.CreateInstance(Type.GetType(reader.Read<string>()));
        baseClass.Init(true, "", "", -1);
        baseClass.LoadData(reader);
        CharacterClass = baseClass;
        QuestNodeId = reader.Read<string>();
        UniqueId = reader.Read<string>();
    }
}
