/*
 * Runs in-scene dialogue. StartDynamicDialogue records the dialogue and its speaker, then a
 * coroutine builds a DynamicDialogueUiPanel under the Canvas and feeds it each text line. Before
 * sending the next line, it polls until the panel reports CanProceed. EndDialogue destroys the
 * panel and raises the dialogue-finished event once per shown panel. The panel calls back into
 * GetCurrentCharacterTalking to find which party member speaks a line from its numeric prefix.
 * ShowMessage and StartQuestDialogue spawn separate message prefabs under the object tagged
 * Dialogue, outside this flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ConversationManager : MonoBehaviour
{
    private static ConversationManager _instance;
    private CutSceneDialogueObject mCutSceneDialogueObj;
    public DynamicDialogueObjectPrepared CurrentDialogueObject = null;
    public bool DialogueActive;

    public GameObject dialogueContainer;

    public DynamicDialogueUiPanel currentDialoguePanel;
    /// <summary>
    /// Grows after each failed random-dialogue roll and is reset after a success, so a trigger
    /// becomes steadily more likely.
    /// </summary>
    private float mExtraFudgeChance = 0;
    private BaseUnitStageObject characterTalking;
    /// <summary>
    /// The dialogue whose panel is on screen. It is kept apart from CurrentDialogueObject so the
    /// finished event names the dialogue that was actually shown, even after a new one has been
    /// assigned.
    /// </summary>
    private DynamicDialogueObjectPrepared mShownDialogueObject;

    /// <summary>
    /// Reports only whether Instance has already cached a manager. It does not search the scene, so
    /// it stays false until something reads Instance.
    /// </summary>
    public static bool isActive
    {
        get { return _instance != null; }
    }

    public static ConversationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ConversationManager)) as ConversationManager;
            }

            return _instance;
        }
    }

    public void Awake()
    {
        DynamicDialogueManager.Instance.Initialize();

        DialogueActive = false;
    }


    ///
    ///Random Dialogue from Exploring - currently disabled
    /// 

    public void CheckForRandomDialogue(float tileFudge)
    {
        // Range(0, 70) on ints yields 0 to 69, so a trigger needs the two fudge values to add up
        // to at least 31. For example, a roll of 60 plus an accumulated 15 plus a tileFudge of 30
        // gives 105 and starts a dialogue.
        if ((UnityEngine.Random.Range(0, 70) + mExtraFudgeChance + tileFudge) >= 100)
        {
            StartRandomDialogue();
            mExtraFudgeChance = 0;
        }
        else
        {
            // Adds between 0 and 2.4 per miss (an integer from 0 to 24 times 0.1).
            mExtraFudgeChance += UnityEngine.Random.Range(0, 25) * 0.10f;
        }
    }

    private void Init()
    {
        var temp = GameSceneManager.Instance.CurrentWorldState;
    }

    private void StartRandomDialogue()
    {
    }

    public MessageDisplayedInScene ShowMessage(string msg)
    {
        return ShowMessage(msg, 3);
    }

    public MessageDisplayedInScene ShowMessage(string msg, float time)
    {
        GameObject dialoguePlacement = GameObject.FindGameObjectWithTag("Dialogue");

        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/InDungeonMessage.prefab"), Vector3.zero, Quaternion.identity) as GameObject;

        // SetParent with worldPositionStays false keeps the prefab's own anchors and offsets
        // relative to the Dialogue holder, instead of preserving its spawn position.
        obj.GetComponent<RectTransform>().SetParent(dialoguePlacement.transform, false);
        obj.GetComponent<MessageDisplayedInScene>().ShowMessage(msg, time);

        return obj.GetComponent<MessageDisplayedInScene>();
    }

    public void StartDynamicDialogue(DynamicDialogueObjectPrepared dialogue, BaseUnitStageObject bc)
    {
        characterTalking = bc;
        // Set before the coroutine starts, so ContinueDialogue always runs EndDialogue first and
        // clears any panel left from the previous dialogue.
        DialogueActive = true;
        CurrentDialogueObject = dialogue;
        StartDialogueByID();
    }

    public void StartDynamicDialogue(DynamicDialogueObjectPrepared dialogue)
    {
        StartDynamicDialogue(dialogue, null);
    }

    public BaseUnitStageObject GetCurrentCharacterTalking(string text)
    {
        int index = -1;
        // Splitting on ':' takes the speaker prefix, so "1:Watch out" gives 1. When the prefix is
        // not a number, TryParse writes 0, so "Hello" resolves to the first entry.
        int.TryParse(text.Split(':')[0], out index);
        if (CurrentDialogueObject != null)
        {
            // With no required members, the index points into the live party list. Otherwise it
            // points into RequiredPartyMembers, whose playerId is then looked up. An index past
            // the end of either list throws.
            if (CurrentDialogueObject.RequiredPartyMembers.Count == 0)
            {
                if (index == -1)
                {
                    return PartyManager.Instance.GetCurrentAliveParty(false, true)[0].StageObject;
                }
                else
                {
                    return PartyManager.Instance.GetCurrentAliveParty(false, true)[index].StageObject;
                }

            }
            else
            {
                if (index == -1)
                {
                    var id = CurrentDialogueObject.RequiredPartyMembers[0].playerId;

                    BaseClass pc = PartyManager.Instance.GetPlayerById(id);
                    return pc.StageObject;
                }
                else
                {
                    var id = CurrentDialogueObject.RequiredPartyMembers[index].playerId;

                    BaseClass pc = PartyManager.Instance.GetPlayerById(id);
                    return pc.StageObject;
                }
            }
        }
        else
        {
            return PartyManager.Instance.GetCurrentAliveParty(false, true)[0].StageObject;
        }



    }


    /// <summary>
    /// Starts the dialogue from the selected conversation.
    /// </summary>
    /// 
    #region StartingDialogue
    public void StartDialogueByID()
    {
        // Stops any earlier ContinueDialogue so that two coroutines never feed lines to panels at
        // the same time.
        StopAllCoroutines();
        StartCoroutine(ContinueDialogue());
    }

    public IEnumerator ContinueDialogue()
    {
        //if youre acitively dialoging, exit out firs

        if (DialogueActive)
        {
            EndDialogue();
            yield return null;
        }

        Init();

        GameObject dialoguePlacement = GameObject.FindGameObjectWithTag("Canvas");

        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity) as GameObject;
        obj.GetComponent<RectTransform>().SetParent(dialoguePlacement.transform, false);
        dialogueContainer = obj;
        // Captured before any line runs, so EndDialogue reports this dialogue.
        mShownDialogueObject = CurrentDialogueObject;

        currentDialoguePanel = dialogueContainer.GetComponent<DynamicDialogueUiPanel>();

        // The condition is rechecked on each pass, so the loop stops as soon as EndDialogue clears
        // currentDialoguePanel.
        for (int i = 0; CurrentDialogueObject != null && currentDialoguePanel != null && i < CurrentDialogueObject.DialogueText.Count; i++)
        {
            // A Tooltip array of exactly two entries spawns a tutorial tooltip (element 1, then
            // element 0) on every pass, before empty lines are skipped.
            if (CurrentDialogueObject.Tooltip != null && CurrentDialogueObject.Tooltip.Length == 2)
                TutorialTooltip.CreateTutorialTooltip(CurrentDialogueObject.Tooltip[1], CurrentDialogueObject.Tooltip[0], CurrentDialogueObject, false, "");

            string resultString;
            resultString = CurrentDialogueObject.DialogueText[i];
            // Empty lines are skipped without waiting on the panel.
            if (resultString == "")
                continue;

            if (characterTalking == null)
            {
                currentDialoguePanel.SetText(CurrentDialogueObject.DialogueText[i], CurrentDialogueObject.AutoAdvanceTimer);
            }
            else
            {
                currentDialoguePanel.SetText(CurrentDialogueObject.DialogueText[i], CurrentDialogueObject.AutoAdvanceTimer, characterTalking);
            }

            // The panel sets CanProceed only at the end of its fade-out, whether that came from
            // the timer, a click or the speaker disappearing. A destroyed panel also ends the
            // wait.
            while (currentDialoguePanel != null && currentDialoguePanel.CanProceed == false)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        // Skipped when the panel was already cleared, so the finished event is not raised twice.
        if (currentDialoguePanel != null)
            EndDialogue();
    }

    public void EndDialogue()
    {
        if (DialogueActive)
            DialogueActive = false;


        // The finished event is tied to destroying a container, so repeated EndDialogue calls
        // raise it only once.
        if (dialogueContainer != null)
        {
            Destroy(dialogueContainer);
            dialogueContainer = null;
            currentDialoguePanel = null;

            EventManager.Instance.TriggerDialogueFinished(mShownDialogueObject);

        }


    }

    public void StartQuestDialogue(Quest quest)
    {
        GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/QuestGiverDialogue.prefab"), Vector3.zero, Quaternion.identity) as GameObject;
        GameObject dialoguePlacement = GameObject.FindGameObjectWithTag("Dialogue");
        obj.GetComponent<RectTransform>().SetParent(dialoguePlacement.transform, false);
    }

    #endregion
}
