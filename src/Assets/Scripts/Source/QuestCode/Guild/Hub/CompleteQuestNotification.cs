/*
 * Shows a badge with the number of completed quests that are ready to turn in, and slides the
 * badge image in when enabled. Each click hands the first quest to GuildManager and passes the hub
 * screen's CheckForNextQuestComplete as the callback. The badge destroys itself once its list is
 * empty, whether that happens in SetQuest or after a turn-in.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;

public class CompleteQuestNotification : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private TMPro.TextMeshProUGUI Text;
    [SerializeField]
    private RectTransform Image;
    [SerializeField]
    private GameObject Highlight;
    public InTownHubScreen Screen;

    /// <summary>
    /// Holds the caller's list itself, not a copy, so removals here also change the list the caller
    /// passed in.
    /// </summary>
    private List<CachedQuest> mQuests;
    public List<CachedQuest> Quests { get { return mQuests; } }

    public void OnEnable()
    {
        Highlight.SetActive(false);
        StartCoroutine(_show());
    }

    public void SetQuest(List<CachedQuest> quests, QuestGiverLoc loc)
    {
        mQuests = quests;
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

    public void OnPointerClick(PointerEventData eventData)
    {
        TurnInQuest();
    }

    /// <summary>
    /// Turns in only the first quest per call. It removes that quest only if it is still listed,
    /// since the turn-in may already have removed it from the same list.
    /// </summary>
    public void TurnInQuest()
    {
        if (mQuests.Count > 0)
        {
            CachedQuest curQuest = mQuests[0];
            GuildManager.Instance.TurnInQuest(curQuest, Screen.CheckForNextQuestComplete, false, false);
            if (mQuests.Contains(curQuest))
            {
                mQuests.Remove(curQuest);
            }
        }

        if (mQuests.Count == 0)
        {
            // Shutdown if there are no quests.
            Destroy(gameObject);
        }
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
