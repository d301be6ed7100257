/*
 * Provision shop shown before a dungeon run, with the merchant's stock in one scroll list and the
 * items picked for the mission in the other. Awake reads the active quest's dungeon length and
 * stocks the merchant, and OnEnable then sets the slot capacity, adds free campsites and builds
 * the lists. Buying (ItemSelected) and returning (ReturnItem) change only ProvisionsForMission and
 * rebuild both lists. No gold is spent here: the label only previews GuildManager gold minus the
 * discounted total.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WanderingMerchantScreen : InputHandlerBase, IEquipmentItemSelectable
{
    [SerializeField] private GameObject ListItemPrefab;
    [SerializeField] private TioScrollRect StoreScrollList;
    [SerializeField] private TioScrollRect DungeonprovisionsScrollList;
    [SerializeField] private TextMeshProUGUI Header;
    [SerializeField] private TextMeshProUGUI StashLabel;
    [SerializeField] private TextMeshProUGUI TotalCostText;
    public List<Item> ProvisionsForMission = new List<Item>();
    int TotalCostAmount = 0;
    int TotalItemsAllowed = 0;
    public PrepareForDungeonScreen PrepareScreen;
    private DungeonLength DungeonLength;
    
    public void Awake()
    {
        CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(PrepareForDungeonScreen.QuestNodeName);
        // Without an active quest for that node, DungeonLength keeps its default value.
        if (quest != null)
        {
            DungeonLength = quest.DungeonLength;
        }
        GuildManager.Instance.WanderingMerchant.InitWanderingMerchant(DungeonLength);
        
        Header.SetText(ScriptLocalization.tio_WanderingMerchantHeader);
        StashLabel.SetText(ScriptLocalization.tio_provisions);

        this.Hints = new List<HintObject>();
        this.Hints.Add(new HintObject("Move", "Navigate"));
        this.Hints.Add(new HintObject("Confirm", "Select"));
        this.Hints.Add(new HintObject("Cancel", "Close"));
    }

    public void RefundAllItems()
    {
        // Replacing the list drops the campsites too, not just the bought items.
        ProvisionsForMission = new List<Item>();
        BuildLists();
    }

    void UpdateTotalCostText()
    {
        TotalCostAmount = 0;
        foreach (var item in ProvisionsForMission)
        {
            int cost = item.GetCost(false,true);
            cost = Utility.RoundToInt((float)cost * GuildManager.Instance.Upgrades.GetMerchantProvisionDiscount());
            TotalCostAmount += cost;
        }
        
        // The label shows the gold left after purchase, not the cost: 100 gold with items costing
        // 20 and 30 at a 0.9 multiplier gives 18 + 27 = 45 and shows 55.
        TotalCostText.SetText((GuildManager.Instance.Gold - TotalCostAmount).ToString() + Utility.CoinAbbrev);
        TotalCostText.ForceMeshUpdate();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", HandleInput, this));
        HasSoloFocus = true;
        UpdateHints();
        // Capacity is 4 plus the satchel upgrade, and each campsite added below raises it by one,
        // so campsites never take a bought slot. For example, satchel 2 and length 2 give 8 slots,
        // 2 of them held by campsites.
        TotalItemsAllowed = 4 + GuildManager.Instance.Upgrades.GetSatchelSize();
        if ((int)DungeonLength >= 1)
        {
            ProvisionsForMission.Add(DynamicDataManager.Instance.LootManager.GetCopyOfItem("tio_campsite"));
            TotalItemsAllowed++;
        }
        if ((int)DungeonLength >= 2)
        {
            ProvisionsForMission.Add(DynamicDataManager.Instance.LootManager.GetCopyOfItem("tio_campsite"));
            TotalItemsAllowed++;
        }
        
        TioInputManager.Instance.SetReticleVisible(false);
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.PROVISIONS_SCREEN, GuildManager.Instance.GetRoster()[0]);
        DynamicDialogueManager.Instance.PlayDialogue();
        BuildLists();
    }

    void DestroyLists()
    {
        foreach (Transform child in DungeonprovisionsScrollList.content.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Transform child in StoreScrollList.content.transform)
        {
            Destroy(child.gameObject);
        }

        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }

    /// <summary>
    /// Hover needs no screen-level response, because cursor changes come from the delegates set in
    /// BuildLists.
    /// </summary>
    public void MouseOver(Item item)
    {
    }
    /// <summary>
    /// equipItem is ignored. Any selected store item is bought by adding a copy, so the same stock
    /// entry can be bought again and again.
    /// </summary>
    public void ItemSelected(Item item, bool equipItem)
    {
        int cost = item.GetCost(false, true);
        cost = Utility.RoundToInt((float)cost * GuildManager.Instance.Upgrades.GetMerchantProvisionDiscount());
        // The gold check uses TotalCostAmount from the last rebuild, which already includes every
        // item in ProvisionsForMission.
        if (TotalCostAmount + cost > GuildManager.Instance.Gold)
        {
            GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop(ScriptLocalization.tio_OutOfCoinHeader, ScriptLocalization.tio_OutOfCoinText);
            genPop.AddOkButton();
            genPop.Show();
            return;
        }
        // The capacity check counts campsites too, which matches the raised TotalItemsAllowed.
        if (ProvisionsForMission.Count >= TotalItemsAllowed)
        {
            GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Out Of Space", "Remove an item from your inventory before adding anymore items. You've reached your capacity.");
            genPop.AddOkButton();
            genPop.Show();
            return;
        }
        
        ProvisionsForMission.Add(item.getCopy());
        BuildLists();
    }

    private void BuildLists()
    {
        // Each rebuild destroys and recreates every graphic in both lists.
        DestroyLists();
        if (TioInputManager.UsingController)
            StoreScrollList.SetCurSelection();

        int x = 0;
        List<Item> Inv = new List<Item>();
        foreach (Item item in GuildManager.Instance.WanderingMerchant.GetProvisions())
        {
            Inv.Add(item);
            x+=1;
        }

        // Store items are ordered from most to least expensive by undiscounted cost.
        Inv = Inv.OrderByDescending(c => c.GetCost(false, true)).ToList();

        foreach (Item item in Inv)
        {
            EquipScreenItemGraphic graphic = Instantiate(ListItemPrefab, StoreScrollList.content.transform).GetComponent<EquipScreenItemGraphic>();
            graphic.Screen = this;
            // IsFromWanderingMerchant must be set before SetItem, which reads it to show the
            // discounted price.
            graphic.IsFromWanderingMerchant = true;
            graphic.SetItem(item);
            graphic.MouseEnter = delegate(Item it)
            {
                TioInputManager.Instance.SetCursor(CursorType.BUY);
            };
            graphic.MouseExit = delegate(Item it)
            {
                TioInputManager.Instance.SetCursor(CursorType.HAND);
            };
            x+=1;
        }

        x = 0;
        Inv = ProvisionsForMission;
        foreach (Item item in Inv)
        {
            EquipScreenItemGraphic graphic = Instantiate(ListItemPrefab, DungeonprovisionsScrollList.content.transform).GetComponent<EquipScreenItemGraphic>();
            graphic.Screen = this;
            // Picked provisions show no price and skip ItemSelected through EnableSelection, and
            // selecting one goes to ReturnItem through SelectedCallback.
            graphic.ShowCostPotentially = false;
            graphic.SetItem(item);
            graphic.EnableSelection = false;
            graphic.SelectedCallback = ReturnItem;
            graphic.MouseEnter = delegate(Item it)
            {
                TioInputManager.Instance.SetCursor(CursorType.SELL);
            };
            graphic.MouseExit = delegate(Item it)
            {
                TioInputManager.Instance.SetCursor(CursorType.HAND);
            };
            x += 1;
        }

        // x now counts the picked provisions, and empty slots pad the list up to
        // TotalItemsAllowed: 3 picked with 6 allowed adds 3 empty slots.
        while (x++ < TotalItemsAllowed)
        {
            EquipScreenItemGraphic graphic = Instantiate(ListItemPrefab, DungeonprovisionsScrollList.content.transform).GetComponent<EquipScreenItemGraphic>();
            graphic.Screen = this;
        }

        UpdateTotalCostText();
    }

    private void ReturnItem(GridListItem listItem)
    {
        Item item = (listItem as EquipScreenItemGraphic).item;
        // Campsites cannot be returned one by one; only RefundAllItems removes them.
        if (item.uniqueID == "tio_campsite")
        {
            return;
        }
        ProvisionsForMission.Remove(item);
        BuildLists();
    }

    protected override void OnDisable()
    {
        DestroyLists();
        base.OnDisable();
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The store list gets the first chance at every action. Confirm and Cancel reach the
        // switch only if the store list did not consume them, and they act only on a true
        // (pressed) value.
        bool handled = StoreScrollList.HandleInput(action, inputValue);

        if (!handled)
        {
            switch (action)
            {
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        StoreScrollList.SelectItem();
                        handled = true;
                    }

                    break;
                case "Cancel":
                    if (inputValue.AsBool)
                    {
                        PrepareScreen.OnReturnToPartySelect();
                        handled = true;
                    }
                    break;
            }
        }

        return handled;
    }

    public void MouseExit(Item item)
    {
    }

    public void ItemRepaired(Item item)
    {
    }
}
