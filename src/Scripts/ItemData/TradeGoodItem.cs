/*
 * Extends Item with the trade good it stands for and a price multiplier that scales the base cost.
 * Its own fields are saved and loaded after the base item data.
 */
using System.Collections.Generic;

/// <summary>
/// A resource bought and sold between cities (grain, iron, furs...) or a crafting material (scrap).
/// PriceMultiplier is a city's mark-up on a good it sells for more.
/// </summary>
public class TradeGoodItem : Item
{
    public ResourceId TradeGood;
    public TradeGoodTypeEnum TradeGoodType;
    public bool IsGenericDrop;
    /// <summary>
    /// Defaults to 1, so an item whose multiplier is never changed costs exactly the base price.
    /// </summary>
    public float PriceMultiplier = 1f;

    public TradeGoodItem()
    {
    }

    public TradeGoodItem(string name, string desc, string iconName, int maxStack, ItemType type, List<ItemAttribute> itemAttributes,
        string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isGenericDrop, bool isStealable)
        : base(name, desc, iconName, maxStack, type, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
        IsGenericDrop = isGenericDrop;
    }

    public override int GetCost(bool showSellPrice = false, bool checkWorldEvents = true)
    {
        // The base price is computed first and then scaled and rounded: a base cost of 40 with a
        // multiplier of 1.25 gives 50.
        return Utility.RoundToInt(base.GetCost(showSellPrice, checkWorldEvents) * PriceMultiplier);
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        // These fields are written after the base data in the same order LoadData reads them.
        // Changing one order without the other misaligns every later read.
        writer.Write(TradeGood);
        writer.Write(TradeGoodType);
        writer.Write(IsGenericDrop);
        writer.Write(PriceMultiplier);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        TradeGood = reader.Read<ResourceId>();
        TradeGoodType = reader.Read<TradeGoodTypeEnum>();
        IsGenericDrop = reader.Read<bool>();
        PriceMultiplier = reader.Read<float>();
    }
}
