/*
 * Blinds the owner: after the base start-up effects it adds an accuracy modifier with no flat part
 * and a 0.5 factor.
 */
using CharacterEnums;

/// <summary>Blinded: accuracy halved.</summary>
public class DebuffBlind : DebuffBase
{
    public DebuffBlind(BaseClass character, BaseClass secondaryCharacter = null, int roundsToLast = 1) : base(character, secondaryCharacter, roundsToLast, ResistType.BLIND)
    {
    }

    public override void DoInitialEffects()
    {
        base.DoInitialEffects();
        AddStatMod(CharacterSubStats.ACCURACY, 0, 0.5f);
    }
}
