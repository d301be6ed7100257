/*
 * Shows one quest's intro text with accept and decline buttons placed below it. Accepting plays
 * the quest's intro scripted event. Declining stores today as the quest's LastDateFinished. Both
 * paths refresh the hub screen's notifications and destroy this screen.
 */
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class QuestListScreen : MonoBehaviour
{
    public TMPro.TextMeshProUGUI IntroText;
    public Button AcceptOption;
    public Button DeclineOption;
    public InTownHubScreen Screen;

    Quest CurrentQuest;

    /// <summary>
    /// Places Accept just below the intro text using its preferred height, and Decline 40 below
    /// that: an intro at y -100 with height 60 puts Accept at -160 and Decline at -200.
    /// </summary>
    public void UpdateQuestInfo(Quest quest)
    {
        CurrentQuest = quest;
        IntroText.SetText(quest.QuestIntro);

        RectTransform introRt = IntroText.GetComponent<RectTransform>();
        RectTransform yes = AcceptOption.GetComponent<RectTransform>();
        RectTransform no = DeclineOption.GetComponent<RectTransform>();

        yes.anchoredPosition = introRt.anchoredPosition - new Vector2(0.0f, IntroText.preferredHeight);
        no.anchoredPosition = yes.anchoredPosition - new Vector2(0.0f, 40.0f);
    }

    public void OnAccept()
    {
        //Show intro cinematic
        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(CurrentQuest.IntroEvent);
        Shutdown();
    }

    /// <summary>
    /// Refreshes the hub notifications before destroying itself, so the badges reflect the accepted
    /// or declined quest.
    /// </summary>
    void Shutdown()
    {
        Screen.UpdateNotifications();
        Destroy(gameObject);
    }

    public void OnDecline()
    {
        CurrentQuest.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        Shutdown();
    }
}
