/// <summary>Burning: takes 5% of max HP per stack (Value) as fire damage at the start of each turn.</summary>
public class DebuffBurn : DebuffBase
{
    public DebuffBurn(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, roundsToLast, ResistType.BURN)
    {
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        DealDamageOverTime(0.05f * UnityEngine.Mathf.Max(1, Value), ResistType.FIRE);
        return !Character.IsAlive;
    }
}
