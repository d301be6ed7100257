/*
 * Builds one CombatGroup per distinct Name on first use and answers lookups from that single
 * table. Instance runs Load once. After that, every lookup goes through GetGroup, which trims and
 * lowercases the name the same way Load does, so group names match without regard to case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The enemy groups of the game (SystemsManager.DATA_COMBATGROUPINGS_FOLDER, *.json of CombatGroupingJson objects):
/// all objects with the same Name are the encounters of one CombatGroup. ScoutingReport entries are "Name:Portrait".
/// </summary>
public class CombatEncounterManager
{
    private static CombatEncounterManager _instance;
    public static CombatEncounterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The instance is stored before Load runs, and it stays stored even when the
                // folder is missing, so Load is never retried and the table stays empty.
                _instance = new CombatEncounterManager();
                _instance.Load();
            }
            return _instance;
        }
    }

    private Dictionary<string, CombatGroup> mGroups = new Dictionary<string, CombatGroup>();

    private void Load()
    {
        string folder = SystemsManager.Instance.DATA_COMBATGROUPINGS_FOLDER;
        if (!Directory.Exists(folder))
        {
            Debug.LogWarning("Missing combat groupings folder " + folder);
            return;
        }
        // The files are read in sorted path order, so the order of encounters and which scouting
        // entry is seen first are the same on every run.
        foreach (string file in Directory.GetFiles(folder, "*.json").OrderBy(f => f))
        {
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(file))
            {
                CombatGroupingJson json = chunk.Trim().Length > 0 ? JsonConvert.DeserializeObject<CombatGroupingJson>(chunk) : null;
                if (json == null)
                {
                    continue;
                }
                // The first object seen for a name supplies the group's Name and NameDisplay;
                // later objects with the same name only add encounters and scouting entries.
                string key = json.Name.ToLowerInvariant();
                CombatGroup group;
                if (!mGroups.TryGetValue(key, out group))
                {
                    group = new CombatGroup { name = json.Name, nameDisplay = json.NameDisplay };
                    mGroups[key] = group;
                }
                CombatGroupEnemyData encounter = new CombatGroupEnemyData { weight = json.Weight, isBossEncounter = json.IsBossEncounter };
                foreach (string enemy in json.Group ?? new string[0])
                {
                    encounter.enemies.Add(Utility.GetEnumFromString<EnemyIds>(enemy.Trim()));
                }
                group.encounters.Add(encounter);
                foreach (string report in json.ScoutingReport ?? new string[0])
                {
                    string[] parts = report.Split(':');
                    // An entry with a name already in the list is skipped. "Orc:orc_face" gives
                    // Name Orc and Portrait orc_face, while a bare "Orc" uses Orc for both.
                    if (group.scoutingReport.Find(r => r.Name == parts[0]) == null)
                    {
                        group.scoutingReport.Add(new GroupingScoutingReport { Name = parts[0], Portrait = parts.Length > 1 ? parts[1] : parts[0] });
                    }
                }
            }
        }
    }

    private CombatGroup GetGroup(string groupName)
    {
        // A name that no group has makes the dictionary indexer throw KeyNotFoundException.
        return mGroups[groupName.Trim().ToLowerInvariant()];
    }

    public string GetCombatGroupnameDescriptor(string groupName)
    {
        CombatGroup group = GetGroup(groupName);
        return group.nameDisplay != "" ? group.nameDisplay : group.name;
    }

    public List<GroupingScoutingReport> GetScoutingReport(string groupName)
    {
        return GetGroup(groupName).scoutingReport;
    }

    /// <summary>A boss or regular encounter of the group, picked at random by weight.</summary>
    public CombatGroupEnemyData GetEncounter(string groupName, bool isBoss)
    {
        List<CombatGroupEnemyData> encounters = GetGroup(groupName).encounters.FindAll(e => e.isBossEncounter == isBoss);
        // If the group has no encounter of the requested kind, the pick is made from all of its
        // encounters.
        if (encounters.Count == 0)
        {
            encounters = GetGroup(groupName).encounters;
        }
        // With weights 1 and 3 the sum is 4; a roll of 2.5 leaves 1.5 after the first encounter
        // and -1.5 after the second, so the second is returned.
        float roll = Random.Range(0f, encounters.Sum(e => e.weight));
        foreach (CombatGroupEnemyData encounter in encounters)
        {
            roll -= encounter.weight;
            if (roll <= 0f)
            {
                return encounter;
            }
        }
        // This is reached only when rounding leaves the roll just above zero after the last
        // weight.
        return encounters[encounters.Count - 1];
    }

    public List<EnemyIds> GetEnemyIdsFromDataForBattle(CombatGroupEnemyData data)
    {
        // The caller gets a copy, so changing it leaves the stored encounter as it was.
        return new List<EnemyIds>(data.enemies);
    }
}
