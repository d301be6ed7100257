/*
 * Keeps codex entries keyed by lower-cased phrase, loaded once on first access from the codex data
 * file and then from each city's codex text. AddLinkTagsToText wraps known phrases in link tags
 * using a regex built lazily from all phrases, longest first, so longer phrases win over ones they
 * contain. AddEntry drops that regex, so new entries are picked up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The codex: an entry for each phrase of Data/WorldSim/codex.json (CodexJson: Name, Description) and for each city
/// (its Codex text), with the updates the Yarn scripts add over time. Texts get link tags around the phrases so that
/// LinkText can show the entry on hover.
/// </summary>
public class CodexDatabase
{
    private static CodexDatabase _instance;
    public static CodexDatabase Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CodexDatabase();
                _instance.Load();
            }
            return _instance;
        }
    }

    private Dictionary<string, TextLinkInfoDetails> mEntries = new Dictionary<string, TextLinkInfoDetails>();
    private Regex mPhraseRegex;

    private void Load()
    {
        string file = GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/codex.json";
        if (File.Exists(file))
        {
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(file))
            {
                // Blank chunks are skipped instead of deserialized.
                CodexJson json = chunk.Trim().Length > 0 ? Newtonsoft.Json.JsonConvert.DeserializeObject<CodexJson>(chunk) : null;
                if (json != null)
                {
                    AddEntry(new TextLinkInfoDetails(json.Name, json.Description, "", ""));
                }
            }
        }
        foreach (CitiesJson city in DynamicDataManager.Instance.CityData.Values)
        {
            // A city whose name already has a codex entry keeps the data-file entry; names compare
            // case-insensitively.
            if (!string.IsNullOrEmpty(city.Codex) && !mEntries.ContainsKey(city.Name.ToLowerInvariant()))
            {
                AddEntry(new TextLinkInfoDetails(city.Name, city.Codex, "", ""));
            }
        }
    }

    private void AddEntry(TextLinkInfoDetails entry)
    {
        // A later entry with the same phrase, in any case, replaces the earlier one.
        mEntries[entry.PhraseToLink.ToLowerInvariant()] = entry;
        mPhraseRegex = null;
    }

    public TextLinkInfoDetails GetLinkInfo(string phrase)
    {
        TextLinkInfoDetails entry;
        if (!mEntries.TryGetValue(phrase.ToLowerInvariant(), out entry))
        {
            // Unknown phrases get a throwaway entry that uses the phrase as its own text; it is
            // not stored.
            entry = new TextLinkInfoDetails(phrase, phrase, "", "");
        }
        return entry;
    }

    public void UpdateCodexEntry(string entryName, string newText)
    {
        TextLinkInfoDetails entry;
        if (mEntries.TryGetValue(entryName.ToLowerInvariant(), out entry))
        {
            entry.AddDynamicText(newText);
        }
        else
        {
            // A new entry starts with empty base text and the update as dynamic text, stamped with
            // today's date.
            AddEntry(new TextLinkInfoDetails(entryName, "", newText, WorldInfo.Instance.GetDateStringSimple()));
        }
    }

    /// <summary>Wraps every codex phrase found outside existing tags in a link tag (longest phrases first).</summary>
    public string AddLinkTagsToText(string text)
    {
        if (string.IsNullOrEmpty(text) || mEntries.Count == 0)
        {
            return text;
        }
        if (mPhraseRegex == null)
        {
            IEnumerable<string> phrases = mEntries.Values.Select(e => e.PhraseToLink).Where(p => !string.IsNullOrEmpty(p))
                .OrderByDescending(p => p.Length).Select(Regex.Escape);
            // Word boundaries keep a phrase from matching inside a longer word.
            mPhraseRegex = new Regex(@"\b(" + string.Join("|", phrases) + @")\b");
        }
        // The capturing group keeps existing link elements and other tags as separate parts, so
        // already linked text and tag contents are never relinked.
        string[] parts = Regex.Split(text, @"(<link=[^>]*>.*?</link>|<[^>]+>)");
        for (int i = 0; i < parts.Length; i++)
        {
            if (!parts[i].StartsWith("<"))
            {
                parts[i] = mPhraseRegex.Replace(parts[i], m => "<link=\"" + m.Value + "\">" + m.Value + "</link>");
            }
        }
        return string.Concat(parts);
    }
}
