/*
 * Marks the cells a selected skill can target for the acting unit, previews the skill while the
 * mouse is over one of them, and passes the chosen cell to the combat engine when the click is
 * released. On entry it marks targets, refreshes the channel preview, then re-runs the hover
 * through the base post-enter step so a cell already under the mouse gets its preview on top of
 * the fresh marks. _targetableCells is the one list that hovering, clicking and RefreshCellStates
 * all check against. It is rebuilt on entry and again after the first click of a two-cell skill.
 */
using System.Collections.Generic;

/// <summary>
/// The grid while the player aims a selected ability: the cells it can target are marked, hovering previews it,
/// clicking a target uses it (a skill that takes two cells is used on the second click).
/// </summary>
public class CellGridStateAbilitySelected : CellGridState
{
    private Unit _unit;
    private BaseSkill _skill;
    private List<Cell> _targetableCells = new List<Cell>();

    public CellGridStateAbilitySelected(CellGrid cellGrid, Unit unit, BaseSkill skill) : base(cellGrid)
    {
        _unit = unit;
        _skill = skill;
    }

    public override void OnStateEnter()
    {
        MarkTargets();
        CheckForChannelPreview();
        OnStateEnterPost();
    }

    private void MarkTargets()
    {
        // The list is replaced, then passed by ref when line of sight matters so the engine can
        // change it in place; otherwise leftover line-of-sight objects are cleared.
        _targetableCells = _skill.GetTargettableCells(_unit);
        if (_skill.RequiresLineOfSight != LineOfSightType.LOS_NOT_REQUIRED)
        {
            CombatEngineTIO.Instance.CalculateLineOfSight(_skill, ref _targetableCells);
        }
        else
        {
            CombatEngineTIO.Instance.ClearLineOfSightObjects();
        }

        // Every cell is unmarked first so marks from an earlier pass, such as before the first
        // cell of a two-cell skill was picked, do not linger.
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }
        foreach (Cell cell in _targetableCells)
        {
            // Occupied cells stay in the list but get no mark for empty-only skills, and the click
            // check below rejects them too.
            if (_skill.CanOnlyTargetEmptyCell && cell.IsTaken)
            {
                continue;
            }
            if (_skill.ForUseOnAlly)
            {
                cell.MarkAsAllyTargettable();
            }
            else
            {
                cell.MarkAsAttackable();
            }
        }
        if (_unit.Cell != null)
        {
            // The acting unit's cell is marked last, so it shows as the current turn even if it is
            // also a target.
            _unit.Cell.MarkAsCurrentTurn(_unit.CharacterClass.IsGoodGuy, true);
        }
    }

    // Shows in the turn order where a channelled ability would land.
    public void CheckForChannelPreview()
    {
        CombatEngineTIO.Instance.TurnOrderUI.DestroyChannelPreview();
        PlayerSkill playerSkill = _skill as PlayerSkill;
        if (playerSkill != null && playerSkill.LengthOfChannel > 0)
        {
            CombatEngineTIO.Instance.TurnOrderUI.SetChannelPreview(playerSkill.LengthOfChannel);
        }
    }

    public override void OnCellSelected(Cell cell)
    {
        // Hovering a cell outside the list does nothing, so no preview runs and the cursor is left
        // as it is.
        if (_targetableCells.Contains(cell))
        {
            _skill.OnCellMouseOver(_unit, cell, _cellGrid);
            _skill.OnCellHighlight(_unit, cell, _cellGrid, true);
            TioInputManager.Instance.SetCursor(_skill.ForUseOnAlly ? CursorType.HAND : CursorType.ATTACK);
        }
    }

    public override void OnCellDeselected(Cell cell)
    {
        // Leaving a cell undoes the preview: skill exit, push/pull objects, and a zero damage
        // preview on every enemy, then the target marks are re-applied.
        _skill.OnCellMouseExit(_unit, cell);
        CombatEngineTIO.Instance.ClearPushPullObjects();
        foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            enemy.UpdateDamagePreview(0);
        }
        RefreshCellStates();
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }

    public override void OnCellClickedReleased(Cell cell)
    {
        if (!cell.Selectable || !_targetableCells.Contains(cell) || (_skill.CanOnlyTargetEmptyCell && cell.IsTaken))
        {
            return;
        }
        // a skill that takes two cells: the first click picks the first cell, whose targets are marked for the second
        PlayerSkill playerSkill = _skill as PlayerSkill;
        // FirstCell being null means this is the first of the two clicks; the cell is stored and
        // targets are recomputed for the second.
        if (playerSkill != null && playerSkill.Requires2Cells && playerSkill.FirstCell == null)
        {
            playerSkill.FirstCell = cell as MyHexagon;
            MarkTargets();
            return;
        }
        _cellGrid.CellGridState = new CellGridStateWaitingForInput(_cellGrid, _unit);
        CombatEngineTIO.Instance.CombatTargetSelected(cell);
    }

    public override void OnStateExit()
    {
        _skill.OnCellMouseExit(_unit, null);
        CombatEngineTIO.Instance.TurnOrderUI.DestroyChannelPreview();
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.UnMark();
        }
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }

    public override void RefreshCellStates()
    {
        foreach (Cell cell in _targetableCells)
        {
            if (_skill.CanOnlyTargetEmptyCell && cell.IsTaken)
            {
                cell.UnMark();
            }
            else if (_skill.ForUseOnAlly)
            {
                cell.MarkAsAllyTargettable();
            }
            else
            {
                cell.MarkAsAttackable();
            }
        }
    }
}
