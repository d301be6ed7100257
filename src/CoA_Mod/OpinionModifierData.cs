// One kind of opinion modifier as the data defines it (DynamicDataManager.OpinionModifiers):
// its starting value, how much it changes over a year, and how many days it lasts (0 = until removed).
public class OpinionModifierData
{
    public OpinionModifierEnum Type;
    public float Value;
    public float YearlyChange;
    public int Duration;
}
