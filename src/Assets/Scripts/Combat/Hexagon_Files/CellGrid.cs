/*
 * Holds the combat grid and drives its setup and turns. Initialize gathers every child cell,
 * resets it and gives hexagons odd-r offset coordinates in a lookup, then CheckIfGridSetup ties
 * obstacles to hexes and records the world bounds of valid cells. PostInit makes the players and
 * spawns units, and StartGame either enters deployment or calls
 * CombatEngineTIO.FinishedDeployment. Each turn runs EndTurn, then
 * CombatEngineTIO.CalculateTurnOrder, then StartCurrentTurn, which hands the character to its
 * Player. Cell mouse events pass through here to whichever CellGridState is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combat grid: its cells, the units on it, the players taking turns, and the state that handles input on it.
/// </summary>
public class CellGrid : MonoBehaviour
{
    /// <summary>
    /// Cell size in local units; Initialize turns a cell's local position into row and column with
    /// these.
    /// </summary>
    public const float WIDTH_OF_CELL = 100f;
    public const float HEIGHT_OF_CELL = 100f;

    // Bounds of the valid cells, in world space (see RecalculateTopAndBottomY).
    public static float TopY;
    public static float BottomY;
    public static float FarLeftX;
    public static float FarRightX;

    public GameObject MovePathPrefab;
    public GameObject MovePathDotPrefab;
    public GameObject PushPullArrowPrefab;

    [SerializeField]
    private Transform mFloor;

    public List<Cell> Cells = new List<Cell>();
    public List<Unit> Units = new List<Unit>();
    public List<Player> Players = new List<Player>();
    public List<Cell> CellsToAvoid = new List<Cell>();

    /// <summary>
    /// Maps offset coordinates to cells, filled only for Hexagon cells in Initialize; GetCellAt and
    /// GetCellsBetween read it.
    /// </summary>
    private Dictionary<Vector2, Cell> mCellsByCoord = new Dictionary<Vector2, Cell>();
    private CellGridState mCellGridState;
    /// <summary>
    /// The unit whose turn is running; null between EndTurn and the next StartCurrentTurn.
    /// </summary>
    private Unit mCurrentTurnUnit;

    public bool IsCellGridSetup { get; set; }
    public bool IsSettingUpGrid { get; private set; }
    public bool HasFinishedDeployment { get; private set; }
    public bool AnimateWalkingToCells { get; set; }
    public Cell HoveredCell { get; private set; }

    public Transform Floor
    {
        // Falls back to the grid's own transform when no floor is assigned.
        get { return mFloor != null ? mFloor : transform; }
    }

    public CellGridState CellGridState
    {
        get { return mCellGridState; }
        // The old state gets OnStateExit before the new one gets OnStateEnter. Assigning null only
        // exits, and reassigning the same state exits and then re-enters it.
        set
        {
            if (mCellGridState != null)
            {
                mCellGridState.OnStateExit();
            }
            mCellGridState = value;
            if (mCellGridState != null)
            {
                mCellGridState.OnStateEnter();
            }
        }
    }

    public string GetNameOfCellGridState()
    {
        return mCellGridState == null ? "None" : mCellGridState.GetType().Name;
    }

    #region Setup
    /// <summary>
    /// Collects the cells under the grid (the scene holds them), resets them and gives them coordinates.
    /// </summary>
    public IEnumerator Initialize()
    {
        IsSettingUpGrid = true;
        IsCellGridSetup = false;

        // Passing true also picks up inactive cells, which the loop below reactivates.
        Cells = new List<Cell>(GetComponentsInChildren<Cell>(true));

        // units keep no cell from the last place the grid was laid on; they get one from where they stand
        foreach (Cell cell in Cells)
        {
            // Cleared before the reset below so no unit keeps pointing at a cell it no longer
            // occupies.
            if (cell.Unit != null && cell.Unit.Cell == cell)
            {
                cell.Unit.Cell = null;
            }
        }
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            if (member.StageObject != null)
            {
                member.StageObject.Cell = null;
            }
        }

        mCellsByCoord = new Dictionary<Vector2, Cell>();
        foreach (Cell cell in Cells)
        {
            cell.gameObject.SetActive(true);
            cell.Grid = this;
            cell.ValidHexInCombat = true;
            cell.ForceUntargettable = false;
            cell.ContainsTurnEndingTrap = false;
            cell.DidTurnEndingTrapTrigger = false;
            // Empties the cell and clears its unit as well, since SetOccupiedObject sets both.
            cell.SetOccupiedObject(null);
            cell.HideAll();
            if (cell is MyHexagon)
            {
                (cell as MyHexagon).Obstacle = null;
            }

            Hexagon hex = cell as Hexagon;
            if (hex != null)
            {
                Vector3 local = cell.transform.localPosition;
                // Rows are half a cell apart and odd rows shift half a cell right; for example,
                // local (250, 150) gives row 3 and column (250 - 50) / 100 = 2.
                int row = Mathf.RoundToInt(local.y / (HEIGHT_OF_CELL * 0.5f));
                int col = Mathf.RoundToInt((local.x - ((row & 1) != 0 ? WIDTH_OF_CELL * 0.5f : 0f)) / WIDTH_OF_CELL);
                hex.HexGridType = HexGridType.odd_r;
                hex.OffsetCoord = new Vector2(col, row);
                // When two cells round to one coordinate, only the later one stays in the lookup.
                mCellsByCoord[hex.OffsetCoord] = cell;
            }
        }
        CellsToAvoid = new List<Cell>();
        // Waits one frame before tying obstacles to cells.
        yield return null;
        yield return CheckIfGridSetup();
    }

    public IEnumerator CheckIfGridSetup()
    {
        foreach (Cell cell in Cells)
        {
            cell.Grid = this;
        }

        // the obstacles of the place stand on the hex under them
        foreach (CombatGridObstacle obstacle in CombatEngineTIO.Instance.CombatObstacles)
        {
            if (obstacle == null)
            {
                continue;
            }
            MyHexagon hex = obstacle.Hex;
            // An obstacle without a hex on this grid takes the nearest empty usable cell. That
            // cell is rejected when it lies farther than half the larger of the obstacle's width
            // and a cell width; width 300, for example, allows 150.
            if (hex == null || hex.Grid != this)
            {
                hex = GetClosestCellToPosition(obstacle.transform.position, true) as MyHexagon;
                if (hex != null && Vector2.Distance(hex.transform.position, obstacle.transform.position) > Mathf.Max(obstacle.Width, WIDTH_OF_CELL) * 0.5f)
                {
                    hex = null;
                }
            }
            // SetHex runs only when the link is missing, so obstacles that are already linked are
            // left alone.
            if (hex != null && hex.Obstacle != obstacle)
            {
                obstacle.SetHex(hex);
            }
        }
        RecalculateTopAndBottomY();
        // A grid with no cells never counts as set up.
        IsCellGridSetup = Cells.Count > 0;
        IsSettingUpGrid = false;
        yield return null;
    }

    public void RecalculateTopAndBottomY()
    {
        // The first valid cell seeds all four bounds; when no cell is valid, the statics keep
        // their previous values.
        bool first = true;
        foreach (Cell cell in Cells)
        {
            if (cell == null || !cell.ValidHexInCombat)
            {
                continue;
            }
            Vector3 p = cell.transform.position;
            if (first)
            {
                TopY = BottomY = p.y;
                FarLeftX = FarRightX = p.x;
                first = false;
            }
            TopY = Mathf.Max(TopY, p.y);
            BottomY = Mathf.Min(BottomY, p.y);
            FarLeftX = Mathf.Min(FarLeftX, p.x);
            FarRightX = Mathf.Max(FarRightX, p.x);
        }
    }

    /// <summary>
    /// Hooks up the cells and, unless told otherwise, places the units of the fight on them.
    /// </summary>
    public void PostInit(bool spawnUnits = true)
    {
        foreach (Cell cell in Cells)
        {
            cell.Grid = this;
        }

        // Players are made only while the list is empty. Those under the grid are taken, and a
        // human player 0 and an AI player 1 are added when missing.
        if (Players.Count == 0)
        {
            Players.AddRange(GetComponentsInChildren<Player>());
            if (Players.Find(p => p.PlayerNumber == 0) == null)
            {
                Player human = gameObject.AddComponent<Player>();
                human.PlayerNumber = 0;
                Players.Add(human);
            }
            if (Players.Find(p => p.PlayerNumber == 1) == null)
            {
                Player ai = gameObject.AddComponent<TioAiPlayer>();
                ai.PlayerNumber = 1;
                Players.Add(ai);
            }
        }

        if (spawnUnits)
        {
            RecalculateTopAndBottomY();   // the grid may have moved with the stage since it was set up
            IUnitGenerator generator = GetComponent<IUnitGenerator>();
            if (generator == null)
            {
                // Falls back to a CustomUnitGenerator added to the grid when none is attached.
                generator = gameObject.AddComponent<CustomUnitGenerator>();
            }
            // Replaces the unit list with the generator's result.
            Units = generator.SpawnUnits(Cells);
            foreach (Unit unit in Units)
            {
                // Removing the handler first keeps a repeated PostInit from subscribing it twice.
                unit.UnitClicked -= OnUnitClicked;
                unit.UnitClicked += OnUnitClicked;
            }
        }
    }
    #endregion

    #region Turns
    public void StartGame()
    {
        HasFinishedDeployment = false;
        // Deployment runs only when the engine enables it, DebugAllowedDeployment is set and the
        // party was not ambushed.
        bool deploy = CombatEngineTIO.Instance.DeploymentEnabled && ConsoleInitializer.DebugAllowedDeployment && !CombatEngineTIO.Instance.Ambushed;
        // a skipped deployment only counts for this fight
        CombatEngineTIO.Instance.DeploymentEnabled = true;

        if (deploy)
        {
            CellGridState = new CellGridStateDeploymentPhase(this);
        }
        else
        {
            CombatEngineTIO.Instance.FinishedDeployment();
        }
    }

    public void FinishedDeployment()
    {
        // Leaving through the setter runs the deployment state's OnStateExit; any other state is
        // kept.
        if (mCellGridState is CellGridStateDeploymentPhase)
        {
            CellGridState = null;
        }
        HasFinishedDeployment = true;
        mCurrentTurnUnit = null;

        // The first turn starts here only when CalculateTurnOrder returns true.
        if (CombatEngineTIO.Instance.CalculateTurnOrder())
        {
            StartCurrentTurn();
        }
    }

    /// <summary>
    /// Ends the current character's turn and hands the next turn to its player.
    /// </summary>
    public void EndTurn()
    {
        // A dead or missing current unit skips end-of-turn processing, but the turn still passes
        // on.
        if (mCurrentTurnUnit != null && mCurrentTurnUnit.CharacterClass != null && mCurrentTurnUnit.CharacterClass.IsAlive)
        {
            mCurrentTurnUnit.CharacterClass.EndOfTurn();   // its buffs and debuffs count the turn and run out
            mCurrentTurnUnit.OnTurnEnd();
        }
        mCurrentTurnUnit = null;

        // false: the new character's turn is skipped and the next turn is already on its way
        if (CombatEngineTIO.Instance.CalculateTurnOrder())
        {
            StartCurrentTurn();
        }
    }

    private void StartCurrentTurn()
    {
        BaseClass character = CombatEngineTIO.Instance.GetCurrentCharactersTurn();
        // Without a character or its stage object, no player is asked to act and no turn hooks
        // run.
        if (character == null || character.StageObject == null)
        {
            return;
        }

        // Drops destroyed units, which Unity compares equal to null, before their hooks are
        // called.
        Units.RemoveAll(u => u == null);
        // Every living unit gets OnNewTurn before the current one gets OnTurnStart.
        foreach (Unit unit in Units)
        {
            if (unit.CharacterClass != null && unit.CharacterClass.IsAlive)
            {
                unit.OnNewTurn();
            }
        }

        mCurrentTurnUnit = character.StageObject;
        mCurrentTurnUnit.OnTurnStart();

        // Good guys are played by player 0 and others by player 1; when no such player exists,
        // nobody acts.
        int playerNumber = character.IsGoodGuy ? 0 : 1;
        Player player = Players.Find(p => p.PlayerNumber == playerNumber);
        if (player != null)
        {
            player.Play(this, character);
        }
    }
    #endregion

    // Party members put on the stage outside a fight are given the cell they stand on; not while an event is on the
    // stage: its people take their places from the stage's spawn spots (BasicEvent.AddNPC), which the party's
    // placing (TioDungeons.FindValidPositionsOnTile) removes once every member has a cell.
    private void Update()
    {
        if (!IsCellGridSetup || PartyManager.Instance == null || NpcEventManager.Instance.CurrentEvent != null)
        {
            return;
        }
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            BaseUnitStageObject stageObject = member.StageObject;
            // Only active members without a cell are placed, so each member is placed once until
            // its cell is cleared.
            if (stageObject != null && stageObject.Cell == null && stageObject.gameObject.activeInHierarchy)
            {
                // Takes the nearest empty usable cell; when none is free, the member stays without
                // one and is tried again next frame.
                Cell cell = GetClosestCellToPosition(stageObject.transform.position, true);
                if (cell != null)
                {
                    stageObject.Cell = cell;
                    cell.SetOccupiedObject(stageObject);
                }
            }
        }
    }

    #region Units
    public Unit GetUnitOfCell(Cell cell)
    {
        if (cell == null)
        {
            return null;
        }
        // The cell's own link wins; otherwise the first living unit whose Cell is this one is
        // returned.
        if (cell.Unit != null)
        {
            return cell.Unit;
        }
        return Units.Find(u => u != null && u.Cell == cell && u.CharacterClass != null && u.CharacterClass.IsAlive);
    }

    public void RemoveUnit(Unit unit)
    {
        Units.Remove(unit);
        // Also drops the click handler, so a removed unit no longer reaches the state.
        unit.UnitClicked -= OnUnitClicked;
    }

    private void OnUnitClicked(object sender, EventArgs e)
    {
        if (mCellGridState != null)
        {
            mCellGridState.OnUnitClicked(sender as Unit);
        }
    }
    #endregion

    #region Cell input
    public void OnCellHighlighted(Cell cell)
    {
        HoveredCell = cell;
        // The target UI is updated on every hover, even when no state is set.
        CombatEngineTIO.Instance.UpdateTargetUI(cell);
        if (mCellGridState != null)
        {
            mCellGridState.OnCellSelected(cell);
        }
    }

    public void OnCellDehighlighted(Cell cell)
    {
        // Cleared only when leaving the hovered cell, so if the next cell's enter came first, its
        // hover is kept.
        if (HoveredCell == cell)
        {
            HoveredCell = null;
        }
        if (mCellGridState != null)
        {
            mCellGridState.OnCellDeselected(cell);
        }
    }

    public void OnCellClicked(Cell cell)
    {
        if (mCellGridState != null)
        {
            mCellGridState.OnCellClickedReleased(cell);
        }
    }

    public void RefreshAllCellStates()
    {
        foreach (Cell cell in Cells)
        {
            // Every cell is cleared first so the state redraws the marks from scratch.
            cell.UnMark();
        }
        if (mCellGridState != null)
        {
            mCellGridState.RefreshCellStates();
        }
    }
    #endregion

    #region Cell queries
    public Cell GetCellAt(Vector2 offsetCoord)
    {
        Cell cell;
        // Returns null for a coordinate with no cell.
        mCellsByCoord.TryGetValue(offsetCoord, out cell);
        return cell;
    }

    /// <summary>
    /// The cell nearest to a world position; onlyEmpty keeps to cells one can stand on.
    /// </summary>
    public Cell GetClosestCellToPosition(Vector3 position, bool onlyEmpty = true, List<Cell> cellsToCheck = null, bool getForceUntargettable = false)
    {
        Cell closest = null;
        float closestDistance = float.MaxValue;
        // Searches cellsToCheck when given, else every cell. Invalid cells, force-untargettable
        // cells (unless asked for) and, with onlyEmpty, taken cells are skipped.
        foreach (Cell cell in cellsToCheck ?? Cells)
        {
            if (cell == null || !cell.ValidHexInCombat || (cell.ForceUntargettable && !getForceUntargettable) || (onlyEmpty && cell.IsTaken))
            {
                continue;
            }
            // Converting to Vector2 drops z, so only the x-y distance counts. Squared distance
            // orders the same as distance without a square root, and ties keep the earlier cell.
            Vector2 delta = cell.transform.position - position;
            float distance = delta.sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = cell;
            }
        }
        return closest;
    }

    public List<Cell> GetCellsInRange(Cell center, int range)
    {
        // Includes the center itself at distance 0 and applies no validity or occupancy filter.
        return Cells.FindAll(c => c != null && c.GetDistance(center) <= range);
    }

    public Cell GetRandomAdjacentCell(Cell cell, bool canBeTaken = false, bool mustBeValid = true)
    {
        List<Cell> options = cell.GetNeighbours().FindAll(c => (canBeTaken || !c.IsTaken) && (!mustBeValid || (c.ValidHexInCombat && !c.ForceUntargettable)));
        if (options.Count == 0)
        {
            return null;
        }
        // Random.Range with integers excludes the upper bound, so any index from 0 to Count - 1
        // can be picked.
        return options[UnityEngine.Random.Range(0, options.Count)];
    }

    // The neighbour of targetCell closest to fromCell.
    public Cell GetClosestCellNextToCell(Cell fromCell, Cell targetCell, bool canBeTaken = false, bool mustBeValid = true)
    {
        Cell closest = null;
        int closestDistance = int.MaxValue;
        foreach (Cell c in targetCell.GetNeighbours())
        {
            // fromCell counts as free even when taken, so a unit already beside the target gets
            // its own cell back at distance 0.
            if ((!canBeTaken && c.IsTaken && c != fromCell) || (mustBeValid && (!c.ValidHexInCombat || c.ForceUntargettable)))
            {
                continue;
            }
            int distance = c.GetDistance(fromCell);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = c;
            }
        }
        return closest;
    }

    // The cells on the straight line between two cells, ends excluded.
    public List<Cell> GetCellsBetween(Cell start, Cell end)
    {
        List<Cell> cells = new List<Cell>();
        Hexagon a = start as Hexagon;
        Hexagon b = end as Hexagon;
        if (a == null || b == null)
        {
            return cells;
        }
        int n = a.GetDistance(b);
        // The same tiny nudge on both ends breaks exact half-way ties the same way each time; its
        // parts sum to zero, keeping x + y + z at 0.
        Vector3 ca = a.CubeCoord + new Vector3(1e-4f, 2e-4f, -3e-4f);
        Vector3 cb = b.CubeCoord + new Vector3(1e-4f, 2e-4f, -3e-4f);
        // Samples only inside the line; for example, distance 3 checks fractions 1/3 and 2/3,
        // giving up to two cells.
        for (int i = 1; i < n; i++)
        {
            Vector3 p = Vector3.Lerp(ca, cb, (float)i / n);
            float rx = Mathf.Round(p.x), ry = Mathf.Round(p.y), rz = Mathf.Round(p.z);
            float dx = Mathf.Abs(rx - p.x), dy = Mathf.Abs(ry - p.y), dz = Mathf.Abs(rz - p.z);
            // Cube rounding: the axis with the largest rounding error is recomputed from the other
            // two so the coordinate stays on the grid plane.
            if (dx > dy && dx > dz) rx = -ry - rz;
            else if (dy > dz) ry = -rx - rz;
            else rz = -rx - ry;
            Cell c = GetCellAt(Hexagon.CubeToOffset(new Vector3(rx, ry, rz), a.HexGridType));
            // Skips coordinates off the grid and cells already listed.
            if (c != null && !cells.Contains(c))
            {
                cells.Add(c);
            }
        }
        return cells;
    }

    public static bool IsValidEmptyCell(Cell cell)
    {
        return cell != null && cell.CanWeStandHere;
    }

    // A cell a skill can be aimed at: a usable cell of the fight, empty (a line skill such as Cyclone goes to an empty
    // one) or holding a unit or a targettable obstacle (or any obstacle with allowObstacle).
    public static bool IsAttackableCell(Cell cell, bool allowObstacle = false)
    {
        if (cell == null || !cell.ValidHexInCombat || !cell.gameObject.activeInHierarchy)
        {
            return false;
        }
        MyHexagon hex = cell as MyHexagon;
        // Without allowObstacle, a hex holding an obstacle counts only when that obstacle is
        // targettable; cells that are not MyHexagon pass.
        return allowObstacle || hex == null || hex.Obstacle == null || hex.Obstacle.IsTargettable;
    }

    // The cell between the caster and the target and the one beside it.
    public static List<Cell> Get2CellsAroundUserNearTarget(Cell castingCell, Cell targetCell)
    {
        return CellsAroundUser(castingCell, targetCell, new int[] { 0, 1 });
    }

    // The cell towards the target and the two either side of it.
    public static List<Cell> Get3CellsAroundUserNearTarget(Cell castingCell, Cell targetCell)
    {
        return CellsAroundUser(castingCell, targetCell, new int[] { -1, 0, 1 });
    }

    private static List<Cell> CellsAroundUser(Cell castingCell, Cell targetCell, int[] offsets)
    {
        List<Cell> cells = new List<Cell>();
        if (castingCell == null || targetCell == null)
        {
            return cells;
        }
        int total = (int)HexDirection.TOTAL_DIRECTIONS;
        // Offsets rotate the caster-to-target direction; for example, offset -1 from direction 0
        // wraps to TOTAL_DIRECTIONS - 1 through the double modulo.
        int dir = (int)Hexagon.GetHexDirection(castingCell, targetCell);
        foreach (int offset in offsets)
        {
            Cell c = castingCell.GetCelInDirection((HexDirection)(((dir + offset) % total + total) % total));
            // Only ValidHexInCombat is checked here, so force-untargettable or taken cells can be
            // returned.
            if (c != null && c.ValidHexInCombat)
            {
                cells.Add(c);
            }
        }
        return cells;
    }

    public void AddCellToAvoid(Cell cell)
    {
        // Keeps the list free of duplicates.
        if (!CellsToAvoid.Contains(cell))
        {
            CellsToAvoid.Add(cell);
        }
    }

    public void RemoveCellToAvoid(Cell cell)
    {
        CellsToAvoid.Remove(cell);
    }

    /// <summary>
    /// Shows an arrow on a cell for a unit about to be pushed or pulled from one cell towards another.
    /// </summary>
    public void ShowPushPullArrow(Cell from, Cell to, Cell onCell, bool fromAbility)
    {
        if (PushPullArrowPrefab == null || from == null || to == null || onCell == null)
        {
            return;
        }
        HexDirection direction = Hexagon.GetHexDirection(from, to);
        GameObject arrow = Instantiate(PushPullArrowPrefab);
        // The arrow sits under the grid's parent at the world position of onCell.
        arrow.transform.SetParent(transform.parent, false);
        arrow.transform.position = onCell.transform.position;
        // Each child of the prefab stands for one direction by index; only the child matching the
        // direction stays active.
        for (int i = 0; i < arrow.transform.childCount; i++)
        {
            arrow.transform.GetChild(i).gameObject.SetActive(i == (int)direction);
        }
        // The combat engine tracks it along with its other push and pull objects.
        CombatEngineTIO.Instance.PushPullObjects.Add(arrow);
    }
    #endregion
}
