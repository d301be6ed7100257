/*
 * Handles clicks and hover on one item shown at a merchant, and caches the same static tooltip, eS
 * and mainInventory fields in Start. A press on an item whose count is zero does nothing.
 * Otherwise, without a MerchantScreen the purchase goes straight to
 * MerchantView.StaticPurchaseItem; with one, the press selects the entry if IsInCart is set, or
 * else adds the item to the cart. Hover enter and exit show and hide the merchant's info panel
 * only when a MerchantScreen is assigned.
 */
using Data.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Item item;
    private static Tooltip tooltip;

    public ItemType[] itemTypeOfSlot;
    public static EquipmentSystem eS;
    public static GameObject mainInventory;
    
    public MerchantView MerchantScreen;
    /// <summary>
    /// Set for entries shown inside the cart, where a press selects the entry instead of adding the
    /// item again.
    /// </summary>
    public bool IsInCart = false;

    private void Start()
    {
        item = GetComponent<ItemOnObject>().item;
        //check for Tooltip object
        var tooltipObject = GameObject.FindGameObjectWithTag("Tooltip");
        
        if(tooltipObject != null) 
            tooltip = tooltipObject.GetComponent<Tooltip>();
		
		var equipmentSystemObject = GameObject.FindGameObjectWithTag("EquipmentSystem");
		if(equipmentSystemObject != null) 
			eS = GameObject.FindGameObjectWithTag("Party").GetComponent<PlayerInventory>().characterSystem.GetComponent<EquipmentSystem>();
	

		var mainInventoryObject = GameObject.FindGameObjectWithTag("MainInventory");
		if(mainInventoryObject != null) 
			mainInventory = GameObject.FindGameObjectWithTag("MainInventory");
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (item.itenCount == 0) return;
        
        if (MerchantScreen == null)
        {
            MerchantView.StaticPurchaseItem(item);
        }
        else
        {
            if (IsInCart)
            {
                MerchantScreen.SelectItemInCart(this);
            }
            else
            {
                MerchantScreen.AddToCart(item);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(MerchantScreen != null)
            MerchantScreen.ShowHoverInfo(item);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if(MerchantScreen != null)
            MerchantScreen.HideHoverInfo();
    }
}
