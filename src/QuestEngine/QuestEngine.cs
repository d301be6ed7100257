using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The quest and bounty database filled by QuestAndDialogueLoader from the Yarn nodes, and the queries the
/// towns, the council and the world map make on it. Scripted quests are used once; repeatable quests (those with
/// RepeatableDetails variants) are templates handed out again after MinDaysBeforeRepeat days.
/// </summary>
public class QuestEngine
{
    private static QuestEngine _instance;
    public static QuestEngine Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new QuestEngine();
            }
            return _instance;
        }
    }

    public static ShortGuid DEBUG_QUEST_ID = ShortGuid.Empty;

    /// <summary>While set, towns only offer the Vanguard quests (set from Yarn with LockoutTownQuests).</summary>
    public bool LockoutTownQuests;

    private Dictionary<string, Quest> mQuestsByNodeName = new Dictionary<string, Quest>();
    private Dictionary<string, BountyQuest> mBountiesByNodeName = new Dictionary<string, BountyQuest>();
    private List<Quest> mRepeatableQuests = new List<Quest>();
    private List<string> mInvestigations = new List<string>();
    private bool mFinishedLoading;

    /// <summary>The quest the party is running (in a dungeon or on the way to it).</summary>
    public CachedQuest CurrentlyActiveQuest
    {
        get { return PartyManager.Instance != null ? PartyManager.Instance.CurrentCachedQuest : null; }
    }

    // ------------------- filling -------------------
    public void AddQuest(Quest quest)
    {
        if (mQuestsByNodeName.ContainsKey(quest.NodeName))
        {
            mRepeatableQuests.Remove(mQuestsByNodeName[quest.NodeName]);
        }
        mQuestsByNodeName[quest.NodeName] = quest;
        if (IsRepeatable(quest))
        {
            mRepeatableQuests.Add(quest);
        }
    }

    public void AddBounty(BountyQuest bounty)
    {
        mBountiesByNodeName[bounty.NodeName] = bounty;
    }

    public void AddInvestigations(List<string> investigationNodes)
    {
        foreach (string node in investigationNodes)
        {
            if (!mInvestigations.Contains(node))
            {
                mInvestigations.Add(node);
            }
        }
    }

    public void ShuffleRepeatableQuests()
    {
        Utility.Shuffle(mRepeatableQuests);
    }

    public void FinishedLoading()
    {
        mFinishedLoading = true;
        Debug.Log("QuestEngine: " + mQuestsByNodeName.Count + " quests (" + mRepeatableQuests.Count + " repeatable), "
            + mBountiesByNodeName.Count + " bounties, " + mInvestigations.Count + " investigations, loaded=" + mFinishedLoading);
    }

    private static bool IsRepeatable(Quest quest)
    {
        return quest.RepeatableDetails != null && quest.RepeatableDetails.Variants.Count > 0;
    }

    // ------------------- lookups -------------------
    public List<Quest> GetAllQuests()
    {
        return mQuestsByNodeName.Values.ToList();
    }

    public Quest GetQuestByNodeName(string nodeName)
    {
        Quest quest;
        mQuestsByNodeName.TryGetValue(nodeName, out quest);
        return quest;
    }

    public Quest GetQuestById(ShortGuid id)
    {
        return mQuestsByNodeName.Values.FirstOrDefault(q => q.ID == id);
    }

    public BountyQuest GetBountyByNodeName(string nodeName)
    {
        BountyQuest bounty;
        mBountiesByNodeName.TryGetValue(nodeName, out bounty);
        return bounty;
    }

    /// <summary>
    /// Scripted quests given at this location. onlyUnused leaves out the quests the guild has taken already;
    /// cityId ("" for any) must match the quest's associated city when that names a city; quests that need regional
    /// activity need it among regionalActivity (by default the missions of the events active around the city).
    /// </summary>
    public List<Quest> GetQuestByLoc(QuestGiverLoc loc, List<Quest> exclude, bool onlyUnused, string cityId, List<WorldEventsMissionsGeneratedEnum> regionalActivity = null)
    {
        if (regionalActivity == null)
        {
            regionalActivity = new List<WorldEventsMissionsGeneratedEnum>();
            if (cityId != "")
            {
                foreach (RegionalWorldEvent ev in WorldInfo.Instance.GetActiveRegionalEvents(cityId))
                {
                    regionalActivity.AddRange(ev.EventData.GeneratedMissionTypes);
                }
            }
        }

        List<Quest> result = new List<Quest>();
        foreach (Quest quest in mQuestsByNodeName.Values)
        {
            if (quest.QuestGiverLocation != loc || IsRepeatable(quest) || (exclude != null && exclude.Contains(quest)))
            {
                continue;
            }
            if (onlyUnused && GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(quest.NodeName) != null)
            {
                continue;
            }
            string associated = (quest.AssociatedCity ?? "").ToLowerInvariant();
            if (cityId != "" && RealmSimManager.Instance.CitiesDictionary.ContainsKey(associated) && associated != cityId.ToLowerInvariant())
            {
                continue;
            }
            if (quest.RequiredRegionalActivity.Count > 0)
            {
                int found = quest.RequiredRegionalActivity.Count(a => regionalActivity.Contains(a));
                if (found == 0 || (!quest.OnlyNeed1RegionalEvent && found < quest.RequiredRegionalActivity.Count))
                {
                    continue;
                }
            }
            result.Add(quest);
        }
        return result;
    }

    /// <summary>A repeatable quest template of this mission type and variant whose repeat delay has passed, or null.</summary>
    public Quest GetRepeatableQuestByType(WorldEventsMissionsGeneratedEnum type, RepeatableQuestVariant variant)
    {
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        List<Quest> candidates = mRepeatableQuests.FindAll(q => q.RepeatableDetails.Type == type
            && q.RepeatableDetails.Variants.Contains(variant)
            && (q.LastDateFinished < 0 || q.LastDateFinished + q.MinDaysBeforeRepeat <= today));
        if (candidates.Count == 0)
        {
            return null;
        }
        return candidates[Random.Range(0, candidates.Count)];
    }

    /// <summary>
    /// The quests on offer in the city at this location, as CachedQuests kept in the city so the same offer is shown
    /// each time; quests the guild has taken are left out.
    /// </summary>
    public List<CachedQuest> GetCachedQuestsForCity(CityDetails city, QuestGiverLoc loc)
    {
        if (!city.CachedQuestByLoc.ContainsKey(loc))
        {
            city.CachedQuestByLoc[loc] = new List<CachedQuest>();
        }
        List<CachedQuest> cached = city.CachedQuestByLoc[loc];
        List<Quest> offered = city.QuestByLoc.ContainsKey(loc) ? city.QuestByLoc[loc] : new List<Quest>();
        cached.RemoveAll(c => !offered.Contains(c.Quest));
        foreach (Quest quest in offered)
        {
            if (cached.Find(c => c.Quest == quest) == null)
            {
                cached.Add(quest.CreateCachedQuest());
            }
        }
        IList<CachedQuest> active = GuildManager.Instance.GetAllActiveQuests();
        return cached.FindAll(c => !active.Contains(c) && GuildManager.Instance.GetActiveQuestByNodeName(c.Quest.NodeName) == null);
    }

    /// <summary>Up to three bounties for the city's board: ones not used up and whose repeat delay has passed.</summary>
    public List<BountyQuest> GetRandomBountiesForBountyBoard(CityDetails city)
    {
        int today = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        List<BountyQuest> candidates = mBountiesByNodeName.Values.Where(b =>
            b.NumTimesUsed < b.MaxTimesUsed && (b.LastDateFinished < 0 || b.LastDateFinished + b.MinDaysBeforeRepeat <= today)
            && (!RealmSimManager.Instance.CitiesDictionary.ContainsKey((b.AssociatedCity ?? "").ToLowerInvariant()) || (b.AssociatedCity ?? "").ToLowerInvariant() == city.UniqueId)).ToList();
        Utility.Shuffle(candidates);
        return candidates.Take(3).ToList();
    }

    public void UpdateQuestState(CachedQuest quest, QuestState state)
    {
        quest.CurrentQuestState = state;
        if (state == QuestState.CLOSED)
        {
            quest.Quest.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        }
        EventManager.Instance.TriggerUpdateQuest(quest);
    }
}
