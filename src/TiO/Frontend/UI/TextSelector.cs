/*
 * Left/right selector that cycles through a list of strings, showing the current one with an
 * optional tooltip for each item. SetTextList replaces the list, moves to index 0 and stores the
 * callbacks. The arrow handlers play a toggle sound, step the index through SetIndex, then pass
 * the resulting index to the matching callback. SetIndex also enables or disables the control
 * according to the list size.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextSelector : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI Text;

    [SerializeField]
    private TextMeshProUGUI Label;

    [SerializeField]
    private TextWithTooltip Tooltip;

    [SerializeField]
    private TextWithTooltip TextTooltip;

    private OnPressCallback LeftCb;
    private OnPressCallback RightCb;
    public List<string> TextList = new List<string>();
    public List<string> ToolTipTextList = new List<string>();

    private int Index = 0;

    public bool Wrap = true;

    public Button Left;
    public Button Right;

    public delegate void OnPressCallback(int newIndex);

    public void Awake()
    {
    }

    public int GetIndex()
    {
        return Index;
    }

    public void SetLabel(string label)
    {
        Label.SetText(label);
    }

    public void SetEnabled(bool enabled)
    {
        Left.interactable = enabled;
        Right.interactable = enabled;

        if (enabled)
        {
            Label.color = Utility.HexToColor(0xe0dbca);
            Text.color = Utility.HexToColor(0x9f9583);
        }
        else
        {
            Label.color = Color.gray;
            Text.color = Color.gray;
        }
    }

    public void SetLeftArrowEnabled(bool enabled)
    {
        Left.interactable = enabled;
    }

    public void SetRightArrowEnabled(bool enabled)
    {
        Right.interactable = enabled;
    }

    public void SetTextList(List<string> list, OnPressCallback leftCb = null, OnPressCallback rightCb = null)
    {
        TextList = list;
        // SetIndex runs before the new callbacks are stored and never calls them, so loading a
        // list fires no press callback.
        SetIndex(0);
        LeftCb = leftCb;
        RightCb = rightCb;
    }

    public void SetTextTooltips(List<string> tooltips)
    {
        ToolTipTextList = tooltips;
    }

    public void SetLabelTooltip(string text)
    {
        Tooltip.SetTooltip(text);
    }

    public void SetIndex(int index)
    {
        // An empty list shows a placeholder, clears the item tooltip and disables the control, and
        // Index keeps its old value.
        if (TextList.Count == 0)
        {
            Text.SetText("---");
            if (TextTooltip != null) TextTooltip.SetTooltip("");

            SetEnabled(false);
        }
        else
        {
            // A single entry leaves nothing to cycle to, so the arrows are disabled.
            if (TextList.Count == 1)
            {
                SetEnabled(false);
            }
            else
            {
                SetEnabled(true);
            }

            if (Wrap)
            {
                // Wrapping jumps past either end to the other end: with 3 items, -1 becomes 2 and
                // 3 becomes 0.
                Index = index;

                if (Index < 0)
                {
                    Index = TextList.Count - 1;
                }
                else if (Index >= TextList.Count)
                {
                    Index = 0;
                }
            }
            else
            {
                // Without wrapping the index is clamped: with 3 items, 5 becomes 2 and -1 becomes
                // 0.
                Index = Mathf.Min(TextList.Count - 1, Mathf.Max(0, index));
            }

            Text.SetText(TextList[Index]);

            if (TextTooltip != null)
            {
                // Items with no matching entry in ToolTipTextList get an empty tooltip.
                if (Index < ToolTipTextList.Count)
                {
                    TextTooltip.SetTooltip(ToolTipTextList[Index]);
                }
                else
                {
                    TextTooltip.SetTooltip("");
                }
            }
        }
    }

    public void OnLeftPress()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Toggle);
        SetIndex(Index - 1);

        // The callback receives Index after SetIndex has wrapped or clamped it.
        if (LeftCb != null)
        {
            LeftCb(Index);
        }
    }

    public void OnRightPress()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Toggle);
        SetIndex(Index + 1);

        if (RightCb != null)
        {
            RightCb(Index);
        }
    }
}
