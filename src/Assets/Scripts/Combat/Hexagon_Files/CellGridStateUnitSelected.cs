using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CharacterEnums;
using UnityEngine;

/// <summary>
/// The grid state used while a unit is selected
/// </summary>
internal class CellGridStateUnitSelected : CellGridState
{
    private Unit _unit;
    public List<Cell> mCurrentTargetPath = new List<Cell>();

    private List<Cell> _pathsInRange;

    List<Cell> _pathsInRangeSprint;

    private List<Cell> _allPathsInRange;

    // This is for the stuff already marked when you enter. If you hover from path A to path B, the cells you select
    // in path B shouldn't be removed if they're in the original list of cells on state enter.
    private List<Cell> _cellsAtStartInRange;

    private List<Cell> AttackableCells = new List<Cell>();

    /// <summary>
    /// Ordered destination first: mPath[0] is the target cell and the last element is the first
    /// step away from the unit.
    /// </summary>
    public List<Cell> mPath = new List<Cell>();

    bool didWeSprint = false;

    private List<GameObject> MovementPathVisuals = new List<GameObject>();

    private Cell _unitCell;

    private bool OnlyCanMoveMode = false;

    private BaseUnitStageObject MovementPreviewGhost;

    private bool PlanningPath = false;
    private List<Cell> PlannedPath = new List<Cell>();

    private List<GameObject> aooIcons = new List<GameObject>();

    Cell CurrentCellMouseOver;
    
    bool HasExited;

    public CellGridStateUnitSelected(CellGrid cellGrid,
                                     Unit unit, bool canOnlyMove = false)
        : base(cellGrid)
    {
        _unit = unit;
        _pathsInRange = new List<Cell>();
        _pathsInRangeSprint = new List<Cell>();
        _allPathsInRange = new List<Cell>();
        // Move-only mode skips attack targets and the normal-range rebuild.
        OnlyCanMoveMode = canOnlyMove;
    }

    /// <summary>
    /// Only selectable cells on the hovered path or in attack range react. An attack takes
    /// priority, and a click during a move is ignored.
    /// </summary>
    public override void OnCellClickedReleased(Cell cell)
    {
        if (cell.Selectable)
        {
            if (mPath.Contains(cell) || AttackableCells.Contains(cell))
            {
                if (AttackableCells.Contains(cell))
                {
                    if (_unit.isMoving)
                    {
                        return;
                    }

                    // Skill 0 is treated as the basic attack here and in the range checks.
                    BaseSkill attack = _unit.CharacterClass.GetSkills()[0];
                    // The ability is queued before the state is replaced. OnStateExit only clears
                    // line-of-sight objects when nothing is queued.
                    CombatEngineTIO.Instance.SetQueuedAbility(attack);
                    _cellGrid.CellGridState = new CellGridStateWaitingForInput(_cellGrid, _unit);
                    CombatEngineTIO.Instance.CombatTargetSelected(cell);
                    FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
                }
                else
                {
                    // If we're on our own cell and we click on it then just refresh the state but return out early
                    if (mPath.Count == 0)
                    {
                        OnCellSelected(CurrentCellMouseOver);
                        return;
                    }
                    
                    if (_unit.isMoving)
                    {
                        return;
                    }
                    
                    // Check to see if we can actually move onto the target cell still, if it has a unit on it
                    if (cell.IsTaken)
                    {
                        // Moving onto a taken cell goes ahead only for an ally or a sleeping
                        // enemy. A null unit or an awake enemy drops back to waiting for input.
                        if (cell.Unit == null || (cell.Unit.CharacterClass.IsGoodGuy == false && !cell.Unit.CharacterClass.HasDebuff(ResistType.SLEEP)))
                        {
                            _cellGrid.CellGridState = new CellGridStateWaitingForInput(_cellGrid, _unit);
                            TioInputManager.Instance.SetCursor(CursorType.HAND);
                            return;
                        }
                    }
                    
                    bool canMoveNormally = _pathsInRange.Contains(cell);
                    bool canMoveWithSprint = _pathsInRangeSprint.Contains(cell);
                    if (!canMoveNormally && !canMoveWithSprint)
					{
                        _cellGrid.CellGridState = new CellGridStateWaitingForInput(_cellGrid, _unit);
                    }
					else
					{
                        // A filled destination means a swap. The swapped unit goes to mPath[1],
                        // the cell just before it, so that cell must be free.
                        if (mPath.Count > 1 && mPath[0].Unit != null)
                        {
                            if (mPath[1].IsTaken)
                                return;
                        }

						var aPath = mPath;
						// Subscribe before Move so the finish event is not missed. The callback
						// unsubscribes itself, so it runs once per move.
						_unit.UnitFinishedMoving += FinishedMovingCallback;
                        // A destination outside normal range is reachable only by sprinting, and a
                        // sprint move can never be undone.
                        if (canMoveNormally == false)
                        {
                            didWeSprint = true;
                            _unit.CharacterClass.CanUndoMovement = false;
                        }
                        else didWeSprint = false;

						// When a path is confirmed, disable all abilities so the player can't use an ability while
						// moving
						CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();

						cell.PlayClickToMove();
						_unit.Move(cell, aPath);
					}

                    TioInputManager.Instance.SetCursor(CursorType.HAND);
                }
            }
        }
    }

