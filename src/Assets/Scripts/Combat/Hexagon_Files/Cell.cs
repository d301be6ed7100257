using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One cell of the combat grid: what stands on it, whether it can be used in combat, and how it is highlighted.
/// Geometry (distance, neighbours, directions) is given by the concrete cell shape (Hexagon).
/// </summary>
public abstract class Cell : MonoBehaviour
{
    public enum CellHighlight
    {
        None,
        Reachable,
        ReachableWithSprint,
        MoveTarget,
        SprintTarget,
        OutOfRange,
        Obstructed,
        Attackable,
        AttackableTarget,
        AttackableTargetExtra,
        AllyTargettable,
        AllyTarget,
        AllyTargetAffected
    }

    public enum TurnMark
    {
        None,
        Ally,
        Enemy
    }

    // Whether the cell is part of the combat field (false for holes, walls, off-floor cells).
    public bool ValidHexInCombat = true;
    // Cells covered by non targettable obstacles, can't be stood on or targetted.
    public bool ForceUntargettable;
    public bool Selectable = true;
    public bool AllowsAoO = true;
    public bool ContainsTurnEndingTrap;
    public bool DidTurnEndingTrapTrigger;
    public int MovementCost = 1;
    // Score the AI gives a cell while planning a move.
    public float Usefullness;

    private TioStageObject mOccupyingObject;
    private BaseUnitStageObject mUnit;

    public CellHighlight Highlight { get; private set; }
    public TurnMark CurrentTurnMark { get; private set; }
    public bool HighlightFullCell { get; private set; }

    public CellGrid Grid { get; set; }

    public TioStageObject OccupyingObject
    {
        get { return mOccupyingObject; }
    }

    public BaseUnitStageObject Unit
    {
        get { return mUnit; }
        set
        {
            mUnit = value;
            if (value == null && mOccupyingObject is BaseUnitStageObject)
            {
                mOccupyingObject = null;
            }
        }
    }

    public bool IsTaken
    {
        get { return mOccupyingObject != null || mUnit != null; }
    }

    public bool CanWeStandHere
    {
        get { return ValidHexInCombat && !ForceUntargettable && !IsTaken && gameObject.activeSelf; }
    }

    public void SetOccupiedObject(TioStageObject obj)
    {
        mOccupyingObject = obj;
        mUnit = obj as BaseUnitStageObject;
    }

    #region Geometry
    public abstract int GetDistance(Cell other);
    public abstract List<Cell> GetNeighbours(bool onlyValid = false);
    public abstract Cell GetCelInDirection(HexDirection direction);

    public Cell GetCelInDirection(int direction)
    {
        return GetCelInDirection((HexDirection)direction);
    }

    // The cell on the far side of this one, seen from the given cell.
    public Cell GetCellBehind(Cell from)
    {
        return GetCelInDirection(Hexagon.GetHexDirection(from, this));
    }

    public List<Cell> GetValidCellNeighbours()
    {
        return GetNeighbours().FindAll(c => c.ValidHexInCombat && !c.ForceUntargettable);
    }

    public List<Cell> GetValidCellNeighboursWithUnits()
    {
        return GetValidCellNeighbours().FindAll(c => c.Unit != null);
    }

    public List<Cell> GetValidCellNeighboursNotOccupied()
    {
        return GetValidCellNeighbours().FindAll(c => !c.IsTaken);
    }

    // The three neighbours facing the given direction: the one in it and the two on either side.
    public List<Cell> GetValidCellNeighboursInArc(HexDirection direction)
    {
        List<Cell> cells = new List<Cell>();
        int total = (int)HexDirection.TOTAL_DIRECTIONS;
        for (int offset = -1; offset <= 1; offset++)
        {
            Cell c = GetCelInDirection((HexDirection)((((int)direction + offset) % total + total) % total));
            if (c != null && c.ValidHexInCombat && !c.ForceUntargettable)
            {
                cells.Add(c);
            }
        }
        return cells;
    }

    /// <summary>
    /// Units next to this cell that are opponents (or, with opponents false, allies) of the character standing on relativeTo.
    /// When nobody stands there, the side is that of the character whose turn it is.
    /// </summary>
    public List<Unit> GetNeighbourOpponents(bool opponents, Cell relativeTo)
    {
        BaseClass reference = null;
        if (relativeTo != null && relativeTo.Unit != null)
        {
            reference = relativeTo.Unit.CharacterClass;
        }
        if (reference == null)
        {
            reference = CombatEngineTIO.Instance.GetCurrentCharactersTurn();
        }

        List<Unit> units = new List<Unit>();
        foreach (Cell c in GetValidCellNeighboursWithUnits())
        {
            BaseClass other = c.Unit.CharacterClass;
            if (other == null || other == reference || !other.IsAlive)
            {
                continue;
            }
            if ((other.IsGoodGuy != reference.IsGoodGuy) == opponents)
            {
                units.Add(c.Unit);
            }
        }
        return units;
    }

