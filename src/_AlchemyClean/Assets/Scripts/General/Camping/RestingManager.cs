using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Camping in a dungeon: the pre-camp popup, the camp screen (a campsite item is used up), the incense data
/// (Data/Camping/incense.json: CampingIncense objects; Data/Camping/incenseEffects.json: { "Effect", "Description" }),
/// the risk of the camp being disturbed and the camping events registered from the Yarn nodes.
/// </summary>
public class RestingManager
{
    public const string PRE_CAMPING_PREFAB = "Prefabs/UI/Camping/PreCampingScreen.prefab";
    public const string CAMPING_PREFAB = "Prefabs/UI/Camping/CampingScreen.prefab";

    private static RestingManager _instance;
    public static RestingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RestingManager();
            }
            return _instance;
        }
    }

    private class IncenseEffectJson
    {
        public string Effect;
        public string Description;
    }

    private class CampingEvent
    {
        public string NodeName;
        public List<string> Tags;
    }

    public bool WereWeCamping;

    private List<CampingIncense> mAllIncense;
    private Dictionary<IncenseEffectEnum, string> mIncenseEffectDescriptions;
    private List<CampingEvent> mCampingEvents = new List<CampingEvent>();
    private CampingScreen mCampingScreen;

    public List<CampingIncense> AllIncense
    {
        get
        {
            LoadIncense();
            return mAllIncense;
        }
    }

    public Dictionary<IncenseEffectEnum, string> IncenseEffectDescriptions
    {
        get
        {
            LoadIncense();
            return mIncenseEffectDescriptions;
        }
    }

    /// <summary>The party at the camp; the two lookouts chosen on the camp screen keep watch.</summary>
    public List<RestObject> mRestingCharacters
    {
        get
        {
            List<RestObject> resting = new List<RestObject>();
            if (mCampingScreen != null)
            {
                foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty())
                {
                    resting.Add(new RestObject { Character = character, IsLookout = character == mCampingScreen.Lookout0 || character == mCampingScreen.Lookout1 });
                }
            }
            return resting;
        }
    }

    private void LoadIncense()
    {
        if (mAllIncense != null)
        {
            return;
        }
        mAllIncense = new List<CampingIncense>();
        mIncenseEffectDescriptions = new Dictionary<IncenseEffectEnum, string>();
        string folder = GlobalPrefabs.Instance.DATA_FOLDER + "Camping/";
        if (File.Exists(folder + "incense.json"))
        {
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(folder + "incense.json"))
            {
                CampingIncense incense = chunk.Trim().Length > 0 ? Newtonsoft.Json.JsonConvert.DeserializeObject<CampingIncense>(chunk) : null;
                if (incense != null)
                {
                    mAllIncense.Add(incense);
                }
            }
        }
        if (File.Exists(folder + "incenseEffects.json"))
        {
            foreach (string chunk in DynamicDataManager.GetDataFromFiles(folder + "incenseEffects.json"))
            {
                IncenseEffectJson effect = chunk.Trim().Length > 0 ? Newtonsoft.Json.JsonConvert.DeserializeObject<IncenseEffectJson>(chunk) : null;
                if (effect != null)
                {
                    mIncenseEffectDescriptions[Utility.GetEnumFromString<IncenseEffectEnum>(effect.Effect)] = effect.Description;
                }
            }
        }
        foreach (IncenseEffectEnum effect in System.Enum.GetValues(typeof(IncenseEffectEnum)))
        {
            if (!mIncenseEffectDescriptions.ContainsKey(effect))
            {
                mIncenseEffectDescriptions[effect] = "";
            }
        }
    }

    public void AddCampingEvent(string nodeName, string tags)
    {
        CampingEvent ev = new CampingEvent();
        ev.NodeName = nodeName;
        ev.Tags = (tags ?? "").Split(',').Select(t => t.Trim().ToLowerInvariant()).Where(t => t != "").ToList();
        mCampingEvents.RemoveAll(e => e.NodeName == nodeName);
        mCampingEvents.Add(ev);
    }

    public void ShowPreCampingPopup()
    {
        GameObject.Instantiate(Loader.Instance.LoadAsset(PRE_CAMPING_PREFAB), GameObject.Find("Canvas").transform);
    }

    public void StartRest()
    {
        Item campsite = PartyManager.Instance.GetItemFromInventory("tio_campsite");
        PartyManager.Instance.RemoveItemFromInventory(campsite);
        WereWeCamping = true;
        StateManager.Instance.ChangeGameState(GameState.RestingInDungeon);
        TioDungeons.Instance.ShowHints(false);
        mCampingScreen = GameObject.Instantiate(Loader.Instance.LoadAsset(CAMPING_PREFAB), GameObject.Find("Canvas").transform).GetComponent<CampingScreen>();
    }

    public void EndRest()
    {
        mCampingScreen = null;
        StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
    }

    /// <summary>Closes the camp screen if it is up (e.g. when a fight breaks out); true if it was.</summary>
    public bool CloseCampIfUp()
    {
        if (mCampingScreen == null)
        {
            return false;
        }
        GameObject.Destroy(mCampingScreen.gameObject);
        EndRest();
        return true;
    }

    /// <summary>
    /// Risk of the camp being disturbed: +20% for each neighbouring area not yet visited or scouted, +10% for each other.
    /// securityPoints is what is left of 100 after that risk.
    /// </summary>
    public int GetCampingLocationSpotSecurity(out int securityPoints)
    {
        int risk = 0;
        DungeonMapManager map = TioDungeons.Instance.MapManager;
        foreach (TioDungeonTile tile in map.GetNeighborTiles(map.CurrentTile))
        {
            risk += (tile.BeenScouted || tile.TileObject.hasPartyVisitedHere) ? 10 : 20;
        }
        risk = Mathf.Clamp(risk, 0, 100);
        securityPoints = 100 - risk;
        return risk;
    }

    public int GetChanceOfAmbush()
    {
        int security;
        return GetCampingLocationSpotSecurity(out security);
    }

    /// <summary>Where a resting character's speech bubble goes: over their portrait on the camp screen.</summary>
    public Vector3 GetSpeechBubbleLocation(BaseClass character)
    {
        if (mCampingScreen == null)
        {
            return Vector3.zero;
        }
        PlayerStatsCampingUI portrait = mCampingScreen.GetPortrait(character);
        return portrait != null ? portrait.transform.position : mCampingScreen.transform.position;
    }

    /// <summary>
    /// After the rest, the camp may be disturbed (chance of ambush, 10% less per lookout): a camping event of the
    /// current quest, or one tagged with the kind of event or with one of the dungeon's tags, is played.
    /// </summary>
    public void PlayEvent(string type)
    {
        int chance = GetChanceOfAmbush();
        if (mCampingScreen != null)
        {
            chance -= (mCampingScreen.Lookout0 != null ? 10 : 0) + (mCampingScreen.Lookout1 != null ? 10 : 0);
        }
        if (Random.Range(0, 100) >= chance)
        {
            return;
        }
        List<string> candidates = new List<string>();
        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        if (quest != null && quest.Quest.CampingEvents.Count > 0)
        {
            candidates.AddRange(quest.Quest.CampingEvents);
        }
        else
        {
            List<string> tags = new List<string> { type.ToLowerInvariant() };
            if (quest != null)
            {
                tags.AddRange(quest.Quest.DungeonTags.Select(t => t.ToLowerInvariant()));
            }
            candidates.AddRange(mCampingEvents.Where(e => e.Tags.Count == 0 || e.Tags.Any(t => tags.Contains(t))).Select(e => e.NodeName));
        }
        if (candidates.Count > 0)
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(candidates[Random.Range(0, candidates.Count)]);
        }
    }
}
