/*
 * Loads item definitions from JSON loot files into in-memory tables, then serves random picks from
 * them for quest rewards, drops, city stores and class gear. InitLootTables starts one coroutine
 * per file through SystemsManager. Each coroutine waits for the ItemArtLoaded segment, turns each
 * JSON record into a consumable, weapon, armor, offhand, resource or readable object, and indexes
 * it by type, tag or class as well as in ItemDatabase. It then reports its segment to
 * DynamicDataManager. The query methods draw from these tables with UnityEngine.Random and filter
 * by rarity, lootable, purchasable or dungeon difficulty. Items added at runtime are also kept in
 * two dynamic tables, which SaveData and LoadData write and restore in a fixed order.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A plain class with no base type, so its loaders run as coroutines through
/// SystemsManager.Instance.StartChildCoroutine. Most queries index the tables directly, so calling
/// them before loading has filled a key throws KeyNotFoundException.
/// </summary>
public class LootManager
{

    /// <summary>
    /// Every loaded consumable keyed by uniqueID, whether or not it can drop.
    /// GetPurchasableProvisions walks this table.
    /// </summary>
    Dictionary<string, ConsumableEquipment> Consumables = new Dictionary<string, ConsumableEquipment>();
    /// <summary>
    /// Holds only consumables with CanDrop set, but the loader creates the list for every type it
    /// sees, so a type can map to an empty list. GetRandomItemId indexes the potion, supplies and
    /// elixir keys directly.
    /// </summary>
    Dictionary<ConsumableTypeEnum, List<ConsumableEquipment>> ConsumablesByType = new Dictionary<ConsumableTypeEnum, List<ConsumableEquipment>>();

    /// <summary>
    /// Each list is sorted by ascending cost once loading ends. GetWeaponIds uses an item's
    /// position in its list to weight it, so that order matters.
    /// </summary>
    Dictionary<WeaponTypeEnum, List<WeaponEquipment>> Weapons = new Dictionary<WeaponTypeEnum, List<WeaponEquipment>>();
    /// <summary>
    /// Sorted by ascending cost after loading, like Weapons. GetArmorIds weights items by their
    /// position here.
    /// </summary>
    Dictionary<ArmorTypeEnum, List<ArmorEquipment>> Armor = new Dictionary<ArmorTypeEnum, List<ArmorEquipment>>();
    /// <summary>
    /// Sorted by ascending cost after loading. Only the first offhand type is read by the random
    /// pickers and by GetOffhand.
    /// </summary>
    Dictionary<OffhandTypeEnum, List<OffhandEquipment>> Offhand = new Dictionary<OffhandTypeEnum, List<OffhandEquipment>>();
    /// <summary>
    /// Holds readables from the file plus any added through AddReadableItem.
    /// </summary>
    Dictionary<string, ReadableItem> ReadableItems = new Dictionary<string, ReadableItem>();
    /// <summary>
    /// Every loaded trade good keyed by uniqueID.
    /// </summary>
    Dictionary<string, TradeGoodItem> Resources = new Dictionary<string, TradeGoodItem>();
    /// <summary>
    /// A resource id appears once under each of its tags, so one id can sit in several lists.
    /// </summary>
    Dictionary<string, List<string>> ResourcesIdsByTag = new Dictionary<string, List<string>>();
    /// <summary>
    /// The purchasable subset of ResourcesIdsByTag. GetRandomResourceIdByTag prefers it when asked
    /// for store stock.
    /// </summary>
    Dictionary<string, List<string>> StoreResourcesIdsByTag = new Dictionary<string, List<string>>();
    /// <summary>
    /// _loadResources seeds a list for enum values 0 through 17 and for Other before filling them,
    /// so GetResourceItemsById works for those keys even when no resource of that kind exists.
    /// </summary>
    Dictionary<ResourceId, List<string>> ResourcesByEnumId = new Dictionary<ResourceId, List<string>>();
    /// <summary>
    /// Ids of resources flagged isGenericDrop. This is the whole pool for
    /// GetRandomResourceAsQuestReward.
    /// </summary>
    List<string> GenericDropResources = new List<string>();

    /// <summary>
    /// The master lookup used by GetCopyOfItem. Every loader and both Add methods write here, and a
    /// later write with the same id replaces the earlier entry.
    /// </summary>
    Dictionary<string, Item> ItemDatabase = new Dictionary<string, Item>();
    /// <summary>
    /// A weapon is listed once under each class name in its ClassRequirement, so it can appear
    /// under several classes.
    /// </summary>
    Dictionary<string, List<WeaponEquipment>> WeaponByClass = new Dictionary<string, List<WeaponEquipment>>();
    
    /// <summary>
    /// Only items added at runtime through AddItem. SaveData writes this table, and items loaded
    /// from the JSON files are not part of it.
    /// </summary>
    Dictionary<string, Item> DynamicGenericItems = new Dictionary<string, Item>();
    /// <summary>
    /// Only readables added through AddReadableItem. SaveData writes them as the second section,
    /// after the generic items.
    /// </summary>
    Dictionary<string, Item> DynamicReadableItems = new Dictionary<string, Item>();


    /// <summary>
    /// Twelve kinds that the RandomTradeGoodsAvailable event draws two distinct entries from.
    /// </summary>
    static ResourceId[] CommonCityResources = new ResourceId[] { ResourceId.Ale, ResourceId.Fish, ResourceId.Furs, ResourceId.Grain, ResourceId.Iron, ResourceId.Meat, ResourceId.Medicine, ResourceId.Salt, ResourceId.Spice, ResourceId.Stone, ResourceId.Wine, ResourceId.Wood };

    /// <summary>
    /// Starts all loaders in the same frame. They are not sequential: each one waits on
    /// ItemArtLoaded and reports its own segment, so the tables fill in whatever order the
    /// coroutines finish.
    /// </summary>
    public void InitLootTables()
    {
        //Load consumables
        SystemsManager.Instance.StartChildCoroutine(_loadConsumables());
        // load equipement
        SystemsManager.Instance.StartChildCoroutine(_loadWeapons());
        // Armor and offhand are loaded by separate coroutines, each with its own completion
        // segment.
        SystemsManager.Instance.StartChildCoroutine(_loadArmor());
        SystemsManager.Instance.StartChildCoroutine(_loadOffhand());
        //load resources
        SystemsManager.Instance.StartChildCoroutine(_loadResources());
        //load readable
        SystemsManager.Instance.StartChildCoroutine(_loadReadables());
        // This coroutine only waits until DynamicDataManager reports FinishedLoading and then
        // ends. Nothing here runs after it.
        SystemsManager.Instance.StartChildCoroutine(_finishedLoadingLootTables());
    }

    /// <summary>
    /// Picks one of the first three armor types at random, then draws uniformly from that type's
    /// lootable items of the given tier. If that type has none, it falls back to every armor type.
    /// If nothing matches at all, Random.Range(0, 0) returns 0 and indexing the empty list throws.
    /// The method returns the shared table instance, not a copy.
    /// </summary>
    public ArmorEquipment GetRandomArmorByTier(RarityTier tier)
    {
        List<ArmorEquipment> armorPool = new List<ArmorEquipment>();
        // The integer overload of Random.Range excludes its upper bound, so this yields 0, 1 or 2.
        ArmorTypeEnum armorType = (ArmorTypeEnum)UnityEngine.Random.Range(0, 3);

        foreach (ArmorEquipment armor in Armor[armorType])
        {
            // The rarity and the requested tier are compared by their numeric values.
            if ((int)armor.rarity == (int)tier && armor.lootable)
            {
                armorPool.Add(armor);
            }
        }
        if (armorPool.Count == 0)
        {
            // Flattens every armor type into one pool, so a missing tier in one type can be filled
            // from another.
            armorPool = Armor.Values.SelectMany(d => d).Where(d => (int)d.rarity == (int)tier && d.lootable).ToList();
        }
        // Callers such as GetRandomQuestReward only read uniqueID, so returning the template
        // instance does not alter it.
        return armorPool[UnityEngine.Random.Range(0, armorPool.Count)];
    }

    /// <summary>
    /// Draws a lootable offhand of the exact tier from one offhand type. Unlike the armor and
    /// weapon pickers, it has no fallback, so an empty pool makes the index throw.
    /// </summary>
    public OffhandEquipment GetRandomOffhandByTier(RarityTier tier)
    {
        List<OffhandEquipment> offhandPool = new List<OffhandEquipment>();
        // Random.Range(0, 1) always returns 0, so only the first offhand type is ever searched.
        OffhandTypeEnum offhandType = (OffhandTypeEnum)UnityEngine.Random.Range(0, 1);

        foreach (OffhandEquipment offhand in Offhand[offhandType])
        {
            if ((int)offhand.rarity == (int)tier && offhand.lootable)
            {
                offhandPool.Add(offhand);
            }
        }

        return offhandPool[UnityEngine.Random.Range(0, offhandPool.Count)];
    }

    /// <summary>
    /// Chooses a weapon type uniformly among the types that hold at least one lootable weapon of
    /// any tier, then filters that type by tier. It falls back to all types, and finally logs an
    /// error and returns null when no lootable weapon of the tier exists anywhere.
    /// </summary>
    public WeaponEquipment GetRandomWeaponByTier(RarityTier tier)
    {
        List<WeaponEquipment> weaponPool = new List<WeaponEquipment>();
        List<WeaponTypeEnum> weaponTypes = new List<WeaponTypeEnum>();
        foreach(KeyValuePair<WeaponTypeEnum, List<WeaponEquipment>> kvp in Weapons)
        {
            // List.Find returns null when no element matches, so a type with no lootable weapon is
            // left out of the draw.
            if(kvp.Value.Find(d => d.lootable) != null)
            {
                weaponTypes.Add(kvp.Key);
            }
        }
        // When no type qualifies, Random.Range(0, 0) gives 0 and indexing the empty list throws
        // before the fallback is reached.
        WeaponTypeEnum randomType = weaponTypes[UnityEngine.Random.Range(0, weaponTypes.Count)];
        foreach (WeaponEquipment weapon in Weapons[randomType])
        {
            if ((int)weapon.rarity == (int)tier && weapon.lootable)
            {
                weaponPool.Add(weapon);
            }
        }
        if (weaponPool.Count == 0)
        {
            // A chosen type can lack the tier even though it has other lootable weapons, so this
            // widens the search to every type.
            weaponPool = Weapons.Values.SelectMany(d => d).Where(d => (int)d.rarity == (int)tier && d.lootable).ToList();
        }
        if (weaponPool.Count == 0)
        {
            // Reports the randomly chosen type along with the tier so the failing combination
            // shows in the log.
            Debug.LogError("Couldn't find  any weapons of type " + randomType + " (param tier = " + tier + ")");
            return null;
        }
        
        return weaponPool[UnityEngine.Random.Range(0, weaponPool.Count)];
    }

    /// <summary>
    /// Yields once per frame until FinishedLoading becomes true, and does nothing afterwards.
    /// </summary>
    IEnumerator _finishedLoadingLootTables()
    {
        while (DynamicDataManager.Instance.FinishedLoading == false) yield return null;
    }

    /// <summary>
    /// Get an list of items equal to the city's regional items. this list is to be added to the cityStore list
    /// </summary>
    /// <param name="city">City.</param>
    /// <param name="requiredReturnValue">If true it will forcefully return at least one item</param>
    /// <returns>List of regional items in region</returns>
    public List<TradeGoodItem> GetRegionalResources(CityDetails city, bool requiredReturnValue = true, bool stackItems = false)
    {
        // A null city is replaced by a random one from RealmSimManager instead of failing, and the
        // error is logged.
        if (city == null)
        {
            Debug.LogError("city = null in GetRegionalResources. Just using a random city instead");
            city = RealmSimManager.Instance.GetRandomCity(true);
        }

        List<TradeGoodItem> resourcesReturned = new List<TradeGoodItem>();

        // Active regional events for this city drive every price change, added kind and removal
        // below.
        List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);

        
        // Seeds a multiplier of 1 for each ResourceId from Grain up to numeric value 17. Kinds
        // outside that range fall back to 1 at the lookup further down.
        Dictionary<ResourceId, float> priceAdjusts = new Dictionary<ResourceId, float>();
        for(ResourceId i = ResourceId.Grain; (int)i < 18; i++)
        {
            priceAdjusts[i] = 1f;
        }

        // When set, raises both the scrap count and each resource kind's count by 2.
        bool addMoreGoods = false;

        // The resource kinds to stock, one batch per entry. Duplicates are kept, so a kind added
        // by an event and also by the preferred list produces two batches.
        List<ResourceId> requiredAdditionalItems = new List<ResourceId>();

        // Each sell-for-more effect sets the multiplier to this value rather than multiplying it,
        // so several such events still give 1.25, not 1.25 squared.
        float sellForMorePriceAdjust = 1.25f;

        // Set by NoExportsAvailable. It only stops the city's preferred resources from being
        // added, so kinds added by events are still stocked.
        bool noResGoods = false;

        // First pass over the events: sets price multipliers and adds kinds. Removals happen in a
        // second pass, so that they also strip kinds added here and by the preferred list,
        // whatever order the events come in.
        foreach (RegionalWorldEvent activeEvent in events)
        {
            foreach (WorldEventEffectOnTradeGoods tradeGoodEffect in activeEvent.EventData.TradeGoodsEffects)
            {
                switch (tradeGoodEffect.EffectId)
                {
                    case WorldEventEffectOnTradeGoodsEnum.NoExportsAvailable:
                        noResGoods = true;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.AllTradeGoodsSellForMore:
                        // Overwrites every seeded kind with the raised multiplier, including kinds
                        // that another event had already raised.
                        for (ResourceId i = ResourceId.Grain; (int)i < 18; i++)
                        {
                            priceAdjusts[i] = sellForMorePriceAdjust;
                        }
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.GoodsQuantity:
                        addMoreGoods = true;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.FurSellForMore:
                        priceAdjusts[ResourceId.Furs] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.IronSellForMore:
                        priceAdjusts[ResourceId.Iron] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.MeatSellForMore:
                        priceAdjusts[ResourceId.Meat] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.MedicineSellForMore:
                        priceAdjusts[ResourceId.Medicine] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.SaltSellForMore:
                        priceAdjusts[ResourceId.Salt] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.SpiceSellForMore:
                        priceAdjusts[ResourceId.Spice] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.StoneSellForMore:
                        priceAdjusts[ResourceId.Stone] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.WineSellForMore:
                        priceAdjusts[ResourceId.Wine] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.WoodSellForMore:
                        priceAdjusts[ResourceId.Wood] = sellForMorePriceAdjust;
                        break;
                    // Food covers meat, grain and fish.
                    case WorldEventEffectOnTradeGoodsEnum.FoodSellForMore:
                        priceAdjusts[ResourceId.Meat] = sellForMorePriceAdjust;
                        priceAdjusts[ResourceId.Grain] = sellForMorePriceAdjust;
                        priceAdjusts[ResourceId.Fish] = sellForMorePriceAdjust;
                        priceAdjusts[ResourceId.Grain] = sellForMorePriceAdjust;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.AleSellForMore:
                        priceAdjusts[ResourceId.Ale] = sellForMorePriceAdjust;
                        break;
                    // Adds two different kinds from CommonCityResources. The do-while redraws n2
                    // until it differs from n1, and with twelve entries that ends quickly.
                    case WorldEventEffectOnTradeGoodsEnum.RandomTradeGoodsAvailable:
                        int n1 = UnityEngine.Random.Range(0, CommonCityResources.Length);
                        int n2 = 0;
                        do
                        {
                            n2 = UnityEngine.Random.Range(0, CommonCityResources.Length);
                        }
                        while (n2 == n1);
                        requiredAdditionalItems.Add(CommonCityResources[n1]);
                        requiredAdditionalItems.Add(CommonCityResources[n2]);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.CrystalsAvailable:
                        requiredAdditionalItems.Add(ResourceId.Aether);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.GemsAvailable:
                        requiredAdditionalItems.Add(ResourceId.Gems);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.GoldAvailable:
                        requiredAdditionalItems.Add(ResourceId.Gold);
                        break;
                    // The three outcomes of Random.Range(0, 3) each add one rare kind with about a
                    // one-in-three chance.
                    case WorldEventEffectOnTradeGoodsEnum.RareResourceAvailable:
                        switch (UnityEngine.Random.Range(0, 3))
                        {
                            case 0: requiredAdditionalItems.Add(ResourceId.Aether); break;
                            case 1: requiredAdditionalItems.Add(ResourceId.Gems); break;
                            case 2: requiredAdditionalItems.Add(ResourceId.Gold); break;
                        }
                        break;

                }
            }
        }

        // Stays empty when exports are blocked. The stacking branch below reads it to decide extra
        // stacks.
        List<ResourceId> preferredResources = new List<ResourceId>();
        if (!noResGoods)
        {
            // Copied into a new list so the additions to requiredAdditionalItems do not touch the
            // city's own collection.
            preferredResources = new List<ResourceId>(city.CityResources.GetPreferredResources());
            requiredAdditionalItems.AddRange(preferredResources);
        }

        bool scrapAvailable = false;
        // Second pass: flags scrap and removes unavailable kinds. It runs after the preferred list
        // is merged, so removals apply to both sources.
        foreach (RegionalWorldEvent activeEvent in events)
        {
            foreach (WorldEventEffectOnTradeGoods tradeGoodEffect in activeEvent.EventData.TradeGoodsEffects)
            {
                switch (tradeGoodEffect.EffectId)
                {
                    case WorldEventEffectOnTradeGoodsEnum.ScrapAvailable:
                        scrapAvailable = true;
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.IronUnavailable:
                        // RemoveAll drops every occurrence, including duplicates from several
                        // events or from the preferred list.
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Iron);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.FoodUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Fish);
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Grain);
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Meat);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.AleUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Ale);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.WineUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Wine);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.SpiceUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Spice);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.SaltUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Salt);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.MedicineUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Medicine);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.WoodUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Wood);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.StoneUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Stone);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.FurUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Furs);
                        break;
                    case WorldEventEffectOnTradeGoodsEnum.ClothUnavailable:
                        requiredAdditionalItems.RemoveAll(d => d == ResourceId.Cloth);
                        break;
                }
            }
        }

        // Scrap always comes as one stack of 5, plus 2 under GoodsQuantity and plus 2 in a kingdom
        // capital. For example, a capital with GoodsQuantity active gets 5 + 2 + 2 = 9 scrap.
        if (scrapAvailable)
        {
            // Relies on an item with id tioScrap being in ItemDatabase. GetCopyOfItem returns null
            // for an unknown id, and the count assignment below would then throw.
            Item newItem = GetCopyOfItem("tioScrap");
            int mulAmt = 5;
            if (addMoreGoods)
            {
                mulAmt += 2;
            }
            // Reference comparison: the bonus applies only when this exact CityDetails object is
            // the kingdom's capital.
            if (city.kingdom.Capital == city)
            {
                mulAmt += 2;
            }
            newItem.itenCount = mulAmt;
            resourcesReturned.Add(newItem as TradeGoodItem);
        }

        // Each entry, duplicates included, becomes either one stacked item or several single
        // copies.
        foreach (ResourceId resType in requiredAdditionalItems)
        {
            // Maps the kind to the tag used in the resource-by-tag tables.
            string tag = "";
            switch (resType)
            {
                case ResourceId.Aether:
                    tag = "aether";
                    break;
                case ResourceId.Ale:
                    tag = "ale";
                    break;
                case ResourceId.Fish:
                    tag = "fish";
                    break;
                case ResourceId.Furs:
                    tag = "fur";
                    break;
                case ResourceId.Gems:
                    tag = "gems";
                    break;
                case ResourceId.Gold:
                    tag = "gold";
                    break;
                case ResourceId.Grain:
                    tag = "grain";
                    break;
                case ResourceId.Iron:
                    tag = "iron";
                    break;
                case ResourceId.Meat:
                    tag = "meat";
                    break;
                case ResourceId.Medicine:
                    tag = "medicine";
                    break;
                case ResourceId.Salt:
                    tag = "salt";
                    break;
                case ResourceId.Spice:
                    tag = "spice";
                    break;
                case ResourceId.Stone:
                    tag = "stone";
                    break;
                case ResourceId.Wine:
                    tag = "wine";
                    break;
                case ResourceId.Wood:
                    tag = "wood";
                    break;
                // Any kind without a case, such as Cloth or Other, is stocked as grain so the loop
                // still yields an item.
                default:
                    Debug.Log("Couldnt find a id " + resType + " so for now to prevent issues just giving grain");
                    tag = "grain";
                    break;
            }

            // Base quantity is 2, or 5 for a kind the city prefers, plus 2 for GoodsQuantity and 2
            // for a capital. A preferred kind in a capital with GoodsQuantity active gets 5 + 2 +
            // 2 = 9.
            int minCount = 2;
            // Queries the city's preferred list again instead of using preferredResources. Under
            // NoExportsAvailable, an event-added kind that the city prefers still starts at 5.
            bool preferred = city.CityResources.GetPreferredResources().Contains(resType);
            // Kinds outside the seeded range have no entry and keep a multiplier of 1.
            float priceAdjust = priceAdjusts.ContainsKey(resType) ? priceAdjusts[resType] : 1f;
            if (preferred)
            {
                minCount = 5;
            }


            if (addMoreGoods)
            {
                minCount += 2;
            }
            if (city.kingdom.Capital == city)
            {
                minCount += 2;
            }

            // Stacking produces one item whose itenCount holds the whole quantity. Otherwise the
            // quantity becomes that many separate items, each drawn at random.
            if (stackItems)
            {
                // Passing true draws from the purchasable ids for the tag when that tag has any,
                // and from all ids otherwise. An unknown tag yields an empty string, and
                // GetCopyOfItem then logs a warning and returns null, which is handled below.
                string singleResource = GetRandomResourceIdByTag(tag, true);
                // An explicit cast: a found item that is not a TradeGoodItem throws
                // InvalidCastException here, while null passes through.
                TradeGoodItem newItem = (TradeGoodItem)GetCopyOfItem(singleResource);
                if (newItem == null)
                {
                    Debug.Log("Couldnt find item to add");
                }
                else
                {
                    int extraStacks = 0;
                    // The extra 3 is keyed on preferredResources, which is empty when exports are
                    // blocked. A preferred kind stacked with no events gets 5 + 3 = 8, but only 5
                    // under NoExportsAvailable.
                    if (preferredResources.Contains(resType))
                    {
                        extraStacks = 3;
                    }

                    // Each returned copy carries the multiplier, so the change lives on the copy
                    // and not on the template in ItemDatabase.
                    newItem.PriceMultiplier = priceAdjust;
                    newItem.itenCount = minCount + extraStacks;
                    resourcesReturned.Add(newItem);
                }
            }
            else
            {
                // Each iteration draws a fresh id for the tag, so one kind can produce a mix of
                // different items sharing that tag.
                for (int i = 0; i < minCount; i++)
                {
                    string singleResource = GetRandomResourceIdByTag(tag, true);
                    TradeGoodItem newItem = (TradeGoodItem)GetCopyOfItem(singleResource);
                    if (newItem == null)
                    {
                        Debug.Log("Couldnt find item to add");
                    }
                    else
                    {
                        newItem.PriceMultiplier = priceAdjust;
                        resourcesReturned.Add(newItem);
                    }
                }
            }
            
        }

        // Scrap, when present, comes first, followed by the resource batches in
        // requiredAdditionalItems order.
        return resourcesReturned;
    }

    /// <summary>
    /// Returns a random id carrying the tag. With fromStore set, the purchasable list is tried
    /// first, and a tag absent from it falls through to the full list, which can include
    /// non-purchasable ids. It returns an empty string when the tag is unknown or any exception is
    /// caught.
    /// </summary>
    public string GetRandomResourceIdByTag(string tag, bool fromStore = false)
    {
        try
        {
            List<string> ids;
            if (fromStore && StoreResourcesIdsByTag.TryGetValue(tag, out ids))
            {
                // Lists in these tables are created only when an id is added to them, so a list
                // found here has at least one entry.
                return ids[UnityEngine.Random.Range(0, ids.Count)];
            }
            if (ResourcesIdsByTag.TryGetValue(tag, out ids))
            {
                return ids[UnityEngine.Random.Range(0, ids.Count)];
            }
        }
        catch (Exception)
        {
            
        }
        
        return "";
    }

    /// <summary>
    /// Returns the table's own list, not a copy. Keys other than the seeded 0 to 17 and Other throw
    /// KeyNotFoundException.
    /// </summary>
    public List<string> GetResourceItemsById(ResourceId id)
    {
        return ResourcesByEnumId[id];
    }

    /// <summary>
    /// Uniform pick over the generic-drop ids. An empty pool makes Random.Range(0, 0) return 0, and
    /// indexing the empty list throws.
    /// </summary>
    public string GetRandomResourceAsQuestReward()
    {
       
        return GenericDropResources[UnityEngine.Random.Range(0, GenericDropResources.Count)];
    }

    /// <summary>
    /// One roll from 0 to 99 splits the reward: 55 to 99 gives armor (45%), 10 to 54 gives a weapon
    /// (45%), and 0 to 9 gives an offhand (10%).
    /// </summary>
    public string GetRandomQuestReward(RarityTier rarity)
    {
        int itemChance = UnityEngine.Random.Range(0, 100);
        if (itemChance >= 55)
        {
            return GetRandomArmorByTier(rarity).uniqueID;
        }
        else if (itemChance >= 10)
        {
            return GetRandomWeaponByTier(rarity).uniqueID;
        }
        else
        {
            return GetRandomOffhandByTier(rarity).uniqueID;
        }
    }

    /// <summary>
    /// A separate roll of 98 or 99 (2%) gives equipment. Otherwise the first roll decides: 93 or
    /// above inside a dungeon (7%) gives a potion, supply or elixir. Every other case rolls again:
    /// 60 to 99 gives scrap, 30 to 59 a potion, and 0 to 29 supplies.
    /// </summary>
    public string GetRandomItemId(RarityTier rarity)
    {
        int roll = UnityEngine.Random.Range(0, 100);
        // This check uses a new roll, so the value stored in roll is only consulted further down
        // when equipment is not chosen.
        if (UnityEngine.Random.Range(0, 100) >= 98)
        {
            // Equipment split: 65 to 99 armor (35%), 10 to 64 weapon (55%), 0 to 9 offhand (10%).
            roll = UnityEngine.Random.Range(0, 100);
            if (roll >= 65)
            {
                return GetRandomArmorByTier(rarity).uniqueID;
            }
            else if (roll >= 10)
            {
                return GetRandomWeaponByTier(rarity).uniqueID;
            }
            else
            {
                return GetRandomOffhandByTier(rarity).uniqueID;
            }
        }


        // Uses the first roll, drawn before the equipment check.
        if (roll >= 93 && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            // The lists are copied into List<Item> so filtering never touches ConsumablesByType.
            // Passing true for all previous tiers lowers the floor to rarity 0. An empty combined
            // pool makes the index throw.
            List<Item> potions = GetDungeonAppropriateItems(new List<Item>(ConsumablesByType[ConsumableTypeEnum.potion]), true);
            potions.AddRange(GetDungeonAppropriateItems(new List<Item>(ConsumablesByType[ConsumableTypeEnum.supplies]), true));
            potions.AddRange(GetDungeonAppropriateItems(new List<Item>(ConsumablesByType[ConsumableTypeEnum.elixir]), true));
            return potions[UnityEngine.Random.Range(0, potions.Count)].uniqueID;
        }
        else
        {
            // A fresh roll, so the dungeon check above does not bias this split.
            roll = UnityEngine.Random.Range(0, 100);
            if (roll >= 60)
            {
                // The indexer throws if tioScrap was never loaded.
                return ItemDatabase["tioScrap"].uniqueID;
            }
            else if (roll >= 30)
            {
                // On the world map GetDungeonAppropriateItems treats difficulty as 1, so only
                // rarity 0 potions qualify there.
                List<Item> potions = GetDungeonAppropriateItems(new List<Item>(ConsumablesByType[ConsumableTypeEnum.potion]), true);
                return potions[UnityEngine.Random.Range(0, potions.Count)].uniqueID;
            }
            else
            {
                List<Item> consumables = GetDungeonAppropriateItems(new List<Item>(ConsumablesByType[ConsumableTypeEnum.supplies]), true);
                return consumables[UnityEngine.Random.Range(0, consumables.Count)].uniqueID;
            }
        }

    }

    /// <summary>
    /// Returns the lootable items whose rarity falls within a band rolled from the current
    /// difficulty. On the world map the difficulty is 1. In a dungeon without a cached quest it is
    /// the dungeon difficulty minus one, and with a quest it is the dungeon difficulty itself. The
    /// input list is read, not changed.
    /// </summary>
    List<Item> GetDungeonAppropriateItems(List<Item> items, bool includeAllPrevTiers = false)
    {
        // Any difficulty outside 1 to 5, such as 0 from difficulty 1 without a quest, matches no
        // case and keeps the band at rarity 0 only.
        int dungeonDifficulty = 1;
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            dungeonDifficulty = 1;
        }
        else if (PartyManager.Instance.CurrentCachedQuest == null)
        {
            dungeonDifficulty = TioDungeons.Instance.DungeonDifficulty - 1;
        }
        else
        {
            dungeonDifficulty = TioDungeons.Instance.DungeonDifficulty;
        }

        int maxRarity = 0;
        int lowRarity = 0;

        // Maximum rarity per difficulty: 1 gives 0. 2 gives 0 (80%) or 1 (20%). 3 gives 0 (50%), 1
        // (35%) or 2 (15%). 4 gives 1 (50%), 2 (40%) or 3 (10%).
        switch (dungeonDifficulty)
        {
            case 1:
                maxRarity = 0;
                break;
            case 2:
                maxRarity = UnityEngine.Random.Range(0, 100) < 80 ? 0 : 1;
                break;
            case 3:
                int difficultyRoll = UnityEngine.Random.Range(0, 100);
                if (difficultyRoll < 50)
                {
                    maxRarity = 0;
                }
                else if(difficultyRoll < 85)
                {
                    maxRarity = 1;
                }
                else
                {
                    maxRarity = 2;
                }
                break;
            case 4:
                difficultyRoll = UnityEngine.Random.Range(0, 100);
                if (difficultyRoll < 50)
                {
                    maxRarity = 1;
                }
                else if (difficultyRoll < 90)
                {
                    maxRarity = 2;
                }
                else
                {
                    maxRarity = 3;
                }
                break;
            // At difficulty 5, a roll below 50 allows rarity 0 to 2. Below 90 it narrows the band
            // to exactly 3, and otherwise to exactly 4.
            case 5:
                difficultyRoll = UnityEngine.Random.Range(0, 100);
                if (difficultyRoll < 50)
                {
                    maxRarity = 2;
                }
                else if(difficultyRoll < 90)
                {
                    // Raising the floor makes the band a single tier. The band widens again only
                    // when includeAllPrevTiers is set.
                    lowRarity = 3;
                    maxRarity = 3;
                }
                else
                {
                    lowRarity = 4;
                    maxRarity = 4;
                }
                break;

        }
        

        // Resets the floor after the roll. For example, difficulty 5 with a roll of 95 becomes
        // rarity 0 to 4 instead of exactly 4.
        if (includeAllPrevTiers)
        {
            lowRarity = 0;
        }

        List<Item> rarityAppropriateItems = new List<Item>();
        foreach (Item i in items)
        {
            // Both bounds are inclusive and compared numerically, and non-lootable items are
            // always excluded.
            if((int)i.rarity >= lowRarity && (int)i.rarity <= maxRarity && i.lootable)
            {
                rarityAppropriateItems.Add(i);
            }
        }

        return rarityAppropriateItems;
    }

    /// <summary>
    /// Builds a weighted id list by repeating ids. Within each of the three armor types, in
    /// ascending cost order, the item at position j is added 5, 4, 3 or 2 times, and 2 times from
    /// position 4 onward. Items above the tier, or not purchasable when isMerchant is set, are
    /// skipped. The lootable flag is not checked.
    /// </summary>
    public List<string> GetArmorIds(int maxTierToUse, bool isMerchant)
    {
        //Change to make common rarity items more common
        int[] rarityArr = { 5, 4, 3, 2, 2 };

        List<string> armorList = new List<string>();
        for(int i = 0;i < 3; i ++)
        {
            ArmorTypeEnum armorType = (ArmorTypeEnum)i;

            // Reads the Armor table through DynamicDataManager.Instance.LootManager instead of
            // this object's own field.
            List<ArmorEquipment> ArmorEquipment = DynamicDataManager.Instance.LootManager.Armor[armorType];
            for (int j = 0; j < ArmorEquipment.Count; j++)
            {
                ArmorEquipment armor = ArmorEquipment[j];

                if ((int)armor.rarity <= maxTierToUse)
                {
                    if (isMerchant == false || (isMerchant && armor.Purchasable))
                    {
                        // Weight comes from the position in the full sorted list, so skipped items
                        // still use up positions. If position 0 is filtered out, the item at
                        // position 1 gets 4 copies, not 5.
                        int rarityMulCount = (j < rarityArr.Length) ? rarityArr[j] : rarityArr[rarityArr.Length - 1];
                        for (int l = 0; l < rarityMulCount; l++)
                        {
                            armorList.Add(armor.uniqueID);
                        }
                    }
                }
            }
        }
        
        return armorList;
    }

    /// <summary>
    /// Same weighting as GetArmorIds, applied across weapon types 0 to 7. Each of those eight keys
    /// must exist in Weapons or the index throws.
    /// </summary>
    public List<string> GetWeaponIds(int maxTierToUse, bool isMerchant)
    {
        //Change to make common rarity items more common
        int[] rarityArr = { 5, 4, 3, 2, 2 };

        List<string> weaponList = new List<string>();
        for (int i = 0; i < 8; i++)
        {
            WeaponTypeEnum wepType = (WeaponTypeEnum)i;

            List<WeaponEquipment> weps = DynamicDataManager.Instance.LootManager.Weapons[wepType];
            for (int j = 0; j < weps.Count; j++)
            {
                WeaponEquipment weapon = weps[j];

                if ((int)weapon.rarity <= maxTierToUse)
                {
                    if (isMerchant == false || (isMerchant && weapon.Purchasable))
                    {
                        // Cheaper weapons sit earlier after the load-time sort, so they receive
                        // more copies.
                        int rarityMulCount = (j < rarityArr.Length) ? rarityArr[j] : rarityArr[rarityArr.Length - 1];
                        for (int l = 0; l < rarityMulCount; l++)
                        {
                            weaponList.Add(weapon.uniqueID);
                        }
                    }
                }
            }
        }

        return weaponList;
    }

    /// <summary>
    /// Same weighting as GetArmorIds over the single offhand type 0.
    /// </summary>
    public List<string> GetOffhand(int maxTierToUse, bool isMerchant)
    {
        //Change to make common rarity items more common
        int[] rarityArr = { 5, 4, 3, 2, 2 };

        List<string> offhandList = new List<string>();
        for (int i = 0; i < 1; i++)
        {
            OffhandTypeEnum offhandType = (OffhandTypeEnum)i;

            List<OffhandEquipment> offhandList2 = DynamicDataManager.Instance.LootManager.Offhand[offhandType];
            for (int j = 0; j < offhandList2.Count; j++)
            {
                OffhandEquipment offhand = offhandList2[j];

                if ((int)offhand.rarity <= maxTierToUse)
                {
                    if (isMerchant == false || (isMerchant && offhand.Purchasable))
                    {
                        int rarityMulCount = (j < rarityArr.Length) ? rarityArr[j] : rarityArr[rarityArr.Length - 1];
                        for (int l = 0; l < rarityMulCount; l++)
                        {
                            offhandList.Add(offhand.uniqueID);
                        }
                    }
                }
            }
        }

        return offhandList;
    }

    /// <summary>
    /// Draws an exact-tier armor of the given type, ignoring the lootable flag, and returns a copy
    /// that is safe to modify. An empty match makes the index throw.
    /// </summary>
    public ArmorEquipment GetArmorForClass(ArmorTypeEnum armorType, RarityTier tier)
    {
        List<ArmorEquipment> armors = Armor[armorType].Where(d => d.rarity == tier).ToList();
        return armors[UnityEngine.Random.Range(0, armors.Count)].getCopy() as ArmorEquipment;
    }
    /// <summary>
    /// Draws an exact-tier offhand of the given type and returns a copy. Like the armor version, it
    /// ignores lootable and has no fallback when nothing matches.
    /// </summary>
    public OffhandEquipment GetOffhandForClass(OffhandTypeEnum offhandType, RarityTier tier)
    {
        List<OffhandEquipment> offhands = Offhand[offhandType].Where(d => d.rarity == tier).ToList();
        return offhands[UnityEngine.Random.Range(0, offhands.Count)].getCopy() as OffhandEquipment;
    }

    /// <summary>
    /// Returns null for a class name not in WeaponByClass. For a known class it draws an exact-tier
    /// weapon whose durability can break and returns a copy. An empty match makes the index throw.
    /// </summary>
    public WeaponEquipment GetWeaponForClass(string className, RarityTier tier)
    {
        if (WeaponByClass.ContainsKey(className))
        {
            List<WeaponEquipment> weapons = WeaponByClass[className].Where(d => d.rarity == tier && d.Durability.CanBreak).ToList();
            return weapons[UnityEngine.Random.Range(0, weapons.Count)].getCopy() as WeaponEquipment;
        }
        return null;
    }

    /// <summary>
    /// Registers a runtime item in both the master lookup and the saved dynamic table. An existing
    /// id is logged and replaced, and null is ignored.
    /// </summary>
    public void AddItem(Item item)
    {
        if (item != null)
        {
            if (ItemDatabase.ContainsKey(item.uniqueID))
            {
                Debug.Log(item.uniqueID + " already exists in our loot table and it will now be replaced! Warning! Might be ok though :D");
            }
            ItemDatabase[item.uniqueID] = item;
            DynamicGenericItems[item.uniqueID] = item;
        }
    }

    /// <summary>
    /// Writes the readable to three tables so it is found by id, saved as a readable, and listed
    /// with the other readables.
    /// </summary>
    public void AddReadableItem(ReadableItem item)
    {
        if (item != null)
        {
            if (ItemDatabase.ContainsKey(item.uniqueID))
            {
                Debug.Log(item.uniqueID + " already exists in our loot table and it will now be replaced! Warning! Might be ok though :D");
            }
            ItemDatabase[item.uniqueID] = item;
            DynamicReadableItems[item.uniqueID] = item;
            ReadableItems[item.uniqueID] = item;
        }
    }

    /// <summary>
    /// Returns a copy made by getCopy, so callers can change counts or multipliers without altering
    /// the template. An unknown id logs a warning and returns null. TryGetValue throws on a null
    /// id.
    /// </summary>
    public Item GetCopyOfItem(string id)
    {
        Item item = null;
        ItemDatabase.TryGetValue(id, out item);
        if (item != null)
        {
            return item.getCopy();
        }
        else
        {
            Debug.LogWarning("item id [" + id + "] not found in the db");
        }
        return null;
    }

    /// <summary>
    /// Collects a fresh copy of each purchasable consumable that needs no perk, or whose required
    /// perk the guild owns. An empty RequiredPerk counts as no requirement.
    /// </summary>
    public List<Item> GetPurchasableProvisions(DungeonLength dungeonLength)
    {
        List<Item> provisions = new List<Item>();
        foreach (ConsumableEquipment consumable in Consumables.Values)
        {
            if (consumable.Purchasable)
            {
                if (consumable.RequiredPerk == "" || GuildManager.Instance.Upgrades.HasPerkById(consumable.RequiredPerk))
                {
                    provisions.Add(GetCopyOfItem(consumable.uniqueID));
                }
            }
        }
        return provisions;
    }

    #region Loading
    /// <summary>
    /// Waits frame by frame for the item art segment, then parses each JSON string on its own. A
    /// record that throws is logged and skipped while the rest still load, and the segment is
    /// marked complete in either case.
    /// </summary>
    IEnumerator _loadConsumables()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        // GetDataFromFiles returns a list of strings, and each one is deserialized as a separate
        // record below.
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/consumables.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    List<ItemAttribute> effects = new List<ItemAttribute>();
                    // Each effect is either key:value or a bare key. For example, heal:20 becomes
                    // (heal, 20) and cure becomes (cure, 0). A non-numeric value makes Int32.Parse
                    // throw, which drops the whole consumable.
                    foreach (string s in lootObjectJson.effects)
                    {
                        string key = "";
                        int value = 0;

                        if (s.Contains(':'))
                        {
                            key = s.Split(':')[0];
                            // Only the text between the first and second colon is parsed, so a:1:2
                            // gives the value 1.
                            value = Int32.Parse(s.Split(':')[1]);
                        }
                        else
                        {
                            key = s;
                        }
                        effects.Add(new ItemAttribute(key, value));
                    }

                    ConsumableEquipment consumable = new ConsumableEquipment(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon,
                        effects, lootObjectJson.uniqueId, (RarityTier)lootObjectJson.rarity, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isStealable);
                    // Special Json Sets
                    consumable.ConsumableType = Utility.GetEnumFromString<ConsumableTypeEnum>(lootObjectJson.type);
                    // Case-insensitive match on the text true. Any other string gives false.
                    consumable.AppliesToEveryone = lootObjectJson.appliesToEveryone.ToLowerInvariant() == "true" ? true : false;
                    consumable.UsableInCombat = lootObjectJson.usableInCombat.ToLowerInvariant() == "true" ? true : false;
                    consumable.Castable = lootObjectJson.castable.ToLowerInvariant() == "true" ? true : false;
                    // SetCost takes the integer value field, and non-numeric text throws for this
                    // record.
                    consumable.SetCost(Int32.Parse(lootObjectJson.value));
                    // bool.Parse accepts true or false in any case and throws on anything else,
                    // which skips the record.
                    consumable.Purchasable = bool.Parse(lootObjectJson.purchasable);
                    consumable.RequiredPerk = lootObjectJson.requiredPerk;
                    consumable.LackTraitToUseMessage = lootObjectJson.lackTraitToUseMessage;
                    consumable.ConvertsToResourceAtEndOfDungeon = lootObjectJson.convertsToResourceAtEndOfDungeon;
                    consumable.CanDrop = lootObjectJson.canDrop;
                    // The trait is only parsed when the field is non-empty. Otherwise
                    // RequiredTrait keeps whatever the constructor set.
                    if (lootObjectJson.requiredTrait != "")
                    {
                        consumable.RequiredTrait = Utility.GetEnumFromString<CharacterTrait>(lootObjectJson.requiredTrait);
                    }
                    
                    // Registered in Consumables whether or not it can drop.
                    Consumables[consumable.uniqueID] = consumable;

                    // The type list is created even for a consumable that cannot drop, so the key
                    // exists for later lookups.
                    if(ConsumablesByType.ContainsKey(consumable.ConsumableType) == false)
                    {
                        ConsumablesByType[consumable.ConsumableType] = new List<ConsumableEquipment>();
                    }
                    if (consumable.CanDrop)
                    {
                        ConsumablesByType[consumable.ConsumableType].Add(consumable);
                    }
                    // Overwrites any earlier entry with the same id without logging, unlike
                    // AddItem.
                    ItemDatabase[consumable.uniqueID] = consumable;
                }
            }catch(Exception)
            {
                // Logged once for each failed record, not once per file.
                Debug.LogError("Couldn't parse the consumables.json file");
            }
        }
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.ConsumableLootTablesLoaded);
    }

    /// <summary>
    /// Parses weapon records as _loadConsumables does, filling Weapons, WeaponByClass and
    /// ItemDatabase, then sorts each weapon type by cost before reporting the segment.
    /// </summary>
    IEnumerator _loadWeapons()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/weapons.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    WeaponEquipment weapon = new WeaponEquipment(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon,
                        new List<ItemAttribute>(), lootObjectJson.uniqueId, (RarityTier)lootObjectJson.rarity, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isStealable);
                    // Special Json Sets
                    weapon.WeaponType = Utility.GetEnumFromString<WeaponTypeEnum>(lootObjectJson.type);
                    // InvariantCulture makes a value such as 1.5 parse the same way under any
                    // system locale.
                    weapon.AtkPower = float.Parse(lootObjectJson.atk, CultureInfo.InvariantCulture);
                    weapon.Durability.SetBaseDurability(float.Parse(lootObjectJson.durability, CultureInfo.InvariantCulture));
                    weapon.EvasionMod = float.Parse(lootObjectJson.eva, CultureInfo.InvariantCulture);
                    weapon.Speed = float.Parse(lootObjectJson.speed, CultureInfo.InvariantCulture);
                    weapon.MoveMod = float.Parse(lootObjectJson.move, CultureInfo.InvariantCulture);
                    weapon.FittingCost = float.Parse(lootObjectJson.fittingCost, CultureInfo.InvariantCulture);
                    weapon.Acc = float.Parse(lootObjectJson.acc, CultureInfo.InvariantCulture);
                    weapon.Crit = float.Parse(lootObjectJson.crit, CultureInfo.InvariantCulture);
                    weapon.CritDamage = float.Parse(lootObjectJson.critDmg, CultureInfo.InvariantCulture);
                    // repairCoin has no empty-string guard, so an empty value throws and drops the
                    // weapon, unlike the scrap and material counts below.
                    weapon.RepairCoin = Int32.Parse(lootObjectJson.repairCoin);

                   
                    weapon.ClassRequirement = new List<string>(lootObjectJson.classReq);
                    weapon.TurnIntoThisWhenBroken = lootObjectJson.turnIntoThisWhenBroken;
                    weapon.lootable = lootObjectJson.lootable;
                    weapon.Purchasable = Boolean.Parse(lootObjectJson.purchasable);
                    weapon.IsTwoHanded = lootObjectJson.isTwoHanded;
                    weapon.RepairMat = lootObjectJson.repairMat;
                    // An empty string becomes 0. Any other non-numeric text throws and drops the
                    // record.
                    weapon.RepairScrapCount = lootObjectJson.repairScrapCount == "" ? 0 : Int32.Parse(lootObjectJson.repairScrapCount);
                    weapon.RepairMatCount = lootObjectJson.repairMatCount == "" ? 0 : Int32.Parse(lootObjectJson.repairMatCount);
                    weapon.SetCost(Int32.Parse(lootObjectJson.value));
                    
                    // The resist, immune and vulnerability lists are optional. Entries are
                    // uppercased before the enum lookup, and empty strings are skipped.
                    if (lootObjectJson.resist != null)
                    {
                        foreach (string resist in lootObjectJson.resist)
                        {
                            if (resist != "")
                            { 
                                weapon.Resists.Add(Utility.GetEnumFromString<ResistType>(resist.ToUpperInvariant()));
                            }
                        }
                    }
                    if (lootObjectJson.immune != null)
                    {
                        foreach (string immune in lootObjectJson.immune)
                        {
                            if (immune != "")
                            {
                                weapon.Immunities.Add(Utility.GetEnumFromString<ResistType>(immune.ToUpperInvariant()));
                            }
                            
                        }
                    }

                    if (lootObjectJson.vulnerabilities != null)
                    {
                        foreach (string vulnerabilities in lootObjectJson.vulnerabilities)
                        {
                            if (vulnerabilities != "")
                            {
                                weapon.Vulnerabilities.Add(Utility.GetEnumFromString<ResistType>(vulnerabilities.ToUpperInvariant()));
                            }
                            
                        }
                    }
                    // The type list is created on first use.
                    if (Weapons.ContainsKey(weapon.WeaponType) == false)
                    {
                        Weapons[weapon.WeaponType] = new List<WeaponEquipment>();
                    }
                    Weapons[weapon.WeaponType].Add(weapon);
                    ItemDatabase[weapon.uniqueID] = weapon;

                    // A weapon with several class names is added to each class's list.
                    foreach(string className in weapon.ClassRequirement)
                    {
                        if(WeaponByClass.ContainsKey(className) == false)
                        {
                            WeaponByClass[className] = new List<WeaponEquipment>();
                        }
                        WeaponByClass[className].Add(weapon);
                    }
                }

            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the weapon.json file");
            }
        }

        // Sorts weapon types 0 to 7 by ascending cost. OrderBy is stable, so equal costs keep file
        // order. Each of the eight types needs at least one parsed weapon, because this loop sits
        // outside the try block and a missing key would end the coroutine before the segment is
        // reported.
        for (int i = 0; i < 8; i++)
        {
            Weapons[(WeaponTypeEnum)i] = Weapons[(WeaponTypeEnum)i].OrderBy(e => e.GetCost(false, false)).ToList();
        }

        // Marks the weapon segment complete only after the sort, so readers never see the unsorted
        // lists.
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.WeaponLootTablesLoaded);
    }

    /// <summary>
    /// Parses armor records the same way, filling Armor and ItemDatabase, then sorts each of the
    /// three armor types by cost before reporting the segment.
    /// </summary>
    IEnumerator _loadArmor()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/armor.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    ArmorEquipment armor = new ArmorEquipment(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon,
                        new List<ItemAttribute>(), lootObjectJson.uniqueId, (RarityTier)lootObjectJson.rarity, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isStealable);
                    // Special Json Sets
                    armor.ArmorType = Utility.GetEnumFromString<ArmorTypeEnum>(lootObjectJson.type);
                    // Armor has Def where weapons have attack values. The numeric fields use
                    // InvariantCulture parsing.
                    armor.Def = float.Parse(lootObjectJson.def, CultureInfo.InvariantCulture);
                    armor.Durability.SetBaseDurability(float.Parse(lootObjectJson.durability, CultureInfo.InvariantCulture));
                    armor.EvasionMod = float.Parse(lootObjectJson.eva, CultureInfo.InvariantCulture);
                    armor.MoveMod = float.Parse(lootObjectJson.move, CultureInfo.InvariantCulture);
                    armor.Speed = float.Parse(lootObjectJson.speed, CultureInfo.InvariantCulture);
                    armor.FittingCost = float.Parse(lootObjectJson.fittingCost, CultureInfo.InvariantCulture);
                    armor.ClassRequirement = new List<string>(lootObjectJson.classReq);
                    armor.TurnIntoThisWhenBroken = lootObjectJson.turnIntoThisWhenBroken;
                    
                    armor.Purchasable = Boolean.Parse(lootObjectJson.purchasable);
                    armor.lootable = lootObjectJson.lootable;
                    armor.SetCost(Int32.Parse(lootObjectJson.value));
                    armor.RepairMat = lootObjectJson.repairMat;
                    armor.RepairCoin = Int32.Parse(lootObjectJson.repairCoin);
                    armor.RepairScrapCount = lootObjectJson.repairScrapCount == "" ? 0 : Int32.Parse(lootObjectJson.repairScrapCount);
                    // Empty counts become 0, and other non-numeric text drops the record.
                    armor.RepairMatCount = lootObjectJson.repairMatCount == "" ? 0 : Int32.Parse(lootObjectJson.repairMatCount);

                    if (lootObjectJson.resist != null)
                    {
                        foreach (string resist in lootObjectJson.resist)
                        {
                            if (resist != "")
                            { 
                                armor.Resists.Add(Utility.GetEnumFromString<ResistType>(resist.ToUpperInvariant()));
                            }
                        }
                    }
                    if (lootObjectJson.immune != null)
                    {
                        foreach (string immune in lootObjectJson.immune)
                        {
                            // Immunities and vulnerabilities follow the same uppercase and
                            // skip-empty rule as resists.
                            if (immune != "") { armor.Immunities.Add(Utility.GetEnumFromString<ResistType>(immune.ToUpperInvariant())); }
                        }
                    }
                    if (lootObjectJson.vulnerabilities != null)
                    {
                        foreach (string vulnerabilities in lootObjectJson.vulnerabilities)
                        {
                            if (vulnerabilities != "") { armor.Vulnerabilities.Add(Utility.GetEnumFromString<ResistType>(vulnerabilities.ToUpperInvariant())); }
                        }
                    }

                    if (Armor.ContainsKey(armor.ArmorType) == false)
                    {
                        Armor[armor.ArmorType] = new List<ArmorEquipment>();
                    }
                    Armor[armor.ArmorType].Add(armor);
                    ItemDatabase[armor.uniqueID] = armor;
                }

            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the armor.json file");
            }
        }
        // Sorts armor types 0 to 2 by ascending cost. Each must have at least one parsed item or
        // the index outside the try block throws.
        for (int i = 0; i < 3; i++)
        {
            Armor[(ArmorTypeEnum)i] = Armor[(ArmorTypeEnum)i].OrderBy(e => e.GetCost(false, false)).ToList();
        }
        // Signals the armor segment after the sort.
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.ArmorLootTablesLoaded);
    }

    /// <summary>
    /// Parses offhand records into Offhand and ItemDatabase, then sorts offhand type 0 by cost.
    /// </summary>
    IEnumerator _loadOffhand()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/offhand.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    OffhandEquipment offhand = new OffhandEquipment(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon,
                        new List<ItemAttribute>(), lootObjectJson.uniqueId, (RarityTier)lootObjectJson.rarity, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isStealable);
                    // Special Json Sets
                    offhand.OffhandType = Utility.GetEnumFromString<OffhandTypeEnum>(lootObjectJson.type);
                    // Offhand fields mirror armor, and the numbers are parsed with
                    // InvariantCulture.
                    offhand.Def = float.Parse(lootObjectJson.def, CultureInfo.InvariantCulture);
                    offhand.Durability.SetBaseDurability(float.Parse(lootObjectJson.durability, CultureInfo.InvariantCulture));
                    offhand.EvasionMod = float.Parse(lootObjectJson.eva, CultureInfo.InvariantCulture);
                    offhand.MoveMod = float.Parse(lootObjectJson.move, CultureInfo.InvariantCulture);
                    offhand.Speed = float.Parse(lootObjectJson.speed, CultureInfo.InvariantCulture);
                    offhand.FittingCost = float.Parse(lootObjectJson.fittingCost, CultureInfo.InvariantCulture);
                    offhand.ClassRequirement = new List<string>(lootObjectJson.classReq);
                    offhand.TurnIntoThisWhenBroken = lootObjectJson.turnIntoThisWhenBroken;
                    
                    offhand.Purchasable = Boolean.Parse(lootObjectJson.purchasable);
                    offhand.lootable = lootObjectJson.lootable;

                    offhand.RepairMat = lootObjectJson.repairMat;
                    offhand.RepairCoin = Int32.Parse(lootObjectJson.repairCoin);
                    offhand.RepairScrapCount = lootObjectJson.repairScrapCount == "" ? 0 : Int32.Parse(lootObjectJson.repairScrapCount);
                    offhand.RepairMatCount = lootObjectJson.repairMatCount == "" ? 0 : Int32.Parse(lootObjectJson.repairMatCount);
                    // SetCost runs after the other fields. Its value field throws on non-numeric
                    // text and drops the record.
                    offhand.SetCost(Int32.Parse(lootObjectJson.value));
                    if (lootObjectJson.resist != null)
                    {
                        foreach (string resist in lootObjectJson.resist)
                        {
                            if (resist != "") { offhand.Resists.Add(Utility.GetEnumFromString<ResistType>(resist.ToUpperInvariant())); }
                        }
                    }
                    if (lootObjectJson.immune != null)
                    {
                        foreach (string immune in lootObjectJson.immune)
                        {
                            if (immune != "") { offhand.Immunities.Add(Utility.GetEnumFromString<ResistType>(immune.ToUpperInvariant())); }
                        }
                    }
                    if (lootObjectJson.vulnerabilities != null)
                    {
                        foreach (string vulnerabilities in lootObjectJson.vulnerabilities)
                        {
                            if (vulnerabilities != "") { offhand.Vulnerabilities.Add(Utility.GetEnumFromString<ResistType>(vulnerabilities.ToUpperInvariant())); }
                        }
                    }


                    // The type list is created on first use.
                    if (Offhand.ContainsKey(offhand.OffhandType) == false)
                    {
                        Offhand[offhand.OffhandType] = new List<OffhandEquipment>();
                    }

                    Offhand[offhand.OffhandType].Add(offhand);
                    ItemDatabase[offhand.uniqueID] = offhand;
                }

            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the offhand.json file");
            }
        }
        // Sorts only offhand type 0, which needs at least one parsed item for this index to
        // succeed.
        for (int i = 0; i < 1; i++)
        {
            Offhand[(OffhandTypeEnum)i] = Offhand[(OffhandTypeEnum)i].OrderBy(e => e.GetCost(false, false)).ToList();
        }
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.OffhandLootTablesLoaded);
    }

    /// <summary>
    /// Parses trade goods and indexes them by tag, store tag, ResourceId and the generic-drop list.
    /// </summary>
    IEnumerator _loadResources()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/resources.json");

        // Seeds lists for enum values 0 to 17 and for Other, so the Add by ResourceId below works
        // for those kinds. A type outside them throws inside the try block and the record is
        // skipped.
        for(int i = 0; i < 18; i++)
        {
            ResourcesByEnumId[(ResourceId)(i)] = new List<string>();
        }
        ResourcesByEnumId[ResourceId.Other] = new List<string>();

        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    
                    // Every resource is created as Common rarity, whatever the JSON says.
                    TradeGoodItem tradeGood = new TradeGoodItem(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon, lootObjectJson.maxStack,
                     ItemType.Resource, new List<ItemAttribute>(), lootObjectJson.uniqueId, RarityTier.Common, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isGenericDrop, lootObjectJson.isStealable);
                    // Special Json Sets
                   
                    tradeGood.TradeGood = Utility.GetEnumFromString<ResourceId>(lootObjectJson.type);
                    tradeGood.SetCost(Int32.Parse(lootObjectJson.value));
                    // Only the text false, in any case, disables discarding. Any other value,
                    // including an empty string, leaves it enabled.
                    int tmpVal = lootObjectJson.canDiscard.ToLowerInvariant() == "false" ? 0 : 1;
                    tradeGood.CanDiscard = (tmpVal == 0) ? false : true;
                    // An exact lowercase match, unlike bool.Parse elsewhere. Here True gives false
                    // instead of throwing.
                    tradeGood.Purchasable = lootObjectJson.purchasable == "true" ? true : false;
                    // The last matching tag among rare, food and luxury sets the type, so tags
                    // food and luxury give Luxury. Every tag, matched or not, is also indexed.
                    foreach (string tag in tradeGood.tags)
                    {
                        if (tag == "rare")
                        {
                            tradeGood.TradeGoodType = TradeGoodTypeEnum.Rare;
                        }
                        else if (tag == "food")
                        {
                            tradeGood.TradeGoodType = TradeGoodTypeEnum.Food;
                        }
                        else if (tag == "luxury")
                        {
                            tradeGood.TradeGoodType = TradeGoodTypeEnum.Luxury;
                        }

                        if (ResourcesIdsByTag.ContainsKey(tag) == false)
                        {
                            ResourcesIdsByTag[tag] = new List<string>();
                        }
                        ResourcesIdsByTag[tag].Add(lootObjectJson.uniqueId);

                        // Only purchasable resources enter the store index that
                        // GetRegionalResources prefers.
                        if (tradeGood.Purchasable)
                        {
                            if (StoreResourcesIdsByTag.ContainsKey(tag) == false)
                            {
                                StoreResourcesIdsByTag[tag] = new List<string>();
                            }
                            StoreResourcesIdsByTag[tag].Add(lootObjectJson.uniqueId);
                        }
                    }
                    if (tradeGood.IsGenericDrop)
                    {
                        GenericDropResources.Add(tradeGood.uniqueID);
                    }
                    // Listed under its ResourceId so GetResourceItemsById can return every item of
                    // that kind.
                    ResourcesByEnumId[tradeGood.TradeGood].Add(tradeGood.uniqueID);
                    Resources[tradeGood.uniqueID] = tradeGood;
                    ItemDatabase[tradeGood.uniqueID] = tradeGood;
                }

            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the resources.json file");
            }
        }
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.ResourcesLootTablesLoaded);
    }

    /// <summary>
    /// Parses readables, all as Common rarity with their extra text, into ReadableItems and
    /// ItemDatabase.
    /// </summary>
    IEnumerator _loadReadables()
    {
        while (!DynamicDataManager.Instance.IsSigmentLoaded(DynamicDataIsLoadedEnum.ItemArtLoaded)) yield return null;
        List<string> data = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Items/Loot/readables.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                LootObjectJson lootObjectJson = JsonConvert.DeserializeObject<LootObjectJson>(data[i]);
                if (lootObjectJson != null)
                {
                    ReadableItem readableItem = new ReadableItem(lootObjectJson.name, lootObjectJson.description, lootObjectJson.icon,
                        lootObjectJson.extraText, lootObjectJson.uniqueId, RarityTier.Common, lootObjectJson.tags, lootObjectJson.chanceToLootFromSpecialEnemy, lootObjectJson.isStealable);
                    // Value is parsed as an integer, and non-numeric text drops this readable.
                    readableItem.SetCost(Int32.Parse(lootObjectJson.value));
                    ReadableItems[readableItem.uniqueID] = readableItem;
                    ItemDatabase[readableItem.uniqueID] = readableItem;
                }

            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the resources.json file");
            }
        }
        // Marks the readable segment complete after every record has been tried.
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.ReadableTextLootTablesLoaded);
    }

    #endregion
    /// <summary>
    /// Draws a copy of a lootable armor of the given type. Inside a dungeon with a cached quest,
    /// the pool narrows to the difficulty band, but only when that band holds something. Otherwise
    /// all lootable armor of the type stays eligible, and an empty pool makes the index throw.
    /// </summary>
    public ArmorEquipment GetArmorByType(ArmorTypeEnum type)
    {
        List<Item> armors = new List<Item>(Armor[type]);
        armors.RemoveAll(d => !d.lootable);

        
        if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            if (PartyManager.Instance.CurrentCachedQuest != null)
            {
                // includeAllPrevTiers is left false, so at difficulty 5 the band can be exactly
                // rarity 3 or 4.
                List<Item> appropriateArmors = new List<Item>(GetDungeonAppropriateItems(new List<Item>(armors)));
                if (appropriateArmors.Count > 0)
                {
                    armors = appropriateArmors;
                }
            }
        }

        return (ArmorEquipment)armors[UnityEngine.Random.Range(0, armors.Count)].getCopy();
    }

    /// <summary>
    /// A tier of -1, or 5 and above, asks for dungeon-based selection, which applies only inside a
    /// dungeon with a cached quest. Every other case filters to the exact tier and falls back to
    /// all lootable weapons of the type when none match. For example, -1 on the world map removes
    /// everything and then falls back.
    /// </summary>
    public WeaponEquipment GetWeaponByType(WeaponTypeEnum type, int tier)
    {
        List<Item> weapons = new List<Item>(Weapons[type]);
        weapons.RemoveAll(d => !d.lootable);

        bool filteredForDungeon = false;
        if (tier == -1 || tier >= 5)
        {
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                if (PartyManager.Instance.CurrentCachedQuest != null)
                {
                    List<Item> appropriateWeapons = new List<Item>(GetDungeonAppropriateItems(new List<Item>(weapons)));
                    if (appropriateWeapons.Count > 0)
                    {
                        weapons = appropriateWeapons;
                    }
                    // Set even when the band was empty, so the exact-tier filter is skipped and
                    // all lootable weapons of the type stay eligible.
                    filteredForDungeon = true;
                }
            }
        }

        if (!filteredForDungeon)
        {
            weapons.RemoveAll(d => (int)d.rarity != tier);

            if (weapons.Count == 0)
            {
                // Rebuilt from the full type list because the tier filter has already emptied the
                // working list.
                weapons = new List<Item>(Weapons[type]);
                weapons.RemoveAll(d => !d.lootable);
            }
        }

        // Returns a copy, so the caller can change durability or other fields without altering the
        // template.
        return (WeaponEquipment)weapons[UnityEngine.Random.Range(0, weapons.Count)].getCopy();
    }

    /// <summary>
    /// Writes a count and then each item for the generic table, then the same for readables.
    /// LoadData reads them back in that order, so the two sections must stay in sequence.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        //dynamic gen items
        writer.Write(DynamicGenericItems.Values.Count);
        // Only runtime-added items are written. Items from the JSON files are rebuilt by the
        // loaders instead.
        foreach (Item item in DynamicGenericItems.Values)
        {
            item.SaveData(writer);
        }
        // dynamic readables
        writer.Write(DynamicReadableItems.Values.Count);
        foreach (Item item in DynamicReadableItems.Values)
        {
            ((ReadableItem)item).SaveData(writer);
        }
    }

    /// <summary>
    /// Reads the two sections in the order SaveData wrote them, each count followed by that many
    /// items. Each item goes through AddItem or AddReadableItem, so it re-enters ItemDatabase and
    /// the dynamic tables, and any id already present is logged and replaced.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        int count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            // Generic entries are rebuilt as base Item objects, and readables below as
            // ReadableItem.
            Item tmpItem = new Item();
            tmpItem.LoadData(reader);
            AddItem(tmpItem);
        }

        // The second count begins the readable section that follows the generic items.
        count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            ReadableItem tmpItem = new ReadableItem();
            tmpItem.LoadData(reader);
            AddReadableItem(tmpItem);
        }
    }
}
