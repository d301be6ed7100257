/*
 * Base behaviour for a row or cell in a TioScrollRect list. It turns pointer hover and clicks into
 * highlight and select events and shows optional highlight and selection backgrounds. It also
 * reports to the owning scroll rect and to callbacks its owner assigns. Awake finds the scroll
 * rect and sets the starting visuals, and subclasses override SetHighlight and OnSelect while
 * calling the base versions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridListItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    public delegate void OnItemSelected(GridListItem element);
    public OnItemSelected SelectedCallback;
    public OnItemSelected HighlightedCallback;

    [SerializeField] protected GameObject HighlightBG;
    [SerializeField] protected GameObject SelectedBG;

    public RectTransform RT;
    public TioScrollRect TioSR;

    private bool IsButton = false;

    public bool ShowSelectionBG = false; 

    public virtual void Awake()
    {
        // Unity objects convert to bool, so this is true when a Button component is present.
        IsButton = GetComponent<Button>();

        Transform parent = transform.parent;

        if (parent != null)
        {
            // Checks the parent and up to four more ancestors for a TioScrollRect, stopping early
            // at the root; TioSR stays null if none is found.
            for (int i = 0;i < 5;i++)
            {
                TioSR = parent.GetComponent<TioScrollRect>();

                if (TioSR != null || parent.parent == null)
                {
                    break;
                }
                else
                {
                    parent = parent.parent;
                }
            }
        }

        if (SelectedBG != null)
        {
            SelectedBG.gameObject.SetActive(false);
        }

        RT = GetComponent<RectTransform>();

        SetHighlight(false);
        SetCurSelection(false);
    }

    public virtual void SetHighlight(bool visible)
    {
        SetHighlight(visible, false);
    }

    public virtual void SetHighlight(bool visible, bool updateFocusPos)
    {
        if (IsButton)
        {
            if (visible)
            {
                // Drives the Button's own hover transition with no event data, so keyboard focus
                // looks the same as pointer hover.
                GetComponent<Button>().OnPointerEnter(null);
            }
            else
            {
                GetComponent<Button>().OnPointerExit(null);
            }
        }

        if (HighlightBG != null)
        {
           HighlightBG.SetActive(visible);

            if (visible)
            {
                // HighlightedCallback fires only when a HighlightBG is assigned.
                HighlightedCallback?.Invoke(this);
            }
        }

        if (updateFocusPos && visible && TioSR != null)
        {
            TioSR.FocusOnPosition(RT.localPosition);
        }

    }

    public bool IsHighlighted
    {
        get
        {
            // Reads HighlightBG directly, so it needs HighlightBG to be assigned.
            return HighlightBG.gameObject.activeSelf;
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        OnSelect();
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.UiHover);

        if (TioSR != null)
        {
            TioSR.SetCurHighlight(this);
        }

        SetHighlight(true);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetHighlight(false);
    }

    public void SetCurSelection(bool vis)
    {
        if (SelectedBG != null && ShowSelectionBG)
        {
            SelectedBG.SetActive(vis);
        }
    }

    public virtual void OnSelect()
    {
        // The callback runs before the scroll rect records this item as its selection.
        SelectedCallback?.Invoke(this);

        if (TioSR != null)
        {
            TioSR.SetCurSelection(this);
        }
    }

}
