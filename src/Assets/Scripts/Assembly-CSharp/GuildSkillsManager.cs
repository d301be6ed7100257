using System.Collections.Generic;

/// <summary>
/// The levels the company has reached in its guild skills (GuildSkillEnum); saved with the GuildManager.
/// </summary>
public class GuildSkillsManager
{
    private Dictionary<GuildSkillEnum, int> mSkillLevels = new Dictionary<GuildSkillEnum, int>();

    public void SaveData(ES2Writer writer)
    {
        writer.Write(mSkillLevels.Count);
        foreach (KeyValuePair<GuildSkillEnum, int> skill in mSkillLevels)
        {
            writer.Write(skill.Key);
            writer.Write(skill.Value);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        mSkillLevels = new Dictionary<GuildSkillEnum, int>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            GuildSkillEnum skill = reader.Read<GuildSkillEnum>();
            mSkillLevels[skill] = reader.Read<int>();
        }
    }
}
