/*
 * Loads and chooses dungeon levels. A lazily created plain singleton scans the level-editor JSON
 * files, counts each file's numbered event entities, parses its options and indexes it by name.
 * FindLevel then picks one of four ways: the 1x1 level outside quests, a level named after the
 * quest node, a debug-forced layout, or a random level filtered by dungeon length, tileset and
 * event count. The data must be loaded before FindLevel runs, or every lookup fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TIO.Quests;
using UnityEngine;

public class LevelManager
{
    private static LevelManager _instance;
    public static LevelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Holds every loaded level, including ones renamed because of a duplicate id.
    /// </summary>
    List<LevelData> Levels = new List<LevelData>();
    /// <summary>
    /// Keyed by NameIdentifier; FindLevel looks up "1x1", quest node names and debug layouts here.
    /// </summary>
    Dictionary<string, LevelData> LevelsDictionary = new Dictionary<string, LevelData>();

    public void ClearData()
    {
        Levels.Clear();
        LevelsDictionary = new Dictionary<string, LevelData>();
    }

    public void LoadData()
    {
        // Searches all subfolders. The path is built by string concatenation, so DATA_FOLDER must
        // end with a separator.
        var files = Directory.GetFiles(GlobalPrefabs.Instance.DATA_FOLDER + "Dungeons/LevelEditor", "*.json", SearchOption.AllDirectories);

        for (int i = 0; i < files.Length; i++)
        {
            LevelData data = new LevelData();
            data.FilePath = files[i];

            var tioLevelJson = Newtonsoft.Json.JsonConvert.DeserializeObject<TioLevelJson>(new StreamReader(data.FilePath).ReadToEnd());

            // Only the first layer is examined, so each file needs at least one layer.
            var layer = tioLevelJson.Layers[0];

            int numEvents = 0;
            foreach (var ent in layer.Entities)
            {
                if (ent.Name == "Event")
                {
                    int eventIndex = 0;
                    // For example, ScriptedEventName "3" counts as an event, while "" or "boss"
                    // does not.
                    if (ent.Values.ScriptedEventName != "" && int.TryParse(ent.Values.ScriptedEventName, out eventIndex))
                    {
                        numEvents++;
                    }
                }
            }

            data.Options = new LevelOptions();
            data.Options.ParseOptions(tioLevelJson);

            data.Options.NumDynamicScriptedEvents = numEvents;

            // On a duplicate id, the later file gets "Id" plus a new guid and the first file keeps
            // the name; both stay in Levels.
            if (LevelsDictionary.ContainsKey(data.Options.NameIdentifier))
            {
                Debug.LogError("We have 2 levels with the same id name so changing this one to a random one");
                data.Options.NameIdentifier = "Id" + ShortGuid.NewGuid();
            }

            Levels.Add(data);
            LevelsDictionary[data.Options.NameIdentifier] = data;
        }
    }

    public LevelData FindLevel(TileSetType tileset, string forcedLevelName = "")
    {
        List<LevelData> availableLevels = new List<LevelData>();

        if (QuestEngine.Instance.CurrentlyActiveQuest == null || QuestAndDialogueLoader.Instance.ForceTo1x1Dungeon == true)
        {
            GuildManager.Instance.LastEncounterInDungeon = false;
            TioDungeons.Instance.NotInADungeon = true;

            QuestAndDialogueLoader.Instance.ForceTo1x1Dungeon = false;
            availableLevels.Add(LevelsDictionary["1x1"]);
        }
        else
        {
            GuildManager.Instance.LastEncounterInDungeon = true;

            //Check if the quest is being split up into acts with specific dungeons.
            if (LevelsDictionary.ContainsKey(QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName))
            {
                availableLevels.Add(LevelsDictionary[QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName]);
            }
            else if (Boot.ALLOW_DEBUG && ConsoleInitializer.FORCE_LEVEL_LAYOUT != "")
            {
                // The forced layout is cleared after one use. An unknown name throws
                // KeyNotFoundException.
                availableLevels.Add(LevelsDictionary[ConsoleInitializer.FORCE_LEVEL_LAYOUT]);
                ConsoleInitializer.FORCE_LEVEL_LAYOUT = "";
            }
            else
            {
                UnityEngine.Random.InitState(UnityEngine.Random.Range(0, int.MaxValue));

                
                //get requirments for level to be valid for a quest
                var activeQuest = QuestEngine.Instance.CurrentlyActiveQuest;

                // At least one event is required even if the quest lists none. A quest with 3
                // DungeonEvents needs levels with 3 or more numbered Event entities.
                int requiredEvents = Mathf.Max(1, activeQuest.Quest.DungeonEvents.Count);

                //Find our dynamic dungeons
                for (int i = 0; i < Levels.Count; i++)
                {
                    // Length is matched as a case-insensitive substring of the file path, so
                    // ".../Long/a.json" passes Long. Any other DungeonLength value skips this
                    // filter.
                    switch (activeQuest.DungeonLength)
                    {
                        case DungeonLength.Long:
                            if (!Levels[i].FilePath.ToLowerInvariant().Contains("long"))
                                continue;
                            break;
                        case DungeonLength.Medium:
                            if (!Levels[i].FilePath.ToLowerInvariant().Contains("medium"))
                                continue;
                            break;
                        case DungeonLength.Short:
                            if (!Levels[i].FilePath.ToLowerInvariant().Contains("short"))
                                continue;
                            break;
                    }

                    if (Levels[i].Options.TileSets.Contains(tileset) &&
                        !Levels[i].Options.NameIdentifier.ToLowerInvariant().StartsWith("quest.") &&
                        Levels[i].Options.NumDynamicScriptedEvents >= requiredEvents)
                    {
                        availableLevels.Add(Levels[i]);
                    }
                }
            }

            // Removes the 1x1 level from quest picks, including one that was matched by node name.
            availableLevels.RemoveAll(d => d.Options.NameIdentifier == "1x1");
        }

        // forcedLevelName is compared with FilePath, not NameIdentifier; the default "" matches no
        // loaded level.
        if (availableLevels.Find(d => d.FilePath == forcedLevelName) != null)
        {
            return availableLevels.Find(d => d.FilePath == forcedLevelName);
        }

        // If nothing qualified, the list is empty, Random.Range(0, 0) returns 0 and the indexer
        // throws.
        return availableLevels[UnityEngine.Random.Range(0, availableLevels.Count)];
    }
}
