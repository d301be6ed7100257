/*
 * Holds one scripted event's definition, built from text fields, along with its usage state for
 * the current save. The main constructor turns comma-separated columns into lists. It also reads
 * one "Type:Data" requirement, and for secret, trap and blocked-path types it registers a new
 * object with QuestAndDialogueLoader's managers, so each construction registers again. The copy
 * constructor duplicates the definition but not the usage counters. IncrementUsage sets the
 * cooldown day that IsAvailable compares with the world day. SaveData writes five values in the
 * same order that ScriptedEventLoadDataTempHolder.LoadData reads them.
 */
using System.Collections.Generic;
using TIO.Quests;
using Tiles.DungeonEvents;

/// <summary>
/// One parsed requirement: the type from the text before the first colon, and the text after it as
/// Data, which stays "" when there is no colon.
/// </summary>
public class ScriptedEventRequirement
{
    public ScriptedEventRequirementType Type;
    public string Data = "";
}


public class ScriptedEventObject
{

    public List<string> TriggerReqTags = new List<string>();
    public List<ScriptedEventRequirement> Requirements = new List<ScriptedEventRequirement>();
    public string EventNameId { get; private set; }
    public string EventTitle { get; private set; }
    public ScriptedEventTriggers ScriptedTrigger { get; private set; }
    public void UpdateTrigger(ScriptedEventTriggers t) { ScriptedTrigger = t; }
    public int Priority { get; private set; }
    public int DelayBeforeRepeatInDays { get; private set; }

    public TileEventIcon EventIcon { get; set; }
    public string RequiredLoc { get; set; }
    public int TimesUsed { get; set; }
    public int LastUsedDay { get; set; }
    public int NextCanUseDate { get; set; }
    public bool IsConversation { get; private set; }
    public bool IsAvailable
    {
        get
        {
            // NextCanUseDate of -1 blocks the event until something else resets it. Otherwise the
            // event is available from that day on: with NextCanUseDate 12, day 12 passes and day
            // 11 does not. A fresh object has NextCanUseDate 0, so it is available as soon as it
            // is enabled.
            return IsEnabled && (NextCanUseDate != -1 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCanUseDate);
        }
    }
    public string QuestToCheckFor { get; private set; }
    public string CompletedQuestToCheckFor { get; private set; }
    public string TriggerMetaData { get; set; }
    public bool ReactionsEnabled { get; private set; }
    public int RandomChanceToTrigger { get; private set; }
    public bool IsEnabled { get; private set; }
    public string AssociatedQuestName { get; set; }

    public string GroupName = "";

    public bool OnlyNeed1RegionalEvent = false;
    public int RequiredMinDifficulty { get; set; } = -1;
    public WorldMapTerrainType TerrainType { get; set; } = WorldMapTerrainType.Total;

    public EventClassificationEnum EventClassification { get; set; } = EventClassificationEnum.Unknown;

