using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

/// <summary>
/// The root of every item the game holds (gear, consumables, trade goods, readables). uniqueID names the item's kind in
/// the loot tables; generatedUniqueId names this one copy. The lower-case item* members keep the Inventory Master names
/// the inventory screens read.
/// </summary>
public class Item
{
    /// <summary>share of an item's value a merchant pays for it</summary>
    public const float SELL_PRICE_PERCENT = 0.5f;

    public string itemName = "";
    public string itemDesc = "";
    public string iconName = "";
    public int maxStack = 1;
    public int itenCount = 1;
    public ItemType itemType;
    public List<ItemAttribute> itemAttributes = new List<ItemAttribute>();

    public string uniqueID = "";
    public ShortGuid generatedUniqueId = ShortGuid.NewGuid();
    public RarityTier rarity;
    public string[] tags = new string[0];
    public float ChanceToLootFromSpecialEnemy;
    public bool IsStealable;

    public bool lootable = true;
    public bool Purchasable;
    public bool CanDiscard;
    /// <summary>merchants pay the full cost for it (quest goods)</summary>
    public bool onlySellsAtCost;
    /// <summary>the city the item was bought in</summary>
    public string PurchasedFromRegion = "";

    public bool UsableInCombat;
    public bool Castable;
    public string RequiredPerk = "";
    public CharacterTrait RequiredTrait = CharacterTrait.NONE;
    public string LackTraitToUseMessage = "";

    protected internal int mCost;

    public Item()
    {
    }

