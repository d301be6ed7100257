/*
 * Base for guild management screens that sit under a GuildManagementUi. On enable it looks up that
 * parent; if it finds one, it registers a MoveAlt handler. While the parent's tabs have focus,
 * that handler steps between tabs on vertical input and hands focus to the screen content on
 * rightward input. Closing also notifies the parent, and subclasses supply their own refresh,
 * screen-change and focus behaviour through the virtual members.
 */
using UnityEngine;

/// <summary>
/// Central class for interfacing between screens and the Ui manager.
/// </summary>
public class BaseGuildManagementScreen : InputHandlerBase
{
    [SerializeField]
    protected TioTabs Tabs;

    protected bool IsRestrictiveMode;
    public GuildManagementUi GuildManagementUiScreen;
    public bool MinimalMode;
    public override void OnEnable()
    {
        base.OnEnable();
        GuildManagementUiScreen = transform.GetComponentInParent<GuildManagementUi>();
        if(GuildManagementUiScreen != null)
        {
            // Registered only when a parent exists, since every branch of the handler goes through
            // it.
            Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", GuildHandleInput, this));
        }
        AddCloseOnCancel();
    }
    public virtual bool CanWeChangeScreens()
    {
        return true;
    }
    public virtual void RefreshPage()
    {

    }
    public void CloseButtonCallback()
    {
        OnCloseButton();
    }
    public virtual void SetRestrictiveMode(bool minimalMode)
    {
        // Restrictive mode is switched on whatever the argument is; the argument only sets
        // MinimalMode.
        IsRestrictiveMode = true;
        MinimalMode = minimalMode;
    }
    protected override void OnCloseButton()
    {
        base.OnCloseButton();
        if(GuildManagementUiScreen != null)
            GuildManagementUiScreen.OnClose();
    }
    private bool GuildHandleInput(string action, HandledInputObject inputValue)
    {
        bool handled = false;
        if(action == "MoveAlt" && GuildManagementUiScreen != null && GuildManagementUiScreen.AreTabsInFocus)
        {
            // Down (negative y) moves to the next tab (+1) and up moves to the previous (-1).
            // Because y is checked before x, a diagonal input changes tabs.
            if (inputValue.AsVector2.y < 0)
            {
                GuildManagementUiScreen.ChangeToScreenFocus(1);
                handled = true;
            }
            else if (inputValue.AsVector2.y > 0)
            {
                GuildManagementUiScreen.ChangeToScreenFocus(-1);
                handled = true;
            }
            else if (inputValue.AsVector2.x > 0)
            {
                // Returns false even though focus moved to the content.
                FocusOnScreenContent();
            }
        }
        return handled;
    }
    protected virtual void FocusOnScreenContent()
    {
        if (GuildManagementUiScreen != null)
            GuildManagementUiScreen.ClearTabsFromFocus();
    }
    
}
