/*
 * Adds the scene side to the hex cell. On wake it makes sure four corner transforms exist just
 * inside the outline. OnMarkChanged recolours the fill sprite from the highlight, or from the turn
 * mark when no highlight is set. ApplyFireToCell either spawns a fire child object or extends the
 * one already burning. Corners are moved only while they sit at this cell's own centre, so corners
 * placed by hand keep their spot.
 */
using UnityEngine;

/// <summary>
/// The game's hex cell: the obstacle on it, the corner points used for line of sight, and its highlight.
/// </summary>
public class MyHexagon : Hexagon
{
    // Obstacle standing on this hex (set by CombatGridObstacle.SetHex).
    [System.NonSerialized]
    public CombatGridObstacle Obstacle;

    // Corner points of the hex, the ends of the line of sight rays.
    public Transform Top;
    public Transform Left;
    public Transform Right;
    public Transform Bottom;

    // Shows the highlight colour.
    public SpriteRenderer Fill;
    public GameObject FirePrefab;
    public Animator ClickAnimator;

    /// <summary>
    /// These tints are used only when Highlight is None, so any highlight wins over the turn mark,
    /// even OutOfRange, which is clear.
    /// </summary>
    private static readonly Color AllyTurnColor = new Color(0.3f, 0.8f, 1f, 0.6f);
    private static readonly Color EnemyTurnColor = new Color(1f, 0.3f, 0.3f, 0.6f);

    public void Awake()
    {
        // just inside the hex's outline
        Top = PlaceCorner(Top, "Top", new Vector3(0, CellGrid.HEIGHT_OF_CELL * 0.3f, 0));
        // Offsets are 30% of the cell height up and down and 45% of the width sideways.
        Bottom = PlaceCorner(Bottom, "Bottom", new Vector3(0, -CellGrid.HEIGHT_OF_CELL * 0.3f, 0));
        Left = PlaceCorner(Left, "Left", new Vector3(-CellGrid.WIDTH_OF_CELL * 0.45f, 0, 0));
        Right = PlaceCorner(Right, "Right", new Vector3(CellGrid.WIDTH_OF_CELL * 0.45f, 0, 0));
    }

    // A corner left at the hex's centre (or missing) is put at its place on the outline.
    private Transform PlaceCorner(Transform corner, string cornerName, Vector3 localPosition)
    {
        // A new corner is parented with worldPositionStays false, so its local position is zero
        // and the check below always places it.
        if (corner == null)
        {
            corner = new GameObject(cornerName).transform;
            corner.SetParent(transform, false);
        }
        // A corner under another parent, or one already offset, keeps its position.
        if (corner.parent == transform && corner.localPosition == Vector3.zero)
        {
            corner.localPosition = localPosition;
        }
        return corner;
    }

    protected override void OnMarkChanged()
    {
        if (Fill == null)
        {
            return;
        }

        // Starts clear, so None and any value not listed leave the fill hidden unless a turn mark
        // applies below.
        Color color = Color.clear;
        switch (Highlight)
        {
            // Area highlights are stronger when HighlightFullCell is set: alpha 0.6 against 0.35
            // (or 0.4 for the Extra and Affected kinds).
            case CellHighlight.Reachable: color = new Color(0.2f, 0.5f, 1f, HighlightFullCell ? 0.6f : 0.35f); break;
            case CellHighlight.ReachableWithSprint: color = new Color(1f, 0.85f, 0.2f, HighlightFullCell ? 0.6f : 0.35f); break;
            case CellHighlight.MoveTarget: color = new Color(0.2f, 1f, 0.3f, 0.7f); break;
            case CellHighlight.SprintTarget: color = new Color(1f, 0.85f, 0.2f, 0.8f); break;
            case CellHighlight.OutOfRange: color = Color.clear; break;
            case CellHighlight.Obstructed: color = new Color(0.4f, 0.4f, 0.4f, 0.4f); break;
            case CellHighlight.Attackable: color = new Color(1f, 0.2f, 0.2f, 0.35f); break;
            case CellHighlight.AttackableTarget: color = new Color(1f, 0.1f, 0.1f, 0.8f); break;
            case CellHighlight.AttackableTargetExtra: color = new Color(1f, 0.3f, 0.1f, HighlightFullCell ? 0.6f : 0.4f); break;
            case CellHighlight.AllyTargettable: color = new Color(0.2f, 1f, 0.8f, 0.35f); break;
            case CellHighlight.AllyTarget: color = new Color(0.2f, 1f, 0.8f, 0.8f); break;
            case CellHighlight.AllyTargetAffected: color = new Color(0.2f, 1f, 0.8f, HighlightFullCell ? 0.6f : 0.4f); break;
        }

        if (Highlight == CellHighlight.None && CurrentTurnMark != TurnMark.None)
        {
            color = CurrentTurnMark == TurnMark.Ally ? AllyTurnColor : EnemyTurnColor;
        }

        Fill.color = color;
        // The renderer is switched off at zero alpha. For example, OutOfRange with no turn mark
        // hides the fill entirely.
        Fill.enabled = color.a > 0;
    }

    public override FireOnTile ApplyFireToCell(HexDirection direction, int numTurns)
    {
        // Cells not valid in combat never burn, and callers get null.
        if (!ValidHexInCombat)
        {
            return null;
        }

        // A cell holds one fire. An existing one is kept and its remaining turns become the larger
        // value: 1 left with 3 applied gives 3, and 5 left with 3 applied stays 5.
        FireOnTile fire = GetComponentInChildren<FireOnTile>();
        if (fire != null)
        {
            // already burning: keep it going
            fire.DestroyInNumTurns = Mathf.Max(fire.DestroyInNumTurns, numTurns);
            return fire;
        }

        // Without a prefab an empty object is used, and the component is added below, so a fire
        // exists either way.
        GameObject fireObject = FirePrefab != null ? Instantiate(FirePrefab) : new GameObject("FireOnTile");
        fireObject.transform.SetParent(transform, false);
        fireObject.transform.localPosition = Vector3.zero;

        // the flames lean the way the fire spreads
        bool towardsLeft = direction == HexDirection.LEFT || direction == HexDirection.UP_LEFT || direction == HexDirection.DOWN_LEFT;
        Vector3 scale = fireObject.transform.localScale;
        // Negating x keeps the prefab's size. LEFT, UP_LEFT and DOWN_LEFT mirror it, and the other
        // three directions leave it positive.
        scale.x = Mathf.Abs(scale.x) * (towardsLeft ? -1 : 1);
        fireObject.transform.localScale = scale;

        fire = fireObject.GetComponent<FireOnTile>();
        if (fire == null)
        {
            fire = fireObject.AddComponent<FireOnTile>();
        }
        // A new fire starts at its full length, and OurCell links it back to this cell.
        fire.InitialFireLength = numTurns;
        fire.DestroyInNumTurns = numTurns;
        fire.OurCell = this;
        return fire;
    }

    public override void PlayClickToMove()
    {
        // A cell without a click animator simply shows no feedback.
        if (ClickAnimator != null)
        {
            ClickAnimator.SetTrigger("ClickToMove");
        }
    }
}
