/*
 * Timed buff that multiplies the owner's defense by a factor.
 */
using CharacterEnums;

/// <summary>Defense multiplied for a few rounds.</summary>
public class BuffDefense : BuffBase
{
    public BuffDefense(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float multiplier) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Defense Up";
        UniqueNameId = "DefenseUp";
        // The factor is shown as a percent: 1.25 reads 25%.
        Description = "Defense increased by " + UnityEngine.Mathf.RoundToInt((multiplier - 1f) * 100f) + "%";
        AddStatMod(CharacterSubStats.DEF, 0, multiplier);
    }
}
