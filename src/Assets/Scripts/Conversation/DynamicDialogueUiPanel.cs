/*
 * Shows one dialogue line in a speech bubble. SetText resolves the speaker, strips the speaker
 * prefix, sizes the bubble, sets an auto-advance time from the word count and fades the panel in.
 * Update repositions the bubble every frame and starts the fade-out when the time runs out or the
 * speaker dies or disappears; a click does the same. Only the end of the fade-out sets CanProceed,
 * which ConversationManager polls before sending the next line. The shuttingDown flag guards every
 * start of the fade-out so each line begins it at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DynamicDialogueUiPanel : MonoBehaviour
, IPointerClickHandler
{
    public string CurNode { get; set; }
    protected BaseUnitStageObject mCharacterTalking;

    [SerializeField] private Sprite AlternatePanelBG = null;

    protected Image mCharacterPortrait = null;
    [SerializeField] protected TextMeshProUGUI mText = null;
    private RectTransform Rect;
    [SerializeField]
    private RectTransform BgRect = null;
    /// <summary>
    /// Enabled only while the bubble sits fully on screen near the speaker. It is turned off when
    /// the bubble is pinned to a stats panel, placed at a forced transform, or when positioning
    /// fails.
    /// </summary>
    [SerializeField] GameObject FullScreenBgBlocker = null;

    protected bool mAdvanceAutomatically = true;
    protected float mAutoAdvanceTime = 3f;
    private bool PlaySound = true;
    public static UnityEngine.Rect mMsgRectWithPortrait = new UnityEngine.Rect(180, -20, 310, 160);
    public static UnityEngine.Rect mMsgRectWithoutPortrait = new UnityEngine.Rect(20, -20, 470, 160);

    protected bool mShowingPortrait = false;
    protected float mTimeCounter;


    [SerializeField]
    private RectTransform mPanelRect = null;

    public TextMeshProUGUI SceneText = null;
    public Transform LocationOverrideTransform = null;
    private PlayerStatsUI CharacterUi;
    [SerializeField] private ContentSizeFitter Csf = null;
    [SerializeField] private ContentSizeFitter Csf2 = null;
    private bool shuttingDown = false;
    /// <summary>
    /// Height added to the panel by UseAlternativeBg.
    /// </summary>
    private float SizeOffset= -15;



    protected virtual void Awake()
    {
        Rect = GetComponent<RectTransform>();
        if (transform.Find("Portrait") != null)
        {
            mCharacterPortrait = transform.Find("Portrait").GetComponent<Image>();
            mCharacterPortrait.gameObject.SetActive(false);
        }

        // Starts invisible; _show fades it in after SetText.
        GetComponent<CanvasGroup>().alpha = 0;
    }

    public void DisableSound()
    {
        PlaySound = false; 
    }

    public void RunCommand(string command, string metadata)
    {
        Debug.Log("RunCommand - " + command + " | Sent To DynamicDialogueUiPanel");
        if (DialogueEventMessages.Instance.EventNames.ContainsKey(command))
        {
            DialogueEventEnum dialogueEventEnum = DialogueEventMessages.Instance.EventNames[command];
        }
    }

    public void ForceCharacterTalking(Transform t)
    {
        LocationOverrideTransform = t;
        UseAlternativeBg();
    }

    public void UseAlternativeBg()
    {
        BgRect.GetComponent<Image>().overrideSprite = AlternatePanelBG;
        SizeOffset = -28;
        // Each call subtracts another 28 from the panel height, so calling it twice shrinks the
        // panel twice.
        mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, mPanelRect.sizeDelta.y + SizeOffset);
    }
   

    public void FlipHoriz()
    {
        BgRect.localScale = new Vector3(-1, 1, 1);
        // A pivot at the right edge makes the panel extend leftwards from its anchor, matching the
        // mirrored background.
        mPanelRect.pivot = new Vector2(1, 0);
        mPanelRect.anchoredPosition = Vector2.zero;
    }

    public void SetText(string text, float autoAdvanceTime)
    {
        if (LocationOverrideTransform == null)
        {
            // With an override transform the speaker is left unchanged; otherwise it comes from
            // the line's numeric prefix.
            mCharacterTalking = ConversationManager.Instance.GetCurrentCharacterTalking(text);
        }

        SetText(text, autoAdvanceTime, mCharacterTalking);
    }

    public void SetText(string text, float autoAdvanceTime, BaseUnitStageObject bc)
    {
        Debug.Log("OnTextPhase Text = " + text);
        shuttingDown = false;
        if (PlaySound)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);
        }

        // ConversationManager waits on this flag until this line's fade-out completes.
        CanProceed = false;


        // Without an override, bc must be non-null, since its CharacterClass is read. The stats UI
        // found here is where the bubble goes when it would leave the screen.
        if (LocationOverrideTransform == null)
        {
            mCharacterTalking = bc;

            if (bc.CharacterClass != null)
                CharacterUi = GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>().GetPlayerStatsUI(mCharacterTalking.CharacterClass);
        }


        // Removes the speaker prefix up to the first colon, so "2:Hi: there" becomes "Hi: there".
        int index = text.IndexOf(":");
        if (index != -1)
            text = text.Substring(index + 1);

        mTimeCounter = 0;

        string text2 = Utility.ReplaceTagsInStringForDialogue(text);


        SceneText.SetText(text2);
        SceneText.ForceMeshUpdate();

        // The layout is rebuilt now so that mPanelRect.sizeDelta reflects the new text before the
        // width check.
        LayoutRebuilder.ForceRebuildLayoutImmediate(SceneText.rectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(mPanelRect);

        //text is too big so we squish it! Yay!

        if (mPanelRect.sizeDelta.x > 350)
        {
            // When the panel is wider than 350, the fitters stop resizing horizontally and both
            // rects are fixed at 400 so the text wraps. A second rebuild then recomputes the
            // height.
            Csf.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            Csf2.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

            mPanelRect.sizeDelta = new Vector2(400, mPanelRect.sizeDelta.y);
            mText.rectTransform.sizeDelta = new Vector2(400, mPanelRect.sizeDelta.y);

            LayoutRebuilder.ForceRebuildLayoutImmediate(SceneText.rectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(mPanelRect);
        }

        // Uses integer division of the word count: 12 words give 4 seconds, and anything under 6
        // words gets the 2-second floor.
        mAutoAdvanceTime = Mathf.Max(2, (SceneText.textInfo.wordCount / 3));

        PutDialogueBubbleInPosition();

        StartCoroutine(_show());
    }

    IEnumerator _show()
    {
        TinyTween.FloatTween tween = new TinyTween.FloatTween();
        // Fades in over 0.1 s, advancing the tween by frame time until it stops running.
        tween.Start(0, 1, 0.1f, TinyTween.ScaleFuncs.Linear);

        CanvasGroup group = GetComponent<CanvasGroup>();

        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            group.alpha = tween.CurrentValue;
            yield return null;
        }
    }

    IEnumerator _hide()
    {
        TinyTween.FloatTween tween = new TinyTween.FloatTween();
        tween.Start(1, 0, 0.3f, TinyTween.ScaleFuncs.Linear);

        CanvasGroup group = GetComponent<CanvasGroup>();

        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            group.alpha = tween.CurrentValue;
            yield return null;
        }

        // The only place CanProceed becomes true, after a 0.3 s fade-out.
        CanProceed = true;
    }

    public bool CanProceed { get; private set; }

    protected virtual void PutDialogueBubbleInPosition()
    {
        try
        {
            if (LocationOverrideTransform == null)
            {
                // While resting, the resting manager supplies the bubble position. A bubble in the
                // right half of the screen is mirrored so that it grows leftwards.
                if (StateManager.Instance.CurrentGameState == GameState.RestingInDungeon)
                {
                
                    transform.position = RestingManager.Instance.GetSpeechBubbleLocation(mCharacterTalking.CharacterClass);

                    if (transform.position.x > Screen.width * 0.5f)
                    {
                        FlipHoriz();
                    }

                    return;
                }

                transform.position = Utility.GetScreenPositionFromWorldPosition(mCharacterTalking.GetPositionOfSpeechBubble());

                // Checks whether the panel, measured from its position by its size, would cross
                // any screen edge. If so and a stats UI is known, the bubble is pinned beside that
                // UI instead, 10 to the right and the panel height plus 15 down.
                if (transform.position.x < 0 || (transform.position.x + mPanelRect.sizeDelta.x) > Screen.width || transform.position.y < 0 || (transform.position.y + mPanelRect.sizeDelta.y) > Screen.height)
                {
                    if (CharacterUi != null)
                    {

                        if (CharacterUi.UseItemMode)
                        {
                            GetComponent<RectTransform>().anchoredPosition = new Vector2(CharacterUi.transform.position.x, -CharacterUi.transform.position.y - 30);

                        }
                        else
                        {
                            Rect.anchoredPosition = (CharacterUi.Rect.anchoredPosition + new Vector2(10, -mPanelRect.sizeDelta.y - 15) + CharacterUi.GetDialoguePosition());
                        }

                        FullScreenBgBlocker.SetActive(false);
                    }

                }
                else
                {
                    FullScreenBgBlocker.SetActive(true);
                }
            }
            else
            {
                FullScreenBgBlocker.SetActive(false);
                // Forced location: 135 to the right of the transform and one panel height below
                // it.
                transform.position = LocationOverrideTransform.transform.position + new Vector3(135, -mPanelRect.sizeDelta.y, 0);

                return;
            }
        }
        catch (System.Exception e)
        {
            // A missing reference during positioning, such as a null speaker, only logs and hides
            // the blocker rather than stopping Update.
            Debug.Log("Dialogue couldnt find something " + e.Message);
            FullScreenBgBlocker.SetActive(false);
        }
    }


    protected virtual void Update()
    {
        // While fading out, Update does nothing, so it cannot move the bubble or set alpha back to
        // 1 during _hide.
        if (shuttingDown)
            return;

        mTimeCounter += Time.deltaTime;
        if (!mPanelRect.gameObject.activeInHierarchy)
            mPanelRect.gameObject.SetActive(true);

        //check if the character is null here too, which means we need to close it out 
        if (LocationOverrideTransform != null || (mCharacterTalking != null && (mCharacterTalking.CharacterClass == null || mCharacterTalking.CharacterClass.IsAlive) && mCharacterTalking.GetStageObject() != null))
        {

            // The bubble stays up while a forced location exists, or while the speaker and its
            // stage object exist and the speaker either has no class or is alive.
            PutDialogueBubbleInPosition();

            GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            // When the speaker is gone or dead, fade out without waiting for the timer.
            if (shuttingDown == false)
            {
                shuttingDown = true;
                StartCoroutine(_hide());
            }
        }

        // Timer expiry or the speaker's death starts the fade-out; the guard keeps it from
        // starting twice for one line.
        if ((mAdvanceAutomatically && mTimeCounter > mAutoAdvanceTime) || (mCharacterTalking != null && mCharacterTalking.CharacterClass != null && !mCharacterTalking.CharacterClass.IsAlive))
        {
            if (shuttingDown == false)
            {
                shuttingDown = true;
                ApplyMods();
                mTimeCounter = 0;

                StartCoroutine(_hide());
            }
        }
    }

    private void ApplyMods()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click dismisses the line early through the same fade-out.
        if (shuttingDown == false)
        {
            shuttingDown = true;

            StartCoroutine(_hide());
        }
    }
}
