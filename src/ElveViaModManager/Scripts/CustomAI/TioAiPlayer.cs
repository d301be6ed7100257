/*
 * Runs one AI-controlled enemy's combat turn as a Unity coroutine. Play switches the grid into the
 * AI turn state and starts the coroutine. The coroutine gathers reachable cells, filters hated
 * party members, scores every target, skill and cell combination with line-of-sight checks, then
 * picks a destination that avoids leaving opponents' reach. Movement is asynchronous: the
 * coroutine sets mWaitForMovement, subscribes OnFinishedMoving to the unit's finish event and
 * polls until that handler clears the flag or a time limit passes, then uses the chosen skill or
 * ends the turn through AbilityFinished. The shared hasLineOfSight field carries each
 * DoAiLineOfSightCheck result back to the caller, and the static helpers return position scores
 * for knockback, charge and arc skills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The instance fields are per-turn state: Play resets the flags and attack-of-opportunity marks,
/// and the coroutine rebuilds allCells before reading any of them.
/// </summary>
public class TioAiPlayer : Player
{
    /// <summary>
    /// Result of DoAiLineOfSightCheck; PARTIAL keeps a candidate cell but multiplies its usefulness
    /// by 0.3, and BLOCKED drops the cell from scoring.
    /// </summary>
    public enum AI_LINE_OF_SIGHT
    {
        CLEAR,
        PARTIAL,
        BLOCKED,
    }

    public static bool DEBUG_PICK_ACTION_ON = false;
    /// <summary>
    /// Seconds of accumulated frame time the coroutine keeps polling for a move to finish before it
    /// gives up; the coroutine sets it back to 8 at the start and end of each turn, so a value
    /// written elsewhere lasts only until then.
    /// </summary>
    public static float HACK_ABORT_WALK_TIME = 8f; // this var is used to wait for a specific period.
    private CellGrid _cellGrid;
    private System.Random _rnd;
    /// <summary>
    /// Set when a Move is started and cleared by OnFinishedMoving; the coroutine spins on it after
    /// issuing the move.
    /// </summary>
    private bool mWaitForMovement = false;
    private bool mSkipTurn = false;
    /// <summary>
    /// Written by DoAiLineOfSightCheck and read by the caller right after yielding on it; being one
    /// shared field, it only ever holds the result of the most recent check.
    /// </summary>
    private AI_LINE_OF_SIGHT hasLineOfSight = AI_LINE_OF_SIGHT.CLEAR;
    /// <summary>
    /// Cells that already took an attack-of-opportunity penalty in CheckForAttackOfOpportunity; a
    /// repeat hit on a listed cell also raises the penalty carried onto the following path cells.
    /// </summary>
    private List<Cell> cellsMarkedForAttackOfOpportunities = new List<Cell>();
    /// <summary>
    /// Valid, targetable combat cells, rebuilt each turn and passed to every FindPath call as the
    /// search space.
    /// </summary>
    private List<Cell> allCells = new List<Cell>();
    public TioAiPlayer() { _rnd = new System.Random(); }

    /// <summary>
    /// Does only setup and returns at once; the turn is decided and carried out by the coroutine
    /// started on the last line, cast to BaseEnemy.
    /// </summary>
    public override void Play(CellGrid cellGrid, BaseClass character)
    {
        // The AI turn state is installed before anything else so the grid is in AI mode while the
        // coroutine works over several frames.
        cellGrid.CellGridState = new CellGridStateAiTurn(cellGrid);
        _cellGrid = cellGrid;
        mWaitForMovement = false;
        mSkipTurn = false;
        character.StageObject.CharacterUnit.Cell.MarkAsCurrentTurn(character.IsGoodGuy, true);
        cellsMarkedForAttackOfOpportunities = new List<Cell>();
        StartCoroutine(Play(character as BaseEnemy));
    }

    /// <summary>
    /// Works in phases: collect cells, apply taunt hate, score candidates, choose a cell while
    /// avoiding attacks of opportunity, wait for movement, then use the skill or end the turn. A
    /// taunted enemy that is not skipping its turn takes the final else branch and only waits for
    /// the turn to pass.
    /// </summary>
    private IEnumerator Play(BaseEnemy enemy)
    {
        Debug.Log(enemy.CharacterInfo.FirstLastName + " is starting their turn (AI)");

        // Plays the whole turn at the configured combat speed; the normal branch sets the scale
        // back to 1 at its end.
        Time.timeScale = CombatEngineTIO.Instance.CombatSpeed;
        yield return new WaitForEndOfFrame();

        // Holds the turn while a scripted scene panel is open, checking once per frame.
        while (TIO.Quests.QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel() != null)
        {
            yield return null;
        }

        HACK_ABORT_WALK_TIME = 8f;
        float timeWaiting;

        // Planning runs unless the enemy is taunted; SkipNextCombatTurn sends even a taunted enemy
        // through here, where it skips scoring but still takes the fallback and movement steps.
        if (!enemy.HasDebuff(ResistType.TAUNT) || enemy.SkipNextCombatTurn)
        {
            var hasBeenRestrained = enemy.HasDebuff(ResistType.RESTRAIN);
            // A restrained enemy gets zero movement, so only cells at hex distance 0 count as in
            // range and every later path-length check against movPoints fails.
            int movPoints = hasBeenRestrained ? 0 : enemy.MovementPoints;
            allCells = new List<Cell>();
            List<Cell> cellsWithinRange = new List<Cell>();

            if (_cellGrid != null && _cellGrid.Cells != null)
            {
                //get possible cells the enemy can move to
                for (int i = 0; i < _cellGrid.Cells.Count; i++)
                {
                    // Cells must be valid in combat and not forced untargettable to enter
                    // allCells; of those, the ones within movPoints of straight hex distance
                    // become move candidates. Hex distance is not path length, so a candidate can
                    // still be out of reach; that is tested later with FindPath.
                    if (_cellGrid.Cells[i] != null && _cellGrid.Cells[i].ValidHexInCombat && !_cellGrid.Cells[i].ForceUntargettable)
                    {
                        allCells.Add(_cellGrid.Cells[i]);
                        if (_cellGrid.Cells[i].GetDistance(enemy.StageObject.CharacterUnit.Cell) <= movPoints)
                        {
                            cellsWithinRange.Add(_cellGrid.Cells[i]);
                        }
                    }
                }
            }

            Debug.Log("AI is working with " + allCells.Count + " cells and " + cellsWithinRange.Count + " are within targeting range potentially");

            var playerTeam = PartyManager.Instance.GetCurrentAliveParty(false, true);

            //apply taunt if we are taunted by a party member one last time just to be sure
            try
            {
                // Each ANY-type taunt whose taunter stands within the taunt's range adds 10000
                // hate toward the taunter before the hate-sorted list is built, so a taunt can
                // decide mostHated.
                for (int i = 0; i < enemy.TauntedBy.Count; i++)
                {
                    //taunt range would somehow be 0 sometimes? so we double check it here
                    if (enemy.TauntedBy[i].Type == TauntType.ANY
                        && enemy.TauntedBy[i].TauntedBy.StageObject.Cell.GetDistance(enemy.StageObject.Cell) <= enemy.TauntedBy[i].Range)
                    {
                        enemy.AddHate(10000f, enemy.TauntedBy[i].TauntedBy, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the taunt loop early; the remaining taunts are not applied
                // this turn.
                Debug.LogError("taunting error = " + ex.Message);
            }
            //determine whom to have maximum hatred of, sorted by most hated first
            IList<BaseClass> enemyPrimarilyTargettingSortedByMostHated = PartyManager.Instance.GetCurrentAlivePartySortedByMostHated(enemy);
            // Filters the hate list in place: frozen units and units more than movPoints + 1 hexes
            // away are removed, and i-- makes the loop re-read the index the next entry shifted
            // into. The loop stops once one entry is left, so this filter never empties a
            // non-empty list. Example with movPoints 3: a target 5 hexes away is removed, one 4
            // away is kept.
            try
            {
                //remove enemies known to be frozen, and any unit that cannot be reached with max move + 1 movement last
                for (int i = 0; i < enemyPrimarilyTargettingSortedByMostHated.Count; i++)
                {
                    if (enemyPrimarilyTargettingSortedByMostHated.Count <= 1) { break; } //only 1 entry, no need to remove it, because we would have a completely empty list
                    if (enemyPrimarilyTargettingSortedByMostHated[i].HasDebuff(ResistType.FREEZE))
                    {
                        enemyPrimarilyTargettingSortedByMostHated.RemoveAt(i--);
                    }
                    else if (enemyPrimarilyTargettingSortedByMostHated[i].StageObject.Cell.GetDistance(enemy.StageObject.Cell) > movPoints + 1)
                    {
                        enemyPrimarilyTargettingSortedByMostHated.RemoveAt(i--);
                    }
                }
            }
            catch (Exception ex) { Debug.Log(ex.Message); }

            // mostHated is the first survivor of the filter; targeting it doubles a candidate's
            // score, and it is the goal of the fallback move when nothing gets scored.
            var mostHated = enemyPrimarilyTargettingSortedByMostHated[0];

            // The enemy's own cell is added as a candidate even with movPoints 0, so attacking
            // without moving is always evaluated.
            cellsWithinRange.Add(enemy.StageObject.Cell);
            // Start of the planning timer, in seconds of fixed time; the final loop also uses it
            // to delay acting until 0.4 s after this point.
            float timeStart = Time.fixedTime;

            List<AbilityToConsider> abilitiesToConsider = new List<AbilityToConsider>();
            List<CellToConsider> allCellsConsideredForEveryAbility = new List<CellToConsider>();
            // DoCombatAi supplies the enemy's AiCombatDesire entries; entries with no skill or
            // with a skill still on cooldown are discarded.
            var CellsConsideredForTheAbilities = enemy.DoCombatAi();

            CellsConsideredForTheAbilities.RemoveAll(delegate (AiCombatDesire ss)
            {
                return ss.Skill == null || ss.Skill.RoundsTillUsable > 0;
            });
            // While silenced, only the first remaining desire is kept.
            if (enemy.HasDebuff(ResistType.SILENCE) && CellsConsideredForTheAbilities.Count > 1)
            {
                //remove the second entry and onwards
                CellsConsideredForTheAbilities.RemoveRange(1, CellsConsideredForTheAbilities.Count - 1);
            }

            //check if any player is a neighbour
            var enemyNeighbours = enemy.StageObject.Cell.GetValidCellNeighbours();
            for (int i = 0; i < enemyNeighbours.Count; i++)
            {
                var cell = enemyNeighbours[i];
                if (cell != null)
                {
                    var unit = _cellGrid.GetUnitOfCell(cell);
                    if (unit != null && unit.CharacterClass.IsGoodGuy)
                    {
                        break;
                    }
                }
            }

            //next figure out what abilities we wish to use and where
            if (!enemy.SkipNextCombatTurn)
            {
                // Targets are the filtered hated party followed by the engine's enemy list, so
                // allies are also candidates for buffs.
                List<BaseClass> allPotentialTargets = new List<BaseClass>();
                allPotentialTargets.AddRange(new List<BaseClass>(enemyPrimarilyTargettingSortedByMostHated));
                allPotentialTargets.AddRange(new List<BaseClass>(CombatEngineTIO.Instance.GetEnemiesAsBaseClass()));

                //next try to calculate where to go and what to do!
                Debug.Log("Checking targets...");
                for (int i = 0; i < allPotentialTargets.Count; i++)
                {
                    //itr over things you could target
                    var potentialTarget = allPotentialTargets[i];
                    // ShouldAiIgnoreThisTarget is overridden when there is at most one target, so
                    // a lone target is always evaluated.
                    if (allPotentialTargets.Count <= 1 || !potentialTarget.ShouldAiIgnoreThisTarget())
                    {
                        for (int j = 0; j < CellsConsideredForTheAbilities.Count; j++)
                        {
                            //try every ability the enemy has, including attacks
                            var abilitesToConsiderCombatDesire = CellsConsideredForTheAbilities[j];
                            //use non-buff abilities on the player, and buffs only on allies (on ourselves only if the skill can target self)
                            if ((potentialTarget.IsGoodGuy && abilitesToConsiderCombatDesire.Type != AiCombatDesireType.BuffUnit)
                                || (!potentialTarget.IsGoodGuy
                                    && abilitesToConsiderCombatDesire.Type == AiCombatDesireType.BuffUnit
                                    && (abilitesToConsiderCombatDesire.Skill.CanTargetSelf || potentialTarget != enemy)))
                            {
                                // One AbilityToConsider is made per accepted target and skill pair
                                // and collects that pair's scored cells; it is added to
                                // abilitiesToConsider even when no cell qualifies.
                                var abilityToConsider = new AbilityToConsider();
                                abilityToConsider.CombatDesire = abilitesToConsiderCombatDesire; //set what ability we are considering
                                abilityToConsider.PrimaryTarget = potentialTarget;

                                // Landing at exactly this distance from the target multiplies the
                                // cell's score by 1.2.
                                int desiredDistance = enemy.GetPreferredDistance(abilitesToConsiderCombatDesire.Skill);

                                // Counts line-of-sight checks for this pair; DoAiLineOfSightCheck
                                // yields a frame on counts 0, 5, 10 and so on, spreading the
                                // raycasts over frames.
                                int iteration = 0;
                                for (int cellIter = 0; cellIter < cellsWithinRange.Count; cellIter++)
                                {
                                    var cell = cellsWithinRange[cellIter];
                                    // Pre-filter, skipped entirely for skills that can attack
                                    // without a target: the cell must share the target's y
                                    // position when a horizontal target is required, must be the
                                    // enemy's own cell for skills that prevent movement, must be
                                    // free or already ours, the target must carry any required
                                    // debuff, and a charmed target is rejected.
                                    if (abilitesToConsiderCombatDesire.CanStillAttackWithoutTarget || ((!abilityToConsider.CombatDesire.RequireHorizTarget || cell.transform.position.y == potentialTarget.StageObject.Cell.transform.position.y) //is our target in a good place to strike them?

                                  && (!abilityToConsider.CombatDesire.Skill.PreventMovement || cell == enemy.StageObject.Cell) //we can't move, so only our own cell
                                      && (!cell.IsTaken || cell == enemy.StageObject.Cell) && (abilitesToConsiderCombatDesire.RequireDebuffOnTarget == ResistType.NONE || potentialTarget.HasDebuff(abilitesToConsiderCombatDesire.RequireDebuffOnTarget))

                                  && !potentialTarget.HasDebuff(ResistType.CHARM)))
                                    {
                                        // Hex distance from the candidate cell to the target,
                                        // reused for the range test and the preferred-distance
                                        // bonus.
                                        int distance = cell.GetDistance(abilityToConsider.PrimaryTarget.StageObject.Cell);
                                        // Passes unless the skill prevents movement, the cell is
                                        // not ours and the target lies beyond the skill's Range.
                                        if (!abilityToConsider.CombatDesire.Skill.PreventMovement || cell == enemy.StageObject.Cell
                                            || distance <= abilityToConsider.CombatDesire.Skill.Range)
                                        {
                                            // Range test: distance must lie in [MinRange, Range]
                                            // and CheckIfCanAiTarget must accept the target, and a
                                            // channeling enemy passes regardless of both. Example
                                            // with MinRange 2 and Range 4: distances 2, 3 and 4
                                            // pass, 1 and 5 fail.
                                            if (abilitesToConsiderCombatDesire.CanStillAttackWithoutTarget
                                                || ((distance >= abilityToConsider.CombatDesire.Skill.MinRange && distance <= abilityToConsider.CombatDesire.Skill.Range)
                                                    && abilityToConsider.CombatDesire.Skill.CheckIfCanAiTarget(abilityToConsider.PrimaryTarget)
                                                    || enemy.IsChanneling()))
                                            {
                                                // The cell must be standable; the enemy's current
                                                // cell is exempt because the enemy is already on it.
                                                if (cell.CanWeStandHere || cell == enemy.StageObject.Cell)
                                                {
                                                    if (enemy.IsCellViableToAttack(cell, abilityToConsider.CombatDesire.Skill))
                                                    {
                                                        // An empty FindPath result for a cell other than our
                                                        // own means the cell cannot be reached, so it is
                                                        // dropped.
                                                        int stepsRequired = enemy.StageObject.CharacterUnit.FindPath(allCells, cell).Count;
                                                        if (stepsRequired > 0 || cell == enemy.StageObject.Cell)
                                                        {
                                                            if (cell == enemy.StageObject.Cell.GetDistance(cell) <= 1 || movPoints >= stepsRequired)
                                                            {
                                                                Debug.Log(abilitesToConsiderCombatDesire.Skill.Name + " doing line of sight checks");

                                                                // Yielding the nested coroutine runs it to
                                                                // completion before the next line; its answer
                                                                // arrives through the hasLineOfSight field, not a
                                                                // return value.
                                                                yield return DoAiLineOfSightCheck(cell as MyHexagon, potentialTarget.StageObject.Cell as MyHexagon, iteration++, enemy);

                                                                try
                                                                {
                                                                    if (hasLineOfSight != AI_LINE_OF_SIGHT.BLOCKED)
                                                                    {
                                                                        Debug.Log(abilitesToConsiderCombatDesire.Skill.Name + " has LOS, now checking usefulness");
                                                                        CellToConsider ctc = new CellToConsider();
                                                                        ctc.Cell = cell;
                                                                        ctc.AbilityToConsider = abilityToConsider;
                                                                        ctc.TargettedCell = potentialTarget.StageObject.Cell;
                                                                        // The base score is the desire's PreferenceScore
                                                                        // plus the skill's DesireToUseBonus, and the checks
                                                                        // below multiply it. Example: base 10 with partial
                                                                        // sight (x0.3), the most hated target (x2) and our
                                                                        // own cell (x5) gives 10 x 0.3 x 2 x 5 = 30 before
                                                                        // the viability factor.
                                                                        ctc.Usefullness = abilitesToConsiderCombatDesire.PreferenceScore + abilityToConsider.CombatDesire.Skill.DesireToUseBonus;
                                                                        ctc.LOS = hasLineOfSight;

                                                                        if (hasLineOfSight == AI_LINE_OF_SIGHT.PARTIAL)
                                                                        {
                                                                            ctc.Usefullness *= .3f;
                                                                        }
                                                                        if (abilityToConsider.PrimaryTarget == mostHated)
                                                                        {
                                                                            ctc.Usefullness *= 2f;
                                                                        }
                                                                        if (distance == desiredDistance)
                                                                        {
                                                                            ctc.Usefullness *= 1.2f;
                                                                        }
                                                                        if (potentialTarget.StageObject.IsFlanked)
                                                                        {
                                                                            ctc.Usefullness *= 1.2f;
                                                                        }
                                                                        if (cell == enemy.StageObject.Cell)
                                                                        {
                                                                            ctc.Usefullness *= 5f;
                                                                        }

                                                                        //increase the usefullness score if we can knockback later
                                                                        if (cell.GetDistance(ctc.TargettedCell) == 1)
                                                                        {
                                                                            // When adjacent to the target, looks at the cell
                                                                            // beyond the target in the same direction; a
                                                                            // non-good-guy unit standing there multiplies the
                                                                            // score by 3.5.
                                                                            Cell cellInFront = ctc.TargettedCell.GetCelInDirection(Hexagon.GetHexDirection(cell, ctc.TargettedCell));
                                                                            if (cellInFront != null && cellInFront.Unit != null && !cellInFront.Unit.CharacterClass.IsGoodGuy)
                                                                            {
                                                                                ctc.Usefullness *= 3.5f;
                                                                            }
                                                                        }
                                                                        // The enemy's own viability factor is applied last;
                                                                        // a factor of 0 removes the cell, because only
                                                                        // positive scores are kept.
                                                                        ctc.Usefullness *= enemy.ConsiderTargetViabilityFromCell(abilityToConsider.CombatDesire.Skill, cell, potentialTarget);
                                                                        if (abilityToConsider.CombatDesire.Skill.PreventMovement)
                                                                        {
                                                                            // Zeroes skills that prevent movement on every cell
                                                                            // except the enemy's own.
                                                                            ctc.Usefullness *= (cell == enemy.StageObject.Cell) ? 1 : 0;
                                                                        }
                                                                        // Positive scores go both into the pair's own list
                                                                        // and into the flat list used for choosing the
                                                                        // destination.
                                                                        if (ctc.Usefullness > 0)
                                                                        {
                                                                            abilityToConsider.Cells.Add(ctc); allCellsConsideredForEveryAbility.Add(ctc);
                                                                        }
                                                                    }
                                                                }
                                                                catch (Exception ex) { Debug.LogError("had an issue when checking a cells usefullness : " + ex); }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                abilitiesToConsider.Add(abilityToConsider);
                            }
                        }
                    }
                }
                Debug.Log("Finished checking targets");
            }

            //if no cells to use, go to cell which is closest to "most hated" enemy.
            if (allCellsConsideredForEveryAbility.Count == 0)
            {
                // Reached when scoring found nothing or the turn is skipped; exactly one entry is
                // added below, either a move toward mostHated or standing still.
                Debug.Log("no cells to consider for abilities, might just move or stay still instead");

                //find closest
                Cell closest = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(mostHated.StageObject.Cell.transform.position, true, cellsWithinRange);
                if (closest != null)
                {
                    //now reasonably verify that we can actually reach it with a path...
                    var closestPath = enemy.StageObject.CharacterUnit.FindPath(allCells, closest);
                    // Reverses the FindPath result, then removes every step at index movPoints or
                    // beyond, and the last remaining step becomes the destination. Example with
                    // movPoints 3 and a 5-step path: steps 0 to 2 remain and step 2 is used; with
                    // movPoints 0 the path empties and the enemy stays put.
                    closestPath.Reverse();
                    for (int i = 0; i < closestPath.Count; i++)
                    {
                        if (i >= movPoints)
                        {
                            closestPath.RemoveAt(i--);
                        }
                    }
                    if (closestPath.Count == 0)
                    {
                        closest = null;
                    }
                    else
                    {
                        closest = closestPath[closestPath.Count - 1];
                    }
                }

                if (closest != null)
                {
                    //there is a path to it at least... so go there.
                    CellToConsider ctc = new CellToConsider();
                    ctc.Cell = closest;
                    // The fallback entry has a high fixed score and no ability, so once movement
                    // ends the turn goes through the early-end branch instead of using a skill.
                    ctc.Usefullness = 99999;
                    ctc.TargettedCell = closest;
                    ctc.AbilityToConsider = null;
                    allCellsConsideredForEveryAbility.Add(ctc);
                }
                else
                {
                    //no path to it... so stay still
                    CellToConsider ctc = new CellToConsider();
                    ctc.Cell = enemy.StageObject.Cell;
                    ctc.Usefullness = 99999;
                    ctc.TargettedCell = ctc.Cell;
                    ctc.AbilityToConsider = null;
                    allCellsConsideredForEveryAbility.Add(ctc);
                }
            }

            // Time.fixedTime is measured in seconds.
            Debug.Log("Took " + (Time.fixedTime - timeStart) + " ms to calculate AI");

            // Waits for any camera focus to finish before the enemy acts.
            while (CameraAnimManager.Instance.IsCameraFocusingOnSpot())
            {
                yield return new WaitForSeconds(.01f);
            }

            // The list is never empty here, since the fallback adds an entry when scoring found
            // nothing; this first entry stays the choice when the turn is skipped or no later
            // branch replaces it.
            CellToConsider chosenCellToConsider = allCellsConsideredForEveryAbility[0];
            //pick cells closest to enemy (maybe weight usefullness against distance?)
            if (!enemy.SkipNextCombatTurn)
            {
                //do AOO checks, prefer such that AOO is never given, and if it HAS to be given, the least amount of them, then the best earlier ones...
                allCellsConsideredForEveryAbility = allCellsConsideredForEveryAbility.OrderByDescending<CellToConsider, float>(delegate (CellToConsider @in) { return @in.Usefullness; }).ToList<CellToConsider>();

                //sort by randomness first, then by some algorithm basically (regardless of aoo)
                List<CellToConsider> oneKindResults = new List<CellToConsider>();
                // Entries tied with the top score are gathered, shuffled and put back at the
                // front, so ties break randomly while the list stays ordered by score. Example:
                // scores 60, 60, 60, 24 shuffle the first three and leave 24 last.
                var usefulness = allCellsConsideredForEveryAbility[0].Usefullness;

                //build a list of all entries with the same score
                for (int i = 0; i < allCellsConsideredForEveryAbility.Count; i++)
                {
                    if (allCellsConsideredForEveryAbility[i].Usefullness != usefulness)
                    {
                        break;
                    }

                    oneKindResults.Add(allCellsConsideredForEveryAbility[i]);
                }

                //then Shuffle the list for randomness
                Utility.Shuffle(oneKindResults);

                //then remove and reinsert them to stay sorted but also have some randomness
                allCellsConsideredForEveryAbility.RemoveRange(0, oneKindResults.Count);
                allCellsConsideredForEveryAbility.InsertRange(0, oneKindResults);

                var path = new List<Cell>();
                List<CellToConsider> allCtcsHitWithAOO = new List<CellToConsider>();
                List<CellToConsider> allCtcsRemoved = new List<CellToConsider>();
                // Starts true and becomes false the first time any route leaves an opponent's
                // reach; it never returns to true, so after that the loop runs on to the 10-entry
                // limit or the end of the list.
                bool foundOneToUse = true;
                int found = 0;
                for (int i = 0; i < 10; i++) //how many to consider? these lists get shuffled before hand... no more than 10 for performance reasons
                {
                    found++;
                    //goal: find something which isnt cell, wouldnt hit ourselves with an AOO, and is the shortest across all pathable options...
                    if (i >= allCellsConsideredForEveryAbility.Count) { break; }
                    CellToConsider currentCtc = allCellsConsideredForEveryAbility[i];
                    // A candidate on the enemy's own cell needs no movement, so the search ends at
                    // once.
                    if (currentCtc.Cell == enemy.StageObject.Cell)
                    {
                        //found a good spot to end up in
                        break;
                    }
                    bool hitHimselfWithAOO = false;
                    bool stopLoopAfterThisIteration = false;
                    path = enemy.StageObject.CharacterUnit.FindPath(allCells, currentCtc.Cell);

                    // Opponents adjacent to the enemy's current cell; the walk below adds every
                    // opponent adjacent to each path cell, and entries are never removed.
                    var enemiesWhichAreInAOORangeNow = enemy.StageObject.Cell.GetNeighbourOpponents(true, enemy.StageObject.Cell);
                    bool foundGoodSpotAlready = false;

                    //go through path and see what enemies are in range if we end turn here...
                    for (int pathIterReverse = path.Count - 1; pathIterReverse >= 0; pathIterReverse--)
                    {
                        var cell = path[pathIterReverse];
                        var enemiesPotentiallyInRangeAfterMove = cell.GetNeighbourOpponents(true, cell);
                        foreach (var enemyUnit in enemiesWhichAreInAOORangeNow)
                        {
                            if (enemiesWhichAreInAOORangeNow.Contains(enemyUnit) && !enemiesPotentiallyInRangeAfterMove.Contains(enemyUnit))
                            {
                                if (foundGoodSpotAlready)
                                {
                                    //a second AOO on this path, so this cell will not be used
                                    foundGoodSpotAlready = false;
                                    stopLoopAfterThisIteration = true;
                                    allCtcsRemoved.Add(currentCtc);
                                    break;
                                }
                                else
                                {
                                    foundGoodSpotAlready = true;
                                    foundOneToUse = false;
                                }
                            }
                        }
                        //once we move, if we are still in AOO incoming range, there is no point in checking because we end turn here
                        foreach (var enemyUnit in enemiesPotentiallyInRangeAfterMove)
                        {
                            if (!enemiesWhichAreInAOORangeNow.Contains(enemyUnit))
                            {
                                enemiesWhichAreInAOORangeNow.Add(enemyUnit);
                            }
                        }
                        if (stopLoopAfterThisIteration)
                        {
                            break;
                        }
                    }
                    // Only a candidate flagged exactly once lands in allCtcsHitWithAOO; one
                    // stopped by a second case was already put in allCtcsRemoved.
                    if (foundGoodSpotAlready) hitHimselfWithAOO = true;

                    //if there was ways around it, add the list of AOO to our list
                    if (hitHimselfWithAOO)
                    {
                        allCtcsHitWithAOO.Add(currentCtc);
                    }

                    //if we didnt have to give out AOO so far, move there
                    if (foundOneToUse) { break; }
                }
                Debug.Log("removed = " + allCtcsRemoved.Count + "    hitWithAOO = " + allCtcsHitWithAOO.Count);

                //now remove all entries we shouldn't use and remove the ones we did use from the start of the list
                if (allCtcsRemoved.Count < allCellsConsideredForEveryAbility.Count)
                {
                    for (int i = 0; i < allCtcsRemoved.Count; i++)
                    {
                        allCellsConsideredForEveryAbility.Remove(allCtcsRemoved[i]);
                    }
                }

                //remove the ones hit by AOO as long as there are entries left
                if (allCtcsHitWithAOO.Count < allCellsConsideredForEveryAbility.Count)
                {
                    for (int i = 0; i < allCtcsHitWithAOO.Count; i++)
                    {
                        allCellsConsideredForEveryAbility.Remove(allCtcsHitWithAOO[i]);
                    }
                }

                //if they have to get to something specific, find it! meant for reinforcements to move to a specific location and will typically come with an order to only use the cells that are specified...
                if (enemy.ForceMoveToThisCell != null)
                {
                    allCellsConsideredForEveryAbility = new List<CellToConsider>();
                    allCellsConsideredForEveryAbility.Add(enemy.ForceMoveToThisCell);
                }

                //at the back, push another entry of the closest first... just incase were out of possibilities...
                allCellsConsideredForEveryAbility.Add(allCellsConsideredForEveryAbility[0]);

                //only wait a bit at the start of combat... for everyone
                if (CombatEngineTIO.Instance.IsNewRound) { yield return new WaitForSeconds(1.75f); }
                // Tries candidates in order; a candidate is usable when its cell is free or holds
                // this enemy, and a move starts only when the path fits within movPoints or the
                // entry is the final appended one.
                for (int cellToConsiderIterator = 0; cellToConsiderIterator < allCellsConsideredForEveryAbility.Count; cellToConsiderIterator++)
                {
                    var cellToConsider = allCellsConsideredForEveryAbility[cellToConsiderIterator];
                    var cell = cellToConsider.Cell;
                    if (!cell.IsTaken || cell.Unit == null || cell.Unit.CharacterClass == enemy)
                    {
                        path = enemy.StageObject.CharacterUnit.FindPath(allCells, cell);
                        // this part is to wait while the camera is animating to a target point.
                        while (CameraAnimManager.Instance.IsCombatCameraAnimating)
                        {
                            yield return null;
                        }

                        //this part should mean that our enemies are not quite as fast to react...
                        float timeLeft = 0.4f - ((Time.fixedTime - timeStart));
                        if (timeLeft > 0)
                        {
                            yield return new WaitForSeconds(.01f);
                            yield return new WaitForSeconds(timeLeft);
                        }

                        // go means no move is needed: the chosen skill prevents movement, there
                        // are no movement points, or the cell is already ours.
                        bool dontMoveForce = cellToConsider.AbilityToConsider != null && cellToConsider.AbilityToConsider.CombatDesire.Skill.PreventMovement;
                        bool go = dontMoveForce || movPoints == 0 || cell == enemy.StageObject.Cell;
                        if (!go && cell != null && path.Count > 0)
                        {
                            if (movPoints >= path.Count || cellToConsiderIterator == allCellsConsideredForEveryAbility.Count - 1) //last check is sanity check, this should never be an issue, but in case of enemies feeling stunted it might be...
                            {
                                chosenCellToConsider = cellToConsider;

                                // OnFinishedMoving is subscribed before Move is called, so a
                                // completion raised during the call is still caught and clears
                                // mWaitForMovement; the current cell's mark is removed first.
                                if (cell != enemy.StageObject.CharacterUnit.Cell)
                                {
                                    mWaitForMovement = true;
                                    enemy.StageObject.CharacterUnit.Cell.UnMark();
                                    enemy.StageObject.CharacterUnit.UnitFinishedMoving += OnFinishedMoving;
                                    enemy.StageObject.CharacterUnit.Move(cell, path);
                                }

                                break;
                            }
                        }
                        // A forced destination skips pathing: the stage object slides there
                        // gradually and the coroutine yields each frame until its cell matches.
                        if (enemy.ForceMoveToThisCell != null)
                        {
                            if (enemy.StageObject.Cell != enemy.ForceMoveToThisCell.Cell)
                            {
                                //if we are set to go somewhere, make sure the camera and everyone can see us moving there...
                                if (GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != (int)GeneralDropdownType.NEVER && GlobalPrefabs.Instance.SystemOptions.PanToOnTurn != (int)GeneralDropdownType.COMBAT_ONLY)
                                {
                                    CameraAnimManager.Instance.FollowObject(enemy.StageObject);
                                    yield return new WaitForSeconds(.25f);
                                }
                                enemy.StageObject.MoveToNewLocationGradually(enemy.ForceMoveToThisCell.Cell, 1.3f, true, true, 0f);
                                while (enemy.StageObject.Cell != enemy.ForceMoveToThisCell.Cell)
                                {
                                    yield return true;
                                }
                                CameraAnimManager.Instance.FollowObject(null);
                            }
                            chosenCellToConsider = cellToConsider;
                            break;
                        }
                        else if (go && cell == enemy.StageObject.Cell)
                        {
                            chosenCellToConsider = cellToConsider;
                            break;
                        }
                    }
                }
            }

            // Captured before the wait, because OnFinishedMoving clears mWaitForMovement when the
            // move completes.
            bool didWeMove = mWaitForMovement;

            enemy.SkipNextCombatTurn = false; //dont skip turns anymore
            timeWaiting = 0f; // record the time passed int that frozen state
            //then possibly move about

            while (mWaitForMovement)
            {
                timeWaiting += Time.deltaTime;
                if (timeWaiting > HACK_ABORT_WALK_TIME)
                {
                    //we are no longer waiting for movement, its taking too long...
                    Debug.LogError("Something was making the enemy movement take a very long time! So stopping so we don't break (though we still might)");
                    break;
                }
                yield return null;
            }

            HACK_ABORT_WALK_TIME = 8f;
            //turn off waling anim
            enemy.SetAnimFloat("Speed", 0f);

            //give a bit of waiting. if enemy didnt move, have them wait a moment
            if (didWeMove)
            {
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                yield return new WaitForSeconds(0.68f);
            }
            //finally use an ability and end turn

            if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() != enemy)
            {
                Debug.LogError("Somehow we just tried to let a character act when it wasn't their turn. " + enemy.CharacterInfo.FirstLastName);
            }
            else if (chosenCellToConsider == null
                || chosenCellToConsider.TargettedCell == null
                || chosenCellToConsider.AbilityToConsider == null
                || chosenCellToConsider.AbilityToConsider.CombatDesire == null
                || chosenCellToConsider.AbilityToConsider.CombatDesire.Skill == null
                || enemy.StageObject.EndTurnPrematurely
                || enemy.EndCurrentTurnAsap)
            {
                yield return new WaitForSeconds(0.5f);
                Debug.Log("Ending AI turn early");
                if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == enemy)
                {
                    CombatEngineTIO.Instance.CanWeAdvanceToNextTurn = true;
                    if (enemy.IsAlive)
                    {
                        enemy.AbilityFinished(null);
                    }
                    else
                    {
                        Debug.Log("Ending our turn but not forcing the AI to end because it will be handled after the death anim plays");
                    }
                }
                else
                {
                    Debug.Log("tried to go to the next turn when it wasnt our turn " + enemy.CharacterInfo.FirstLastName);
                }
            }
            else
            {
                //finally use the ability
                var skillToUse = chosenCellToConsider.AbilityToConsider.CombatDesire.Skill;

                if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() != enemy)
                {
                    Debug.LogError("Somehow it was not the current characters turn and we tried to do something! Ignoring ability");
                }
                else if (enemy.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0 && enemy.CanAttack
                    && (chosenCellToConsider.TargettedCell.Unit != null || skillToUse.CanTargetEmptyCell))
                {
                    // For ranged skills aimed at a unit with partial sight, a partial
                    // line-of-sight marker is spawned at the target's centre and registered with
                    // the engine.
                    if (chosenCellToConsider.LOS == AI_LINE_OF_SIGHT.PARTIAL
                        && chosenCellToConsider.TargettedCell.Unit != null && skillToUse.Range > 1)
                    {
                        GameObject losUIObj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/HexPrefabs/PartialLineOfSight.prefab") as GameObject, chosenCellToConsider.TargettedCell.Unit.GetCenterOfCharacter().position, Quaternion.identity);//wont be visible to user if not in a los check frame
                        losUIObj.GetComponent<PartialLoSBlockedCell>().Cell = chosenCellToConsider.TargettedCell;
                        CombatEngineTIO.Instance.PartialLineOfSightObjects.Add(losUIObj.GetComponent<PartialLoSBlockedCell>());
                    }
                    Debug.Log(skillToUse.IdName + " is being used");
                    // The skill is queued with the engine before DoAbility is called for the
                    // targeted cell.
                    CombatEngineTIO.Instance.SetQueuedAbility(skillToUse);
                    enemy.DoAbility(skillToUse.IdName, chosenCellToConsider.TargettedCell, false, 1f);
                }
                else
                {
                    Debug.Log("Ending AI turn early because we couldnt attack");
                    CombatEngineTIO.Instance.CanWeAdvanceToNextTurn = true;
                    enemy.AbilityFinished(null);
                }
            }

            //clear forced stuff
            if (enemy.ForceMoveToThisCell != null)
            {
                enemy.ForceNextMovementToCell(null);
            }

            // Undoes the combat-speed time scale set at the start of the turn.
            Time.timeScale = 1f;
            enemy.StageObject.HideTurnIndicator();
        }
        else
        {
            // Taunted enemies plan nothing; the coroutine waits while it is still their turn and,
            // after 4 seconds of game time, ends the turn itself.
            float timeStart = Time.time;
            while (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == enemy)
            {
                if (Time.time - timeStart > 4f)
                {
                    //if not moving after 4 seconds while taunted... give up...
                    Debug.Log("We are taunted and taking too long to make a move");
                    CombatEngineTIO.Instance.CanWeAdvanceToNextTurn = true;
                    enemy.AbilityFinished(null);
                    break;
                }
                yield return null;
            }
        }
        yield break;
    }
    /// <summary>
    /// Classifies sight from c1 to c2 into hasLineOfSight. The engine's FULL obstruction weight
    /// gives BLOCKED at 14 or more and PARTIAL from 8 to 13; below 8 a 2D linecast looks for
    /// blockers that can still lower CLEAR to PARTIAL. Example: weight 10 gives PARTIAL and no
    /// linecast is made.
    /// </summary>
    private IEnumerator DoAiLineOfSightCheck(MyHexagon c1, MyHexagon c2, int numChecked, BaseEnemy enemy)
    {
        hasLineOfSight = AI_LINE_OF_SIGHT.CLEAR;
        int weight = CombatEngineTIO.Instance._DoLineOfSightCellToCellCalculations(c1, c2, ObstructionTypeEnum.FULL);
        if (weight >= 14)
        {
            hasLineOfSight = AI_LINE_OF_SIGHT.BLOCKED;
        }
        else if (weight >= 8)
        {
            hasLineOfSight = AI_LINE_OF_SIGHT.PARTIAL;
        }

        if (hasLineOfSight == AI_LINE_OF_SIGHT.CLEAR) //ie no need to do the check again if we are already partial or darn right blocked!
        {
            // Collects every collider along the straight segment between the two cell centres.
            RaycastHit2D[] rh2 = Physics2D.LinecastAll(c1.transform.position, c2.transform.position);
            //check for dumb cases...
            List<MyHexagon> objectsBlockingView = new List<MyHexagon>();
            foreach (RaycastHit2D rh2d in rh2)
            {
                // A hit counts as a blocker when its hex holds an obstructing obstacle, or when
                // the unit on it obstructs, is not this enemy and is a good guy.
                var hex = rh2d.collider.GetComponent<MyHexagon>();
                var unitOnHex = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(hex);
                if ((hex != null && hex.Obstacle != null && hex.Obstacle.ObstructionType != ObstructionTypeEnum.NONE)
                    || (unitOnHex != null && unitOnHex.ObstructionType != ObstructionTypeEnum.NONE && unitOnHex != (UnityEngine.Object)enemy.StageObject && unitOnHex.CharacterClass.IsGoodGuy))
                {
                    objectsBlockingView.Add(hex);
                }
            }

            // Yields one frame on counts divisible by 5, spreading many checks across frames.
            if (numChecked % 5 == 0)
                yield return null;

            for (int i = 0; i < objectsBlockingView.Count; i++)
            {
                // Blockers adjacent to c1 are ignored. A blocker with a unit counts only when it
                // is adjacent to c2 and the PARTIAL-type weight is at least 12; a blocker without
                // a unit always gives PARTIAL.
                if (objectsBlockingView[i].GetDistance(c1) > 1)
                {
                    if (objectsBlockingView[i].Unit != null)
                    {
                        if (objectsBlockingView[i].GetDistance(c2) != 1)
                            continue;

                        weight = CombatEngineTIO.Instance._DoLineOfSightCellToCellCalculations(c1, c2, ObstructionTypeEnum.PARTIAL);
                        if (weight < 12)
                            continue; //dont use partial just for this...

                        hasLineOfSight = AI_LINE_OF_SIGHT.PARTIAL;
                        break;
                    }
                    else //but solid objects, like large rocks or environmental things, should always block us as this is more permanent
                    {
                        hasLineOfSight = AI_LINE_OF_SIGHT.PARTIAL;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false only for a non-null skill that prevents movement, can target neither empty
    /// cells nor self, and has no living party member within Range of its caster; every other case,
    /// including a null skill, returns true.
    /// </summary>
    public static bool IsPotentialAbilityInRangeAndPreventingMovement(BaseSkill skillToUse)
    {
        if ((skillToUse != null) && (skillToUse.PreventMovement) && (skillToUse.CanTargetEmptyCell == false) && (skillToUse.CanTargetSelf == false))
        {
            var people = PartyManager.Instance.GetCurrentAliveParty(false, true);
            foreach (var person in people)
            {
                if (person.StageObject.Cell.GetDistance(skillToUse.Caster.StageObject.Cell) <= skillToUse.Range)
                    return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps living units within the skill's Range of the enemy whose cells in between do not block
    /// line of sight and that CheckIfCanAiTarget accepts, in their original order.
    /// </summary>
    private List<BaseClass> GetPotentialTargets(List<BaseClass> people, BaseSkill skillToUse, BaseEnemy enemy)
    {
        bool logMsg = people.Count > 0 && !(people[0] is BaseEnemy); //debug, see what Type of unit we have...
        var tmp = new List<BaseClass>();
        for (int i = 0; i < people.Count; i++)
        {
            if (people[i].IsAlive && people[i].StageObject.CharacterUnit.Cell.GetDistance(enemy.StageObject.CharacterUnit.Cell) <= skillToUse.Range)
            {
                //do LOS
                bool visionNotBlocked = true;
                var cells = CombatEngineTIO.Instance.CellGrid.GetCellsBetween(enemy.StageObject.CharacterUnit.Cell, people[i].StageObject.Cell);
                foreach (var cell in cells)
                {
                    if (cell.CheckIfBlocksLineOfSight())
                    {
                        visionNotBlocked = false;
                        break;
                    }
                }

                if (visionNotBlocked && skillToUse.CheckIfCanAiTarget(people[i]))
                {
                    tmp.Add(people[i]);
                }
            }
        }
        return tmp;
    }

    /// <summary>
    /// Declared with new, so it hides Player's Update with an empty method when called through this
    /// type.
    /// </summary>
    public new void Update()
    {
    }

    /// <summary>
    /// Unsubscribes itself from the sender, so each Move triggers it once, then clears
    /// mWaitForMovement to end the coroutine's waiting loop.
    /// </summary>
    private void OnFinishedMoving(object sender, EventArgs e)
    {
        (sender as Unit).UnitFinishedMoving -= OnFinishedMoving;
        mSkipTurn = true;
        mWaitForMovement = false;
    }

    /// <summary>
    /// Reverses path in place, so the caller's list changes, then collects opponents adjacent to
    /// the enemy's cell. Walking the path, each opponent adjacent at the previous step but not at
    /// this cell costs the cell 110 usefulness; a cell penalized earlier this turn also raises
    /// multiplier by 110, which is taken from every later cell. Example: leaving one opponent at a
    /// marked cell costs 110 there and 110 more at each following cell.
    /// </summary>
    private IEnumerator CheckForAttackOfOpportunity(List<Cell> path, IList<BaseClass> enemyUnits, BaseEnemy enemy)
    {
        List<BaseClass> enemiesAliveAndInRangeOfMe = new List<BaseClass>();

        path.Reverse();
        //first check if we should get aoo'd now
        var neighbourCells = enemy.StageObject.CharacterUnit.Cell.GetNeighbours();
        for (int i = 0; i < neighbourCells.Count; i++)
        {
            for (int j = 0; j < enemyUnits.Count; j++)
            {
                if (enemyUnits[j].StageObject.CharacterUnit.Cell == neighbourCells[i])
                {
                    enemiesAliveAndInRangeOfMe.Add(enemyUnits[j]);
                    break;
                }
            }
        }

        // Accumulated penalty applied to each following cell; it only grows for cells already
        // listed in cellsMarkedForAttackOfOpportunities.
        float multiplier = 0;

        for (int aooCountIterator = 0; aooCountIterator < path.Count; aooCountIterator++)
        {
            var cell = path[aooCountIterator];
            List<BaseClass> enemiesAliveAndInRangeOfCell = new List<BaseClass>();
            neighbourCells = cell.GetNeighbours();
            for (int i = 0; i < neighbourCells.Count; i++)
            {
                for (int j = 0; j < enemyUnits.Count; j++)
                {
                    if (enemyUnits[j].StageObject.CharacterUnit.Cell == neighbourCells[i])
                    {
                        enemiesAliveAndInRangeOfCell.Add(enemyUnits[j]);
                        break;
                    }
                }
            }
            cell.Usefullness -= multiplier;
            //if this cell has an aoo, mark it here, next time aoo method use will have this and prefer to use the next options, as long as they don't get punished, and they are within left over movement...
            for (int l = 0; l < enemiesAliveAndInRangeOfMe.Count; l++)
            {
                if (!enemiesAliveAndInRangeOfCell.Contains(enemiesAliveAndInRangeOfMe[l]))
                {
                    if (cellsMarkedForAttackOfOpportunities.Contains(cell))
                    {
                        multiplier += 110f;
                        cell.Usefullness -= 110f;
                    }
                    else
                    {
                        cell.Usefullness -= 110f;
                        cellsMarkedForAttackOfOpportunities.Add(cell);//mark it
                    }
                }
            }
            // This cell's adjacent opponents become the comparison set for the next path step.
            enemiesAliveAndInRangeOfMe = enemiesAliveAndInRangeOfCell;
        }
        yield return null;
    }

    /// <summary>
    /// Scores pushing the target away from cell into the cell behind it. Returns 0 when there is no
    /// such cell, 10 when that cell is invalid or taken and either holds a hole or prime knockback
    /// obstacle or is the cell of a knockback-candidate effect tile, and fallbackValue otherwise, 1
    /// by default.
    /// </summary>
    public static float CellValueForKnockback(BaseSkill skill, Cell cell, BaseClass target, float fallbackValue = 1f)
    {
        var cellThatWeKnockbackInto = target.StageObject.Cell.GetCellBehind(cell);
        if (cellThatWeKnockbackInto == null)
            return 0;

        //is there a hole or a trap there?
        if (cellThatWeKnockbackInto.ValidHexInCombat == false || cellThatWeKnockbackInto.IsTaken)
        {
            var holeCandidateCell = cellThatWeKnockbackInto as MyHexagon;
            if (holeCandidateCell.Obstacle != null)
            {
                if (holeCandidateCell.Obstacle.IsHole || holeCandidateCell.Obstacle.AiIsPrimeKnockbackIntoTarget)
                    return 10f;
            }
            foreach (var et in CombatEngineTIO.Instance.EffectedTiles)
            {
                if (et.IsKnockbackIntoCandidate && et.OurCell == cellThatWeKnockbackInto)
                    return 10f;
            }
        }
        return fallbackValue;
    }

    /// <summary>
    /// True only for a non-null, taken hex that is the cell of some effect tile flagged
    /// IsKnockbackIntoCandidate.
    /// </summary>
    public static bool DoesHexContainEffectTilesWithTraps(MyHexagon c)
    {
        if (c != null && c.IsTaken)
        {
            foreach (var et in CombatEngineTIO.Instance.EffectedTiles)
            {
                if (et.IsKnockbackIntoCandidate && et.OurCell == c)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Steps distance cells from cell in the target's direction: each good-guy unit passed adds
    /// 0.5, while a non-good-guy unit or leaving the grid returns 0, and the cell after those steps
    /// must exist and be free. Example: distance 3 with one good guy in the way and a free cell
    /// after gives 0.5; with no good guys it gives 0.
    /// </summary>
    public static float CellValueForChargeAndReplaceCellWithSelf(BaseSkill skill, Cell cell, BaseClass target, int distance)
    {
        var hexDir = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
        float returnVal = 0;
        var demoCell = cell.GetCelInDirection(hexDir);
        for (int i = 0; i < distance; i++)
        {
            if (demoCell == null)
            {
                return 0;
            }
            if (demoCell.Unit != null)
            {
                //ran into an enemy...
                if (!demoCell.Unit.CharacterClass.IsGoodGuy)
                {
                    return 0;
                }
                else
                {
                    returnVal += 0.5f;
                }
            }
            demoCell = demoCell.GetCelInDirection(hexDir);
        }
        if (demoCell == null || demoCell.IsTaken) //far end of bump...
        {
            return 0;
        }
        return returnVal;
    }

    /// <summary>
    /// Counts good-guy units among the cell's neighbours in the arc on the target's side, LEFT when
    /// the target's x is smaller than the cell's x. Zero units give 0, one gives 0.5 and two or
    /// more give 10; with abortOnAlly, any other unit in the arc returns 0 at once.
    /// </summary>
    public static float CellValueForArcInFrontOf(BaseSkill skill, Cell cell, BaseClass target, bool abortOnAlly)
    {
        int arcCount = 0;
        bool leftSideOfCell = target.StageObject.Cell.transform.position.x < cell.transform.position.x;
        var frontArcCell = cell.GetValidCellNeighboursInArc((leftSideOfCell) ? HexDirection.LEFT : HexDirection.RIGHT);
        foreach (Cell fac in frontArcCell)
        {
            if (fac == null)
                continue;
            if (fac.Unit != null)
            {
                if (fac.Unit.CharacterClass.IsGoodGuy)
                {
                    arcCount++;
                }
                else if (abortOnAlly)
                {
                    return 0;
                }
            }
        }
        switch (arcCount)
        {
            case 0: return 0;
            case 1: return 0.5f;
            default: return 10f;
        }
    }
}
