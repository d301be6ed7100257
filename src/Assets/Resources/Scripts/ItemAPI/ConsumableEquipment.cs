/*
 * A consumable item that adds four settings to the base item: its consumable type, whether it
 * applies to everyone, a resource it converts to at the end of a dungeon, and whether it can drop.
 * SaveData and LoadData write and read these after the base data, in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class ConsumableEquipment : Item
{
    public ConsumableTypeEnum ConsumableType;
    public bool AppliesToEveryone;
    public string ConvertsToResourceAtEndOfDungeon = "";
    public bool CanDrop = true;

    public ConsumableEquipment()
    {
    }

    public ConsumableEquipment(string name, string desc, string iconName, List<ItemAttribute> itemAttributes, string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
        : base(name, desc, iconName, 99, ItemType.Consumable, itemAttributes, uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
        // Consumables built through this constructor are discardable; the parameterless
        // constructor does not set CanDiscard.
        this.CanDiscard = true;
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        // These must be written in exactly the order LoadData reads them back.
        writer.Write<ConsumableTypeEnum>(ConsumableType);
        writer.Write<bool>(AppliesToEveryone);
        writer.Write<string>(ConvertsToResourceAtEndOfDungeon);
        writer.Write<bool>(CanDrop);
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        ConsumableType = reader.Read<ConsumableTypeEnum>();
        AppliesToEveryone = reader.Read<bool>();
        ConvertsToResourceAtEndOfDungeon = reader.Read<string>();
        CanDrop = reader.Read<bool>();
    }
}
