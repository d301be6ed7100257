/*
 * Defines encounter-group data. CombatGroupingJson matches a group's serialized form with string
 * enemy and scouting lists, while CombatGroup holds a typed version: weighted encounters of enemy
 * ids and scouting entries with a name and portrait.
 */
using UnityEngine;
using System.Collections.Generic;
using TIO;
using Random = UnityEngine.Random;

public class CombatGroupingJson {
	public string Name;
    public string NameDisplay = "";
    public float Weight = 1f;
    public bool IsBossEncounter;
    public string[] ScoutingReport;
    public string[] Group;
}

public class CombatGroupEnemyData {
    public float weight;
    public bool isBossEncounter;
    public List<EnemyIds> enemies = new List<EnemyIds>();
}

public class GroupingScoutingReport {
    public string Name;
    public string Portrait;
}

public class CombatGroup {
	public string name;
    public string nameDisplay;
    public List<CombatGroupEnemyData> encounters = new List<CombatGroupEnemyData>();
    public int curIndex;

    public List<GroupingScoutingReport> scoutingReport = new List<GroupingScoutingReport>();
}
