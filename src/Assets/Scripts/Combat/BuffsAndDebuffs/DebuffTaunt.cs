/// <summary>Taunted: must attack the taunter (SecondaryCharacter) while it lasts.</summary>
public class DebuffTaunt : DebuffBase
{
    /// <summary>
    /// Taunts the owner. On start, when a taunter is given, it adds a range-99, ANY-type taunt
    /// towards it lasting RoundsToLast. On shutdown it removes every TauntedBy entry from that
    /// taunter before the base shutdown.
    /// </summary>
    public DebuffTaunt(BaseClass character, BaseClass taunter, int roundsToLast) : base(character, taunter, roundsToLast, ResistType.TAUNT)
    {
    }

    public override void DoInitialEffects()
    {
        base.DoInitialEffects();
        if (SecondaryCharacter != null)
        {
            Character.AddTaunted(99, RoundsToLast, TauntType.ANY, SecondaryCharacter);
        }
    }

    protected override void OnShutdown()
    {
        Character.TauntedBy.RemoveAll(t => t.TauntedBy == SecondaryCharacter);
        base.OnShutdown();
    }
}
