// Stand-in for Inventory Master's Inventory, as the game uses it: a grid of slots (the children of SlotContainer), each
// holding at most one item object (prefabItem, with an ItemOnObject); adding an item of a kind already held in a slot
// stacks it there (itenCount). It holds the game's own Item, so Assembly-CSharp.csproj builds it with the game's scripts.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public GameObject SlotContainer;
    [SerializeField]
    private GameObject prefabItem;
    public List<Item> ItemsInInventory = new List<Item>();

    private void Start()
    {
        getPrefabs();
        updateItemList();
    }

    // Loads the prefabs the inventory instantiates; subclasses load theirs, then call this.
    public virtual void getPrefabs()
    {
        if (prefabItem == null) Debug.LogWarning(name + ": inventory has no item prefab");
    }

    // Shows the inventory; with toggle, shows or hides it by turns.
    public void openInventory(bool toggle)
    {
        getPrefabs();
        gameObject.SetActive(!toggle || !gameObject.activeSelf);
        UpdateInventoryItems();
    }

    public void addItemToInventory(Item item)
    {
        addItemToInventory(item, -1, false, true);
    }

    public virtual void addItemToInventory(Item item, int slotToAddTo, bool overrideSlot, bool stackable)
    {
        int slot = slotToAddTo;
        if (slot == -1 && !overrideSlot)
        {
            for (int i = 0; i < SlotContainer.transform.childCount; i++)
            {
                if (SlotContainer.transform.GetChild(i).childCount == 0) { slot = i; break; }
            }
        }
        if (slot < 0 || slot >= SlotContainer.transform.childCount)
        {
            Debug.LogWarning(name + ": no free slot for " + item.itemName);
            return;
        }

        Transform slotTransform = SlotContainer.transform.GetChild(slot);
        if (slotTransform.childCount == 0)
        {
            GameObject itemObject = Instantiate(prefabItem);
            itemObject.GetComponent<ItemOnObject>().item = item;
            itemObject.transform.SetParent(slotTransform, false);
            itemObject.transform.localPosition = Vector3.zero;
        }
        else if (stackable)
        {
            slotTransform.GetChild(0).GetComponent<ItemOnObject>().item.itenCount++;
        }

        stackableSettings();
        updateItemList();
    }

    // The slot holding an item of the same kind (to stack onto), or -1.
    public int getPositionOfItem(Item item)
    {
        for (int i = 0; i < SlotContainer.transform.childCount; i++)
        {
            Transform slot = SlotContainer.transform.GetChild(i);
            if (slot.childCount == 0) continue;
            ItemOnObject held = slot.GetChild(0).GetComponent<ItemOnObject>();
            if (held != null && held.item != null && held.item.itemName == item.itemName) return i;
        }
        return -1;
    }

    // Shows each item object's stack count (empty for a single item).
    public void stackableSettings()
    {
        foreach (ItemOnObject held in HeldItems())
        {
            TextMeshProUGUI count = held.GetComponentInChildren<TextMeshProUGUI>();
            if (count != null) count.SetText(held.item.itenCount > 1 ? held.item.itenCount.ToString() : "");
        }
    }

    public void updateItemList()
    {
        ItemsInInventory.Clear();
        foreach (ItemOnObject held in HeldItems()) ItemsInInventory.Add(held.item);
    }

    public void RemoveAllFromSlots()
    {
        foreach (ItemOnObject held in HeldItems())
        {
            held.transform.SetParent(null, false);
            Destroy(held.gameObject);
        }
        ItemsInInventory.Clear();
    }

    // Refreshes the stack counts and the item list.
    public void UpdateInventoryItems()
    {
        stackableSettings();
        updateItemList();
    }

    // Removes the item's object from its slot.
    public void deleteItemFromInventoryWithGameObject(Item item)
    {
        foreach (ItemOnObject held in HeldItems())
        {
            if (held.item != item) continue;
            held.transform.SetParent(null, false);
            Destroy(held.gameObject);
        }
        updateItemList();
    }

    public void ReloadInventoryScreen()
    {
        UpdateInventoryItems();
    }

    private List<ItemOnObject> HeldItems()
    {
        var held = new List<ItemOnObject>();
        if (SlotContainer == null) return held;
        for (int i = 0; i < SlotContainer.transform.childCount; i++)
        {
            Transform slot = SlotContainer.transform.GetChild(i);
            if (slot.childCount > 0 && slot.GetChild(0).GetComponent<ItemOnObject>() is ItemOnObject item && item.item != null) held.Add(item);
        }
        return held;
    }
}
