/*
 * Shows a tooltip for the buff or debuff on the hovered BuffDebuffMouseOverUI. It displays the
 * name, colored by type for debuffs, and the description, sizes the panel to the text and follows
 * the cursor every frame.
 */
using TMPro;
using UnityEngine;

public class ResistHoverUi : ShowHideOnMouseOverObjBase
{
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI ClassText;

    protected RectTransform mRectTransform;
    protected BuffBase BuffDebuffBase;

    protected virtual void Start()
    {
        BuffDebuffBase = MouseOverObject.GetComponent<BuffDebuffMouseOverUI>().BufforDebuffObj;
        mRectTransform = GetComponent<RectTransform>();

        SetText();
        SetPosition();
    }

    protected void SetText()
    {
        if(BuffDebuffBase is DebuffBase)
        {
            NameText.color = Resist.GetResistColor((BuffDebuffBase as DebuffBase).Type);
        }
        NameText.SetText(BuffDebuffBase.Name);
        ClassText.SetText(BuffDebuffBase.Description);

        // Height is the text's preferred height, plus its distance below the top (anchored y is
        // negative), plus 10. Text 80 tall at y -40 gives 130.
        mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, ClassText.preferredHeight + ClassText.rectTransform.anchoredPosition.y * -1 + 10);
    }

    private void Update()
    {
        SetPosition();
    }

    private void SetPosition()
    {
        Vector2 mouseLocation = TioInputManager.Instance.CursorPosition;

        // Clamps x between 65 and screen width - 20 - width - 65. On a 1920-wide screen with a
        // 300-wide panel, the maximum is 1535.
        float targetX = Mathf.Min(Screen.width - 20 - mRectTransform.sizeDelta.x - 65, Mathf.Max(65, mouseLocation.x + 35));

        float targetY = mouseLocation.y + 15;

        // height of rect transform is x + the length of the pivot
        if (targetY - 15f - mRectTransform.sizeDelta.y < 20f)
        {
            // Example: with height 200 and mouse y 100, targetY is 115, and 115 - 15 - 200 < 20,
            // so targetY becomes 220.
            targetY = mRectTransform.sizeDelta.y + 20f;
        }

        mRectTransform.position = new Vector2(targetX, targetY);
    }
}
