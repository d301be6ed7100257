/*
 * Chooses or ends a mentor for one character. Awake caches the roster, but nothing is listed until
 * SetCurrentCharacter supplies the student and calls BuildLists. If the student already has a
 * mentor, the screen shows that mentor, widens the description area and offers End Mentorship
 * through Sort or the button, both going through a yes/no popup. Otherwise it lists eligible
 * mentors; highlighting one stores it in SelectedCharacter and Confirm creates the mentorship.
 * Both the end and the add paths destroy the screen afterwards.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class GuildMentorSelectorScreen : InputHandlerBase
{
    [SerializeField] private GameObject ListItemPrefab;
    [SerializeField] private TioScrollRect ScrollRect;
    [SerializeField] private TMPro.TextMeshProUGUI Header;
    [SerializeField] private TMPro.TextMeshProUGUI CharacterNameText;
    [SerializeField] private TMPro.TextMeshProUGUI ClassText;
    [SerializeField] private TMPro.TextMeshProUGUI AgeInfoText;
    [SerializeField] private TMPro.TextMeshProUGUI LoyaltyText;
    [SerializeField] private TioPortraits Portrait;

    [SerializeField] TMPro.TextMeshProUGUI DetailLabels;
    [SerializeField] TMPro.TextMeshProUGUI DetailValues;
    [SerializeField] CharacterLevelObject Level; 

    [SerializeField] UnityEngine.UI.Image DescriptionFrame;

    [SerializeField] UnityEngine.UI.Button EndMentorshipButton; 

    IList<BaseClass> Roster;
    /// <summary>
    /// The student the screen is opened for. BuildLists reads it, so it must be set through
    /// SetCurrentCharacter.
    /// </summary>
    BaseClass CurrentCharacter;
    /// <summary>
    /// The character shown in the detail panel, set by SetCharacter. In the existing-mentor case
    /// this is the mentor, which is what EndMentorship then passes on.
    /// </summary>
    BaseClass SelectedCharacter; 

    bool usingController;
    GenPop EndMentorshipPop ; 

    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_MentorSelectionHeader);

        DetailLabels.SetText(ScriptLocalization.tio_MentorSelectionDetailLabel);

        Roster = GuildManager.Instance.GetRoster();

        Hints = new List<HintObject>();

       
        usingController = TioInputManager.UsingController;

    }

    public void Update()
    {
        usingController = TioInputManager.UsingController;
    }

    public void SetCurrentCharacter(BaseClass character)
    {
        CurrentCharacter = character;
        BuildLists();
    }

    /// <summary>
    /// Status uses first-match precedence: dead, then unavailable for duty, then active.
    /// </summary>
    public void SetCharacter(BaseClass character)
    {
        SelectedCharacter = character;
        Level.SetLevel(character.CurrentCharacterLevel);
        string ActionText = "";

        if (!character.IsAlive)
        {
            ActionText = "Deceased, ";
        }
        else if (!character.IsAvailableForDuty())
        {
            ActionText = "Unavailable, ";
        }
        else
        {
            ActionText = "Active, ";
        }

        CharacterNameText.SetText(character.CharacterInfo.FirstLastName);
        ClassText.SetText(character.RankLabel + " " + character.ClassNameDisplay);
        AgeInfoText.SetText(ActionText + "Age " + character.CharacterInfo.GetAge().ToString());

        LoyaltyText.SetText(character.Loyalty + " <sprite name=\"loyalty\">");
        Portrait.SetCharacter(character);

        // Mentor skill is shown scaled by 100, so a skill of 0.5 shows as "50".
        DetailValues.SetText((character.GetMentorSkill()*100).ToString());
    }


    public override void OnEnable()
    {
        base.OnEnable();
        AddCloseOnCancel();

        HasSoloFocus = true;

        TioInputManager.Instance.SetReticleVisible(false);
    }
    protected override void OnCloseButton()
    {
        base.OnCloseButton();
        Destroy(gameObject);
    }
    void DestroyLists()
    {
        foreach (Transform child in ScrollRect.content.transform)
        {
            Destroy(child.gameObject);
        }
    }
    void BuildLists()
    {
        DestroyLists();

        // Hints are rebuilt for the mode chosen below, and the Cancel/Close hint is added last in
        // both modes.
        Hints = new List<HintObject>();

        if (CurrentCharacter.HasMentor)
        {
            // The mentor is looked up by the student's UNIQUE_ID and then shown in the detail
            // panel.
            SetCharacter(GuildManager.Instance.ActiveMentorshipsStudent[CurrentCharacter.UNIQUE_ID].Mentor);

            //transform desc
            RectTransform rect = DescriptionFrame.GetComponent<RectTransform>();
            // With no list to show, the frame image is turned off and the description moves to x
            // 40 at width 720.
            DescriptionFrame.enabled = false;
            rect.anchoredPosition = new Vector2(40, rect.anchoredPosition.y);
            rect.sizeDelta = new Vector2(720, rect.sizeDelta.y);

            Header.SetText(ScriptLocalization.tio_CurrentMentor);

            Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", HandleInput, this));

            Hints.Add(new HintObject("Sort", "End Mentorship"));

            // Controller users end the mentorship through the Sort input, so the on-screen button
            // is hidden for them.
            if(usingController)
            {
                EndMentorshipButton.gameObject.SetActive(false);
            }
        }
        else
        {
            EndMentorshipButton.gameObject.SetActive(false);
            Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));

            Hints.Add(new HintObject("Confirm", "Select"));
            Hints.Add(new HintObject("Move", "Navigate"));

            int index = 0;

            foreach (BaseClass member in Roster)
            {
                // Skips anyone not available to be a mentor, and the student themselves.
                if (!member.AvailableToBeMentor || member == CurrentCharacter)
                    continue;


                GuildMentorMemberListItem item = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<GuildMentorMemberListItem>();
                item.Screen = this;
                item.SetCharacter(member);
                item.SetBGVisibility(index % 2 == 0);
                index++;
            }

            // A starting selection is set so a row is highlighted, which also fills
            // SelectedCharacter through the row's SetHighlight.
            ScrollRect.SetCurSelection();
        }

        Hints.Add(new HintObject("Cancel", "Close"));
        UpdateHints();
    }

    protected override void OnDisable()
    {
        DestroyLists();
        base.OnDisable();
    }

    /// <summary>
    /// Ends the mentorship first and then closes the popup. EndMentorship also destroys this
    /// screen.
    /// </summary>
    private void PopupYes()
    {
      EndMentorship();
       EndMentorshipPop.Shutdown();
    }

    private void PopupNo()
    {
        EndMentorshipPop.Shutdown();
    }

    /// <summary>
    /// The No button is added before Yes, and each has its own callback that closes the popup.
    /// </summary>
    public void OnEndMentorshipButton()
    {
        EndMentorshipPop = PopupManager.Instance.SpawnSimpleGenPop(ScriptLocalization.tio_Confirm, ScriptLocalization.tio_EndMentorshipConfirmation, true);
        EndMentorshipPop.AddButton(ScriptLocalization.tio_no, PopupNo);
        EndMentorshipPop.AddButton(ScriptLocalization.tio_yes, PopupYes);
        EndMentorshipPop.Show();
    }

    public void EndMentorship()
    {
        GuildManager.Instance.EndMentorship(SelectedCharacter, CurrentCharacter);

        Destroy(gameObject);
    }
    bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The scroll list gets the first chance at each action, and the switch runs only for
        // actions it did not consume.
        bool handled = ScrollRect.HandleInput(action, inputValue);

        if (!handled)
        {
            switch (action)
            {
                case "Sort":
                    if (inputValue.AsBool)
                    {
                        OnEndMentorshipButton();
                        handled = true;
                    }
                    break;
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        // Pairs the highlighted or selected row, as mentor, with the current
                        // student, then closes the screen.
                        GuildManager.Instance.AddMentorship(SelectedCharacter, CurrentCharacter);
                        Destroy(gameObject);
                        handled = true;
                    }
                    break;
                case "MoveVert":
                    handled = true;
                    break;
            }
        }


        return handled;
    }
}
