/*
 * A ScrollRect for grid lists that ignores pointer dragging. It moves a highlight and a selection
 * between GridListItem children in response to directional and scroll-wheel input. A move becomes
 * a target position one cell-plus-spacing step away in content space, and the child nearest that
 * point becomes highlighted and selected. At the grid edges the OnFocusOffList callbacks let the
 * owning screen move focus elsewhere, and FocusOnPosition and ForceScrollRect scroll the content
 * by whole rows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;

/// <summary>
/// Custom Scroll rect
/// </summary>
public class TioScrollRect : ScrollRect
{
    /// <summary>
    /// Stays zero unless Awake finds a GridLayoutGroup on the content.
    /// </summary>
    private Vector2 spacing = Vector2.zero;
    /// <summary>
    /// Taken from the content object only, and required by the row-scrolling methods; LayoutGroup
    /// is the first grid layout found on this object or its children and supplies constraintCount
    /// for edge detection.
    /// </summary>
    private GridLayoutGroup Grid;
    public GridLayoutGroup LayoutGroup;
    public GridListItem CurrentHighlight;
    public GridListItem CurrentSelection;
    public OnFocusOffList OnFocusOffListLeft;
    public OnFocusOffList OnFocusOffListRight;
    public OnFocusOffList OnFocusOffListUp;
    public OnFocusOffList OnFocusOffListDown;
    public OnFocusOffList OnFocusList;
    public OnChangeFocus FocusChangeCallback;
    public InputHandlerBase Screen;

    float lastFocusChange;

    public delegate void OnChangeFocus(GridListItem item);
    public delegate void OnFocusOffList();

    /// <summary>
    /// The drag handlers are empty overrides, so mouse dragging does not scroll the list.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
    }

    public override void OnDrag(PointerEventData eventData)
    {
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Without a content grid the current highlight's size is used as the cell size, so that path
    /// needs a highlight to exist.
    /// </summary>
    Vector2 cellSize
    {
        get
        {
            if (Grid == null)
                return CurrentHighlight.RT.sizeDelta;
            else
                return Grid.cellSize;
        }
    }
    public Vector2 GetSize()
    {
        return transform.parent.GetComponent<RectTransform>().sizeDelta;
    }

    protected override void Awake()
    {
        base.Awake();

        LayoutGroup = GetComponentInChildren<GridLayoutGroup>();
        Screen = GetComponentInParent<InputHandlerBase>();
        Grid = content.GetComponent<GridLayoutGroup>();
        if (Grid != null && content.childCount > 0)
        {
            // The first child is highlighted at start, but only when the content has a grid.
            CurrentHighlight = content.GetChild(0).GetComponent<GridListItem>();
            if (CurrentHighlight != null)
                CurrentHighlight.SetHighlight(true);
            spacing = Grid.spacing;
        }
    }
    public void SetCurSelection()
    {
        if (content.childCount > 0)
        {
            GridListItem item = content.GetChild(0).GetComponent<GridListItem>();
            SetCurSelection(item);
        }
    }
    public Vector2 GetFocusPosition()
    {
        if (CurrentHighlight != null)
            return CurrentHighlight.GetComponent<RectTransform>().anchoredPosition;

        return Vector2.zero;
    }
    public void SetCurSelection(GridListItem item)
    {
        if (CurrentSelection != null)
            CurrentSelection.SetCurSelection(false);

        CurrentSelection = item;
		// The highlight follows the selection. Only the previous selection's marker is cleared
		// here, not the previous highlight's.
		CurrentHighlight = item;

        if (CurrentSelection != null)
        {
            CurrentSelection.SetCurSelection(true);
            // OnFocusList fires only for a non-null item.
            OnFocusList?.Invoke();
        }

    }
    public void SetCurHighlight(GridListItem item)
    {
        if (CurrentHighlight != null)
            CurrentHighlight.SetHighlight(false);
        CurrentHighlight = item;
        if (CurrentHighlight != null)
        {
            CurrentHighlight.SetHighlight(true, false);
            FocusChangeCallback?.Invoke(item);
        }
    }
    public void SelectItem()
    {
        if (CurrentSelection != null)
        {
            CurrentSelection.OnSelect();
        }
    }
    public void FocusOnPosition(Vector2 pos)
    {
        if (Grid == null)
            return;
        // Scrolls one row at a time and calls itself again until the position is in view. A
        // positive pos.y plus content offset means the position is above the top, so the content
        // shifts down a row. Below the viewport height plus one row, it shifts up.
        if(pos.y + content.anchoredPosition.y > 0)
        {
            ForceScrollRect(-1);
            FocusOnPosition(pos);
            return;
        }
        if(pos.y + content.anchoredPosition.y < -(viewport.rect.height + (cellSize.y+spacing.y)))
        {
            ForceScrollRect(1);
            FocusOnPosition(pos);
        }
    }
    public bool FocusBasedOnPosition(Vector2 position)
    {
        GridListItem last = CurrentHighlight;
        // A linear nearest-child search. Any child beats the starting distance of 99999, and an
        // exact position match stops the search early.
        var minDist = 99999f;
        int counter = 0;
        for (int i = 0; i < content.childCount; i++)
        {
            var child = content.GetChild(i);
            var childItem = child.GetComponent<GridListItem>();

            var pos = childItem.RT.anchoredPosition;
            var dist = Vector2.Distance(position, pos);

            if(dist < minDist)
            {
                minDist = dist;
                counter = i;
                if (position == pos)
                    break;
            }

        }
        // With no children nothing changes and the method returns false.
        if (content.childCount > 0)
        {
            if (CurrentHighlight != null)
                CurrentHighlight.SetHighlight(false);

            CurrentHighlight = content.GetChild(counter).GetComponent<GridListItem>();
            CurrentHighlight.SetHighlight(true);
            SetCurSelection(CurrentHighlight);
        }
        // Returns whether the highlighted item changed; a move that lands back on the same nearest
        // cell returns false.
        return last != CurrentHighlight;
    }
    public bool ChangeGridFocus(Vector2 change)
    {
        // With no highlight the first child is selected instead, and this counts as a change.
        if(CurrentHighlight == null)
        {
            SetCurSelection();
            return true;
        }
        // With 100x50 cells and 10x10 spacing the step is (110, 60), so a change of (1, 0) targets
        // the point 110 to the right of the current cell.
        var totalMove = new Vector2(cellSize.x + spacing.x, cellSize.y + spacing.y);
        return FocusBasedOnPosition(CurrentHighlight == null ? Vector2.zero : CurrentHighlight.RT.anchoredPosition + totalMove * change);
    }
    public void ForceScrollRect(int rowChange)
    {
        if (Grid != null)
        {
            var totalMove = cellSize.y + spacing.y;
            content.anchoredPosition += new Vector2(0, totalMove * rowChange);
        }
    }

    public bool HandleInput(string action, HandledInputObject inputValue)
    {
        switch (action)
        {
            case "ScrollWheel":
                if (inputValue.AsFloat != 0)
                {
                    float height = content.sizeDelta.y;
                    // About 64 content units per unit of wheel input, made normalized by dividing
                    // by the content height; 1.0 on content 640 tall adds 0.1.
                    float moveAmount = 64 * inputValue.AsFloat / height;

                    verticalNormalizedPosition += moveAmount;
                    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);

                    return true;
                }
                break;
            case "MoveAlt":
                {
                    if (inputValue.AsVector2.magnitude != 0)
                    {
                        if (CurrentHighlight == null)
                        {
                            // With no highlight this only scrolls toward the top position; nothing
                            // gets highlighted.
                            FocusOnPosition(Vector2.zero);
                            break;
                        }
                        Vector2 totalChange = Vector2.zero;
                        // Column and row come from the sibling index and constraintCount: index 7
                        // with 3 columns is column 1, row 2. maxY is the last row, so 8 children
                        // in 3 columns gives row 2.
                        int x = CurrentHighlight.transform.GetSiblingIndex() % LayoutGroup.constraintCount;
                        int y = CurrentHighlight.transform.GetSiblingIndex() / LayoutGroup.constraintCount;
                        int maxY = (content.childCount - 1) / LayoutGroup.constraintCount;
                        if (inputValue.AsVector2.x > 0)
                        {
                            totalChange += new Vector2(1, 0);
                            // Each edge check returns before any move, so pushing toward an edge
                            // hands focus off rather than wrapping.
                            if (x == LayoutGroup.constraintCount - 1)
                            {
                                OnFocusOffListRight?.Invoke();
                                return true;
                            }
                        }
                        else if (inputValue.AsVector2.x < 0)
                        {
                            totalChange += new Vector2(-1, 0);
                            if (x == 0)
                            {
                                OnFocusOffListLeft?.Invoke();
                                return true;
                            }
                        }
                        // Horizontal and vertical parts add together, so a diagonal moves
                        // diagonally unless either part hits an edge first.
                        if (inputValue.AsVector2.y > 0)
                        {
                            totalChange += new Vector2(0, 1);
                            if (y == 0)
                            {
                                OnFocusOffListUp?.Invoke();
                                return true;
                            }
                        }
                        else if (inputValue.AsVector2.y < 0)
                        {
                            totalChange += new Vector2(0, -1);
                            if (y == maxY)
                            {
                                OnFocusOffListDown?.Invoke();
                                return true;
                            }
                        }
                        return ChangeGridFocus(totalChange);
                    }
                    else
                    {
                        lastFocusChange = 0;
                    }
                }
                break;
            default:
                return false;
        }
        // Handled moves return from inside the switch. Reaching this line means nothing was
        // handled, including a zero wheel value or a MoveAlt with no highlight.
        return false;
    }
}