    public Item(string name, string desc, string iconName, int maxStack, ItemType type, List<ItemAttribute> itemAttributes,
        string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
    {
        itemName = name;
        itemDesc = desc;
        this.iconName = iconName;
        this.maxStack = maxStack;
        itemType = type;
        this.itemAttributes = itemAttributes ?? new List<ItemAttribute>();
        uniqueID = uId;
        rarity = rare;
        this.tags = tags ?? new string[0];
        ChanceToLootFromSpecialEnemy = chanceToLootFromSpecialEnemy;
        IsStealable = isStealable;
    }

    /// <summary>the item's name in the current language (itemName is a term, or the name itself)</summary>
    public string DisplayName
    {
        get
        {
            string translation = LocalizationManager.GetTranslation(itemName);
            return string.IsNullOrEmpty(translation) ? itemName : translation;
        }
    }

    public string ItemNameWithColors => "<color=#" + GetRarityColor() + ">" + DisplayName + "</color>";

    public string ItemRarityWithColors => "<color=#" + GetRarityColor() + ">" + rarity + "</color>";

    public bool IsConsumable => itemType == ItemType.Consumable;

    private string GetRarityColor()
    {
        switch (rarity)
        {
            case RarityTier.Rare: return "4a90e2";
            case RarityTier.Epic: return "a35ee8";
            case RarityTier.Legendary: return "f08c28";
            case RarityTier.Masterwork: return "e8c547";
            default: return "ffffff";
        }
    }

    /// <summary>the item's icon, from the item art loaded by the DynamicDataManager</summary>
    public DynamicArt itemIcon
    {
        get
        {
            DynamicArt art = null;
            if (iconName != null && DynamicDataManager.Instance.ItemArt.TryGetValue(iconName, out art))
                return art;
            return new DynamicArt { Name = iconName };
        }
    }

    public void SetCost(int cost)
    {
        mCost = cost;
    }

    /// <summary>what the item costs to buy, or what a merchant pays for it (showSellPrice); checkWorldEvents applies the
    /// buy/sell price changes of the regional events</summary>
    public virtual int GetCost(bool showSellPrice = false, bool checkWorldEvents = true)
    {
        float cost = mCost;
        if (showSellPrice && !onlySellsAtCost)
            cost *= SELL_PRICE_PERCENT;

        if (checkWorldEvents && GuildManager.Instance != null)
        {
            cost *= GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(
                showSellPrice ? WorldEventEffectsEnum.SellPriceChange : WorldEventEffectsEnum.BuyPriceChange);
        }

        return Utility.RoundToInt(cost);
    }

    /// <summary>the price before the regional events change it</summary>
    public int GetBaseCost(bool showSellPrice)
    {
        return GetCost(showSellPrice, false);
    }

    /// <summary>the price as shown: green when the regional events raise what the guild gets, red when they lower it</summary>
    public string GetCostDisplay(bool showSellPrice, bool checkWorldEvents)
    {
        int cost = GetCost(showSellPrice, checkWorldEvents);
        int baseCost = GetBaseCost(showSellPrice);
        string text = cost + " " + Utility.CoinAbbrev;
        if (cost == baseCost)
            return text;
        bool better = showSellPrice ? cost > baseCost : cost < baseCost;
        return "<color=#" + (better ? Utility.BetterGearColor : "cc0000") + ">" + text + "</color>";
    }

    /// <summary>a new copy of this kind of item, with its own generatedUniqueId</summary>
    public virtual Item getCopy()
    {
        Item copy = (Item)MemberwiseClone();
        copy.generatedUniqueId = ShortGuid.NewGuid();
        copy.itemAttributes = new List<ItemAttribute>(itemAttributes);
        return copy;
    }

    public virtual void SaveData(ES2Writer writer)
    {
        writer.Write(itemName);
        writer.Write(itemDesc);
        writer.Write(iconName);
        writer.Write(maxStack);
        writer.Write(itenCount);
        writer.Write(itemType);
        writer.Write(itemAttributes.Count);
        foreach (ItemAttribute attribute in itemAttributes)
        {
            writer.Write(attribute.attributeName);
            writer.Write(attribute.attributeValue);
        }
        writer.Write(uniqueID);
        writer.Write(generatedUniqueId.Value);
        writer.Write(rarity);
        writer.Write(tags.Length);
        foreach (string tag in tags)
        {
            writer.Write(tag);
        }
        writer.Write(ChanceToLootFromSpecialEnemy);
        writer.Write(IsStealable);
        writer.Write(lootable);
        writer.Write(Purchasable);
        writer.Write(CanDiscard);
        writer.Write(onlySellsAtCost);
        writer.Write(PurchasedFromRegion ?? "");
        writer.Write(UsableInCombat);
        writer.Write(Castable);
        writer.Write(RequiredPerk);
        writer.Write(RequiredTrait);
        writer.Write(LackTraitToUseMessage);
        writer.Write(mCost);
    }

    public virtual void LoadData(ES2Reader reader)
    {
        itemName = reader.Read<string>();
        itemDesc = reader.Read<string>();
        iconName = reader.Read<string>();
        maxStack = reader.Read<int>();
        itenCount = reader.Read<int>();
        itemType = reader.Read<ItemType>();
        itemAttributes = new List<ItemAttribute>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            string attributeName = reader.Read<string>();
            itemAttributes.Add(new ItemAttribute(attributeName, reader.Read<int>()));
        }
        uniqueID = reader.Read<string>();
        generatedUniqueId = new ShortGuid(reader.Read<string>());
        rarity = reader.Read<RarityTier>();
        count = reader.Read<int>();
        tags = new string[count];
        for (int i = 0; i < count; i++)
        {
            tags[i] = reader.Read<string>();
        }
        ChanceToLootFromSpecialEnemy = reader.Read<float>();
        IsStealable = reader.Read<bool>();
        lootable = reader.Read<bool>();
        Purchasable = reader.Read<bool>();
        CanDiscard = reader.Read<bool>();
        onlySellsAtCost = reader.Read<bool>();
        PurchasedFromRegion = reader.Read<string>();
        UsableInCombat = reader.Read<bool>();
        Castable = reader.Read<bool>();
        RequiredPerk = reader.Read<string>();
        RequiredTrait = reader.Read<CharacterTrait>();
        LackTraitToUseMessage = reader.Read<string>();
        mCost = reader.Read<int>();
    }
}
