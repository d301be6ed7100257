/*
 * An item holding long-form text that it appends to the base item's save data as a count followed
 * by each string, and reads back in the same order.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class ReadableItem : Item
{
    public string[] LongFormText;

    public ReadableItem()
    {
    }

    public ReadableItem(string name, string desc, string iconName, string[] longFormText, string uId, RarityTier rare, string[] tags, float chanceToLootFromSpecialEnemy, bool isStealable)
        : base(name, desc, iconName, 99, ItemType.Readable, new List<ItemAttribute>(), uId, rare, tags, chanceToLootFromSpecialEnemy, isStealable)
    {
        this.LongFormText = longFormText;
    }

    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);
        // LongFormText must not be null here. A zero-length array writes only the count 0, and
        // LoadData then rebuilds an empty array of that size.
        writer.Write(LongFormText.Length);
        for (int i = 0; i < LongFormText.Length; i++) { writer.Write(LongFormText[i]); }
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);
        int stringArrSize = reader.Read<int>();
        LongFormText = new string[stringArrSize];
        for (int i = 0; i < stringArrSize; i++) { LongFormText[i] = reader.Read<string>(); }
    }
}
