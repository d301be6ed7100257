/*
 * A collapsible quest-log category: AddQuest and AddBounty only collect data, and clicking the
 * header builds one QuestTitleUI row per quest and then per bounty when expanding, or destroys the
 * rows when collapsing. Each toggle resizes this object's RectTransform to fit, resets the quest
 * log's current quest, and a frame later nudges the parent VerticalLayoutGroup so it lays out
 * around the new height. Start toggles once, so a category opens expanded with whatever was added
 * before Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Coffee.UIExtensions;

public class QuestCategoryDropDown : MonoBehaviour , IPointerClickHandler
{

    /// <summary>
    /// Parent of the row objects; its height after a rebuild sets the expanded size.
    /// </summary>
    [SerializeField] private RectTransform QuestRectContainer;
    [SerializeField] private RectTransform Rect;

    public string QuestCategoryText = "";
    public GameObject CategoryText;
    public GameObject ArrowExpanded;
    public GameObject ArrowCollapsed;

    public bool IsExpanded { get { return mExpanded; } }

    /// <summary>
    /// Source data for the rows; kept across collapse and expand until ClearQuests.
    /// </summary>
    List<CachedQuest> CategoryQuests = new List<CachedQuest>();
    List<CachedBounty> CategoryBounties = new List<CachedBounty>();
    /// <summary>
    /// Rows that currently exist, empty while collapsed.
    /// </summary>
    List<QuestTitleUI> mQuestTitles = new List<QuestTitleUI>();

    bool mExpanded = false;

    //-----------------------------------------
    public int GetNumQuests()
    {
        // Counts spawned rows, not added quests, so it reads zero while collapsed.
        return mQuestTitles.Count;
    }

    //-----------------------------------------------------
    public void AddQuest(CachedQuest q)
    {
        CategoryQuests.Add(q);
    }
    public void AddBounty(CachedBounty q)
    {
        CategoryBounties.Add(q);
    }

    public void ClearQuests()
    {
        // Only the data lists are replaced; rows already shown stay until the next collapse.
        CategoryQuests = new List<CachedQuest>();
        CategoryBounties = new List<CachedBounty>();
    }

    public void SortBy(QuestSorting sortingMethod)
    {
        switch (sortingMethod)
        {
            case QuestSorting.Newest:
                mQuestTitles = mQuestTitles.OrderByDescending(q => q.CurrentQuest.DayQuestReceived).ToList();
                break;
            case QuestSorting.Oldest:
                mQuestTitles = mQuestTitles.OrderBy(q => q.CurrentQuest.DayQuestReceived).ToList();
                break;
            case QuestSorting.Expiring:
                mQuestTitles = mQuestTitles.OrderBy(q => q.CurrentQuest.DaysUntilExpiring).ToList();
                break;
            case QuestSorting.Proximity:
                // Proximity uses each row's own transform position against the guild's map
                // location.
                mQuestTitles = mQuestTitles.OrderBy(q => Vector3.Distance(q.transform.position, GuildManager.Instance.GuildWorldMapLocation)).ToList();
                break;
        }

        // The list order is copied into sibling order so the layout group shows rows sorted; a
        // sort value with no case keeps the order but still reapplies it.
        for (int i = 0; i < mQuestTitles.Count; ++i)
        {
            mQuestTitles[i].transform.SetSiblingIndex(i);
        }
    }

    //-----------------------------------------------------
    public void SetSelected(QuestTitleUI titleSelected)
    {
        for (int i = 0; i < mQuestTitles.Count; ++i)
        {
            mQuestTitles[i].GetComponent<QuestTitleUI>().SetIsSelected(false);
        }

        // Passing null just clears every row's selection.
        if (titleSelected != null)
        {
            titleSelected.SetIsSelected(true);
        }
    }

    //-----------------------------------------
    public void RemoveQuestsFromList()
    {
        for (int i = 0; i < mQuestTitles.Count; ++i)
        {
            // Unity's Destroy takes effect at the end of the frame, so the row objects still exist
            // for the rest of this call.
            Destroy(mQuestTitles[i].gameObject);
        }

        mQuestTitles.Clear();
    }

    //-----------------------------------------
    public void OnPointerClick(PointerEventData eventData)
    {
        // eventData is never read, so Start can call this with null.
        mExpanded = !mExpanded;

        ArrowExpanded.GetComponent<Image>().enabled = mExpanded;
        ArrowCollapsed.GetComponent<Image>().enabled = !mExpanded;

        if (!mExpanded)
        {
            // June 12th, 2017. Work around for layout groups not updating properly
            RemoveQuestsFromList();
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(QuestRectContainer);
            // Collapsed height is the fixed 34 used as the base height in both branches, not
            // measured from the container.
            Rect.sizeDelta = new Vector2(Rect.sizeDelta.x, 34);
            GameObject questLogUi = GameObject.FindGameObjectWithTag("QuestLogUi");

            if (questLogUi != null)
            {
                questLogUi.GetComponent<QuestLogUi>().UpdateCurrentQuest(null);
            }
        }
        else
        {
            // iterate through your quests to put them in the list
            for (int i = 0; i < CategoryQuests.Count; ++i)
            {
                // Quests are added before bounties, so bounty rows follow quest rows until SortBy
                // reorders them.
                GameObject titleObj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestTitle.prefab"),
                    Vector3.zero,
                    Quaternion.identity);

                QuestTitleUI title = titleObj.GetComponent<QuestTitleUI>();

                title.SetQuest(CategoryQuests[i]);
                title.SetCategory(this);
                // worldPositionStays false keeps the prefab's local layout under the container.
                titleObj.transform.SetParent(QuestRectContainer, false);

                mQuestTitles.Add(title);
            }

            for (int i = 0; i < CategoryBounties.Count; ++i)
            {
                GameObject titleObj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestTitle.prefab"),
                    Vector3.zero,
                    Quaternion.identity);

                QuestTitleUI title = titleObj.GetComponent<QuestTitleUI>();

                title.SetBounty(CategoryBounties[i]);
                title.SetCategory(this);
                titleObj.transform.SetParent(QuestRectContainer, false);

                mQuestTitles.Add(title);
            }
            
            GameObject questLogUi = GameObject.FindGameObjectWithTag("QuestLogUi");
            if (questLogUi != null)
            {
                //Do whatever needs to be done when expading
                questLogUi.GetComponent<QuestLogUi>().UpdateCurrentQuest(null);
            }

            // June 12th, 2017. Work around for layout groups not updating properly
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(QuestRectContainer);
            // Expanded height is the rows plus 34, e.g. a container rebuilt to 200 gives 234.
            Rect.sizeDelta = new Vector2(Rect.sizeDelta.x, QuestRectContainer.sizeDelta.y + 34);

        }

        Canvas.ForceUpdateCanvases();
        // The coroutine waits one frame, then disables and re-enables the parent's
        // VerticalLayoutGroup, which marks it for a rebuild so siblings move to the new height;
        // this object's parent must have that component.
        StartCoroutine(fuckOffUnity());
    }

    System.Collections.IEnumerator fuckOffUnity() // fuck off yo
    {
        yield return null;

        VerticalLayoutGroup vlg;

        vlg = transform.parent.GetComponent<VerticalLayoutGroup>();
        vlg.enabled = false;
        vlg.enabled = true;
    }

    //-----------------------------------------
    void Start ()
    {
        ArrowExpanded.GetComponent<Image>().enabled = mExpanded;
        ArrowCollapsed.GetComponent<Image>().enabled = !mExpanded;
        CategoryText.GetComponent<TextMeshProUGUI>().SetText( QuestCategoryText );
        // mExpanded starts false, so this first call expands the category and builds rows from
        // what was added so far.
        OnPointerClick(null);
    }

    //------------------------------------------
    void Update ()
    {
    }
}
