/// <summary>Taunted is drawn to TauntedBy while within Range, for NumRoundsToLast rounds.</summary>
public class TauntedData
{
    public int Range;
    public int NumRoundsToLast;
    public int CurrentRound;
    public TauntType Type;
    public BaseClass TauntedBy;
    public BaseClass Taunted;

    /// <summary>Counts a round; true when the taunt has run out or the taunter is gone.</summary>
    public bool AddTauntRoundCounter()
    {
        CurrentRound++;
        return CurrentRound >= NumRoundsToLast || TauntedBy == null || !TauntedBy.IsAlive;
    }
}
