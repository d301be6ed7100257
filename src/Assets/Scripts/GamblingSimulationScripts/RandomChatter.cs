/*
 * Loads chatter lines from randomChatter.json at Awake and groups them by NPC type, then shows
 * them as temporary dialogue panels. StartDialogue spawns a panel under a transform, gives it a
 * random line for the type and tracks it. Update destroys and drops tracked panels once they are
 * gone or report CanProceed. Instance finds the scene component on first use.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class RandomChatter
{
    public NpcType NPC;
    public string Dialogue;
}

class RandomChatterManager : MonoBehaviour
{
    Dictionary<NpcType, List<RandomChatter>> _ChatterDictionary = new Dictionary<NpcType, List<RandomChatter>>();
    public IDictionary<NpcType, List<RandomChatter>> ChatterDictionary{ get { return _ChatterDictionary; } }

    List<DynamicDialogueUiPanel> CurrentDialogues = new List<DynamicDialogueUiPanel>();

    private static RandomChatterManager _instance;
    public static RandomChatterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RandomChatterManager)) as RandomChatterManager;
            }

            return _instance;
        }
    }
    public void Awake()
    {
        GetHouseDataFromFile();
    }

    private void GetHouseDataFromFile()
    {
        int cnt = 0;
        string data = new StreamReader(GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/randomChatter.json").ReadToEnd();

        List<string> jsonObjects = new List<string>();

        StringBuilder jsonObject = new StringBuilder();
        // Brace depth rises on '{' and falls on '}', and every character is buffered. The buffer
        // is emitted whenever depth is zero on a non-space character, so each top-level object
        // becomes one string.
        foreach (char c in data)
        {
            if (c == '{')
            {
                cnt++;
            }
            else if (c == '}')
            {
                cnt--;
            }
            jsonObject.Append(c);
            if (cnt == 0 && c != ' ')
            {
                jsonObjects.Add(jsonObject.ToString());
                jsonObject = new StringBuilder();
            }
        }

        // Only NpcType value 0 gets a list, so an entry for any other type throws at the Add below
        // and lands in the catch.
        for (int i = 0; i < 1; i++)
        {
            _ChatterDictionary[(NpcType)i] = new List<RandomChatter>();
        }


        RandomChatter data4 = null;
        for (int i = 0; i < jsonObjects.Count; i++)
        {
            try
            {
                RandomChatterJsonObject data3 = JsonConvert.DeserializeObject<RandomChatterJsonObject>(jsonObjects[i]);
                if (data3 != null)
                {
                    data4 = new RandomChatter();
                    data4.Dialogue = data3.Dialogue;
                    data4.NPC = Utility.GetEnumFromString<NpcType>(data3.NPC);

                    _ChatterDictionary[data4.NPC].Add(data4);
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the randomChatter.json file properly. Double check the NPC properties");
            }
        }
    }

    public void StartDialogue(NpcType type, Transform loc)
    {
        GameObject temp = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity);
        // worldPositionStays false keeps the prefab's local layout relative to loc.
        temp.GetComponent<RectTransform>().SetParent(loc, false);
        DynamicDialogueUiPanel dialogue  = temp.GetComponent<DynamicDialogueUiPanel>();
        dialogue.ForceCharacterTalking(loc);
        dialogue.SetText(Instance.GetRandomDialogue(type),4f);
        CurrentDialogues.Add(dialogue);
    }

    public string GetRandomDialogue(NpcType type)
    {
        // Integer Random.Range excludes its maximum, so the index runs from 0 to Count-1. An empty
        // list, or a type with no list, throws.
        return _ChatterDictionary[type][UnityEngine.Random.Range(0, _ChatterDictionary[type].Count)].Dialogue;
    }

    public void Update()
    {
        for(int i = 0; i < CurrentDialogues.Count;i++)
        {
            // Unity's overloaded == treats destroyed objects as null, so panels destroyed
            // elsewhere are just dropped. Live panels that report CanProceed are destroyed first.
            if(CurrentDialogues[i] == null || CurrentDialogues[i].gameObject == null || CurrentDialogues[i].CanProceed)
            {
                if (CurrentDialogues[i] != null && CurrentDialogues[i].gameObject != null)
                {
                    Destroy(CurrentDialogues[i].gameObject);
                }
                // i-- makes the next pass check the element that shifted into this slot.
                CurrentDialogues.RemoveAt(i--);
            }
        }
    }

    private class RandomChatterJsonObject
    {
        public string NPC;
        public string Dialogue;
    }

}
