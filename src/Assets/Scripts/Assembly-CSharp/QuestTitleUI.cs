/*
 * Shows one row of a quest log category: a quest or bounty title with a done or pending mark and
 * the days left, highlighted on hover. A click asks the owning category to select the row. When
 * the row is selected, it pushes its quest, or else its bounty, into the QuestLogUi found by tag.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class QuestTitleUI : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    public TextMeshProUGUI QuestTitleText;

    public TextMeshProUGUI Expiration;

    public GameObject Highlight;

    private QuestCategoryDropDown mCategory;

    public CachedQuest CurrentQuest;

    public CachedBounty CurrentBounty;

    public void SetCategory(QuestCategoryDropDown cat)
    {
        mCategory = cat;
    }

    public void Awake()
    {
        Highlight.SetActive(false);
    }

    /// <summary>
    /// Selection goes through the category set by SetCategory, so SetCategory has to be called
    /// before the first click.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        mCategory.SetSelected(this);
    }

    /// <summary>
    /// Only selection does anything. A quest takes precedence over a bounty, and nothing happens if
    /// no object tagged QuestLogUi exists.
    /// </summary>
    public void SetIsSelected(bool sel)
    {
        if (sel)
        {
            GameObject gameObject = GameObject.FindGameObjectWithTag("QuestLogUi");
            if (gameObject != null)
            {
                if (CurrentQuest != null)
                {
                    gameObject.GetComponent<QuestLogUi>().UpdateCurrentQuest(CurrentQuest);
                    return;
                }
                if (CurrentBounty != null)
                {
                    gameObject.GetComponent<QuestLogUi>().UpdateCurrentBounty(CurrentBounty);
                }
            }
        }
    }

    public void SetBounty(CachedBounty quest)
    {
        CurrentBounty = quest;
        string text = quest.Name;
        string text2 = quest.IsBountyFinished ? Utility.ObjectiveComplete : Utility.ObjectiveIncomplete;
        QuestTitleText.SetText(text2 + " " + text);
        if (!quest.IsBountyFinished)
        {
            Expiration.SetText(Utility.TimeCostIcon + " " + LocalizationManager.GetTranslation("tio_DaysX", quest.DaysUntilExpiring.ToString(), true, 0, true, false, null, null));
            return;
        }
        Expiration.SetText("");
    }

    public void SetQuest(CachedQuest quest)
    {
        CurrentQuest = quest;
        string text = ScriptedSceneUiPanel.ParseText(quest.Name, quest);
        // The done mark appears only for a quest that was not failed and is
        // COMPLETE_BUT_STILL_ACTIVE or CLOSED; a failed, closed quest shows the pending mark.
        string text2 = (!quest.DidWeFailQuest && (quest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE || quest.CurrentQuestState == QuestState.CLOSED)) ? Utility.ObjectiveComplete : Utility.ObjectiveIncomplete;
        QuestTitleText.SetText(text2 + " " + text);
        if (quest.CurrentQuestState == QuestState.CLOSED)
        {
            Expiration.SetText("");
            return;
        }
        Expiration.SetText(Utility.TimeCostIcon + " " + LocalizationManager.GetTranslation("tio_DaysX", quest.DaysUntilExpiring.ToString(), true, 0, true, false, null, null));
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Highlight.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Highlight.SetActive(false);
    }
}
