/*
 * Read-only inventory slot that shows an item's icon and stack count, with a condensed description
 * tooltip while the pointer is over it. SetItem(null) hides the icon and the count. The tooltip is
 * created on pointer enter under the object named "Canvas", and it is destroyed on pointer exit or
 * when the slot is disabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class InvItemHoverDetails : GridListItem, IPointerEnterHandler, IPointerExitHandler
{
    private ItemDescriptionCondensedHover Tooltip;
    public GameObject TooltipPrefab;
    public PlayerBaseClass Character;

    [SerializeField] private Image Icon;
    [SerializeField] private TextMeshProUGUI Count;
    
    public Item item { get; protected set; }


    public override void Awake()
    {
        base.Awake();
        Icon.gameObject.SetActive(false);
        Count.gameObject.SetActive(false);
    }
    public void SetItem(Item it)
    {
        item = it;

        if (it == null)
        {
            Icon.gameObject.SetActive(false);
            Count.gameObject.SetActive(false);
            return;
        }

        Icon.gameObject.SetActive(true);
        Icon.overrideSprite = it.itemIcon.Art;

        // The count is shown only for stacks above one, as in "x3".
        if (it.itenCount > 1)
        {
            Count.SetText("x" + it.itenCount.ToString());
            Count.gameObject.SetActive(true);
        } else if (Count != null)
        {
            Count.gameObject.SetActive(false);
        }
    }

    public void OnDisable()
    {
        if (Tooltip != null)
        {
            Destroy(Tooltip.gameObject);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (item != null && TooltipPrefab != null)
        {
            Tooltip = Instantiate(TooltipPrefab, new Vector3(0f,0f), Quaternion.identity).GetComponent<ItemDescriptionCondensedHover>();
            // The two false flags turn off the recommended marker and merchant mode that
            // InvItemGraphic can pass.
            Tooltip.SetItem(item, Character, false, false);
            Tooltip.transform.SetParent(GameObject.Find("Canvas").transform, false);
            RectTransform rt = Tooltip.GetComponent<RectTransform>();
            // The tooltip takes the slot's anchored position, moved up by the tooltip's own
            // height.
            rt.anchoredPosition = RT.anchoredPosition + new Vector2(0,rt.sizeDelta.y);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (Tooltip != null)
        {
            Destroy(Tooltip.gameObject);
        }
    }
}
