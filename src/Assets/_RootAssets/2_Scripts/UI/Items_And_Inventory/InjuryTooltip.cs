/*
 * Shows an injury's title and description in a panel placed at (-50, 50) from its anchor on Awake.
 */
using UnityEngine;
using TMPro;

public class InjuryTooltip : ShowHideOnMouseOverObjBase
{
    private RectTransform RT;
    
    public TextMeshProUGUI mText;
    public TextMeshProUGUI mTitle;

    public void Awake()
    {
        RT = GetComponent<RectTransform>();

        RT.anchoredPosition = new Vector2(-50, 50);
    }

    public void SetText(string title, string description)
    {
        mTitle.SetText(title);
        mText.SetText(description);
    }

}