    /// <summary>
    /// Adds to AttackableCells without clearing it first. Targets are living enemies, sleeping
    /// allies and targettable obstacles within basic attack range, distance inclusive.
    /// </summary>
    public void _CheckForAttackableTargets()
    {
        BaseSkill basicAttack = _unit.CharacterClass.GetSkills()[0];

        if(basicAttack == null)
            Debug.LogError("_CheckForAttackableTargets basicAttack = null");

        if(_unitCell == null)
            Debug.LogError("_CheckForAttackableTargets _unitCell = null");

        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            if (enemy.StageObject.Cell != null && enemy.StageObject.Cell.GetDistance(_unitCell) <= basicAttack.Range && enemy.IsAlive)
            {
                AttackableCells.Add(enemy.StageObject.Cell);
            }
        }
        
        //Check for sleeping allies
        foreach(var ally in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            if(!ally.HasDebuff(ResistType.SLEEP))
                continue;
            
            if (ally.StageObject.Cell != null && ally.StageObject.Cell.GetDistance(_unitCell) <= basicAttack.Range)
            {
                AttackableCells.Add(ally.StageObject.Cell);
            }     
        }
        
        // Check for attackable Ruins
        foreach(var ruin in CombatEngineTIO.Instance.CombatObstacles)
        {
            if(ruin.Hex != null && ruin.IsTargettable && ruin.Hex.GetDistance(_unitCell) <= basicAttack.Range)
            {
                AttackableCells.Add(ruin.Hex);
                // Obstacles are marked here and again in the final loop.
                ruin.Hex.MarkAsAttackable();
            }
        }
        
        if(basicAttack.RequiresLineOfSight != LineOfSightType.LOS_NOT_REQUIRED)
        {
            // The list is passed by ref, so the line-of-sight pass can drop or replace entries
            // before they are marked.
            CombatEngineTIO.Instance.CalculateLineOfSight(basicAttack, ref AttackableCells);
        }
        else
            CombatEngineTIO.Instance.ClearLineOfSightObjects(true);

