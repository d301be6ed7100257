/*
 * Holds the wandering merchant's stock: a pool of purchasable provisions for a dungeon length,
 * plus a bandage and a small health potion when the pool lacked them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class WanderingMerchant
{
    private List<Item> Items = new List<Item>();
    private List<Item> GuaranteedItems = new List<Item>();

    public void InitWanderingMerchant(DungeonLength length)
    {
        Items = new List<Item>(DynamicDataManager.Instance.LootManager.GetPurchasableProvisions(length));
        GuaranteeItemExists("tio_bandage");
        GuaranteeItemExists("tio_smallHealthPotion");
    }

    void GuaranteeItemExists(string id)
    {
        Item match = Items.Find(d => d.uniqueID == id);
        if (match == null)
        {
            // One random pool item is removed for each guaranteed addition, so the stock size
            // stays equal to the size of the pool returned.
            Items.RemoveAt(Random.Range(0, Items.Count));
            GuaranteedItems.Add(DynamicDataManager.Instance.LootManager.GetCopyOfItem(id));
        }
    }
    
    public List<Item> GetProvisions()
    {
        return Items.Concat(GuaranteedItems).ToList();
    }
}
