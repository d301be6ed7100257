using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI object representing a character in dungeon.
/// </summary>
public class CharacterPortraitUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    private Animator AnimController = null;

    /// <summary>
    /// The TioPlayerStats component attached to this UI object.
    /// </summary>
    [SerializeField]
    private PlayerStatsUI TioPlayerStats = null;

    /// <summary>
    /// True between pointer enter and pointer exit, so other code can poll the current hover state.
    /// </summary>
    public bool IsMouseOver;

    /// <summary>
    /// The trigger name must match a trigger parameter on the assigned animator controller.
    /// </summary>
    public void RunAttackAnim()
    {
        AnimController.SetTrigger("Damage");
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOver = true;
        TioPlayerStats.OnOver();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        IsMouseOver = false;
        TioPlayerStats.OnOff(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        TioPlayerStats.OnClick();
    }
}
