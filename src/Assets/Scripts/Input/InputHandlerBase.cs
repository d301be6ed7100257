using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class of every screen that takes input. A screen registers the actions it wants with the TioInputManager
/// (into Inputs) while it is enabled; the manager hands each action to the newest screen first and, once a screen with
/// HasSoloFocus has been reached, to no screen below it. Hints are the button hints the screen shows in the hint bar.
/// </summary>
public class InputHandlerBase : MonoBehaviour
{
    public List<TioInputRegister> Inputs = new List<TioInputRegister>();
    public List<HintObject> Hints = new List<HintObject>();

    /// <summary>when true, screens opened before this one get no input while it is open</summary>
    public bool HasSoloFocus;

    /// <summary>false for screens (the system hud) whose hints are not put in the hint bar</summary>
    public bool NeedsHintBar = true;

    public virtual void OnEnable()
    {
        RemoveRegisteredInputs();
    }

    protected virtual void OnDisable()
    {
        RemoveRegisteredInputs();
    }

    /// <summary>the Cancel action closes the screen through OnCloseButton</summary>
    protected void AddCloseOnCancel()
    {
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, CloseOnCancel, this));
    }

    private bool CloseOnCancel(string action, HandledInputObject inputValue)
    {
        if (action == TioInputAction.CANCEL && inputValue.AsBool)
        {
            OnCloseButton();
            return true;
        }
        return false;
    }

    /// <summary>what the screen does when it is closed by its close button or by Cancel; screens override it</summary>
    protected virtual void OnCloseButton()
    {
    }

    public void RemoveRegisteredInputs()
    {
        if (Inputs == null)
        {
            Inputs = new List<TioInputRegister>();
            return;
        }
        TioInputManager manager = TioInputManager.Instance;
        if (manager != null)
        {
            foreach (TioInputRegister input in Inputs)
            {
                manager.RemoveRegisteredInput(input);
            }
        }
        Inputs.Clear();
    }

    /// <summary>puts this screen's hints in the hint bar (each action once)</summary>
    public virtual void UpdateHints()
    {
        TioInputManager manager = TioInputManager.Instance;
        // a hidden hint bar takes no hints (its new hint objects would be inactive); they go in when it is shown
        if (!NeedsHintBar || manager == null || Hints == null || (manager.HintBar != null && !manager.HintBar.gameObject.activeInHierarchy))
            return;

        foreach (HintObject hint in Hints)
        {
            manager.RemoveHint(hint.Input);
            manager.AddHint(hint.Input, hint.Text);
        }
    }

    /// <summary>takes the hint of this action out of Hints and out of the hint bar</summary>
    public void RemoveHint(string input)
    {
        Hints.RemoveAll(h => h.Input == input);
        if (TioInputManager.Instance != null)
            TioInputManager.Instance.RemoveHint(input);
    }

    /// <summary>a list item of the screen was chosen; screens with lists override it</summary>
    public virtual void SelectItem(GridListItem item)
    {
    }

    public virtual void SelectItem(GridListItem item, GameObject go)
    {
        SelectItem(item);
    }
}
