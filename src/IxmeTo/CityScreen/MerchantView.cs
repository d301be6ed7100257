/*
 * Runs the merchant screen. Showing it picks a stock list that matches the city's size and fills
 * one slot per item, and hovering an item shows its cost and owned count. Items go into a cart of
 * fixed slots, where they can be selected and removed, with the remaining items moved forward.
 * They are all bought in one action: each purchase copies the item into the guild inventory and
 * deducts its cost. UpdateCartText refreshes the total and current-coin labels after every cart
 * change.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;


public class MerchantView : TownScreenBase, IPointerClickHandler
{
  public GameObject ItemSlots;
  public GameObject StoreItemPrefab;

  public GameObject HoverContainer;
  public Image HoverIcon;
  public TextMeshProUGUI HoverName;
  public TextMeshProUGUI HoverDescription;
  public TextMeshProUGUI HoverDetails;

  public GameObject ShoppingCartSlots;
  public TextMeshProUGUI ShoppingCartHeader;
  public TextMeshProUGUI TotalCost;
  public TextMeshProUGUI CurrentCoin;


  public Button PurchaseAllButton;
  public Button RemoveItemButton;
  public RectTransform CartHighlight;

  private List<ItemOnObject> ItemsForSale = new List<ItemOnObject>();
  /// <summary>
  /// Kept in the same order as the cart slots; RemoveItemCallback relies on this to put items back
  /// into slots.
  /// </summary>
  private List<ItemOnObject> ItemsInCart = new List<ItemOnObject>();

  /// <summary>
  /// Set by SelectItemInCart and consumed by RemoveItemCallback.
  /// </summary>
  private PurchaseItem currentSelectedInCart;

  protected override string BgTextureLoc {
    get {
      return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/merchantBg0";
    }
  }

  /// <summary>
  /// Shows or hides the Merchant screen.
  /// </summary>
  /// <param name="vis"></param>
  public override void ShowHide(bool vis)
  {
    gameObject.SetActive(vis);
    // if we are showing the screen
    if (vis)
    {
      RandomChatterManager.Instance.StartDialogue(NpcType.Merchant, this.transform.Find( "Dialogue" ));
      MerchantJsonObject shopData = null;
      // The first data set with a tag matching the city's size wins; the inner break and the check
      // below leave both loops.
      foreach ( var dataSet in DynamicDataManager.Instance.MerchantData )
      {
        foreach ( var tag in dataSet.Tags )
        {
          if ( ( tag == "SmallCity" && TownHub.City.Size == CitySize.Small ) || ( tag == "MediumCity" && TownHub.City.Size == CitySize.Medium ) || ( tag == "LargeCity" && TownHub.City.Size == CitySize.Large ) )
          {
            shopData = dataSet;
            break;
          }
        }
        if ( shopData != null )
        {
          break;
        }
      }
      // Falls back to the first data set, which throws if MerchantData is empty.
      if ( shopData == null ) 
      {
        //if no match, give first
        shopData = DynamicDataManager.Instance.MerchantData[0];
      }
      var itemIndex = 0;
      // The nth item goes into the nth child of ItemSlots, so the stock list must not be longer
      // than the slot count or GetChild throws.
      foreach ( var itemDataName in shopData.Items )
      {
        var newPurchaseItem = GameObject.Instantiate( StoreItemPrefab );
        newPurchaseItem.GetComponent<PurchaseItem>().MerchantScreen = this;
        var newItemOnObject = newPurchaseItem.GetComponent<ItemOnObject>();
        newItemOnObject.item = DynamicDataManager.Instance.LootManager.GetCopyOfItem( itemDataName ); //<- force copy
        newPurchaseItem.transform.SetParent( ItemSlots.transform.GetChild( itemIndex ), false );
        newPurchaseItem.GetComponent<RectTransform>().localPosition = Vector3.zero;
        // The prefab's first child must carry the Image that shows the icon.
        var childImg = newPurchaseItem.transform.GetChild(0).GetComponent<Image>();
        childImg.sprite = newItemOnObject.item.itemIcon.Art;

        ItemsForSale.Add( newItemOnObject );
        itemIndex++;
      }
    }
  }

  public void ShowHoverInfo(Item item)
  {
    HoverContainer.SetActive(true);
    HoverName.SetText(item.DisplayName);
    HoverDescription.SetText(item.itemDesc);
    HoverIcon.sprite = item.itemIcon.Art;
    // Looked up by uniqueID; an item the guild lacks shows "Owned 0".
    Item owned = GuildManager.Instance.GetItemFromGuildInventory(item.uniqueID);
    string ownedValue;
    if (owned != null)
    {
      // owned value
      ownedValue = "Owned " + owned.itenCount;
    }
    else
    {
      ownedValue = "Owned 0";
    }
    HoverDetails.SetText("Cost: " + item.GetCost() + Utility.CoinAbbrev + " " + ownedValue);
  }

  public void HideHoverInfo()
  {
    HoverContainer.SetActive(false);
  }

  public void PurchaseItem(Item item)
  {
    StaticPurchaseItem(item);
  }

  public static void StaticPurchaseItem( Item item )
  {
    // Need to copy since we can store multiple items for this bulk-buy option.
    // If we need to store multiple items we have to grant the items 
    // with unique ids or they overwrite one another in the dictionary.
    var itemCopy = item.getCopy();
    GuildManager.Instance.AddItemToGuildInventory(itemCopy);
    // The cost comes from the copy's GetCost() with no argument and is subtracted as a negative
    // gold change.
    GuildManager.Instance.ModifyGold(-itemCopy.GetCost(), GuildManager.GoldOriginType.ItemsPurchased);
  }

  public void AddToCart(Item item)
  {    
    // Uses the first empty slot. When every slot has a child, nothing is added and the labels are
    // left as they were.
    for (int i = 0; i < ShoppingCartSlots.transform.childCount; i++)
    {
      if (ShoppingCartSlots.transform.GetChild(i).childCount == 0)
      {
        Item itemCopy = item.getCopy();
        var newPurchaseItem = Instantiate(StoreItemPrefab);
        var itemStore = newPurchaseItem.GetComponent<PurchaseItem>();  
        itemStore.MerchantScreen = this;
        itemStore.IsInCart = true;
        var newItemOnObject = newPurchaseItem.GetComponent<ItemOnObject>();
        newItemOnObject.item = itemCopy;
        newPurchaseItem.transform.SetParent(ShoppingCartSlots.transform.GetChild(i), false);
        newPurchaseItem.GetComponent<RectTransform>().localPosition = Vector3.zero;
        var childImg = newPurchaseItem.transform.GetChild(0).GetComponent<Image>();
        childImg.sprite = newItemOnObject.item.itemIcon.Art;

        ItemsInCart.Add( newItemOnObject );
        UpdateCartText();
        break;
      }
    }
  }

  public void PurchaseAllCallback()
  {
    CartHighlight.gameObject.SetActive( false );
    // Buys and destroys each cart item in turn. The list is replaced only after the loop, so
    // indices stay valid while it runs.
    for (var i = 0; i < ItemsInCart.Count; i++)
    {
        this.PurchaseItem(ItemsInCart[i].item);
        Destroy(ItemsInCart[i].gameObject);
    }
    ItemsInCart = new List<ItemOnObject>();
    UpdateCartText();
  }

  private void UpdateCartText()
  {
    int total = 0;
    for (var i = 0; i < ItemsInCart.Count; i++)
    {
      // Sums GetCost(true) over the cart; items costing 40 and 60 show a total of 100.
      total += ItemsInCart[i].item.GetCost(true);
    }
    TotalCost.SetText("Total Cost: " + total + Utility.CoinAbbrev );
    CurrentCoin.SetText("Current Coin: " + GuildManager.Instance.Gold + Utility.CoinAbbrev );
  }

  public void RemoveItemCallback()
  {
    if ( currentSelectedInCart != null )
    {
      ItemsInCart.Remove( currentSelectedInCart.GetComponent<ItemOnObject>() );
      GameObject.Destroy( currentSelectedInCart.gameObject );
      currentSelectedInCart = null;
      CartHighlight.gameObject.SetActive( false );
      // Moves the remaining items into slots 0 to n-1 in list order. Removing the item in slot 1
      // of three moves the one in slot 2 into slot 1.
      for ( var i = 0; i < ItemsInCart.Count; ++i)
      {
        ItemsInCart[i].transform.SetParent( ShoppingCartSlots.transform.GetChild( i ), false);
        ItemsInCart[i].transform.localPosition = Vector3.zero;
      }
      UpdateCartText();
    }

  }

  public void SelectItemInCart( PurchaseItem cartItem )
  {
    currentSelectedInCart = cartItem;
    if ( cartItem == null )
    {
      CartHighlight.gameObject.SetActive( false );
      return;
    }
    CartHighlight.gameObject.SetActive( true );
    // Moves the highlight to the anchored position of the cart slot that holds the item.
    CartHighlight.anchoredPosition = cartItem.transform.parent.GetComponent<RectTransform>().anchoredPosition;
  }

  /// <summary>
  /// Sets the cart header, hides the hover panel and the highlight, and fills the cost and coin
  /// labels.
  /// </summary>
  protected override void Init()
  {
    ShoppingCartHeader.SetText("Shopping Cart");
    this.HoverContainer.SetActive(false);    
    CartHighlight.gameObject.SetActive( false );
    UpdateCartText();
  }

  /// <summary>
  /// A click that reaches the screen itself clears the cart selection and hides the highlight.
  /// </summary>
  public void OnPointerClick(PointerEventData eventData)
  {
    SelectItemInCart( null );
  }
}
