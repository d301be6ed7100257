/*
 * Shows a timed or persistent message bubble above the party leader. ShowMessage sets the text and
 * sizes the panel. FixedUpdate keeps the bubble over the leader and destroys the whole object once
 * the auto-advance time passes. Choice entries added through AddDialogueChoice are destroyed, and
 * the list emptied, on each new text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MessageDisplayedInScene : MonoBehaviour
{
    protected TextMeshProUGUI mText;
    protected List<Text> mChoices = new List<Text>();
    protected bool mAdvanceAutomatically = true;
    protected float mAutoAdvanceTime = 3f;
    public static Rect mMsgRect = new Rect(180, -20, 310, 160);
    protected float mTimeCounter;

	private Transform mPanel;
    private RectTransform mPanelRect;

    protected virtual void Awake()
    {
        // Without a child named Panel, mPanel and mText stay null and later calls throw.
        if (transform.Find("Panel") != null)
        {
            mPanel = transform.Find("Panel");

            mText = mPanel.Find("AllText").GetComponent<TextMeshProUGUI>();
            mPanelRect = mPanel.GetComponent<RectTransform>();
        }
    }

    private void OnStarted()
    {
    }

    public void ShowMessage(string msg, float time)
    {
        OnTextPhase(msg);
        // OnTextPhase resets to manual advance, so the timer is set afterwards. A time of -1
        // leaves the message up until Shutdown is called.
        if (time != -1)
        {
            mAutoAdvanceTime = time;
            mAdvanceAutomatically = true;
        }
    }

    protected virtual void OnTextPhase(string data)
    {

        Debug.Log("OnTextPhase Text = " + data);
        FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);

        mTimeCounter = 0;


        string dataToUse = Utility.ReplaceTagsInStringForDialogue(data);


        PutDialogueBubbleInPosition();


        mAdvanceAutomatically = false;


        mAutoAdvanceTime = 3;

        mText.SetText(dataToUse);

        // Text height plus 43, with a minimum of 80: a height of 20 gives 80, and 60 gives 103.
        float panelHeight = Mathf.Max(mText.preferredHeight + 43, 80);



        foreach (Text choice in mChoices)
        {
            choice.GetComponent<DialogueTextChoice>().Shutdown();
            GameObject.Destroy(choice.gameObject);
        }


        mChoices.Clear();
        mChoices = new List<Text>();
        Transform choices = mPanel.Find("Choices");
        // mChoices has just been emptied, so the choice terms add 0 and both rects get
        // panelHeight.
        choices.GetComponent<RectTransform>().sizeDelta = new Vector2(mPanelRect.sizeDelta.x, panelHeight + (20 * mChoices.Count));
        for (int i = 0; i < mChoices.Count; i++)
        {
            mChoices[i].rectTransform.localPosition = new Vector3(20, -choices.GetComponent<RectTransform>().sizeDelta.y + ((mChoices.Count * 20) + 25) - ((20) * i), 0);
        }

        mPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(mPanelRect.sizeDelta.x, panelHeight + (mChoices.Count * 20));
  }

    protected virtual void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, Transform parent)
    {
        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DialogueTextChoice.prefab"), Vector3.zero, Quaternion.identity) as GameObject;
        obj.name = gameObjectName;
        obj.transform.SetParent(parent, false);
        Text textcomp = obj.GetComponent<Text>();
        textcomp.text = text;

        mChoices.Add(textcomp);
    }

    protected virtual void OnEnded()
    {
        Shutdown();
    }

    protected virtual void PutDialogueBubbleInPosition()
    {
        // Converts the leader's speech-bubble point to a UI position and lifts it by the panel
        // height.
        transform.position = Utility.GetScreenPositionForUI(PartyManager.Instance.GetLeader().StageObject.GetPositionOfSpeechBubble(), GetComponent<RectTransform>(), CameraAnimManager.GetCamera()) + new Vector3(0, mPanelRect.sizeDelta.y);
    }

    protected virtual void FixedUpdate()
    {
        if (!mPanel.gameObject.activeInHierarchy)
            mPanel.gameObject.SetActive(true);

        // Inside FixedUpdate, Time.deltaTime equals the fixed step, so the timer advances once per
        // physics step.
        mTimeCounter += Time.deltaTime;
        PutDialogueBubbleInPosition();

        GetComponent<CanvasGroup>().alpha = 1;

        if (mAdvanceAutomatically && mTimeCounter > mAutoAdvanceTime)
        {
            Shutdown();
            mTimeCounter = 0;
        }
    }

    public virtual void Shutdown()
    {
        Destroy(gameObject);
    }
}
