/*
 * Fills a details panel for one item and compares equipment stats with what a character has
 * equipped. Awake blanks every text and hides both stat icons, the repair button, the repair
 * container and the material slots. SetItem resets the icons and shows either the attack or the
 * defense icon beside a colored stat number. It also fills rarity, durability, details, repair
 * materials, cost and description. A null item is accepted and clears the whole panel, passing
 * null to the item graphic.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDescriptionDetailsComponent : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI DescriptionHeader;
    [SerializeField]
    protected TextMeshProUGUI EquippedItemName;
    [SerializeField]
    protected TextMeshProUGUI EquippedRarityTier;
    [SerializeField]
    protected TextMeshProUGUI EquippedDurability;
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
    public InvItemGraphic ItemGraphic;
    [SerializeField]
    protected GameObject ItemIconDef;
    [SerializeField]
    protected GameObject ItemIconAtk;
    [SerializeField]
    protected InvItemGraphic[] RepairMats;
    [SerializeField]
    public GameObject RepairButton;
    [SerializeField]
    public GameObject RepairContainer;

    private PlayerBaseClass Character;

    /// <summary>
    /// Leaves the panel empty until the first SetItem; only the header gets real text.
    /// </summary>
    public void Awake()
    {
        DescriptionHeader.SetText(I2.Loc.ScriptLocalization.tio_GuildStorageDesc);
        ItemIconAtk.SetActive(false);
        ItemIconDef.SetActive(false);
        EquippedItemName.SetText("");
        EquippedRarityTier.SetText("");
        EquippedDurability.SetText("");
        EquippedValueText.SetText("");
        EquippedItemType.SetText("");
        EquippedItemDescription.SetText("");
        EquippedItemDetails.SetText("");
        EquippedItemCost.SetText("");
        RepairButton.SetActive(false);
        RepairContainer.SetActive(false);
        for (int i = 0; i < RepairMats.Length; i++)
        {
            RepairMats[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both icons are hidden first, so only the branch matching the item type turns one back on. A
    /// higher stat than the equipped piece gets the better-gear color, a lower one red, and an
    /// equal one stays plain.
    /// </summary>
    public virtual void SetItem(Item item, PlayerBaseClass character)
    {
        ItemIconAtk.SetActive(false);
        ItemIconDef.SetActive(false);
        Character = character;

        // Stays null unless an equipped piece in the same slot is found; the details text is
        // compared against it.
        Equipment equippedEquipment = null;

        if (item != null && item is Equipment)
        {
            Equipment equipment = (item as Equipment);
            if (equipment is ArmorEquipment)
            {
                ArmorEquipment armor = (equipment as ArmorEquipment);
                // A bare number, since the defense icon object shown beside it carries the symbol;
                // coloring wraps this string.
                string armorString = armor.Def.ToString();
                
                if (character != null)
                {
                    Item comp = character.GetEquippedItem(ItemType.Armor);
                    if (comp != null)
                    {
                        ArmorEquipment otherArmor = (comp as ArmorEquipment);
                        if (armor.Def > otherArmor.Def)
                        {
                            armorString = $"<color=#{Utility.BetterGearColor}>{armorString}</color>";
                        }
                        else if (armor.Def < otherArmor.Def)
                        {
                            armorString = $"<color=#cc0000>{armorString}</color>";
                        }

                        equippedEquipment = otherArmor;

                    }
                }
                ItemIconDef.SetActive(true);
                EquippedValueText.SetText(armorString);
                EquippedItemType.SetText(equipment.ItemRarityWithColors + " " + armor.GetArmorTypeDisplay());
            }
            else if (equipment is WeaponEquipment)
            {
                WeaponEquipment weapon = (equipment as WeaponEquipment);
                string weaponString = weapon.AtkPower.ToString();

                if (character != null)
                {
                    WeaponEquipment otherWeapon = (character.GetEquippedItem(ItemType.Weapon) as WeaponEquipment);
                    if (otherWeapon != null)
                    {
                        if (weapon.AtkPower > otherWeapon.AtkPower)
                        {
                            weaponString = $"<color=#{Utility.BetterGearColor}>{weaponString}</color>";
                        }
                        else if (weapon.AtkPower < otherWeapon.AtkPower)
                        {
                            weaponString = $"<color=#cc0000>{weaponString}</color>";
                        }

                        equippedEquipment = otherWeapon;
                    }
                }

                ItemIconAtk.SetActive(true);

                EquippedValueText.SetText(weaponString);
                EquippedItemType.SetText(equipment.ItemRarityWithColors + " " + weapon.GetWeaponTypeDisplay());
            }
            else if (equipment is OffhandEquipment)
            {
                // Offhand items use the defense icon and get no type line.
                ItemIconDef.SetActive(true);
                OffhandEquipment oh = (equipment as OffhandEquipment);
                string offhandString = oh.Def.ToString();

                if (character != null)
                {
                    OffhandEquipment otherOh = (character.GetEquippedItem(ItemType.OffHand) as OffhandEquipment);

                    if (otherOh != null)
                    {
                        if (oh.Def > otherOh.Def)
                        {
                            offhandString = $"<color=#{Utility.BetterGearColor}>{offhandString}</color>";
                        }
                        else if (oh.Def < otherOh.Def)
                        {
                            offhandString = $"<color=#cc0000>{offhandString}</color>";
                        }

                        equippedEquipment = otherOh;
                    }
                }
                EquippedItemType.SetText("");
                EquippedValueText.SetText(offhandString);
            }

            // Slot 0 gets the item's repair material with RepairMatCount, slot 1 gets scrap with
            // RepairScrapCount, and extra slots are hidden; an empty RepairMat hides them all.
            if (equipment.RepairMat != "")
            {
                List<string> RepairMatsList = new List<string>();
                RepairMatsList.Add(equipment.RepairMat);
                RepairMatsList.Add("tioScrap");

                // Exceptions are swallowed, leaving earlier slots set and later ones unchanged.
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
            EquippedRarityTier.SetText(equipment.ItemRarityWithColors.ToString());
            // Uses a TextMeshPro sprite tag named durabilityIcon ahead of the durability display.
            EquippedDurability.SetText("<sprite name=\"durabilityIcon\">  " + equipment.Durability.DurabilityDisplay);
            EquippedItemDetails.SetText(equipment.GetFormattedDetailsText(equippedEquipment));
            // The button needs breakable equipment and any world state other than the world map.
            // The container needs only breakability, so it can show without the button.
            RepairButton.SetActive(equipment.Durability.CanBreak && GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP);
            RepairContainer.SetActive(equipment.Durability.CanBreak);
        }
        else
        {
            // Non-equipment and null both clear every stat field and hide the icons and repair UI.
            // The name is set only for a real item; a null item's name is cleared further down.
            if (item != null) { 
                EquippedItemName.SetText(item.DisplayName);
            }
            EquippedValueText.SetText("");
            EquippedRarityTier.SetText("");
            EquippedDurability.SetText("");
            EquippedItemDetails.SetText("");
            EquippedItemType.SetText("");
            ItemIconAtk.SetActive(false);
            ItemIconDef.SetActive(false);
            RepairButton.SetActive(false);
            RepairContainer.SetActive(false);
        }

        // Cost and description are filled for any non-null item after the equipment branch; the
        // cost uses the translated gear value.
        if (item != null)
        {
            ItemGraphic.SetItem(item);
            EquippedItemCost.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_GearValue", item.GetCostDisplay(true, true)));
            EquippedItemDescription.SetText(item.itemDesc);
        }
        else
        {
            // Clears the graphic and every remaining text so nothing from an earlier item stays
            // visible.
            ItemGraphic.SetItem(null);
            EquippedItemName.SetText("");
            EquippedItemCost.SetText("");
            EquippedItemType.SetText("");
            EquippedItemDescription.SetText("");
        }
    }
}
