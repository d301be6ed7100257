/*
 * Holds the store's stock as a slot grid and carries out purchases. PurchaseItem places the object
 * returned by item.getCopy() in the linked player inventory, stacking it at the position
 * getPositionOfItem reports or else placing it anew. It then always adds that object to the guild
 * inventory and deducts its cost from guild gold. addItemToInventory fills the grid with StoreItem
 * prefab objects.
 */
using Data.Core;
using UnityEngine;

public class StoreInventory : Inventory
{
    [SerializeField]
    public Inventory PlayersInventory;
    
    [SerializeField]
    private GameObject prefabStoreItem;
    
    public void PurchaseItem(Item item)
    {
	    var itemPurchased = item.getCopy();
	    if(PlayersInventory != null)
	    {
		    int position = PlayersInventory.getPositionOfItem(itemPurchased);
		    if (position != -1) PlayersInventory.addItemToInventory(itemPurchased, position, false, true);
		    else PlayersInventory.addItemToInventory(itemPurchased);
	    }
	    
	    GuildManager.Instance.AddItemToGuildInventory(itemPurchased);
	    // Gold is lowered by the negated cost of the purchased object and logged as an item
	    // purchase.
	    GuildManager.Instance.ModifyGold(-itemPurchased.GetCost(false,true), GuildManager.GoldOriginType.ItemsPurchased);
    }

	public override void getPrefabs()
    {
	    // The prefab is loaded by path only when none was assigned in the inspector.
	    if (prefabStoreItem == null)
		    prefabStoreItem =
			    Loader.Instance.LoadAsset("Prefabs/UI/Inventory/StoreItem.prefab");

	    base.getPrefabs();
    }
	
    public override void addItemToInventory(Item item, int slotToAddTo, bool overrideSlot, bool stackable)
    {
        var seekToAddTo = slotToAddTo;

        //find an empty slot for the item
        if (seekToAddTo == -1 && !overrideSlot)
        {
            for (var i = 0; i < SlotContainer.transform.childCount; i++)
            {
                if (SlotContainer.transform.GetChild(i).childCount == 0)
                {
                    seekToAddTo = i;
                    break;
                }
            }
            if (seekToAddTo == -1) return;
        }

        // An empty slot gets a new StoreItem object showing the item's icon. An occupied slot only
        // has its existing item's count raised by one, e.g. 2 to 3, and the passed item object is
        // not kept.
        if (SlotContainer.transform.GetChild(seekToAddTo).childCount == 0)
        {
            var theItemGameObject = Instantiate(prefabStoreItem);
            theItemGameObject.GetComponent<ItemOnObject>().item = item;
            theItemGameObject.transform.SetParent(SlotContainer.transform.GetChild(seekToAddTo), false);
            theItemGameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
            //get the art assigned.
            theItemGameObject.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite =
                theItemGameObject.GetComponent<ItemOnObject>().item.itemIcon.Art;
        }
        else
        {
            SlotContainer.transform.GetChild(seekToAddTo).GetChild(0).GetComponent<ItemOnObject>().item
                .itenCount++;
        }

        stackableSettings();
        updateItemList();

    }
}
