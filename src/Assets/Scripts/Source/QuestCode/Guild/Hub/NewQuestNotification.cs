/*
 * Shows a badge with the number of quest contracts offered at a quest-giver location and slides it
 * in when enabled. Clicking it opens a scrolling popup with one contract button per cached quest.
 * Each button gets the location, the hub screen and the popup. The badge destroys itself when
 * given an empty list, and subclasses can override the click.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;

public class NewQuestNotification : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public QuestGiverLoc QuestGiverLoc;
    public GameObject QuestListScreenPrefab;
    [SerializeField]
    private TMPro.TextMeshProUGUI Text;
    [SerializeField]
    private RectTransform Image;
    [SerializeField]
    private GameObject Highlight;
    public InTownHubScreen Screen;

    private List<CachedQuest> CurrentlyCachedQuests = new List<CachedQuest>();

    public void OnEnable()
    {
        Highlight.SetActive(false);
        StartCoroutine(_show());
    }

    /// <summary>
    /// Records the location and quest list and shows the count; an empty list destroys the badge
    /// straight away.
    /// </summary>
    public void SetQuest(List<CachedQuest> quests, QuestGiverLoc loc)
    {
        QuestGiverLoc = loc;
        CurrentlyCachedQuests = quests;
        Text.SetText(quests.Count.ToString());

        if (quests.Count == 0)
        {
            // Shutdown if there are no quests.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Slides the image down from y 250 to 0 over 1.5 seconds with a sine ease-out.
    /// </summary>
    private IEnumerator _show()
    {
        FloatTween tween = new FloatTween();
        tween.Start(250.0f, 0.0f, 1.5f, ScaleFuncs.SineEaseOut);

        while (tween.State == TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Image.anchoredPosition = new Vector2(0, tween.CurrentValue);
            yield return null;
        }
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        ShowQuest();
    }

    /// <summary>
    /// Builds an 808-wide popup with 128-high cells spaced 40 apart, capped at 580 high. Each
    /// contract button keeps a reference to the popup, presumably so it can close it.
    /// </summary>
    private void ShowQuest()
    {
        GenPop pop = PopupManager.Instance.SpawnGenPop("Contracts Available", "", 808, "Prefabs/UI/Popup/Popup.prefab", true);
        pop.SetListCellHeight(128f);
        pop.ListSpacingY = 40f;
        pop.MaxHeight = 580f;

        foreach (CachedQuest q in CurrentlyCachedQuests)
        {
            GameObject questButton = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/City/QuestContractButton.prefab"));
            questButton.GetComponent<QuestContractButton>().SetQuest(q, this.QuestGiverLoc);
            questButton.GetComponent<QuestContractButton>().Screen = Screen;
            questButton.GetComponent<QuestContractButton>().Popup = pop;
            pop.AddCustomButton(questButton);
        }

        pop.Show(true);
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