    // The free neighbour whose closest opponent is the farthest away.
    public Cell GetNeighbourFarthestFromEnemy(bool isGoodGuy)
    {
        List<BaseClass> opponents = isGoodGuy
            ? CombatEngineTIO.Instance.GetEnemiesAsBaseClass()
            : PartyManager.Instance.GetCurrentAliveParty().ToList();
        opponents.RemoveAll(o => o == null || !o.IsAlive || o.StageObject == null || o.StageObject.Cell == null);

        Cell best = null;
        int bestDistance = -1;
        foreach (Cell c in GetValidCellNeighboursNotOccupied())
        {
            int closest = int.MaxValue;
            foreach (BaseClass o in opponents)
            {
                closest = Mathf.Min(closest, c.GetDistance(o.StageObject.Cell));
            }
            if (closest > bestDistance)
            {
                bestDistance = closest;
                best = c;
            }
        }
        return best;
    }

    // Sets this cell on fire for numTurns turns, the flames leaning the given way (TOTAL_DIRECTIONS: no way); returns the fire tile.
    public abstract FireOnTile ApplyFireToCell(HexDirection direction = HexDirection.TOTAL_DIRECTIONS, int numTurns = 5);

    // Feedback when the player confirms a move onto this cell.
    public abstract void PlayClickToMove();

    public bool CheckIfBlocksLineOfSight()
    {
        return mOccupyingObject != null && mOccupyingObject.ObstructionType == ObstructionTypeEnum.FULL;
    }
    #endregion

    #region Marking
    protected void SetHighlight(CellHighlight highlight, bool fullCell)
    {
        Highlight = highlight;
        HighlightFullCell = fullCell;
        OnMarkChanged();
    }

    // Shows the current marks; the cell shape decides how.
    protected abstract void OnMarkChanged();

    public void MarkAsCurrentTurn(bool isGoodGuy = true, bool isSelected = false)
    {
        CurrentTurnMark = isGoodGuy ? TurnMark.Ally : TurnMark.Enemy;
        HighlightFullCell = isSelected;
        OnMarkChanged();
    }

    public void MarkAsTurnover()
    {
        CurrentTurnMark = TurnMark.None;
        OnMarkChanged();
    }

    public void UnMark()
    {
        SetHighlight(CellHighlight.None, false);
    }

    public void HideAll()
    {
        CurrentTurnMark = TurnMark.None;
        SetHighlight(CellHighlight.None, false);
    }

    public void MarkAsReachable(bool fullCell) { SetHighlight(CellHighlight.Reachable, fullCell); }
    public void MarkAsReachableWithSprint(bool fullCell) { SetHighlight(CellHighlight.ReachableWithSprint, fullCell); }
    public void MarkMoveTarget() { SetHighlight(CellHighlight.MoveTarget, true); }
    public void MarkAsSprintTarget() { SetHighlight(CellHighlight.SprintTarget, true); }
    public void MarkAsOutOfRange() { SetHighlight(CellHighlight.OutOfRange, false); }
    public void MarkAsObstructed() { SetHighlight(CellHighlight.Obstructed, false); }
    public void MarkAsAttackable() { SetHighlight(CellHighlight.Attackable, false); }
    public void MarkAsAttackableTarget() { SetHighlight(CellHighlight.AttackableTarget, true); }
    public void MarkAsAttackableTargetExtra(bool fullCell = true) { SetHighlight(CellHighlight.AttackableTargetExtra, fullCell); }
    public void MarkAsAllyTargettable() { SetHighlight(CellHighlight.AllyTargettable, false); }
    public void MarkAsAllyTarget() { SetHighlight(CellHighlight.AllyTarget, true); }
    public void MarkAsAllyTargetAffected(bool fullCell) { SetHighlight(CellHighlight.AllyTargetAffected, fullCell); }
    #endregion

    #region Mouse events
    protected virtual void OnMouseEnter()
    {
        EventManager.Instance.TriggerMouseOverCombatCell(this);
        if (Grid != null)
        {
            Grid.OnCellHighlighted(this);
        }
    }

    protected virtual void OnMouseExit()
    {
        EventManager.Instance.TriggerMouseExitCombatCell(this);
        if (Grid != null)
        {
            Grid.OnCellDehighlighted(this);
        }
    }

    protected virtual void OnMouseUp()
    {
        if (Grid != null)
        {
            Grid.OnCellClicked(this);
        }
    }
    #endregion
}
