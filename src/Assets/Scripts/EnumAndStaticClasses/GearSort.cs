/*
 * Gear sort orders: by rarity, or by cost from high or low.
 */
using UnityEngine;

public enum GearSort
{
    Rarity, CostHigh, CostLow
}
