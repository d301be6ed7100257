/*
 * Shows one roster character for market comparison: a portrait with a name tooltip, the class
 * icon, and the items equipped in the armor, weapon, offhand and accessory slots. Each slot is
 * flagged as being on the merchant screen. The pointer handlers only pass the events on to
 * GridListItem.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RosterMarketCompareListItem : GridListItem
{
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private InvItemGraphic Armor;
    [SerializeField] private InvItemGraphic Weapon;
    [SerializeField] private InvItemGraphic Offhand;
    [SerializeField] private InvItemGraphic Other;
    [SerializeField] private TextMeshProUGUI ClassIcon;

    public BaseClass Character { get; private set; }


    public void SetCharacter(BaseClass character)
    {
        Character = character;
        ClassIcon.SetText(Character.ClassIcon);
        Portrait.SetCharacter(character);
        Portrait.GetComponent<UiElementWithTooltip>().SetTooltip(Character.CharacterInfo.FirstLastName);
        Armor.SetItem(character.GetEquippedItem(ItemType.Armor));
        Weapon.SetItem(character.GetEquippedItem(ItemType.Weapon));
        Offhand.SetItem(character.GetEquippedItem(ItemType.OffHand));
        Other.SetItem(character.GetEquippedItem(ItemType.Accessory));

        // Each slot graphic is marked as shown on the merchant screen after its item has been
        // assigned to it.
        Armor.IsOnMerchantScreen = true;
        Weapon.IsOnMerchantScreen = true;
        Offhand.IsOnMerchantScreen = true;
        Other.IsOnMerchantScreen = true;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }
}
