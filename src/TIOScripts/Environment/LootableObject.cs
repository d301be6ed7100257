/*
 * Holds loot container data: an object name, a list of LootDetails and a key index that defaults
 * to -1. The LootableObject component itself has no members.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class LootableObjectData
{
    public string ObjectName = "";
    public List<LootDetails> Contents = new List<LootDetails>();
    public int KeyIndexRequired = -1;
}

class LootableObject : MonoBehaviour
{

}
