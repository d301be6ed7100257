using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hexagonal cell. Cells are laid out in rows (offset coordinates: column, row; odd rows shifted half a cell right,
/// rows going up); distances and directions are worked out in cube coordinates.
/// </summary>
public abstract class Hexagon : Cell
{
    public HexGridType HexGridType = HexGridType.odd_r;

    // x = column, y = row
    public Vector2 OffsetCoord;

    // Cube coordinates in the order of HexDirection (LEFT, UP_LEFT, UP_RIGHT, RIGHT, DOWN_RIGHT, DOWN_LEFT).
    private static readonly int[,] Directions =
    {
        { -1, 1, 0 },
        { -1, 0, 1 },
        { 0, -1, 1 },
        { 1, -1, 0 },
        { 1, 0, -1 },
        { 0, 1, -1 },
    };

    public Vector3 CubeCoord
    {
        get { return OffsetToCube(OffsetCoord, HexGridType); }
    }

    public static Vector3 OffsetToCube(Vector2 offset, HexGridType type)
    {
        int col = Mathf.RoundToInt(offset.x);
        int row = Mathf.RoundToInt(offset.y);
        int x = col, z = row;
        switch (type)
        {
            case HexGridType.odd_r: x = col - (row - (row & 1)) / 2; z = row; break;
            case HexGridType.even_r: x = col - (row + (row & 1)) / 2; z = row; break;
            case HexGridType.odd_q: x = col; z = row - (col - (col & 1)) / 2; break;
            case HexGridType.even_q: x = col; z = row - (col + (col & 1)) / 2; break;
        }
        return new Vector3(x, -x - z, z);
    }

    public static Vector2 CubeToOffset(Vector3 cube, HexGridType type)
    {
        int x = Mathf.RoundToInt(cube.x);
        int z = Mathf.RoundToInt(cube.z);
        switch (type)
        {
            case HexGridType.odd_r: return new Vector2(x + (z - (z & 1)) / 2, z);
            case HexGridType.even_r: return new Vector2(x + (z + (z & 1)) / 2, z);
            case HexGridType.odd_q: return new Vector2(x, z + (x - (x & 1)) / 2);
            default: return new Vector2(x, z + (x + (x & 1)) / 2);
        }
    }

    public override int GetDistance(Cell other)
    {
        Hexagon hex = other as Hexagon;
        if (hex == null)
        {
            return int.MaxValue;
        }
        Vector3 a = CubeCoord;
        Vector3 b = hex.CubeCoord;
        return Mathf.RoundToInt((Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z)) / 2f);
    }

    public override Cell GetCelInDirection(HexDirection direction)
    {
        if (Grid == null || direction < 0 || direction >= HexDirection.TOTAL_DIRECTIONS)
        {
            return null;
        }
        int d = (int)direction;
        Vector3 cube = CubeCoord + new Vector3(Directions[d, 0], Directions[d, 1], Directions[d, 2]);
        return Grid.GetCellAt(CubeToOffset(cube, HexGridType));
    }

    public override List<Cell> GetNeighbours(bool onlyValid = false)
    {
        List<Cell> neighbours = new List<Cell>();
        for (HexDirection d = HexDirection.LEFT; d < HexDirection.TOTAL_DIRECTIONS; d++)
        {
            Cell c = GetCelInDirection(d);
            if (c != null && (!onlyValid || (c.ValidHexInCombat && !c.ForceUntargettable)))
            {
                neighbours.Add(c);
            }
        }
        return neighbours;
    }

    /// <summary>
    /// The direction (of the six) that best points from one cell to another.
    /// </summary>
    public static HexDirection GetHexDirection(Cell from, Cell to)
    {
        Hexagon a = from as Hexagon;
        Hexagon b = to as Hexagon;
        if (a == null || b == null)
        {
            return HexDirection.RIGHT;
        }
        Vector3 delta = b.CubeCoord - a.CubeCoord;
        if (delta == Vector3.zero)
        {
            return HexDirection.RIGHT;
        }
        // cube -> flat plane (pointy rows): x to the right, z up
        float px = delta.x + delta.z * 0.5f;
        float py = delta.z * 0.8660254f;
        float angle = Mathf.Atan2(py, px) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360f;
        }
        int sector = Mathf.RoundToInt(angle / 60f) % 6; // 0 right, 1 up right, 2 up left, 3 left, 4 down left, 5 down right
        switch (sector)
        {
            case 0: return HexDirection.RIGHT;
            case 1: return HexDirection.UP_RIGHT;
            case 2: return HexDirection.UP_LEFT;
            case 3: return HexDirection.LEFT;
            case 4: return HexDirection.DOWN_LEFT;
            default: return HexDirection.DOWN_RIGHT;
        }
    }

    /// <summary>
    /// A character is flanked when opponents stand on two opposite sides of it.
    /// </summary>
    public static bool CheckIfFlanked(BaseClass character)
    {
        if (character == null || character.StageObject == null || character.StageObject.Cell == null)
        {
            return false;
        }
        Cell cell = character.StageObject.Cell;
        bool[] opponentAt = new bool[(int)HexDirection.TOTAL_DIRECTIONS];
        for (HexDirection d = HexDirection.LEFT; d < HexDirection.TOTAL_DIRECTIONS; d++)
        {
            Cell c = cell.GetCelInDirection(d);
            if (c != null && c.Unit != null && c.Unit.CharacterClass != null && c.Unit.CharacterClass.IsAlive
                && c.Unit.CharacterClass.IsGoodGuy != character.IsGoodGuy)
            {
                opponentAt[(int)d] = true;
            }
        }
        for (int d = 0; d < 3; d++)
        {
            if (opponentAt[d] && opponentAt[d + 3])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The neighbours of targetCell to the sides of the line from attackerCell, in random order.
    /// </summary>
    public static List<MyHexagon> GetHexToSidesRandomly(Cell attackerCell, Cell targetCell, bool onlyIfNotOccupied, bool onlyHexesAwayFromDestination)
    {
        List<MyHexagon> sides = new List<MyHexagon>();
        int total = (int)HexDirection.TOTAL_DIRECTIONS;
        int away = (int)GetHexDirection(attackerCell, targetCell);
        List<int> offsets = onlyHexesAwayFromDestination ? new List<int> { -1, 1 } : new List<int> { -1, 1, -2, 2 };
        foreach (int offset in offsets)
        {
            MyHexagon hex = targetCell.GetCelInDirection((HexDirection)(((away + offset) % total + total) % total)) as MyHexagon;
            if (hex != null && hex.ValidHexInCombat && (!onlyIfNotOccupied || !hex.IsTaken))
            {
                sides.Add(hex);
            }
        }
        Utility.Shuffle(sides);
        return sides;
    }
}