    public ScriptedEventObject(string id, ScriptedEventTriggers triggerEnum,
    int priority, int daysUntilRepeat, string tags, string eventName, bool isConversation,
    string checkForActiveQuest, string triggerMetaData, bool reactionsEnabled, string prevNode, string lastDungeonActionsReq,
    int randomChanceToTrigger, string disqualifyingNodes, string requirements, bool isEnabled, 
    string questName, string requiredLoc, string checkForCompletedQuest, string tilesets, string eventIcon)
    {
        EventNameId = id;
        ScriptedTrigger = triggerEnum;
        Priority = priority;
        DelayBeforeRepeatInDays = daysUntilRepeat;
        EventTitle = eventName;
        IsConversation = isConversation; 
        QuestToCheckFor = checkForActiveQuest;
        CompletedQuestToCheckFor = checkForCompletedQuest; 
        TriggerMetaData = triggerMetaData;
        ReactionsEnabled = true;
        RandomChanceToTrigger = randomChanceToTrigger;
        IsEnabled = isEnabled;
        RequiredLoc = requiredLoc;
        EventIcon = Utility.GetEnumFromString<TileEventIcon>(eventIcon);
        RequiredTileset = new List<TileSetType>();
        // Trim only removes whitespace at the two ends of the string, so any spaces after a comma
        // stay on the item handed to GetEnumFromString.
        foreach (var t in tilesets.Trim().Split(','))
        {
            RequiredTileset.Add(Utility.GetEnumFromString<TileSetType>(t));
        }
        //Special cases ---
        if (requirements != "")
        {
            //create requirement
            var split = requirements.Split(':');
            ScriptedEventRequirement r = new ScriptedEventRequirement();
            r.Type = Utility.GetEnumFromString<ScriptedEventRequirementType>(split[0]);
            // Trap and BlockedPath never keep Data, even when text follows the colon.
            if (r.Type != ScriptedEventRequirementType.Trap && r.Type != ScriptedEventRequirementType.BlockedPath)
            {
                if (split.Length > 1)
                    r.Data = split[1];
            }

            Requirements.Add(r);

            switch (r.Type)
            {
                //parse passed tile event data into secret event type
                case ScriptedEventRequirementType.Secrets:
                    int splitIndex = 0;
                    // Secret data is separated by spaces. An optional first token of '|'-separated
                    // tilesets comes first, then the secret type. For "a|b Kind", tSets becomes
                    // [a, b], splitIndex moves to 1 and the type is parsed from "Kind".
                    var splitReq = r.Data.Split(' ');
                    List<TileSetType> tSets = new List<TileSetType>();

                    if (splitReq[splitIndex].Contains("|"))
                    {
                        var tilesetSplit = splitReq[splitIndex].Split('|');
                        foreach (var t in tilesetSplit)
                        {
                            tSets.Add(Utility.GetEnumFromString<TileSetType>(t));
                        }
                        splitIndex++;
                    }
                    else
                    {
                        // With no tileset token, every TileSetType from stone up to underlying
                        // value 14 is added.
                        for (TileSetType tileset = TileSetType.stone; (int)tileset < 15; tileset++)
                        {
                            tSets.Add(tileset);
                        }
                    }
                    // If Data is "", splitReq holds one empty token, and that token is what gets
                    // parsed as the secret type.
                    var secretTypeEnum = Utility.GetEnumFromString<SecretTypeEnum>(splitReq[splitIndex]);
                    var s = new SecretEvent(EventNameId, tSets, secretTypeEnum);
                    QuestAndDialogueLoader.Instance.SecretManager.Secrets[secretTypeEnum].Add(s);
                    break;

                //create trap manager object
                case ScriptedEventRequirementType.Trap:
                    var traps = new TrapObject(TrapType.Generic, EventNameId);
                    QuestAndDialogueLoader.Instance.TrapManager.AddTrap(traps);
                    break;

                case ScriptedEventRequirementType.BlockedPath:
                    var trapsBlock = new TrapObject(TrapType.BlockedPath, EventNameId);
                    QuestAndDialogueLoader.Instance.TrapManager.AddTrap(trapsBlock);
                    break;

                default: break;
            }
        }
        // Unlike tags below, these three lists keep empty items, so "a,,b" adds three entries, one
        // of them "".
        if (prevNode != "")
        {
            //piped in ,
            var bySplit = prevNode.Split(',');
            PreviousNodes.AddRange(bySplit);
        }
        if (disqualifyingNodes != "")
        {
            //piped in ,
            var bySplit = disqualifyingNodes.Split(',');
            DisqualifyingNodes.AddRange(bySplit);
        }
        if (lastDungeonActionsReq != "")
        {
            //piped in ,
            var bySplit = lastDungeonActionsReq.Split(',');
            LastDungeonActionsRequired.AddRange(bySplit);
        }
        // Empty tags are skipped: "a,,b" adds only "a" and "b", and "" adds nothing.
        var split2 = tags.Split(',');
        for (int i = 0; i < split2.Length; i++)
        {
            if (split2[i] != "")
                TriggerReqTags.Add(split2[i]);
        }
        AssociatedQuestName = questName;
        // Starts empty here and is filled later through SetRequiredRegionalEvents.
        RequiredRegionalActivity = new List<WorldEventsMissionsGeneratedEnum>();
    }

