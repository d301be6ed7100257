/*
 * Supplies random person and place names from word lists in a JSON file under the data folder. The
 * first use of Instance loads the lists and caches them. Each getter then draws one random entry
 * through Pick, so an empty or missing list yields an empty string rather than an error.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Random names for people and places, from the word lists in Data/Names/names.json
/// ({ "MaleFirstNames": [...], "FemaleFirstNames": [...], "LastNames": [...], "LocationPrefixes": [...], "LocationSuffixes": [...] }).
/// </summary>
public class IronOathNameGenerator
{
    private static IronOathNameGenerator _instance;
    public static IronOathNameGenerator Instance
    {
        get
        {
            if (_instance == null)
            {
                // Loaded on first access and cached for the rest of the run, so later edits to the
                // file are not seen.
                _instance = Load();
            }
            return _instance;
        }
    }

    public string[] MaleFirstNames = new string[0];
    public string[] FemaleFirstNames = new string[0];
    public string[] LastNames = new string[0];
    public string[] LocationPrefixes = new string[0];
    public string[] LocationSuffixes = new string[0];

    private static IronOathNameGenerator Load()
    {
        string file = GlobalPrefabs.Instance.DATA_FOLDER + "Names/names.json";
        if (!File.Exists(file))
        {
            Debug.LogWarning("Missing data file " + file);
            // With no file, every list stays empty and every name comes back as "".
            return new IronOathNameGenerator();
        }
        // JSON keys fill the public arrays by name, and a key the file omits keeps its empty
        // array.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<IronOathNameGenerator>(File.ReadAllText(file));
    }

    private static string Pick(string[] list)
    {
        return list.Length > 0 ? list[Random.Range(0, list.Length)] : "";
    }

    public string GetHumanMaleFirstName()
    {
        return Pick(MaleFirstNames);
    }

    public string GetHumanFemaleFirstName()
    {
        return Pick(FemaleFirstNames);
    }

    public string GetHumanLastName()
    {
        return Pick(LastNames);
    }

    public string GetLocationName()
    {
        // No separator is added: prefix "Oak" and suffix "ford" give "Oakford", and an empty
        // prefix list leaves just the suffix.
        return Pick(LocationPrefixes) + Pick(LocationSuffixes);
    }
}
