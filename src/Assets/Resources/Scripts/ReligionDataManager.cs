/*
 * Loads the religion definitions from WorldSim/religions.json in the data folder on Awake. It cuts
 * the text into top-level JSON objects by brace depth and deserializes each into ReligionStats,
 * kept both in load order and by UniqueId. It then reports ReligionLoaded to DynamicDataManager;
 * other code reaches it through the lazily found Instance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

class ReligionDataManager : MonoBehaviour
{
    private static ReligionDataManager _instance;

    Dictionary<string, ReligionStats> _ReligionsDictionary = new Dictionary<string, ReligionStats>();
    public IDictionary<string, ReligionStats> ReligionsDictionary
    {
        get
        {
            return _ReligionsDictionary;
        }
    }

    private List<ReligionStats> _Religions = new List<ReligionStats>();
    public IList<ReligionStats> Religions
    {
        get
        {
            return _Religions;
        }
    }

    public static ReligionDataManager Instance
    {
        get
        {
            // Looked up once from the scene and cached; stays null when no ReligionDataManager
            // exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ReligionDataManager)) as ReligionDataManager;
            }

            return _instance;
        }
    }

    public void Awake()
    {
        GetHouseDataFromFile();
    }

    void GetHouseDataFromFile()
    {
        int count = 0;

        var stream = new StreamReader(GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/religions.json");
        var str = stream.ReadToEnd();


        List<string> allObjects = new List<string>();
        var caretBuilder = new StringBuilder();
        // Brace depth counting keeps nested objects inside their parent; a chunk is cut each time
        // depth is back at zero on a non-space character.
        for (int i = 0; i < str.Length; ++i)
        {
            if (str[i] == '{')
            {
                count++;
            }
            else if (str[i] == '}')
            {
                count--;
            }
            caretBuilder.Append(str[i]);
            if (count == 0 && str[i] != ' ')
            {
                allObjects.Add(caretBuilder.ToString());
                caretBuilder = new StringBuilder();
            }
        }

        for (int i = 0; i < allObjects.Count; ++i)
        {
            var deserialized = JsonConvert.DeserializeObject<ReligionStats>(allObjects[i]);
            // Null results are skipped; a repeated UniqueId keeps both entries in the list while
            // the dictionary holds the later one.
            if (deserialized != null)
            {
                _Religions.Add(deserialized);
                _ReligionsDictionary[deserialized.UniqueId] = deserialized;
            }
        }
        DynamicDataManager.Instance.LoadingSegmentComplete(DynamicDataIsLoadedEnum.ReligionLoaded);
    }

    public ReligionStats GetRandomReligion()
    {
        // Integer Range excludes the upper bound, so the index runs from 0 to Count-1; with no
        // religions loaded the indexing throws.
        return _Religions[UnityEngine.Random.Range(0, _Religions.Count)];
    }
}