        for (int index = 0; index < AttackableCells.Count; index++)
        {
            AttackableCells[index].MarkAsAttackable();
        }
    }

    /// <summary>
    /// Runs once per confirmed move. A sprint ends the turn unless combat is waiting or it is no
    /// longer this unit's turn. A normal move ends it on MovingEndsTurn or EndCurrentTurnAsap.
    /// Otherwise a new selected state is built.
    /// </summary>
    private void FinishedMovingCallback(object sender, EventArgs e)
    {
        _unit.UnitFinishedMoving -= FinishedMovingCallback;

        // I'm adding this here because caching was being done to the combat engine m_AttackedCharacter when the unit would attack a target,
        // when you would undo a move all my HasBeenAttacked checks were failing on the character class because they did occur
        CombatEngineTIO.Instance.MovedCharacter(_unit.CharacterClass);

        if (didWeSprint)
        {
            // In the sprint branch every returned effect adds damage, and MovingEndsTurn is not
            // checked.
            var injuriesToTest =
                InjuriesManager.Instance.HandleLogic(new[]
                {
                    InjuryEffectEnum.SprintingTakesDamage,
                    InjuryEffectEnum.MovingTakesDamage
                },
                _unit.CharacterClass);

            float dmgAmount = 0;

            // Loop through and add together the values, put into separate loops because stacking or not should
            // depend on the type and not fall back on the setting of the other effect
            for (int index = 0; index < injuriesToTest.Count; index++)
            {
                dmgAmount += injuriesToTest[index].InjuryEffect.Amount;
            }

            if (dmgAmount > 0)
            {
                // Damage has no source and uses CRUSHING. It is applied only when the sum is
                // positive.
                _unit.CharacterClass.TakeDamage(null, ResistType.CRUSHING, dmgAmount, null, false);
            }

            if (CombatEngineTIO.Instance.IsCombatWaiting == false)
            {
                if(_unit.CharacterClass == CombatEngineTIO.Instance.GetCurrentCharactersTurn())
                    CombatEngineTIO.Instance.GoToNextTurn(_unit.CharacterClass);
            }
        }
        else
        {
            var injuriesToTest =
                InjuriesManager.Instance.HandleLogic(new[]
                {
                    InjuryEffectEnum.MovingTakesDamage,
                    InjuryEffectEnum.MovingEndsTurn
                },
                _unit.CharacterClass);

            float dmgAmount = 0;
            bool endTurnTriggered = false;

            // Loop through and add together the values, put into separate loops because stacking or not should
            // depend on the type and not fall back on the setting of the other effect
            for (int index = 0; index < injuriesToTest.Count; index++)
            {
                // MovingEndsTurn adds no damage, and every other returned effect adds its Amount.
                if (injuriesToTest[index].InjuryEffect.TypeEnum == InjuryEffectEnum.MovingEndsTurn)
                    endTurnTriggered = true;
                else
                    dmgAmount += injuriesToTest[index].InjuryEffect.Amount;
            }

            if (dmgAmount > 0)
            {
                _unit.CharacterClass.TakeDamage(null, ResistType.CRUSHING, dmgAmount, null, false);
            }

            if (endTurnTriggered || _unit.CharacterClass.EndCurrentTurnAsap)
            {
                CombatEngineTIO.Instance.GoToNextTurn(_unit.CharacterClass);
            }
            else
            {
                SkillbarUI skillbarUI = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillbarUI.SetCurrentlySelectedCharacter(_unit.CharacterClass);
                // A fresh instance recomputes ranges and targets from the unit's new cell.
                _cellGrid.CellGridState = new CellGridStateUnitSelected(_cellGrid, _unit);
            }
        }
    }

    public override void OnUnitClicked(Unit unit)
    {
    }

    /// <summary>
    /// Repaints ranges and clears mPath only while the unit is not moving, so a move in progress
    /// keeps its path. The ghost is hidden either way.
    /// </summary>
    public override void OnCellDeselected(Cell cell)
    {
        CombatEngineTIO.Instance.ClearLineOfSightObjects(true);
        DestroyMovementPathVisuals();

        foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
            enemy.UpdateDamagePreview(0);

        // Check here to see if we have injuries that will end our turn after movement, this will switch
        // the move tiles to yellow instead of blue if they do have those injuries
        bool endsMysTurn = InjuriesManager.Instance.HandleLogic(new[] { InjuryEffectEnum.MovingEndsTurn }, _unit.CharacterClass)
                                 .Find(d => d.InjuryEffect.TypeEnum == InjuryEffectEnum.MovingEndsTurn) != null;

        if (_unit.isMoving == false)
        {
            mPath = new List<Cell>();

            foreach (Cell item in _pathsInRange)
            {
                // MovingEndsTurn paints the normal range in the sprint colour, matching
                // _UpdatePathsInRange.
                if (endsMysTurn)
                    item.MarkAsReachableWithSprint(false);
                else
                    item.MarkAsReachable(false);
            }

            foreach (Cell item in _pathsInRangeSprint)
                item.MarkAsReachableWithSprint(false);

            foreach (Cell item in mCurrentTargetPath)
            {
                if(item.IsTaken)
                    item.MarkAsObstructed();
            }

            if (AttackableCells.Contains(cell))
                cell.MarkAsAttackable();
            
            TioInputManager.Instance.SetCursor(CursorType.HAND);
        }

        if (MovementPreviewGhost != null)
            MovementPreviewGhost.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the hover preview for one cell: attack marking, path, arrows, ghost, swap cursor and
    /// AoO icons. The chosen path ends up in mPath, which the click handler moves along.
    /// </summary>
    public override void OnCellSelected(Cell cell)
    {
        CurrentCellMouseOver = cell;

        if (cell == _unitCell)
        {
            PlannedPath = new List<Cell>();
        }

        // Attack marking and the movement preview can both run for the same cell.
        if (AttackableCells.Contains(cell))
        {
            cell.MarkAsAttackableTarget();

            TioInputManager.Instance.SetCursor(CursorType.ATTACK);
            BaseSkill basicAttack = _unit.CharacterClass.GetSkills()[0];
            basicAttack.ShowDamagePreview(cell);

            // Don't do this on allies, the "target details" will carry over from the skillbar otherwise
            if (cell.Unit != null && cell.Unit.CharacterClass.IsGoodGuy == false)
                CombatEngineTIO.Instance.UpdateTargetDetailsUI(_unit.CharacterClass, new List<BaseClass>() { cell.Unit.CharacterClass }, basicAttack);
        }

        if (_unit.isMoving == false && StateManager.Instance.CurrentGameState == GameState.Combat)
        {
            // Icons and the tracked path are cleared before the range check, so hovering outside
            // the starting range leaves no stale AoO icons.
            DestroyAooIcons();
            mCurrentTargetPath = new List<Cell>();

            List<Cell> aooCheckCells = new List<Cell>();
            List<Cell> path = new List<Cell>();

            // Only mark the blue tiles for movement/sprint if we're hovering over one, not AoE on the tile
            if (!_cellsAtStartInRange.Contains(cell))
                return;

            if (PlanningPath)
            {
                // The search finds the oldest entry for the cell, so hovering back over a planned
                // cell trims the plan to just before that cell was added, and it is re-added
                // below. Example: plan [D, C, B] with D newest, hover C. Index 1 is found, D and C
                // are removed, leaving [B], then C goes back to the front.
                for (int i = PlannedPath.Count - 1; i >= 0; i--)
                {
                    if (PlannedPath[i] == cell)
                    {
                        PlannedPath.RemoveRange(0, i + 1);
                        break;
                    }
                }

                // The plan grows only while it is shorter than movement plus the unrounded sprint
                // value. Each new cell must touch the current head, and an empty plan takes any
                // hovered cell.
                if (PlannedPath.Count < _unit.CharacterClass.GetSubStat(CharacterSubStats.SPRINT).CalculatedValue + _unit.CharacterClass.MovementPoints)
                {
                    bool isValid = PlannedPath.Count == 0 || PlannedPath[0].GetNeighbours().Contains(cell);

                    if (isValid)
                    {
                        PlannedPath.Insert(0, cell);
                    }
                }

                path = new List<Cell>(PlannedPath);

                // Movement is spent first and the overflow comes out of sprint. Example: 4
                // movement, 3 sprint and a 5-cell plan leave -1 movement, so sprint drops to 2 and
                // movement to 0.
                int sprint = Utility.RoundToInt(_unit.CharacterClass.GetSubStat(CharacterSubStats.SPRINT).CalculatedValue);
                int move = _unit.CharacterClass.MovementPoints;
                move -= path.Count;

                if (move < 0)
                {
                    sprint += move;
                    move = 0;
                }

                // Ranges are redrawn from the hovered cell with the points that remain, showing
                // how far the plan can still reach.
                _UpdatePathsInRange(cell, sprint, move, true);
            }
            else
                path = _unit.FindPath(_cellGrid.Cells, cell);
            
            if (path.Count > 0)
            {
                if (_unit.CharacterClass.CanBeHitWithAttackOfOpportunity)
                {
                    aooCheckCells = CheckForAttackOfOpportunity(path, CombatEngineTIO.Instance.GetEnemies());

                    // Perhaps find the shortest path too since sometimes there'll be a lon path that is shorter - we will find the shortest path
                    // and use that one instead (since recent add with new pathfinding)
                    if (aooCheckCells.Count > 0 && !PlanningPath)
                    {
                        // AoO cells are marked invalid only for this FindPath call, so it routes
                        // around them, then restored. Anything that returned between the two loops
                        // would leave them blocked.
                        for (int aooIndex = 0; aooIndex < aooCheckCells.Count; aooIndex++)
                        {
                            aooCheckCells[aooIndex].ValidHexInCombat = false;
                        }

                        var shortestPath = _unit.FindPath(_cellGrid.Cells, cell);

                        for (int aooIndex = 0; aooIndex < aooCheckCells.Count; aooIndex++)
                        {
                            aooCheckCells[aooIndex].ValidHexInCombat = true;
                        }

                        // The alternative is taken only if it has the same length and triggers
                        // fewer attacks.
                        if (path.Count == shortestPath.Count)
                        {
                            var shortPathCheck = CheckForAttackOfOpportunity(shortestPath, CombatEngineTIO.Instance.GetEnemies());
                            if(shortPathCheck.Count < aooCheckCells.Count)
                            {
                                path = shortestPath;
                                aooCheckCells = shortPathCheck;
                            }
                        }
                    }

                    if (path.Count > 0 && !PlanningPath)
                    {
                        // Second attempt: avoid both the grid's cells to avoid and the AoO cells,
                        // using the same temporary marking and restore.
                        var cellsToAvoid = CombatEngineTIO.Instance.CellGrid.CellsToAvoid;

                        if (cellsToAvoid.Count > 0)
                        {
                            foreach (Cell c in cellsToAvoid)
                            {
                                c.ValidHexInCombat = false;
                            }

                            if (aooCheckCells.Count > 0)
                            {
                                for (int aooIndex = 0; aooIndex < aooCheckCells.Count; aooIndex++)
                                {
                                    aooCheckCells[aooIndex].ValidHexInCombat = false;
                                }
                            }

                            var shortestPath = _unit.FindPath(_cellGrid.Cells, cell);

                            if (aooCheckCells.Count > 0)
                            {
                                for (int aooIndex = 0; aooIndex < aooCheckCells.Count; aooIndex++)
                                {
                                    aooCheckCells[aooIndex].ValidHexInCombat = true;
                                }
                            }

                            foreach (Cell c in cellsToAvoid)
                            {
                                c.ValidHexInCombat = true;
                            }

                            // First up just go with a very similar way of getting the move/sprint amounts, i think i did it like this above for both of the playerstates
                            int maxRange = _pathsInRange.Contains(cell) ?
                                                             _unit.CharacterClass.MovementPoints : Utility.RoundToInt(_unit.CharacterClass.GetSubStat(CharacterSubStats.SPRINT).CalculatedValue) + 
                                                             Utility.RoundToInt(_unit.CharacterClass.MovementPoints);
                            
                            // The cap is movement points when the hovered cell is in normal range,
                            // otherwise sprint plus movement, e.g. 4 and 3 give 7. A detour within
                            // the cap replaces the path if it triggers no more attacks, so ties go
                            // to the detour.
                            if (shortestPath.Count > 0 && shortestPath.Count <= maxRange)
                            {
                                var nearbyEnemiesShortestPath = CheckForAttackOfOpportunity(shortestPath, CombatEngineTIO.Instance.GetEnemies());
                                if (nearbyEnemiesShortestPath.Count <= aooCheckCells.Count)
                                {
                                    path = shortestPath;
                                    aooCheckCells = nearbyEnemiesShortestPath;
                                }
                            }
                        }
                    }

                    if (PlanningPath)
                    {
                        TioInputManager.Instance.SetCursor(CursorType.DRAW_PATH);
                    }
                    else
                    {
                        TioInputManager.Instance.SetCursor(CursorType.MOVE);
                    }
                }
            }

            if (path.Count > 0)
            {
                // Check here to see if we have injuries that will end our turn after movement, this will switch
                // the move tiles to yellow instead of blue if they do have those injuries
                bool endsMysTurn = InjuriesManager.Instance.HandleLogic(new[] { InjuryEffectEnum.MovingEndsTurn }, _unit.CharacterClass)
                                 .Find(d => d.InjuryEffect.TypeEnum == InjuryEffectEnum.MovingEndsTurn) != null;

                // Only mark the cells within normal movement green if the player has the appropriate move points, otherwise we don't know yet if the sprint will work.
                if (_pathsInRange.Contains(path[0]) && !endsMysTurn)
                    path[0].MarkMoveTarget();
                else
                    path[0].MarkAsSprintTarget();

                // Arrows are laid from the unit's cell toward the destination. Each arrow and dot
                // sits on the cell being left, and the arrow points at the next cell.
                CellGrid grid = CombatEngineTIO.Instance.CellGrid;
                // Marks all the arrows for the movement path
                for (int index = path.Count - 1; index >= 0; index--)
                {
                    Cell cell1 = path[index];
                    Cell cell2 = index == path.Count - 1 ? _unitCell : path[index + 1];
                    HexDirection direction = Hexagon.GetHexDirection(cell2, cell1);

                    // Place an arrow on the hex pointing in the direction of travel
                    GameObject legBlock = GameObject.Instantiate(grid.MovePathPrefab, Vector3.zero, Quaternion.identity);
                    legBlock.transform.SetParent(grid.transform.parent);
                    legBlock.transform.position = cell2.transform.position;

                    for (int childIndex = 0; childIndex < legBlock.transform.childCount; childIndex++)
                    {
                        // Only the child whose index equals the HexDirection value is shown, so
                        // the prefab's children must follow the enum's order.
                        legBlock.transform.GetChild(childIndex).gameObject.SetActive(childIndex == (int)direction);
                    }

                    // Also need to put a "dot" on the hex we're moving from. This will indicate which way we've come
                    GameObject movePathDot = GameObject.Instantiate(grid.MovePathDotPrefab, Vector3.zero, Quaternion.identity);
                    movePathDot.transform.SetParent(grid.transform.parent);
                    movePathDot.transform.position = cell2.transform.position;

                    MovementPathVisuals.Add(movePathDot);
                    MovementPathVisuals.Add(legBlock);
                }

                // Final dot for the destination itself
                GameObject dotSelected = GameObject.Instantiate(grid.MovePathDotPrefab, Vector3.zero, Quaternion.identity);
                dotSelected.transform.SetParent(grid.transform.parent);
                dotSelected.transform.position = path[0].transform.position;
                MovementPathVisuals.Add(dotSelected);


                if (MovementPreviewGhost != null)
                {
                    // If we're hovering over an un-occupied hex, show the ghost preview
                    if (cell.Unit == null)
                    {
                        MovementPreviewGhost.gameObject.SetActive(true);

                        MovementPreviewGhost.CharacterSprite.color = new Color(MovementPreviewGhost.CharacterSprite.color.r, MovementPreviewGhost.CharacterSprite.color.g, MovementPreviewGhost.CharacterSprite.color.b, .5f);
                        MovementPreviewGhost.transform.position = path[0].transform.position;
                        MovementPreviewGhost.SetFacing(MovementPreviewGhost.transform.position.x > _unit.transform.position.x);
                    }
                }

                if(cell.Unit != null && cell.Unit.CharacterClass.IsGoodGuy)
                {
                    // The swapped ally moves to the cell before the destination, or to the unit's
                    // own cell when the ally is adjacent.
                    Cell destinationCell = path.Count > 1 ? path[1] : _unit.Cell;

                    // swap invalid
                    if ((destinationCell.Unit != null && destinationCell.Unit != _unit) || 
                        cell.Unit.CharacterClass.CanBeSwappedOutOfPosition == false)
                    {
                        // Emptying the path also empties mPath below, so clicking this cell does
                        // nothing.
                        TioInputManager.Instance.SetCursor(CursorType.SWAP_INVALID); // no way of moving here with a swap
                        aooCheckCells = new List<Cell>();
                        path = new List<Cell>();
                    }
                    else if(cell.Unit.CharacterClass.IsKnockedDown == true)
                    {
                        // If it is a knocked down player we'll also pick them up, instead of just swap them
                        TioInputManager.Instance.SetCursor(CursorType.PICKUP);
                    }
                    else
                    {
                        // Cancel the "AoO check" of the unit that we'll be swapping
                        aooCheckCells.Remove(destinationCell);

                        TioInputManager.Instance.SetCursor(CursorType.SWAP);

                        CombatEngineTIO.Instance.CellGrid.ShowPushPullArrow(cell, destinationCell, cell, false);
                    }
                }
            }

            foreach (Cell aooCell in aooCheckCells)
            {
                // I couldn't get this to work until I gave all the enemies a sortingorder in the unitstageobject,
                // by default they've always been zero up until now
                GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/HexPrefabs/AttackofOpportunity.prefab"),
                                                      Vector3.zero,
                                                      Quaternion.identity);
                
                go.transform.SetParent(aooCell.transform, false);
                aooIcons.Add(go);
            }

            if (aooCheckCells.Count > 0)
            {
                _unit.CharacterClass.StageObject.ShowFriendlyFireWarning();
            }

            mPath = path;

            // Cells outside normal range and cells outside sprint range are collected so
            // OnCellDeselected can re-mark the taken ones. A cell outside both is added twice.
            foreach(Cell pathCell in path.Except(_pathsInRange))
                mCurrentTargetPath.Add(pathCell);

            foreach(Cell sprintPathCell in path.Except(_pathsInRangeSprint))
                mCurrentTargetPath.Add(sprintPathCell);
        }
    }

    void DestroyMovementPathVisuals()
    {
        // GameObject.Destroy is deferred to the end of the frame, but the list is emptied at once.
        while (MovementPathVisuals.Count > 0)
        {
            GameObject.Destroy(MovementPathVisuals[0]);
            MovementPathVisuals.RemoveAt(0);
        }

        MovementPathVisuals = new List<GameObject>();
    }

    /// <summary>
    /// Returns the cells where the move leaves an enemy's reach, one entry per enemy left behind. A
    /// cell can appear more than once, and the count is the number of attacks of opportunity.
    /// Example: the unit starts next to enemy E, steps to B, still next to E, then to C, which is
    /// not. B is returned once, as the cell left when E's reach ends.
    /// </summary>
    private List<Cell> CheckForAttackOfOpportunity(List<Cell> path, IList<BaseEnemy> enemyUnits)
    {
        List<Cell> cells = new List<Cell>();

        List<BaseClass> unitsAOO = new List<BaseClass>();

        // Paths are stored destination first. A reversed copy walks them from the unit outward and
        // leaves the caller's list unchanged.
        path = new List<Cell>(path);
        path.Reverse();

        Cell pathCell = null;

        // If starting cell is next to enemy then indicate that (I have to also check the last but one cell against, because if there is an enemy
        // in the last cell then the path is actually holistically shorter than the ones that arent (since you dont get hit for it)
        List<Cell> neighbours = _unit.Cell.GetNeighbours();
        for (int neighbourIndex = 0; neighbourIndex < neighbours.Count; neighbourIndex++)
        {
            for (int enemyIndex = 0; enemyIndex < enemyUnits.Count; enemyIndex++)
            {
                if (enemyUnits[enemyIndex].CanAttack
                    && enemyUnits[enemyIndex].CanDoAttackOfOpportunity
                    && enemyUnits[enemyIndex].StageObject.CharacterUnit.Cell == neighbours[neighbourIndex])
                {
                    pathCell = _unit.Cell;
                    unitsAOO.Add(enemyUnits[enemyIndex]);
                    break;
                }
            }
        }

        for (int pathIndex = 0; pathIndex < path.Count; pathIndex++)
        {
            Cell movementCell = path[pathIndex];

            // A friendly unit on the destination means a swap, so that last step is not checked
            // for attacks.
            if (pathIndex == path.Count - 1 && movementCell.Unit != null)
            {
                if (movementCell.Unit.CharacterClass.IsGoodGuy)
                {
                    break;
                }
            }

            List<BaseClass> neighbouringUnits = new List<BaseClass>();

            neighbours = movementCell.GetNeighbours();
            for (int neighbourIndex = 0; neighbourIndex < neighbours.Count; neighbourIndex++)
            {
                for (int enemyIndex = 0; enemyIndex < enemyUnits.Count; enemyIndex++)
                {
                    if (enemyUnits[enemyIndex].CanAttack
                        && enemyUnits[enemyIndex].CanDoAttackOfOpportunity
                        && enemyUnits[enemyIndex].StageObject.CharacterUnit.Cell == neighbours[neighbourIndex])
                    {
                        
                        neighbouringUnits.Add(enemyUnits[enemyIndex]);
                        break;
                    }
                }
            }

            // Each enemy adjacent to the previous cell but not to this one costs one attack,
            // charged to the previous cell.
            for (int aooIndex = 0; aooIndex < unitsAOO.Count; aooIndex++)
            {
                if (!neighbouringUnits.Contains(unitsAOO[aooIndex]))
                {
                    cells.Add(pathCell);
                }
            }

            pathCell = movementCell;
            unitsAOO = neighbouringUnits;
        }

        return cells;
    }

    public void StartPlanningPath()
    {
        PlanningPath = true;
        // PlannedPath and mPath become the same list object here, so the plan starts from the
        // hovered path.
        PlannedPath = mPath;
    }

    public void EndPlanningPath()
    {
        PlanningPath = false;
        PlannedPath = new List<Cell>();
        DestroyMovementPathVisuals();

        mPath = new List<Cell>();

        int sprintPoints = Utility.RoundToInt(_unit.CharacterClass.GetSubStat(CharacterSubStats.SPRINT).CalculatedValue);
        int movePoints = Utility.RoundToInt(_unit.CharacterClass.MovementPoints);

        // Ranges go back to the unit's own cell with full points. Replaying the hover then redraws
        // the normal path.
        _UpdatePathsInRange(_unitCell, sprintPoints, movePoints);
        OnCellSelected(CurrentCellMouseOver);
    }

    public void DestroyAooIcons()
    {
        _unit.CharacterClass.StageObject.ShowingFriendlyFireWarning = false;

        for (int i = 0; i < aooIcons.Count; i++)
        {
            GameObject.Destroy(aooIcons[i]);
        }

        aooIcons = new List<GameObject>();
    }

    public override void OnStateEnter()
    {
        base.OnStateEnter();

        DestroyMovementPathVisuals();

        CombatEngineTIO.Instance.TurnOrderUI.DestroyChannelPreview();

        if (MovementPreviewGhost != null)
            GameObject.Destroy(MovementPreviewGhost.gameObject);

        setupLogic();
    }

    /// <summary>
    /// Runs on state entry and again on RefreshCellStates, so the ghost is created only when the
    /// field is null.
    /// </summary>
    private void setupLogic()
    {
        // Disable the info bar if we have one up
        CombatEngineTIO.Instance.SkillBarUiObject.UpdateInfoBar(InfoBarDetailEnum.None);

        // If this is the first time, create the movement ghost
        if (MovementPreviewGhost == null)
        {
            // We load the character for the ghost preview
            MovementPreviewGhost = GameObject.Instantiate(Loader.Instance.LoadAsset(_unit.CharacterClass.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity).GetComponent<BaseUnitStageObject>();
            MovementPreviewGhost.transform.SetParent(GameObject.FindGameObjectWithTag("DungeonFloor").transform);
            MovementPreviewGhost.SetCharacterClassObject(_unit.CharacterClass);
            MovementPreviewGhost.SetStageObject(MovementPreviewGhost.gameObject);
            MovementPreviewGhost.GetAnimator().enabled = false;

            if (_unit.CharacterClass.HasAlternativePalettes)
            {            
                MovementPreviewGhost.PaletteSwapper?.UpdatePalette(_unit.CharacterClass.CurrentSkinPaletteIndex, _unit.CharacterClass.CurrentOutfitPaletteIndex, _unit.CharacterClass.CurrentHairPaletteIndex);
            }

            MovementPreviewGhost.CharacterSprite.color = new Color(MovementPreviewGhost.CharacterSprite.color.r, MovementPreviewGhost.CharacterSprite.color.g, MovementPreviewGhost.CharacterSprite.color.b, .5f);
            MovementPreviewGhost.DisableCollision();
            MovementPreviewGhost.gameObject.SetActive(false);
        }

        _unit.OnUnitSelected();

        // _unitCell must be set before the range and attack checks, which both measure from it.
        _unitCell = _unit.Cell;
        _unitCell.MarkAsCurrentTurn(_unit.CharacterClass.IsGoodGuy, true);

        int sprintPoints = Utility.RoundToInt(_unit.CharacterClass.GetSubStat(CharacterSubStats.SPRINT).CalculatedValue);
        int movePoints = _unit.CharacterClass.MovementPoints;

        _UpdatePathsInRange(_unitCell, sprintPoints, movePoints);

        if (OnlyCanMoveMode == false)
        {
            _CheckForAttackableTargets();
        }

        DestroyAooIcons();

        // This is so previous queued attacks wont still be selected further down the skillbar
        var turnCharacterSkills = CombatEngineTIO.Instance.GetCurrentCharactersTurn().GetSkills();
        // FirstOrDefault yields null when the turn character has no MoveSkill.
        CombatEngineTIO.Instance.SkillBarUiObject.ShowSelection(turnCharacterSkills.FirstOrDefault(s => s is MoveSkill));

        // Cache the movement/sprint paths we have - so we can remove the highlights for the "other" cells as we hover over ones that are in this set
        _cellsAtStartInRange = new List<Cell>(_allPathsInRange);
        
        // Re-enable the cell colliders a frame later so the cell under the mouse gets picked up again
        SystemsManager.Instance.StartChildCoroutine(RecheckCellsForMouseOver());
        
        // After OnStateExit the state no longer cleans up, so a ghost made by a later refresh is
        // destroyed at once.
        if (HasExited && MovementPreviewGhost != null)
            GameObject.Destroy(MovementPreviewGhost.gameObject);

        OnStateEnterPost();
    }

    /// <summary>
    /// Rebuilds the normal and sprint range lists and repaints every cell. Injury or CanStillMove
    /// can zero both point values here.
    /// </summary>
    void _UpdatePathsInRange(Cell startingCell, int sprintPoints, int movePoints, bool isPlanningPath = false)
    {
        // Loop through the injuries and see if we can still move, only check this once per turn because we
        // can still get debuffs half way through a movement cancel these calls - it could mean "you wont" be able to move later or that you will
        var injuriesToTest = InjuriesManager.Instance.HandleLogic(new[] { InjuryEffectEnum.UnableToSprint, 
                                                                            InjuryEffectEnum.DisableMovementChance,
                                                                            InjuryEffectEnum.MovingEndsTurn }, _unit.CharacterClass);

        // If we have the "MovingEndsTurn" injury, recolour the tiles to yellow instead of blue
        bool endsMysTurn = false;

        foreach (var injury in injuriesToTest)
        {
            switch (injury.InjuryEffect.TypeEnum)
            {
                // Range(0, 100) gives 0 to 99, and the roll passes when at or below the rounded
                // percentage. Example: Amount 0.25 passes on 0 to 25, 26 rolls in 100. It rolls
                // only while the move can still be undone, and DoInjuryMovementChecks is cleared
                // afterwards, so rebuilt states skip the roll.
                case InjuryEffectEnum.DisableMovementChance:

                    // We only want to do the check once per turn, but the unit state does get recreated and would update on movement
                    if (_unit.CharacterClass.DoInjuryMovementChecks)
                    {
                        // We can't undo if we're already moving
                        if (_unit.CharacterClass.CanUndoMovement &&
                            UnityEngine.Random.Range(0, 100) <= Mathf.RoundToInt(injury.InjuryEffect.Amount * 100))
                        {
                            _unit.CharacterClass.AddStatusText("Unable to move from injury");
                            movePoints = 0;
                            sprintPoints = 0;

                            // We can't undo our move if we can't move at all
                            _unit.CharacterClass.CanUndoMovement = false;
                        }

                        _unit.CharacterClass.DoInjuryMovementChecks = false;
                    }

                    break;

                case InjuryEffectEnum.MovingEndsTurn:
                    endsMysTurn = true;
                    break;
            }
        }

        // If we can no longer move at all, take away sprint points and move points
        if (_unit.CanStillMove == false)
        {
            sprintPoints = 0;
            movePoints = 0;
        }

        // The first bool is to check whether the units should be able to move normally in general.
        // The second bool is to determine whether to ignore cells that are obstructed in the sprint
        // zone - we're calculating planned paths here.
        bool testNormalMove = true;
        bool obstructionStopsPath = true;

        // If we're planning the path, we need to remove some checks and allow passage through enemies even though
        // the path cannot be accepted normally (in CombatEngineTIO)
        if (isPlanningPath)
        {
            // While planning, obstructions do not end the sprint search. Normal-move testing is
            // turned off while the plan still fits in movement points.
            obstructionStopsPath = false;

            if(_unit.CharacterClass.MovementPoints - PlannedPath.Count >= 0)
            {
                testNormalMove = false;
            }
        }

        // In move-only mode the normal range is not rebuilt. A fresh state keeps the empty list
        // from the constructor, so every reachable cell counts as sprint.
        if (OnlyCanMoveMode == false)
        {
            _pathsInRange = _unit.GetAvailableDestinationsFromCell(startingCell, _cellGrid.Cells, movePoints, testNormalMove);
        }

        _pathsInRangeSprint = _unit.GetAvailableDestinationsFromCell(startingCell, _cellGrid.Cells, movePoints + sprintPoints, obstructionStopsPath);
        // Except is lazy and is evaluated in the loop below, against the normal range computed
        // above. It includes sprint cells, so the sprint highlight must be drawn after that loop.
        IEnumerable<Cell> erroneousCells = _cellGrid.Cells.Except(_pathsInRange);
        // The sprint list drops normal-range cells so the two lists never overlap.
        // _allPathsInRange is their union.
        _pathsInRangeSprint = _pathsInRangeSprint.Except(_pathsInRange).ToList();

        _allPathsInRange = new List<Cell>();
        _allPathsInRange.AddRange(_pathsInRange);
        _allPathsInRange.AddRange(_pathsInRangeSprint);

        // Remove move/sprint colouring from tiles that aren't in a valid range
        foreach (Cell cell in erroneousCells)
        {
            if (cell.IsTaken)
            {
                // The unit's own cell is taken but keeps its current-turn marking.
                if (cell != _unitCell)
                {
                    cell.MarkAsObstructed();
                }
            }
            else
                cell.MarkAsOutOfRange();
        }

        // Highlight cells
        foreach (Cell cell in _pathsInRange)
        {
            if (endsMysTurn)
                cell.MarkAsReachableWithSprint(true);
            else
                cell.MarkAsReachable(true);
        }

        foreach (Cell cell in _pathsInRangeSprint)
        {
            cell.MarkAsReachableWithSprint(true);
        }
    }

    /// <summary>
    /// This state is created with new, so the coroutine runs on SystemsManager. yield return null
    /// waits one frame.
    /// </summary>
    IEnumerator RecheckCellsForMouseOver()
    {
        foreach (Cell cell in _pathsInRange)
        {
            cell.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
        }

        foreach (Cell cell in _pathsInRangeSprint)
        {
            cell.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
        }

        yield return null;

        foreach (Cell cell in _pathsInRange)
        {
            cell.gameObject.GetComponent<PolygonCollider2D>().enabled = true;
        }

        foreach (Cell cell in _pathsInRangeSprint)
        {
            cell.gameObject.GetComponent<PolygonCollider2D>().enabled = true;
        }
    }

    public override void OnStateExit()
    {
        foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
            enemy.UpdateDamagePreview(0);

        PlanningPath = false;
        PlannedPath = new List<Cell>();

        // Lets a later setupLogic call destroy the ghost it creates.
        HasExited = true;

        if (MovementPreviewGhost != null)
            GameObject.Destroy(MovementPreviewGhost.gameObject);

        // While an ability is queued the line-of-sight objects stay.
        if (CombatEngineTIO.Instance.QueuedAbility == null)
        {
            CombatEngineTIO.Instance.ClearLineOfSightObjects(false);
        }

        DestroyMovementPathVisuals();
        DestroyAooIcons();

        _unit.OnUnitDeselected();

        // Unmark any possibly marked tiles
        try
        {
            foreach (Cell item in _cellGrid.Cells)
            {
                item.UnMark();
            }
        }
        catch (Exception)
        {
        }

        TioInputManager.Instance.SetCursor(CursorType.HAND);
        CombatEngineTIO.Instance.SkillBarUiObject.HideSelection();
    }

    public override void RefreshCellStates()
    {
        setupLogic();
    }
}
