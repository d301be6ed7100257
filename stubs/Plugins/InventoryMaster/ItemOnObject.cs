// Stand-in for Inventory Master's ItemOnObject: the component on an item's UI object that holds the item it shows.
// (It holds the game's own Item, so Assembly-CSharp.csproj builds it with the game's scripts.)
using UnityEngine;

public class ItemOnObject : MonoBehaviour
{
    public Item item;
}
