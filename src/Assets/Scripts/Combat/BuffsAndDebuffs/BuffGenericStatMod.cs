using CharacterEnums;

/// <summary>A named buff that changes one stat: by a factor when isPercent, else by a flat amount (NUM_STATS: none, a marker only).</summary>
public class BuffGenericStatMod : BuffBase
{
    public BuffGenericStatMod(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float amount, string name, string description,
        CharacterSubStats stat, bool isPercent = true, string icon = "genericBuff") : base(character, secondaryCharacter, roundsToLast)
    {
        Name = name;
        UniqueNameId = name;
        Description = description;
        ResourceIcon = icon;
        if (stat != CharacterSubStats.NUM_STATS)
        {
            if (isPercent)
            {
                AddStatMod(stat, 0, amount);
            }
            else
            {
                AddStatMod(stat, (int)amount, 0f);
            }
        }
    }
}
