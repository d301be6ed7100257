/*
 * Shows a hover text while the pointer is over this element. Entering spawns the HoverText prefab
 * under the object named Canvas, using the text from SetTooltip, and exiting or disabling destroys
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UiElementWithTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    GameObject HoverText;
    public float overrideWidth = -1;
    private string ToolTipText;

    public bool IsToolTipVisible;

    public void SetTooltip(string tooltip)
    {
        ToolTipText = tooltip;
    }

    /// <summary>
    /// Removes a tooltip that is still open when the element is disabled.
    /// </summary>
    public void OnDisable()
    {
        if (HoverText != null)
        {
            GameObject.Destroy(HoverText);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HoverText = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"),
            new Vector3(0, 0), Quaternion.identity);
        HoverText.GetComponent<HoverText>().SetText(ToolTipText, gameObject, 250);
        HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);
        IsToolTipVisible = true;

        // -1 is the default and keeps the prefab's width; any other value replaces only the width
        // and leaves the height.
        if (overrideWidth != -1)
        {
            RectTransform rt = HoverText.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(overrideWidth, rt.sizeDelta.y);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (HoverText != null)
        {
            GameObject.Destroy(HoverText);
        }
        IsToolTipVisible = false;
    }
}
