// A turn order entry for a character channeling an ability: it acts again when NumTurnsLeft turns have passed.
public class ChannelingDelayObject : TurnOrderCalculationObject
{
    public int NumTurnsLeft;
    // Set until the turn order UI has shown the entry once.
    public bool IsNewlyAdded = true;
}
