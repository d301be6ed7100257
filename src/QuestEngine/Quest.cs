/*
 * Holds the authored template of a quest, filled in by string-parsing setters, and turns it into a
 * playable CachedQuest through CreateCachedQuest. That method copies the template and randomly
 * picks an enemy group and a tileset. It rolls difficulty from the party's top four levels through
 * the two static helpers unless ForcedDifficulty is set, and derives the dungeon length from that
 * difficulty. It then resolves the associated city and rival house, chooses and checks a turn-in
 * city, and fills bracketed placeholders in the name, description and first objective before
 * rewards are calculated. It reads shared game state through GuildManager, RealmSimManager and
 * other singletons, which must be ready before it runs. SaveData writes four progress values that
 * the nested holder's LoadData reads back in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Instances act as templates: CreateCachedQuest reads their fields and builds a separate
/// CachedQuest, but assigns none of this object's own fields.
/// </summary>
public class Quest
{
    /// <summary>
    /// The constructor makes a fresh ShortGuid for every instance, so two Quests built from the
    /// same data still have different IDs.
    /// </summary>
    public ShortGuid ID;
    public string Name;
    /// <summary>
    /// This is the first value SaveData writes and the first the load holder reads back.
    /// </summary>
    public string NodeName;
    public string Description;
    public string ShortDescription;
    public int dialogueId;
    public QuestInfoDetails questInfoDetails; //info to show on the right side of the details panel
    public QuestGiverLoc QuestGiverLocation;
    public bool OnlyNeed1RegionalEvent;
    /// <summary>
    /// BasedOnTileset makes CreateCachedQuest derive the art from the tileset it picked; any other
    /// value is copied to the cached quest unchanged.
    /// </summary>
    public MissionLocationEnum DungeonLocationArtType;
    public OnPartyWipeType OnPartyWipe;
    public string storeName;
    public string targetName, targetNameAlt, targetNameAlt2;
    public string enemyGroupName;
    public string enemyGroupDesc;
    public string endingSummary;
    /// <summary>
    /// SaveData persists this together with LastDateSeen and LastDateFinished; nothing in this
    /// class increments it.
    /// </summary>
    public int NumTimesUsed;
    public TravelDestinationObj QuestHub;
    public List<FindDungeonLocation> FindDungeonQualifiers { get; set; }
    public bool StartDungeonAutomatically { get; set; }
    public DungeonStartScenario DungeonStartScenario { get; private set; }
    public QuestGoal QuestGoal { get; private set; }
    public string QuestItem { get; set; }
    //These are set from code
    QuestRewards BaseRewards = new QuestRewards(); // i.e. 500 gold, 200xp (if people manually entered 0 gold or 0 xp it will be 0, this represents the base value of the rewards)
    public int RandomSeed = -1;
    public List<QuestTags> Tags = new List<QuestTags>();  //stuff like is class mission etc
    public string Theme = "Basic";
    /// <summary>
    /// -1 means CreateCachedQuest rolls the difficulty; any other value is used as is, including
    /// values outside 1 to 5.
    /// </summary>
    public int ForcedDifficulty = -1;
    public int RequiredMinDifficulty = -1;
    public QuestTurnInType TurnInType = QuestTurnInType.REQUIRES_MANUAL_TURN_IN;
    public string TurnInEventNode = "";
    public string TurnInEventNodeOnFail = "";
    /// <summary>
    /// Filled by SetRequiredRegionalEvents. In CreateCachedQuest only War and Plots entries pick a
    /// rival house, and with several such entries the last one wins.
    /// </summary>
    public List<WorldEventsMissionsGeneratedEnum> RequiredRegionalActivity = new List<WorldEventsMissionsGeneratedEnum>();
    /// <summary>
    /// Empty makes CreateCachedQuest build the dungeon name from the city and tileset names;
    /// otherwise this text is used with [RandomLocationName] replaced.
    /// </summary>
    public string DungeonLocationNameDescriptor = "";
    public string BossEncounter = "";
    public string BossEvent = "";
    /// <summary>
    /// A comma separated list from which one entry is picked at random; the entry 'local' becomes
    /// the current kingdom's IdName plus 'Mobs', so an IdName of 'north' gives 'northMobs'.
    /// </summary>
    public string EnemyCategoryGroup = "";
    public string MetaData = "";
    /// <summary>
    /// Copied into CachedQuest.DaysUntilExpiring; SetExpiration overwrites it.
    /// </summary>
    public int DaysBeforeExpiring = 50;
    public string QuestIntro = "";
    public string GoalMetEvent = ""; //used for quest codes to run at the end of the quest
    public string IntroEvent = ""; //used for quest codes to run at the start of the quest
    public string ExpirationEvent = ""; //fires when quest expires
    public string DungeonMarkerCustomArt = ""; //add custom art here to be spawned at point of interest marker
    /// <summary>
    /// Any lets CreateCachedQuest choose a length from the rolled difficulty; any other value is
    /// kept.
    /// </summary>
    public DungeonLength Length = DungeonLength.Any;
    public List<string> DungeonEvents = new List<string>();
    public List<string> OptionalDungeonEvents = new List<string>();
    public List<string> CampingEvents = new List<string>();
    public List<string> DungeonTags = new List<string>();  //to filter things like Winter, Fall, Bandits, Orcs etc
    public string Shrine = ""; //in tileset each map has its own individual camp fire graphic but something like a shrine is always the same no matter the skin you are in
    public List<QuestPartyRequirement> PartyRequirements = new List<QuestPartyRequirement>();
    public List<QuestRequirement> Requirements = new List<QuestRequirement>();
    public RepeatableQuestDetails RepeatableDetails = new RepeatableQuestDetails();
    /// <summary>
    /// CreateCachedQuest picks one entry at random, so this needs at least one. TileSetType.none
    /// marks a quest with no dungeon unless the goal is COMPANY_TIER5 or TurnInLocation is 'auto'.
    /// </summary>
    public List<TileSetType> Tileset = new List<TileSetType>();
    //info about the person who gave the quest
    public string questGiverFirstName = "";
    public bool questGiverIsMale = true;
    public string questGiverLastName = "";
    /// <summary>
    /// -1 means no date yet; SaveData persists both this date and LastDateFinished.
    /// </summary>
    public int LastDateSeen = -1;
    public int LastDateFinished = -1;
    public int MaxTimesUsed = 1;
    public int MinDaysBeforeRepeat = 300;
    /// <summary>
    /// CreateCachedQuest also accepts 'origin' and 'randomneighborfaction', and values starting
    /// with '$' that are resolved through the dialogue loader. The exact value 'auto' keeps a
    /// dungeon even when the tileset is none.
    /// </summary>
    public string TurnInLocation = "nearesttown";  //nearesttown, CITYNAMEID, RulerId, Randominfaction,shortdistance,mediumdistance,longdistance
    /// <summary>
    /// Only a value containing '$' is looked up as a variable; every other value, including this
    /// default, makes CreateCachedQuest use the current city.
    /// </summary>
    public string AssociatedCity = "nearesttown";   //defines who the quest is associated with, 

    public Quest()
    {
        ID = ShortGuid.NewGuid();
        FindDungeonQualifiers = new List<FindDungeonLocation>();
        // The default search order is CLOSEST_AVAILABLE alone. CreateCachedQuest copies this list,
        // so later edits do not reach quests already cached.
        FindDungeonQualifiers.Add(FindDungeonLocation.CLOSEST_AVAILABLE);
    }

    public QuestRewards GetCopyOfRewards()
    {
        // Hands out a new QuestRewards built from BaseRewards instead of the field itself, the
        // same construction CreateCachedQuest uses for each cached quest.
        return new QuestRewards(this.BaseRewards);
    }

    /// <summary>
    /// Parses a comma separated list of regional event ids; a '*' means only one of them is needed
    /// </summary>
    /// <param name="eventIds"></param>
    public void SetRequiredRegionalEvents(string eventIds)
    {
        // Empty input adds nothing. A '*' anywhere is stripped and sets OnlyNeed1RegionalEvent, so
        // 'War*,Plots' adds War and Plots and needs only one of them. Entries are not trimmed, and
        // each call appends to the existing list.
        if (eventIds != "")
        {
            if (eventIds.Contains('*'))
            {
                eventIds = eventIds.Replace("*", "");
                OnlyNeed1RegionalEvent = true;
            }
            string[] events = eventIds.Split(',');
            for (int i = 0; i < events.Length; i++)
            {
                RequiredRegionalActivity.Add(Utility.GetEnumFromString<WorldEventsMissionsGeneratedEnum>(events[i]));
            }
        }
    }

    public void SaveData(ES2Writer writer)
    {
        // These four writes must keep the order and types that QuestLoadeDataTempHolder.LoadData
        // reads, or every later value is read misaligned.
        writer.Write(this.NodeName);
        writer.Write(this.NumTimesUsed);
        writer.Write(this.LastDateSeen);
        writer.Write(this.LastDateFinished);
    }

    public void SetRewards(QuestRewards rewards)
    {
        // Stores the object passed in as the base rewards, which GetCopyOfRewards and
        // CreateCachedQuest read.
        this.BaseRewards = rewards;
    }

    /// <summary>
    /// Rolls a difficulty from 1 to 5 from the party's average level. Each band sets four
    /// percentages, and one roll from 0 to 99 is compared against their running sums. Any roll the
    /// percentages leave uncovered gives 1.
    /// </summary>
    public static int CalculateCachedQuestDifficulty()
    {
        float lowDifficultyChance = 0;
        float mediumDifficultyChance = 0;
        float highDifficultyChance = 0;
        float legendaryDifficutlyChance = 0;
        // This branch runs for an average of 13 or more, the only case where
        // MaxDifficultylevelWeCanDo returns 5. The call also fills avgPartyLevel, which the
        // branches below test.
        if (MaxDifficultylevelWeCanDo(out var avgPartyLevel) >= 5)
        {
            // Above level 15, each level adds a point to the first bucket. At an average of 13 to
            // 15 the buckets are 70/22/5/2, so roll 99 gives 1. At 20 the first bucket is 75, so
            // rolls 0 to 74 give 5, 75 to 96 give 4 and 97 to 99 give 3.
            float chanceMultipier = Mathf.Max(0, avgPartyLevel - 15);
            lowDifficultyChance = 70 + chanceMultipier;
            mediumDifficultyChance = 22;
            highDifficultyChance = 5;
            legendaryDifficutlyChance = 2;
        }
        else if (avgPartyLevel >= 10)
        {
            // Average 10 to under 13: rolls 0 to 78 give 4, 79 to 93 give 3, 94 to 98 give 2 and
            // 99 gives 1.
            lowDifficultyChance = 0;
            mediumDifficultyChance = 79;
            highDifficultyChance = 15;
            legendaryDifficutlyChance = 5;
        }
        else if (avgPartyLevel >= 6.5)
        {
            // Average 6.5 to under 10: rolls 0 to 74 give 3, 75 to 89 give 2, and the remaining
            // ten rolls give 1.
            lowDifficultyChance = 0;
            mediumDifficultyChance = 0;
            highDifficultyChance = 75;
            legendaryDifficutlyChance = 15;
        }
        else if (avgPartyLevel >= 4.1f)
        {
            // Average 4.1 to under 6.5: rolls 0 to 79 give 2 and 80 to 99 give 1.
            lowDifficultyChance = 0;
            mediumDifficultyChance = 0;
            highDifficultyChance = 0;
            legendaryDifficutlyChance = 80;
        }
        else
        {
            // Below 4.1, including an empty roster, every roll falls through to difficulty 1.
            lowDifficultyChance = 0;
            mediumDifficultyChance = 0;
            highDifficultyChance = 0;
            legendaryDifficutlyChance = 0;
        }

        // Unity's integer Range excludes the maximum, so the roll runs from 0 to 99 and each
        // percentage point covers one value.
        int randomChance = UnityEngine.Random.Range(0, 100);
        int chosenDifficulty = 0;

        if (randomChance < lowDifficultyChance)
        {
            chosenDifficulty = 5;
        }
        else if (randomChance < lowDifficultyChance + mediumDifficultyChance)
        {
            chosenDifficulty = 4;
        }
        else if (randomChance < lowDifficultyChance + mediumDifficultyChance + highDifficultyChance)
        {
            chosenDifficulty = 3;
        }
        else if (randomChance < lowDifficultyChance + mediumDifficultyChance + highDifficultyChance + legendaryDifficutlyChance)
        {
            chosenDifficulty = 2;
        }
        else
        {
            chosenDifficulty = 1;
        }
        return chosenDifficulty;
    }

    /// <summary>
    /// Averages the levels of the four highest-level roster members and maps the average to a cap
    /// from 1 to 5. The sum is always divided by 4, so a smaller roster scores lower: two level 10
    /// characters average 5 and get 2.
    /// </summary>
    public static int MaxDifficultylevelWeCanDo(out float avgLevel)
    {
        int chosenDifficulty = 0;

        // Sorting by level in descending order and cutting the list to four keeps the strongest
        // members; GetRoster(false) decides which characters count at all.
        List<BaseClass> chars = new List<BaseClass>(GuildManager.Instance.GetRoster(false).OrderByDescending(d => d.CurrentCharacterLevel));
        if (chars.Count > 4)
            chars.RemoveRange(4, chars.Count - 4);
        avgLevel = chars.Sum(d => d.CurrentCharacterLevel) / 4f;

        // The bands are 13 and up for 5, 10 for 4, 6.5 for 3 and 4.1 for 2.
        // CalculateCachedQuestDifficulty repeats the lower thresholds, so the two methods must
        // change together.
        if (avgLevel >= 13)
        {
            chosenDifficulty = 5;
        }
        else if (avgLevel >= 10)
        {
            chosenDifficulty = 4;
        }
        else if (avgLevel >= 6.5)
        {
            chosenDifficulty = 3;
        }
        else if (avgLevel >= 4.1f)
        {
            chosenDifficulty = 2;
        }
        else
        {
            chosenDifficulty = 1;
        }
        return chosenDifficulty;
    }

    //this calculates all the stuff that we need to start the quest
    public CachedQuest CreateCachedQuest()
    {
        // Random picks use UnityEngine.Random, so two calls give different results. Later steps
        // read values set by earlier ones, such as TileSet, Difficulty, CityAssociatedWithQuest
        // and DungeonLocationName, so the step order matters.
        CachedQuest cachedQuest = new CachedQuest();

        cachedQuest.Name = this.Name;
        cachedQuest.Quest = this;
        cachedQuest.Description = this.Description;
        cachedQuest.DaysUntilExpiring = this.DaysBeforeExpiring;
        // New objects are built for the rewards and the qualifier list, so the cached quest does
        // not hold the template's own instances.
        cachedQuest.Rewards = new QuestRewards(this.BaseRewards);
        cachedQuest.FindDungeonQualifiers = new List<FindDungeonLocation>(this.FindDungeonQualifiers);

        cachedQuest.GenerateQuestGiverDetails();

        //now calculate stuff
        string[] groups = this.EnemyCategoryGroup.Trim().Split(',');
        // Only the whole string is trimmed before splitting, so 'a,b' picks 'a' or 'b' with equal
        // chance; an empty EnemyCategoryGroup yields one empty entry.
        cachedQuest.EnemyCategoryGroup = groups[UnityEngine.Random.Range(0, groups.Length)];
        // Every entry has an equal chance, so listing a tileset twice doubles its odds.
        cachedQuest.TileSet = this.Tileset[UnityEngine.Random.Range(0, this.Tileset.Count)];

        // The tileset must be picked before this step, because BasedOnTileset derives the art from
        // it.
        if (this.DungeonLocationArtType == MissionLocationEnum.BasedOnTileset)
        {
            cachedQuest.DungeonLocationArtType = TileEngineHelper.GetLocationArtTypeFromTileset(cachedQuest.TileSet);
        }
        else
        {
            cachedQuest.DungeonLocationArtType = this.DungeonLocationArtType;
        }

        // This check runs after the random pick, so 'local' can be one option among several;
        // 'local,undead' gives the kingdom group half the time.
        if (cachedQuest.EnemyCategoryGroup == "local")
        {
            cachedQuest.EnemyCategoryGroup = GuildManager.Instance.GetCurrentKingdom().IdName + "Mobs";
        }

        //difficulty and length
        cachedQuest.Difficulty = ForcedDifficulty == -1 ? CalculateCachedQuestDifficulty() : ForcedDifficulty;
        // With ForcedDifficulty at -1, the difficulty was just rolled. It must be set before this
        // point because an Any length below is chosen from it.
        cachedQuest.DungeonLength = this.Length;
        if (cachedQuest.DungeonLength == DungeonLength.Any)
        {
            // Difficulty 1 is always Short and 4 is always Medium. Difficulty 3 is Short on rolls
            // 0 to 15 (16 percent), else Medium. Difficulty 5 is Medium on rolls 0 to 80 (81
            // percent), else Long. Difficulty 2 and any forced value outside 1 to 5 split 50/50
            // between Medium and Long.
            switch (cachedQuest.Difficulty)
            {
                case 1:
                    cachedQuest.DungeonLength = DungeonLength.Short;
                    break;
                default:
                    cachedQuest.DungeonLength = UnityEngine.Random.Range(0, 100) < 50 ? DungeonLength.Medium : DungeonLength.Long;
                    break;
                case 3:
                    if (UnityEngine.Random.Range(0, 100) <= 15)
                    {
                        cachedQuest.DungeonLength = DungeonLength.Short;
                    }
                    else
                    {
                        cachedQuest.DungeonLength = DungeonLength.Medium;
                    }
                    break;
                case 4:
                    cachedQuest.DungeonLength = DungeonLength.Medium;
                    break;
                case 5:
                    if (UnityEngine.Random.Range(0, 100) <= 80)
                    {
                        cachedQuest.DungeonLength = DungeonLength.Medium;
                    }
                    else
                    {
                        cachedQuest.DungeonLength = DungeonLength.Long;
                    }
                    break;
            }
        }


        // Only one objective is created, from ShortDescription; the placeholder steps below edit
        // Objectives[0] alone.
        QuestObjective objective1 = new QuestObjective();
        objective1.ShortDescription = this.ShortDescription;
        cachedQuest.Objectives.Add(objective1);

        //FACTIONS.
        if (cachedQuest.Quest.QuestGiverLocation == QuestGiverLoc.Vanguard || this.TurnInLocation.Contains("Vanguard"))
            cachedQuest.PrimaryFactionAssociated = "vanguard";

        TravelDestinationObj originCity = null; //so people can have quests where they return back home

        // The guild's destination node is captured before any city lookups; the 'origin' turn-in
        // uses it only when it is a CityStageObject.
        originCity = GuildManager.Instance.DestinationNode;

        // city first holds the associated city and is then overwritten by the turn-in lookups,
        // while CityAssociatedWithQuest keeps the first value.
        CityDetails city = null;
        int turnInDistanceType = -1; //used for findInWorld later LOCAL AREA, MEDIUM DISTANCE, FAR AWAY,

        //SET ASSOCIATED CITY FIRST
        //dynamic
        if (this.AssociatedCity.Contains("$"))
        {
            // A '$' anywhere in AssociatedCity turns the whole value into a dialogue variable
            // whose value is used as a city id. If that lookup gives null, no city, house or
            // kingdom is associated.
            city = RealmSimManager.Instance.GetCityDetails(TIO.Quests.QuestAndDialogueLoader.Instance.GetVariable(this.AssociatedCity));
        }
        else
        {
            //preset
            city = GuildManager.Instance.GetCurrentCity();
        }


        // Without a city, the rival house stays unset and the placeholders that depend on city,
        // house or kingdom are left in the text.
        if (city != null)
        {
            cachedQuest.CityAssociatedWithQuest = city;
            cachedQuest.HouseAssociatedWithQuest = city.Ruler;
            cachedQuest.KingdomAssociatedWithQuest = city.kingdom;

            //a certain faction has activity associated with it 
            foreach (WorldEventsMissionsGeneratedEnum activity in this.RequiredRegionalActivity)
            {
                // Only War and Plots set a rival house; other activities are ignored here, and a
                // later entry overwrites an earlier one.
                switch (activity)
                {
                    case WorldEventsMissionsGeneratedEnum.War:
                        WarObject war = RealmSimManager.Instance.ActiveWars.Find(d => d.BothSides().Contains(city.Ruler.Faction.Liege)); //lets make sure we find a war even if we are not actually in the war but our liege is
                        if (war != null)
                        {
                            // The rival is the side the liege is not on: if the liege is among the
                            // attackers the defender is chosen, otherwise the attacker.
                            cachedQuest.HouseNegativelyAssociatedWithQuest = war.AttackerSide.Contains(city.Ruler.Faction.Liege) ? war.Defender : war.Attacker;
                        }
                        else
                        {
                            Debug.LogWarning("Couldnt find a war for a quest");
                            // With no matching war, this falls back to the same lowest-reputation
                            // house that Plots uses.
                            cachedQuest.HouseNegativelyAssociatedWithQuest = city.Ruler.GetHouseWithLowestRep(true);
                        }
                        break;
                    case WorldEventsMissionsGeneratedEnum.Plots:
                        cachedQuest.HouseNegativelyAssociatedWithQuest = city.Ruler.GetHouseWithLowestRep(true);
                        break;
                }
            }
        }


        //DUNGEON STUFF + TURNIN IN+LOCATION NAMES!
        //we need this to fail if we are return to town if we killed the target but its special and shouldnt be "slain"

        bool hasNoDungeonLocation = this.TurnInLocation != "auto" && (cachedQuest.TileSet == TileSetType.none || (cachedQuest.Quest.RepeatableDetails.Type == WorldEventsMissionsGeneratedEnum.TransportGoods || cachedQuest.Quest.RepeatableDetails.Type == WorldEventsMissionsGeneratedEnum.TransportPeople || cachedQuest.Quest.RepeatableDetails.ExtraDetails == RepeatableQuestExtraDetails.Delivery));

        // hasNoDungeonLocation is true when TurnInLocation is not 'auto' and either the tileset is
        // none or the quest is a transport or delivery job. For example, a TransportGoods quest
        // turned in at 'nearesttown' has no dungeon. COMPANY_TIER5 always keeps one.
        if (this.QuestGoal == QuestGoal.COMPANY_TIER5)
        { hasNoDungeonLocation = false; }

        if (!hasNoDungeonLocation)
        {
            // The fallback joins the associated city's display name and the tileset name, so
            // 'Ashford' and 'Crypt' give 'Ashford Crypt'; with no city the result is just 'Crypt'.
            if (this.DungeonLocationNameDescriptor == "")
            {
                Debug.LogWarning("Couldn't find a dungeon name descriptor so falling back to the tileset name");
                string extraInfo = city != null ? city.CityNameDisplay + " " : "";
                cachedQuest.DungeonLocationName = extraInfo + TileEngineHelper.Instance.GetTilesetDetails(cachedQuest.TileSet).Name;
            }
            else
            {
                cachedQuest.DungeonLocationName = this.DungeonLocationNameDescriptor;
                // The random name is generated once per call, so every [RandomLocationName] in the
                // descriptor gets the same name.
                cachedQuest.DungeonLocationName = cachedQuest.DungeonLocationName.Replace("[RandomLocationName]", Utility.GetRandomLocationName());
            }
        }
        else
        {
            cachedQuest.Difficulty = 1; //make sure quests that return to a town are stupid easy
            // The quest enters COMPLETE_BUT_STILL_ACTIVE at once, leaving only the turn-in. The
            // difficulty drops after the length was chosen, so the length still reflects the
            // rolled difficulty.
            QuestEngine.Instance.UpdateQuestState(cachedQuest, QuestState.COMPLETE_BUT_STILL_ACTIVE);
        }

        //turnin
        string loc = this.TurnInLocation;
        // Unlike AssociatedCity, only a leading '$' marks a variable here; the resolved value then
        // goes through the same keyword switch.
        if (loc.StartsWith("$")) //dynamic
        {
            loc = TIO.Quests.QuestAndDialogueLoader.Instance.GetVariable(loc);
        }

        //preset
        switch (loc.ToLowerInvariant())
        {
            // Keywords match in any casing, but the default branch looks up loc with its original
            // casing. Branches that cannot name a city set turnInDistanceType to 1, so the
            // distance step below picks one.
            case "origin":
                {
                    // This uses the city stage the guild is on. Otherwise the closest city is
                    // taken with an empty status list instead of NORMAL.
                    if (originCity is CityStageObject)
                    {
                        city = (originCity as CityStageObject).Data;
                        cachedQuest.TurnInLocation = (originCity as CityStageObject).Data.UniqueId;
                    }
                    else
                    {
                        Debug.LogError("Got a quest that said to return to the origin city where we got the quest but we arent in a city to set the origin forcing a new one!");
                        city = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>());
                        cachedQuest.TurnInLocation = city.UniqueId;
                    }
                }

                break;
            case "shortdistance":
                {
                    // The values 1, 2 and 3 go to CityDetails.GetCityWithinDistanceOfX after the
                    // switch; no city is chosen here.
                    turnInDistanceType = 1;
                }
                break;
            case "mediumdistance":
                {
                    turnInDistanceType = 2;
                }
                break;
            case "longdistance":
                {
                    turnInDistanceType = 3;
                }
                break;
            case "randominfaction":
                {
                    if (RealmSimManager.Instance != null)
                    {
                        // This depends on CityAssociatedWithQuest having been set above. A result
                        // equal to the associated city is rejected so the turn-in lies elsewhere,
                        // and the distance step then picks a city within distance 1.
                        city = cachedQuest.CityAssociatedWithQuest.Ruler.Faction.GetRandomCity(cachedQuest.CityAssociatedWithQuest, new List<CityStatus>() { CityStatus.NORMAL });
                        if (city != null && city != cachedQuest.CityAssociatedWithQuest)
                            cachedQuest.TurnInLocation = city.UniqueId;
                        else
                        {
                            Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
                            turnInDistanceType = 1;
                        }
                    }
                }
                break;
            case "randomneighborfaction":
                {
                    if (RealmSimManager.Instance != null)
                    {
                        // Unlike randominfaction, this branch has no same-city check; only a null
                        // result falls back to distance 1.
                        city = cachedQuest.CityAssociatedWithQuest.Ruler.Faction.GetRandomCityInNeighboringFaction(new List<CityStatus>() { CityStatus.NORMAL });
                        if (city != null)
                            cachedQuest.TurnInLocation = city.UniqueId;
                        else
                        {
                            Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
                            turnInDistanceType = 1;
                        }
                    }
                }
                break;
            case "nearesttown":
                {
                    if (RealmSimManager.Instance != null)
                    {
                        // This is the closest city with NORMAL status to the guild's position on
                        // the world map.
                        city = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>() { CityStatus.NORMAL });
                        if (city != null)
                            cachedQuest.TurnInLocation = city.UniqueId;
                        else
                        {
                            Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
                            turnInDistanceType = 1;
                        }
                    }
                }
                break;
            default:  //turnining to a city
                {
                    if (RealmSimManager.Instance != null)
                    {
                        // Any value containing 'Vanguard' is stored as is, without a city lookup.
                        if (loc.Contains("Vanguard"))
                        {
                            cachedQuest.TurnInLocation = loc;
                        }
                        else
                        {
                            // An unknown city id falls back to the closest NORMAL city instead of
                            // being stored.
                            city = RealmSimManager.Instance.GetCityDetails(loc);
                            if (city == null)
                            {
                                city = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>() { CityStatus.NORMAL });
                                if (city != null)
                                    cachedQuest.TurnInLocation = city.UniqueId;
                                else
                                {
                                    Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
                                    turnInDistanceType = 1;
                                }
                            }
                            else
                            {
                                cachedQuest.TurnInLocation = loc;
                            }
                        }
                    }
                }
                break;
        }

        //||||||||||||||||||||||||||||||||||INITIAL CHECK |||||||||||||||||||||||||
        //initial test, this is expensive but you need to know now if there is a bug ahead of time as it could cost the player their run if we let them complete a quest and tell them to enter a dungeon but as we know one is missing or bugged.

        if (turnInDistanceType != -1)
        {
            // This runs for the three distance keywords and for every fallback. It starts from the
            // closest NORMAL city, asks for a city within the chosen distance of it, and replaces
            // any TurnInLocation set above.
            city = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>() { CityStatus.NORMAL }); //default in case there isnt a good city then they can just return where they are
            if (city != null)
            {
                city = CityDetails.GetCityWithinDistanceOfX(city, turnInDistanceType);
                cachedQuest.TurnInLocation = city.UniqueId;
            }
            else
            {
                Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
            }
        }

        //test to see if we found a turnindestination_city
        CityDetails cachedQuestEndLocation = GuildManager.Instance.GetCurrentCity(); //default in case there isnt a good city then they can just return where they are
        // TurnInLocation must be a key of CitiesDictionary, otherwise the current city replaces
        // it. That current city, cachedQuestEndLocation, is also what [curTown] expands to below.
        RealmSimManager.Instance.CitiesDictionary.TryGetValue(cachedQuest.TurnInLocation, out CityDetails actualQuestTurnInObject);
        if (actualQuestTurnInObject == null)
        {
            Debug.LogError("Couldnt find a city for this quest so setting it to the closest available");
            actualQuestTurnInObject = cachedQuestEndLocation;
            cachedQuest.TurnInLocation = actualQuestTurnInObject.UniqueId;
        }

        //case to name of the enemy type
        string answerOne = CombatEncounterManager.Instance.GetCombatGroupnameDescriptor(cachedQuest.EnemyCategoryGroup);

        //quest Description
        if (cachedQuest.CityAssociatedWithQuest != null)
        {
            // answerOne is the display name of the enemy group picked above. [questTown] and
            // [questCity] both expand to the associated city and stay in the text when there is
            // none.
            cachedQuest.Description = cachedQuest.Description.Replace("[questTown]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
            cachedQuest.Description = cachedQuest.Description.Replace("[questCity]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
        }
        cachedQuest.Description = cachedQuest.Description.Replace("[curTown]", cachedQuestEndLocation.CityNameDisplay);
        cachedQuest.Description = cachedQuest.Description.Replace("[creature]", answerOne);
        cachedQuest.Description = cachedQuest.Description.Replace("[tilesetName]", TileEngineHelper.Instance.GetTilesetDetails(cachedQuest.TileSet).Name);
        cachedQuest.Description = cachedQuest.Description.Replace("[DungeonLocationName]", cachedQuest.DungeonLocationName);

        //quest objectives
        if (cachedQuest.CityAssociatedWithQuest != null)
        {
            // The objective gets the same substitutions as the description except [tilesetName].
            cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[questTown]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
            cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[questCity]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
        }
        cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[curTown]", cachedQuestEndLocation.CityNameDisplay);
        cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[creature]", answerOne);
        cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[DungeonLocationName]", cachedQuest.DungeonLocationName);

        //quest name
        cachedQuest.Name = cachedQuest.Name.Replace("[DungeonLocationName]", cachedQuest.DungeonLocationName);
        // The kingdom, rival house and own house placeholders are each replaced in the name,
        // description and objective together, and only when that value was found above.
        if (cachedQuest.KingdomAssociatedWithQuest != null) //set in cachedQuest at very top of function
        {
            cachedQuest.Name = cachedQuest.Name.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
            cachedQuest.Description = cachedQuest.Description.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
            cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
        }
        if (cachedQuest.HouseNegativelyAssociatedWithQuest != null) //set in cachedQuest at very top of function
        {
            cachedQuest.Name = cachedQuest.Name.Replace("[otherHouse]", cachedQuest.HouseNegativelyAssociatedWithQuest.HouseNameDisplay);
            cachedQuest.Description = cachedQuest.Description.Replace("[otherHouse]", cachedQuest.HouseNegativelyAssociatedWithQuest.HouseNameDisplay);
            cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[otherHouse]", cachedQuest.HouseNegativelyAssociatedWithQuest.HouseNameDisplay);
        }
        if (cachedQuest.HouseAssociatedWithQuest != null) //set in cachedQuest at very top of function
        {
            cachedQuest.Name = cachedQuest.Name.Replace("[thisHouse]", cachedQuest.HouseAssociatedWithQuest.HouseNameDisplay);
            cachedQuest.Description = cachedQuest.Description.Replace("[thisHouse]", cachedQuest.HouseAssociatedWithQuest.HouseNameDisplay);
            cachedQuest.Objectives[0].ShortDescription = cachedQuest.Objectives[0].ShortDescription.Replace("[thisHouse]", cachedQuest.HouseAssociatedWithQuest.HouseNameDisplay);
        }
        if (cachedQuest.CityAssociatedWithQuest != null) //set in cachedQuest at very top of function
        {
            cachedQuest.Name = cachedQuest.Name.Replace("[questTown]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
            cachedQuest.Name = cachedQuest.Name.Replace("[questCity]", cachedQuest.CityAssociatedWithQuest.CityNameDisplay);
        }
        cachedQuest.Name = cachedQuest.Name.Replace("[creature]", answerOne);
        if (cachedQuest.KingdomAssociatedWithQuest != null)
        {
            cachedQuest.Name = cachedQuest.Name.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
        }

        //rewards
        cachedQuest.CalculateRewards();

        // CalculateRewards runs only after the difficulty, including the drop to 1 for quests
        // without a dungeon, and all text are final. The day received is then stamped from the
        // world clock.
        cachedQuest.DayQuestReceived = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        return cachedQuest;
    }

    /// <summary>
    /// Matching ignores case, and several words map to one giver type: 'House' and 'noble' both
    /// give Noble. Unrecognised text gives None, and Vanguard later ties the cached quest to the
    /// vanguard faction.
    /// </summary>
    public void SetQuestGiverLocation(string loc)
    {
        switch (loc.ToLowerInvariant())
        {
            case "city":
            case "citizen":
            case "civilian":
                QuestGiverLocation = QuestGiverLoc.Citizen;
                break;
            case "noble":
            case "house":
                QuestGiverLocation = QuestGiverLoc.Noble;
                break;
            case "battlemaster":
                QuestGiverLocation = QuestGiverLoc.Battlemaster;
                break;
            case "rumor":
                QuestGiverLocation = QuestGiverLoc.Rumor;
                break;
            case "vanguard":
                QuestGiverLocation = QuestGiverLoc.Vanguard;
                break;
            default:
                QuestGiverLocation = QuestGiverLoc.None;
                break;
        }
    }

    /// <summary>
    /// Only 'startwithfight', in any casing, starts with a fight; every other string, including an
    /// empty one, resets the scenario to NORMAL.
    /// </summary>
    public void SetDungeonStartScenario(string scenario)
    {
        string lowerString = scenario.ToLowerInvariant();

        if (lowerString == "startwithfight")
            DungeonStartScenario = DungeonStartScenario.START_WITH_FIGHT;
        else
            DungeonStartScenario = DungeonStartScenario.NORMAL;
    }

    /// <summary>
    /// CreateCachedQuest reads both values: TurnInLocation picks the turn-in city and
    /// AssociatedCity the quest's own city.
    /// </summary>
    public void SetTurnInSpot(string spot, string associatedCity)
    {
        TurnInLocation = spot;
        AssociatedCity = associatedCity;
    }

    public void SetExpiration(int expiration)
    {
        DaysBeforeExpiring = expiration;
    }

    /// <summary>
    /// Entries containing 'location' in any casing become LOCATION requirements whose Data is the
    /// segment after the first colon, so 'location:north' gives 'north'. Such an entry needs a
    /// colon, and other entries are ignored.
    /// </summary>
    public void SetRequirements(string req)
    {
        if (req != "")
        {
            string[] split = req.Split(',');
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i].ToLowerInvariant().Contains("location"))
                {
                    QuestRequirement qr = new QuestRequirement();
                    qr.Requirement = QuestRequirementEnum.LOCATION;
                    qr.Data = split[i].Split(':')[1];
                    Requirements.Add(qr);
                }
            }
        }
    }

    /// <summary>
    /// Matches are exact and case-sensitive, so 'male' or ' Male' is ignored. Repeated entries are
    /// added again, and each call appends to earlier ones.
    /// </summary>
    public void SetPartyRequirements(string req)
    {
        if (req != "")
        {
            string[] split = req.Split(',');
            for (int i = 0; i < split.Length; i++)
            {
                if (split[i] == "AgeUnder21")
                {
                    PartyRequirements.Add(QuestPartyRequirement.AGE_UNDER_21);
                }
                else if (split[i] == "AgeUnder30")
                {
                    PartyRequirements.Add(QuestPartyRequirement.AGE_UNDER_30);
                }
                else if (split[i] == "AgeOver30")
                {
                    PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_30);
                }
                else if (split[i] == "AgeOver50")
                {
                    PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_50);
                }
                else if (split[i] == "AgeOver70")
                {
                    PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_70);
                }
                else if (split[i] == "Male")
                {
                    PartyRequirements.Add(QuestPartyRequirement.SEX_MALE);
                }
                else if (split[i] == "Female")
                {
                    PartyRequirements.Add(QuestPartyRequirement.SEX_FEMALE);
                }
            }
        }
    }

    public void SetDungeonStartScenario(DungeonStartScenario scenario)
    {
        DungeonStartScenario = scenario;
    }

    /// <summary>
    /// This is empty and virtual, so setting a quest item has an effect only in a subclass that
    /// overrides it.
    /// </summary>
    public virtual void SetQuestItem(string variable) { }

    /// <summary>
    /// Matching ignores case, and anything unrecognised, including an empty string, becomes
    /// KILL_BOSS. COMPANY_TIER5 also makes CreateCachedQuest keep a dungeon.
    /// </summary>
    public void SetQuestGoal(string goal)
    {
        switch (goal.ToLowerInvariant())
        {
            case "singlefight":
                QuestGoal = QuestGoal.SINGLE_FIGHT;
                break;
            case "open":
                QuestGoal = QuestGoal.OPEN;
                break;
            case "clearenemies":
                QuestGoal = QuestGoal.CLEAR_COMBAT;
                break;
            case "cityhighrep":
                QuestGoal = QuestGoal.CITY_HIGH_REP;
                break;
            case "companytier5":
                QuestGoal = QuestGoal.COMPANY_TIER5;
                break;
            default:
                QuestGoal = QuestGoal.KILL_BOSS;
                break;
        }
    }

    public void SetQuestGoal(QuestGoal goal)
    {
        QuestGoal = goal;
    }


    /// <summary>
    /// Builds a search order of dungeon location kinds from a comma list and returns it without
    /// storing it. CLOSEST_AVAILABLE and ON_PATH are appended, while every other kind is inserted
    /// at the front, so later-listed kinds come first:
    /// 'TERRAIN_SNOW,RANDOM_IN_REGION,CLOSEST_AVAILABLE' returns RANDOM_IN_REGION, TERRAIN_SNOW,
    /// CLOSEST_AVAILABLE.
    /// </summary>
    public static List<FindDungeonLocation> SetWhereToFindDungeon(string yarnVariable)
    {
        // Empty input gives a list holding only CLOSEST_AVAILABLE.
        if (yarnVariable == "")
            yarnVariable = FindDungeonLocation.CLOSEST_AVAILABLE.ToString();

        List<FindDungeonLocation> toRet = new List<FindDungeonLocation>();

        //always always add town and closest available
        if (yarnVariable == FindDungeonLocation.IN_CITY.ToString())
            yarnVariable += "," + FindDungeonLocation.CLOSEST_AVAILABLE;


        // A lone IN_CITY got CLOSEST_AVAILABLE appended above, giving IN_CITY then
        // CLOSEST_AVAILABLE; IN_CITY inside a longer list does not. Values are case-sensitive and
        // untrimmed, and NONE is skipped, so 'NONE' alone returns an empty list.
        string[] values = yarnVariable.Split(',');
        foreach (string value in values)
        {
            switch (value)
            {
                case "NONE":
                    continue;
                case "CLOSEST_AVAILABLE":
                    toRet.Add(FindDungeonLocation.CLOSEST_AVAILABLE);
                    break;
                case "ON_PATH":
                    toRet.Add(FindDungeonLocation.ON_PATH);
                    break;
                case "LITHUS":
                    toRet.Insert(0, FindDungeonLocation.LITHUS);
                    break;
                case "NEIGHBORING_REGION":
                    toRet.Insert(0, FindDungeonLocation.NEIGHBORING_REGION);
                    break;
                case "RANDOM_IN_REGION":
                    toRet.Insert(0, FindDungeonLocation.RANDOM_IN_REGION);
                    break;
                case "RANDOM_IN_COUNTY":
                    toRet.Insert(0, FindDungeonLocation.RANDOM_IN_COUNTY);
                    break;
                case "TOTAL_RANDOM":
                    toRet.Insert(0, FindDungeonLocation.TOTAL_RANDOM);
                    break;
                case "IN_CITY":
                    toRet.Insert(0, FindDungeonLocation.IN_CITY);
                    break;
                case "RIVAL_HOUSE":
                    toRet.Insert(0, FindDungeonLocation.RIVAL_HOUSE);
                    break;
                case "TERRAIN_SNOW":
                    toRet.Insert(0, FindDungeonLocation.TERRAIN_SNOW);
                    break;
                case "TERRAIN_SAND":
                    toRet.Insert(0, FindDungeonLocation.TERRAIN_SAND);
                    break;
                case "TERRAIN_GRASS":
                    toRet.Insert(0, FindDungeonLocation.TERRAIN_GRASS);
                    break;
                case "TERRAIN_MARSH":
                    toRet.Insert(0, FindDungeonLocation.TERRAIN_MARSH);
                    break;
                default:
                    // The warning quotes the whole input string rather than the single unknown
                    // entry.
                    UnityEngine.Debug.LogWarning("Made a quest with a dungeon location set to " + yarnVariable +
                                                    " which doesn't exist in code");
                    break;
            }
        }

        return toRet;
    }

    /// <summary>
    /// Holds one record written by SaveData, in the same four fields.
    /// </summary>
    public class QuestLoadeDataTempHolder
    {
        public string NodeName;
        public int NumTimesUsed;
        public int LastDateSeen;
        public int LastDateFinished;

        /// <summary>
        /// Reads in the order SaveData writes: NodeName, NumTimesUsed, LastDateSeen,
        /// LastDateFinished.
        /// </summary>
        public void LoadData(ES2Reader reader)
        {
            this.NodeName = reader.Read<string>();
            this.NumTimesUsed = reader.Read<int>();
            this.LastDateSeen = reader.Read<int>();
            this.LastDateFinished = reader.Read<int>();
        }
    }
}
