/// <summary>
/// The state of the combat grid, deciding what hovering and clicking cells and units does.
/// </summary>
public abstract class CellGridState
{
    protected CellGrid _cellGrid;

    protected CellGridState(CellGrid cellGrid)
    {
        _cellGrid = cellGrid;
    }

    public virtual void OnUnitClicked(Unit unit)
    {
    }

    public virtual void OnCellSelected(Cell cell)
    {
    }

    public virtual void OnCellDeselected(Cell cell)
    {
    }

    public virtual void OnCellClickedReleased(Cell cell)
    {
    }

    public virtual void OnStateEnter()
    {
    }

    // Once a state has marked its cells, the cell under the mouse is shown as hovered again.
    protected void OnStateEnterPost()
    {
        if (_cellGrid.HoveredCell != null && _cellGrid.CellGridState == this)
        {
            OnCellSelected(_cellGrid.HoveredCell);
        }
    }

    public virtual void OnStateExit()
    {
    }

    // Re-applies the marks this state puts on the cells.
    public virtual void RefreshCellStates()
    {
    }
}