    /// <summary>
    /// TimesUsed, LastUsedDay, NextCanUseDate and CharactersInvolved are not copied and start at
    /// their defaults. The lists are new, but the ScriptedEventRequirement objects inside them are
    /// shared with the source. No secrets or traps are registered here.
    /// </summary>
    public ScriptedEventObject(ScriptedEventObject dialogueObj)
    {
        EventNameId = dialogueObj.EventNameId;
        ScriptedTrigger = dialogueObj.ScriptedTrigger;
        Priority = dialogueObj.Priority;
        DelayBeforeRepeatInDays = dialogueObj.DelayBeforeRepeatInDays;
        IsConversation = dialogueObj.IsConversation;
        QuestToCheckFor = dialogueObj.QuestToCheckFor;
        CompletedQuestToCheckFor = dialogueObj.CompletedQuestToCheckFor;
        TriggerMetaData = dialogueObj.TriggerMetaData;
        LastDungeonActionsRequired = new List<string>(dialogueObj.LastDungeonActionsRequired);
        RandomChanceToTrigger = dialogueObj.RandomChanceToTrigger;
        PreviousNodes = new List<string>(dialogueObj.PreviousNodes);
        DisqualifyingNodes = new List<string >(dialogueObj.DisqualifyingNodes);
        TriggerReqTags = new List<string>(dialogueObj.TriggerReqTags);
        EventTitle = dialogueObj.EventTitle;
        Requirements = new List<ScriptedEventRequirement>(dialogueObj.Requirements);
        IsEnabled = dialogueObj.IsEnabled;
        AssociatedQuestName = dialogueObj.AssociatedQuestName;
        RequiredLoc = dialogueObj.RequiredLoc;
        RequiredRegionalActivity = new List<WorldEventsMissionsGeneratedEnum>(dialogueObj.RequiredRegionalActivity);
        RequiredTileset = new List<TileSetType>(dialogueObj.RequiredTileset);
        EventIcon = dialogueObj.EventIcon;
        GroupName = dialogueObj.GroupName;
        EventClassification = dialogueObj.EventClassification;
        RequiredMinDifficulty = dialogueObj.RequiredMinDifficulty;
        OnlyNeed1RegionalEvent = dialogueObj.OnlyNeed1RegionalEvent;
        ReactionsEnabled = dialogueObj.ReactionsEnabled;
        TerrainType = dialogueObj.TerrainType;
    }

    public List<string> PreviousNodes = new List<string>();
    public List<string> DisqualifyingNodes = new List<string>();
    public List<string> LastDungeonActionsRequired = new List<string>();
    public List<TileSetType> RequiredTileset = new List<TileSetType>();
    public List<BaseClass> CharactersInvolved = new List<BaseClass>();
    public List<WorldEventsMissionsGeneratedEnum> RequiredRegionalActivity = new List<WorldEventsMissionsGeneratedEnum>();

    /// <summary>
    /// A "*" anywhere sets OnlyNeed1RegionalEvent and removes every asterisk: "A*,B" gives [A, B]
    /// with the flag set. Entries are appended, so repeated calls add to the list.
    /// </summary>
    public void SetRequiredRegionalEvents(string eventIds)
    {
        if (eventIds != "")
        {
            if (eventIds.Contains("*"))
            {
                eventIds = eventIds.Replace("*", "");
                OnlyNeed1RegionalEvent = true;
            }
            var commaSplit = eventIds.Split(',');
            for (int i = 0; i < commaSplit.Length; i ++)
            {
                RequiredRegionalActivity.Add(Utility.GetEnumFromString<WorldEventsMissionsGeneratedEnum>(commaSplit[i]));
            }
        }
    }
    
    /// <summary>
    /// On day 10 with a 3-day delay, NextCanUseDate becomes 13. A delay of 0 leaves the event
    /// available the same day, and -1 makes IsAvailable false from then on.
    /// </summary>
    public void IncrementUsage()
    {
        TimesUsed++;
        LastUsedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        if (DelayBeforeRepeatInDays == -1)
            NextCanUseDate = -1;
        else
            NextCanUseDate = LastUsedDay + DelayBeforeRepeatInDays;
    }
    public void SetEnabled(bool e)
    {
        IsEnabled = e;
    }

    /// <summary>
    /// The write order must match ScriptedEventLoadDataTempHolder.LoadData exactly, because the
    /// reader reads by position.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        //string
        writer.Write(EventNameId);
        //Int
        writer.Write(TimesUsed);
        //Int
        writer.Write(LastUsedDay);
        //Int
        writer.Write(NextCanUseDate);
        //Bool
        writer.Write(IsEnabled);
    }

    /// <summary>
    /// Only holds the values it reads; copying them onto a matching ScriptedEventObject happens
    /// elsewhere.
    /// </summary>
    public class ScriptedEventLoadDataTempHolder
    {
        public string EventNodeName;
        public int TimesUsed;
        public int LastUsedDay;
        public int NextCanUseDate;
        public bool IsEnabled;

        public void LoadData(ES2Reader reader)
        {
            //string
            EventNodeName = reader.Read<string>();
            //Int
            TimesUsed = reader.Read<int>();
            //Int
            LastUsedDay = reader.Read<int>();
            //Int
            NextCanUseDate = reader.Read<int>();
            //Bool
            IsEnabled = reader.Read<bool>();
        }
    }
}
