/*
 * Timed buff that multiplies speed by 1.25 and adds a flat +1 to move; both mods end with the
 * buff.
 */
using CharacterEnums;

/// <summary>Wind Surge: speed and movement raised.</summary>
public class BuffWindSurge : BuffBase
{
    public BuffWindSurge(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Wind Surge";
        UniqueNameId = "WindSurge";
        Description = "Speed increased by 25% and Move by 1";
        AddStatMod(CharacterSubStats.SPD, 0, 1.25f);
        AddStatMod(CharacterSubStats.MOV, 1, 0f);
    }
}
