using UnityEngine;

/// <summary>
/// Word lists for inn names (Data/WorldSim/innNames.json: { "Adjectives": [...], "Nouns": [...] }).
/// </summary>
public class InnNames
{
    public string[] Adjectives = new string[0];
    public string[] Nouns = new string[0];

    public string GetRandomInnName()
    {
        if (Adjectives.Length == 0 || Nouns.Length == 0)
        {
            return "The Inn";
        }
        return "The " + Adjectives[Random.Range(0, Adjectives.Length)] + " " + Nouns[Random.Range(0, Nouns.Length)];
    }
}
