/*
 * Reads game data and art from the data folder into public dictionaries and lists keyed by id or
 * enum, and answers lookups and random picks from the private ones. Start runs as a coroutine: it
 * waits for GlobalPrefabs, loads art, starts the loot tables, then reads the world-sim, balance,
 * actor, guild, party, dungeon and map files, yielding a frame between groups. Json reads go
 * through ReadAll, which turns a missing file or a bad entry into a log line and a shorter list.
 * FinishedLoading needs this pass plus all six loot segments, which Start never marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Loads the game data from StreamingAssets/Data/ (GlobalPrefabs.DATA_FOLDER) and holds it, with the LootManager.
/// Json files are concatenated objects read with GetDataFromFiles; art folders hold png files named by their id.
/// FinishedLoading turns true once its own data and the loot tables are in.
/// Belongs to a campaign: on the Global object (created under it when first asked for).
/// </summary>
public class DynamicDataManager : MonoBehaviour
{
    /// <summary>
    /// Shared by the getter and Awake; whichever runs first for a component claims it.
    /// </summary>
    private static DynamicDataManager _instance;
    public static DynamicDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // An existing component in the loaded scenes is reused before a new one is made.
                _instance = FindObjectOfType(typeof(DynamicDataManager)) as DynamicDataManager;
                if (_instance == null)
                {
                    // the data of a campaign (houses, plots...) lives and dies with the campaign's Global object
                    GameObject holder = new GameObject("DynamicDataManager");
                    GameObject global = GameObject.FindGameObjectWithTag("Global");
                    if (global != null)
                    {
                        holder.transform.SetParent(global.transform);
                    }
                    else
                    {
                        // With no Global-tagged object the holder survives scene loads and sits
                        // under no campaign object.
                        DontDestroyOnLoad(holder);
                    }
                    // AddComponent runs Awake straight away, which sets _instance to this same
                    // component before this assignment.
                    _instance = holder.AddComponent<DynamicDataManager>();
                }
            }
            return _instance;
        }
    }

    public LootManager LootManager = new LootManager();

    /// <summary>
    /// Keys are lowercased ids, so lookups must lowercase too; a repeated id keeps the last entry
    /// read.
    /// </summary>
    public Dictionary<string, CitiesJson> CityData = new Dictionary<string, CitiesJson>();
    public Dictionary<RegionalWorldEventEnum, WorldEventData> RegionalWorldEventData = new Dictionary<RegionalWorldEventEnum, WorldEventData>();
    public Dictionary<SimPlotCategory, SimPlotData> SimPlots = new Dictionary<SimPlotCategory, SimPlotData>();
    /// <summary>
    /// Start puts an empty list under every SimPlotCategory value, so indexing by any category
    /// finds a list even when plots.json has no entry for it.
    /// </summary>
    public Dictionary<SimPlotCategory, List<SimPlot>> ActivePlots = new Dictionary<SimPlotCategory, List<SimPlot>>();
    public Dictionary<OpinionModifierEnum, OpinionModifierData> OpinionModifiers = new Dictionary<OpinionModifierEnum, OpinionModifierData>();
    public Dictionary<string, WorldFactionDetails> WorldFactions = new Dictionary<string, WorldFactionDetails>();
    public InnNames InnNames = new InnNames();
    public List<MerchantJsonObject> MerchantData = new List<MerchantJsonObject>();
    public RecruitmentJsonObject RecruitmentLogic = new RecruitmentJsonObject();
    /// <summary>
    /// Keyed by Name; Start fills the three resist enum lists of each entry before storing it, and
    /// a repeated Name keeps the last one.
    /// </summary>
    public Dictionary<string, CharacterConfigJson> CharacterConfig = new Dictionary<string, CharacterConfigJson>();
    public Dictionary<string, CharacterAbilityConfig> CharacterAbilityConfig = new Dictionary<string, CharacterAbilityConfig>();
    /// <summary>
    /// One list per suggestion type, created on the first suggestion of that type; types with none
    /// have no key.
    /// </summary>
    public Dictionary<GuildReportStatus, List<CouncilSuggestion>> CouncilSuggestions = new Dictionary<GuildReportStatus, List<CouncilSuggestion>>();
    /// <summary>
    /// Stays null when backstories.json is missing.
    /// </summary>
    public StoryBuilderEngine CharacterStoryGenerator;

    public Dictionary<string, DynamicArt> ItemArt = new Dictionary<string, DynamicArt>();
    public Dictionary<string, DynamicArt> AbilityArt = new Dictionary<string, DynamicArt>();
    public Dictionary<string, Sprite> NpcPortraits = new Dictionary<string, Sprite>();
    public Dictionary<string, DynamicArt> HouseFlag = new Dictionary<string, DynamicArt>();
    public List<DynamicArt> HouseFlagList = new List<DynamicArt>();
    public List<DynamicArt> CityArtList = new List<DynamicArt>();
    public Dictionary<string, PortraitDataObject> PortraitCustomizationImages = new Dictionary<string, PortraitDataObject>();
    /// <summary>
    /// LoadMissionLocationArt gives every terrain and location type pair a list before reading the
    /// json, so any pair can be indexed and its adds never miss a key.
    /// </summary>
    public Dictionary<WorldMapTerrainType, Dictionary<MissionLocationEnum, List<MissionLocationArt>>> MissionLocationArtByTerrainType = new Dictionary<WorldMapTerrainType, Dictionary<MissionLocationEnum, List<MissionLocationArt>>>();

    private List<GuildCouncilEmissaryJson> mEmissaries = new List<GuildCouncilEmissaryJson>();
    private List<GuildCouncilSpymasterJson> mSpymasters = new List<GuildCouncilSpymasterJson>();
    private List<GuildCouncilBattlemasterJson> mBattlemasters = new List<GuildCouncilBattlemasterJson>();
    /// <summary>
    /// Keyed by enum; GetTimeMod indexes it directly, so a missing entry throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<TimePartyModEnum, TimePartyModifier> mTimeMods = new Dictionary<TimePartyModEnum, TimePartyModifier>();
    private Dictionary<string, ShrineDataJson> mShrines = new Dictionary<string, ShrineDataJson>();

    /// <summary>
    /// A set, so reporting a segment twice changes nothing, and nothing here removes one.
    /// </summary>
    private HashSet<DynamicDataIsLoadedEnum> mLoadedSegments = new HashSet<DynamicDataIsLoadedEnum>();
    private bool mOwnDataLoaded;

    /// <summary>
    /// FinishedLoading waits for these and not for ItemArtLoaded, WorldFactionsLoaded or the other
    /// segments.
    /// </summary>
    private static readonly DynamicDataIsLoadedEnum[] LootSegments = new DynamicDataIsLoadedEnum[]
    {
        DynamicDataIsLoadedEnum.ConsumableLootTablesLoaded, DynamicDataIsLoadedEnum.WeaponLootTablesLoaded,
        DynamicDataIsLoadedEnum.ArmorLootTablesLoaded, DynamicDataIsLoadedEnum.OffhandLootTablesLoaded,
        DynamicDataIsLoadedEnum.ResourcesLootTablesLoaded, DynamicDataIsLoadedEnum.ReadableTextLootTablesLoaded
    };

    public bool FinishedLoading
    {
        // Example: mOwnDataLoaded true with five of the six loot segments reported leaves All
        // false until the sixth arrives.
        get { return mOwnDataLoaded && LootSegments.All(s => mLoadedSegments.Contains(s)); }
    }

    public bool IsSigmentLoaded(DynamicDataIsLoadedEnum segment)
    {
        return mLoadedSegments.Contains(segment);
    }

    public void LoadingSegmentComplete(DynamicDataIsLoadedEnum segment)
    {
        mLoadedSegments.Add(segment);
    }

    /// <summary>
    /// Splits a data file of concatenated json objects into one string per object.
    /// </summary>
    public static List<string> GetDataFromFiles(string file)
    {
        return Utility.GetDataFromFiles(file);
    }

    private void Awake()
    {
        // A second component destroys itself (the component, not its GameObject) and leaves
        // _instance with the first.
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private IEnumerator Start()
    {
        // The data path comes from GlobalPrefabs, so reading waits, checking once per frame, until
        // it exists.
        while (GlobalPrefabs.Instance == null)
        {
            yield return null;
        }
        string data = GlobalPrefabs.Instance.DATA_FOLDER;

        LoadArt(data);
        // ItemArtLoaded is marked before InitLootTables is called, so code running from it already
        // sees the art as loaded.
        LoadingSegmentComplete(DynamicDataIsLoadedEnum.ItemArtLoaded);
        LootManager.InitLootTables();
        yield return null;

        foreach (CitiesJson city in ReadAll<CitiesJson>(data + "WorldSim/cities.json"))
        {
            CityData[city.Id.ToLowerInvariant()] = city;
        }
        foreach (WorldEventDataJson json in ReadAll<WorldEventDataJson>(data + "WorldSim/regionalEvents.json"))
        {
            WorldEventData ev = ToWorldEventData(json);
            RegionalWorldEventData[ev.EventId] = ev;
        }
        foreach (SimPlotCategory category in Enum.GetValues(typeof(SimPlotCategory)))
        {
            ActivePlots[category] = new List<SimPlot>();
        }
        foreach (SimPlotDataJsonObject json in ReadAll<SimPlotDataJsonObject>(data + "WorldSim/plots.json"))
        {
            SimPlotData plot = new SimPlotData(json);
            SimPlots[plot.Category] = plot;
        }
        foreach (OpinionModifierData mod in ReadAll<OpinionModifierData>(data + "WorldSim/opinionModifiers.json"))
        {
            OpinionModifiers[mod.Type] = mod;
        }
        foreach (WorldFactionDetails faction in ReadAll<WorldFactionDetails>(data + "WorldSim/worldFactions.json"))
        {
            WorldFactions[faction.UniqueId.ToLowerInvariant()] = faction;
        }
        // Factions use the same lowercased keys, and their segment is marked here, before inn
        // names and houses are read.
        LoadingSegmentComplete(DynamicDataIsLoadedEnum.WorldFactionsLoaded);
        // Only the first object of innNames.json counts; a missing or empty file keeps the default
        // InnNames.
        InnNames = ReadAll<InnNames>(data + "WorldSim/innNames.json").FirstOrDefault() ?? InnNames;
        // All houses go to SimHouseDataManager in one call; a missing file passes an empty list.
        SimHouseDataManager.Instance.InitHouses(ReadAll<SimHouseData>(data + "WorldSim/houses.json"));
        yield return null;

        // Replaced by the file's list, so a missing file gives an empty list.
        MerchantData = ReadAll<MerchantJsonObject>(data + "Balance/merchants.json");
        RecruitmentLogic = ReadAll<RecruitmentJsonObject>(data + "Balance/recruitment.json").FirstOrDefault() ?? RecruitmentLogic;
        foreach (CharacterConfigJson config in ReadAll<CharacterConfigJson>(data + "Actors/characters.json"))
        {
            config.ResistEnums = ToResists(config.Resists);
            config.ImmunitieEnums = ToResists(config.Immunities);
            config.VulnerabilitiesEnums = ToResists(config.Vulnerabilities);
            CharacterConfig[config.Name] = config;
        }
        foreach (CharacterAbilityConfigJson json in ReadAll<CharacterAbilityConfigJson>(data + "Actors/abilities.json"))
        {
            CharacterAbilityConfig[json.UniqueId] = new CharacterAbilityConfig(json);
        }
        foreach (CouncilSuggestionJson json in ReadAll<CouncilSuggestionJson>(data + "Guild/councilSuggestions.json"))
        {
            CouncilSuggestion suggestion = new CouncilSuggestion(json);
            if (!CouncilSuggestions.ContainsKey(suggestion.Type))
            {
                CouncilSuggestions[suggestion.Type] = new List<CouncilSuggestion>();
            }
            CouncilSuggestions[suggestion.Type].Add(suggestion);
        }
        // Kept whole; the GetRandom lookups filter them by level on each call.
        mEmissaries = ReadAll<GuildCouncilEmissaryJson>(data + "Guild/emissaries.json");
        mSpymasters = ReadAll<GuildCouncilSpymasterJson>(data + "Guild/spymasters.json");
        mBattlemasters = ReadAll<GuildCouncilBattlemasterJson>(data + "Guild/battlemasters.json");
        foreach (TimePartyModifier mod in ReadAll<TimePartyModifier>(data + "Parties/timeMods.json"))
        {
            mTimeMods[mod.ModEnum] = mod;
        }
        foreach (ShrineDataJson shrine in ReadAll<ShrineDataJson>(data + "Dungeons/shrines.json"))
        {
            mShrines[shrine.ID] = shrine;
        }
        LoadMissionLocationArt(data);
        // Only the file's presence is checked; StoryBuilderEngine gets no path from here.
        if (File.Exists(data + "WorldSim/Characters/backstories.json"))
        {
            CharacterStoryGenerator = new StoryBuilderEngine();
        }
        else
        {
            Debug.LogWarning("Missing data file " + data + "WorldSim/Characters/backstories.json");
        }

        // Set after every read above; if any step throws, the coroutine ends and this flag, and so
        // FinishedLoading, stays false.
        mOwnDataLoaded = true;
        Debug.Log("DynamicDataManager: data loaded");
    }

    // ------------------- readers -------------------
    private static List<T> ReadAll<T>(string file)
    {
        // Absent files give an empty list with a warning, blank chunks are skipped, and a chunk
        // that fails to parse is logged and dropped while the rest still load. Example: chunks A,
        // blank, bad, B give [A, B].
        List<T> result = new List<T>();
        if (!File.Exists(file))
        {
            Debug.LogWarning("Missing data file " + file);
            return result;
        }
        foreach (string chunk in GetDataFromFiles(file))
        {
            if (chunk.Trim().Length == 0)
            {
                continue;
            }
            try
            {
                T obj = JsonConvert.DeserializeObject<T>(chunk);
                // A chunk holding json null deserializes to null and is left out.
                if (obj != null)
                {
                    result.Add(obj);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Couldn't parse an entry of " + file + ": " + e.Message);
            }
        }
        return result;
    }

    private static Sprite LoadSprite(string file)
    {
        // The texture starts at 2x2; LoadImage resizes it to the png's own size.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(file));
        // Point filtering keeps pixels sharp when scaled; pivot Vector2.zero puts the sprite's
        // origin at its bottom-left corner.
        texture.filterMode = FilterMode.Point;
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    /// <summary>Every png under the folder (and its subfolders), by file name without extension.</summary>
    private static List<DynamicArt> LoadArtFolder(string folder)
    {
        List<DynamicArt> result = new List<DynamicArt>();
        if (!Directory.Exists(folder))
        {
            Debug.LogWarning("Missing art folder " + folder);
            return result;
        }
        // Sorted paths give a fixed order, since GetFiles promises none; same-named files in
        // different subfolders both appear, and in the dictionaries the later path wins.
        foreach (string file in Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories).OrderBy(f => f))
        {
            result.Add(new DynamicArt { Name = Path.GetFileNameWithoutExtension(file), Art = LoadSprite(file) });
        }
        return result;
    }

    private void LoadArt(string data)
    {
        foreach (DynamicArt art in LoadArtFolder(data + "UI/Items"))
        {
            ItemArt[art.Name] = art;
        }
        foreach (DynamicArt art in LoadArtFolder(data + "UI/Abilities"))
        {
            AbilityArt[art.Name] = art;
        }
        foreach (DynamicArt art in LoadArtFolder(data + "UI/NpcPortraits"))
        {
            NpcPortraits[art.Name] = art.Art;
        }
        // The list keeps every flag, the dictionary one per name.
        HouseFlagList = LoadArtFolder(data + "UI/HouseFlags");
        foreach (DynamicArt art in HouseFlagList)
        {
            HouseFlag[art.Name] = art;
        }
        CityArtList = LoadArtFolder(data + "UI/CityImages");
        LoadPortraits(data + "UI/Portraits");
    }

    /// <summary>
    /// Portrait sets: each xml file is an XmlPortraitDoc whose contents name their image (img) relative to the folder.
    /// </summary>
    private void LoadPortraits(string folder)
    {
        if (!Directory.Exists(folder))
        {
            Debug.LogWarning("Missing portrait folder " + folder);
            return;
        }
        // One serializer reused for every xml file.
        XmlSerializer serializer = new XmlSerializer(typeof(XmlPortraitDoc));
        foreach (string file in Directory.GetFiles(folder, "*.xml").OrderBy(f => f))
        {
            XmlPortraitDoc doc;
            using (StreamReader reader = new StreamReader(file))
            {
                // A file that is not a valid XmlPortraitDoc throws here, which ends the Start
                // coroutine.
                doc = (XmlPortraitDoc)serializer.Deserialize(reader);
            }
            PortraitDataObject portrait = new PortraitDataObject { Id = doc.Id, Label = doc.Label };
            foreach (XmlPortraitContentCategoryType category in doc.Category)
            {
                Dictionary<string, XmlPortraitContent> images = new Dictionary<string, XmlPortraitContent>();
                foreach (XmlPortraitContent content in category.Content)
                {
                    // A null Img combines to the folder itself, which File.Exists reports false
                    // for, so that content gets no sprite.
                    string image = Path.Combine(folder, content.Img ?? "");
                    if (File.Exists(image))
                    {
                        content.SpriteImage = LoadSprite(image);
                    }
                    // Content is stored whether or not its image loaded; a repeated content id
                    // keeps the last.
                    images[content.Id] = content;
                }
                portrait.Images[category.Id] = images;
            }
            // Keyed by the document's Id; a later file with the same Id replaces the earlier one,
            // files being read in sorted name order.
            PortraitCustomizationImages[portrait.Id] = portrait;
        }
    }

    private void LoadMissionLocationArt(string data)
    {
        foreach (WorldMapTerrainType terrain in Enum.GetValues(typeof(WorldMapTerrainType)))
        {
            MissionLocationArtByTerrainType[terrain] = new Dictionary<MissionLocationEnum, List<MissionLocationArt>>();
            foreach (MissionLocationEnum type in Enum.GetValues(typeof(MissionLocationEnum)))
            {
                MissionLocationArtByTerrainType[terrain][type] = new List<MissionLocationArt>();
            }
        }
        foreach (MissionLocationArtJson json in ReadAll<MissionLocationArtJson>(data + "WorldMap/missionLocationArt.json"))
        {
            MissionLocationArt art = new MissionLocationArt();
            art.Id = json.Image;
            art.Type = Utility.GetEnumFromString<MissionLocationEnum>(json.Type);
            art.Terrain = json.Terrain.Select(t => Utility.GetEnumFromString<WorldMapTerrainType>(t)).ToArray();
            string image = data + "UI/MissionLocations/" + json.Image + ".png";
            // A missing png still gives an entry, with null Art.
            art.Art = new DynamicArt { Name = json.Image, Art = File.Exists(image) ? LoadSprite(image) : null };
            // One art may list several terrains; the same object is added to each terrain's list.
            foreach (WorldMapTerrainType terrain in art.Terrain)
            {
                MissionLocationArtByTerrainType[terrain][art.Type].Add(art);
            }
        }
    }

    private static List<ResistType> ToResists(string[] names)
    {
        // A null array gives an empty list, not null.
        List<ResistType> result = new List<ResistType>();
        if (names != null)
        {
            foreach (string name in names)
            {
                result.Add(Utility.GetEnumFromString<ResistType>(name));
            }
        }
        return result;
    }

    /// <summary>
    /// Effects and trade good effects are written "Name:value"; missions and encounters are enum names.
    /// </summary>
    private static WorldEventData ToWorldEventData(WorldEventDataJson json)
    {
        WorldEventData ev = new WorldEventData();
        ev.EventId = Utility.GetEnumFromString<RegionalWorldEventEnum>(json.EventId);
        ev.Name = json.Name;
        ev.Description = json.Description;
        ev.EventIcon = json.EventIcon;
        ev.LengthOfEvent = json.Duration;
        ev.ChanceOfNextEvent = json.ChanceToLeadToEvent;
        ev.AllowDuringDestroyedRegion = json.AllowDuringDestroyedRegion;
        // NextEvent keeps its default when CanLeadToEvent is null or empty.
        if (!string.IsNullOrEmpty(json.CanLeadToEvent))
        {
            ev.NextEvent = Utility.GetEnumFromString<RegionalWorldEventEnum>(json.CanLeadToEvent);
        }
        // Null arrays read as empty here and in the three loops below.
        foreach (string effect in json.Effects ?? new string[0])
        {
            // Example: "X:0.5" splits to X and 0.5, read with the invariant culture so a dot works
            // in any locale; "X" alone gives 0; parts after a second colon are ignored; a
            // non-number throws FormatException out of Start.
            string[] parts = effect.Split(':');
            ev.Effects.Add(new WorldEventEffects { EffectId = Utility.GetEnumFromString<WorldEventEffectsEnum>(parts[0].Trim()), Value = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0f });
        }
        foreach (string effect in json.TradeGoodEffects ?? new string[0])
        {
            string[] parts = effect.Split(':');
            ev.TradeGoodsEffects.Add(new WorldEventEffectOnTradeGoods { EffectId = Utility.GetEnumFromString<WorldEventEffectOnTradeGoodsEnum>(parts[0].Trim()), Value = parts.Length > 1 ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0f });
        }
        foreach (string mission in json.MissionsGenerated ?? new string[0])
        {
            ev.GeneratedMissionTypes.Add(Utility.GetEnumFromString<WorldEventsMissionsGeneratedEnum>(mission));
        }
        foreach (string encounter in json.EncountersGenerated ?? new string[0])
        {
            ev.EncountersGenerated.Add(Utility.GetEnumFromString<WorldEventEffectsOnEncountersGeneratedEnum>(encounter));
        }
        return ev;
    }

    // ------------------- lookups -------------------
    public TimePartyModifier GetTimeMod(TimePartyModEnum mod)
    {
        // Throws KeyNotFoundException for a modifier not in timeMods.json.
        return mTimeMods[mod];
    }

    /// <summary>A random enabled time modifier, weighted by its Weight.</summary>
    public TimePartyModifierCached GetRandomTimeMod()
    {
        // Only enabled modifiers with positive weight take part; with none, Last throws
        // InvalidOperationException.
        List<TimePartyModifier> mods = mTimeMods.Values.Where(m => m.Enabled && m.Weight > 0).ToList();
        float roll = UnityEngine.Random.Range(0f, mods.Sum(m => m.Weight));
        // Weighted pick: weights 1 and 3 give a total of 4; a roll of 2.5 falls to 1.5 after the
        // first and -1.5 after the second, which is chosen. Last covers a roll left above zero by
        // rounding.
        TimePartyModifier chosen = mods.Last();
        foreach (TimePartyModifier mod in mods)
        {
            roll -= mod.Weight;
            if (roll <= 0)
            {
                chosen = mod;
                break;
            }
        }
        // Returns a new object holding only the enum and text.
        return new TimePartyModifierCached { ModEnum = chosen.ModEnum, PlainText = chosen.PlainText };
    }

    public ShrineDataObject GetShrineCopy(string shrineId)
    {
        // A new ShrineDataObject per call, built from the stored json; an unknown id throws
        // KeyNotFoundException.
        return new ShrineDataObject(mShrines[shrineId]);
    }

    public GuildCouncilEmissaryJson GetRandomEmissary(int level)
    {
        return PickForLevel(mEmissaries, e => e.Levels, level);
    }

    public GuildCouncilSpymasterJson GetRandomSpymaster(int level)
    {
        return PickForLevel(mSpymasters, e => e.Levels, level);
    }

    public GuildCouncilBattlemasterJson GetRandomBattlemaster(int level)
    {
        return PickForLevel(mBattlemasters, e => e.Levels, level);
    }

    private static T PickForLevel<T>(List<T> list, Func<T, int[]> levels, int level)
    {
        // Uniform pick among entries whose Levels contain the level; null Levels never match, and
        // with no match the whole list is used. Example: Levels [1,2], [3] and null with level 3
        // give the second; level 5 picks any. An empty list throws on indexing.
        List<T> candidates = list.FindAll(e => levels(e) != null && levels(e).Contains(level));
        if (candidates.Count == 0)
        {
            candidates = list;
        }
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }
}
