// A cell the AI could move to, what it would do from there and how useful that is.
public class CellToConsider
{
    public Cell Cell;
    public Cell TargettedCell;
    public AbilityToConsider AbilityToConsider;
    public float Usefullness;
    public TioAiPlayer.AI_LINE_OF_SIGHT LOS = TioAiPlayer.AI_LINE_OF_SIGHT.CLEAR;
}
