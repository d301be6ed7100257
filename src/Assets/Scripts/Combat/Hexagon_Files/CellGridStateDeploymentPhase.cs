/*
 * Lets the player rearrange party members before the fight starts. On entry it collects the cells
 * that either hold a party member or can be stood on, and that lie within DEPLOYMENT_RANGE of some
 * party cell but farther than that from every enemy. It marks those cells and spawns the
 * deployment panel under the Canvas. Clicking works in two steps: the first click picks up a party
 * member into _selected, and the second moves it to a deployment cell, swapping with a party
 * member standing there. MarkCells redraws the whole grid from _deploymentCells and _selected
 * after every change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Before the first turn: the player picks up party members and puts them on other cells of the party's side
/// (swapping places with another party member), then starts the fight from the deployment UI.
/// </summary>
public class CellGridStateDeploymentPhase : CellGridState
{
    // How far from the party's starting cells a member may be put.
    private const int DEPLOYMENT_RANGE = 2;

    private const string DEPLOYMENT_UI_PREFAB = "Prefabs/UI/Combat/DeploymentPhaseUI.prefab";

    private List<Cell> _deploymentCells = new List<Cell>();
    private BaseUnitStageObject _selected;
    private GameObject _deploymentUi;

    public CellGridStateDeploymentPhase(CellGrid cellGrid) : base(cellGrid)
    {
    }

    public override void OnStateEnter()
    {
        _deploymentCells = new List<Cell>();
        List<Cell> partyCells = new List<Cell>();
        List<Cell> enemyCells = new List<Cell>();
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            if (member.StageObject != null && member.StageObject.Cell != null)
            {
                partyCells.Add(member.StageObject.Cell);
            }
        }
        foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            if (enemy.StageObject != null && enemy.StageObject.Cell != null)
            {
                enemyCells.Add(enemy.StageObject.Cell);
            }
        }

        foreach (Cell cell in _cellGrid.Cells)
        {
            bool partyMemberHere = partyCells.Contains(cell);
            // A cell holding a party member is kept even when CanWeStandHere is false, so it can
            // still be a swap target.
            if (!partyMemberHere && !cell.CanWeStandHere)
            {
                continue;
            }
            // With no enemies toEnemy stays int.MaxValue and passes the check; with no party cells
            // toParty stays int.MaxValue and no cell qualifies. Example: a cell 2 from the nearest
            // member and 3 from the nearest enemy is kept, while one 2 from an enemy is dropped.
            int toParty = int.MaxValue, toEnemy = int.MaxValue;
            foreach (Cell c in partyCells) toParty = Mathf.Min(toParty, cell.GetDistance(c));
            foreach (Cell c in enemyCells) toEnemy = Mathf.Min(toEnemy, cell.GetDistance(c));
            if (toParty <= DEPLOYMENT_RANGE && toEnemy > DEPLOYMENT_RANGE)
            {
                _deploymentCells.Add(cell);
            }
        }

        MarkCells();

        // the panel whose start button (or the "Confirm Action" key) begins the fight
        _deploymentUi = GameObject.Instantiate(Loader.Instance.LoadAsset(DEPLOYMENT_UI_PREFAB));
        _deploymentUi.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        _deploymentUi.GetComponent<DeploymentPhaseUI>();
        OnStateEnterPost();
    }

    private void MarkCells()
    {
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.HideAll();
        }
        foreach (Cell cell in _deploymentCells)
        {
            cell.MarkAsReachable(false);
        }
        if (_selected != null && _selected.Cell != null)
        {
            _selected.Cell.MarkAsCurrentTurn(true, true);
        }
    }

    public override void OnCellSelected(Cell cell)
    {
        // The move-target mark shows only while a member is picked up, on another deployment cell.
        if (_selected != null && _deploymentCells.Contains(cell) && cell != _selected.Cell)
        {
            cell.MarkMoveTarget();
        }
    }

    public override void OnCellDeselected(Cell cell)
    {
        if (_deploymentCells.Contains(cell))
        {
            // Restores the plain reachable mark when the mouse leaves, undoing the move-target
            // mark.
            cell.MarkAsReachable(false);
        }
    }

    public override void OnUnitClicked(Unit unit)
    {
        if (unit != null && unit.Cell != null)
        {
            // Clicking a unit is treated as clicking its cell, so both go through the same pick-up
            // and move logic.
            OnCellClickedReleased(unit.Cell);
        }
    }

    public override void OnCellClickedReleased(Cell cell)
    {
        if (_selected == null)
        {
            // With nothing picked up, only a party member can be picked; any other click is
            // ignored.
            if (cell.Unit != null && cell.Unit.CharacterClass != null && cell.Unit.CharacterClass.IsGoodGuy)
            {
                _selected = cell.Unit;
                MarkCells();
            }
            return;
        }

        // Clicking the picked member's own cell, or any cell outside the deployment area, cancels
        // the pick-up.
        if (cell == _selected.Cell || !_deploymentCells.Contains(cell))
        {
            ResetToCurrentCell();
            return;
        }

        Cell from = _selected.Cell;
        BaseUnitStageObject other = cell.Unit;
        // A cell held by a non-party unit is ignored and the member stays picked up.
        if (other != null && (other.CharacterClass == null || !other.CharacterClass.IsGoodGuy))
        {
            return;
        }

        // Both cells are emptied before placing, so the old cell is left free when nobody swaps
        // into it.
        from.SetOccupiedObject(null);
        cell.SetOccupiedObject(null);
        Place(_selected, cell);
        if (other != null)
        {
            Place(other, from);
        }
        _selected = null;
        MarkCells();
    }

    private static void Place(BaseUnitStageObject unit, Cell cell)
    {
        // The exit event must fire before Cell is reassigned, because it reads the unit's old
        // cell.
        EventManager.Instance.TriggerOnExitCombatCellEvent(unit.Cell, unit.CharacterClass);
        unit.Cell = cell;
        cell.SetOccupiedObject(unit);
        unit.transform.position = cell.transform.position;
        EventManager.Instance.TriggerOnEnterCombatCellEvent(cell, unit.CharacterClass);
    }

    /// <summary>
    /// Drops the party member being moved back onto the cell it stands on.
    /// </summary>
    public void ResetToCurrentCell()
    {
        if (_selected != null && _selected.Cell != null)
        {
            _selected.transform.position = _selected.Cell.transform.position;
        }
        _selected = null;
        MarkCells();
    }

    public override void OnStateExit()
    {
        // Leaving the state drops any pending pick-up, clears all marks and destroys the panel.
        ResetToCurrentCell();
        foreach (Cell cell in _cellGrid.Cells)
        {
            cell.HideAll();
        }
        if (_deploymentUi != null)
        {
            GameObject.Destroy(_deploymentUi);
        }
    }

    public override void RefreshCellStates()
    {
        MarkCells();
    }
}
