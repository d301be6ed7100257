/*
 * Shows the guild's unequipped inventory as a scrollable grid, filtered by a category tab and
 * optionally sorted, with a description panel, discard prompts and a repair flow. OnEnable
 * registers input handlers and starts _init, which waits until the end of the frame before
 * selecting the Total filter and so triggers the first BuildLists. BuildLists reads GuildManager's
 * inventory on every call and rebuilds the grid from the shared Filter and Sort fields, so filter
 * changes, sort changes, discards and repairs all refresh through it. HandleInput lets the scroll
 * rect act on each action first, and handles only what it leaves. The repair screen gets this
 * object as its IEquipmentItemSelectable and calls ItemRepaired when a repair finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildManagementStorageScreen : BaseGuildManagementScreen, IEquipmentItemSelectable
{
  [SerializeField]
  private GameObject ListItemPrefab;
  [SerializeField]
  private TioScrollRect ItemsScrollRect;
  [SerializeField]
  private UiHintObject SortHint;
  [SerializeField]
  private TextMeshProUGUI Header;
  [SerializeField]
  private TextWithTooltip FilterName;
  [SerializeField]
  private ItemDescriptionDetailsComponent ItemDescriptionComponent;
  private IList<BaseClass> Roster;
  private GearSort Sort;
  /// <summary>
  /// ChangeFilter does nothing when the filter is unchanged, so starting at Other means the first
  /// ChangeFilter(Total) call from _init differs and builds the list.
  /// </summary>
  private StorageFilter Filter = StorageFilter.Other;
  [SerializeField]
  private GameObject RepairPrefab;
  private GameObject RepairItemScreen;
  /// <summary>
  /// Holds the controller state seen on the previous Update, so a switch between controller and
  /// mouse is caught on the frame it happens.
  /// </summary>
  private bool usingController;

  /// <summary>
  /// Creates the repair screen under the object tagged "Canvas" and centres it. It then gives the
  /// screen the item and sets this object as its Screen, so the repair screen can call
  /// ItemRepaired.
  /// </summary>
  public void RepairItem(Item item, GameObject prefab)
  {
    this.RepairItemScreen = UnityEngine.Object.Instantiate<GameObject>(prefab, Vector3.zero, Quaternion.identity);
    this.RepairItemScreen.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
    this.RepairItemScreen.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, 0.0f);
    this.RepairItemScreen.GetComponent<RepairItemScreen>().SetItem(item, false);
    this.RepairItemScreen.GetComponent<RepairItemScreen>().Screen = (IEquipmentItemSelectable) this;
  }

  public void Awake()
  {
    this.Header.SetText(ScriptLocalization.tio_GuildStorageHeader);
    this.SortHint.SetHint("Sort", "Sort: " + this.Sort.ToString(), TextAlignment.Right);
    this.Hints = new List<HintObject>();
    this.Hints.Add(new HintObject("Move", "Navigate"));
    this.Hints.Add(new HintObject("Confirm", "Select"));
    this.Hints.Add(new HintObject("Repair Item", "Repair Item"));
    this.Hints.Add(new HintObject("Sort", nameof (Sort)));
    this.Hints.Add(new HintObject("Cancel", "Close"));
    this.usingController = TioInputManager.UsingController;
    // Moving off the left edge of the list returns focus to the guild tab bar, and moving back
    // into the list clears the tabs' focus flag.
    this.ItemsScrollRect.OnFocusOffListLeft = new TioScrollRect.OnFocusOffList(this.OnFocusOffListLeft);
    this.ItemsScrollRect.OnFocusList = new TioScrollRect.OnFocusOffList(this.OnFocusList);
  }

  private void OnFocusOffListLeft()
  {
    this.GuildManagementUiScreen.FocusOnTabs();
    this.ItemsScrollRect.SetCurHighlight((GridListItem) null);
  }

  private void OnFocusList() => this.GuildManagementUiScreen.AreTabsInFocus = false;

  protected override void FocusOnScreenContent()
  {
    base.FocusOnScreenContent();
    this.ItemsScrollRect.FocusBasedOnPosition(Vector2.zero);
  }

  /// <summary>
  /// Switching to a controller highlights the first grid position, and switching back to the mouse
  /// clears the highlight, so the grid never keeps a stale controller highlight.
  /// </summary>
  public void Update()
  {
    if (TioInputManager.UsingController && !this.usingController)
      this.ItemsScrollRect.FocusOnPosition(Vector2.zero);
    else if (!TioInputManager.UsingController && this.usingController)
      this.ItemsScrollRect.SetCurHighlight((GridListItem) null);
    this.usingController = TioInputManager.UsingController;
  }

  public void OnFilterAll() => this.ChangeFilter(StorageFilter.Total);

  public void OnFilterWeapons() => this.ChangeFilter(StorageFilter.Weapons);

  public void OnFilterArmor() => this.ChangeFilter(StorageFilter.Armor);

  public void OnFilterAccessories() => this.ChangeFilter(StorageFilter.Offhand);

  public void OnFilterResources() => this.ChangeFilter(StorageFilter.Resources);

  public void OnFilterOther() => this.ChangeFilter(StorageFilter.Other);

  /// <summary>
  /// If the filter changes, the grid is rebuilt and focus returns to the first position.
  /// </summary>
  public void ChangeFilter(StorageFilter filter)
  {
    if (this.Filter == filter)
      return;
    this.Filter = filter;
    this.BuildLists();
    this.ItemsScrollRect.FocusBasedOnPosition(Vector2.zero);
  }

  public override void OnEnable()
  {
    base.OnEnable();
    // All actions route to HandleInput, and the registrations are collected in Inputs. The world
    // reticle is hidden while the screen is open.
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.Inputs.Add(TioInputManager.Instance.RegisterInput("Repair Item", new TioInputManager.InputHandler(this.HandleInput), (InputHandlerBase) this));
    this.HasSoloFocus = true;
    this.UpdateHints();
    TioInputManager.Instance.SetReticleVisible(false);
    this.StartCoroutine(this._init());
  }

  /// <summary>
  /// Waits for the end of the current frame, then selects the Total filter, which builds the first
  /// list.
  /// </summary>
  private IEnumerator _init()
  {
    yield return (object) new WaitForEndOfFrame();
    this.OnFilterAll();
  }

  private void DestroyLists()
  {
    // Removes every child of the scroll content, including the empty padding slots added by
    // BuildLists.
    foreach (Component component in this.ItemsScrollRect.content)
      UnityEngine.Object.Destroy((UnityEngine.Object) component.gameObject);
  }

  /// <summary>
  /// The description panel shows the hovered item, and its repair button is hidden because repair
  /// is started from the input action instead.
  /// </summary>
  public void MouseOver(Item item)
  {
    this.ItemDescriptionComponent.SetItem(item, (PlayerBaseClass) null);
    this.ItemDescriptionComponent.RepairButton.SetActive(false);
  }

  public void ItemSelected(Item item, bool equipItem)
  {
    // Only items that can be discarded, readable items or trade goods bring up the discard prompt.
    // Selecting any other item does nothing. The equipItem argument is not read.
    if (!item.CanDiscard && item.itemType != ItemType.Readable && !(item is TradeGoodItem))
      return;
    GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Discard Item?", "Do you want to discard this item?\n\n" + item.itemName + "\n" + item.itemDesc, true);
    pop.AddButton("Discard", (PopupManager.PopupButtonCallback) (() =>
    {
      // Confirming takes the item out of the guild inventory and rebuilds the grid so the item
      // disappears at once.
      GuildManager.Instance.RemoveItemFromGuildInventory(item, false);
      this.BuildLists();
      pop.Shutdown();
    }));
    pop.AddCancelButton();
    pop.Show(true);
  }

  private void BuildLists()
  {
    this.DestroyLists();
    if (TioInputManager.UsingController)
      this.ItemsScrollRect.SetCurSelection();
    int stashSize = GuildManager.Instance.GetStashSize();
    // Keeps the highlighted tab in step with the filter. Total, Accessories and Consumables have
    // no case here, so the tab selection is left as it was.
    switch (this.Filter)
    {
      case StorageFilter.Weapons:
        this.Tabs.SetTabSelected(0);
        break;
      case StorageFilter.Armor:
        this.Tabs.SetTabSelected(1);
        break;
      case StorageFilter.Offhand:
        this.Tabs.SetTabSelected(2);
        break;
      case StorageFilter.Resources:
        this.Tabs.SetTabSelected(3);
        break;
      case StorageFilter.Other:
        this.Tabs.SetTabSelected(4);
        break;
    }
    // Counts the items that pass the filter. With the Total filter every item passes, because the
    // switch below has no case for it.
    int num1 = 0;
    List<Item> source = new List<Item>();
    using (IEnumerator<Item> enumerator = GuildManager.Instance.GuildInventoryItemsNotEquipped.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Item current = enumerator.Current;
        switch (this.Filter)
        {
          case StorageFilter.Weapons:
            if (current.itemType != ItemType.Weapon)
              continue;
            break;
          case StorageFilter.Armor:
            if (current.itemType != ItemType.Armor)
              continue;
            break;
          case StorageFilter.Accessories:
            if (current.itemType != ItemType.Accessory)
              continue;
            break;
          case StorageFilter.Consumables:
            if (!current.IsConsumable)
              continue;
            break;
          case StorageFilter.Offhand:
            if (current.itemType != ItemType.OffHand)
              continue;
            break;
          case StorageFilter.Resources:
            if (current.itemType != ItemType.Resource)
              continue;
            break;
          case StorageFilter.Other:
            // Other is whatever the other tabs do not claim, so accessories and all remaining item
            // types end up here.
            if (current.itemType == ItemType.Armor || current.itemType == ItemType.OffHand || current.itemType == ItemType.Weapon || (current.IsConsumable || current.itemType == ItemType.Resource))
              continue;
            break;
        }
        source.Add(current);
        ++num1;
      }
    }
    // Any other sort value leaves the items in inventory order.
    switch (this.Sort)
    {
      case GearSort.CostHigh:
        source = source.OrderByDescending<Item, int>((Func<Item, int>) (c => c.GetCost(true, true))).ToList<Item>();
        break;
      case GearSort.CostLow:
        source = source.OrderBy<Item, int>((Func<Item, int>) (c => c.GetCost(true, true))).ToList<Item>();
        break;
      case GearSort.Rarity:
        source = source.OrderByDescending<Item, RarityTier>((Func<Item, RarityTier>) (c => c.rarity)).ToList<Item>();
        break;
    }
    using (List<Item>.Enumerator enumerator = source.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Item current = enumerator.Current;
        EquipScreenItemGraphic component = UnityEngine.Object.Instantiate<GameObject>(this.ListItemPrefab, (Transform) this.ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>();
        component.Screen = (IEquipmentItemSelectable) this;
        component.SetItem(current);
      }
    }
    // Saves the filtered count, because the padding loop below increments num1.
    int num2 = num1;
    // Pads the grid with empty slots up to 32 cells. For example, 5 matching items get 27 empty
    // slots, and 40 matching items get none.
    while (num1++ < 32)
      UnityEngine.Object.Instantiate<GameObject>(this.ListItemPrefab, (Transform) this.ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>().Screen = (IEquipmentItemSelectable) this;
    // This is the size of the whole unequipped inventory, not the filtered list.
    int count = GuildManager.Instance.GuildInventoryItemsNotEquipped.Count;
    // When the stash size is 99, the label shows only the filter name, with no count.
    if (stashSize == 99)
    {
      this.FilterName.SetText(this.Filter.ToString(), "");
    }
    else
    {
      // The red warning compares the filtered count with the stash size, while the figure shown is
      // the total count. For example, the Total filter with 40 items and a stash of 30 shows
      // "Total (40/30)" in red with an over-encumbered tooltip.
      if (num2 > stashSize)
        this.FilterName.SetText(this.Filter.ToString() + " <color=red>(" + (object) count + "/" + (object) stashSize + ")</color>", "over-encumbered");
      else
        this.FilterName.SetText(this.Filter.ToString() + " (" + (object) count + "/" + (object) stashSize + ")", "");
    }
  }

  protected override void OnDisable()
  {
    this.DestroyLists();
    base.OnDisable();
  }

  private bool HandleInput(string action, HandledInputObject inputValue)
  {
    // The scroll rect gets each action first, and the switch below runs only when the scroll rect
    // does not handle it.
    bool flag1 = this.ItemsScrollRect.HandleInput(action, inputValue);
    if (!flag1)
    {
      switch (action)
      {
        case "Repair Item":
          if (inputValue.AsBool)
          {
            // Repair works only for an Equipment item shown in the description panel. Anything
            // else, including no item, shows a "cannot be repaired" popup.
            Item result = this.ItemDescriptionComponent.ItemGraphic.item as Equipment;
            if (result != null)
            {
              this.RepairItem(result, this.RepairPrefab);
              break;
            }
            GenPop pop = PopupManager.Instance.SpawnGenPop("Repair Item", "This item cannot be repaired");
            pop.AddOkButton();
            pop.Show(true);
            break;
          }
          break;
        case "Sort":
          if (inputValue.AsBool)
          {
            // Each press moves the enum's default value to CostHigh, CostHigh to CostLow, and any
            // other value to Rarity. The hint text is updated and the grid is rebuilt.
            if (this.Sort == default (GearSort))
              this.Sort = GearSort.CostHigh;
            else if (this.Sort == GearSort.CostHigh)
              this.Sort = GearSort.CostLow;
            else
              this.Sort = GearSort.Rarity;
            this.SortHint.SetHint("Sort", "Sort: " + this.Sort.ToString(), TextAlignment.Right);
            this.BuildLists();
            break;
          }
          break;
        case "NextTab":
          if (inputValue.AsBool)
          {
            // Steps right through Weapons, Armor, Offhand, Resources and Other. Other, Total and
            // filters outside this chain do not move.
            switch (this.Filter)
            {
              case StorageFilter.Weapons:
                this.ChangeFilter(StorageFilter.Armor);
                break;
              case StorageFilter.Armor:
                this.ChangeFilter(StorageFilter.Offhand);
                break;
              case StorageFilter.Offhand:
                this.ChangeFilter(StorageFilter.Resources);
                break;
              case StorageFilter.Resources:
                this.ChangeFilter(StorageFilter.Other);
                break;
            }
            break;
          }
          break;
        case "PrevTab":
          if (inputValue.AsBool)
          {
            // Steps left through the same chain. Weapons, Total and filters outside the chain do
            // not move.
            switch (this.Filter)
            {
              case StorageFilter.Armor:
                this.ChangeFilter(StorageFilter.Weapons);
                break;
              case StorageFilter.Offhand:
                this.ChangeFilter(StorageFilter.Armor);
                break;
              case StorageFilter.Resources:
                this.ChangeFilter(StorageFilter.Offhand);
                break;
              case StorageFilter.Other:
                this.ChangeFilter(StorageFilter.Resources);
                break;
            }
            break;
          }
          break;
        case "Confirm":
          if (inputValue.AsBool)
          {
            // Activates the highlighted grid item, which leads to ItemSelected for filled slots.
            this.ItemsScrollRect.SelectItem();
            flag1 = true;
            break;
          }
          break;
      }
    }
    // Returns true only when the scroll rect handled the action or Confirm was pressed. Repair,
    // Sort and tab actions return false even when they act.
    return flag1;
  }

  public void MouseExit(Item item)
  {
  }

  /// <summary>
  /// Called back by the repair screen, this refreshes the description panel with the repaired item
  /// and rebuilds the grid to show its new state.
  /// </summary>
  public void ItemRepaired(Item item)
  {
    this.ItemDescriptionComponent.SetItem(item, (PlayerBaseClass) null);
    this.BuildLists();
  }
}
