/*
 * Holds provisions the player has bought as a slot grid and sells them back to the linked store.
 * SellItemBack returns the item to StoreInventory, stacking it at the position getPositionOfItem
 * reports or else placing it anew. It then credits guild gold with the item's cost, logged as sold
 * items. addItemToInventory follows the store version but creates ProvisionItem prefab objects.
 */
using Data.Core;
using UnityEngine;

public class ProvisionsInventory : Inventory
{
    [SerializeField] public Inventory StoreInventory;
    [SerializeField] private GameObject prefabProvisionsItem;
    
    public void SellItemBack(Item item)
    {
        var position = StoreInventory.getPositionOfItem(item);
        if(position != -1) StoreInventory.addItemToInventory(item, position, false, true);
        else StoreInventory.addItemToInventory(item);
		// Gold is credited after the item is placed, with the first GetCost argument true where a
		// purchase passes false.
		GuildManager.Instance.ModifyGold(item.GetCost(true,true), GuildManager.GoldOriginType.SoldItems);
	}
	public override void getPrefabs()
    {
	    if (prefabProvisionsItem == null)
		    prefabProvisionsItem =
			    Loader.Instance.LoadAsset("Prefabs/UI/Inventory/ProvisionItem.prefab");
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
        }

        // Unlike the store version, this check sits outside the search. Any call that ends with no
        // slot, including one with overrideSlot set and slot -1, returns without adding.
        if (seekToAddTo == -1) return;

        // An occupied slot only gets its existing item's count raised by one, e.g. 1 to 2; the
        // passed item object is not stored.
        if (SlotContainer.transform.GetChild(seekToAddTo).childCount == 0)
        {
            var theItemGameObject = Instantiate(prefabProvisionsItem);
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

        // The stack display and item list are refreshed after either branch.
        stackableSettings();
        updateItemList();
        
    }
}
