/*
 * Fills an item tooltip from an Item. The item's runtime type decides whether a defence line, an
 * attack line or no stat line is shown. The background is then sized to fit the details text, and
 * each frame the tooltip follows the mouse.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class ItemTooltip : MonoBehaviour
{
    [SerializeField]
    private GameObject IconDef, IconAtk, IconOther;
    [SerializeField]
    private TextMeshProUGUI ItemName;
    [SerializeField]
    private TextMeshProUGUI ItemType;
    [SerializeField]
    private TextMeshProUGUI ItemValue;
    [SerializeField]
    private TextMeshProUGUI ItemDurability;
    [SerializeField]
    private TextMeshProUGUI ItemDetails;

    [SerializeField]
    private RectTransform RT;

    public void SetItem(Item item)
    {
        ItemName.SetText(item.DisplayName);

        IconDef.SetActive(false);
        IconAtk.SetActive(false);
        IconOther.SetActive(false);
        // This is set to -44 when there is no type or value line. The details text then moves up
        // 44 units and the background shrinks by 44.
        int adjustment = 0;
        if (item is ArmorEquipment)
        {
            ArmorEquipment armor = item as ArmorEquipment;
            ItemType.SetText(armor.GetArmorTypeDisplay());
            ItemValue.SetText(armor.Def + "%");
            IconDef.SetActive(true);
        }
        else if (item is WeaponEquipment)
        {
            WeaponEquipment weapon = item as WeaponEquipment;
            ItemType.SetText(weapon.GetWeaponTypeDisplay());
            ItemValue.SetText(weapon.AtkPower + "");
            IconAtk.SetActive(true);
        }
        else
        {
            ItemValue.SetText("");
            ItemType.SetText("");
            adjustment = -44;
        }

        // Equipment shows its durability and formatted details; any other item shows only its
        // description.
        if (item is Equipment)
        {
            var eq = item as Equipment;
            ItemDurability.SetText(eq.Durability.DurabilityDisplay);

            ItemDetails.SetText(eq.GetFormattedDetailsText());
        }
        else
        {
            ItemDurability.SetText("");
            ItemDetails.SetText(item.itemDesc);
        }

        RectTransform backgroundTransform = GetComponent<RectTransform>();
        ItemDetails.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -adjustment);
        // The height is 110 plus the details' preferred height plus 5 plus the adjustment, at a
        // fixed width of 300. For example, details 60 high give 175 for armor and 131 for a plain
        // item.
        backgroundTransform.sizeDelta = new Vector2(300, 110 + ItemDetails.preferredHeight + 5f + adjustment);
    }

    public void AddRecommendedTag()
    {
        ItemDetails.SetText(ItemDetails.text + "\n\n" + Utility.StarIcon + "Recommended!");
    }

    public void Update()
    {
        // Keeps the tooltip above the cursor by its own height plus 40 units.
        RT.transform.position = Mouse.current.position.ReadValue() + new Vector2(0.0f, RT.sizeDelta.y + 40f) ;
    }
}
