/*
 * Drives the quest journal panel. OnOpen rebuilds four category lists (Campaign, Open Contracts,
 * Bounties, Completed) from GuildManager data. The QuestTitleUI rows in those lists call back into
 * UpdateCurrentQuest or UpdateCurrentBounty, which fill the detail pane for one selection. The
 * panel stays active while closed and is shown or hidden through its CanvasGroup, with
 * ToggleVisibility switching between OnOpen and OnClose and the game state moving between
 * ViewQuestJournal and PlayerControl. Only one of the selected quest and the selected bounty is
 * set at a time, and the abandon and locate actions work on that one. Sorting cycles through four
 * modes and is applied to the first category built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuestLogUi : InputHandlerBase
{
    /// <summary>
    /// Rows spawned from ObjectivesPrefab for the selected quest; both Update methods destroy them
    /// before drawing a new selection.
    /// </summary>
    private List<GameObject> ObjectiveList = new List<GameObject>();

    /// <summary>
    /// Category lists built by OnOpen, kept in build order; index 0 is the only one
    /// SetSortingMethod sorts.
    /// </summary>
    private List<QuestCategoryDropDown> mCategories = new List<QuestCategoryDropDown>();

    [SerializeField]
    private TextMeshProUGUI mCurrentQuestText;

    [SerializeField]
    private TextMeshProUGUI LocationAndExpirationText;

    [SerializeField]
    private TextMeshProUGUI DifficultyText;

    [SerializeField]
    private TextMeshProUGUI RewardText;

    [SerializeField]
    private TextMeshProUGUI DateAquired;

    [SerializeField]
    private TextMeshProUGUI QuestName;

    [SerializeField]
    private UnityEngine.UI.Button mDestinationButton;

    [SerializeField]
    private UnityEngine.UI.Button mAbandonButton;

    [SerializeField]
    private RectTransform ContentTransform;

    [SerializeField]
    private RectTransform QuestInfoContent;

    [SerializeField]
    private GameObject ObjectivesPrefab;

    [SerializeField]
    private UiHintObject SortHint;

    /// <summary>
    /// Quest to select the next time the journal opens; OnOpen shows it one frame later, and the
    /// coroutine then clears it.
    /// </summary>
    public CachedQuest DefaultQuest;

    /// <summary>
    /// At most one of this field and mCurSelectedBounty is non-null, because each Update method
    /// sets the other one to null.
    /// </summary>
    private CachedQuest mCurSelectedQuest;

    private CachedBounty mCurSelectedBounty;

    private bool mVisible;

    /// <summary>
    /// Current sort mode, stepped by ChangeSort and echoed in the Sort hint label.
    /// </summary>
    private QuestSorting CurSort;

    /// <summary>
    /// Starts the panel hidden but still active: zero alpha, no interaction, no raycasts and an
    /// empty detail pane, so OnOpen only has to turn the CanvasGroup back on.
    /// </summary>
    private void Awake()
    {
        SortHint.SetHint("Sort", "Sort: " + CurSort.ToString(), TextAlignment.Right);
        mDestinationButton.gameObject.SetActive(false);
        mAbandonButton.gameObject.SetActive(false);
        UpdateCurrentQuest(null);
        GetComponent<CanvasGroup>().alpha = 0f;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // Both actions are routed to HandleInput, and the registrations are collected in the base
        // class's Inputs list.
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", HandleInput, this));
        HasSoloFocus = true;
        UpdateHints();
        // The reticle stays hidden while the journal has focus.
        TioInputManager.Instance.SetReticleVisible(false);
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool result = false;
        if (!result)
        {
            string text = action;
            if (text != null)
            {
                text = string.Intern(text);
                // A Cancel press closes the journal through SystemsManager and reports the input
                // as handled. A Sort press advances the sort mode and refreshes the hint, but
                // still returns false.
                if (text != "Cancel")
                {
                    if (text == "Sort")
                    {
                        if (inputValue.AsBool)
                        {
                            ChangeSort();
                            SortHint.SetHint("Sort", "Sort: " + CurSort.ToString(), TextAlignment.Right);
                        }
                    }
                }
                else if (inputValue.AsBool)
                {
                    SystemsManager.Instance.ShowHideQuestJournal("");
                    result = true;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Cycles Newest, Oldest, Proximity, Expiring and then back to Newest; for example, one press
    /// from Expiring gives Newest. The list is re-sorted after every step.
    /// </summary>
    public void ChangeSort()
    {
        switch (CurSort)
        {
            case QuestSorting.Newest:
                CurSort = QuestSorting.Oldest;
                break;
            case QuestSorting.Oldest:
                CurSort = QuestSorting.Proximity;
                break;
            case QuestSorting.Proximity:
                CurSort = QuestSorting.Expiring;
                break;
            case QuestSorting.Expiring:
                CurSort = QuestSorting.Newest;
                break;
        }
        SetSortingMethod(CurSort);
    }

    private void SetSortingMethod(QuestSorting sort)
    {
        // Only the first category is sorted: Campaign when OnOpen found tutorial or campaign
        // quests, otherwise Open Contracts. The list is empty until OnOpen has run.
        mCategories[0].SortBy(sort);
    }

    /// <summary>
    /// Flips mVisible instead of reading the CanvasGroup; calls to OnOpen from elsewhere do not
    /// change this flag.
    /// </summary>
    public void ToggleVisibility()
    {
        mVisible = !mVisible;
        if (mVisible)
        {
            OnOpen();
        }
        else
        {
            OnClose();
        }
    }

    /// <summary>
    /// The close button goes through the same SystemsManager call as the Cancel input.
    /// </summary>
    public void OnCloseXPressed()
    {
        SystemsManager.Instance.ShowHideQuestJournal("");
    }

    /// <summary>
    /// A quest can be abandoned unless it is CLOSED or its node name contains Tutorial or Campaign,
    /// the same name test OnOpen uses to fill the Campaign list. Any selected bounty can be
    /// abandoned. With nothing selected, the result is false.
    /// </summary>
    private bool CanAbandonQuest()
    {
        if (mCurSelectedQuest != null)
        {
            return mCurSelectedQuest.CurrentQuestState != QuestState.CLOSED && !mCurSelectedQuest.Quest.NodeName.Contains("Tutorial") && !mCurSelectedQuest.Quest.NodeName.Contains("Campaign");
        }
        return mCurSelectedBounty != null;
    }

    public void OnAbandon()
    {
        if (CanAbandonQuest())
        {
            // The abandon runs only after the player confirms in the popup, and the Yes callback
            // reads the selection fields at the moment it is clicked.
            GenPop removeQuestPopup = PopupManager.Instance.SpawnSimpleGenPop("Abandon Quest", "Are you sure you want to abandon this quest?", true);
            removeQuestPopup.AddButton(ScriptLocalization.tio_yes, delegate
            {
                // A bounty is handed to GuildManager. A quest first loses each dynamic map node
                // tied to its node name and is then failed.
                if (mCurSelectedBounty != null)
                {
                    GuildManager.Instance.AbandonBounty(mCurSelectedBounty);
                }
                else
                {
                    for (int i = 0; i < WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes.Count; i++)
                    {
                        DynamicTravelDestinationObj dynamicTravelDestinationObj = WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes[i];
                        if (dynamicTravelDestinationObj.QuestNodeName == mCurSelectedQuest.Quest.NodeName)
                        {
                            dynamicTravelDestinationObj.DestroyNode();
                            // Stepping the index back re-checks the same slot, so if DestroyNode
                            // takes the node out of this list, the entry that moves into its place
                            // is not skipped.
                            i--;
                        }
                    }
                    QuestAndDialogueLoader.Instance.FailQuest(mCurSelectedQuest.Quest.NodeName);
                }
                // Rebuilds the lists so the abandoned entry leaves the active categories.
                OnOpen();
                removeQuestPopup.Shutdown();
            });
            removeQuestPopup.AddCancelButton();
            removeQuestPopup.Show(true);
        }
    }

    public void OnDestinationButtonClicked()
    {
        LocateQuestOnMap(mCurSelectedQuest);
    }

    /// <summary>
    /// Moves the world-map camera to where a quest is handled, and does nothing outside the world
    /// map. A COMPLETE_BUT_STILL_ACTIVE quest targets its turn-in city. Other quests that have a
    /// location are looked up first among the dungeon markers under the ActiveDungeons object, then
    /// among the dynamic travel nodes with a matching quest node name. If nothing matches, the
    /// camera does not move.
    /// </summary>
    public static void LocateQuestOnMap(CachedQuest quest)
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            if (quest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE)
            {
                CityDetails cityDetails;
                if (RealmSimManager.Instance.CitiesDictionary.TryGetValue(quest.TurnInLocation, out cityDetails))
                {
                    WorldInfo.Instance.WorldMap.SetCameraPos(cityDetails.stageObject.transform.position);
                }
            }
            else if (quest.HasLocation)
            {
                // Needs an object tagged ActiveDungeons in the scene while on the world map.
                GameObject gameObject = GameObject.FindGameObjectWithTag("ActiveDungeons");
                bool flag = false;
                for (int i = 0; i < gameObject.transform.childCount; i++)
                {
                    DungeonTravelDestinationObj component = gameObject.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();
                    if (component != null && component.Location == quest.DungeonLocation)
                    {
                        flag = true;
                        WorldInfo.Instance.WorldMap.SetCameraPos(component.transform.position);
                        break;
                    }
                }
                if (!flag)
                {
                    foreach (DynamicTravelDestinationObj dynamicTravelDestinationObj in WorldInfo.Instance.WorldMap.DynamicTravelDestinationNodes)
                    {
                        if (dynamicTravelDestinationObj.QuestNodeName == quest.Quest.NodeName)
                        {
                            flag = true;
                            WorldInfo.Instance.WorldMap.SetCameraPos(dynamicTravelDestinationObj.transform.position);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows one bounty in the detail pane, or clears the pane when bounty is null. The destination
    /// button stays hidden for bounties because only quests have a map lookup here.
    /// </summary>
    public void UpdateCurrentBounty(CachedBounty bounty)
    {
        mCurSelectedQuest = null;
        mCurSelectedBounty = bounty;
        for (int i = 0; i < ObjectiveList.Count; i++)
        {
            Destroy(ObjectiveList[i]);
        }
        RePositionQuests();
        if (mCurSelectedBounty != null)
        {
            mDestinationButton.gameObject.SetActive(false);
            string text = mCurSelectedBounty.Description;
            // Adds a progress line under the description; for example, CurProgress 3, ProgressGoal
            // 10 and a target name of wolves give "3 out of 10 wolves".
            text = text + "\n" + mCurSelectedBounty.CurProgress + " out of " + mCurSelectedBounty.ProgressGoal + " " + mCurSelectedBounty.Bounty.targetName;
            // The text goes through ParseText and then tag replacement, the same two steps each
            // description and objective text in this class goes through.
            text = ScriptedSceneUiPanel.ParseText(text);
            text = Utility.ReplaceTagsInStringForDialogue(text);
            mCurrentQuestText.SetText(text);
            LocationAndExpirationText.SetText("Expires in " + Utility.TimeCostIcon + " " + LocalizationManager.GetTranslation("tio_DaysX", mCurSelectedBounty.DaysUntilExpiring.ToString(), true, 0, true, false, null, null));
            DifficultyText.SetText(Utility.GetDifficultySkulls(mCurSelectedBounty.Difficulty, true));
            DateAquired.SetText("Date acquired : " + Utility.GetDateString(mCurSelectedBounty.DayQuestReceived));
            // The reward line lists only rewards above zero. For example, 50 gold, 0 renown and 3
            // reputation give the coin mark followed by " 50 ", then the reputation mark followed
            // by " 3".
            string text2 = "";
            if (mCurSelectedBounty.Rewards.goldReward > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.CoinAbbrev,
                    " ",
                    mCurSelectedBounty.Rewards.goldReward,
                    " "
                });
            }
            if (mCurSelectedBounty.Rewards.xpReward > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.RenownIcon,
                    " ",
                    mCurSelectedBounty.Rewards.xpReward,
                    " "
                });
            }
            if (mCurSelectedBounty.ReputationGainedOnQuest > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.ReputationIcon,
                    " ",
                    mCurSelectedBounty.ReputationGainedOnQuest
                });
            }
            QuestName.SetText(bounty.Name);
            RewardText.SetText(text2);
            QuestInfoContent.gameObject.SetActive(true);
            mAbandonButton.gameObject.SetActive(true);
            return;
        }
        // A null bounty blanks every field and hides the detail content and both buttons.
        QuestName.SetText("");
        RewardText.SetText("");
        mDestinationButton.gameObject.SetActive(false);
        mAbandonButton.gameObject.SetActive(false);
        mCurrentQuestText.SetText("");
        LocationAndExpirationText.SetText("");
        DifficultyText.SetText("");
        DateAquired.SetText("");
        QuestInfoContent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows one quest in the detail pane and rebuilds one objective row per objective, or clears
    /// the pane when curQuest is null.
    /// </summary>
    public void UpdateCurrentQuest(CachedQuest curQuest)
    {
        mCurSelectedBounty = null;
        mCurSelectedQuest = curQuest;
        for (int i = 0; i < ObjectiveList.Count; i++)
        {
            Destroy(ObjectiveList[i]);
        }
        RePositionQuests();
        if (mCurSelectedQuest != null)
        {
            QuestName.SetText(ScriptedSceneUiPanel.ParseText(curQuest.Name, curQuest));
            mDestinationButton.gameObject.SetActive(true);
            mAbandonButton.gameObject.SetActive(true);
            string text = mCurSelectedQuest.Description;
            // Notes follow the description after a blank line, one note per line; for example,
            // description D with notes A and B gives D, a blank line, A, B.
            if (mCurSelectedQuest.QuestNotes.Count > 0)
            {
                text += "\n";
            }
            for (int j = 0; j < mCurSelectedQuest.QuestNotes.Count; j++)
            {
                text = text + "\n" + mCurSelectedQuest.QuestNotes[j];
            }
            text = ScriptedSceneUiPanel.ParseText(text, curQuest);
            text = Utility.ReplaceTagsInStringForDialogue(text);
            mCurrentQuestText.SetText(text);
            // Closed quests show Completed instead of the days-left count.
            if (curQuest.CurrentQuestState == QuestState.CLOSED)
            {
                LocationAndExpirationText.SetText("Completed");
            }
            else
            {
                LocationAndExpirationText.SetText(Utility.TimeCostIcon + " " + LocalizationManager.GetTranslation("tio_DaysX", curQuest.DaysUntilExpiring.ToString(), true, 0, true, false, null, null));
            }
            DifficultyText.SetText(Utility.GetDifficultySkulls(curQuest.Difficulty, true));
            DateAquired.SetText("Date acquired : " + Utility.GetDateString(curQuest.DayQuestReceived));
            string text2 = "";
            if (curQuest.Rewards.goldReward > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.CoinAbbrev,
                    " ",
                    curQuest.Rewards.goldReward,
                    " "
                });
            }
            if (curQuest.Rewards.xpReward > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.RenownIcon,
                    " ",
                    curQuest.Rewards.xpReward,
                    " "
                });
            }
            if (curQuest.ReputationGainedOnQuest > 0)
            {
                text2 = string.Concat(new object[]
                {
                    text2,
                    Utility.ReputationIcon,
                    " ",
                    curQuest.ReputationGainedOnQuest
                });
            }
            RewardText.SetText(text2);
            // A new list replaces the old one, whose rows were destroyed above.
            ObjectiveList = new List<GameObject>();
            for (int k = 0; k < curQuest.Objectives.Count; k++)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ObjectivesPrefab, Vector3.zero, Quaternion.identity);
                string text3 = curQuest.Objectives[k].ShortDescription;
                text3 = ScriptedSceneUiPanel.ParseText(text3, curQuest);
                text3 = Utility.ReplaceTagsInStringForDialogue(text3);
                // A row starts with the complete mark only when the objective's status is SUCCESS,
                // and with the incomplete mark otherwise.
                gameObject.GetComponent<TextMeshProUGUI>().SetText(((curQuest.Objectives[k].Status == QuestObjectiveStatus.SUCCESS) ? Utility.ObjectiveComplete : Utility.ObjectiveIncomplete) + " " + text3);
                // Parenting with worldPositionStays false keeps the prefab's local layout. Sibling
                // index 1 + k puts the rows in objective order, right after the first child of
                // QuestInfoContent.
                gameObject.transform.SetParent(QuestInfoContent, false);
                gameObject.transform.SetSiblingIndex(1 + k);
                ObjectiveList.Add(gameObject);
            }
            // The abandon button, turned on earlier, is narrowed here, so tutorial, campaign and
            // closed quests end with it hidden.
            mAbandonButton.gameObject.SetActive(CanAbandonQuest());
            mDestinationButton.gameObject.SetActive(true);
            QuestInfoContent.gameObject.SetActive(true);
            return;
        }
        QuestName.SetText("");
        QuestInfoContent.gameObject.SetActive(false);
        mDestinationButton.gameObject.SetActive(false);
        mAbandonButton.gameObject.SetActive(false);
        DateAquired.SetText("");
        RewardText.SetText("");
        mDestinationButton.gameObject.SetActive(false);
        mAbandonButton.gameObject.SetActive(false);
        mCurrentQuestText.SetText("");
        LocationAndExpirationText.SetText("");
        DifficultyText.SetText("");
    }

    /// <summary>
    /// Rebuilds every category list from scratch, destroying the previous ones first, so it can
    /// also be called while the journal is open to refresh it after an abandon. Campaign takes
    /// active quests whose node name contains Tutorial or Campaign and is dropped if it gets none.
    /// Open Contracts takes the other active quests, Bounties takes the active bounties, and
    /// Completed takes the finished quests. The panel is then shown, the game state is set to
    /// ViewQuestJournal and sorting is reset to Newest.
    /// </summary>
    public void OnOpen()
    {
        // Recenters the panel in its parent each time it opens.
        GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f);
        foreach (QuestCategoryDropDown questCategoryDropDown in mCategories)
        {
            Destroy(questCategoryDropDown.gameObject);
        }
        mCategories = new List<QuestCategoryDropDown>();
        // All four categories come from the same prefab, loaded through Loader each time, and
        // differ only in title and contents.
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        QuestCategoryDropDown component = gameObject.GetComponent<QuestCategoryDropDown>();
        component.QuestCategoryText = "Campaign";
        gameObject.transform.SetParent(ContentTransform, false);
        IList<CachedQuest> allActiveQuests = GuildManager.Instance.GetAllActiveQuests();
        int num = 0;
        for (int i = 0; i < allActiveQuests.Count; i++)
        {
            if (allActiveQuests[i].Quest.NodeName.Contains("Tutorial") || allActiveQuests[i].Quest.NodeName.Contains("Campaign"))
            {
                num++;
                component.AddQuest(allActiveQuests[i]);
            }
        }
        // An empty Campaign category is destroyed and never added, which changes which list ends
        // up at index 0.
        if (num == 0)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
        else
        {
            mCategories.Add(component);
        }
        gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        component = gameObject.GetComponent<QuestCategoryDropDown>();
        component.QuestCategoryText = "Open Contracts";
        gameObject.transform.SetParent(ContentTransform, false);
        allActiveQuests = GuildManager.Instance.GetAllActiveQuests();
        num = 0;
        for (int j = 0; j < allActiveQuests.Count; j++)
        {
            if (!allActiveQuests[j].Quest.NodeName.Contains("Tutorial") && !allActiveQuests[j].Quest.NodeName.Contains("Campaign"))
            {
                num++;
                component.AddQuest(allActiveQuests[j]);
            }
        }
        // Empty Open Contracts and Bounties lists, and the Completed list every time, get a header
        // click with no event data, which is the same call a player's click makes.
        if (num == 0)
        {
            component.OnPointerClick(null);
        }
        mCategories.Add(component);
        gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        component = gameObject.GetComponent<QuestCategoryDropDown>();
        component.QuestCategoryText = "Bounties";
        gameObject.transform.SetParent(ContentTransform, false);
        IList<CachedBounty> activeBounties = GuildManager.Instance.ActiveBounties;
        for (int k = 0; k < activeBounties.Count; k++)
        {
            component.AddBounty(activeBounties[k]);
        }
        if (activeBounties.Count == 0)
        {
            component.OnPointerClick(null);
        }
        mCategories.Add(component);
        gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        component = gameObject.GetComponent<QuestCategoryDropDown>();
        component.QuestCategoryText = "Completed";
        gameObject.transform.SetParent(ContentTransform, false);
        allActiveQuests = GuildManager.Instance.GetAllFinishedQuests();
        for (int l = 0; l < allActiveQuests.Count; l++)
        {
            component.AddQuest(allActiveQuests[l]);
        }
        component.OnPointerClick(null);
        mCategories.Add(component);
        RePositionQuests();
        GetComponent<CanvasGroup>().alpha = 1f;
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        StateManager.Instance.ChangeGameState(GameState.ViewQuestJournal);
        SetSortingMethod(QuestSorting.Newest);
        // DefaultQuest is applied a frame later, after the newly instantiated category objects
        // have had one frame to run.
        if (DefaultQuest != null)
        {
            StartCoroutine(_delaySetDefault());
        }
    }

    /// <summary>
    /// Waits one frame, shows DefaultQuest, then clears it so later openings start with no preset
    /// selection.
    /// </summary>
    private IEnumerator _delaySetDefault()
    {
        yield return null;
        UpdateCurrentQuest(DefaultQuest);
        DefaultQuest = null;
        yield break;
    }

    /// <summary>
    /// Empties each category before destroying it, clears the list, hides the panel through the
    /// CanvasGroup and gives control back to the player.
    /// </summary>
    public void OnClose()
    {
        for (int i = 0; i < mCategories.Count; i++)
        {
            mCategories[i].RemoveQuestsFromList();
            Destroy(mCategories[i].gameObject);
        }
        mCategories.Clear();
        GetComponent<CanvasGroup>().alpha = 0f;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        StateManager.Instance.ChangeGameState(GameState.PlayerControl);
    }

    public void RePositionQuests()
    {
    }
}
