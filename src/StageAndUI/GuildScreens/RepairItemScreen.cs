/*
 * Lets the player restore an equipment piece's durability, either for gold when opened from a
 * merchant or by spending repair materials and scrap from the guild inventory. SetItem stores the
 * item and fills the header. UpdateMatReqs then works on a copy of the equipment and two
 * placeholder stacks whose counts show what will be left after the repair, and the two selectors'
 * callbacks keep those counts, the previewed durability and each other's option lists in step.
 * OnApply writes the copy's damage and the spent items back to the real objects and destroys the
 * screen.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RepairItemScreen : InputHandlerBase
{
    [SerializeField] protected TextMeshProUGUI EquippedItemName;
    [SerializeField] protected TextMeshProUGUI EquippedDurability;
    [SerializeField] protected TextMeshProUGUI EquippedItemType;
    [SerializeField] protected TextMeshProUGUI RepairCost;
    [SerializeField] protected TextSelector MatSelector;
    [SerializeField] protected TextSelector ScrapSelector;
    [SerializeField] protected InvItemGraphic ItemGraphic;
    [SerializeField] protected Button RepairButton;
    [SerializeField] protected InvItemGraphic RepairMat;
    [SerializeField] protected InvItemGraphic ScrapItem;
    [SerializeField] protected Equipment EquipmentItem;
    /// <summary>
    /// Preview copy whose damage tracker is rewritten as the selectors move; the real item is
    /// changed only in OnApply.
    /// </summary>
    [SerializeField] protected Equipment EquipmentItemCopyToEdit;
    public IEquipmentItemSelectable Screen;


    private Item PlaceholderMatItem;
    private Item PlaceholderScrapItem;
    private int StartingAmountMatCount;
    private int StartingAmountScrapCount;
    private float refillPerMat;
    /// <summary>
    /// Durability restored by each unit of material or scrap, computed in UpdateMatReqs.
    /// </summary>
    private float refillPerScrap;
    /// <summary>
    /// Damage on the real item when the screen was filled; every preview is measured from this
    /// value.
    /// </summary>
    private float StartingDurabilityDmg;
    public bool IsFromMerchant;

    public void Awake()
    {
        // Nothing can be repaired until a selection, or an affordable merchant cost, enables the
        // button.
        RepairButton.interactable = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);

    }

    public virtual void SetItem(Item item, bool isFromMerchant = false)
    {
        IsFromMerchant = isFromMerchant;
        // Only equipment has durability, so any other item just shows its name with blank
        // durability and type fields. A null item clears the graphic and the labels.
        if (item != null && item is Equipment)
        {
            EquipmentItem = item as Equipment;
            if (EquipmentItem is ArmorEquipment)
            {
                ArmorEquipment Armor = EquipmentItem as ArmorEquipment;
                EquippedItemType.SetText(EquipmentItem.ItemRarityWithColors + " " + Armor.GetArmorTypeDisplay());
            }
            else if (EquipmentItem is WeaponEquipment)
            {
                WeaponEquipment weapon = EquipmentItem as WeaponEquipment;
                EquippedItemType.SetText(EquipmentItem.ItemRarityWithColors + " " + weapon.GetWeaponTypeDisplay());
            }
            else if (EquipmentItem is OffhandEquipment)
            {
                EquippedItemType.SetText("");
            }

            EquippedItemName.SetText(EquipmentItem.ItemNameWithColors);
            EquippedDurability.SetText("<sprite name=\"durabilityIcon\">  " + EquipmentItem.Durability.DurabilityDisplay);

            UpdateMatReqs();
        }
        else
        {
            if (item != null)
            {
                EquippedItemName.SetText(item.DisplayName);
            }
            
            EquippedDurability.SetText("");
            EquippedItemType.SetText("");
        }

        if (item != null)
        {
            ItemGraphic.SetItem(item);
        }
        else
        {
            ItemGraphic.SetItem(null);
            EquippedItemName.SetText("");
            EquippedItemType.SetText("");
        }
    }

    private void UpdateMatReqs()
    {
        // The item is copied so that selector changes never touch the real durability before
        // Apply; the damage tracker is copied across explicitly.
        EquipmentItemCopyToEdit = EquipmentItem.getCopy() as Equipment;
        EquipmentItemCopyToEdit.Durability.DurabilityDmgTracker = EquipmentItem.Durability.DurabilityDmgTracker;
        StartingDurabilityDmg = EquipmentItem.Durability.DurabilityDmgTracker;

        // Merchant repairs ignore materials: both selectors are hidden, and the button is enabled
        // only when the guild's gold covers the full repair cost.
        if (IsFromMerchant)
        {
            MatSelector.gameObject.SetActive(false);
            ScrapSelector.gameObject.SetActive(false);
            RepairCost.gameObject.SetActive(true);
            int cost = EquipmentItem.GetCostOfRepair();
            if (GuildManager.Instance.Gold >= cost)
            {
                RepairCost.SetText("Repair Cost: " +Utility.CoinAbbrev + +  cost);
                RepairButton.interactable = true;
            }
            else 
            {
                RepairCost.SetText("Repair Cost: " + "<color=red>" + Utility.CoinAbbrev + cost + "</color>");
                RepairButton.interactable = false;
            }
            return;
        }
          
        Item repairMat = GuildManager.Instance.GetItemFromGuildInventory(EquipmentItem.RepairMat);
        bool isMat = true;
        // When the guild holds none of the material, a catalogue copy with count zero is shown
        // instead, so the slot still displays while its selector stays disabled.
        if (repairMat == null)
        {
            isMat = false;
            repairMat = DynamicDataManager.Instance.LootManager.GetCopyOfItem(EquipmentItem.RepairMat);
            repairMat.itenCount = 0;
        }
        Item scrapItem = GuildManager.Instance.GetItemFromGuildInventory("tioScrap");
        bool isScrap = true;
        if (scrapItem == null)
        {
            isScrap = false;
            scrapItem = DynamicDataManager.Instance.LootManager.GetCopyOfItem("tioScrap");
            scrapItem.itenCount = 0;
        }

        // The placeholders are copies, so lowering their counts for the preview leaves the
        // inventory stacks as they are until OnApply.
        PlaceholderMatItem = repairMat.getCopy();
        PlaceholderScrapItem = scrapItem.getCopy();

        RepairMat.AlwaysShowAmount = isMat;
        ScrapItem.AlwaysShowAmount = isScrap;

        MatSelector.SetEnabled(isMat && PlaceholderMatItem.itenCount > 0);
        ScrapSelector.SetEnabled(isScrap && PlaceholderScrapItem.itenCount > 0);

        RepairMat.HideCost();
        ScrapItem.HideCost();

        float repairMatNeeded = EquipmentItem.RepairMatCount;
        float repairScrapNeeded = EquipmentItem.RepairScrapCount;
        float durabilityLost = EquipmentItem.Durability.Durability;

        // Each unit restores the item's Durability divided by the units the item calls for,
        // rounded up: Durability 100 with RepairMatCount 3 gives 34 per material. A requirement of
        // zero gives zero.
        refillPerMat = repairMatNeeded == 0 ? 0 : Mathf.Ceil(durabilityLost / repairMatNeeded);
        refillPerScrap = repairScrapNeeded == 0 ? 0 : Mathf.Ceil(durabilityLost / repairScrapNeeded);

        // Owned counts before any selection. A selector index of n means n units are used, leaving
        // the starting count minus n.
        StartingAmountMatCount = PlaceholderMatItem.itenCount;
        StartingAmountScrapCount = PlaceholderScrapItem.itenCount;

        UpdateToggles(false);
        UpdateToggles(true);

        // Owned materials are preselected, and the change handler then recomputes the preview and
        // the scrap needed for whatever damage is left.
        if (isMat)
        {
            MatSelector.SetIndex(PlaceholderMatItem.itenCount);
            OnModifyMatAmount(MatSelector.GetIndex());
        }

        if (isScrap)
        {
            ScrapSelector.SetIndex(ScrapSelector.TextList.Count);
            OnModifyScrapAmount(ScrapSelector.TextList.Count - 1);
        }

        RepairMat.SetAsEnabledState(isMat);
        ScrapItem.SetAsEnabledState(isScrap);
        RepairMat.SetItem(PlaceholderMatItem);
        ScrapItem.SetItem(PlaceholderScrapItem);
    }

    /// <summary>
    /// Runs when the material selector moves. The index is the number of materials used, and the
    /// placeholder keeps the remaining count, clamped at zero; durability and the scrap list are
    /// then refreshed.
    /// </summary>
    private void OnModifyMatAmount(int index)
    {
        int count = StartingAmountMatCount - index;
        if (count > 0)
        {
            PlaceholderMatItem.itenCount = StartingAmountMatCount - index;
        }
        else 
        {
            PlaceholderMatItem.itenCount = 0;
        }

        RepairMat.SetItem(PlaceholderMatItem);
        UpdateDurabilityDisplay();

        UpdateToggles(true);
        // When materials leave no damage on the copy, scrap is planned again for what the
        // materials did not cover. For example, starting damage 60 with two materials at 25
        // restores 50 and leaves 10; at 20 per scrap that needs 1 scrap, which becomes the scrap
        // selector's index.
        if (EquipmentItemCopyToEdit.Durability.DurabilityDmgTracker == 0)
        {
            int dur = (int)Mathf.Ceil(MatSelector.GetIndex() * refillPerMat);
            float leftOver = StartingDurabilityDmg - dur;
            int scrapNeeded = (int)Mathf.Max(0, Mathf.Ceil(leftOver / refillPerScrap));
            if (StartingAmountScrapCount - scrapNeeded > 0)
            {
                PlaceholderScrapItem.itenCount = StartingAmountScrapCount - scrapNeeded;
            }
            else
            {
                PlaceholderScrapItem.itenCount = 0;
            }
            ScrapItem.SetItem(PlaceholderScrapItem);
            UpdateToggles(true, scrapNeeded);
        }
        
    }

    /// <summary>
    /// Runs when the scrap selector moves and mirrors the material handler, then rebuilds the
    /// material list so its range reflects the damage that scrap now covers.
    /// </summary>
    private void OnModifyScrapAmount(int index)
    {
        int count = StartingAmountScrapCount - index;
        if (count > 0)
        {
            PlaceholderScrapItem.itenCount = StartingAmountScrapCount - index;
        }
        else
        {
            PlaceholderScrapItem.itenCount = 0;
        }

        ScrapItem.SetItem(PlaceholderScrapItem);

        UpdateDurabilityDisplay();

        UpdateToggles(false);
    }

    /// <summary>
    /// Previews the repair from both selector indexes. Starting damage 60 with two materials at 25
    /// and one scrap at 20 gives 60 - 50 - 20, clamped to 0 remaining damage. The button is enabled
    /// once either selector restores anything.
    /// </summary>
    private void UpdateDurabilityDisplay()
    {
        int matdur = (int)Mathf.Ceil(MatSelector.GetIndex() * refillPerMat);
        int scrapdur = (int)Mathf.Ceil(ScrapSelector.GetIndex() * refillPerScrap);
        EquipmentItemCopyToEdit.Durability.DurabilityDmgTracker = Mathf.Max(0, StartingDurabilityDmg - matdur - scrapdur);
        EquippedDurability.SetText("<sprite name=\"durabilityIcon\">  " +
            (int)(EquipmentItemCopyToEdit.Durability.Durability - StartingDurabilityDmg) + " " + Utility.MultiArrowsIcon + " " + EquipmentItemCopyToEdit.Durability.DurabilityDisplay);
        RepairButton.interactable = matdur > 0 || scrapdur > 0;
    }

    /// <summary>
    /// Set to false while a list is being rebuilt, so any nested UpdateToggles call made during the
    /// rebuild, such as one from the change handlers passed to the selectors, does nothing.
    /// </summary>
    private bool _updateToggles = true;
    private void UpdateToggles(bool updateScrap, int overrideIndex = -1)
    {
        if (_updateToggles)
        {
            _updateToggles = false;

            // Damage still left on the preview copy, so each list offers only enough units to
            // clear what the current selection does not.
            float amountLost = EquipmentItemCopyToEdit.Durability.Durability - EquipmentItemCopyToEdit.Durability.CurrentDurability;

            if (!updateScrap)
            {
                float matMod = amountLost == 0 ? 0 : Mathf.Ceil(amountLost / refillPerMat);

                List<string> matList = new List<string>();
                int curIndex = MatSelector.GetIndex();

                // Options run from 0 up to the smaller of two values: units needed plus the
                // current index, and units still held plus the current index. For example, 50
                // damage left at 25 per unit needs 2 units; at index 1 the maximum is 3, and with
                // 1 unit left the list is 0/3, 1/3, 2/3.
                int maxNumList = (int)matMod + curIndex;
                int numList = Mathf.Min(maxNumList, PlaceholderMatItem.itenCount + curIndex);

                for (int i = 0; i < numList + 1; i++)
                {
                    matList.Add(i + "/" + maxNumList + " " + PlaceholderMatItem.DisplayName);
                }
                MatSelector.Wrap = false;
                MatSelector.SetTextList(matList, OnModifyMatAmount, OnModifyMatAmount);
                MatSelector.SetIndex(curIndex);

                int index = MatSelector.GetIndex();
                if (StartingAmountMatCount - index > 0)
                {
                    PlaceholderMatItem.itenCount = StartingAmountMatCount - index;
                }
                else
                {
                    PlaceholderMatItem.itenCount = 0;
                }
                RepairMat.SetItem(PlaceholderMatItem);

                EquippedDurability.SetText("<sprite name=\"durabilityIcon\">  " +
                    (int)(EquipmentItemCopyToEdit.Durability.Durability - StartingDurabilityDmg) + " " + Utility.MultiArrowsIcon + " " + EquipmentItemCopyToEdit.Durability.DurabilityDisplay);
            }
            else
            {
                float scrapMod = amountLost == 0 ? 0 : Mathf.Ceil(amountLost / refillPerScrap);

                List<string> scrapList = new List<string>();
                // overrideIndex lets the material handler place the scrap selector at the scrap
                // count it just worked out, instead of at the selector's current index.
                int curIndex = overrideIndex == -1 ? ScrapSelector.GetIndex() : overrideIndex;

                int maxNumList = (int)scrapMod + curIndex;
                int numList = Mathf.Min(maxNumList, PlaceholderScrapItem.itenCount + curIndex);

                for (int i = 0; i < numList + 1; i++)
                {
                    scrapList.Add(i + "/" + maxNumList + " " + PlaceholderScrapItem.DisplayName);
                }
                ScrapSelector.Wrap = false;
                ScrapSelector.SetTextList(scrapList, OnModifyScrapAmount, OnModifyScrapAmount);
                ScrapSelector.SetIndex(curIndex);

                int index = ScrapSelector.GetIndex();
                if (StartingAmountScrapCount - index > 0)
                {
                    PlaceholderScrapItem.itenCount = StartingAmountScrapCount - index;
                }
                else
                {
                    PlaceholderScrapItem.itenCount = 0;
                }
                ScrapItem.SetItem(PlaceholderScrapItem);

                EquippedDurability.SetText("<sprite name=\"durabilityIcon\">  " +
                    (int)(EquipmentItemCopyToEdit.Durability.Durability - StartingDurabilityDmg) + " " + Utility.MultiArrowsIcon + " " + EquipmentItemCopyToEdit.Durability.DurabilityDisplay);
            }

            _updateToggles = true;
        }
    }

    public void OnClose()
    {
        Destroy(this.gameObject);
    }
    public void OnApply()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.RepairItem);

        // Merchant repairs charge the full cost and clear all damage. Otherwise the guild loses
        // the difference between each owned stack and its placeholder, one item per removal, and
        // the real item takes the preview's damage.
        if (IsFromMerchant)
        {
            GuildManager.Instance.ModifyGold(-EquipmentItem.GetCostOfRepair(), GuildManager.GoldOriginType.Repair);
            EquipmentItem.Durability.DurabilityDmgTracker = 0;
        }
        else
        {
            Item mat = GuildManager.Instance.GetItemFromGuildInventory(PlaceholderMatItem.uniqueID);
            if (mat != null)
            {
                int delta = mat.itenCount - PlaceholderMatItem.itenCount;
                for (int x = 0; x < delta; x++)
                {
                    GuildManager.Instance.RemoveItemFromGuildInventory(mat.uniqueID);
                }
            }

            Item scrap = GuildManager.Instance.GetItemFromGuildInventory(PlaceholderScrapItem.uniqueID);
            if (scrap != null)
            {
                int delta = scrap.itenCount - PlaceholderScrapItem.itenCount;
                for (int x = 0; x < delta; x++)
                {
                    GuildManager.Instance.RemoveItemFromGuildInventory(scrap.uniqueID);
                }
            }

            EquipmentItem.Durability.DurabilityDmgTracker = EquipmentItemCopyToEdit.Durability.DurabilityDmgTracker;
        }
        if (Screen != null)
        {
            Screen.ItemRepaired(EquipmentItem);
        }
        OnClose();
    }
}
