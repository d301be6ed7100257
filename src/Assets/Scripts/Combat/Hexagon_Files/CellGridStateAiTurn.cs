/// <summary>
/// The grid while the AI plays a turn: the player's clicks and hovers are ignored.
/// </summary>
public class CellGridStateAiTurn : CellGridState
{
    public CellGridStateAiTurn(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnStateEnter()
    {
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }
    }
}
