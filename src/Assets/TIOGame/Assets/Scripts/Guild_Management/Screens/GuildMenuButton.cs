/*
 * A UI button that takes focus away from the guild-management tab strip when hovered and then runs
 * the normal hover behavior.
 */
using UnityEngine.EventSystems;

public class GuildMenuButton : UnityEngine.UI.Button
{
    private GuildManagementUi GuildManagementUiScreen;

    protected override void Awake()
    {
        base.Awake();
        GuildManagementUiScreen = GetComponentInParent<GuildManagementUi>();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        GuildManagementUiScreen.ClearTabsFromFocus();
        base.OnPointerEnter(eventData);
    }
}
