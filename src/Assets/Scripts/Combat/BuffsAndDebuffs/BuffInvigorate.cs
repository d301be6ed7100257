/*
 * Timed buff that multiplies speed and accuracy by 1.1 each; the mods are removed with the buff.
 */
using CharacterEnums;

/// <summary>Invigorate: speed and accuracy raised.</summary>
public class BuffInvigorate : BuffBase
{
    public BuffInvigorate(BaseClass character, int roundsToLast) : base(character, null, roundsToLast)
    {
        Name = "Invigorate";
        UniqueNameId = "Invigorate";
        Description = "Speed and Accuracy increased by 10%";
        AddStatMod(CharacterSubStats.SPD, 0, 1.1f);
        AddStatMod(CharacterSubStats.ACCURACY, 0, 1.1f);
    }
}
