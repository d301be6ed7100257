/*
 * Fills a tooltip that shows a main text, a secondary text and a header, and removes every other
 * tooltip on screen; invalid input destroys this tooltip instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class HoverTextExtraDetails : HoverText
{
    [SerializeField]
    public TextMeshProUGUI mSecondaryText;

    [SerializeField]
    public TextMeshProUGUI mHeader;

    [SerializeField]
    public RectTransform HeaderContainer;

    /// <summary>
    /// Logs an error and leaves the tooltip empty, so callers must use the six-argument overload.
    /// </summary>
    public override void SetText(string txt, GameObject go, int width = 250)
    {
        Debug.LogError("Don't use this");
    }
    
    public void SetText(string txt, string text2, string header, float headerOffset, GameObject go, int width = 250)
	{
        // If the main or secondary text is empty, or a text field is missing, this tooltip is
        // removed rather than shown blank.
        if (txt == "" || mText == null || txt == null || mSecondaryText == null || text2 == "")
        {
            Destroy(gameObject);
        }
        else
        {
            //Destroy existing tooltips
            var tooltips = GameObject.FindGameObjectsWithTag("Tooltip");
            // Every other object tagged Tooltip is destroyed, so only this one stays.
            for (int i = 0; i < tooltips.Length; ++i)
            {
                if (tooltips[i] != gameObject)
                {
                    Destroy(tooltips[i]);
                }
            }

            ScreenElement = go;
            mText.SetText(txt);
            mSecondaryText.SetText(text2);
            mHeader.SetText(header);
            HeaderContainer.anchoredPosition = new Vector2(0, headerOffset);

            Canvas.ForceUpdateCanvases();
        }
	}
}
