/*
 * Inventory slot for equipment-style screens that passes selection and hover on to an
 * IEquipmentItemSelectable screen. Selection reports the item with a flag that is true when the
 * slot is not showing current equipment. Hover and highlight report MouseOver, and leaving reports
 * MouseExit, each only for a non-null item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipScreenItemGraphic : InvItemGraphic, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public IEquipmentItemSelectable Screen;
    public bool IsCurEquipment;
    public bool EnableSelection = true;

    public override void Awake()
    {
        base.Awake();
    }

    public void SetRayTargetOnOrOff(bool turnOn)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = turnOn;
    }
    
    public override void SetItem(Item it)
    {
        base.SetItem(it);
    }

    public override void OnSelect()
    {
        if (item != null && EnableSelection)
        {
            // The second argument is the inverse of IsCurEquipment, so picking from current
            // equipment passes false.
            Screen.ItemSelected(item, !IsCurEquipment);
        }

        base.OnSelect();
    }

    public override void SetHighlight(bool visible)
    {
        base.SetHighlight(visible);

        if (item == null)
        {
            return;
        }

        if (visible)
        {
            Screen.MouseOver(item);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (item != null)
        {
            Screen.MouseOver(item);
        }

        // SetHighlight(true) reports MouseOver again for a non-null item.
        SetHighlight(true);
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (item != null)
        {
            Screen.MouseExit(item);
        }

        SetHighlight(false);
    }
}
