/*
 * Runs the merchant trading screen: a store list of the city's stock and trade goods, a stash list
 * of the guild's sellable unequipped items, and a roster compare list. BuildLists rebuilds all
 * three from scratch after every purchase, sale, repair, filter change or sort change. SetCity
 * must run before any rebuild, because BuildLists reads CurCity for coin, discount and stock.
 * Input registered in OnEnable goes through HandleInput, where the store scroll list gets first
 * claim on each action. Each rebuild caches the city's reputation discount, and purchases are
 * priced with it until the next rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TinyTween;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MerchantScreen : InputHandlerBase
{
    [SerializeField]
    private GameObject ListItemPrefab;
    [SerializeField]
    private GameObject MerchantCompareListItemPrefab;
    [SerializeField]
    private TioScrollRect StoreScrollList;
    [SerializeField]
    private TioScrollRect StashScrollList;
    [SerializeField]
    private TioScrollRect CompareScrollList;
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextMeshProUGUI StoreCoin;
    [SerializeField]
    private TextMeshProUGUI StashCoin;
    [SerializeField]
    private TextMeshProUGUI RepDiscount;
    [SerializeField]
    private TextMeshProUGUI DialogueText;
    [SerializeField]
    private UiHintObject SortHint;
    [SerializeField]
    protected TioTabs Tabs;
    [SerializeField]
    private UiElementWithTooltip StashIcon;
    [SerializeField]
    private UiElementWithTooltip StoreIcon;
    [SerializeField]
    private UiElementWithTooltip StoreMoney;
    [SerializeField]
    private UiElementWithTooltip CurrentMoney;

    [SerializeField]
    private GameObject RepairPrefab;
    /// <summary>
    /// The open repair popup, if any. HandleInput opens no second one while this is set, and
    /// OnClose destroys it along with the merchant.
    /// </summary>
    private GameObject RepairItemScreen;
    private CityDetails CurCity;
    /// <summary>
    /// Fraction taken off store prices, refreshed from CurCity on every BuildLists; 0.1 means 10%
    /// off.
    /// </summary>
    private float CityDiscount;
    
                        /// <summary>
                        /// Charges the full GetCostOfRepair, not scaled by remaining durability as
                        /// in OnRepairAll, and needs gold strictly greater than that cost, so gold
                        /// exactly equal to it does nothing. Afterwards the hover panel is reset to
                        /// the same item so it shows the repaired state, and the lists are rebuilt.
                        /// </summary>
                        public void RepairItemWithCoin(Item item)
    {
        int num = ((Equipment)item).GetCostOfRepair();
        if (GuildManager.Instance.Gold > num)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.RepairItem);
			FModSounds.Instance.PlayOneShot(FModEvents.Coins);
			((Equipment)item).RepairItem();
            GuildManager.Instance.ModifyGold(-num, GuildManager.GoldOriginType.Repair);
			ItemDescriptionCondensedHover componentInChildren = UnityEngine.Object.FindObjectOfType<ItemDescriptionCondensedHover>();
			PlayerBaseClass playerBaseClass = componentInChildren.Character == null ? null : componentInChildren.Character as PlayerBaseClass;
			componentInChildren.SetItem(item, playerBaseClass, false, true);
			BuildLists();
        }
    }
    /// <summary>
    /// Opens the repair popup centred under the object tagged "Canvas", keeping its own layout
    /// (worldPositionStays false), and stores it so HandleInput and OnClose can find it.
    /// </summary>
    public void RepairItem(Item item, GameObject prefab)
    {
        this.RepairItemScreen = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        this.RepairItemScreen.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        this.RepairItemScreen.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
        this.RepairItemScreen.GetComponent<RepairItemScreen>().SetItem(item, false);
    }
    public void Awake()
    {
		Header.SetText(ScriptLocalization.tio_MerchantScreenHeader);
        this.StoreIcon.SetTooltip("Merchant's wares");
        this.StashIcon.SetTooltip("Personal storage");
        this.StoreMoney.SetTooltip("Merchant coin on hand");
        this.CurrentMoney.SetTooltip("Our coin");
        this.Hints = new List<HintObject>()
        {
            new HintObject("Move", "Navigate"),
            new HintObject("Confirm", "Select"),
            new HintObject("Cancel", "Close")
        };
        // Passing empty dialogue only hides the speech bubble.
        this.Tabs.SetTabSelected(0);
		this.SetDialogue("", 0.0f);
		WorldMapCanvasUi component;
		// Moves the world map's info UI to the last sibling index, which draws it above its
		// siblings.
		if (GameObject.FindGameObjectWithTag("WorldMapCanvas").TryGetComponent<WorldMapCanvasUi>(out component))
		{
			component.ForceWorldInfoUiToLastSiblingIndex();
		}
	}
    
                public override void OnEnable()
    {
        base.OnEnable();
		// All actions share HandleInput; MoveAlt and ScrollWheel are handled only by the store
		// scroll list inside it.
		Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", new TioInputManager.InputHandler(HandleInput), this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", new TioInputManager.InputHandler(HandleInput), this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", new TioInputManager.InputHandler(HandleInput), this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", new TioInputManager.InputHandler(HandleInput), this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Repair Item", new TioInputManager.InputHandler(HandleInput), this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Repair With Coin", new TioInputManager.InputHandler(HandleInput), this));
		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(false);
        StartCoroutine(_show());
    }
    /// <summary>
    /// Fades the screen in linearly over 0.65 seconds; the final assignment pins alpha to exactly
    /// 1, since the last tween step need not land on it.
    /// </summary>
    private IEnumerator _show()
    {
        TinyTween.FloatTween t = new TinyTween.FloatTween();
        t.Start(0, 1, .65f, ScaleFuncs.Linear);
        while (t.State == TinyTween.TweenState.Running)
        {
            t.Update(Time.deltaTime);
			CanvasGroup.alpha = t.CurrentValue;
			yield return null;
        }
		CanvasGroup.alpha = t.EndValue;
    }
    /// <summary>
    /// Prices each piece by missing durability, rounded up: a repair cost of 40 at 75% durability
    /// charges ceil(40 * 0.25) = 10. Every Equipment is queued, but undamaged pieces add 0, so a
    /// total of 0 means nothing needs repair.
    /// </summary>
    public void OnRepairAll()
    {
        int repairCost = 0;
        IList<Item> inventoryItems = GuildManager.Instance.GuildInventoryItems;
        List<Equipment> gearToRepair = new List<Equipment>();
        for (int i = 0; i < inventoryItems.Count; i++)
        {
            if (inventoryItems[i] is Equipment)
            {
                Equipment item = (Equipment)inventoryItems[i];
                int itemRepairCost = (int)Mathf.Ceil(item.GetCostOfRepair() * (1 - item.Durability.DurabilityPercent));
                repairCost += itemRepairCost;
                gearToRepair.Add(item);
            }
        }
        if (repairCost == 0)
        {
            GenPop noItems = PopupManager.Instance.SpawnGenPop("Repair Gear", "You have no damaged gear in need of repair.");
            noItems.AddOkButton();
            noItems.Show(true);
            return;
        }
        // Unlike single-item repair, equal gold is enough here. The confirm action uses the total
        // and the list captured now.
        if (GuildManager.Instance.Gold >= repairCost)
        {
            // You have enough money to repair all of your gear.
            GenPop repairPop = PopupManager.Instance.SpawnGenPop("Repair Gear", "Repair all gear for " + repairCost + Utility.CoinAbbrev + "?");
            repairPop.AddYesButton(() =>
            {
                FModSounds.Instance.PlayOneShot(FModEvents.RepairItem);
                foreach (Equipment item in gearToRepair)
                {
                    item.RepairItem();
                }
                GuildManager.Instance.ModifyGold(-repairCost, GuildManager.GoldOriginType.Repair);
                // The repair cost is also credited to the merchant's coin on hand before the coin
                // labels refresh.
                CurCity.CoinOnHand += repairCost;
                UpdateCityCoin();
                BuildLists();
                repairPop.Shutdown();
            });
            repairPop.AddCancelButton();
            repairPop.Show(true);
            return;
        }
        GenPop notEnough = PopupManager.Instance.SpawnGenPop("Repair Gear", "Unable to repair all of your gear. You need at least " + repairCost + Utility.CoinAbbrev + ".");
        notEnough.AddOkButton();
        notEnough.Show(true);
    }
    public void OnClose()
    {
        if (this.RepairItemScreen != null)
            Destroy(this.RepairItemScreen);
        FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);
        // Destroying the screen object also triggers OnDisable, which clears the lists.
        Destroy(gameObject);
    }
    private void DestroyLists()
    {
        foreach (Transform child in StashScrollList.content.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in StoreScrollList.content.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in CompareScrollList.content.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        // Rows under the pointer are destroyed without their exit callbacks firing, so the cursor
        // is reset here.
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }
    public void MouseOver(Item item)
    {
    }
    /// <summary>
    /// Price is the base buy cost times (1 - discount), rounded: 200 at a 0.1 discount gives 180.
    /// The city receives the same multiplier used for this check.
    /// </summary>
    public void PurchaseItem(Item item)
    {
        int val = Utility.RoundToInt(item.GetCost(false, true) * (1 - CityDiscount));
        if (GuildManager.Instance.Gold >= val)
        {
            CurCity.PurchaseItem(item, 1f - CityDiscount);
            BuildLists();
        }
    }
    /// <summary>
    /// Sets the city, then _UpdateSort toggles the sort and builds the lists. With the default
    /// CostHigh, the first SetCity leaves the screen sorted by CostLow.
    /// </summary>
    public void SetCity(CityDetails city)
    {
        CurCity = city;
        _UpdateSort();
        SetDialogue("", 0);
    }
    /// <summary>
    /// Sells only when the item has a positive sell value that the merchant can pay from
    /// CoinOnHand. Equipped gear and items that an active quest must keep each get a confirm popup
    /// instead. The equipped check clears flag, which skips the quest scan, so at most one popup
    /// appears.
    /// </summary>
    private void OnSell(GridListItem listItem)
    {
        var gridListItem = listItem as InvItemGraphic;
        int sellVal = gridListItem.item.GetCost(true, true);
        if (sellVal > 0 && sellVal <= CurCity.CoinOnHand)
        {
            bool flag = true;
            if (gridListItem.item is Equipment)
            {
                BaseClass equipped =
                    GuildManager.Instance.GetWhoItemIsCurrentlyEquippedWith(gridListItem.item as Equipment);
                if (equipped != null)
                {
                    GenPop pop = PopupManager.Instance.SpawnSimpleGenPop(ScriptLocalization.tio_SellCurEquippedGearHeader,
                        LocalizationManager.GetTranslation("tio_SellCurEquippedGearDesc", gridListItem.item.DisplayName,
                            equipped.CharacterInfo.FirstLastName, true, 0, true, false, null, null), true);

                    pop.AddButton(ScriptLocalization.tio_Confirm, () =>
                    {
                        _sellitem(gridListItem.item);
                        pop.Shutdown();
                    });

                    pop.AddCancelButton();
                    pop.Show(true);

                    flag = false;
                }
            }
            foreach (CachedQuest item in GuildManager.Instance.GetAllActiveQuests())
            {
                if (!flag)
                    break;
                foreach (string itemRequirement in item.MustNotSellitems)
                {
                    if (gridListItem.item.generatedUniqueId.Value == itemRequirement)
                    {
                        GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Warning", gridListItem.item.DisplayName + " is required for a contract. (" + ScriptedSceneUiPanel.ParseText(item.Name, item) + ") If you sell the item, the contract will be abandoned.", true);
                        pop.AddButton("Sell Item", () =>
                        {
                            _sellitem(gridListItem.item);
                            pop.Shutdown();
                        });

                        pop.AddCancelButton();
                        pop.Show(true);

                        flag = false;
                        break;
                    }
                }
            }
            if (flag)
            {
                _sellitem(gridListItem.item);
            }
        }
    }
    /// <summary>
    /// Fails only the first active quest whose keep-list holds this item's unique id, then sells at
    /// full value (multiplier 1). The merchant's coin is reduced by the same sell cost that OnSell
    /// checked.
    /// </summary>
    private void _sellitem(Item item)
    {
        string failThisQuest = "";
        foreach (CachedQuest activeQuest in GuildManager.Instance.GetAllActiveQuests())
        {
            bool flag_1 = false;
            foreach (string str in activeQuest.MustNotSellitems)
            {
                if (item.generatedUniqueId.Value == str)
                {
                    failThisQuest = activeQuest.Quest.NodeName;
                    flag_1 = true;
                    break;
                }
            }
            if (flag_1)
            {
                break;
            }
        }
        if (failThisQuest != "")
        {
            QuestAndDialogueLoader.Instance.FailQuest(failThisQuest);
        }
        FModSounds.Instance.PlayOneShot(FModEvents.Coins);
        GuildManager.Instance.SellItem(item, 1f);
        CurCity.CoinOnHand -= item.GetCost(true, true);
        BuildLists();
    }
    private void SetDialogue(string text, float delay)
    {
        StartCoroutine(_setDialogue(text, delay));
    }
    /// <summary>
    /// While a line is showing, further calls return at once and their text is dropped. Empty text
    /// just hides the bubble and frees the flag in the same frame.
    /// </summary>
    private IEnumerator _setDialogue(string text, float delay)
    {
        if (!IsTalking)
        {
            IsTalking = true;
            DialogueText.transform.parent.gameObject.SetActive(false);
            if (text != "")
            {
                yield return new WaitForSeconds(delay);
                // The text is set twice on consecutive frames, first with a trailing space, so the
                // second SetText is a real change. The bubble then stays up for 8 seconds.
                DialogueText.SetText("\"" + text + "\" ");
                DialogueText.transform.parent.gameObject.SetActive(true);
                yield return null;
                DialogueText.SetText("\"" + text + "\"");
                yield return null;
                DialogueText.transform.parent.gameObject.SetActive(true);
                yield return new WaitForSeconds(8f);
                DialogueText.transform.parent.gameObject.SetActive(false);
            }
            IsTalking = false;
        }
    }
    private void UpdateCityCoin()
    {
        // "N0" formats whole numbers with group separators, e.g. 12345 becomes 12,345 in an
        // English culture.
        StashCoin.SetText(Utility.CoinAbbrev + GuildManager.Instance.Gold.ToString("N0"));
        StoreCoin.SetText(Utility.CoinAbbrev + CurCity.CoinOnHand.ToString("N0"));
    }
    private void BuildLists()
    {
        DestroyLists();
        UpdateCityCoin();
        // Cached here so PurchaseItem prices with the discount shown on the label.
        CityDiscount = CurCity.GetReputationDiscount();
        this.RepDiscount.SetText(Utility.ReputationIcon + "Reputation Discount: " + CityDiscount*100 + "%");
        if (TioInputManager.UsingController)
            StoreScrollList.SetCurSelection();
        foreach (BaseClass character in GuildManager.Instance.GetRoster(false))
        {
            // One compare row per roster character, built before the item lists.
            var itemProxy = Instantiate(MerchantCompareListItemPrefab, (Transform)CompareScrollList.content);
            itemProxy.GetComponent<RosterMarketCompareListItem>().SetCharacter(character);
        }
        int num = 0;
        List<Item> itemList = new List<Item>();
        foreach (Item item in GuildManager.Instance.GuildInventoryItemsNotEquipped)
        {
            // The "Other" filter covers both Resource and Readable items.
            if (Filter == StorageFilter.Total || (Filter == StorageFilter.Weapons && item.itemType == ItemType.Weapon) ||
                (Filter == StorageFilter.Armor && item.itemType == ItemType.Armor) ||
                (Filter == StorageFilter.Accessories && item.itemType == ItemType.Accessory) ||
                (Filter == StorageFilter.Offhand && item.itemType == ItemType.OffHand) ||
                (Filter == StorageFilter.Other && item.itemType == ItemType.Resource) || (Filter == StorageFilter.Other && item.itemType == ItemType.Readable))
            {
                bool flag = true;
                if (item is Equipment && GuildManager.Instance.GetWhoItemIsCurrentlyEquippedWith(item as Equipment) != null)
                {
                    flag = false;
                }
                if (flag && item is Equipment)
                {
                    Equipment equipment = item as Equipment;
                    // Common, non-purchasable gear that cannot break is never offered for sale.
                    if (equipment.rarity == RarityTier.Common && !equipment.Purchasable && !equipment.Durability.CanBreak)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    itemList.Add(item);
                    num++;
                }
            }
        }
        switch (Sort)
        {
            case GearSort.CostHigh:
                // The stash sorts by sell price (first GetCost argument true); the store below
                // sorts by buy price.
                itemList = itemList.OrderByDescending(c => c.GetCost(true, true)).ToList(); break;
            case GearSort.CostLow:
                itemList = itemList.OrderBy(c => c.GetCost(true, true)).ToList(); break;
            case GearSort.Rarity:
            default:
                itemList = itemList.OrderByDescending(c => c.rarity).ToList(); break;
        }
        foreach (var item in itemList)
        {
            var itemProxy = Instantiate(ListItemPrefab, (Transform)StashScrollList.content).GetComponent<InvItemGraphic>();
            itemProxy.SetItem(item);
            itemProxy.IsOnMerchantScreen = true;
            itemProxy.MouseEnter = new InvItemGraphic.CallbackWithItemFunc(_HoverItemSell);
            itemProxy.MouseExit = new InvItemGraphic.CallbackWithItemFunc(_HoverExitItemSell);
            itemProxy.SelectedCallback = new InvItemGraphic.OnItemSelected(OnSell);
        }
        // Pads the stash to at least 15 rows with empty graphics that have no callbacks. With 13
        // items, the checks 13<15 and 14<15 pass and 15<15 fails, so 2 blanks are added.
        while (num++ < 15)
        {
            var itemProxy = Instantiate(ListItemPrefab, (Transform)StashScrollList.content).GetComponent<InvItemGraphic>();
        }
        num = 0;
        List<string> itemNames = CurCity.ItemsInStock;
        itemList = new List<Item>();
        foreach (string itemName in itemNames)
        {
            // Stock is held as names, so each row gets a fresh copy of the item from the loot
            // manager.
            Item copyOfItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem(itemName);
            if (Filter == StorageFilter.Total || (Filter == StorageFilter.Weapons && copyOfItem.itemType == ItemType.Weapon) ||
                (Filter == StorageFilter.Armor && copyOfItem.itemType == ItemType.Armor) ||
                (Filter == StorageFilter.Offhand && copyOfItem.itemType == ItemType.OffHand) ||
                (Filter == StorageFilter.Accessories && copyOfItem.itemType == ItemType.Accessory) ||
                (Filter == StorageFilter.Other && copyOfItem.itemType == ItemType.Resource) || (Filter == StorageFilter.Other && copyOfItem.itemType == ItemType.Readable))
            {
                itemList.Add(copyOfItem);
                num++;
            }
        }
        foreach (TradeGoodItem item in CurCity.TradeGoodItems)
        {
            // This filter has no Offhand case, so trade goods are hidden under the Offhand filter.
            if (Filter == StorageFilter.Total || (Filter == StorageFilter.Weapons && item.itemType == ItemType.Weapon) ||
                (Filter == StorageFilter.Armor && item.itemType == ItemType.Armor) ||
                (Filter == StorageFilter.Accessories && item.itemType == ItemType.Accessory) ||
                (Filter == StorageFilter.Other && item.itemType == ItemType.Resource) || (Filter == StorageFilter.Other && item.itemType == ItemType.Readable))
            {
                itemList.Add(item);
                num++;
            }
        }
        switch (Sort)
        {
            case GearSort.CostHigh:
                // Undiscounted prices give the same order as discounted ones, since every store
                // item is scaled by one factor.
                itemList = itemList.OrderByDescending(c => c.GetCost(false, true)).ToList(); break;
            case GearSort.CostLow:
                itemList = itemList.OrderBy(c => c.GetCost(false, true)).ToList(); break;
            case GearSort.Rarity:
            default:
                itemList = itemList.OrderByDescending(c => c.rarity).ToList(); break;
        }
        foreach (var item in itemList)
        {
            var itemProxy = Instantiate(ListItemPrefab, (Transform)StoreScrollList.content).GetComponent<InvItemGraphic>();
            itemProxy.SelectedCallback = new GridListItem.OnItemSelected(_PurchaseItem);
            itemProxy.MouseEnter = new InvItemGraphic.CallbackWithItemFunc(_HoverItemBuy);
            itemProxy.MouseExit = new InvItemGraphic.CallbackWithItemFunc(_HoverExitItemBuy);
            itemProxy.SetItem(item);
        }
    }
    private void _HoverItemSell(Item item)
    {
        TioInputManager.Instance.SetCursor(CursorType.SELL);
    }
    private void _HoverExitItemSell(Item item)
    {
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }
    private void _HoverItemBuy(Item item)
    {
        TioInputManager.Instance.SetCursor(CursorType.BUY);
    }
    private void _HoverExitItemBuy(Item item)
    {
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }
    private void _PurchaseItem(GridListItem element)
    {
        var inventoryItem = element as InvItemGraphic;
        this.PurchaseItem(inventoryItem.item);
    }
    protected override void OnDisable()
    {
        DestroyLists();
        base.OnDisable();
    }
    /// <summary>
    /// Toggles between CostLow and CostHigh, then relabels the hint and rebuilds. Rarity is chosen
    /// only when Sort holds some other value.
    /// </summary>
    private void _UpdateSort()
    {
        string text = "";
        if (Sort == GearSort.CostLow)
        {
            Sort = GearSort.CostHigh;
            text = "Cost High";
        }
        else if (Sort == GearSort.CostHigh)
        {
            Sort = GearSort.CostLow;
            text = "Cost Low";
        }
        else
        {
            Sort = GearSort.Rarity;
            text = "Rarity";
        }
        SortHint.SetHint("Sort", ScriptLocalization.tio_Sort + " : " + text, TextAlignment.Center);
        BuildLists();
    }
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        // The store scroll list handles navigation first; the switch runs only for actions it
        // leaves unused.
        bool isUsed = StoreScrollList.HandleInput(action, inputValue);
        if (!isUsed)
        {
            switch (action)
            {
				case "Repair With Coin":
					if (inputValue.AsBool)
					{
						ItemDescriptionCondensedHover componentInChildren = UnityEngine.Object.FindObjectOfType<ItemDescriptionCondensedHover>();
						if (componentInChildren != null && this.RepairItemScreen == null)
						{
							Item item = componentInChildren.GetItem();
							// Only items the guild owns can be repaired, so store copies under the
							// hover panel are skipped. The item must also be Equipment with damage
							// recorded.
							if (GuildManager.Instance.GetItemByID(item.generatedUniqueId)!=null)
							{
								if (item is Equipment && (item as Equipment).Durability.DurabilityDmgTracker > 0f)
								{
									this.RepairItemWithCoin(item);
								}
							}
						}
					}
					// The repair cases leave isUsed false, so the action is reported as unhandled.
					break;
                case "Repair Item":
                    if (inputValue.AsBool)
                    {
                        ItemDescriptionCondensedHover componentInChildren = UnityEngine.Object.FindObjectOfType<ItemDescriptionCondensedHover>();
                        if (componentInChildren != null && this.RepairItemScreen == null)
                        {
                            Item item = componentInChildren.GetItem();
							if (GuildManager.Instance.GetItemByID(item.generatedUniqueId) != null)
							{
								if (item is Equipment && (item as Equipment).Durability.DurabilityDmgTracker > 0f)
								{
									this.RepairItem(item, componentInChildren.RepairScreenPrefab);
								}
							}
						}
                    }
                    break;
                case "Sort":
                    if (inputValue.AsBool)
                    {
                        _UpdateSort();
                    }
                    break;
                case "Confirm":
                    if (inputValue.AsBool)
                    {
                        // Confirm buys via the selected store row's callback, which is
                        // _PurchaseItem.
                        StoreScrollList.SelectItem();
                        isUsed = true;
                    }
                    break;
                case "Cancel":
                    if (inputValue.AsBool)
                    {
                        OnClose();
                        isUsed = true;
                    }
                    break;
            }
        }
        return isUsed;
    }
    public void MouseExit(Item item)
    {
    }
    private StorageFilter Filter = StorageFilter.Total;
    private GearSort Sort = GearSort.CostHigh;
    public void OnFilterAll()
    {
        Filter = StorageFilter.Total;
        this.BuildLists();
    }
    public void OnFilterWeapons()
    {
        Filter = StorageFilter.Weapons;
        this.BuildLists();
    }
    public void OnFilterArmor()
    {
        Filter = StorageFilter.Armor;
        this.BuildLists();
    }
    public void OnFilterRelics()
    {
        // The relics button maps to the Accessories filter.
        Filter = StorageFilter.Accessories;
        this.BuildLists();
    }
    public void OnFilterOffhand()
    {
        Filter = StorageFilter.Offhand;
        this.BuildLists();
    }
    public void OnFilterMaterials()
    {
        // The materials button maps to Other, which covers Resource and Readable items.
        Filter = StorageFilter.Other;
        this.BuildLists();
    }
    /// <summary>
    /// Alpha is driven by the fade-in in _show.
    /// </summary>
    [SerializeField]
    protected CanvasGroup CanvasGroup;
    private bool IsTalking;
    private bool IsWaitingToTalk;
}
