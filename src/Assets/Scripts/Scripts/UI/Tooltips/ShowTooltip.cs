using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the name and description of an item (SetToolTipItemInfo) in a hover text while the pointer is over the object.
/// </summary>
public class ShowTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected Item mToolTipItem;
    private GameObject HoverText;

    public void SetToolTipItemInfo(Item item)
    {
        mToolTipItem = item;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mToolTipItem == null)
            return;

        HoverText = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"),
            new Vector3(0, 0), Quaternion.identity);
        HoverText.GetComponent<HoverText>().SetText("<b>" + mToolTipItem.itemName + "</b>\n" + mToolTipItem.itemDesc, gameObject, 250);
        HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (HoverText != null)
            GameObject.Destroy(HoverText);
    }

    private void OnDisable()
    {
        if (HoverText != null)
            GameObject.Destroy(HoverText);
    }
}
