/*
 * Runs the end-of-contract results screen. OnEnable clears the reward texts, blurs the camera if
 * DoBlurring is set, registers a Cancel handler, hides the reticle, moves the screen under a new
 * UI blocker and plays contract-complete dialogue. SetQuest must then be called: it applies the
 * reputation change to the quest's city and fills in the texts. On success it also rolls extra
 * resource rewards, grants gold, renown and items to the guild, and lists the items in the scroll
 * view, padded to three slots. Closing fires the Animator "Exit" trigger, OnExit destroys the
 * blocker, and OnDisable undoes the blur, restores the reticle and invokes OnCloseCallback.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class ContractCompletedUI : InputHandlerBase
{
    /// <summary>
    /// Checked in both OnEnable and OnDisable, so every blur is paired with an unblur.
    /// </summary>
    protected bool DoBlurring = true;

    [SerializeField] TextMeshProUGUI Header;
    [SerializeField] TextMeshProUGUI QuestNameText;
    [SerializeField] TextMeshProUGUI RewardsLabel;
    [SerializeField] TextMeshProUGUI RenownText;
    [SerializeField] TextMeshProUGUI ReputationText;
    [SerializeField] TextMeshProUGUI CoinText;
    [SerializeField] TioScrollRect ScrollRect;
    [SerializeField] GameObject ListItemPrefab;
    private CachedQuest CachedQuest;

    public GuildManager.FunctionDelegate OnCloseCallback;

    /// <summary>
    /// Counts the item graphics SetQuest creates, so the padding loop at the end knows how many
    /// empty slots to add.
    /// </summary>
    private int NumItems = 0;

    public bool HandleInput(string action, HandledInputObject inputValue)
    {
        // Only a press of Cancel closes the screen; returning true marks the input as handled.
        if (action == "Cancel" && inputValue.AsBool)
        {
            CloseScreen();
            return true;
        }
        return false;
    }

    protected override void OnDisable()
    {
        if (DoBlurring)
            CameraAnimManager.Instance.Effects.UnDoBlur();
        base.OnDisable();
        TioInputManager.Instance.SetReticleVisible(true);
        // Runs after the blur and reticle are restored, so the callback sees the normal view.
        if (OnCloseCallback != null) OnCloseCallback();
    }

    public void CloseScreen()
    {
        // Only starts the exit animation; the screen is destroyed later in OnExit.
        GetComponent<Animator>().SetTrigger("Exit");
    }

    public void OnExit()
    {
        DynamicDialogueManager.Instance.PlayDialogue();
        // Destroys the UI blocker that OnEnable parented this screen to, taking the screen with
        // it.
        Destroy(transform.parent.gameObject);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        RewardsLabel.SetText(ScriptLocalization.tio_Rewards);
        // Cleared so nothing from an earlier quest shows before SetQuest fills them in.
        RenownText.SetText("");
        ReputationText.SetText("");
        CoinText.SetText("");
        if (DoBlurring)
            CameraAnimManager.Instance.Effects.DoBlur();
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", new TioInputManager.InputHandler(HandleInput), this));
        this.Hints.Add(new HintObject("Cancel", "Close"));
        TioInputManager.Instance.SetReticleVisible(false);
        HasSoloFocus = true;

        // worldPositionStays is false so the screen keeps its local layout under the new blocker.
        transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(false), false);

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.CONTRACT_COMPLETE, GuildManager.Instance.GetRandomPerson(true));
        DynamicDialogueManager.Instance.PlayDialogue();
    }

    private void DestroyLists()
    {
        foreach (Transform trans in ScrollRect.content)
        {
            Destroy(trans.gameObject);
        }
    }

    public void SetQuest(CachedQuest quest)
    {
        CachedQuest = quest;
        int rep = 0;

        if (!CachedQuest.DidWeFailQuest)
        {
            // The change grows with difficulty: difficulty 2 gives 10 + 10 = 20, and failing the
            // same contract gives -20.
            rep = 10 + 5 * CachedQuest.Difficulty;
            // Added to any reputation already recorded on the quest, so the displayed figure is
            // the running total.
            CachedQuest.ReputationGainedOnQuest += rep;


        }
        else
        {
            rep = (10 + 5 * CachedQuest.Difficulty) * (-1);
            CachedQuest.ReputationGainedOnQuest += rep;
        }

        string name = ScriptedSceneUiPanel.ParseText(CachedQuest.Name, CachedQuest) + " " + Utility.GetDifficultySkulls(quest.Difficulty, true);

        // Only a quest tied to a city changes reputation here; the faction branch below only
        // displays the total.
        if (CachedQuest.CityAssociatedWithQuest != null)
        {
            // Citizen-given quests change the citizens' opinion and raise the city event; other
            // quests change the ruler's opinion instead.
            if (CachedQuest.Quest.QuestGiverLocation == QuestGiverLoc.Citizen)
            {
                CachedQuest.CityAssociatedWithQuest.CitizenReputationOfGuild.ModifyReputation(rep);
                EventManager.Instance.TriggerCityRepModiedEvent(quest.CityAssociatedWithQuest);
            }
            else
            {
                CachedQuest.CityAssociatedWithQuest.Ruler.GuildReputation.ModifyReputation(rep);
            }
            // The arrow sprite follows the sign of the total, so zero shows as an increase.
            ReputationText.SetText("<sprite name=\"reputation\">" + CachedQuest.CityAssociatedWithQuest.CityNameDisplay + (CachedQuest.ReputationGainedOnQuest >= 0 ? " <sprite name=\"increase\">" : "<sprite name=\"decrease\">") + CachedQuest.ReputationGainedOnQuest);
        }
        else if (CachedQuest.PrimaryFactionAssociated != "")
        {
            ReputationText.SetText("<sprite name=\"reputation\">" + CachedQuest.PrimaryFactionAssociated + (CachedQuest.ReputationGainedOnQuest >= 0 ? " <sprite name=\"increase\">" : "<sprite name=\"decrease\">") + CachedQuest.ReputationGainedOnQuest);
        }

        QuestNameText.SetText(name);

        DestroyLists();

        if (TioInputManager.UsingController)
        {
            ScrollRect.SetCurSelection();
        }
        
        if (CachedQuest.DidWeFailQuest)
        {
            Header.SetText(LocalizationManager.GetTranslation("tio_ContractFailed"));
            CoinText.SetText("0" + Utility.CoinAbbrev);
            RenownText.SetText("<sprite name=\"renown\">" + 0);
        }
        else
        {         
            Header.SetText(LocalizationManager.GetTranslation("tio_ContractCompleted"));
            CoinText.SetText(quest.Rewards.goldReward + Utility.CoinAbbrev);
            RenownText.SetText("<sprite name=\"renown\">" + (CachedQuest.Rewards.xpReward >= 0 ? "<sprite name=\"increase\">" : "<sprite name=\"decrease\">") + CachedQuest.Rewards.xpReward);

            // Range(0, 100) yields 0 to 99: 95 to 99 gives 3 resources (5%), 75 to 94 gives 2
            // (20%), and anything lower gives 1.
            int gofer = UnityEngine.Random.Range(0, 100);
            int numLootAmountsToGive = 1;
            if (gofer >= 95)
            {
                numLootAmountsToGive = 3;
            }
            else if (gofer >= 75)
            {
                numLootAmountsToGive = 2;
            }

            for (int i = 0; i < numLootAmountsToGive; i++)
            {
                // Rolled resources are appended to the quest's own item list, so the loop below
                // grants and lists them with the other rewards.
                CachedQuest.Rewards.Items.Add(DynamicDataManager.Instance.LootManager.GetRandomResourceAsQuestReward());
            }

            GuildManager.Instance.ModifyGold(CachedQuest.Rewards.goldReward, GuildManager.GoldOriginType.MissionReward);
            GuildManager.Instance.Upgrades.AddRenown(CachedQuest.Rewards.xpReward);

            // An entry ending in "gold" is a gold amount, so "50gold" adds 50 looted gold. An
            // entry whose prefix doesn't parse is skipped, and any other entry is an item id that
            // gets copied, shown and added to the inventory.
            foreach (string str in CachedQuest.Rewards.Items)
            {
                int loot = 0;
                if (str.EndsWith("gold"))
                {
                    if (int.TryParse(str.Substring(0, str.Length - 4), out loot))
                        GuildManager.Instance.ModifyGold(loot, GuildManager.GoldOriginType.Looted);
                }
                else
                {
                    Item item = DynamicDataManager.Instance.LootManager.GetCopyOfItem(str);
                    var obj = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
                    obj.ShowCostPotentially = false;
                    obj.SetItem(item); 
                    GuildManager.Instance.AddItemToGuildInventory(item, true, false);
                    NumItems++;
                }
            }
        }

        // The check runs before the increment, so slots are added until three exist: NumItems 1
        // adds two empty graphics, and 3 or more adds none. A failed contract leaves NumItems at
        // 0, so it shows three empty slots.
        for (int i = NumItems; i++ < 3;)
        {
            var obj = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
        }
    }
}
