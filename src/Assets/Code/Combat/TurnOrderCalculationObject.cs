// One entry of the turn order: a character (null for the divider between rounds) and its speed for sorting.
public class TurnOrderCalculationObject
{
    public BaseClass character;
    public float speedPool;
}
