/*
 * A draggable character portrait. Starting a drag records its slot and position, lifts it to the
 * grandparent so it can move freely, and publishes it in the static CurrentObjectBeingDragged.
 * Drop targets clear that field when they accept the portrait; if it is still set when the drag
 * ends, the portrait is restored. A right-click toggles party membership through the matching
 * GuildMemberInfoTxt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterUiDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    public Transform LastSlot { get => mStartSlot; }
    public static GameObject CurrentObjectBeingDragged;
    public BaseClass Character;
    private Vector3 mStartPosition;
    private Transform mStartSlot;

    #region pointer overides

    public void OnBeginDrag(PointerEventData eventData)
    {
        mStartPosition = transform.position;
        mStartSlot = transform.parent;
        EventManager.Instance.TriggerDragStartCharacterPortraitUi(this);
        // Reparented without keeping its world position; OnDrag moves it to the cursor on every
        // drag event anyway.
        transform.SetParent(transform.parent.parent, false);
        CurrentObjectBeingDragged = gameObject;
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = TioInputManager.Instance.CursorPosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Still set means no drop target took the portrait, so it goes back to its starting slot
        // and position.
        if (CurrentObjectBeingDragged != null)
        {
            CurrentObjectBeingDragged = null;
            transform.position = mStartPosition;
            transform.SetParent(mStartSlot, true);
        }
        EventManager.Instance.TriggerDragEndCharacterPortraitUi();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            // find the guild member info with that character
            var guildInfos = FindObjectsOfType<GuildMemberInfoTxt>();
            for (int i = 0; i < guildInfos.Length; i++)
            {
                // Matched by UNIQUE_ID; only the first match is toggled.
                if (guildInfos[i].Character.UNIQUE_ID == Character.UNIQUE_ID)
                {
                    guildInfos[i].TogglePartyMemberActive();
                    break;
                }
            }
        }
    }

    #endregion
}
