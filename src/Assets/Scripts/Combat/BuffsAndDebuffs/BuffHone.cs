using CharacterEnums;

/// <summary>Hone: the Huntress sharpens her aim, raising attack and critical chance until she uses it.</summary>
public class BuffHone : BuffBase
{
    public PlayerSkill Skill;

    public BuffHone(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, PlayerSkill skill) : base(character, secondaryCharacter, roundsToLast)
    {
        Skill = skill;
        Name = "Hone";
        UniqueNameId = "hone";
        ResourceIcon = "hone";
        Description = "Attack increased by 25% and critical chance by 10";
        AddStatMod(CharacterSubStats.ATK, 0, 1.25f);
        AddStatMod(CharacterSubStats.CRIT_CHANCE, 10, 0f);
    }
}
