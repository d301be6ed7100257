/*
 * Mission preparation screen that fills guild storage, provisions and quick-shop inventories and
 * shows up to four party portraits. OnEnable and OnDisable pair the drag event subscriptions and
 * the static IsUp flag. While a portrait is being dragged, the portraits stop taking raycasts.
 * ReOrderParty reads the portrait slots back to set the party order.
 */
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionGearSelectScreen : MonoBehaviour {

    /// <summary>
    /// Static, so it reflects whichever instance was enabled or disabled last.
    /// </summary>
    public static bool IsUp = false;
    public Inventory GuildStorage;
    public Inventory MissionProvisions;
    public StoreInventory Store;
    public Button GoBackButton;
    public Button BeginButton;
    public PrepareForDungeonScreen Screen;
    public TextMeshProUGUI LoadoutText;
    public TextMeshProUGUI ShopText;
    public TextMeshProUGUI GuildStorageText;
    public TextMeshProUGUI ProvisionsText;
    public Image PlayerIcon0;
    public Image PlayerIcon1;
    public Image PlayerIcon2;
    public Image PlayerIcon3;

    /// <summary>
    /// Affects every CharacterUiDraggable in the scene, not only this screen's four icons.
    /// </summary>
    public void SetCharacterDraggable(bool isdraggable) {
        foreach (CharacterUiDraggable d in FindObjectsOfType<CharacterUiDraggable>()) {
            d.transform.GetComponent<Image>().raycastTarget = isdraggable;
        }
    }

    public void OnEnable() {
        EventManager.Instance.OnDragStartCharacterPortraitUi += StartDragCharacter;
        EventManager.Instance.OnDragEndCharacterPortraitUi += EndDragCharacter;
        IsUp = true;
    }

    /// <summary>
    /// Turning raycasts off during a drag keeps other portraits from catching the pointer;
    /// EndDragCharacter turns them back on.
    /// </summary>
    private void StartDragCharacter(CharacterUiDraggable item) {
        SetCharacterDraggable(false);
    }

    private void EndDragCharacter() {
        SetCharacterDraggable(true);
    }

    public void OnDisable() {
        EventManager.Instance.OnDragStartCharacterPortraitUi -= StartDragCharacter;
        EventManager.Instance.OnDragEndCharacterPortraitUi -= EndDragCharacter;
        IsUp = false;
    }

    public void ReOrderParty() {
        List<BaseClass> list = new List<BaseClass>();
        // Children are read from Character3 down to Character0, so the object named Character3
        // gives the first entry of the new order.
        for (int i = 3; i >= 0; i--) {
            list.Add(transform.Find("Character" + i).Find("PlayerIcon").GetComponent<CharacterUiDraggable>().Character);
        }
        PartyManager.Instance.SetOrder(list);
    }

    public void InitScreenForShow() {
        GoBackButton.GetComponentInChildren<TextMeshProUGUI>().SetText("REVISE PARTY");
        BeginButton.GetComponentInChildren<TextMeshProUGUI>().SetText("BEGIN MISSION");
        LoadoutText.SetText("LOADOUT");
        ShopText.SetText("QUICK SHOP");
        GuildStorageText.SetText("GUILD STORAGE");
        ProvisionsText.SetText("MISSION PROVISIONS");
        // All three inventories are emptied before refilling, so repeated calls do not duplicate
        // items.
        GuildStorage.RemoveAllFromSlots();
        MissionProvisions.RemoveAllFromSlots();
        Store.RemoveAllFromSlots();
        GuildStorage.openInventory(false);
        IList<Item> list = GuildManager.Instance.GuildInventoryItems;
        for (int i = 0; i < list.Count; i++)
        {
            GuildStorage.addItemToInventory(list[i]);
        }
        MissionProvisions.openInventory(false);
        Store.openInventory(false);
        // Party members map to icons in reverse: party[0] goes to PlayerIcon3 and party[3] to
        // PlayerIcon0. A party of 2 shows icons 3 and 2 and hides 1 and 0. Members beyond the
        // fourth get no icon.
        IList<BaseClass> currentParty = PartyManager.Instance.GetCurrentParty();
        if (currentParty.Count > 0) {
            PlayerIcon3.GetComponent<CharacterUiDraggable>().Character = currentParty[0];
            PlayerIcon3.sprite = currentParty[0].PortraitImage;
            PlayerIcon3.gameObject.SetActive(true);
        } else {
            PlayerIcon3.gameObject.SetActive(false);
        }
        if (currentParty.Count > 1) {
            PlayerIcon2.GetComponent<CharacterUiDraggable>().Character = currentParty[1];
            PlayerIcon2.sprite = currentParty[1].PortraitImage;
            PlayerIcon2.gameObject.SetActive(true);
        } else {
            PlayerIcon2.gameObject.SetActive(false);
        }
        if (currentParty.Count > 2) {
            PlayerIcon1.GetComponent<CharacterUiDraggable>().Character = currentParty[2];
            PlayerIcon1.sprite = currentParty[2].PortraitImage;
            PlayerIcon1.gameObject.SetActive(true);
        } else {
            PlayerIcon1.gameObject.SetActive(false);
        }
        if (currentParty.Count > 3) {
            PlayerIcon0.GetComponent<CharacterUiDraggable>().Character = currentParty[3];
            PlayerIcon0.sprite = currentParty[3].PortraitImage;
            PlayerIcon0.gameObject.SetActive(true);
            // Returning here skips the hide below, which applies only when there are fewer than
            // four members.
            return;
        }
        PlayerIcon0.gameObject.SetActive(false);
    }
}
