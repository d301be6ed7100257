/*
 * Places the party and the enemies on cells at the start of a fight and returns the placed units.
 * A unit keeps a cell it already validly holds (see CurrentCell); otherwise it goes to the grid
 * cell closest to a desired position. For the party, that position is a saved battle position or a
 * slot in a three-row block around an anchor. For enemies, it is their encounter formation slot,
 * their current stage position, or a spot from GetEnemyGroupPositions. SpawnUnit then moves
 * occupancy to the new cell, places or walks the unit there, initializes it and fires the
 * enter-cell event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the units of a fight on the grid: the party on its side, the enemies in their formation on the other.
/// </summary>
public class CustomUnitGenerator : MonoBehaviour, IUnitGenerator
{
    // Where the party gathers for the next fight, when an event or boss fight decides it.
    public static Vector3? PlayerPosOverride;

    // Whether the enemies stand on the left of the grid.
    public bool FarLeft;

    public List<Unit> SpawnUnits(List<Cell> cells)
    {
        List<Unit> units = new List<Unit>();
        bool partyOnLeft = CombatEngineTIO.Instance.StartCombatOnLeft;
        // FarLeft is set to the side opposite the party on every call.
        FarLeft = !partyOnLeft;
        float middleY = CellGrid.BottomY + (CellGrid.TopY - CellGrid.BottomY) * 0.5f;

        Vector3 partyAnchor = PlayerPosOverride ?? new Vector3(partyOnLeft ? CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 2 : CellGrid.FarRightX - CellGrid.WIDTH_OF_CELL * 2, middleY, 0);
        // The override is cleared once read, so it applies to one fight only.
        PlayerPosOverride = null;

        int index = 0;
        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty(false, true))
        {
            BaseUnitStageObject stageObject = member.StageObject;
            if (stageObject == null)
            {
                continue;
            }
            Cell cell = CurrentCell(stageObject);
            if (cell == null)
            {
                // Slots fill three rows per column, moving one cell toward the party's own edge
                // per column. Example: index 4 gives column 1 and row offset 0, and index 0 gives
                // column 0 and half a cell down. Members skipped for having no stage object do not
                // advance the index.
                Vector3 desired = member.BattlePositionSet ? stageObject.transform.position
                    : partyAnchor + new Vector3((partyOnLeft ? -1 : 1) * (index / 3) * CellGrid.WIDTH_OF_CELL, ((index % 3) - 1) * CellGrid.HEIGHT_OF_CELL * 0.5f, 0);
                cell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(desired, true, cells);
            }
            if (cell != null)
            {
                units.Add(SpawnUnit(member, cell, stageObject));
                stageObject.SetFacing(partyOnLeft);
            }
            index++;
        }

        List<Vector3> groupPositions = GetEnemyGroupPositions(0, FarLeft);
        CombatEncounter encounter = CombatEngineTIO.Instance.CurrentCombatEncounter;
        index = 0;
        foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            BaseUnitStageObject stageObject = enemy.StageObject;
            if (stageObject == null)
            {
                continue;
            }
            Vector3 desired;
            // Without an encounter, {-1, -1} sends the enemy to the fallback branches below.
            int[] formation = encounter != null ? encounter.GetCombatPos(enemy.UNIQUE_ID) : new int[] { -1, -1 };
            if (formation[0] >= 0)
            {
                // FRONT is the column nearest the party, TOP the upper row
                int cellsFromEdge = (int)CombatPositionCol.TOTAL - formation[0];
                desired = new Vector3(FarLeft ? CellGrid.FarLeftX + cellsFromEdge * CellGrid.WIDTH_OF_CELL : CellGrid.FarRightX - cellsFromEdge * CellGrid.WIDTH_OF_CELL,
                    middleY + (1 - formation[1]) * CellGrid.HEIGHT_OF_CELL, 0);
            }
            else if (stageObject.transform.position.x > -9000f)
            {
                // already put somewhere by the encounter
                desired = stageObject.transform.position;
            }
            else
            {
                // The modulo wraps, so with more enemies than spots, later enemies reuse earlier
                // spots.
                desired = groupPositions[index % groupPositions.Count];
            }
            Cell cell = CurrentCell(stageObject) ?? CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(desired, true, cells);
            if (cell != null)
            {
                units.Add(SpawnUnit(enemy, cell, stageObject));
                stageObject.SetFacing(!FarLeft);
            }
            index++;
        }
        return units;
    }

    // The cell a unit already stands on for this fight, if it has one.
    private static Cell CurrentCell(BaseUnitStageObject stageObject)
    {
        Cell cell = stageObject.Cell;
        // A cell is kept only if it is valid in combat, holds no unit or this one, and its
        // occupying object matches its unit.
        if (cell != null && cell.ValidHexInCombat && (cell.Unit == null || cell.Unit == stageObject) && cell.OccupyingObject == cell.Unit)
        {
            return cell;
        }
        return null;
    }

    public Unit SpawnUnit(BaseClass character, Cell cell, Unit unit)
    {
        // The old cell is released only if it still points at this unit, so another unit's
        // occupancy is not cleared.
        if (unit.Cell != null && unit.Cell != cell && unit.Cell.Unit == unit)
        {
            unit.Cell.SetOccupiedObject(null);
        }
        unit.Cell = cell;
        cell.SetOccupiedObject(unit as BaseUnitStageObject);
        Vector3 target = cell.transform.position;
        bool onStage = unit.transform.position.x > -9000f;
        // The unit walks only when walking is animated, it is already on stage (x above -9000) and
        // more than 1 unit away; otherwise it is placed at once. Initialize and the event run
        // without waiting for the walk.
        if (CombatEngineTIO.Instance.CellGrid.AnimateWalkingToCells && onStage && Vector2.Distance(unit.transform.position, target) > 1f)
        {
            StartCoroutine(WalkToCell(character, unit, target));
        }
        else
        {
            unit.transform.position = target;
        }
        unit.Initialize();
        EventManager.Instance.TriggerOnEnterCombatCellEvent(cell, character);
        return unit;
    }

    private IEnumerator WalkToCell(BaseClass character, Unit unit, Vector3 target)
    {
        // Without a movement speed, the walk uses four cell widths per second.
        float speed = unit.MovementSpeed > 0 ? unit.MovementSpeed * 1.25f : CellGrid.WIDTH_OF_CELL * 4f;
        character.SetAnimFloat("Speed", character.IsGoodGuy ? 100 : 1);
        // The loop ends within 1 unit of the target, or when the unit is destroyed, then snaps it
        // onto the target.
        while (unit != null && Vector2.Distance(unit.transform.position, target) > 1f)
        {
            unit.transform.position = Vector3.MoveTowards(unit.transform.position, target, Time.deltaTime * speed);
            yield return null;
        }
        if (unit != null)
        {
            unit.transform.position = target;
            character.SetAnimFloat("Speed", 0);
        }
    }

    /// <summary>
    /// Spots for an enemy group: the three columns nearest the enemies' edge of the grid (moved inwards by offset columns), every other row.
    /// </summary>
    public static List<Vector3> GetEnemyGroupPositions(int offset, bool farLeft)
    {
        List<Vector3> positions = new List<Vector3>();
        // For each of the three columns, y starts half a cell above the bottom and steps one cell
        // height. Example: a grid four cells high gives four spots per column, twelve in all. If
        // the grid is too short for any spot, one spot at the edge's middle is returned instead.
        for (int col = 1; col <= 3; col++)
        {
            float x = farLeft ? CellGrid.FarLeftX + (col + offset) * CellGrid.WIDTH_OF_CELL : CellGrid.FarRightX - (col + offset) * CellGrid.WIDTH_OF_CELL;
            for (float y = CellGrid.BottomY + CellGrid.HEIGHT_OF_CELL * 0.5f; y < CellGrid.TopY; y += CellGrid.HEIGHT_OF_CELL)
            {
                positions.Add(new Vector3(x, y, 0));
            }
        }
        if (positions.Count == 0)
        {
            positions.Add(new Vector3(farLeft ? CellGrid.FarLeftX : CellGrid.FarRightX, (CellGrid.TopY + CellGrid.BottomY) * 0.5f, 0));
        }
        return positions;
    }
}
