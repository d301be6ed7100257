/*
 * Fills a condensed hover panel for one item and can compare it with what a character has
 * equipped. Awake blanks every text and hides the divider, both repair hints, the repair container
 * and the material slots. SetItem then writes colored stat values, repair hints, repair materials,
 * price lines and the description, and ends by forcing a layout rebuild. Update runs every frame
 * afterwards and uses the rebuilt size to keep the panel from running past the bottom of the
 * screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDescriptionCondensedHover : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI DescriptionHeader;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemName;
    [SerializeField]
    protected TextMeshProUGUI EquippedValueText;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemType;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemDescription;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemDetails;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemCost;
    [SerializeField]
    protected InvItemGraphic ItemGraphic;
    [SerializeField]
    protected InvItemGraphic[] RepairMats;
    [SerializeField]
    public GameObject RepairContainer;
    [SerializeField]
    public GameObject RepairScreenPrefab;
    [SerializeField]
    public UiHintObject RepairHint;
    [SerializeField]
    public UiHintObject AltRepairHint;
    [SerializeField]
    protected GameObject Div;

    /// <summary>
    /// Picks the price lines in SetItem: true writes the selling price and gear value, false writes
    /// the buying price and item cost. A change shows only on the next SetItem call.
    /// </summary>
    public bool ShowingSellPrice = true;
    /// <summary>
    /// Set by SetItem to the character passed in, which may be null.
    /// </summary>
    public BaseClass Character;
    /// <summary>
    /// Reads the item held by the panel's item graphic, which SetItem assigns.
    /// </summary>
    public Item GetItem()
    {
        return ItemGraphic.item;
    }

    /// <summary>
    /// Starts the panel empty so nothing from the prefab shows before SetItem; the header is the
    /// only text given real content here.
    /// </summary>
    public void Awake()
    {
        DescriptionHeader.SetText(I2.Loc.ScriptLocalization.tio_GuildStorageDesc);
        EquippedItemName.SetText("");
        EquippedValueText.SetText("");
        EquippedItemType.SetText("");
        EquippedItemDescription.SetText("");
        EquippedItemDetails.SetText("");
        EquippedItemCost.SetText("");
        Div.SetActive(false);
        RepairHint.gameObject.SetActive(false);
        AltRepairHint.gameObject.SetActive(false);
        RepairContainer.SetActive(false);
        for (int i = 0; i < RepairMats.Length; i++)
        {
            RepairMats[i].gameObject.SetActive(false);
        }
    }

    public void Update()
    {
        // Treats the anchored y minus the first child's height as the panel's bottom edge. When
        // that edge reaches -ScreenHeight or lower, y is moved so the edge sits exactly on it.
        // Example: ScreenHeight 1080, height 300 and y -900 give -1200, which is at or below
        // -1080, so y becomes -780.
        RectTransform rectTransform = transform as RectTransform;
        float height = ((transform.GetChild(0).transform as RectTransform).sizeDelta.y);
        if (rectTransform.anchoredPosition.y - height <= -Utility.ScreenHeight)
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -Utility.ScreenHeight + height);
        }
    }

    /// <summary>
    /// For equipment, the headline stat is compared with the same slot on character. Higher is
    /// shown in the better-gear color, lower in red, and an equal stat or no character leaves it
    /// plain. The equipped piece is kept for the details text. recommended appends a starred line
    /// to the description, and repairsWithCoin adds the coin repair hint.
    /// </summary>
    public virtual void SetItem(Item item, PlayerBaseClass character, bool recommended = false, bool repairsWithCoin = false)
    {
        Character = character;
        if (item is Equipment)
        {
            Equipment equipment = (item as Equipment);
            Equipment equippedEquipment = null;

            if (equipment is ArmorEquipment)
            {
                ArmorEquipment armor = (equipment as ArmorEquipment);
                string armorString = Utility.DefIcon + " ";

                // With no character or no equipped armor, the value stays uncolored and nothing is
                // compared.
                if (character != null)
                {
                    Item comp = character.GetEquippedItem(ItemType.Armor);
                    if (comp != null)
                    {
                        ArmorEquipment otherArmor = (comp as ArmorEquipment);
                        if (armor.Def > otherArmor.Def)
                        {
                            armorString += $"<color=#{Utility.BetterGearColor}>{armor.Def.ToString()}</color>";
                        }
                        else if (armor.Def < otherArmor.Def)
                        {
                            armorString += $"<color=#cc0000>{armor.Def.ToString()}</color>";
                        }
                        else
                        {
                            armorString += $"{armor.Def.ToString()}";
                        }

                        equippedEquipment = otherArmor;

                    }
                    else
                    {
                        armorString += $"{armor.Def.ToString()}";
                    }
                }
                else
                {
                    armorString += $"{armor.Def.ToString()}";
                }

                EquippedValueText.SetText(armorString + "    " + Utility.DurabilityIcon + " " + equipment.Durability.DurabilityDisplay);
                EquippedItemType.SetText(equipment.ItemRarityWithColors + " " + armor.GetArmorTypeDisplay());
            }
            else if (equipment is WeaponEquipment)
            {
                WeaponEquipment weapon = (equipment as WeaponEquipment);
                // The plain string is replaced only when the equipped weapon's power differs, so
                // equal power stays uncolored.
                string weaponString = Utility.AttackPwrIcon + " " + weapon.AtkPower.ToString();

                if (character != null)
                {
                    WeaponEquipment otherWeapon = (character.GetEquippedItem(ItemType.Weapon) as WeaponEquipment);
                    if (otherWeapon != null)
                    {
                        if (weapon.AtkPower > otherWeapon.AtkPower)
                        {
                            weaponString = $"{Utility.AttackPwrIcon} <color=#{Utility.BetterGearColor}>{weapon.AtkPower}</color>";
                        }
                        else if (weapon.AtkPower < otherWeapon.AtkPower)
                        {
                            weaponString = $"{Utility.AttackPwrIcon} <color=#cc0000>{weapon.AtkPower}</color>";
                        }

                        equippedEquipment = otherWeapon;
                    }
                }

                EquippedValueText.SetText(weaponString + "    " + Utility.DurabilityIcon + " " + equipment.Durability.DurabilityDisplay);
                EquippedItemType.SetText(equipment.ItemRarityWithColors + " " + weapon.GetWeaponTypeDisplay());
            }
            else if (equipment is OffhandEquipment)
            {
                OffhandEquipment oh = (equipment as OffhandEquipment);
                string offhandString = Utility.DefIcon + " " + oh.Def.ToString();

                if (character != null)
                {
                    OffhandEquipment otherOh = (character.GetEquippedItem(ItemType.OffHand) as OffhandEquipment);
                    if (otherOh != null)
                    {
                        if (oh.Def > otherOh.Def)
                        {
                            offhandString = $"{Utility.DefIcon} <color=#4a9db5>{oh.Def}</color>";
                        }
                        else if (oh.Def < otherOh.Def)
                        {
                            offhandString = $"{Utility.DefIcon} <color=#cc0000>{oh.Def}</color>";
                        }

                        equippedEquipment = otherOh;
                    }
                }
                // Offhand items have no type line, so it is cleared instead of keeping an earlier
                // item's text.
                EquippedItemType.SetText("");
                EquippedValueText.SetText(offhandString + "    " + Utility.DurabilityIcon + " " + equipment.Durability.DurabilityDisplay);
            }

            // Repair hints show only for breakable equipment that has taken durability damage
            // while the world map is the current state.
            if (equipment.Durability.CanBreak && equipment.Durability.DurabilityDmgTracker > 0 && GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
            {
                RepairHint.gameObject.SetActive(true);
                if (repairsWithCoin)
                {
                    AltRepairHint.gameObject.SetActive(true);
                    // The coin hint shows the cost in red when guild gold is below it. With a cost
                    // of 50, 40 gold gives red and 50 gold gives plain text. The container grows
                    // to 125 high to fit this second hint; otherwise it is 88.
                    int cost = equipment.GetCostOfRepair();
                    if (GuildManager.Instance.Gold >= cost)
                    {
                        AltRepairHint.SetHint("Repair With Coin", $"Repair With Coin: {cost}{Utility.CoinAbbrev}", TextAlignment.Left);
                    }
                    else
                    {
                        AltRepairHint.SetHint("Repair With Coin", $"Repair With Coin: <color=red>{cost}{Utility.CoinAbbrev}</color>", TextAlignment.Left);
                    }
                    (RepairContainer.transform as RectTransform).sizeDelta = new Vector2((RepairContainer.transform as RectTransform).sizeDelta.x, 125);
                }
                else
                {
                    (RepairContainer.transform as RectTransform).sizeDelta = new Vector2((RepairContainer.transform as RectTransform).sizeDelta.x, 88);
                }
                RepairHint.SetHint("Repair Item", "Repair", TextAlignment.Left);
            }
            else
            {
                // Hides both hints and resets the height so a previously damaged item's hints
                // don't carry over.
                RepairHint.gameObject.SetActive(false);
                AltRepairHint.gameObject.SetActive(false);
                (RepairContainer.transform as RectTransform).sizeDelta = new Vector2((RepairContainer.transform as RectTransform).sizeDelta.x, 88);
            }

            // Slot 0 gets the item's repair material with RepairMatCount, slot 1 gets scrap with
            // RepairScrapCount, and any further slots are hidden. An empty RepairMat hides every
            // slot.
            if (equipment.RepairMat != "")
            {
                List<string> RepairMatsList = new List<string>();
                RepairMatsList.Add(equipment.RepairMat);
                RepairMatsList.Add("tioScrap");

                // Any exception while filling the slots is swallowed; slots handled before it stay
                // set and later ones keep their previous state.
                try
                {
                    for (int i = 0; i < RepairMats.Length; i++)
                    {
                        if (i < RepairMatsList.Count)
                        {
                            RepairMats[i].gameObject.SetActive(true);
                            Item repairMat = DynamicDataManager.Instance.LootManager.GetCopyOfItem(RepairMatsList[i]);
                            repairMat.itenCount = i == 0 ? equipment.RepairMatCount : equipment.RepairScrapCount;
                            RepairMats[i].AlwaysShowAmount = true;
                            RepairMats[i].SetItem(repairMat);
                            RepairMats[i].HideCost();
                        }
                        else
                        {
                            RepairMats[i].gameObject.SetActive(false);
                        }
                    }
                }
                catch (Exception) { }
            }
            else
            {
                for (int i = 0; i < RepairMats.Length; i++)
                {
                    RepairMats[i].gameObject.SetActive(false);
                }
            }
            EquippedItemName.SetText(equipment.ItemNameWithColors);
            // Details are formatted against the equipped piece found above, or null when there was
            // none.
            EquippedItemDetails.SetText(equipment.GetFormattedDetailsText(equippedEquipment));

            Div.SetActive(true);
            // This runs after the hint setup, so the container is visible whenever the item can
            // break, even with no hints active.
            RepairContainer.SetActive(equipment.Durability.CanBreak);
        }
        else
        {
            // Non-equipment shows only its name, price lines and description; the value and
            // details texts are cleared and the container hidden.
            EquippedItemName.SetText(item.DisplayName);
            EquippedValueText.SetText("");
            EquippedItemDetails.SetText("");
            RepairContainer.SetActive(false);
        }

        ItemGraphic.ShowCostPotentially = false;
        ItemGraphic.SetItem(item);

        string costText = "";
        // Sell mode passes true to GetBaseCost and adds the translated gear value; buy mode passes
        // false and adds the translated item cost with the coin suffix.
        if (ShowingSellPrice)
        {
            costText = "Average Selling Price: " + item.GetBaseCost(true) + " " + Utility.CoinAbbrev + "\n";
            costText += I2.Loc.LocalizationManager.GetTranslation("tio_GearValue", item.GetCostDisplay(true, true));
        }
        else
        {
            costText = "Average Price: " + item.GetBaseCost(false) + " " + Utility.CoinAbbrev + "\n";
            costText += I2.Loc.LocalizationManager.GetTranslation("tio_ItemCost", (item.GetCost(false, true) + " " + Utility.CoinAbbrev));
        }
        EquippedItemCost.SetText(costText);
        if (recommended)
        {
            EquippedItemDescription.SetText(item.itemDesc + "\n\n" + Utility.StarIcon + "Recommended");
        }
        else
        {
            EquippedItemDescription.SetText(item.itemDesc);
        }
        // Rebuilds the layout at once so the new text's size is in place before Update reads the
        // first child's height.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
