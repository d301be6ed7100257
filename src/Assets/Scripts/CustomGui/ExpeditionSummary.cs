/*
 * Runs the end-of-expedition screen. OnEnable counts the party as victorious if anyone is still
 * alive, snapshots the consumables in the inventory, builds the party cards and the objective,
 * loot, refund and breakdown lists, and fills the header, summary and currency texts.
 * OnContinueButton works in two stages. The first press swaps the party screen for the objective
 * screen and starts two reveal coroutines; the refund coroutine removes each snapshotted
 * consumable, pays its refund and adds it to provisionsSoldCoin, which the currency line reads.
 * The second press runs the consumable conversion on a victory and leaves the dungeon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ExpeditionSummary : InputHandlerBase
{
    [SerializeField]
    private TioScrollRect Tsr;
    [SerializeField]
    private GameObject RosterCardPrefab;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextMeshProUGUI BannerText;
    [SerializeField]
    private TextMeshProUGUI Summary;
    [SerializeField]
    private TextMeshProUGUI SummaryCurrencies;
    [SerializeField]
    private TextMeshProUGUI ContinueButtonText;
    IList<BaseClass> Roster;
    IList<BaseClass> RosterAvailable;
    public GameObject ObjectivePrefab;
    public GameObject ListItemPrefab;
    public GameObject RefundListItemPrefab;
    public GameObject PartyListScreen;
    public GameObject ObjectiveListScreen;
    [SerializeField]
    private TioScrollRect ObjectiveList;
    [SerializeField]
    private TioScrollRect ItemsList;
    [SerializeField]
    private TioScrollRect RefundList;
    [SerializeField]
    private TioScrollRect BreakdownList;
    /// <summary>
    /// Set in OnEnable. It picks the banner, the sound, the fallback objective result and whether
    /// the conversion runs on exit.
    /// </summary>
    private bool victory = true;
    /// <summary>
    /// Taken once in OnEnable. The refund rows are built from a copy of it, and _doAnimations pays
    /// row i from element i, so the two must stay in the same order.
    /// </summary>
    private List<Item> ConsumablesToRefund = new List<Item>();
    private CachedQuest Quest;
    /// <summary>
    /// Stays true until the first Continue press; after that the next press exits the dungeon.
    /// </summary>
    private bool ShowingParty = true;
    /// <summary>
    /// Running total of refunds paid by _doAnimations, which is added to the quest's dungeon gold
    /// in the currency delta.
    /// </summary>
    private int provisionsSoldCoin;
    public void Awake()
    {
        Header.SetText(ScriptLocalization.tio_ExpeditionSummaryHeader);
        FModSounds.Instance.StopMusic();
    }
    public override void OnEnable()
    {
        base.OnEnable();
        victory = PartyManager.Instance.GetCurrentAliveParty(true, true).Count > 0;
        // Snapshotted before BuildLists so the displayed refund rows and the later payouts use the
        // same items.
        ConsumablesToRefund = PartyManager.Instance.InventoryItems.Where(d => d.itemType == ItemType.Consumable).ToList();
        Quest = QuestEngine.Instance.CurrentlyActiveQuest;
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
        Roster = GuildManager.Instance.GetRoster();
        RosterAvailable = GuildManager.Instance.GetRoster(true);
        BuildLists();
        Hints = new List<HintObject>();
        Hints.Add(new HintObject("Move","Navigate"));
        Hints.Add(new HintObject("Confirm","Next"));
        UpdateHints();
        // The explored percentage is visited tiles over all occupied tiles; for example, 7 visited
        // of 20 gives Mathf.Round(35) = 35.
        string skull = Utility.GetDifficultySkulls(TioDungeons.Instance.DungeonDifficulty,true);
        float total = 0;
        float numVisited = 0;
        foreach(TileObject tile in TioDungeons.Instance.OccupiedTiles)
        {
            if(tile.hasPartyVisitedHere) numVisited++;
            total++;
        }
        // Without an active quest, the summary shows only the current kingdom's name.
        if(Quest != null)
            Summary.SetText(LocalizationManager.GetTranslation("tio_ExpeditionSummaryText", Quest.DungeonLocationName, skull, Mathf.Round(numVisited/total*100).ToString(), true, 0, true, false, null, null));
        else
            Summary.SetText(GuildManager.Instance.GetCurrentKingdom().Name);
        BannerText.SetText(LocalizationManager.GetTranslation(victory ? "tio_AreaCleared" : "tio_Defeat"));
        UpdateCurrenciesText();
        ContinueButtonText.SetText(ScriptLocalization.tio_Continue);
        PartyListScreen.SetActive(true);
        ObjectiveListScreen.SetActive(false);
        if(victory)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ExpeditionSuccess);
            // Uses the first roster entry as the dialogue subject, so the roster must have at
            // least one entry on a victory.
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.EXPEDITION_SUMMARY,Roster[0]);
            DynamicDialogueManager.Instance.PlayDialogue();
        }
        else
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ExpeditionFailure);
        }
        // Closes the dungeon time-modifier popup if one is still open.
        if(TioDungeons.Instance.MapManager.DungeonTime.TimeModPopup != null)
            TioDungeons.Instance.MapManager.DungeonTime.TimeModPopup.OnExit();
    }
    public override void SelectItem(GridListItem item)
    {
    }
    void UpdateCurrenciesText()
    {
        // The delta is shown only with a quest. It grows while the refund coroutine runs, because
        // each payout raises provisionsSoldCoin.
        string difference = Quest == null ? "" : Utility.PositiveOrNegativeArrowsWithText(Quest.GoldReceivedInDungeon + provisionsSoldCoin);
        SummaryCurrencies.SetText(Utility.CoinAbbrev + GuildManager.Instance.Gold.ToString("N0") +
                                  " " + difference +
                                  "      " + Utility.RenownIcon  + GuildManager.Instance.Upgrades.RenownPoints.ToString("N0") +
                                  "  " + Utility.CompanyPerksIcon + " " + GuildManager.Instance.Upgrades.PerkPoints +
                                  "      ");
    }
    /// <summary>
    /// Two-stage button. Exit happens only after the objective screen has been shown once.
    /// </summary>
    public void OnContinueButton()
    {
        if(!ShowingParty)
        {
            if(victory)
                PartyManager.Instance.DoConsumableToResourceConversionIfPossible();
            TioDungeons.Instance.ExitDungeon();
        }
        else
        {
            ShowingParty = false;
            PartyListScreen.SetActive(false);
            ObjectiveListScreen.SetActive(true);
            ContinueButtonText.SetText(ScriptLocalization.tio_Close);
            // Both coroutines run at the same time. Each waits 0.25s and then reveals one row
            // every 0.15s.
            StartCoroutine(_doAnimations());
            StartCoroutine(_doAnimations2());
        }
    }
    /// <summary>
    /// Rebuilds the party cards and the objective list, then delegates the loot, refund and
    /// breakdown lists to InitItemsList.
    /// </summary>
    void BuildLists()
    {
        foreach(Transform t in Tsr.content.transform)
            Destroy(t.gameObject);
        IList<BaseClass> parties = PartyManager.Instance.GetCurrentParty();
        for(int i =0;i<parties.Count;i++)
        {
            var button = Instantiate(RosterCardPrefab, Tsr.content).GetComponent<ExpeditionSummaryRosterCard>();
            // SetCharacter reads PartyManager.BrokenItems, so the cards must be built before the
            // list is reset below.
            button.SetCharacter(parties[i],this);
            button.OnPointerExit(null);
        }
        // Clears the broken-gear records after every card has read them.
        PartyManager.Instance.BrokenItems = new List<PartyManager.BrokenGear>();
        // OBJECTIVES LIST
        foreach (Transform t in ObjectiveList.content.transform)
            Destroy(t.gameObject);
        string success = ScriptLocalization.tio_Success;
        string failed = ScriptLocalization.tio_Failed;
        if(Quest != null)
        {
            foreach(var quest in Quest.Objectives)
            {
                string result = "";
                // Any status other than SUCCESS or FAILED leaves the result text empty.
                switch(quest.Status)
                {
                    case QuestObjectiveStatus.SUCCESS:
                        result = success;
                        break;
                    case QuestObjectiveStatus.FAILED:
                        result = failed;
                        break;
                }
                Instantiate(ObjectivePrefab, ObjectiveList.content).GetComponent<ObjectiveTextListItem>()
                    .SetQuestObjective(quest.ShortDescription,result,true);
            }
        }
        else
        {
            // Without a quest, one generic objective is shown, marked by the victory flag.
            Instantiate(ObjectivePrefab, ObjectiveList.content).GetComponent<ObjectiveTextListItem>()
                .SetQuestObjective("Objective",victory ? success : failed,true);
        }
        // FETCHED ITEMS LIST
        InitItemsList(false);
    }
    /// <summary>
    /// Clears and refills the loot grid, the refund list and the breakdown list. Each list is
    /// padded with empty entries to a minimum size.
    /// </summary>
    void InitItemsList(bool showOnlyFinalLoot)
    {
        foreach(Transform t in  ItemsList.content.transform)
            Destroy(t.gameObject);
        foreach(Transform t in RefundList.content.transform)
            Destroy(t.gameObject);
        foreach(Transform t in BreakdownList.content.transform)
            Destroy(t.gameObject);
        int i = 0;
        foreach(Item item in PartyManager.Instance.LootFromMission)
        {
            InvItemGraphic gfx = Instantiate(ListItemPrefab, ItemsList.content).GetComponent<InvItemGraphic>();
            gfx.SelectedCallback = OnItemSelected;
            gfx.SetItem(item);
            // A broken item is marked with a red icon and a repair tooltip.
            if(gfx.BrokenIcon.gameObject.activeInHierarchy)
            {
                gfx.BrokenIcon.GetComponent<Image>().color = Color.red;
                if(gfx.BrokenIcon.TryGetComponent(out UiElementWithTooltip tooltip))
                    tooltip.SetTooltip("Item needs to be repaired.");
            }
            i++;
        }
        // Pads the loot grid to 9 slots: 4 items add 5 empty slots, and 9 or more add none.
        for(int j =i;j<9;j++)
        {
            Instantiate(ListItemPrefab, ItemsList.content).GetComponent<InvItemGraphic>();
        }
        // REFUND LIST
        i=0;
        List<Item> itemsToRefund = new List<Item>(ConsumablesToRefund);
        foreach (var item in itemsToRefund)
        {
            var refundItem = Instantiate(RefundListItemPrefab, RefundList.content).GetComponent<RefundRowItem>();
            // The background is shown on even row indices, giving alternating stripes. i keeps
            // counting into the padding loop so the pattern continues.
            refundItem.transform.Find("Container/BG").gameObject.SetActive(i++%2==0);
            // The refund is the item cost times the reimbursement value, rounded. For example, a
            // cost of 40 with a value of 0.5 gives 20. _doAnimations repeats this formula when it
            // pays.
            int refund = Utility.RoundToInt(item.GetCost(false,false) * GuildManager.Instance.Upgrades.GetProvisionReimbursementValue());
            refundItem.SetData(item,null,refund);
        }
        // Pads to 6 rows. Six or more consumables add no padding.
        while(i < 6)
        {
            RefundRowItem refundItem = Instantiate(RefundListItemPrefab, RefundList.content).GetComponent<RefundRowItem>();
            refundItem.transform.Find("Container/BG").gameObject.SetActive(i++%2==0);
            refundItem.SetData(null,null,0);
        }
        // BREAKDOWN LIST
        i=0;
        // order by durability
        var itemList = new List<Item>(PartyManager.Instance.InventoryItems);
        List<Equipment> Equipment = new List<Equipment>();
        foreach(var item in itemList)
        {
            if(item is Equipment equipment)
                Equipment.Add(equipment as Equipment);
        }
        // Sorts ascending by remaining durability (Durability minus DurabilityDmgTracker), so
        // 10-7=3 lists before 10-2=8.
        Equipment = Equipment.OrderBy(d => d.Durability.Durability - d.Durability.DurabilityDmgTracker).ToList();

        foreach (Equipment item in Equipment)
        {
            RefundRowItem refundItem = Instantiate(RefundListItemPrefab, BreakdownList.content).GetComponent<RefundRowItem>();
            refundItem.transform.Find("Container/BG").gameObject.SetActive(i++%2==0);
            refundItem.SetData(item);
        }
        while(i < 6)
        {
            RefundRowItem refundItem = Instantiate(RefundListItemPrefab, BreakdownList.content).GetComponent<RefundRowItem>();
            refundItem.transform.Find("Container/BG").gameObject.SetActive(i++%2==0);
            refundItem.SetData(null,null,0);
        }
    }
    /// <summary>
    /// Reveals the refund rows in order. For the first ConsumablesToRefund.Count rows, it removes
    /// the matching item, pays the refund and refreshes the currency text before the wait, and
    /// plays the coin sound after it. Padding rows only wait.
    /// </summary>
    IEnumerator _doAnimations()
    {
        yield return new WaitForSeconds(.25f);
        for(int i=0;i<RefundList.content.transform.childCount;i++)
        {
            RefundList.content.transform.GetChild(i).GetComponent<RefundRowItem>().Reveal();
            if(i < ConsumablesToRefund.Count)
            {
                int refund = Utility.RoundToInt(ConsumablesToRefund[i].GetCost(false,false) * GuildManager.Instance.Upgrades.GetProvisionReimbursementValue());
                PartyManager.Instance.RemoveItemFromInventory(ConsumablesToRefund[i],true);
                provisionsSoldCoin += refund;
                GuildManager.Instance.ModifyGold(refund,GuildManager.GoldOriginType.MiscIncome);
                UpdateCurrenciesText();
                yield return new WaitForSeconds(.15f);
                FModSounds.Instance.PlayOneShot(FModEvents.Coins);
            }
            else yield return new WaitForSeconds(.15f);
        }
    }
    /// <summary>
    /// Reveals the breakdown rows one every 0.15s, with no payouts.
    /// </summary>
    IEnumerator _doAnimations2()
    {
        yield return new WaitForSeconds(.25f);
        for(int i=0;i<BreakdownList.content.transform.childCount;i++)
        {
            BreakdownList.content.transform.GetChild(i).GetComponent<RefundRowItem>().Reveal();
            yield return new WaitForSeconds(.15f);
        }
    }
    public void OnItemSelected(GridListItem element)
    {
    }

    /// <summary>
    /// Only the party cards are destroyed here; the other lists are cleared on their next rebuild.
    /// </summary>
    protected override void OnDisable()
    {
        foreach (Transform t in Tsr.content.transform)
            Destroy(t.gameObject);
        base.OnDisable();
    }
    /// <summary>
    /// Returns true only when an action moved focus or selected; any other input returns false.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        switch (action)
        {
            case "Move":
                if (inputValue.AsVector2.x != 0)
                {
                    // The sign of x becomes a single-step horizontal move, so analog magnitude is
                    // ignored.
                    Tsr.ChangeGridFocus(new Vector2(inputValue.AsVector2.x > 0 ? 1 : -1, 0f));
                    return true;
                }
                break;
            case "MoveVert":
                if (inputValue.AsBool)
                {
                    // Vertical is inverted: positive y moves focus by -1 in grid rows.
                    Tsr.ChangeGridFocus(new Vector2(0f,inputValue.AsVector2.y > 0 ? -1 :  1));
                    return true;
                }
                break;
            case "Confirm":
                if (inputValue.AsBool)
                {
                    Tsr.SelectItem();
                    return true;
                }
                break;
        }
        return false;
    }
}
