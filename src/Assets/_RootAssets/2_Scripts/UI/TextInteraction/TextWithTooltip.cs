/*
 * Shows a TextMeshPro label whose tooltip appears on pointer enter and is destroyed on pointer
 * exit. The two-argument SetText sets a plain tooltip. The five-argument SetText switches to a
 * tooltip with a secondary text and a header, and this switch stays on for later calls.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextWithTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI Text;

    private GameObject HoverText;

    public float preferredWidth
    {
        get
        {
            return Text.preferredWidth;
        }
    }

    public float preferredHeight
    {
        get
        {
            return Text.preferredHeight;
        }
    }

    private string ToolTipText, ToolTipText2;

    private string ToolTipTextSubHeader;
    private float ToolTipTextSubHeaderOffset;

    private bool UseExtraDetailsHoverTooltip = false;

    public void SetText(string text, string tooltip)
    {
        // The component is fetched on every call, so SetText works before anything else has
        // assigned Text.
        Text = GetComponent<TextMeshProUGUI>();

        Text.SetText(text);
        ToolTipText = tooltip;
    }

    public void SetText(string text, string tooltip, string tooltipOther, string subHeader, float offset)
    {
        SetText(text, tooltip);

        ToolTipText2 = tooltipOther;
        UseExtraDetailsHoverTooltip = true;

        ToolTipTextSubHeader = subHeader;
        ToolTipTextSubHeaderOffset = offset;

        // If a tooltip is showing, it is rebuilt so the new texts appear at once. Both handlers
        // ignore their event data, so passing null is fine.
        if (HoverText != null)
        {
            OnPointerExit(null);
            OnPointerEnter(null);
        }
    }

    public void ForceUpdate()
    {
        Text.UpdateVertexData();
    }

    public void SetTooltip(string text)
    {
        ToolTipText = text;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // A null or empty main tooltip text means nothing is shown, even in extra-details mode.
        if(ToolTipText != null && ToolTipText != "")
        {
            if(UseExtraDetailsHoverTooltip)
            {
                HoverText = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverTextExtraDetails.prefab"), new Vector3(0f, 0f, 0f), Quaternion.identity);
                HoverText.GetComponent<HoverTextExtraDetails>().SetText(ToolTipText, ToolTipText2, ToolTipTextSubHeader, ToolTipTextSubHeaderOffset, gameObject);
            }
            else
            {
                HoverText = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"), new Vector3(0f, 0f, 0f), Quaternion.identity);
                HoverText.GetComponent<HoverText>().SetText(ToolTipText, base.gameObject);
            }

            // Parented to the object named Canvas, without keeping its world position.
            HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(HoverText != null)
            Destroy(HoverText);
    }
}
