/*
 * Timed buff that multiplies the owner's attack by a factor; the stat mod goes when the buff shuts
 * down.
 */
using CharacterEnums;

/// <summary>Attack power multiplied for a few rounds.</summary>
public class BuffAttack : BuffBase
{
    public BuffAttack(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float multiplier) : base(character, secondaryCharacter, roundsToLast)
    {
        Name = "Attack Up";
        UniqueNameId = "AttackUp";
        // The factor is shown as a percent gain: 1.3 reads 30%, 0.8 reads -20%.
        Description = "Attack increased by " + UnityEngine.Mathf.RoundToInt((multiplier - 1f) * 100f) + "%";
        AddStatMod(CharacterSubStats.ATK, 0, multiplier);
    }
}
