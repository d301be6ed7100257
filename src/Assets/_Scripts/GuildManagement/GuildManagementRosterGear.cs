/*
 * Shows one roster member's equipped gear in four slot graphics beside a scrollable list of
 * unequipped items that member may equip, and lets the player equip, unequip, repair, switch
 * character or switch tab. SetCharacter is the entry point: it stores the roster and character,
 * refreshes each slot through UpdateCurEquipment, rebuilds the list through BuildLists and
 * rebuilds the hints. ItemSelected changes the character's gear and then refreshes the affected
 * slot and the list. Controller focus is either on the list or on the slot grid, tracked by
 * FocusingOnLeft and moved in HandleInput's Move case. Tab changes ask GuildManager for the
 * sibling screen under the same parent and then destroy this object.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Every slot and list graphic gets this instance as its Screen.
/// </summary>
public class GuildManagementRosterGear : BaseGuildManagementScreen, IEquipmentItemSelectable
{
    [SerializeField]
    private GameObject ListItemPrefab;
    [SerializeField]
    private TioScrollRect ItemsScrollRect;
    [SerializeField]
    private GameObject RepairPrefab;
    [SerializeField]
    private TMPro.TextMeshProUGUI UpgradePoints;
    [SerializeField]
    private TMPro.TextMeshProUGUI Header;
    [SerializeField]
    private ItemDescriptionDetailsComponent ItemDetails;
    [SerializeField]
    private GuildMemberRosterCard RosterCard;
    [SerializeField]
    private EquipScreenItemGraphic CurOffhandItem;
    [SerializeField]
    private EquipScreenItemGraphic CurArmorItem;
    [SerializeField]
    private EquipScreenItemGraphic CurWeaponItem;
    [SerializeField]
    private EquipScreenItemGraphic CurOtherItem;

    [SerializeField]
    private GameObject ChangeCharacterContainer;

    /// <summary>
    /// The open repair popup, if any. OnCloseButton destroys it, and the Repair Item input opens no
    /// second popup while it exists.
    /// </summary>
    private GameObject RepairItemScreen;
    /// <summary>
    /// Used for previous/next cycling. It may be null, which SetHints and SetCharacter check before
    /// use.
    /// </summary>
    private IList<BaseClass> Roster;
    private BaseClass CurrentCharacter;

    /// <summary>
    /// Controller state seen on the last Update, compared each frame to detect a switch between
    /// controller and mouse.
    /// </summary>
    private bool usingController;
    /// <summary>
    /// True while controller input goes to the item list; false while it moves among the four slot
    /// graphics.
    /// </summary>
    private bool FocusingOnLeft = true;

    /// <summary>
    /// All four slots are flagged as current equipment and pointed at this screen before any
    /// character is set.
    /// </summary>
    public void Awake()
    {
        this.Header.SetText(ScriptLocalization.tio_GuildMngmntHeader);
        this.CurArmorItem.Screen = this;
        this.CurOffhandItem.Screen = this;
        this.CurOtherItem.Screen = this;
        this.CurWeaponItem.Screen = this;
        this.CurOffhandItem.IsCurEquipment = true;
        this.CurArmorItem.IsCurEquipment = true;
        this.CurWeaponItem.IsCurEquipment = true;
        this.CurOtherItem.IsCurEquipment = true;
        this.usingController = TioInputManager.UsingController;
        this.Tabs.SetTabSelected(1);
    }

    /// <summary>
    /// The hint list is rebuilt from scratch on each call. Customize appears only on the world map
    /// and character cycling only with a non-empty roster, and minimal mode drops both.
    /// </summary>
    private void SetHints()
    {
        this.Hints = new List<HintObject>();
        this.Hints.Add(new HintObject("Move", "Navigate"));
        this.Hints.Add(new HintObject("Confirm", "Select"));
        if (!this.MinimalMode)
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
            {
                this.Hints.Add(new HintObject("Customize", "Customize"));
            }
            if (this.Roster != null && this.Roster.Count > 0)
            {
                this.Hints.Add(new HintObject("PrevCharacter", "Previous Character"));
                this.Hints.Add(new HintObject("NextCharacter", "Next Character"));
            }
        }
        this.Hints.Add(new HintObject("Cancel", "Close"));
        this.UpdateHints();
    }

    /// <summary>
    /// The edit button is hidden whatever value minimalMode has.
    /// </summary>
    public override void SetRestrictiveMode(bool minimalMode)
    {
        base.SetRestrictiveMode(minimalMode);
        this.RosterCard.SetEditButtonVisibility(false);
    }

    /// <summary>
    /// RosterCard gets the character before the slot refreshes because UpdateCurEquipment reads
    /// RosterCard.Character.Gear, and CurrentCharacter is set before BuildLists because the list
    /// filters on its ClassName. The details panel starts with no item.
    /// </summary>
    public void SetCharacter(IList<BaseClass> roster, BaseClass character)
    {
        this.ItemDetails.SetItem(null, character as PlayerBaseClass);
        this.RosterCard.SetCharacter(character, this);
        this.CurrentCharacter = character;
        this.Roster = roster;
        // isInit is true so the weapon case does not clear the off-hand slot based on the previous
        // character's weapon. Weapon runs before OffHand, so the off-hand case sees the new
        // weapon. Head has no case in UpdateCurEquipment and changes nothing.
        this.UpdateCurEquipment(ItemType.Weapon, true);
        this.UpdateCurEquipment(ItemType.Armor, true);
        this.UpdateCurEquipment(ItemType.Head, true);
        this.UpdateCurEquipment(ItemType.Accessory, true);
        this.UpdateCurEquipment(ItemType.OffHand, true);
        this.BuildLists();
        // Zero or negative points show an empty text; otherwise the count goes into the translated
        // string as its parameter.
        if (character.AbilityUpgradePoints <= 0)
        {
            this.UpgradePoints.SetText("");
        }
        else
        {
            this.UpgradePoints.SetText(LocalizationManager.GetTranslation("tio_AbilityUpgradePoint",
                character.AbilityUpgradePoints.ToString(), true, 0, true, false, null, null));
        }

        // The container is never reactivated here, so once hidden it stays hidden for this
        // instance.
        if (roster == null || roster.Count == 1 || MinimalMode)
        {
            this.ChangeCharacterContainer.SetActive(false);
        }

        SetHints();
    }

    /// <summary>
    /// Any open repair popup goes first. Then the view returns to the roster when a guild
    /// management screen is set; otherwise this object is destroyed.
    /// </summary>
    protected override void OnCloseButton()
    {
        if (this.RepairItemScreen != null)
        {
            Object.Destroy(this.RepairItemScreen);
        }

        if (GuildManagementUiScreen != null)
        {
            GuildManagementUiScreen.OnRoster();
        }
        else
        {
            Object.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Switching to a controller puts focus back on the list at position zero. Switching to the
    /// mouse clears the list highlight.
    /// </summary>
    public void Update()
    {
        if (TioInputManager.UsingController && !this.usingController)
        {
            FocusingOnLeft = true;
            ItemsScrollRect.FocusOnPosition(Vector2.zero);
        }
        else if (!TioInputManager.UsingController && this.usingController)
        {
            this.ItemsScrollRect.SetCurHighlight(null);
        }
        this.usingController = TioInputManager.UsingController;
    }

    /// <summary>
    /// Every registered action goes to HandleInput, and each registration is kept in Inputs. The
    /// screen then takes solo focus, hides the reticle and plays an equipment-screen line from a
    /// random guild person.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("Move", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("Customize", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("PrevCharacter", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("NextCharacter", HandleInput, this));
        this.Inputs.Add(TioInputManager.Instance.RegisterInput("Repair Item", this.HandleInput, this));

        this.HasSoloFocus = true;
        this.UpdateHints();
        TioInputManager.Instance.SetReticleVisible(false);
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ON_EQUIPMENT_SCREEN,
            GuildManager.Instance.GetRandomPerson(true));
        DynamicDialogueManager.Instance.PlayDialogue();
    }

    /// <summary>
    /// Wraps around to the last member. With three members and the current one at 0, the index
    /// becomes -1 and Roster[2] is chosen. A current character missing from the roster (IndexOf -1)
    /// also gives the last member.
    /// </summary>
    public void OnPrevCharacter()
    {
        if (this.Roster.Count > 1)
        {
            int index = this.Roster.IndexOf(this.CurrentCharacter);
            index -= 1;
            this.SetCharacter(this.Roster, index < 0 ? this.Roster[this.Roster.Count - 1] : this.Roster[index]);
        }
    }

    /// <summary>
    /// Wraps to the first member. With three members and the current one at 2, the index becomes 3
    /// and Roster[0] is chosen. A missing character (-1) gives index 0.
    /// </summary>
    public void OnNextCharacter()
    {
        if (this.Roster.Count > 1)
        {
            int index = this.Roster.IndexOf(this.CurrentCharacter);
            index += 1;
            this.SetCharacter(this.Roster, index >= this.Roster.Count ? this.Roster[0] : this.Roster[index]);
        }
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so old children still sit under the
    /// content while BuildLists adds new ones in the same frame.
    /// </summary>
    private void DestroyLists()
    {
        foreach (Transform item in this.ItemsScrollRect.content.transform)
        {
            Object.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// The panel shows the character's currently equipped item of the hovered item's type, for
    /// comparison, not the hovered item itself.
    /// </summary>
    public void MouseOver(Item item)
    {
        FModSounds.Instance.PlayOneShot(FModEvents.MouseOver);
        Item comparisonItem = this.CurrentCharacter.Gear.GetEquippedItem(item.itemType);
        this.ItemDetails.SetItem(comparisonItem, this.CurrentCharacter as PlayerBaseClass);
    }

    /// <summary>
    /// The page is rebuilt by closing this screen and opening a new gear screen with the same
    /// parent, character, roster and mode flags.
    /// </summary>
    public override void RefreshPage()
    {
        OnCloseButton();
        GuildManager.Instance.GoToGearScreen(this.transform.parent, this.CurrentCharacter, this.Roster,
            this.IsRestrictiveMode, this.MinimalMode);
    }

    /// <summary>
    /// Nothing happens in minimal mode, or when the map is not the world map and combat is active.
    /// The default-weapon check comes before the equip branch, so that item can be neither equipped
    /// nor unequipped here.
    /// </summary>
    public void ItemSelected(Item item, bool equipItem)
    {
        if (!this.MinimalMode)
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP
                || !CombatEngineTIO.Instance.IsCombatActive)
            {
                if (item.uniqueID == this.CurrentCharacter.DefaultWeapon)
                {
                    GenPop pop = PopupManager.Instance.SpawnGenPop("Gear",
                        "Cannot remove your basic weapon. Equip a better item to replace this item.");
                    pop.AddOkButton();
                    pop.Show();
                    return;
                }

                if (equipItem)
                {
                    Equipment equipment = item as Equipment;

                    // A broken item (durability 0) can still be equipped on the world map;
                    // anywhere else it is refused with a popup.
                    if (equipment.Durability.CurrentDurability > 0.0f ||
                        GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
                    {
                        FModSounds.Instance.PlayOneShot(FModEvents.Equip);
                        this.RosterCard.Character.EquipItem(equipment);
                    }
                    else
                    {
                        GenPop pop = PopupManager.Instance.SpawnGenPop("Cannot Equip",
                            "This item needs to be repaired before it can be equipped.");
                        pop.AddOkButton();
                        pop.Show(true);
                    }

                    // Even a refused equip refreshes the comparison panel.
                    this.MouseOver(item);
                }
                else
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.Unequip);
                    this.RosterCard.Character.UnequpItem(item);
                    // After unequipping, the panel shows whatever the character now has in that
                    // slot type.
                    this.ItemDetails.SetItem(this.CurrentCharacter.GetEquippedItem(item.itemType),
                        this.CurrentCharacter as PlayerBaseClass);
                }

                // Both branches, including a refused equip, then refresh the slot for the item's
                // type and rebuild the list.
                this.UpdateCurEquipment(item.itemType, false);
                this.BuildLists();
            }
        }
    }

    /// <summary>
    /// Only Armor, Weapon, Accessory and OffHand are handled; other types do nothing. The off-hand
    /// slot depends on the weapon slot, so order matters when both are refreshed.
    /// </summary>
    private void UpdateCurEquipment(ItemType itemType, bool isInit = false)
    {
        switch (itemType)
        {
            case ItemType.Armor:
            {
                this.CurArmorItem.SetItem(this.RosterCard.Character.Gear.ArmorItem);
                break;
            }
            case ItemType.Weapon:
            {
                // The slot still holds the old weapon here. If that weapon was two-handed, the
                // off-hand slot was mirroring it and is cleared first.
                if (this.CurWeaponItem.item != null && !isInit &&
                    (this.CurWeaponItem.item as WeaponEquipment).IsTwoHanded)
                {
                    this.CurOffhandItem.SetItem(null);
                }

                this.CurWeaponItem.SetItem(this.RosterCard.Character.Gear.WeaponItem);
                // A new two-handed weapon also fills the off-hand slot, greyed out as inactive.
                if (this.RosterCard.Character.Gear.WeaponItem != null &&
                    (this.RosterCard.Character.Gear.WeaponItem as WeaponEquipment).IsTwoHanded)
                {
                    this.CurOffhandItem.SetItem(this.RosterCard.Character.Gear.WeaponItem);
                    this.CurOffhandItem.SetAsInactive();
                }

                break;
            }
            case ItemType.Accessory:
            {
                this.CurOtherItem.SetItem(this.RosterCard.Character.Gear.ArtifactItem);
                break;
            }
            case ItemType.OffHand:
            {
                // The real off-hand is shown, and made active, only when the displayed weapon is
                // missing or one-handed.
                if (this.CurWeaponItem.item == null || !(this.CurWeaponItem.item as WeaponEquipment).IsTwoHanded)
                {
                    this.CurOffhandItem.SetItem(this.RosterCard.Character.Gear.OffhandItem);
                    this.CurOffhandItem.SetAsActive();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Outside a city in a dungeon the list uses the party inventory; anywhere else it uses the
    /// guild inventory.
    /// </summary>
    private void BuildLists()
    {
        this.DestroyLists();
        if (TioInputManager.UsingController)
        {
            this.ItemsScrollRect.SetCurSelection();
        }
        int count = 0;
        IList<Item> items = GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity
            ? PartyManager.Instance.InventoryItemsNotEquipped
            : GuildManager.Instance.GuildInventoryItemsNotEquipped;

        foreach (Item item in items)
        {
            if (item is Equipment)
            {
                Equipment itemAsEquipment = item as Equipment;
                // An item is listed when it has no class requirement or names this character's
                // class. Armor is always listed.
                if (itemAsEquipment.ClassRequirement.Count == 0 ||
                    itemAsEquipment.ClassRequirement.Contains(this.CurrentCharacter.ClassName) ||
                    itemAsEquipment is ArmorEquipment)
                {
                    EquipScreenItemGraphic g = Object
                        .Instantiate(this.ListItemPrefab, this.ItemsScrollRect.content.transform)
                        .GetComponent<EquipScreenItemGraphic>();
                    g.Screen = this;
                    g.Character = this.CurrentCharacter as PlayerBaseClass;
                    g.SetItem(item);
                    count++;
                }
            }
        }

        // Pads the list with empty graphics up to 12 entries. With 5 items the test passes for
        // counts 5 to 11, adding 7 blanks. With 15 items it fails at once and nothing is added.
        while (count++ < 12)
        {
            Object.Instantiate(this.ListItemPrefab, this.ItemsScrollRect.content.transform)
                .GetComponent<EquipScreenItemGraphic>().Screen = this;
        }
    }

    /// <summary>
    /// List entries are cleared before the base disable runs.
    /// </summary>
    protected override void OnDisable()
    {
        this.DestroyLists();
        base.OnDisable();
    }

    /// <summary>
    /// Repairs whatever item the details panel is showing.
    /// </summary>
    public void OnRepairButtonClicked()
    {
        this.RepairItem(this.ItemDetails.ItemGraphic.item, this.RepairPrefab);
    }

    /// <summary>
    /// The popup is parented under the object tagged "Canvas" with worldPositionStays false and
    /// centred at the anchor. It is kept in RepairItemScreen and gets this screen as its Screen.
    /// </summary>
    public void RepairItem(Item item, GameObject prefab)
    {
        this.RepairItemScreen = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        this.RepairItemScreen.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        this.RepairItemScreen.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        this.RepairItemScreen.GetComponent<RepairItemScreen>().SetItem(item, false);
        this.RepairItemScreen.GetComponent<RepairItemScreen>().Screen = this;
    }


    /// <summary>
    /// When focus is on the left, the list handles input first, and if it consumes the input
    /// nothing else runs. The return value says whether the input was consumed. The repair,
    /// character and tab cases never set it.
    /// </summary>
    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        bool consumeInput = false;

        if (FocusingOnLeft)
        {
            consumeInput = ItemsScrollRect.HandleInput(action, inputValue);
        }

        if (consumeInput)
        {
            return consumeInput;
        }

        switch (action)
        {
            case "Repair Item":
                {
                    // Works only off the world map, for an Equipment item in the first condensed
                    // hover found in the scene. Unity's overloaded == treats a destroyed popup as
                    // null, so a new one can open after the old one closes.
                    if (inputValue.AsBool && GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
                    {
                        ItemDescriptionCondensedHover itemDescription = FindObjectOfType<ItemDescriptionCondensedHover>();
                        if (itemDescription && this.RepairItemScreen == null)
                        {
                            {
                                Item item = itemDescription.GetItem();

                                if (item is Equipment)
                                {
                                    RepairItem(item, itemDescription.RepairScreenPrefab);
                                }
                            }
                        }
                    }
                    break;
                }
            case "PrevCharacter":
                {
                    if (inputValue.AsBool && !this.MinimalMode)
                    {
                        this.OnPrevCharacter();
                    }

                    break;
                }

            case "NextCharacter":
                {
                    if (inputValue.AsBool && !this.MinimalMode)
                    {
                        this.OnNextCharacter();
                    }

                    break;
                }

            // In minimal mode the input is not consumed. Otherwise it is consumed even off the
            // world map, where it does nothing.
            case "Customize":
                {
                    if (inputValue.AsBool && !this.MinimalMode)
                    {
                        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
                        {
                            GuildManager.Instance.ShowCharacterCustomizer(this.RosterCard.Character);
                        }

                        consumeInput = true;
                    }

                    break;
                }

            // The ability screen is built with the same state before this object is destroyed.
            case "NextTab":
                {
                    if (inputValue.AsBool)
                    {
                        GuildManager.Instance.GoToAbilityScreen(this.transform.parent, this.RosterCard.Character,
                            this.Roster, this.IsRestrictiveMode, this.MinimalMode);
                        Object.Destroy(gameObject);
                    }

                    break;
                }

            // The details screen is built with the same state before this object is destroyed.
            case "PrevTab":
                {
                    if (inputValue.AsBool)
                    {
                        GuildManager.Instance.GoToDetailsScreen(this.transform.parent, this.RosterCard.Character,
                            this.Roster, this.IsRestrictiveMode, this.MinimalMode);
                        Object.Destroy(gameObject);
                    }

                    break;
                }
            case "Confirm":
            {
                if (inputValue.AsBool)
                {
                    this.ItemsScrollRect.SelectItem();
                    consumeInput = true;
                }

                break;
            }

            // The slot grid has armor above off-hand and accessory above weapon, with off-hand and
            // armor on the left. Vertical moves run first, so the horizontal checks see the
            // updated highlight. For example, dir (1,1) on the off-hand moves up to armor and then
            // right to the accessory.
            case "Move":
            {
                Vector2 dir = inputValue.AsVector2;
                if (!FocusingOnLeft)
                {
                    if (CurOffhandItem.IsHighlighted && dir.y > 0.0f)
                    {
                        CurOffhandItem.SetHighlight(false);
                        CurArmorItem.SetHighlight(true);
                        consumeInput = true;
                    }
                    else if (CurWeaponItem.IsHighlighted && dir.y > 0.0f)
                    {
                        CurWeaponItem.SetHighlight(false);
                        CurOtherItem.SetHighlight(true);
                        consumeInput = true;
                    }
                    else if (CurArmorItem.IsHighlighted && dir.y < 0.0f)
                    {
                        CurArmorItem.SetHighlight(false);
                        CurOffhandItem.SetHighlight(true);
                        consumeInput = true;
                    }
                    else if (CurOtherItem.IsHighlighted && dir.y < 0.0f)
                    {
                        CurOtherItem.SetHighlight(false);
                        CurWeaponItem.SetHighlight(true);
                        consumeInput = true;
                    }
                }
                
                // Right from the list moves focus to the off-hand slot and clears the list
                // highlight.
                if (FocusingOnLeft)
                {
                    if (dir.x > 0.0f)
                    {
                        FocusingOnLeft = false;
                        ItemsScrollRect.SetCurHighlight(null);
                        CurOffhandItem.OnPointerEnter(null);
                        consumeInput = true;
                    }
                }
                else if (CurOffhandItem.IsHighlighted && dir.x != 0.0f)
                {
                    CurOffhandItem.SetHighlight(false);
                    if (dir.x > 0.0f)
                    {
                        CurWeaponItem.SetHighlight(true);
                    }
                    else if (dir.x < 0.0f)
                    {
                        FocusingOnLeft = true;
                        ItemsScrollRect.FocusBasedOnPosition(new Vector2(1000, 0));
                    }

                    consumeInput = true;
                }
                else if (CurArmorItem.IsHighlighted && dir.x != 0.0f)
                {
                    CurArmorItem.SetHighlight(false);
                    if (dir.x > 0.0f)
                    {
                        CurOtherItem.SetHighlight(true);
                    }
                    else if (dir.x < 0.0f)
                    {
                        FocusingOnLeft = true;
                        ItemsScrollRect.FocusBasedOnPosition(new Vector2(1000, 0));
                    }

                    consumeInput = true;
                }
                else if (CurWeaponItem.IsHighlighted && dir.x != 0.0f)
                {
                    if (dir.x < 0.0f)
                    {
                        CurWeaponItem.SetHighlight(false);
                        CurOffhandItem.SetHighlight(true);
                        consumeInput = true;
                    }
                }
                else if (CurOtherItem.IsHighlighted && dir.x != 0.0f)
                {
                    if (dir.x < 0.0f)
                    {
                        CurOtherItem.SetHighlight(false);
                        CurArmorItem.SetHighlight(true);
                        consumeInput = true;
                    }
                }

                break;
            }
        }

        return consumeInput;
    }

    /// <summary>
    /// Empty on purpose: leaving an item keeps the details panel as it was.
    /// </summary>
    public void MouseExit(Item item)
    {

    }

    /// <summary>
    /// Button version of the PrevTab input, with a click sound.
    /// </summary>
    public void OnDetailsTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        GuildManager.Instance.GoToDetailsScreen(this.transform.parent, this.RosterCard.Character, this.Roster,
            this.IsRestrictiveMode, this.MinimalMode);
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Button version of the NextTab input, with a click sound.
    /// </summary>
    public void OnAbilitiesTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        GuildManager.Instance.GoToAbilityScreen(this.transform.parent, this.RosterCard.Character, this.Roster,
            this.IsRestrictiveMode, this.MinimalMode);
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// The panel refreshes only when the repaired item is the one being shown.
    /// </summary>
    public void ItemRepaired(Item item)
    {
        if (this.ItemDetails.ItemGraphic.item == item)
        {
            this.ItemDetails.SetItem(item, this.CurrentCharacter as PlayerBaseClass);
        }
    }
}
