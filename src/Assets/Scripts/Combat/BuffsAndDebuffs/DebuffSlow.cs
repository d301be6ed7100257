/*
 * Slows the owner: after the base start-up effects it adds a speed modifier with no flat part and
 * a 0.5 factor.
 */
using CharacterEnums;

/// <summary>Slowed: speed halved.</summary>
public class DebuffSlow : DebuffBase
{
    public DebuffSlow(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.SLOW)
    {
    }

    public override void DoInitialEffects()
    {
        base.DoInitialEffects();
        AddStatMod(CharacterSubStats.SPD, 0, 0.5f);
    }
}
