/// <summary>Wet: lightning hurts 50% more, cannot burn (BaseClass).</summary>
public class DebuffWet : DebuffBase
{
    public DebuffWet(BaseClass character, int roundsToLast) : base(character, null, roundsToLast, ResistType.WET)
    {
    }

    public override void DoInitialEffects()
    {
        base.DoInitialEffects();
        Character.RemoveDebuffByType(ResistType.BURN);
    }
}
