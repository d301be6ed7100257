using CharacterEnums;

/// <summary>Aegis: the Valkyrie raises her shield, gaining defense and evasion while she draws the taunted enemies.</summary>
public class BuffAegis : BuffBase
{
    public BuffAegis(BaseClass character, int roundsToLast, int defenseBonus, int evasionBonus) : base(character, null, roundsToLast)
    {
        Name = "Aegis";
        UniqueNameId = "Aegis";
        Description = "Defense +" + defenseBonus + (evasionBonus > 0 ? ", Evasion +" + evasionBonus : "");
        AddStatMod(CharacterSubStats.DEF, defenseBonus, 0f);
        if (evasionBonus != 0)
        {
            AddStatMod(CharacterSubStats.EVA, evasionBonus, 0f);
        }
    }
}
