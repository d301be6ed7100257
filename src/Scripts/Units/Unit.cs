/*
 * Represents one combatant on the hex grid and links it to a BaseClass character. It runs that
 * character through its turn hooks, movement, attacks of opportunity, target filtering and forced
 * displacement. Move hands the walk to one of two coroutines (teleport or step-by-step), or snaps
 * the unit into place when MovementSpeed is not positive. The coroutines keep the Cell property,
 * cell occupancy, isMoving and Time.timeScale consistent, and they raise UnitFinishedMoving at the
 * end. Reachable cells and paths come from a weighted graph built from the unit's traversal rules
 * and solved by one A* pathfinder shared by all units. Initialize must run before movement or
 * destruction, because it sets the UnitState and cached CellGrid those paths use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Subclasses supply the visual marking methods below. The rest of the class drives them through
/// UnitState transitions and turn hooks.
/// </summary>
public abstract class Unit : TioStageObject
{
    /// <summary>
    /// Lock names are kept with duplicates. List.Remove drops only the first match, so a name added
    /// twice stays locked until it is removed twice.
    /// </summary>
    private List<string> AbilityLocks = new List<string>();
    protected BaseClass mCharacterClass;
    private GameObject mAttackOfOpportunity;
    private Cell mCell;
    private CellGrid _cellGrid;
    /// <summary>
    /// Cleared when DoAttackOfOpportunity starts and set again when it ends, so it is false only
    /// while that check is running.
    /// </summary>
    private bool FinishedCheckingForAOO = true;
    /// <summary>
    /// Static, so every unit shares the same A* pathfinder instance.
    /// </summary>
    private static IPathfinding _pathfinder = new AStarPathfinding();

    public abstract void MarkAsDefending(Unit other);
    public abstract void MarkAsAttacking(Unit other);
    public abstract void MarkAsDestroyed();
    public abstract void MarkAsFriendly();
    public abstract void MarkAsReachableEnemy();
    public abstract void MarkAsSelected();
    public abstract void MarkAsFinished();
    public abstract void UnMark();

    public BaseClass CharacterClass
    {
        // Resolved lazily on first access: first from the party, then from the combat engine's
        // enemies. If both lookups return null, the field stays null and the lookup is retried on
        // the next access.
        get
        {
            if (mCharacterClass == null)
            {
                mCharacterClass = PartyManager.Instance.GetClassByStageObject(gameObject);

                if (mCharacterClass == null)
                {
                    mCharacterClass = CombatEngineTIO.Instance.GetEnemyByStageObject(gameObject);
                    // A character that is found only among enemies is put on side 1.
                    // MovementAnimation uses PlayerNumber to split allies from enemies.
                    PlayerNumber = 1;
                }
            }
            return mCharacterClass;
        }
        
    }

    /// <summary>
    /// The given class replaces any lazily found one, and OnStageObjectSet is called on it at once,
    /// so bc must not be null.
    /// </summary>
    public virtual void SetCharacterClassObject(BaseClass bc)
    {
        mCharacterClass = bc;
        mCharacterClass.OnStageObjectSet();
    }

    #region Unit properties
    /// <summary>
    /// Set at turn start from the MOV sub-stat and reduced by the path length in Move.
    /// </summary>
    public int MovPointsRemaining { get; set; }
    public bool CanStillMove => true;
    public float MovementSpeed;
    public int PlayerNumber;
    public bool IsBeingDisplaced;
    public bool EndTurnPrematurely { get; set; }
    public float AdditionalZ { get; set; }
    #endregion

    #region Unit events
    public event EventHandler UnitClicked;
    public event EventHandler UnitSelected;
    public event EventHandler UnitDeselected;
    public event EventHandler UnitHighlighted;
    public event EventHandler UnitDehighlighted;
    public event EventHandler<AttackEventArgs> UnitAttacked;
    public event EventHandler<MovementEventArgs> UnitMoved;
    public event EventHandler UnitFinishedMoving;
    #endregion

    /// <summary>
    /// Created in Initialize. SetState and the turn hooks call through it, so they fail if
    /// Initialize has not run.
    /// </summary>
    public UnitState UnitState { get; set; }

    public void SetState(UnitState state)
    {
        // The current state object performs the transition to the new one.
        UnitState.MakeTransition(state);
    }

    #region Unit location
   
    public Cell Cell {
        get
        {
            return mCell;
        }

        // Every assignment, even of the same cell, moves the old value into PreviousCell. After
        // Move sets the destination, PreviousCell holds the starting cell.
        set
        {
            PreviousCell = mCell;
            mCell = value;
        }
    }

    public Cell PreviousCell { get; private set; }

    public Cell CellAtStartOfTurn { get; private set; }
    protected bool FacingRightOnStartOfTurn { get; set; }
    #endregion

    #region Ability Locks
    public bool GetDoesAbilityLockExist(string abilityName)
    {
        return AbilityLocks.Contains(abilityName);
    }

    public void RemoveAbilityLock(string abilityName)
    {
        AbilityLocks.Remove(abilityName);
    }

    public void AddAbilityLock(string abilityName)
    {
        AbilityLocks.Add(abilityName);
    }
    #endregion

    #region Flanking stuff

    public bool IsFlanked { get; set; }

    #endregion

    public bool isMoving { get; set; }

    #region Init Methods

    /// <summary>
    /// Must run before MovementAnimation and OnDestroyed, which read _cellGrid, and before any
    /// SetState call.
    /// </summary>
    public virtual void Initialize()
    {
        AdditionalZ = 0;
        UnitState = new UnitStateNormal(this);
        _cellGrid = CombatEngineTIO.Instance.CellGrid;
    }

    #endregion

    #region Mouse events

    /// <summary>
    /// Unity sends these mouse messages when the unit's collider is clicked or hovered. Each one
    /// only forwards to the matching event when it has subscribers.
    /// </summary>
    protected virtual void OnMouseDown()
    {
        if(UnitClicked != null)
        {
            UnitClicked(this, new EventArgs());
        }
    }

    protected virtual void OnMouseEnter()
    {
        if (UnitHighlighted != null)
        {
            UnitHighlighted(this, new EventArgs());
        }
    }

    protected virtual void OnMouseExit()
    {
        if (UnitDehighlighted != null)
        {
            UnitDehighlighted(this, new EventArgs());
        }
    }
    #endregion

    #region Location adjustment methods

    public void AttemptMoveToNewCell(Cell newCell, bool faceDirection, float delay)
    {
        // The actual motion is delegated to the character's stage object with a 0.1 step value and
        // the given delay.
        CharacterClass.StageObject.MoveToNewLocationGradually(newCell, 0.1f, false, faceDirection, delay);
    }

    public void AttemptMoveToNewCell(HexDirection dir, bool faceDirection, float delay)
    {
        // The direction's enum value is passed as the neighbour index on the current cell.
        Cell hex = Cell.GetCelInDirection((int)dir);

        CharacterClass.StageObject.MoveToNewLocationGradually(hex, 0.1f, false, faceDirection, delay);
    }

    public void SwapUnitsPositions(Unit unit)
    {
        Cell tempCell = unit.Cell;

        // Runs only when the other unit stands on a cell marked as taken. Both Cell assignments
        // also update each unit's PreviousCell.
        if (tempCell != null && tempCell.IsTaken)
        {
            Cell myTempCell = Cell;
            Cell = tempCell;
            unit.Cell = myTempCell;

            // Both units snap to their new cells at once. Assigning a Vector2 to a position sets z
            // to 0.
            transform.position = new Vector2(Cell.gameObject.transform.position.x, Cell.gameObject.transform.position.y);
            unit.transform.position = new Vector2(unit.Cell.gameObject.transform.position.x, unit.Cell.gameObject.transform.position.y);
        }
        else
        {
            Debug.Log("Tried to swap cells with a unit but something went wrong. Either we have the wrong unit or cell");
        }
    }
    #endregion

    #region TurnSystems related methods

    public virtual void OnTurnStart()
    {
        // Raises the active unit slightly in depth; OnTurnEnd puts it back to 0.
        AdditionalZ = -0.1f;

        // A character that already moved this round gets no movement points and cannot undo.
        // Otherwise points come from the MOV sub-stat, rounded with Utility.RoundToInt.
        if (CombatEngineTIO.Instance.MovedThisRound.Contains(CharacterClass)) //Moved this round already
        {
            CharacterClass.CanUndoMovement = false;
            MovPointsRemaining = 0;
        }
        else
        {
            MovPointsRemaining = Utility.RoundToInt(CharacterClass.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV));
        }

        EndTurnPrematurely = false;

        if(Cell != null)
        {
            Cell.MarkAsCurrentTurn(CharacterClass.IsGoodGuy);
        }
        SetState(new UnitStateMarkedAsFriendly(this));
        CharacterClass.SetTriggerAnim("CombatReady");
    }

    public virtual void OnNewTurn()
    {
        // Records the cell and facing at the start of the turn and re-registers occupancy, but
        // only when the unit already has a cell.
        if (Cell != null)
        {
            IsBeingDisplaced = false;
            Cell.SetOccupiedObject(CharacterClass.StageObject);
            CellAtStartOfTurn = Cell;
            FacingRightOnStartOfTurn = CharacterClass.StageObject.IsFacingRight;
        }
    }

    public virtual void OnTurnEnd()
    {
        AdditionalZ = 0f;
        CharacterClass.SetTriggerAnim("CombatTurnOver");

        // The turn-over animation trigger fires first. The knocked-down flag is then set on top of
        // it so a downed character keeps that pose.
        if (CharacterClass.IsKnockedDown) CharacterClass.SetAnimBool("IsKnockedDown", true);

        if (Cell != null)
        {
            Cell.MarkAsTurnover();
            Cell.UnMark();
        }

        SetState(new UnitStateNormal(this));
    }

    /// <summary>
    /// Cleanup runs in this order: hide the outline, hide the stats panel, free the cell, let the
    /// subclass mark itself destroyed, then leave the grid.
    /// </summary>
    public virtual void OnDestroyed()
    {

        if (CharacterClass != null && CharacterClass.StageObject != null)
        {
            CharacterClass.StageObject.ShowOutline(false);
        }

        if(CombatEngineTIO.Instance.GetPlayerStatsUI(CharacterClass) != null)
        CombatEngineTIO.Instance.GetPlayerStatsUI(CharacterClass).OnOff(false);

        if (Cell != null)
        {
            Cell.SetOccupiedObject(null);
        }

        MarkAsDestroyed();

        if (_cellGrid != null)
        {
            _cellGrid.RemoveUnit(this);
        }
    }

    public virtual void OnUnitSelected()
    {
        SetState(new UnitStateMarkedAsSelected(this));

        if(UnitSelected != null)
        {
            UnitSelected(this, new EventArgs());
        }
    }

    public virtual void OnUnitDeselected()
    {
        SetState(new UnitStateMarkedAsFriendly(this));

        if (UnitDeselected != null)
        {
            UnitDeselected(this, new EventArgs());
        }
    }

    #endregion

    #region Traversable cells determination methods
    /// <summary>
    /// The base rule ignores the skill and allows only targets at distance 0 or 1 from sourceCell.
    /// Subclasses can widen it.
    /// </summary>
    public virtual bool IsUnitAttackable(Unit other, Cell sourceCell, BaseSkill skill)
    {
        if(other.Cell != null && sourceCell.GetDistance(other.Cell) <= 1)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Traverse methods

    /// <summary>
    /// The unit making the move should already be at the first position of the path.
    /// </summary>
    public virtual void Move(Cell destinationCell, List<Cell> path)
    {
        // The short overload always allows attacks of opportunity and sets the grid to wait for
        // input.
        Move(destinationCell, path, true);
    }

    public virtual void Move(Cell destinationCell, List<Cell> path, bool allowAoO, bool forceGridStateToWaiting = true)
    {
        // Points are spent by path length (one per cell), not by the summed MovementCost of the
        // cells.
        CombatEngineTIO.Instance.ClearLineOfSightObjects();
        MovPointsRemaining -= path.Count;

        if(forceGridStateToWaiting)
        {
            // By default the grid is set to wait for input while the unit moves. Callers that
            // drive the grid themselves pass false.
            CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateWaitingForInput(CombatEngineTIO.Instance.CellGrid, this);
        }

        // If a movement coroutine is still running, no new walk starts. Listeners get
        // UnitFinishedMoving straight away.
        if (isMoving)
        {
            if (UnitFinishedMoving != null)
            {
                UnitFinishedMoving(this, new EventArgs());
            }
            return;
        }

        Cell startingCell = Cell;
        // The start cell is freed before the unit leaves. The destination is occupied later, once
        // the move is done, and only if the character is alive.
        Cell.SetOccupiedObject(null);
        bool isOurTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurn() == CharacterClass;

        // Only the character whose turn it is moves the turn marker from the start cell to the
        // destination.
        if (isOurTurn)
        {
            Cell.MarkAsTurnover();
            destinationCell.MarkAsCurrentTurn(CharacterClass.IsGoodGuy);
        }

        // Cell becomes the destination before any animation plays, so code run during the walk
        // already sees the final cell.
        Cell = destinationCell;

        // Three ways to move: teleport, animated walking when MovementSpeed is positive, or an
        // instant snap.
        if (CharacterClass.TeleportOnMove)
        {
            CharacterClass.HexesTraversedOnTurn = path.Count;
            StartCoroutine(TeleportAnimation(startingCell, destinationCell));
        }
        else if (MovementSpeed > 0)
        {
            StartCoroutine(MovementAnimation(path, startingCell, allowAoO, isOurTurn));
        }
        else
        {
            if (CharacterClass.IsAlive)
            {
                destinationCell.SetOccupiedObject(CharacterClass.StageObject);
            }

            transform.position = new Vector2(Cell.gameObject.transform.position.x, Cell.gameObject.transform.position.y);
        }

        if (UnitMoved != null)
        {
            UnitMoved(this, new MovementEventArgs(Cell, destinationCell, path));
        }
    }

    /// <summary>
    /// Waits for any camera animation, plays the teleport effect, and after 1 second moves the
    /// transform to the destination. It waits 1.5 more seconds before doing the same end-of-move
    /// work as MovementAnimation: it resets timeScale and the camera, re-occupies the cell, checks
    /// flanking, fires the enter event, returns to CHOOSE_ACTION and raises UnitFinishedMoving.
    /// </summary>
    private IEnumerator TeleportAnimation(Cell startingCell, Cell destinationCell)
    {
        //need to wait any current animations enhance engine might be playing before we start our movement  
        while (CameraAnimManager.Instance.IsCombatCameraAnimating)
        {
            yield return null;
        }
        isMoving = true;
        CharacterClass.SetTriggerAnim("Teleport");
        CharacterClass.OnTeleport();
        yield return new WaitForSeconds(1.0f);

        // The camera follows the character unless the PanToOnTurn option is 2 or 3.
        // MovementAnimation uses the same test.
        if (GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 3 && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 2)
        {
            CameraAnimManager.Instance.FollowObject(CharacterClass.StageObject);
        }
       
        // Only one exit and one enter event fire, for the start and destination cells. The cells
        // in between are skipped.
        EventManager.Instance.TriggerOnExitCombatCellEvent(startingCell, CharacterClass);

        transform.position = new Vector2(destinationCell.gameObject.transform.position.x, destinationCell.gameObject.transform.position.y);

        yield return new WaitForSeconds(1.5f);
        Debug.Log(CharacterClass.CharacterInfo.FirstLastName + " Finished moving");
        isMoving = false;
        Time.timeScale = 1;
        CameraAnimManager.Instance.FollowObject(null);

        if (CharacterClass.IsAlive)
        {
            Cell = destinationCell;
            Cell.SetOccupiedObject(CharacterClass.StageObject);
        }

        CombatEngineTIO.Instance.CheckIfCharactersAreFlanked();

        EventManager.Instance.TriggerOnEnterCombatCellEvent(destinationCell, CharacterClass);

        CombatEngineTIO.Instance.SetCombatState(CombatState.CHOOSE_ACTION);

        if (UnitFinishedMoving != null)
        {
            UnitFinishedMoving(this, new EventArgs());
        }
        CharacterClass.StoppedMoving();
    }

    #region Movement animation
    /// <summary>
    /// Walks the path one cell at a time. Before each step it resolves attacks of opportunity and
    /// may stop early on knockdown or an end-of-turn flag. It moves the transform toward each cell
    /// and fires cell exit and enter events. Two special cases are handled: a knocked-down unit on
    /// the last cell is revived instead of entered, and any other occupant of the last cell is
    /// pushed back one step.
    /// </summary>
    protected virtual IEnumerator MovementAnimation(List<Cell> path, Cell startingCell, bool allowAoO, bool isOurTurn)
    {
        // The combat speed setting scales the whole walk. timeScale goes back to 1 at the end.
        Time.timeScale = CombatEngineTIO.Instance.CombatSpeed;

        if (CharacterClass.IsGoodGuy && isOurTurn)
        {
            CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
        }


        //need to wait any current animations enhance engine might be playing before we start our movement  
        while (CameraAnimManager.Instance.IsCombatCameraAnimating)
        {
            yield return null;
        }
        // isMoving is set only after the camera is idle, so a Move call made while waiting here
        // can still start a second walk.
        isMoving = true;

        if (path.Count > 0)
        {
            if(GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 3 && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != 2)
            {
                CameraAnimManager.Instance.FollowObject(CharacterClass.StageObject);
            }
            // wait for camera before start animating
            while (CameraAnimManager.Instance.GetIsAnimating())
                yield return null;

            yield return new WaitForSeconds(0.25f);

            // The Speed animator value drives the walk animation; good guys and enemies use
            // different values.
            if (CharacterClass.IsGoodGuy)
                CharacterClass.SetAnimFloat("Speed", 100);
            else
                CharacterClass.SetAnimFloat("Speed", 1);
        }

        SpriteRenderer characterSpriteRenderer = null;
        characterSpriteRenderer = CharacterClass.StageObject.GetStageObject().transform
                                        .Find("Render/character")
                                        .GetComponent<SpriteRenderer>();

        //first to last
        path.Reverse();
        // Units that share this unit's PlayerNumber count as its side. Every other unit on the
        // grid is treated as an enemy for attack-of-opportunity checks.
        List<Unit> playerUnits = _cellGrid.Units.FindAll(u => u.PlayerNumber.Equals(PlayerNumber)).ToList();
        List<Unit> enemyUnits = _cellGrid.Units.Except(playerUnits).ToList();

        // Attacked of Opportunity
        List<BaseClass> potentialAOO = new List<BaseClass>();
        List<BaseClass> newPotentialAOO = new List<BaseClass>();

        // Enemies next to the start cell are the first candidates for an attack of opportunity on
        // the first step.
        GetNeighbordEnemies(ref newPotentialAOO, startingCell, enemyUnits);

        potentialAOO = newPotentialAOO;

        bool endTurnEarly = false;

        CharacterClass.HexesTraversedOnTurn = 0;

        Cell currentCell = startingCell;

        BaseClass characterToRes = null;
        // If the last cell holds a knocked-down unit, that cell is dropped from the walk and the
        // unit is revived at the end. Cell is moved back to the new last cell. Example: path [A,
        // B, C] with a downed unit on C walks A then B, sets Cell to B, and later heals C's
        // character with HealSelf(1, true).
        if (path.Count > 0 && path[path.Count - 1].Unit != null && path[path.Count - 1].Unit.CharacterClass.IsKnockedDown)
        {
            characterToRes = path[path.Count - 1].Unit.CharacterClass;
            path.RemoveAt(path.Count - 1);
            if (path.Count == 0)
                Cell = startingCell;
            else
                Cell = path[path.Count - 1];
        }

        // Keeps the knockdown animation from being triggered more than once per walk.
        bool hasTriggeredKnockDown = false;
        for (int i = 0; i < path.Count; i++)
        {
            Cell cell = path[i];

            bool nextCellIsLast = i == path.Count - 1;

            newPotentialAOO = new List<BaseClass>();

            // An enemy that was adjacent before this step but is not adjacent after it gets an
            // attack of opportunity. Example: enemy E is next to the start cell S but not next to
            // the first cell A, so E attacks as the unit leaves S for A.
            GetNeighbordEnemies(ref newPotentialAOO, cell, enemyUnits);

            // Attacks are checked only when the cell being left allows them, the move allows them,
            // and the character can be hit by them.
            if (currentCell.AllowsAoO && allowAoO && CharacterClass.CanBeHitWithAttackOfOpportunity)
            {
                yield return StartCoroutine(DoAttackOfOpportunity(potentialAOO, newPotentialAOO, characterSpriteRenderer, nextCellIsLast, cell));

                if (!hasTriggeredKnockDown && CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue <= 0)
                {
                    hasTriggeredKnockDown = true;
                    CharacterClass.SetAnimFloat("Speed", 0);
                    CharacterClass.SetTriggerAnim("TriggerKnockDown");
                }

                // The walk is cut short when HP reaches 0 or below, when the character can no
                // longer attack, or when its turn is flagged to end as soon as possible.
                if ((CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue <= 0) || !CharacterClass.CanAttack || CharacterClass.EndCurrentTurnAsap)
                {
                    endTurnEarly = true;

                    var myHexagon = CharacterClass.StageObject.Cell as MyHexagon;
                    myHexagon.MarkAsTurnover();
                    myHexagon.HideAll();

                    // When the turn-end flag was set, the stage object's cell is left unchanged.
                    // In the other cases the character is placed on the last cell it actually
                    // reached.
                    if (!CharacterClass.EndCurrentTurnAsap)
                    {
                        //we should set them up on the last cell they reached
                        // rather than the cell they were standing on before the turn started
                        // this way if an enemy has teleported to their position thinking they will stand there next turn, but then ended turn early
                        // that enemy won't be standing in a random tile
                        if (i == 0) // player has not moved at all
                        {
                            cell = startingCell;
                        }
                        else // player moved a few hexes before being interrupted
                        {
                            cell = path[--i];// we are going to trigger 'path' events a second time (like aoo or movement cost)
                        }

                        if (CharacterClass.IsAlive)
                        {
                            // If the chosen cell is taken, the next cell on the path is used when
                            // it is free and valid. Otherwise the first free valid neighbour is
                            // used. If none is found, the character stays on the taken cell.
                            if (cell.IsTaken)
                            {
                                if (i + 1 < path.Count && !path[i + 1].IsTaken && path[i + 1].ValidHexInCombat)
                                {
                                    cell = path[i + 1];
                                }
                                else
                                {
                                    var neighbourCells = cell.GetNeighbours(true);
                                    foreach (var neighourCell in neighbourCells)
                                    {
                                        if (!neighourCell.IsTaken && neighourCell.ValidHexInCombat)
                                        {
                                            cell = neighourCell;
                                            break;
                                        }
                                    }
                                }
                            }

                            // The character's old cell is freed before it moves into the new one.
                            // A character that is no longer alive is moved but does not occupy the
                            // new cell.
                            CharacterClass.StageObject.Cell.SetOccupiedObject(null);
                            CharacterClass.StageObject.Cell = cell;
                            if (CharacterClass.IsAlive)
                            {
                                cell.SetOccupiedObject(CharacterClass.StageObject);
                            }
                        }
                        else
                        {
                            CharacterClass.StageObject.Cell.SetOccupiedObject(null);
                            CharacterClass.StageObject.Cell = cell;
                        }
                    }
                }
            }
 
            
                if (!endTurnEarly)
                    CharacterClass.SetAnimFloat("Speed", 100);

            potentialAOO = newPotentialAOO;

            // Once the knockdown animation has fired, the character stops moving on screen for the
            // rest of the loop.
            if (!hasTriggeredKnockDown)
            {
            while (new Vector2(transform.position.x, transform.position.y) !=
                   new Vector2(cell.gameObject.transform.position.x, cell.gameObject.transform.position.y) && (!CharacterClass.EndCurrentTurnAsap))
            {
                // The sprite faces right when the target cell is at the same or a greater x
                // position.
                var faceRight = transform.position.x <= cell.gameObject.transform.position.x;
                CharacterClass.StageObject.SetFacing(faceRight);

                // Moves at MovementSpeed times 1.25 units per second and keeps the current z. The
                // loop stops early when the turn is flagged to end as soon as possible.
                transform.position = Vector3.MoveTowards(transform.position,
                    new Vector3(cell.gameObject.transform.position.x,
                        cell.gameObject.transform.position.y, transform.position.z),
                    Time.deltaTime * MovementSpeed * 1.25f);

                yield return 0;
            }
            }

            // When the last step lands on an occupied cell and no revival is pending, the occupant
            // is pushed back to the previous step (or the start cell). A Clumsy occupant is
            // staggered. The mover loses its sprint and its remaining movement points.
            if (i == (path.Count - 1) && characterToRes == null)
            {
                //if ally and ally exists
                if (cell.Unit != null)
                {
                    Cell destination = i == 0 ? startingCell : path[i - 1];
                    cell.Unit.MoveToNewLocationGradually(destination, 0.25f);

                    if (cell.Unit.CharacterClass.HasTrait(CharacterTrait.Clumsy))
                    {
                        cell.Unit.CharacterClass.AddDebuff(new DebuffStaggered(cell.Unit.CharacterClass), false);
                    }
                    CharacterClass.PreventSprintThisTurn = true;
                    CharacterClass.StageObject.MovPointsRemaining = 0;
                    if (CharacterClass.IsAlive)
                    {
                        Cell.SetOccupiedObject(CharacterClass.StageObject);
                    }
                    CharacterClass.SetAnimFloat("Speed", 0);
                    yield return new WaitForSeconds(0.251f);
                }
            }

            // ContainsTurnEndingTrap is read before the cell events fire, while
            // DidTurnEndingTrapTrigger is read after them.
            bool hasTurnEndingTrap = cell.ContainsTurnEndingTrap;

            // Steps count toward HexesTraversedOnTurn, and cell events fire, only while the game
            // is in combat and the grid is set up.
            if (StateManager.Instance.CurrentGameState == GameState.Combat && CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
            {
                CharacterClass.HexesTraversedOnTurn++;
                EventManager.Instance.TriggerOnExitCombatCellEvent(currentCell, CharacterClass);
                EventManager.Instance.TriggerOnEnterCombatCellEvent(cell, CharacterClass);
            }

            // A triggered turn-ending trap stops the walk only on the mover's own turn. An early
            // stop from an attack of opportunity always stops it. In both cases undo is turned
            // off.
            if ((hasTurnEndingTrap && cell.DidTurnEndingTrapTrigger && isOurTurn) || endTurnEarly)
            {
                Debug.Log("Ending turn early");
                cell.DidTurnEndingTrapTrigger = false; //Last trap encountered was successful
                CharacterClass.CanUndoMovement = false; //Cant undo premature turn end
                EndTurnPrematurely = true;
                if (CharacterClass.IsGoodGuy)
                    CharacterClass.AbilityFinished();
                break;
            }
            // currentCell trails cell by one step, so on the next pass the attack-of-opportunity
            // check looks at the cell just left.
            currentCell = cell;
        }

        // Snaps to the logical Cell, which is the destination or the cell chosen after an early
        // stop, so any leftover position error is removed.
        transform.position = new Vector2(Cell.gameObject.transform.position.x, Cell.gameObject.transform.position.y);

        if (!hasTriggeredKnockDown)
        {
            CharacterClass.SetAnimFloat("Speed", 0);
        }

        // After reviving a downed character, the mover's turn is flagged to end.
        if (characterToRes != null)
        {
            CharacterClass.EndCurrentTurnAsap = true;
            characterToRes.HealSelf(1, true);
            yield return new WaitForSeconds(1.0f);
        }

        if (isOurTurn && !hasTriggeredKnockDown)
        {
            CharacterClass.SetTriggerAnim("CombatReady");
        }
        yield return new WaitForSeconds(0.15f);

        Debug.Log(CharacterClass.CharacterInfo.FirstLastName + " Finished moving");
        isMoving = false;
        Time.timeScale = 1;
        CameraAnimManager.Instance.FollowObject(null);

        // The destination is occupied only now, after the walk, and only if the character is still
        // alive.
        if (CharacterClass.IsAlive)
        {
            Cell.SetOccupiedObject(CharacterClass.StageObject);
        }
        CombatEngineTIO.Instance.CheckIfCharactersAreFlanked();

        CombatEngineTIO.Instance.SetCombatState(CombatState.CHOOSE_ACTION);

        //After movement is complete, check for injury effect trigger
        if (InjuriesManager.Instance.HandleLogic(
            new InjuryEffectEnum[] { InjuryEffectEnum.StaggerOnMove}, this.CharacterClass).Count > 0) 
        {
            CharacterClass.AddDebuff(new DebuffStaggered(CharacterClass), false);
        }

        if (UnitFinishedMoving != null)
        {
            UnitFinishedMoving(this, new EventArgs());
        }
        CharacterClass.StoppedMoving();
    }
    #endregion

    /// <summary>
    /// Marks the current cell as the turn's starting cell when combat begins, before any OnNewTurn
    /// call.
    /// </summary>
    public void StartCombat()
    {
        CellAtStartOfTurn = Cell;
    }
    #endregion
    #region AoO methods
    /// <summary>
    /// Adds, and does not clear, one entry for each neighbouring cell that holds an enemy unit. The
    /// break stops checking other units for that cell once one matches.
    /// </summary>
    public void GetNeighbordEnemies(ref List<BaseClass> enemies, Cell cell, List<Unit> enemyUnits)
    {
        List<Cell> neighbourCells = cell.GetNeighbours();
        for (int i = 0; i < neighbourCells.Count; i++)
        {
            for (int j = 0; j < enemyUnits.Count; j++)
            {
                if (enemyUnits[j].Cell == neighbourCells[i])
                {
                    enemies.Add(enemyUnits[j].CharacterClass);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Skipped when the next step is the last one and holds a good-guy unit. Otherwise each enemy
    /// in the old list that is missing from the new list, and that can attack and make attacks of
    /// opportunity, strikes in list order. Each attack is awaited before the next begins. The loop
    /// stops once the mover is knocked down.
    /// </summary>
    public IEnumerator DoAttackOfOpportunity(List<BaseClass> potentialAOO, List<BaseClass> newPotentialAOO, SpriteRenderer spriteRenderer, bool nextCellIsLast, Cell cell)
    {
        FinishedCheckingForAOO = false;
        if (!(nextCellIsLast && cell.Unit != null && cell.Unit.CharacterClass.IsGoodGuy))
        {
            if (CharacterClass.CanBeHitWithAttackOfOpportunity)
            {
                for (int j = 0; j < potentialAOO.Count; j++)
                {
                    if (!newPotentialAOO.Contains(potentialAOO[j]) && potentialAOO[j].CanAttack && potentialAOO[j].CanDoAttackOfOpportunity)
                    {
                        Debug.Log("ATTACK OF OPPORTUNITY against " + CharacterClass.CharacterInfo.FirstLastName);
                        CharacterClass.SetAnimFloat("Speed", 0);

                        // Counter Stance player won't attack ongoing enemy, but other nearby enemies can
                        // Need to make dummy so that the game think the character is still at the starting cell
                        BaseUnitStageObject oldUnit = CharacterClass.StageObject.Cell.Unit;
                        // While an attack resolves, the stage object's cell is made to point back
                        // at the mover, so the attacker still sees its target there. The old
                        // occupant is restored afterwards.
                        CharacterClass.StageObject.Cell.Unit = CharacterClass.StageObject;
                        potentialAOO[j].DoAttackOfOpportunity(CharacterClass);

                        // wait for the current attack of opportunity to finish, then do the next 
                        while (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
                        {
                            yield return null;
                        }
                        Debug.Log("Just did an AoO");

                        // Reset the cell occupied by the character to the correct cell
                        CharacterClass.StageObject.Cell.Unit = oldUnit;

                        //delay since target may not be knockedout yet
                        //which means more characters need to do AoO
                        if (!CharacterClass.IsKnockedDown)
                        {
                            yield return new WaitForSeconds(0.35f);
                        }


                        if (CharacterClass != null)
                        {
                            CharacterClass.SetAnimFloat("Speed", CharacterClass.IsGoodGuy ? 100 : 1);

                            //Cant undo movement after potentially being hit
                            CharacterClass.CanUndoMovement = false;

                            if (CharacterClass.IsKnockedDown) break;
                        }
                    }
                }
            }
        }
        FinishedCheckingForAOO = true;
    }
    #endregion

    #region Pathfinding methods

    // Check if the unit can traverse the cell.
    public virtual bool IsCellMovableTo(Cell cell)
    {
        var unit = cell.Unit;
        if (unit != null && unit.CharacterClass != null && 
            unit.CharacterClass.IsGoodGuy == CharacterClass.IsGoodGuy)
        {
            return true;
        }

        return cell.CanWeStandHere;
    }

    /// <summary>
    /// Uses the same rule as IsCellMovableTo. It is used for the cells a path may pass through,
    /// while IsCellMovableTo is used for end points.
    /// </summary>
    public virtual bool IsCellTraversable(Cell cell)
    {
        var unit = cell.Unit;
        if (unit != null && unit.CharacterClass != null &&
            unit.CharacterClass.IsGoodGuy == CharacterClass.IsGoodGuy)
        {
            return true;
        }

        return cell.CanWeStandHere;
    }

    // Check what cells the unit can reach taking into account the cost per cell on the shortest path and movement points unit has
    public List<Cell> GetAvailableDestinations(List<Cell> cells, int movementPoints)
    {
        List<Cell> allPossiblePaths = new List<Cell>();
        List<Cell> availableDestinations = cells.FindAll(c => IsCellMovableTo(c) && !(c.GetDistance(Cell) > movementPoints));

        List<Cell> reachableCells = cells.FindAll(c => IsCellTraversable(c) && !(c.GetDistance(Cell) > movementPoints));
        reachableCells.Add(Cell); // Need this so we can get the cell units start from and use it as the starting point in the graph

        foreach (Cell destinationCell in availableDestinations)
        {
            if (!destinationCell.Equals(Cell))
            {
                List<Cell> pathToCell = FindPath(reachableCells, destinationCell);
                // A path that sums to 0, such as an empty list, is rejected. Example: a path whose
                // cells cost 1 and 2 sums to 3, so it passes with 3 movement points but not with
                // 2.
                int pathCost = pathToCell.Sum(c => c.MovementCost);
                if (pathCost > 0 && pathCost <= movementPoints)
                {
                    allPossiblePaths.AddRange(pathToCell);        
                }
            }
        }
        // Every cell on an accepted path is collected, not only the end points. The list is then
        // de-duplicated and filtered to cells the unit may stop on.
        return allPossiblePaths.Distinct().ToList().FindAll(IsCellMovableTo);
    }
    /// <summary>
    /// Works like GetAvailableDestinations, but starts from any given cell. With removeStartingLoc
    /// false, the start cell itself is kept even though its path costs 0.
    /// </summary>
    public List<Cell> GetAvailableDestinationsFromCell(Cell startingLoc, List<Cell> cells, int movementPoints, bool removeStartingLoc = true)
    {
        List<Cell> allPossiblePaths = new List<Cell>();
        List<Cell> availableDestinations = cells.FindAll(c => IsCellMovableTo(c) && !(c.GetDistance(startingLoc) > movementPoints));

        List<Cell> reachableCells = cells.FindAll(c => IsCellTraversable(c) && !(c.GetDistance(startingLoc) > movementPoints));
        reachableCells.Add(startingLoc); // Need this so we can get the cell units start from and use it as the starting point in the graph

        foreach (Cell destinationCell in availableDestinations)
        {
            if (!(destinationCell.Equals(startingLoc) && removeStartingLoc))
            {
                List<Cell> pathToCell = FindPath(startingLoc, reachableCells, destinationCell);
                int pathCost = pathToCell.Sum(c => c.MovementCost);
                if ((pathCost > 0 && pathCost <= movementPoints) || destinationCell.Equals(startingLoc))
                {
                    allPossiblePaths.AddRange(pathToCell);
                }
            }
        }
        return allPossiblePaths.Distinct().ToList().FindAll(IsCellMovableTo);
    }

    // Get all enemies that are in range to attack (free of obstructions), but doesn't take into account unit's weapons. (i.e. empty hands attacking thru a wall)
    public List<Cell> GetAvailableTargets(List<Cell> cells, BaseSkill skill)
    {
        // Range uses plain hex distance from the unit's cell, so walls and other obstructions are
        // ignored.
        List<Cell> availableTargets = cells.FindAll(c => c.GetDistance(Cell) <= skill.Range && c.ValidHexInCombat);
        if (!skill.CanTargetSelf)
        {
            availableTargets.Remove(Cell);
        }

        if (!skill.CanTargetEmptyCell)
        {
            availableTargets.RemoveAll(c => c.IsTaken == false);
        }


        if (skill.CanOnlyTargetEmptyCell)
        {
            availableTargets.RemoveAll(c => c.IsTaken == true);
        }

        //if the skill is supposed to be used on an ally and the cell being targeted doesn't allow the skill to be targeted on an empty cell we need to check if we should remove some cells
        if (skill.ForUseOnAlly && !skill.CanTargetEmptyCell)
        {
            for (int i = 0; i < availableTargets.Count; i++)
            {
                var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(availableTargets[i]);
                if (unit == null || !unit.CharacterClass.IsGoodGuy)
                {
                    availableTargets.RemoveAt(i--);
                    continue;
                }
            }
        }

        //if the skill is not supposed to be used on an ally and the cell being targeted doesn't allow the skill to be targeted on an empty cell we need to check if we should remove some cells
        if (!skill.ForUseOnAlly && !skill.CanTargetEmptyCell)
        {
            for (int i = 0; i < availableTargets.Count; i++)
            {
                // Obstacle cells are never removed here. For other cells, && binds tighter than
                // ||, so a cell is removed when it has no unit, or when its unit is a good guy
                // without a CHARM debuff.
                if (!(availableTargets[i] as MyHexagon).Obstacle)
                {
                    var unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(availableTargets[i]);
                    //we are checking if unit is a good guy here because the unit could be player character stunned by chaos or something like that
                    //since it's not good but it is the only enemy alive or something.
                    if (unit == null || unit.CharacterClass.IsGoodGuy && (!unit.CharacterClass.HasDebuff(ResistType.CHARM)))
                    {
                        availableTargets.RemoveAt(i--);
                    }
                }

            }
        }

        availableTargets.RemoveAll(h => h.ForceUntargettable);

        //remove cells that don't have an empty cell behind them if the skill requires that
        if (skill.RequireEmptyCellBehind)
        {
            for (int i = 0; i < availableTargets.Count; i++)
            {
                Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(availableTargets[i]);

                //Lets just remove all non enemy targets. I don't think we want a quake effect to stop because on an empty cell
                // there is an ally
                if (unit != null && !unit.CharacterClass.IsGoodGuy)
                {
                    //get direction from user to enemy
                    HexDirection hexDirection = Hexagon.GetHexDirection(skill.Caster.StageObject.Cell, unit.Cell);
                    //see if hexagon behind enemy'
                    Cell cell = unit.Cell.GetCelInDirection(hexDirection);

                    //if hexagon behind enemy
                    if (cell == null || !cell.CanWeStandHere)
                    {
                        availableTargets.RemoveAt(i--);
                    }
                }
            }
        }


        return availableTargets;
    }
    #endregion

    #region Collision
    /// <summary>
    /// Picks side hexes at random from the attacker's line and uses the first one. It steps from
    /// the unit's cell in the direction from that hex to the unit, and uses the resulting cell as
    /// the reference for a one-cell knockback.
    /// </summary>
    public void KnockbackCharacterToTheSide(Cell attackerCell, bool onlyHexesAwayFromDestination = false, bool onlyIfNotOccupied = true)
    {
        List<MyHexagon> coups = Hexagon.GetHexToSidesRandomly(attackerCell, Cell, onlyIfNotOccupied, onlyHexesAwayFromDestination);
        if (coups.Count > 0)
        {
            IsBeingDisplaced = true;
            Cell cell = this.Cell.GetCelInDirection(Hexagon.GetHexDirection(coups[0], Cell));
            if (cell != null)
            {
                KnockbackCharacter(cell, 1);
            }
        }

    }
    /// <summary>
    /// Moves straight to the given cell with no delay and without changing facing. Nothing happens
    /// when the cell is null.
    /// </summary>
    public void KnockbackCharacterToCell( Cell cell)
    {
        if (cell != null)
        {
            IsBeingDisplaced = true;
            AttemptMoveToNewCell(cell, false, 0);
        }

    }

    /// <summary>
    /// Refused during an attack of opportunity: it returns false with no move and no interrupt.
    /// Otherwise it walks cells behind the attacker one by one and stops after the first valid
    /// taken cell. Example: 3 cells where the second is valid and taken stops after two and returns
    /// true.
    /// </summary>
    public bool KnockbackCharacter(Cell attackerCell, int numCellsToKnockback = 1)
    {
        if (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            return false;
        }
      
        IsBeingDisplaced = true;
        bool colidedWithUnit = false;

        Cell oldCell = this.Cell;
        List<Cell> cellsToMoveTo = new List<Cell>();

        for (int i = 0; i < numCellsToKnockback; i++)
        {
            Cell nextCell = oldCell.GetCellBehind(attackerCell);

            if (nextCell != null)
            {
                oldCell = nextCell;
                cellsToMoveTo.Add(nextCell);
            }

            //If the next cell is taken
            if (nextCell != null && nextCell.ValidHexInCombat && nextCell.IsTaken)
            {
                colidedWithUnit = true;
                break;
            }

        }

        //interrupt cast for characters knocked back
        List<ResistType> interruptResists = new List<ResistType>() { ResistType.TAUNT, ResistType.CHARM, ResistType.SLEEP, ResistType.FREEZE };
        // Casting is interrupted even when no cell was found to move into.
        CharacterClass.InterruptCasting(interruptResists);

        if (cellsToMoveTo.Count > 0)
        {
            StartCoroutine(_doKnockback(cellsToMoveTo));
        }

        return colidedWithUnit;    
    }

    /// <summary>
    /// Moves one cell every 0.1 seconds, so a multi-cell knockback plays as separate hops.
    /// </summary>
    private IEnumerator _doKnockback(List<Cell> cells)
    {
        IsBeingDisplaced = true;
        for (int i = 0; i < cells.Count; i++)
        {
            AttemptMoveToNewCell(cells[i], false, 0);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Refused during an attack of opportunity. Otherwise it steps up to numCellsToPull cells
    /// toward the attacker, each step in the direction from the current cell to the attacker, and
    /// moves to the last cell found. The return value stays true only if no stepped cell was both
    /// valid and free.
    /// </summary>
    public bool PullCharacter(Cell attackerCell, int numCellsToPull = 1, float delay = 0f)
    {
        if (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            return false;
        }

        IsBeingDisplaced = true;
        bool lastCellWasUnocccupied = true;
        Cell oldCell = Cell;
        for (int i = 0; i < numCellsToPull; i++)
        {
            Cell nextCell = oldCell.GetCelInDirection(Hexagon.GetHexDirection(oldCell, attackerCell));

            //If the next cell is free
            if (nextCell != null && nextCell.ValidHexInCombat && !nextCell.IsTaken)
            {
                lastCellWasUnocccupied = false;
            }
            if (nextCell != null)
            {
                oldCell = nextCell;
            }
        }

        // Spell pull interrupts target's casting
        List<ResistType> interruptResists = new List<ResistType>() { ResistType.TAUNT, ResistType.CHARM, ResistType.SLEEP,  ResistType.FREEZE};
        CharacterClass.InterruptCasting(interruptResists);

        if (oldCell != null)
        {
            AttemptMoveToNewCell(oldCell, false, delay);
        }
        return lastCellWasUnocccupied;
    }
    #endregion

    #region ***TAKEN FROM CELLGRID. NEW (AND IMPROVED) CELLGRID IS COMING***

    /// <summary>
    /// Call this method to get a path from starting cell to desired end cell. The path is not limited to movement points, it will search for the fastest way no matter how many turns it takes.
    /// </summary>
    /// <param name="cells">The cells on the grid.</param>
    /// <param name="destination">The cell that you want to search for a path to.</param>
    /// <returns>List of cells the unit needs to pass to reach its desitination.</returns>
    public List<Cell> FindPathIgnoreOtherUnits(List<Cell> cells, Cell destination)
    {
        return _pathfinder.FindPath(GetGraphEdgesIgnoreUnits(cells), Cell, destination);
    }

    private Dictionary<Cell, Dictionary<Cell, int>> GetGraphEdgesIgnoreUnits(List<Cell> cells)
    {
        Dictionary<Cell, Dictionary<Cell, int>> graph = new Dictionary<Cell, Dictionary<Cell, int>>();
        foreach (Cell cell in cells)
        {
            if ((cell.ValidHexInCombat && !cell.ForceUntargettable && (!cell.IsTaken || (cell.IsTaken && cell.Unit != null))) || cell.Equals(Cell))
            {
                graph[cell] = new Dictionary<Cell, int>();
                foreach (Cell neighbour in cell.GetNeighbours().FindAll(c => c.ValidHexInCombat && !c.ForceUntargettable && (!c.IsTaken || (c.IsTaken && c.Unit != null))))
                {
                    // Edge weights are the cost of entering the neighbour, so a path's cost counts
                    // the cells it enters.
                    graph[cell][neighbour] = neighbour.MovementCost;
                }
            }
        }
        return graph;
    }

    /// <summary>
    /// Call this method to get a path from starting cell to desired end cell. The path is not limited to movement points, it will search for the fastest way no matter how many turns it takes.
    /// </summary>
    /// <param name="cells">The cells on the grid.</param>
    /// <param name="destination">The cell that you want to search for a path to.</param>
    /// <returns>List of cells the unit needs to pass to reach its desitination.</returns>
    public List<Cell> FindPath(List<Cell> cells, Cell destination)
    {
        return _pathfinder.FindPath(GetGraphEdges(cells), Cell, destination);
    }

    /// <summary>
    /// Uses the same graph as FindPath, but the search starts from the given cell instead of the
    /// unit's current cell.
    /// </summary>
    public List<Cell> FindPath(Cell startingCell, List<Cell> cells, Cell destination)
    {
        return _pathfinder.FindPath(GetGraphEdges(cells), startingCell, destination);
    }
    #endregion

    #region A* specific methods
    /// <summary>
    /// Nodes are the traversable cells plus the unit's own cell. Edges lead only to traversable
    /// neighbours and are weighted by the cost of entering them.
    /// </summary>
    protected virtual Dictionary<Cell, Dictionary<Cell, int>> GetGraphEdges(List<Cell> cells)
    {
        var graph = new Dictionary<Cell, Dictionary<Cell, int>>();
        foreach (var cell in cells)
        {
            if (IsCellTraversable(cell) || cell.Equals(Cell))
            {
                graph[cell] = new Dictionary<Cell, int>();
                foreach (var neighbour in cell.GetNeighbours().FindAll(IsCellTraversable))
                {
                    graph[cell][neighbour] = neighbour.MovementCost;
                }
            }
        }
        return graph;
    }
    #endregion
}
