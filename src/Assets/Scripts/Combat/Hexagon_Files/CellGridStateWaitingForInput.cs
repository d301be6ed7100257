/// <summary>
/// The grid while a unit's action plays out (moving, attacking) or its turn is being skipped: cells do nothing.
/// </summary>
public class CellGridStateWaitingForInput : CellGridState
{
    private Unit _unit;

    public CellGridStateWaitingForInput(CellGrid cellGrid, Unit unit) : base(cellGrid)
    {
        _unit = unit;
    }

    public Unit Unit
    {
        get { return _unit; }
    }

    public override void OnStateEnter()
    {
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }
    }
}
