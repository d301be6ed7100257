/*
 * Drop target for one cell of the party combat formation. A dragged portrait dropped here gets
 * this slot's column and row through the screen. If the cell is occupied, the occupant goes back
 * to the dragged portrait's starting slot and takes the dragged character's previous position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterGridSlot : MonoBehaviour, IDropHandler
{
    public CombatPositionRow Row;
    public CombatPositionCol Col;
    public NewMissionPartySelectScreen Screen;
    public void OnDrop(PointerEventData eventData)
    {
        CharacterUiDraggable draggableItem = CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>();
        // One child means the cell already holds a portrait.
        if (transform.childCount == 1)
        {
            //swap
            var info = PartyManager.Instance.GetCombatPos(draggableItem.Character.UNIQUE_ID);

            var otherChild = this.transform.GetChild(0);
            var otherChildUi = otherChild.GetComponent<CharacterUiDraggable>();
            Screen.SetCombatPosition(otherChildUi.Character, (CombatPositionCol)info[0], (CombatPositionRow)info[1]);
            otherChild.SetParent(draggableItem.LastSlot, false);
            otherChild.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        Screen.SetCombatPosition(CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<CharacterUiDraggable>().Character, Col, Row);
        CharacterUiDraggable.CurrentObjectBeingDragged.gameObject.transform.SetParent(transform, false);
        CharacterUiDraggable.CurrentObjectBeingDragged.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Clearing the shared drag reference tells CharacterUiDraggable.OnEndDrag that the drop
        // was accepted, so the portrait is not snapped back.
        CharacterUiDraggable.CurrentObjectBeingDragged = null;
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
