/*
 * Holds a dungeon's size, floor count and ordered list of loot entries. LootDetails records
 * whether one loot spot has been looted and the id of its unique item.
 */
using System.Collections.Generic;
using UnityEngine;

public class LootDetails
{
    public bool looted;
    /// <summary>
    /// Stays ShortGuid.Empty until an item id is assigned.
    /// </summary>
    public ShortGuid uniqueItemId = ShortGuid.Empty;
}

public class DungeonDetails
{
    private DungeonSize mDungeonSize;
    private int mNumFloors;

    public DungeonSize Size
    {
        get
        {
            return mDungeonSize;
        }
    }

    public int NumLoot
    {
        get
        {
            // Counts only the entries added through AddToLootTable.
            return mLootableObjects.Count;
        }
    }

    public int NumFloors
    {
        get
        {
            return mNumFloors;
        }
    }

    private List<LootDetails> mLootableObjects = new List<LootDetails>();

    public DungeonDetails(DungeonSize size, int numFloors)
    {
        mDungeonSize = size;
        mNumFloors = numFloors;
    }

    /// <summary>
    /// Insertion order sets each entry's index for GetLoot.
    /// </summary>
    public void AddToLootTable(LootDetails loot)
    {
        mLootableObjects.Add(loot);
    }

    public void GenerateLoot()
    {
        switch (mDungeonSize)
        {
            case DungeonSize.SMALL:
                Random.Range(2, 5);
                break;
            case DungeonSize.MEDIUM:
                Random.Range(4, 7);
                break;
            case DungeonSize.LARGE:
                Random.Range(6, 9);
                break;
            case DungeonSize.HUMONGOUS:
                Random.Range(8, 11);
                break;
        }
    }

    /// <summary>
    /// Valid indices run from 0 to NumLoot minus 1; any other index makes the List indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public LootDetails GetLoot(int index)
    {
        return mLootableObjects[index];
    }

    public void SaveData(ES2Writer writer)
    {
    }

    public void LoadData(ES2Reader reader)
    {
    }
}
