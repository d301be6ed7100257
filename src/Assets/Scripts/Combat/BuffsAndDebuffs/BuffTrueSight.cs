/*
 * Timed buff that multiplies accuracy, evasion and perception by one factor.
 */
using CharacterEnums;

/// <summary>True Sight: accuracy, evasion and perception multiplied.</summary>
public class BuffTrueSight : BuffBase
{
    public BuffTrueSight(BaseClass character, int roundsToLast, float multiplier) : base(character, null, roundsToLast)
    {
        Name = "True Sight";
        UniqueNameId = "TrueSight";
        // A factor of 1.2 is described as 20%.
        Description = "Accuracy, Evasion, and Perception increased by " + UnityEngine.Mathf.RoundToInt((multiplier - 1f) * 100f) + "%";
        AddStatMod(CharacterSubStats.ACCURACY, 0, multiplier);
        AddStatMod(CharacterSubStats.EVA, 0, multiplier);
        AddStatMod(CharacterSubStats.PER, 0, multiplier);
    }
}
