/*
 * Lets the player inspect a scene object while the game state is PlayerControl. Inspection happens
 * by pressing E while the party leader's collider is inside this trigger, or by clicking the
 * object while in range; an out-of-range click shows a "get closer" message instead. Inspecting
 * plays a pickup sound, fires the "open" animator trigger and, if one is named, starts a scripted
 * event. With PlayOnce set, IsAvailableToInspect blocks every later interaction after the first
 * inspection.
 */
using UnityEngine;
using UnityEngine.EventSystems;

class InspectableObject : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{

    public string ScriptedEventToPlayOnInspection = "";
    MessageDisplayedInScene MessageUiObject;
    public GameObject InspectIcon;
    public Animator InspectingAnimator;
    /// <summary>
    /// Set when the leader enters the trigger and cleared on exit or after an inspection. It gates
    /// the E key in Update.
    /// </summary>
    bool mInspectingActive = false;
    public bool PlayOnce = false;
    bool mHasPlayedBefore = false;
    /// <summary>
    /// Set and cleared by the trigger callbacks, so a click inspects or just shows a message
    /// depending on this flag.
    /// </summary>
    bool mIsInRange = false;
    public void Awake()
    {
        InspectIcon.SetActive(true);
    }


    void Update()
    {
        if (mInspectingActive && IsAvailableToInspect())
        {
            if (Input.GetKeyDown(KeyCode.E))
            {
                DoInspection();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D obj)
    {
        if (IsAvailableToInspect())
        {
            if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
            {
                // Only the leader's child CircleCollider2D counts. Other colliders tagged Player,
                // such as those of other party members, are ignored.
                if (obj.tag == "Player" && PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
                {
                    mIsInRange = true;
                    ShowHighlight();
                }
            }
        }
    }

    void ShowHighlight()
    {
        mInspectingActive = true;
        InspectIcon.SetActive(true);

    }


    void OnTriggerExit2D(Collider2D obj)
    {
        if (IsAvailableToInspect())
        {
            if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
            {
                if (obj.tag == "Player" && PartyManager.Instance.GetLeader().StageObject.GetStageObject().transform.GetComponentInChildren<CircleCollider2D>() == obj)
                {
                    mIsInRange = false;
                    mInspectingActive = false;
                    InspectIcon.SetActive(true);
                }
            }
        }
    }

    void DoInspection()
    {
        // Recorded first so that, with PlayOnce, IsAvailableToInspect turns false from here on.
        mHasPlayedBefore = true;
        mInspectingActive = false;
        InspectIcon.SetActive(true);
        // Closes any "get closer" message that is still showing before the inspection runs.
        if (MessageUiObject != null)
        {
            MessageUiObject.Shutdown();
            MessageUiObject = null;
        }

        if (InspectingAnimator!=null)
        {
            InspectingAnimator.SetTrigger("open");
        }


        // want sound generic since we'd have to search the entire level otherwise
        FModSounds.Instance.PlayOneShot(FModEvents.TakeItem, transform.position);
       
        // An empty string means no scripted event is attached.
        if (ScriptedEventToPlayOnInspection != "")
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(ScriptedEventToPlayOnInspection);
        }
       
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsAvailableToInspect())
        {
            if (mIsInRange)
            {
                DoInspection();
            }
            else
            {
                // The previous message is shut down first so that repeated clicks show only one
                // message at a time.
                if (MessageUiObject != null)
                {
                    MessageUiObject.Shutdown();
                    MessageUiObject = null;
                }

                MessageUiObject = ConversationManager.Instance.ShowMessage("I need to get closer to inspect that.");
            }
        }
    }

    bool IsAvailableToInspect()
    {
        // With PlayOnce false this only checks the game state. With PlayOnce true it also requires
        // that no inspection has happened yet.
        return StateManager.Instance.CurrentGameState == GameState.PlayerControl
            && ((PlayOnce && !mHasPlayedBefore) || !PlayOnce);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsAvailableToInspect() && !mIsInRange)
        {
            InspectIcon.SetActive(true);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Same PlayOnce test as IsAvailableToInspect, but without the game-state check.
        if ((PlayOnce && !mHasPlayedBefore) || !PlayOnce)
        {
            if (!mIsInRange)
            {
                InspectIcon.SetActive(true);
            }
        }
    }
}
