/*
 * Shows every past and present guild member as a list and fills a detail panel for whichever
 * member a row reports. Awake captures the roster once, builds one row per member and wires the
 * list's focus callbacks. Each row holds a back-reference to this screen and calls SetCharacter,
 * which rewrites the header texts, the four stat lines and a single backstory item. Input goes to
 * the scroll list first, and the switch only sees actions the list did not consume. Pressing
 * PrevTab replaces this screen with the HistoryScreenObject prefab.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuildMemberHistoryScreen : BaseGuildManagementScreen
{
    [SerializeField] private GameObject ListItemPrefab;
    [SerializeField] private GameObject HistoryDetailItemPrefab;
    [SerializeField] private TioScrollRect ScrollRect;
    [SerializeField] private TioScrollRect HistoryRect;
    [SerializeField] private TMPro.TextMeshProUGUI Header;
    [SerializeField] TMPro.TextMeshProUGUI DescriptionHeader;

    [SerializeField] private TMPro.TextMeshProUGUI CharacterNameText;
    [SerializeField] private TMPro.TextMeshProUGUI ClassText;
    [SerializeField] private TMPro.TextMeshProUGUI AgeInfoText;
    [SerializeField] private TMPro.TextMeshProUGUI LoyaltyText;
    [SerializeField] private TioPortraits Portrait;

    [SerializeField] TMPro.TextMeshProUGUI DetailLabels;
    [SerializeField] TMPro.TextMeshProUGUI DetailValues;

    [SerializeField] UiHintObject SortHint;

    /// <summary>
    /// Filled once in Awake from GuildManager, so members who join or leave afterwards appear only
    /// when a new instance of this screen is built.
    /// </summary>
    IList<BaseClass> Roster;

    [SerializeField] private GameObject HistoryScreenObject;

    bool usingController ; 

    /// <summary>
    /// Hints is set before BuildLists, and the scroll callbacks are wired after it, so the rows
    /// exist before the list can report focus changes.
    /// </summary>
    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_GuildHistoryHeader);
        DescriptionHeader.SetText(ScriptLocalization.tio_GuildHistoryDesc);
        DetailLabels.SetText(ScriptLocalization.tio_GuildHistoryDetailsLabel);

        SortHint.SetHint("Sort","Sort",TextAlignment.Left);

        Roster = GuildManager.Instance.AllPastAndPresentGuildMembers;

        Hints = new List<HintObject>();
        Hints.Add(new HintObject("MoveAlt", "Navigate"));
        Hints.Add(new HintObject("Confirm", "Select"));
        Hints.Add(new HintObject("Cancel", "Close"));
        usingController = TioInputManager.UsingController;
        BuildLists();

        // Marks the tab at index 1 as the active tab in the shared tab strip.
        Tabs.SetTabSelected(1);
        ScrollRect.OnFocusOffListLeft = OnFocusOffListLeft;
        ScrollRect.OnFocusList = OnFocusList;
    }
    /// <summary>
    /// Runs when navigation leaves the list to the left: focus goes to the tab strip and the row
    /// highlight is cleared, so no row still looks selected while the tabs have focus.
    /// </summary>
    void OnFocusOffListLeft()
    {
        GuildManagementUiScreen.FocusOnTabs();
        ScrollRect.SetCurHighlight(null);
    }
    /// <summary>
    /// Returning to the list takes focus away from the tabs, which keeps the tab strip and the list
    /// from both acting on the same input.
    /// </summary>
    void OnFocusList()
    {
        GuildManagementUiScreen.AreTabsInFocus = false;
    }

    protected override void FocusOnScreenContent()
    {
        base.FocusOnScreenContent();
        ScrollRect.FocusBasedOnPosition(Vector2.zero);
    }

    public void Update()
    {
        // Polled every frame so the flag follows the player switching between controller and
        // mouse.
        usingController = TioInputManager.UsingController;
    }

    /// <summary>
    /// Status uses first-match precedence. A dead character reads "Deceased, " even if also
    /// unavailable, so "Active, " needs alive and available for duty.
    /// </summary>
    public void SetCharacter(BaseClass character)
    {

        string ActionText= "";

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
            ActionText = "Active, " ;
        }

        CharacterNameText.SetText(character.CharacterInfo.FirstLastName);
        ClassText.SetText(character.RankLabel + " " + character.ClassNameDisplay);
        AgeInfoText.SetText(ActionText + "Age " + character.CharacterInfo.GetAge().ToString());

        LoyaltyText.SetText(character.Loyalty + " <sprite name=\"loyalty\">");
        Portrait.SetCharacter(character);

        // Four values are joined with newlines in this order: time since joining (current day
        // versus DayJoinedGuild), missions, kills and damage dealt. Each line sits beside a line
        // of the DetailLabels text set in Awake.
        string detailValues = Utility.GetDateDifferenceString(WorldInfo.Instance.CurrentDaySinceStartOfTime, character.DayJoinedGuild) + "\n";
        detailValues += character.NumMissions + "\n";
        detailValues += character.TotalKills + "\n";
        detailValues += character.TotalDamageDealt;

        DetailValues.SetText(detailValues);

        // Clears the previous member's backstory item before one new item is created, so the panel
        // holds one entry per call.
        foreach (Transform child in HistoryRect.content.transform)
        {
            Destroy(child.gameObject);
        }

        GuildMemberHistoryListItem item = Instantiate(HistoryDetailItemPrefab, HistoryRect.content).GetComponent<GuildMemberHistoryListItem>(); 
        string detailHistory = "";

        // All backstory elements go into one paragraph, each followed by a space, and
        // GetDisplayText resolves each text against this character's info.
        foreach (BackstoryForPerson backstory in character.CharacterInfo.BackstoryElements)
        {
            detailHistory = detailHistory + BackstoryForPerson.GetDisplayText(character.CharacterInfo,backstory.Text) + " ";
        }

        item.SetDetails("", detailHistory);
    }


    public override void OnEnable()
    {
        base.OnEnable();
         
        // Each registered input goes into Inputs, and all four share HandleInput as their handler.
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));

        // Takes exclusive input focus and hides the reticle while the screen is open.
        HasSoloFocus = true;
        UpdateHints();

        TioInputManager.Instance.SetReticleVisible(false);
    }
    /// <summary>
    /// Empties both the member list and the backstory panel. Called before every rebuild and on
    /// disable.
    /// </summary>
    void DestroyLists()
    {
        foreach (Transform child in ScrollRect.content.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in HistoryRect.content.transform)
        {
            Destroy(child.gameObject);
        }
    }
    void BuildLists()
    {
        DestroyLists();

        // The index drives alternating row backgrounds: rows 0, 2 and 4 show BG, rows 1 and 3 do
        // not.
        int index = 0;

        foreach (BaseClass member in Roster)
        {
            GuildHistoryMemberListItem item = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<GuildHistoryMemberListItem>();
            item.Screen = this;
            item.SetCharacter(member);
            item.SetBGVisibility(index % 2 == 0);
            index++;
        }

        // A starting selection is set only for controller users, since mouse users pick a row
        // themselves.
        if (TioInputManager.UsingController)
        {
            ScrollRect.SetCurSelection();
        }
    }

    /// <summary>
    /// Spawns the history screen under the same parent and then destroys this one, which swaps the
    /// two screens in place.
    /// </summary>
    public void GoToHistory()
    {
       GameObject screen = Instantiate(HistoryScreenObject, transform.parent);
        Destroy(this.gameObject);
    }

    protected override void OnDisable()
    {
        DestroyLists();
        base.OnDisable();
    }

    bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The scroll list gets the first chance at every action, and the switch below runs only
        // when the list returns false.
        bool handled = ScrollRect.HandleInput(action, inputValue);

        if(!handled)
        {
            switch (action)
            {
                // MoveVert is marked handled even when the list ignored it, so it does not pass on
                // to other handlers.
                case "MoveVert":
                    handled = true;
                    break;
                case "Confirm":
                    if (inputValue.AsBool)
                        handled = true;
                    break;
                case "NextTab":
                    if (inputValue.AsBool)
                    {

                    }
                    break;
                // Only the press (AsBool true) leaves for the history screen. The release does
                // nothing.
                case "PrevTab":
                    if (inputValue.AsBool)
                    {
                        GoToHistory();
                    }
                    break;
            }
        }
   

        return handled;
    }
}
