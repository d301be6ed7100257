/*
 * Shows a modal advisor popup with one to three buttons, each bound to an action string.
 * CreateAdvisorMessage stops the simulation, instantiates the prefab, fills it through SetMessage
 * and parents it under a UI blocker. While enabled, the popup holds the game in ScriptedEvent,
 * listens for Confirm and Cancel, and sets the static ShowingAdvisorMessage flag. Any button press
 * or Cancel ends in ClosePopup, which destroys the blocker and the popup with it, after which
 * OnDisable restores the earlier state.
 */
using System;
using System.Collections.Generic;
using TMPro;
using TMPro.SpriteAssetUtilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdvisorMessage : InputHandlerBase
{
    private RectTransform RT;

    public TextMeshProUGUI mText;

    public TextMeshProUGUI mHeader;

    public TextMeshProUGUI mSubHeader;

    public GameObject Button0;

    public GameObject Button1;

    public GameObject Button2;

    private List<GameObject> Buttons = new List<GameObject>();

    public string Button0Action;

    public string Button1Action;

    public string Button2Action;

    [SerializeField]
    private CanvasGroup CanvasGroup;

    /// <summary>
    /// The game state in force when the popup was enabled, restored by OnDisable.
    /// </summary>
    private GameState PrevGameState;

    /// <summary>
    /// Static, so other code can tell a popup is showing without holding a reference; set in
    /// OnEnable and cleared in OnDisable.
    /// </summary>
    public static bool ShowingAdvisorMessage;

    public void Awake()
    {
        RT = GetComponent<RectTransform>();
    }

    public override void OnEnable()
    {
        Debug.Log("AdvisorMessage OnEnable");
        base.OnEnable();
        PrevGameState = StateManager.Instance.CurrentGameState;
        StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        ShowingAdvisorMessage = true;
    }

    /// <summary>
    /// A Cancel press closes the popup, and a Confirm press is consumed without any action. Every
    /// other input returns false.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        string text = action;
        if (text != null)
        {
            text = string.Intern(text);
            if (text != "Cancel")
            {
                if (text == "Confirm")
                {
                    if (inputValue.AsBool)
                    {
                        return true;
                    }
                }
            }
            else if (inputValue.AsBool)
            {
                ClosePopup();
                return true;
            }
        }
        return false;
    }

    protected override void OnDisable()
    {
        // Restores the earlier state only if the game is still in ScriptedEvent, so a state that
        // another system set in the meantime is not overwritten.
        if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
        {
            StateManager.Instance.ChangeGameState(PrevGameState);
        }
        ShowingAdvisorMessage = false;
        base.OnDisable();
    }

    public void OnButton0Pressed()
    {
        DoAction(Button0Action);
    }

    public void OnButton1Pressed()
    {
        DoAction(Button1Action);
    }

    public void OnButton2Pressed()
    {
        DoAction(Button2Action);
    }

    /// <summary>
    /// Hovering shows the button's Seal image at full alpha, and the matching Exit method sets its
    /// alpha back to zero.
    /// </summary>
    public void OnButton0HL()
    {
        Button0.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnButton1HL()
    {
        Button1.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnButton2HL()
    {
        Button2.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }

    public void OnButton0Exit()
    {
        Button0.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    public void OnButton1Exit()
    {
        Button1.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    public void OnButton2Exit()
    {
        Button2.transform.Find("Seal").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Matching ignores case, so HeadToInn opens the tavern screen. The close action and unknown
    /// actions do nothing extra, and every path closes the popup afterwards.
    /// </summary>
    private void DoAction(string action)
    {
        string text = action.ToLowerInvariant();
        switch (text)
        {
            case "close":
                break;
            case "companyupgrades":
                SystemsManager.Instance.ShowHideGuildManagementUpgradeScreen();
                break;
            case "headtoinn":
                CityViewerController.Instance.InsideTownHubScreen.OnTavernButtonClicked();
                break;
            case "exitcity":
                CityViewerController.Instance.ExitCity(true);
                break;
            default:
                break;
        }
        ClosePopup();
    }

    public void SetMessage(string title, string subTitle, string text, string button0Text, string button0Action, string button1Text, string button1Action, string button2Text, string button2Action)
    {
        text = ScriptedSceneUiPanel.ParseText(text);
        text = Utility.ReplaceTagsInStringForDialogue(text);
        mHeader.SetText(title);
        mSubHeader.SetText(subTitle);
        // The subheader is hidden only when subTitle is exactly the empty string.
        if (subTitle == "")
        {
            mSubHeader.gameObject.SetActive(false);
        }
        mText.SetText(text);
        mText.ForceMeshUpdate();
        // RT comes from Awake, so this method needs Awake to have run first.
        RT.transform.position = Vector2.zero;
        Button0.GetComponentInChildren<TextMeshProUGUI>().SetText(button0Text);
        Button1.GetComponentInChildren<TextMeshProUGUI>().SetText(button1Text);
        Button2.GetComponentInChildren<TextMeshProUGUI>().SetText(button2Text);
        Button0Action = button0Action;
        Button1Action = button1Action;
        Button2Action = button2Action;
        Buttons.Add(Button0);
        // The button count follows the texts. An empty button1Text hides buttons 1 and 2 whatever
        // button2Text holds; otherwise, an empty button2Text hides only button 2.
        if (button1Text == "")
        {
            Button1.gameObject.SetActive(false);
            Button2.gameObject.SetActive(false);
            return;
        }
        if (button2Text == "")
        {
            Buttons.Add(Button1);
            Button2.gameObject.SetActive(false);
            return;
        }
        Buttons.Add(Button1);
        Buttons.Add(Button2);
    }

    public void ClosePopup()
    {
        EventManager.Instance.TriggerAdviserPopClose(null);
        FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
        // The parent is the blocker made in CreateAdvisorMessage, so destroying it also removes
        // this popup, and Unity calls OnDisable as part of that.
        Destroy(transform.parent.gameObject);
    }

    /// <summary>
    /// The defaults give a single button that only closes the popup. The simulation is stopped
    /// before the popup appears, and nothing in this class starts it again.
    /// </summary>
    public static GameObject CreateAdvisorMessage(string title, string subTitle, string message, string button0Text, string button0Action = "close", string button1Text = "", string button1Action = "", string button2Text = "", string button2Action = "")
    {
        WorldInfo.Instance.StopSim();
        EventManager.Instance.TriggerOnTutorialTooltipShown();
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/AdvisorMessage.prefab"));
        AdvisorMessage component = gameObject.GetComponent<AdvisorMessage>();
        component.SetMessage(title, subTitle, message, button0Text, button0Action, button1Text, button1Action, button2Text, button2Action);
        component.transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(false), false);
        // Centers the popup in the blocker after reparenting.
        component.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
        return gameObject;
    }
}
