/*
 * Drop target for a character slot on the provisions page. Any PlayerIcon child already here goes
 * back to the dragged portrait's starting slot and the dragged portrait takes its place. The
 * parent MissionGearSelectScreen is then asked to reorder the party.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterSlotProvisionsPage : MonoBehaviour, IDropHandler
{
    public void OnDrop(PointerEventData eventData)
    {
        CharacterUiDraggable draggableItem = CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>();
        if (transform.Find("PlayerIcon") != null)
        {
            var child = transform.Find("PlayerIcon");
            child.SetParent(draggableItem.LastSlot, false);
            child.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        CharacterUiDraggable.CurrentObjectBeingDragged.gameObject.transform.SetParent(transform, false);
        CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Cleared before reordering, so OnEndDrag leaves the portrait where it was dropped.
        CharacterUiDraggable.CurrentObjectBeingDragged = null;
        transform.parent.GetComponent<MissionGearSelectScreen>().ReOrderParty();
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
