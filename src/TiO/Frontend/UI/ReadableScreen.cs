/*
 * Displays a readable item as one or more pages of text under a header. When enabled it takes solo
 * focus, shows the reticle, registers Move, Confirm and Cancel inputs, and shows accept and close
 * hints. SetItem stores the item and draws the current page. The page buttons move CurPage within
 * the page array and redraw it, and Cancel destroys the screen.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ReadableScreen : InputHandlerBase
{
    [SerializeField]
    private TextMeshProUGUI PagesText;

    [SerializeField]
    private TextMeshProUGUI HeaderText;

    [SerializeField]
    private TextMeshProUGUI PaperPageText;

    [SerializeField]
    private GameObject Paper;

    private ReadableItem Readable;
    public GameObject PrevButton;
    public GameObject NextButton;
    private int CurPage = 0;

    public override void OnEnable()
    {
        base.OnEnable();
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(true);

        // Only Cancel is acted on in HandleInput; Move and Confirm are registered but ignored
        // there.
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Confirm", ScriptLocalization.tio_Accept));
        Hints.Add(new HintObject("Cancel", ScriptLocalization.tio_Close));

        UpdateHints();
    }

    public void SetItem(ReadableItem item)
    {
        Readable = item;
        HeaderText.SetText(item.itemName);
        SetupPages();
    }

    public void OnNextPage()
    {
        // Paging stops at either end instead of wrapping.
        if (CurPage + 1 < Readable.LongFormText.Length)
        {
            CurPage += 1;
            SetupPages();
        }
    }

    public void OnPrevPage()
    {
        if (CurPage - 1 >= 0)
        {
            CurPage -= 1;
            SetupPages();
        }
    }

    private void SetupPages()
    {
        // With several pages, the page text, arrow visibility and page counter follow CurPage. For
        // example, 3 pages at CurPage 1 shows both arrows and passes "2" and "3" to the
        // tio_PageNum translation.
        if (Readable.LongFormText.Length > 1)
        {
            PaperPageText.SetText(Readable.LongFormText[CurPage]);

            PrevButton.SetActive(CurPage >= 1);
            NextButton.SetActive(CurPage + 1 < Readable.LongFormText.Length);

            PagesText.SetText(LocalizationManager.GetTranslation(
                "tio_PageNum",
                (CurPage + 1).ToString(),
                Readable.LongFormText.Length.ToString()));
        }
        else
        {
            // With a single page, the first entry is shown, the counter is blank and both arrows
            // are hidden.
            PaperPageText.SetText(Readable.LongFormText[0]);
            PagesText.SetText("");

            PrevButton.SetActive(false);
            NextButton.SetActive(false);
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        if (action == "Cancel" && inputValue.AsBool)
        {
            OnClose();
        }

        // Returns false for every action, including Cancel after it has closed the screen.
        return false;
    }
}
