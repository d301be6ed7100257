/*
 * Lets the player sell provisions back to the store by right-clicking an item in the provisions
 * grid. Start caches the item from ItemOnObject and the ProvisionsInventory three levels up the
 * hierarchy, which every sale goes through. It also fills the static tooltip, eS and mainInventory
 * fields, which all instances share. Each sale calls SellItemBack once and lowers the stack count,
 * and the inventory view is refreshed afterwards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ProvisionsItem : MonoBehaviour, IPointerDownHandler {
    public Item item;
    private static Tooltip tooltip;


    private void Start() {
	    
	    this.item = GetComponent<ItemOnObject>().item;


        //check for Tooltip object
		var gos = GameObject.FindGameObjectWithTag("Tooltip");
		if(gos != null) {
			tooltip = gos.GetComponent<Tooltip>();
		}


		 gos = GameObject.FindGameObjectWithTag("EquipmentSystem");
		// eS is taken from the Party object's PlayerInventory; the tagged EquipmentSystem object
		// is only tested for presence.
		if(gos != null) eS = GameObject.FindGameObjectWithTag("Party").GetComponent<PlayerInventory>().characterSystem.GetComponent<EquipmentSystem>();
	

		gos = GameObject.FindGameObjectWithTag("MainInventory");
		if(gos != null) mainInventory = (GameObject) GameObject.FindGameObjectWithTag("MainInventory");
    
		provisionInventory = 
			transform.parent.parent.parent.GetComponent<ProvisionsInventory>();
    }

    public void SellItemStackBack()
    {
        // Sells one unit per pass, so a stack of 3 makes three SellItemBack calls and credits gold
        // three times before the single refresh.
        while (item.itenCount > 0)
        {
	        provisionInventory.SellItemBack(item);
            item.itenCount--;
        }
        provisionInventory.UpdateInventoryItems();
    }

    public static EquipmentSystem eS;
    
    public static GameObject mainInventory;

    private ProvisionsInventory provisionInventory;

    public ItemType[] itemTypeOfSlot;

    public void OnPointerDown(PointerEventData data)
    {
        // Clicks are ignored when the item sits under an equipment system.
        if (this.gameObject.transform.parent.parent.parent.GetComponent<EquipmentSystem>() == null)
        {
            //If it's a right click, switch it to the other inventory
            if(data.button == PointerEventData.InputButton.Right && item.itenCount > 0)
            {
                    provisionInventory.SellItemBack(this.item);
                    item.itenCount--;
                    provisionInventory.UpdateInventoryItems();
                    // Once the last unit is sold, the item's entry is removed from the provisions
                    // inventory.
                    if (item.itenCount <= 0)
                    {
                        provisionInventory.deleteItemFromInventoryWithGameObject(this.item);
                    }
            }
        }
    }
}
