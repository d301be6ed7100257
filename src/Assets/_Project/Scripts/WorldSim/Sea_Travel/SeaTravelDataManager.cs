/*
 * Loads the hireable ships from boatsForHire.json in the data folder when the scene object wakes,
 * and hands out a random one on request. The file text is split into top-level JSON objects by
 * counting braces. Json.NET turns each chunk into a ShipsToHireData, which is wrapped in a
 * ShipsToHire and kept both in a list and in a by-name dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class ShipsToHireData
{
    public string Name;
    public string Description;
    public float Speed;
    public float Defenses;
    public float Cost;
}

public class ShipsToHire
{
    public ShipsToHireData Data;
    public int TimesUsed;
}

    
class SeaTravelDataManager : MonoBehaviour
{
    private static SeaTravelDataManager _instance;

    public IList<ShipsToHire> Ships
    {
        get { return _Ships; }
    }
    
    /// <summary>
    /// Keyed by ship name; a later ship with the same name replaces the earlier one here, while
    /// both stay in _Ships.
    /// </summary>
    private Dictionary<string, ShipsToHire> ShipsDictionary = new Dictionary<string, ShipsToHire>();
    private List<ShipsToHire> _Ships = new List<ShipsToHire>();

    public static SeaTravelDataManager Instance
    {
        get
        {
            // Located in the scene on first use and cached; stays null if no such component
            // exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SeaTravelDataManager)) as SeaTravelDataManager;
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
        // Brace depth. A chunk is cut each time the depth is back at zero after a non-space
        // character, so objects written back to back become separate entries.
        int numOpen = 0;//So I can split the data
        
        var reader = new StreamReader(GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/boatsForHire.json");
        var inputData = reader.ReadToEnd();

        List<string> jsonData = new List<string>();

        StringBuilder tempB = new StringBuilder();
        foreach(char c in inputData)
        {
            if(c == '{')
            {
                numOpen++;
            }
            else if(c == '}')
            {
                numOpen--;

            }
            tempB.Append(c);
            if(numOpen == 0 && c != ' ')
            {
                jsonData.Add(tempB.ToString());
                tempB = new StringBuilder();
            }
        }

        for (int i = 0; i < jsonData.Count; i++)
        {
            var tempData = JsonConvert.DeserializeObject<ShipsToHireData>(jsonData[i]);
            // Chunks that deserialize to null are skipped.
            if (tempData != null)
            {
                ShipsToHire tempShip = new ShipsToHire();
                tempShip.Data = tempData;
                _Ships.Add(tempShip);
                ShipsDictionary[tempShip.Data.Name] = tempShip;
            }
        }
    }

    public ShipsToHire GetRandomBoat()
    {
        // Integer Random.Range excludes the upper bound, so every index from 0 to Count-1 can be
        // picked; at least one ship must be loaded or the indexing fails.
        return _Ships[UnityEngine.Random.Range(0, _Ships.Count)];
    }
}
