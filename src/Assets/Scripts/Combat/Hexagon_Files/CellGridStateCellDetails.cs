/// <summary>
/// While the details button is held: every cell shows what is on it (who stands there, obstacles, tile effects).
/// </summary>
public class CellGridStateCellDetails : CellGridState
{
    public CellGridStateCellDetails(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnStateEnter()
    {
        _doLogic();
    }

    /// <summary>
    /// Clears every cell, then marks cells with a living unit by side, and cells that are taken or
    /// invalid as obstructed. Effected tiles are marked last, so their mark goes on after any unit
    /// or obstacle mark. RefreshCellStates reruns it so the view follows changes while this state
    /// lasts.
    /// </summary>
    public void _doLogic()
    {
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.HideAll();
            // A cell whose unit is dead falls through to the obstruction check.
            if (cell.Unit != null && cell.Unit.CharacterClass != null && cell.Unit.CharacterClass.IsAlive)
            {
                cell.MarkAsCurrentTurn(cell.Unit.CharacterClass.IsGoodGuy, false);
            }
            else if (cell.IsTaken || !cell.ValidHexInCombat)
            {
                cell.MarkAsObstructed();
            }
        }
        foreach (EffectedTile tile in CombatEngineTIO.Instance.EffectedTiles)
        {
            if (tile != null && tile.OurCell != null)
            {
                tile.OurCell.MarkAsAttackableTargetExtra(false);
            }
        }
    }

    public override void OnStateExit()
    {
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.HideAll();
        }
    }

    public override void RefreshCellStates()
    {
        _doLogic();
    }
}
