/*
 * Models one city of the realm simulation: its ruling house and the citizens' opinion of it, its
 * shop stock and coin, its quest boards, its military units, and its trade and raid links to other
 * cities. The constructor registers the city with RealmSimManager and subscribes it to
 * EventManager's month, year, tax, levy and quest events, and OnRealmUnloaded removes those
 * subscriptions. AdvanceDay drives the daily work: reputations, unrest and revolts, bounty
 * refreshes, raids and resource use. OnEndOfMonth resets coin and grows or shrinks the army, and
 * OnEndOfYear adjusts yearly opinions and restocks the shop. Each read of Ruler recomputes the
 * ruling house from the factions, and after loading it fires OnRulerChanged when it finds a
 * different non-null house; OnRulerChanged rebuilds the government and religion opinions. SaveData
 * and LoadData write and read the persisted fields in one fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain class, not a MonoBehaviour; its presence in the scene goes through stageObject, which
/// can be null.
/// </summary>
public class CityDetails
{
    /// <summary>
    /// CityNameDisplayWithIcons, RepopulateItemsInStock, OnEndOfMonth, PrintDetails and SaveData
    /// read this without a null check, so it must be set before any of them runs;
    /// SetDefaultReligion, OnRulerFaithChanged and ModifySize check it first.
    /// </summary>
    public Kingdom kingdom;
    /// <summary>
    /// Written only by the Ruler getter, which keeps the previous value so it can tell when the
    /// house has changed.
    /// </summary>
    private SimRulingHouse _ruler;
    public string UniqueId;
    /// <summary>
    /// The scene view of the city; it may be null, and each use here checks it first.
    /// </summary>
    public CityStageObject stageObject;
    public Text info;

    /// <summary>
    /// Read by GetCityWithinDistanceOfX for its random walk between cities.
    /// </summary>
    public List<CityDetails> NeighborCities = new List<CityDetails>();

    public CitySize Size;

    private string mCityNameDisplay = "";

    public ReligionDetails MajorReligion;

    //statuses
    public int RevertToNormalInNumDays;
    /// <summary>
    /// Counts days of civil unrest and, once the city revolts, keeps counting the revolt days.
    /// AdvanceDay turns unrest into a revolt on day 60 and ends a failed revolt once the count
    /// passes DaysToLastToPutDownRevolt + 60.
    /// </summary>
    private int NumDaysRevolting;
    public List<PlayerBaseClass> PotentialRecruits = new List<PlayerBaseClass>();
    public PortCity Port;
    /// <summary>
    /// The city's own trade reach. CanTradeWithCity needs each city to be within the other's limit,
    /// and the value is saved with the city.
    /// </summary>
    private float MaxTradeDistance = 700;
    public string CultureName = "Nurren";
    /// <summary>
    /// The market's coin. PurchaseItem adds what the guild pays, and OnEndOfMonth replaces the
    /// whole amount with a fresh one capped at 5000.
    /// </summary>
    public int CoinOnHand = 800;
    /// <summary>
    /// Holds item ids, not items. RepopulateItemsInStock rebuilds the list, and PurchaseItem
    /// removes an id once that item's count reaches zero.
    /// </summary>
    public List<string> ItemsInStock = new List<string>();
    public List<TradeGoodItem> TradeGoodItems = new List<TradeGoodItem>();
    /// <summary>
    /// Mirrors the TradeGood ids in TradeGoodItems and is rebuilt together with it;
    /// GetClosestCityWithTradeItem searches this list.
    /// </summary>
    public List<ResourceId> TradeGoodItemsAllowed = new List<ResourceId>();
    public int LastLocalDungeonIndexAccessed;
    public List<ResourceNodeBase> ContestedResourceNodes = new List<ResourceNodeBase>();
    /// <summary>
    /// Read as if ordered nearest first: GetNearbyCities stops at the first entry beyond its range,
    /// and GetClosestCityWithTradeItem takes the first match.
    /// </summary>
    public List<CityDistanceObject> DistanceBetweenCities = new List<CityDistanceObject>();
    /// <summary>
    /// Keyed by the other city's UniqueId. CanTradeWithCity requires a matching entry in both
    /// cities.
    /// </summary>
    public Dictionary<string, CityDistanceObject> DistanceBetweenCitiesDictionary = new Dictionary<string, CityDistanceObject>();
    public ICityResourceManager CityResources;
    public List<BountyQuest> BountyBoardNotices = new List<BountyQuest>();
    /// <summary>
    /// Open quests per giver location. The constructor creates lists for all six locations, and
    /// NumQuestsAvailable, GetAllQuests and Instance_OnAddQuest index all six without checking.
    /// </summary>
    public Dictionary<QuestGiverLoc, List<Quest>> QuestByLoc = new Dictionary<QuestGiverLoc, List<Quest>>();
    public Dictionary<QuestGiverLoc, List<CachedQuest>> CachedQuestByLoc = new Dictionary<QuestGiverLoc, List<CachedQuest>>();
    /// <summary>
    /// Raids, revolts and GetMilitaryUnits take units from the front of this list, while
    /// UpdateMilitaryStrength removes units at random positions.
    /// </summary>
    private List<MilitaryUnit> MilitaryUnits = new List<MilitaryUnit>();
    public List<RegionalWorldEventEnum> ExcludedEvents = new List<RegionalWorldEventEnum>();
    public GuildReputation CitizenReputationOfGuild = new GuildReputation();
    /// <summary>
    /// Keyed by the other house's UNIQUE_ID. UpdateFactionReligiousOpinions creates entries on
    /// first need, and LoadData re-keys them from each record's Them.
    /// </summary>
    public Dictionary<string, SimHouseReputationData> ReputationWithFaction = new Dictionary<string, SimHouseReputationData>();
    /// <summary>
    /// Holds the citizens' standing with the current ruler; Them is reassigned whenever the house
    /// changes. AdvanceDay, OnEndOfYear and the tax handlers use it without a null check, so
    /// OnRulerChanged or LoadData must create it first.
    /// </summary>
    public SimHouseReputationData ReputationWithRulers;
    /// <summary>
    /// Stays true only while every monthly economy check in the year passes. OnEndOfMonth clears
    /// it, OnEndOfYear sets it back, and UpdateMilitaryStrength scales army growth by it.
    /// </summary>
    public bool HasHadGoodEconomy = true;
    public bool HaveWeBeenToWarThisYear;
    /// <summary>
    /// The empty string means no inn name has been chosen yet.
    /// </summary>
    private string InnName = "";
    public CityInfirmaryDetails Infirmary = new CityInfirmaryDetails();
    public int LastDayOfBanditActivity;
    public bool ActiveCity = true;
    public bool IsSearchingForCityDistances;
    /// <summary>
    /// A cooldown in days; AdvanceDay lowers it by one each day and holds it at zero.
    /// </summary>
    public int DaysUntilWeCanRequestCriticalFoodSupport;
    /// <summary>
    /// Countdown for the ten-day refresh of port ships and bounties in AdvanceDay.
    /// </summary>
    public int DaysUntilEventUpdates = 10;

    /// <summary>
    /// Stores the city under uniqueId in RealmSimManager's city dictionary, replacing any city
    /// already stored under that id. Size starts as 0 or 1 because Unity's integer Random.Range
    /// excludes its maximum, and OnCitySizeUpdate(true) also runs a first military update. Starting
    /// units are added with costWealth false, so they do not drain wealth. The Infirmary from the
    /// field initializer is replaced by a new one bound to this city.
    /// </summary>
    public CityDetails(string uniqueId)
    {
        UniqueId = uniqueId;
        RealmSimManager.Instance.CitiesDictionary[UniqueId] = this;
        Status = CityStatus.NORMAL;
        CityResources = new SimplifiedResourceManager();
        CityResources.SetCity(this);
        Size = (CitySize)UnityEngine.Random.Range(0, 2);
        OnCitySizeUpdate(true);
        for (int i = 0; i < 6; i++)
        {
            QuestByLoc[(QuestGiverLoc)i] = new List<Quest>();
        }
        for (int i = 0; i < RealmSimManager.Instance.Variables.Data.MilitaryResourceStartingAmount; i++)
        {
            AddMilitaryUnit(false);
        }
        // Each subscription here has a matching removal in OnRealmUnloaded; a new event handler
        // needs both.
        EventManager.Instance.OnEndOfMonth += OnEndOfMonth;
        EventManager.Instance.OnEndOfYear += OnEndOfYear;
        EventManager.Instance.OnCivilianTaxesChanged += OnCivilianTaxesChanged;
        EventManager.Instance.OnPersonalLeviesChanged += OnPersonalLeviesChanged;
        EventManager.Instance.OnAddQuest += Instance_OnAddQuest;
        Infirmary = new CityInfirmaryDetails();
        Infirmary.SetCity(this);
    }

    /// <summary>
    /// Searches every faction that holds this city and takes the house in it that lists the city.
    /// If a faction holds the city but none of its houses lists it, the result is null; if no
    /// faction holds it, the cached house is returned unchanged. A read can therefore fire
    /// OnRulerChanged, but only after loading has finished and only for a different non-null house.
    /// Reads inside OnRulerChanged see the updated cache and do not fire again.
    /// </summary>
    public SimRulingHouse Ruler
    {
        get
        {
            SimRulingHouse prev = _ruler;
            foreach (SimFaction f in SimHouseDataManager.Instance.Factions)
            {
                if (f.GetCitiesInFaction().Contains(this))
                {
                    _ruler = f.AllHouses.Find(h => h.GetCities().Contains(this));
                }
            }

            if (prev != _ruler && _ruler != null && DynamicDataManager.Instance.FinishedLoading)
            {
                OnRulerChanged();
            }

            return _ruler;
        }
    }
    public string RulerLastName
    {
        get
        {
            // Joins the last name of the person in charge and the generation count with a space,
            // so a house in its third generation reads as the name followed by " 3". With no ruler
            // the result is empty.
            SimRulingHouse h = Ruler;
            if (h != null)
            {
                return h.PersonInCharge.LastName + " " + h.GetNumGenerationsReigned();
            }
            return "";
        }
    }
    public string CodexData
    {
        get
        {
            return DynamicDataManager.Instance.CityData[this.UniqueId].Codex;
        }
    }
    public string CityNameDisplay
    {
        get
        {
            return DynamicDataManager.Instance.CityData[this.UniqueId].Name;
        }
    }
    public string CityNameDisplayWithIcons
    {
        get
        {
            // Only the kingdom's capital gets the capital sprite tag appended for rich-text
            // display.
            if (kingdom.Capital != this)
            {
                return CityNameDisplay;
            }
            return CityNameDisplay + "<sprite name=\"cityCapitalIcon\">";
        }
    }
    public CityStatus Status { get; set; }

    public string GetNameOfInn()
    {
        // The first call draws a random name; later calls, and saves, keep that same name.
        if (InnName == "")
        {
            InnName = DynamicDataManager.Instance.InnNames.GetRandomInnName();
        }
        return InnName;
    }

    ~CityDetails()
    {
        OnRealmUnloaded();
    }

    /// <summary>The city stops handling the run's events: its realm is torn down (RealmSimManager.OnDestroy).</summary>
    public void OnRealmUnloaded()
    {
        EventManager.Instance.OnEndOfMonth -= OnEndOfMonth;
        EventManager.Instance.OnEndOfYear -= OnEndOfYear;
        EventManager.Instance.OnCivilianTaxesChanged -= OnCivilianTaxesChanged;
        EventManager.Instance.OnPersonalLeviesChanged -= OnPersonalLeviesChanged;
        EventManager.Instance.OnAddQuest -= Instance_OnAddQuest;
    }

    /// <summary>
    /// Totals the quests over all six locations. Noble quests count only once guild renown reaches
    /// UNLOCK_NOBLE_QUEST_LV, while GetAllQuests returns them regardless.
    /// </summary>
    public int NumQuestsAvailable
    {
        get
        {
            int available = 0;
            for (int i = 0; i < 6; i++)
            {
                QuestGiverLoc l = (QuestGiverLoc)i;
                //noble shouldn't count towards city total until they unlock noble quests
                if (l != QuestGiverLoc.Noble || GuildManager.Instance.Upgrades.RenownLevel >= GuildUpgrades.UNLOCK_NOBLE_QUEST_LV)
                {
                    available += QuestByLoc[l].Count;
                }
            }

            return available;
        }
    }

    public List<Quest> GetAllQuests()
    {
        List<Quest> quests = new List<Quest>();
        for (int i = 0; i < 6; i++)
        {
            QuestGiverLoc l = (QuestGiverLoc)i;
            quests.AddRange(QuestByLoc[l]);
        }
        return quests;
    }

    /// <summary>
    /// Runs when a quest is added for any city. When the quest belongs to another city, the first
    /// quest here with the same ID is removed from whichever location holds it and the search
    /// stops, so that quest is no longer offered here. Quests that belong to this city are left
    /// alone.
    /// </summary>
    private void Instance_OnAddQuest(CachedQuest q)
    {
        if (q.CityAssociatedWithQuest != this)
        {
            for (int i = 0; i < 6; i++)
            {
                QuestGiverLoc l = (QuestGiverLoc)i;
                for (int j = 0; j < QuestByLoc[l].Count; j++)
                {
                    if (QuestByLoc[l][j].ID == q.Quest.ID)
                    {
                        QuestByLoc[l].RemoveAt(j--);
                        return;
                    }
                }
            }            
        }
    }

    /// <summary>
    /// Needs a non-null Ruler, because the flag comes from the ruling house.
    /// </summary>
    public Sprite GetHouseFlagImage()
    {
        return Ruler.GetHouseFlagImage();
    }

    /// <summary>
    /// Moves one unit of a stocked item to the guild. A copy with count 1, tagged with this city's
    /// id, goes into the guild inventory, and the stocked item's count drops by one. The price is
    /// the copy's cost times discount, rounded: for a cost of 200 and a discount of 0.85 the guild
    /// pays 170 and CoinOnHand rises by 170. When the stocked count reaches zero, the item id
    /// leaves ItemsInStock, and a trade good also leaves TradeGoodItems.
    /// </summary>
    public void PurchaseItem(Item it, float discount)
    {
        Item copy = it.getCopy();
        copy.itenCount = 1;
        it.itenCount--;
        copy.PurchasedFromRegion = UniqueId;

        int cost = Utility.RoundToInt(copy.GetCost(false, true) * discount);
        CoinOnHand += cost;
        GuildManager.Instance.ModifyGold(-cost, GuildManager.GoldOriginType.ItemsPurchased);
        GuildManager.Instance.AddItemToGuildInventory(copy, true, false);
        if (it.itenCount <= 0)
        {
            ItemsInStock.Remove(it.uniqueID);
            if (it is TradeGoodItem)
            {
                TradeGoodItems.Remove(it as TradeGoodItem);
            }
        }
        FModSounds.Instance.PlayOneShot(FModEvents.LootItems);
    }
    /// <summary>
    /// Returns the first city other than this one in DistanceBetweenCities that allows the trade
    /// good, so it is the closest only if that list is sorted by distance. Returns null when no
    /// city allows it.
    /// </summary>
    public CityDistanceObject GetClosestCityWithTradeItem(ResourceId id)
    {
        foreach (CityDistanceObject c in DistanceBetweenCities)
        {
            if (c.City.TradeGoodItemsAllowed.Contains(id) && c.City != this)
            {
                return c;
            }
        }
        return null;
    }
    /// <summary>
    /// Maps the citizens' opinion of the guild to a fraction: 0.15 for FRIENDS, 0.3 for
    /// GREAT_FRIENDS, -0.25 for ENEMIES and 0 for any other status.
    /// </summary>
    public float GetReputationDiscount()
    {
        float disc = 0;
        if (CitizenReputationOfGuild.Status == RelationshipStatus.FRIENDS)
        {
            disc = .15f;
        }
        else if (CitizenReputationOfGuild.Status == RelationshipStatus.GREAT_FRIENDS)
        {
            disc = .3f;
        }
        else if (CitizenReputationOfGuild.Status == RelationshipStatus.ENEMIES)
        {
            disc = -.25f;
        }
        return disc;
    }
    /// <summary>
    /// Fetches unused scripted quests for this location
    /// </summary>
    /// <param name="loc"></param>
    public void PopulateWithScriptedQuests(QuestGiverLoc loc)
    {
        // Skips any quest whose NodeName is already on this location's list, so calling this again
        // adds only quests that are not already offered.
        List<Quest> validQuests = QuestEngine.Instance.GetQuestByLoc(loc, null, true, UniqueId);
        {
            for (int i = 0; i < validQuests.Count; i++)
            {
                //make sure quest isn't already in list
                if (QuestByLoc[loc].Find(d => d.NodeName == validQuests[i].NodeName) == null)
                {
                    QuestByLoc[loc].Add(validQuests[i]);
                }
            }
        }
    }
    /// <summary>
    /// Prepares the quest city data structure to clear all quests out and repopulate them
    /// Should NOT be called if prepopulating the city.
    /// </summary>
    public void PrepareToPopulateWithNewQuests()
    {
        // Only the Citizen, Noble and Vanguard lists, both quest and cached, are replaced; the
        // other giver locations keep their quests.
        QuestByLoc[QuestGiverLoc.Citizen] = new List<Quest>();
        QuestByLoc[QuestGiverLoc.Noble] = new List<Quest>();
        QuestByLoc[QuestGiverLoc.Vanguard] = new List<Quest>();

        CachedQuestByLoc[QuestGiverLoc.Citizen] = new List<CachedQuest>();
        CachedQuestByLoc[QuestGiverLoc.Noble] = new List<CachedQuest>();
        CachedQuestByLoc[QuestGiverLoc.Vanguard] = new List<CachedQuest>();
    }
    /// <summary>
    /// Takes a random walk of distance steps from city and returns where it ends; distance 0
    /// returns city itself. Each step moves to a neighbour not yet stood on, whose kingdom is
    /// visible and which is not destroyed. With distance 2 from A, the walk might move from A to B,
    /// then to any eligible neighbour of B other than A and B. Every step needs at least one
    /// eligible neighbour, because the pick indexes the filtered list.
    /// </summary>
    public static CityDetails GetCityWithinDistanceOfX(CityDetails city, int distance)
    {
        List<CityDetails> cities = new List<CityDetails>();
        for (int i = 0; i < distance; i++)
        {
            cities.Add(city);
            List<CityDetails> neighborCities = new List<CityDetails>(city.NeighborCities);
            foreach (CityDetails c in cities)
            {
                neighborCities.Remove(c);
            }
            neighborCities.RemoveAll(d => !d.kingdom.IsVisible || d.Status == CityStatus.DESTROYED);
            city = neighborCities[UnityEngine.Random.Range(0, neighborCities.Count)];
        }
        return city;
    }
    /// <summary>
    /// Fetches new repeatable quests and pads out the rest of the quests with released quests
    /// </summary>
    /// <param name="requiredLoc"></param>
    public void PopulateWithRepeatableQuests(QuestGiverLoc requiredLoc = QuestGiverLoc.Total)
    {
        //limit the number of events we have at a time
        List<WorldEventsMissionsGeneratedEnum> missionTypesNeeded = GuildManager.Instance.GetEventRelatedMissionsToRegion(this);
        // Mission types tied to regional events come first in random order, followed by Any. When
        // that gives fewer than four entries, the five standard types follow, shuffled. The loop
        // below reads indexes 0 to 3, and this padding keeps the list at least four long: no
        // events gives 6 entries, and three events give exactly 4.
        Utility.Shuffle(missionTypesNeeded);
        missionTypesNeeded.Add(WorldEventsMissionsGeneratedEnum.Any);
        if (missionTypesNeeded.Count < 4)
        {
            List<WorldEventsMissionsGeneratedEnum> standardQuestTypes = new List<WorldEventsMissionsGeneratedEnum>() { WorldEventsMissionsGeneratedEnum.TransportGoods, WorldEventsMissionsGeneratedEnum.TransportPeople, WorldEventsMissionsGeneratedEnum.FindItem, WorldEventsMissionsGeneratedEnum.FindPerson, WorldEventsMissionsGeneratedEnum.RetrieveStolenGoods };
            Utility.Shuffle(standardQuestTypes);
            missionTypesNeeded.AddRange(standardQuestTypes);
        }

        IList<CachedQuest> quests = GuildManager.Instance.GetAllActiveQuests();
        int numFailedAttempts = 0;
        // Makes four draws. A quest that is already active in the guild is redrawn with the same
        // mission type by stepping i back, up to five retries in a row. The counter resets only
        // after a quest is added, so once the retries are spent, later duplicates are skipped
        // without a retry. A null draw, or a quest from a giver location other than requiredLoc,
        // uses up its slot.
        for (int i = 0; i < 4; i++)
        {
            Quest q = QuestEngine.Instance.GetRepeatableQuestByType(missionTypesNeeded[i], RepeatableQuestVariant.Common);
            if (q != null)
            {
                if (requiredLoc != QuestGiverLoc.Total && requiredLoc != q.QuestGiverLocation)
                {
                    //skip because this quest isn't available from this loc
                    continue;
                }
                //see if the templated quest exists already
                if (quests.FirstOrDefault(d => d.Quest.NodeName == q.NodeName) != null)
                {
                    numFailedAttempts++;
                    if (numFailedAttempts <= 5)
                    {
                        i--;
                    }
                    continue;
                }
                //so make sure there aren't too many copies of this quest problem
                int uniqueLocationQuests = 0;
                // Adds the quest only if this city does not already list it at that location and
                // fewer than three other cities do. For example, with two other cities holding it
                // the quest is added; with three it is dropped. Cities are compared by NodeName at
                // the quest's own giver location.
                bool found = true;
                foreach (CityDetails city in RealmSimManager.Instance.GetCities())
                {
                    if (city.QuestByLoc[q.QuestGiverLocation].Find(qu => qu.NodeName == q.NodeName) != null)
                    {
                        if (city == this)
                        {
                            found = false;
                            break;
                        }
                        uniqueLocationQuests++;
                    }
                }
                if (found && uniqueLocationQuests < 3)
                {
                    numFailedAttempts = 0;
                    QuestByLoc[q.QuestGiverLocation].Add(q);
                    continue;
                }
            }
        }
    }
    public void RepopulateItemsInStock()
    {
        // Stock starts at 3 armour, 3 weapon and 1 offhand picks, then gets extra rolls: 3, plus 2
        // in the capital, plus the GearQuantity event modifier truncated to an int. Each roll of 0
        // to 9 adds an armour pick on 0–3, a weapon on 4–7 and an offhand on 8–9. A capital with
        // no modifier therefore rolls 5 times and ends with 12 picks in total.
        int num1s = 3;
        int num2s = 3;
        int num3s = 1;
        int rand = 3;
        if (kingdom.Capital == this)
        {
            rand += 2;
        }
        rand += (int)GuildManager.Instance.GetTotalValueModifierFromRegionalEventEffect(WorldEventEffectsEnum.GearQuantity);

        for (int i = 0; i < rand; i++)
        {
            int index = UnityEngine.Random.Range(0, 10);
            if (index <= 3)
            {
                num1s++;
            }
            else if (index <= 7)
            {
                num2s++;
            }
            else
            {
                num3s++;
            }
        }
        // Gear tier follows guild renown: below 5 gives 1, up to 10 gives 2, up to 20 gives 3, and
        // anything higher gives 9999. A positive GearQualityChange modifier adds one more tier.
        int quality = 0;
        if (GuildManager.Instance.Upgrades.RenownLevel < 5)
        {
            quality = 1;
        }
        else if (GuildManager.Instance.Upgrades.RenownLevel <= 10)
        {
            quality = 2;
        }
        else if (GuildManager.Instance.Upgrades.RenownLevel <= 20)
        {
            quality = 3;
        }
        else
        {
            quality = 9999;
        }
        quality += (int)GuildManager.Instance.GetTotalValueModifierFromRegionalEventEffect(WorldEventEffectsEnum.GearQualityChange) > 0 ? 1 : 0;
        // The stock list is replaced, not added to. Each chosen id is removed from the search
        // list, so no id is picked twice within one gear category.
        ItemsInStock = new List<string>();
        List<string> gearSearched = DynamicDataManager.Instance.LootManager.GetArmorIds(quality, true);
        if (gearSearched != null && gearSearched.Count > 0)
        {
            for (int i = 0; i < num1s; i++)
            {
                int index = UnityEngine.Random.Range(0, gearSearched.Count - 1);
                ItemsInStock.Add(gearSearched[index]);
                gearSearched.RemoveAt(index);
            }
        }
        gearSearched = DynamicDataManager.Instance.LootManager.GetWeaponIds(quality, true);
        if (gearSearched.Count > 0)
        {
            for (int i = 0; i < num2s; i++)
            {
                int index = UnityEngine.Random.Range(0, gearSearched.Count - 1);
                ItemsInStock.Add(gearSearched[index]);
                gearSearched.RemoveAt(index);
            }
        }
        gearSearched = DynamicDataManager.Instance.LootManager.GetOffhand(quality, true);
        if (gearSearched.Count > 0)
        {
            for (int i = 0; i < num3s; i++)
            {
                int index = UnityEngine.Random.Range(0, gearSearched.Count - 1);
                ItemsInStock.Add(gearSearched[index]);
                gearSearched.RemoveAt(index);
            }
        }

        // Trade goods come from LootManager for this region, and TradeGoodItemsAllowed is rebuilt
        // to list the same goods.
        TradeGoodItems = DynamicDataManager.Instance.LootManager.GetRegionalResources(this, false, true);
        TradeGoodItemsAllowed = new List<ResourceId>();
        foreach (TradeGoodItem it in TradeGoodItems)
        {
            TradeGoodItemsAllowed.Add(it.TradeGood);
        }
    }
    /// <summary>
    /// Reacts only when the changed house is this city's ruler. All three tax modifiers are cleared
    /// before one is added, so citizens hold a single tax opinion at a time. An amount other than
    /// Low, Medium or High falls back to the Low modifier.
    /// </summary>
    public void OnCivilianTaxesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (house == Ruler)
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesLow);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesMedium);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.CivilianTaxesHigh);
            OpinionModifierEnum modEnum = OpinionModifierEnum.CivilianTaxesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    modEnum = OpinionModifierEnum.CivilianTaxesLow;
                    break;
                case SimSizeEnum.Medium:
                    modEnum = OpinionModifierEnum.CivilianTaxesMedium;
                    break;
                case SimSizeEnum.High:
                    modEnum = OpinionModifierEnum.CivilianTaxesHigh;
                    break;
            }
            ReputationWithRulers.AddOpinionMod(modEnum);
        }
    }
    /// <summary>
    /// Follows the same pattern for levies: it clears the three levy modifiers, then adds the one
    /// for the new amount, falling back to Low.
    /// </summary>
    public void OnPersonalLeviesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (house == Ruler)
        {
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesLow);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesMedium);
            ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.PersonalLeviesHigh);
            OpinionModifierEnum modEnum = OpinionModifierEnum.PersonalLeviesLow;
            switch (amount)
            {
                case SimSizeEnum.Low:
                    modEnum = OpinionModifierEnum.PersonalLeviesLow;
                    break;
                case SimSizeEnum.Medium:
                    modEnum = OpinionModifierEnum.PersonalLeviesMedium;
                    break;
                case SimSizeEnum.High:
                    modEnum = OpinionModifierEnum.PersonalLeviesHigh;
                    break;
            }
            ReputationWithRulers.AddOpinionMod(modEnum);
        }
    }
    /// <summary>
    /// Rebuilds the citizens' opinion for a new ruling house. The stage object is refreshed first
    /// in every case, but the method then returns early when ReputationWithRulers already points at
    /// the current ruler. Repeated calls therefore leave the modifiers unchanged.
    /// </summary>
    public void OnRulerChanged()
    {
        if (stageObject != null)
        {
            stageObject.OnRulingHouseUpdated();
        }
        if (ReputationWithRulers != null && ReputationWithRulers.Them != null)
        {
            if (Ruler.UNIQUE_ID == ReputationWithRulers.Them.UNIQUE_ID)
                return;
        }

        // The first ruler creates the reputation record with itself as Us. On a later change, if
        // the previous house is at war with the new one, the previous house gains TookMyCity
        // toward the new house.
        if (ReputationWithRulers == null)
        {
            ReputationWithRulers = new SimHouseReputationData();
            ReputationWithRulers.Us = Ruler;
        }
        else if (ReputationWithRulers.Them != null && Ruler.GetAreWeAtWarWithHouse(ReputationWithRulers.Them) != null)
        {
            SimHouseDataManager.Instance.HouseRep[ReputationWithRulers.Them.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.TookMyCity);
        }
        // Both flags are read before Them is replaced and the faith opinions are rebuilt, because
        // they must describe the outgoing ruler. Read after OnRulerFaithChanged, they would
        // reflect the new ruler instead.
        bool wasReligionOfficial = ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsMine);

        bool hadWasGoodRuler = (int)ReputationWithRulers.GetRelationshipStatus() >= (int)HouseRelationship.GREAT_FRIENDS;
        ReputationWithRulers.Them = Ruler;
        // A stored faction opinion of the incoming house decides whether citizens see the new
        // government as better (a Rep of 0 or more) or worse.
        if (ReputationWithFaction.ContainsKey(Ruler.UNIQUE_ID))
        {
            //check relations of old faction to see if we should have new opinion mod
            if (ReputationWithFaction[Ruler.UNIQUE_ID].Rep >= 0)
            {
                ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.NewGovernmentBetter);
            }
            else
            {
                ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.NewGovernmentWorse);
            }
        }
        // Recomputes the religion modifiers for the new ruler. If the citizens' faith was official
        // before and no longer is, FormerRulerWasMartyr is added. An outgoing ruler held at
        // GREAT_FRIENDS or better leaves FormerRulerWasRevered.
        OnRulerFaithChanged();
        bool isReligionOfficial = ReputationWithRulers.HasOpinion(OpinionModifierEnum.OfficialReligionIsMine);

        if (wasReligionOfficial && !isReligionOfficial)
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.FormerRulerWasMartyr);
        }
        if (hadWasGoodRuler)
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.FormerRulerWasRevered);
        }
        CityResources.OnRulerChange();
    }
    /// <summary>
    /// Sets the citizens' religious opinion of the ruler by whether the city's MajorReligion
    /// matches the ruler's faith and whether the ruler enforces it. A matching faith swaps in
    /// OfficialReligionIsMine plus either MyReligionIsEnforced or MyReligionIsNotEnforced. A
    /// different faith clears those and adds OfficialReligionIsNotMine, plus
    /// AnotherReligionIsEnforced under enforcement. A null MajorReligion is filled by
    /// SetDefaultReligion first; if it is still null, nothing changes.
    /// </summary>
    public void OnRulerFaithChanged()
    {
        //reload citizen opinion of new ruler
        if (MajorReligion == null)
        {
            SetDefaultReligion();
        }
        if (MajorReligion != null)
        {
            if (MajorReligion.ReligionName == Ruler.PersonInCharge.ReligionName)
            {
                //good
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.AnotherReligionIsEnforced);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsNotMine);
                ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsMine]);
                if (Ruler.PersonInCharge.IsReligionEnforced)
                {
                    ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsEnforced]);
                }
                else
                {
                    ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MyReligionIsNotEnforced]);
                }
            }
            else
            {
                //has minor faith
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsNotEnforced);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MyReligionIsEnforced);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.OfficialReligionIsMine);
                ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.OfficialReligionIsNotMine]);
                if (Ruler.PersonInCharge.IsReligionEnforced)
                {
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.AnotherReligionIsEnforced]);
                }
            }
            // For every city under another house, both directions of house reputation get
            // SameFaith or DifferentFaith. The comparison uses that house leader's religion
            // against this city's MajorReligion, not against this ruler's own religion. The
            // opposite modifier is removed first, so each pair keeps only one of the two. This
            // runs only when the city has a kingdom.
            if (kingdom != null)
            {
                foreach (CityDetails city in RealmSimManager.Instance.GetCities())
                {
                    if (city.Ruler != Ruler)
                    {
                        if (city.Ruler.PersonInCharge.ReligionName == MajorReligion.ReligionName)
                        {
                            SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                            SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameFaith]);

                            SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                            SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameFaith]);
                        }
                        else
                        {
                            SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                            SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentFaith]);

                            SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                            SimHouseDataManager.Instance.HouseRep[Ruler.UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentFaith]);
                        }
                    }
                }
            }
            if (Ruler.Faction != null)
            {
                UpdateFactionReligiousOpinions();
            }
        }
    }
    /// <summary>
    /// For each other house in the ruler's faction, creates the reputation entry on first need,
    /// with Us as the ruler and Them as that house. It then sets SameFaith or DifferentFaith by
    /// comparing that house's MajorReligion with the city's. Requires non-null Ruler.Faction and
    /// MajorReligion; OnRulerFaithChanged checks both before calling.
    /// </summary>
    public void UpdateFactionReligiousOpinions()
    {
        for (int f = 0; f < Ruler.Faction.AllHouses.Count; f++)
        {
            if (Ruler.Faction.AllHouses[f] != Ruler)
            {
                if (!ReputationWithFaction.ContainsKey(Ruler.Faction.AllHouses[f].UNIQUE_ID))
                {
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID] = new SimHouseReputationData();
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].Us = Ruler;
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].Them = Ruler.Faction.AllHouses[f];
                }
                if (Ruler.Faction.AllHouses[f].MajorReligion.ReligionName == MajorReligion.ReligionName)
                {
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentFaith);
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.SameFaith);
                }
                else
                {
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameFaith);
                    ReputationWithFaction[Ruler.Faction.AllHouses[f].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.DifferentFaith);
                }
            }
        }
    }
    /// <summary>
    /// Walks DistanceBetweenCities in order and stops at the first entry beyond distance, so the
    /// list must be sorted nearest first. It also stops, after logging an error, at the first city
    /// without a ruler, dropping every entry after it. With excludeThoseWithSameRuler, cities of
    /// the same house are skipped but the walk continues.
    /// </summary>
    public List<CityDistanceObject> GetNearbyCities(float distance, bool excludeThoseWithSameRuler = false)
    {
        List<CityDistanceObject> cities = new List<CityDistanceObject>();
        foreach (CityDistanceObject c in DistanceBetweenCities)
        {
            if (c.City.Ruler == null)
            {
                Debug.LogError("c.City.Ruler = null");
            }
            if (c.Distance > distance)
            {
                break;
            }
            if (c.City.Ruler == null)
            {
                break;
            }
            if (!excludeThoseWithSameRuler || c.City.Ruler != Ruler)
            {
                cities.Add(c);
            }
        }
        return cities;
    }
    /// <summary>
    /// Assigns culture and religion by kingdom IdName; an unknown kingdom gets the Nurren culture
    /// and a random religion. The chosen religion's id is then written into the ruler's data, so a
    /// ruler must exist. With no kingdom nothing changes, and MajorReligion keeps its current
    /// value.
    /// </summary>
    public void SetDefaultReligion()
    {
        if (kingdom != null)
        {
            switch (kingdom.IdName)
            {
                case "NorthernHold":
                    CultureName = "Nurren";
                    MajorReligion = new ReligionDetails(ReligionDataManager.Instance.ReligionsDictionary["vismyr"]);
                    break;
                case "Midland":
                    CultureName = "Midian";
                    MajorReligion = new ReligionDetails(ReligionDataManager.Instance.ReligionsDictionary["ascended"]);
                    break;
                case "Redlands":
                    CultureName = "Tyrosene";
                    MajorReligion = new ReligionDetails(ReligionDataManager.Instance.ReligionsDictionary["divines"]);
                    break;
                case "Westmire":
                    CultureName = "Midian";
                    MajorReligion = new ReligionDetails(ReligionDataManager.Instance.ReligionsDictionary["elderGods"]);
                    break;
                default:
                    CultureName = "Nurren";
                    MajorReligion = new ReligionDetails(ReligionDataManager.Instance.GetRandomReligion());
                    break;
            }
            Ruler.Data.Religion = MajorReligion.UniqueId;
        }
    }
    public void AddPotentialRecruits(int num)
    {
        List<PlayerBaseClass> toAdd = new List<PlayerBaseClass>();
        // Demo mode seeds a Huntress and a Valkyrie and forces three more rolls on top of them.
        if (Boot.DEMO_MODE)
        {
            toAdd.Add(new Huntress());
            toAdd.Add(new Valkyrie());
            num = 3;
        }
        bool hasGuardian = false;
        // Draws from six classes by weight, each starting at 100. A class takes the roll when the
        // index falls at or below the running total of weights up to it. Each pick lowers that
        // class's weight by 75, which makes repeats less likely. For example, a first roll of 150
        // passes Guardian (up to 100) and lands on Stormcaller (up to 200), and the total drops
        // from 600 to 525. In demo mode any roll past Pugilist becomes a Huntress, so the loop
        // never draws a Valkyrie.
        int[] odds = new int[6] { 100, 100, 100, 100, 100, 100 };
        for (int i = 0; i < num; i++)
        {
            int tot = odds.Sum();

            int index = UnityEngine.Random.Range(0, tot);
            int temp = 0;
            if (index <= odds[0] + temp)
            {
                odds[0] -= 75;
                toAdd.Add(new Guardian());
                hasGuardian = true;
                continue;
            }
            else
            {
                temp += odds[0];
            }

            if (index <= odds[1] + temp)
            {
                odds[1] -= 75;
                toAdd.Add(new Stormcaller());
                continue;
            }
            else
            {
                temp += odds[1];
            }
            if (index <= odds[2] + temp)
            {
                odds[2] -= 75;
                toAdd.Add(new Pyrolancer());
                continue;
            }
            else
            {
                temp += odds[2];
            }
            if (index <= odds[3] + temp)
            {
                odds[3] -= 75;
                toAdd.Add(new Pugilist());
                continue;
            }
            else
            {
                temp += odds[3];
            }
            if (index <= odds[4] + temp || Boot.DEMO_MODE)
            {
                odds[4] -= 75;
                toAdd.Add(new Huntress());
                continue;
            }
            else
            {
                odds[5] -= 75;
                toAdd.Add(new Valkyrie());
                continue;
            }
        }
        // Applies only in the prologue; the inserted Guardian makes the list one entry longer than
        // num.
        if (!hasGuardian && GuildManager.Instance.AreWeInPrologue)
        {
            //always stick a tank on top of the list
            toAdd.Insert(0, new Guardian());
        }

        // The level bonus is renown over 4, capped at 6, plus the RecruitLevel event modifier,
        // floored at 0. Each recruit then rolls a level from 0 up to that value inclusive; with
        // renown 12 and no modifier, that is 0 to 3.
        int renownLevelModifierForQuestMod = Utility.RoundToInt(GuildManager.Instance.GetTotalValueModifierFromRegionalEventEffect(WorldEventEffectsEnum.RecruitLevel));
        int avgLevelInBonus = Utility.RoundToInt(Mathf.Min(6, (GuildManager.Instance.Upgrades.RenownLevel / 4)));
        foreach (PlayerBaseClass p in toAdd)
        {
            int level = Mathf.Max(0, avgLevelInBonus + renownLevelModifierForQuestMod);
            level = UnityEngine.Random.Range(0, level + 1);
           
            // level range spans from 18 til 45+
            int minlevel = 18 + level;
            // With level 2, minlevel is 20 and maxLevel is 28, and Random.Range's exclusive top
            // gives midLevel a value from 20 to 27. The recruit is then levelled up once per
            // level.
            int maxLevel = Mathf.Min(45, 24 + (level * 2));
            int midLevel = UnityEngine.Random.Range(minlevel, maxLevel);

            p.Init(false, "", "", midLevel);
            for (int i=0;i< level; i++)
            {
                p.ForceLevelUp(true);
            }
            PotentialRecruits.Add(p);
        }
    }
    /// <summary>
    /// Total unit strength scaled by MilitaryUnit.Amount: ten units of strength 1 give ten times
    /// Amount.
    /// </summary>
    public float GetMilitaryStrength()
    {
        return MilitaryUnits.Sum(s => s.Strength) * MilitaryUnit.Amount;
    }
    /// <summary>
    /// Detaches and returns the first percentOfUnits share of the units, truncated: 0.5 of 7 units
    /// moves 3 units out of the city. percentOfUnits must stay within 0 to 1 for GetRange to
    /// succeed.
    /// </summary>
    public List<MilitaryUnit> GetMilitaryUnits(float percentOfUnits)
    {
        List<MilitaryUnit> units = new List<MilitaryUnit>();
        int max = (int)(percentOfUnits * MilitaryUnits.Count);
        units.AddRange(MilitaryUnits.GetRange(0, max));
        MilitaryUnits.RemoveRange(0, max);
        return units;
    }
    /// <summary>
    /// Two rulers with no faction compare as equal here, since both Faction values are null.
    /// </summary>
    public bool AreWeInSameFaction(CityDetails city)
    {
        return (city.Ruler.Faction == Ruler.Faction);
    }
    public ResourceTracker FindResourceWeNeedTheMost(ResourceId exclude)
    {
        return CityResources.FindResourceWeNeedTheMost(exclude);
    }
    /// <summary>
    /// Trade needs distance entries in both cities, and each distance must be within that side's
    /// own MaxTradeDistance. With limits of 700 and 500, two cities 600 apart cannot trade.
    /// </summary>
    public bool CanTradeWithCity(CityDetails city)
    {
        if (city == null || !DistanceBetweenCitiesDictionary.ContainsKey(city.UniqueId) || !city.DistanceBetweenCitiesDictionary.ContainsKey(UniqueId))
        {
            return false;
        }
        float dist = DistanceBetweenCitiesDictionary[city.UniqueId].Distance;
        float maxTradeDist = MaxTradeDistance;
        float otherDist = city.DistanceBetweenCitiesDictionary[UniqueId].Distance;
        return (dist <= maxTradeDist && otherDist <= city.MaxTradeDistance);
    }
    public void InitCityDistances()
    {
        // The flag is set before the coroutine starts; CalculateCityDistances clears it once every
        // city, this one included, has been measured.
        IsSearchingForCityDistances = true;
        SystemsManager.Instance.StartChildCoroutine(CalculateCityDistances());
    }
    /// <summary>
    /// Requests the distance to one city at a time and yields a frame while RealmSimManager reports
    /// a search in progress. This coroutine therefore waits for each search to finish before
    /// starting the next.
    /// </summary>
    private IEnumerator CalculateCityDistances()
    {
        IList<CityDetails> cities = RealmSimManager.Instance.GetCities();
        for (int i = 0; i < cities.Count; i++)
        {
            RealmSimManager.Instance.GetDistanceBetweenCities(this, cities[i]);
            while (RealmSimManager.Instance.IsSearchingDistancesBetweenCities)
            {
                yield return null;
            }
        }
        IsSearchingForCityDistances = false;
    }
    /// <summary>
    /// On a good economy this adds StableEconomy. SuspiciousOpinion is removed and re-added with a
    /// 20% chance each year, and a city without CityAtWar gains CityAtPeace. An existing CityAtWar
    /// modifier has a negative yearly change flipped to positive. The economy flag then resets for
    /// the new year, the war flag takes the current war state, and the shop is restocked.
    /// </summary>
    public void OnEndOfYear()
    {
        if (DoWeHaveAGoodEconomy())
        {
            ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.StableEconomy]);
        }
        ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.SuspiciousOpinion);
        if (UnityEngine.Random.Range(0, 100) < 20)
        {
            ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SuspiciousOpinion]);
        }
        if (!ReputationWithRulers.HasOpinion(OpinionModifierEnum.CityAtWar))
        {
            ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.CityAtPeace, true, true);
        }
        else
        {
            List<OpinionModifier> mods = ReputationWithRulers.GetOpinionIfExists(OpinionModifierEnum.CityAtWar);
            if (mods.Count > 1)
            {
                Debug.LogError("We should never have more than 1 of these");
            }

            if(mods[0].YearlyChange < 0)
            {
                mods[0].YearlyChange *= -1;
            }
        }
        HasHadGoodEconomy = true;
        HaveWeBeenToWarThisYear = RealmSimManager.Instance.GetIsInActiveWar(Ruler);
        RepopulateItemsInStock();
    }
    private bool DoWeHaveAGoodEconomy()
    {
        return CityResources.DoWeHaveAGoodEconomy();
    }
    /// <summary>
    /// Sums a rate of change from ruler traits, war state, claims and regional events. Militant and
    /// Tyrant each add 2 with a good economy and 1 without; Pacifist adds 1 only with a good
    /// economy; Thrifty subtracts 1 only without one. Active war adds 3; otherwise, a faction able
    /// to rebel adds 1. More than 1000 days since the ruler's last war subtracts 1. For example, a
    /// Militant ruler with a good economy, at war and holding a claim, reaches 2 + 3 + 1 = 6 before
    /// events.
    /// </summary>
    private void UpdateMilitaryStrength()
    {
        List<RegionalWorldEvent> activeEvents = WorldInfo.Instance.GetActiveRegionalEvents(UniqueId);
        bool wentToWar = RealmSimManager.Instance.GetIsInActiveWar(Ruler);
        int rateOfChange = 0;
        if (Ruler != null)
        {
            if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant))
            {
                rateOfChange += HasHadGoodEconomy ? 2 : 1;
            }
            else if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist))
            {
                rateOfChange += HasHadGoodEconomy ? 1 : 0;
            }
            if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Thrifty))
            {
                rateOfChange += HasHadGoodEconomy ? 0 : -1;
            }
            if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Tyrant))
            {
                rateOfChange += HasHadGoodEconomy ? 2 : 1;
            }

            if (wentToWar)
            {
                rateOfChange += 3;
            }
            else if (Ruler.Faction != null && Ruler.Faction.CheckIfCanRebelAgainstLiege(Ruler, false))
            {
                rateOfChange += 1;
            }
            if (WorldInfo.Instance.CurrentDaySinceStartOfTime - Ruler.LastDayWeWentToWar > 1000)
            {
                rateOfChange -= 1;
            }
            if (Ruler.PersonInCharge.Claims.Count > 0)
            {
                rateOfChange += 1;
            }
        }
        // Unrest-type events add 1 each and PreWar adds 2; other events leave the rate unchanged.
        foreach (RegionalWorldEvent r in activeEvents)
        {
            switch (r.EventData.EventId)
            {
                case RegionalWorldEventEnum.HouseTensions:
                case RegionalWorldEventEnum.ResourceDispute:
                case RegionalWorldEventEnum.Rebellion:
                case RegionalWorldEventEnum.Revolt:
                case RegionalWorldEventEnum.VoidspawnActivity:
                    rateOfChange += 1;
                    break;
                case RegionalWorldEventEnum.PreWar:
                    rateOfChange += 2;
                    break;
            }
        }
        // A negative rate removes that many units at random, but only when the city has more than
        // 15; at 15 or fewer, a negative rate changes nothing. A positive rate adds units, each
        // paid from wealth. Each add needs Count - 1 to be below the large-city maximum divided by
        // MilitaryUnit.Amount, so a count equal to that cap still receives one more unit. The cap
        // is the same for every city size.
        if (MilitaryUnits.Count > 15 && rateOfChange < 0)
        {
            while (rateOfChange++ < 0)
            {
                MilitaryUnits.RemoveAt(UnityEngine.Random.Range(0, MilitaryUnits.Count));
            }
        }
        else
        {
            int maxUnitsInCity = 0;
            maxUnitsInCity = (int)(RealmSimManager.Instance.Variables.Data.MilitaryResourceLargeCityMax / MilitaryUnit.Amount);
            for (int i = 0; i < rateOfChange; i++)
            {
                if (MilitaryUnits.Count - 1 < maxUnitsInCity)
                {
                    AddMilitaryUnit();
                }
            }
        }
    }
    /// <summary>
    /// A single failed monthly check clears HasHadGoodEconomy until OnEndOfYear resets it. Coin is
    /// then replaced, not added to: a base of 1200 to 1599, plus 500 for a good economy and 500 for
    /// the capital, times the MarketCoinChange multiplier, capped at 5000. A capital with a good
    /// economy that rolls 1400, with a multiplier of 1.2, gets 2400 × 1.2 = 2880.
    /// </summary>
    public void OnEndOfMonth()
    {
        bool wePassed = DoWeHaveAGoodEconomy();
        if (!wePassed)
        {
            HasHadGoodEconomy = false;
        }

        UpdateMilitaryStrength();

        CoinOnHand = UnityEngine.Random.Range(1200, 1600);
        if (wePassed)
        {
            CoinOnHand += 500;
        }
        if (kingdom.Capital == this)
        {
            CoinOnHand += 500;
        }
        CoinOnHand = Utility.RoundToInt(CoinOnHand * GuildManager.Instance.GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum.MarketCoinChange));
        CoinOnHand = Mathf.Min(5000, CoinOnHand);

    }
    /// <summary>
    /// The default form charges MilitaryUnit.Amount of wealth per unit; the constructor uses the
    /// false form so starting units are free.
    /// </summary>
    public void AddMilitaryUnit()
    {
        AddMilitaryUnit(true);
    }
    public void AddMilitaryUnit(bool costWealth)
    {
        MilitaryUnit u = new MilitaryUnit();
        u.CityId = UniqueId;
        u.Strength = 1;
        MilitaryUnits.Add(u);
        if (costWealth)
        {
            CityResources.GetResource(ResourceId.Wealth).RemoveResource(MilitaryUnit.Amount);
        }
    }
    /// <summary>
    /// Chooses a raid target for a scarce resource: the first city within 1500 whose house this
    /// ruler can go to war with. If no city qualifies, the tracker's raid day and low-supply count
    /// are reset. This method never clears a target once it is set.
    /// </summary>
    public void RaidForResource(ResourceTracker r)
    {
        if (r.RaidTarget == null)
        {
            List<CityDistanceObject> potentialCities = GetNearbyCities(1500, false);
            for (int i = 0; i < potentialCities.Count; i++)
            {
                if (Ruler.CanWeGoToWarWithHouse(potentialCities[i].City.Ruler))
                {
                    r.RaidTarget = potentialCities[i].City;
                    break;
                }
            }
            if (r.RaidTarget == null)
            {
                r.NextDayOfRaid = 0;
                r.DaysRunningLow = 0;
            }
        }
        // The raid fires only after both this tracker's NextDayOfRaid and the realm-wide
        // NextDayOfResourceRaidAllowed have passed, and the tracker resets when it fires. A raid
        // against a ruled city pushes the realm-wide day 240 days ahead, which holds back raids
        // from every city that calls this method.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > r.NextDayOfRaid && WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed)
        {
            r.NextDayOfRaid = 0;
            r.DaysRunningLow = 0;
            if (r.RaidTarget != null)
            {
                SimRulingHouse attacker = Ruler;
                SimRulingHouse defender = r.RaidTarget.Ruler;
                CityDetails attackerCity = this;
                CityDetails defenderCity = r.RaidTarget;

                if (defender != null)
                {
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.ResourceDispute, this);
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.ResourceDispute, r.RaidTarget);

                    //we need to determine who "won" the skirmish based on an equation
                    SimHouseDataManager.Instance.NextDayOfResourceRaidAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + 240;
                    // Each side scores its house's military strength plus ten times its leader's
                    // Warfare and Scheming: strength 50 with Warfare 4 and Scheming 2 scores 50 +
                    // 60 = 110. The attacker needs a strictly higher score, so a tie goes to the
                    // defender.
                    float score1 = attacker.GetMilitaryStrength(false) + (attacker.PersonInCharge.Stats.Warfare + attacker.PersonInCharge.Stats.Scheming) * 10;
                    float score2 = defender.GetMilitaryStrength(false) + (defender.PersonInCharge.Stats.Warfare + defender.PersonInCharge.Stats.Scheming) * 10;
                    //opinion of themselves if they go into their own lands
                    SimHouseDataManager.Instance.HouseRep[defender.UNIQUE_ID][attacker.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.RaidedMyLands, false);
                    // Rulers of the cities within 2000 of the defender's city, the attacker
                    // excepted, each gain a Raider opinion of the attacker; each house is counted
                    // once.
                    List<SimRulingHouse> nearbyRulers = new List<SimRulingHouse>();
                    foreach (CityDistanceObject c in defenderCity.GetNearbyCities(2000, false))
                    {
                        if (!nearbyRulers.Contains(c.City.Ruler))
                        {
                            nearbyRulers.Add(c.City.Ruler);
                        }
                    }
                    nearbyRulers.Remove(attacker);
                    //opinion of attacker in general
                    foreach (SimRulingHouse s in nearbyRulers)
                    {
                        SimHouseDataManager.Instance.HouseRep[s.UNIQUE_ID][attacker.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Raider, true);
                    }
                    if (score1 > score2)
                    {
                        //attacker wins
                        Debug.Log("Raid was a success Raider " + attackerCity.CityNameDisplay + " | Defender " + defenderCity.CityNameDisplay);

                        // A win moves ResourceLostFromRaid of the raided resource and
                        // WealthLostFromRaid of wealth from the defender to the attacker; both
                        // amounts come from the realm variables.
                        ResourceTracker attackWin = attackerCity.GetResource(r.ResourceId);

                        defenderCity.GetResource(r.ResourceId).RemoveResource(RealmSimManager.Instance.Variables.Data.ResourceLostFromRaid);
                        attackWin.AddResource(RealmSimManager.Instance.Variables.Data.ResourceLostFromRaid);
                        defenderCity.GetResource(ResourceId.Wealth).RemoveResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                        attackerCity.GetResource(ResourceId.Wealth).AddResource(RealmSimManager.Instance.Variables.Data.WealthLostFromRaid);
                    }
                    else
                    {
                        //defender wins
                        Debug.Log("Raid was a failure Raider " + attackerCity.CityNameDisplay + " | Defender " + defenderCity.CityNameDisplay);

                        //lose some units for the attacker
                        if (MilitaryUnits.Count >= 2)
                        {
                            // A loss costs the attacking city units from the front of its list:
                            // with 3 or more it loses 2, with exactly 2 it loses 1, and with fewer
                            // than 2 the list is emptied.
                            MilitaryUnits.RemoveRange(0, Mathf.Min(2, MilitaryUnits.Count - 1));
                        }
                        else
                        {
                            MilitaryUnits = new List<MilitaryUnit>();
                        }
                    }
                }
            }
        }
    }
    public ResourceTracker GetResource(ResourceId id)
    {
        return CityResources.GetResource(id);
    }
    public void AdvanceDay()
    {
        // Runs the daily tick in a fixed order: reputation updates, status changes, resources, the
        // ten-day refresh, raid checks, revolt resolution and then daily consumption.
        ReputationWithRulers.UpdateLogic();
        foreach (KeyValuePair<string, SimHouseReputationData> k in ReputationWithFaction)
        {
            k.Value.UpdateLogic();
        }
        // A destroyed city returns to normal once today passes its revert day, swapping the Razed
        // event for Rebuilding.
        if (Status == CityStatus.DESTROYED && WorldInfo.Instance.CurrentDaySinceStartOfTime > RevertToNormalInNumDays)
        {
            WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Razed, this);
            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Rebuilding, this);
            ChangeCityStatus(CityStatus.NORMAL, 0);
        }
        else if ((int)ReputationWithRulers.GetRelationshipStatus() <= (int)HouseRelationship.UNFRIENDLY && !GuildManager.Instance.AreWeInPrologue)
        {
            // Outside the prologue, citizens at UNFRIENDLY or worse start unrest. A normal city
            // with no count starts at day 1 with a CivilianUnrest event. Each later day adds one,
            // until day 60 turns the unrest into a revolt whose revert day is 99999 days away.
            // This branch also runs while the city is already revolting, so the count keeps rising
            // here.
            if (Status == CityStatus.NORMAL && NumDaysRevolting <= 0)
            {
                NumDaysRevolting = 1;
                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.CivilianUnrest, this, false);
            }
            else
            {
                NumDaysRevolting++;
                if (NumDaysRevolting == 60)
                {
                    ChangeCityStatus(CityStatus.REVOLTING, 99999);
                }
            }
        }

        CityResources.AdvanceDay();

        // Every tenth day the port's list of ships for hire and the bounty board are rebuilt; the
        // board is replaced, not merged.
        DaysUntilEventUpdates--;
        if (DaysUntilEventUpdates <= 0)
        {
            DaysUntilEventUpdates = 10;
            if (Port != null)
            {
                Port.UpdateShipsForHire();
            }
            BountyBoardNotices = QuestEngine.Instance.GetRandomBountiesForBountyBoard(this);
        }
        DaysUntilWeCanRequestCriticalFoodSupport = Mathf.Max(0, DaysUntilWeCanRequestCriticalFoodSupport - 1);

        CityResources.RaidCheckLogic();

        // Revolt days continue the count from the unrest days, so the +60 in the limit covers the
        // 60 unrest days already counted. Past the limit the revolt fails and the city returns to
        // normal.
        if (Status == CityStatus.REVOLTING)
        {
            NumDaysRevolting++;
            if (NumDaysRevolting > RealmSimManager.Instance.Variables.Data.DaysToLastToPutDownRevolt + 60)
            {
                //revolt fails
                NumDaysRevolting = 0;
                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.FailedRevolution, this);
                ChangeCityStatus(CityStatus.NORMAL, 0);
            }
            else
            {
                // Each day a roll of 0 to 99, plus 15 under a Militant ruler, removes garrison
                // units from the front: 4 at 10 or less, 3 at 30 or less, 2 at 50 or less, 1 at 75
                // or less. A roll of 40 costs 2 units; the same roll under a Militant ruler
                // becomes 55 and costs 1.
                float roll = UnityEngine.Random.Range(0, 100);

                if (Ruler.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant))
                {
                    roll += 15;
                }

                //lose units over time
                if (roll <= 75 && MilitaryUnits.Count > 0)
                {
                    MilitaryUnits.RemoveAt(0);
                }

                if (roll <= 50 && MilitaryUnits.Count > 0)
                {
                    MilitaryUnits.RemoveAt(0);
                }

                if (roll <= 30 && MilitaryUnits.Count > 0)
                {
                    MilitaryUnits.RemoveAt(0);
                }

                if (roll <= 10 && MilitaryUnits.Count > 0)
                {
                    MilitaryUnits.RemoveAt(0);
                }

                //revolt successful
                if (MilitaryUnits.Count == 0)
                {
                    // An emptied garrison means the revolt succeeds. The status is reset before
                    // SetNewHouseAsActive installs a new house from the old ruler's faction.
                    NumDaysRevolting = 0;

                    ChangeCityStatus(CityStatus.NORMAL, 0);

                    //revolt succeeded! Set new ruling house
                    SimHouseDataManager.Instance.SetNewHouseAsActive(
                        this,
                        ReasonForNewHouse.RevoltSuccess,
                        Ruler.Faction
                        );
                    // Ruler is read after SetNewHouseAsActive, so this default text names
                    // whichever house the getter finds at that point. An opinion whose message
                    // carries the "revolt:" tag replaces this text, with the tag stripped.
                    string notif = CityNameDisplay + " has successfully led a revolt and the citizens have seized control. " +
                        Ruler.HouseNameDisplay + " now controls the region.";
                    foreach (OpinionModifier m in ReputationWithRulers.GetAllOpinions())
                    {
                        if (m.SpecialNotificationMessage.Contains("revolt:"))
                        {
                            notif = "Citizen revolt in " + CityNameDisplay + ". " + m.SpecialNotificationMessage.Replace("revolt:", "");
                            break;
                        }
                    }

                    NotificationManager.Instance.AddNotification(new NotificationEvent
                    (
                        NotificationType.WorldEvent,
                        WorldInfo.Instance.CurrentDaySinceStartOfTime,
                        notif
                    ));

                    // Clearing every opinion gives the incoming house a blank slate with the
                    // citizens.
                    ReputationWithRulers.RemoveAllOpinions();
                }
            }
        }

        UseDailyResources();
    }
    /// <summary>
    /// Keeps one stores opinion per tracked resource, chosen by band: exactly 0 is empty, below
    /// lowBound is low, below midBound is medium, and anything else is high. The modifiers change
    /// only when the value moves into a new band, and an old value of -1 forces a refresh. Fish,
    /// Meat and any other resource are ignored.
    /// </summary>
    public void OnResourceUpdated(ResourceId id, float old, float newVal)
    {
        float lowBound = 0, midBound = 0, highBound = 0;
        switch (id)
        {
            case ResourceId.Grain:
                lowBound = RealmSimManager.Instance.Variables.Data.FoodResourceLowValue;
                midBound = RealmSimManager.Instance.Variables.Data.FoodResourceMediumValue;
                highBound = RealmSimManager.Instance.Variables.Data.FoodResourceHighValue;
                break;
            case ResourceId.Wood:
                lowBound = RealmSimManager.Instance.Variables.Data.WoodResourceLowValue;
                midBound = RealmSimManager.Instance.Variables.Data.WoodResourceMediumValue;
                highBound = RealmSimManager.Instance.Variables.Data.WoodResourceHighValue;
                break;
            case ResourceId.Stone:
                lowBound = RealmSimManager.Instance.Variables.Data.StoneResourceLowValue;
                midBound = RealmSimManager.Instance.Variables.Data.StoneResourceMediumValue;
                highBound = RealmSimManager.Instance.Variables.Data.StoneResourceHighValue;
                break;
            case ResourceId.Iron:
                lowBound = RealmSimManager.Instance.Variables.Data.IronResourceLowValue;
                midBound = RealmSimManager.Instance.Variables.Data.IronResourceMediumValue;
                highBound = RealmSimManager.Instance.Variables.Data.IronResourceHighValue;
                break;
            case ResourceId.Fish:
            case ResourceId.Meat:
                return;
            default:
                return;
        }
        // For wood, stone and iron, an empty store gives the same Low modifier as the low band;
        // only grain has a separate StarvingNoFood state.
        if (newVal == 0)
        {
            if (old > 0 || old == -1)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.Grain:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.StarvingNoFood]);
                        break;
                    case ResourceId.Wood:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowWoodStores]);
                        break;
                    case ResourceId.Stone:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowStoneStores]);
                        break;
                    case ResourceId.Iron:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowIronStores]);
                        break;
                }
            }
        }
        else if (newVal < lowBound)
        {
            //transitioning to negative - show low food, low iron, low stone, low wood notices
            if (old == 0 || old >= lowBound || old == -1)
            {
                // With a grain low bound of 100 and a medium bound of 300, a fall from 120 to 90
                // swaps in LowFoodStores, while a further fall from 90 to 80 changes nothing.
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.Grain:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowFoodStores]);
                        break;
                    case ResourceId.Wood:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowWoodStores]);
                        break;
                    case ResourceId.Stone:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowStoneStores]);
                        break;
                    case ResourceId.Iron:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.LowIronStores]);
                        break;
                }
            }
        }
        else if (newVal < midBound)
        {
            //transitioning to stable
            if (old < lowBound || old >= midBound || old == -1)
            {
                RemoveResourceRelatedOpinionMods(id);
                switch (id)
                {
                    case ResourceId.Grain:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumFoodStores]);
                        break;
                    case ResourceId.Wood:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumWoodStores]);
                        break;
                    case ResourceId.Stone:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumStoneStores]);
                        break;
                    case ResourceId.Iron:
                        ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.MediumIronStores]);
                        break;
                }
            }
        }
        else if (old < midBound || old == -1)
        {
            //transitioning to high
            RemoveResourceRelatedOpinionMods(id);
            switch (id)
            {
                case ResourceId.Grain:
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighFoodStores]);
                    break;
                case ResourceId.Wood:
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighWoodStores]);
                    break;
                case ResourceId.Stone:
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighStoneStores]);
                    break;
                case ResourceId.Iron:
                    ReputationWithRulers.AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.HighIronStores]);
                    break;
            }
        }
    }
    /// <summary>
    /// Clears every stores modifier of one resource, so the band added next is the only one the
    /// city holds.
    /// </summary>
    private void RemoveResourceRelatedOpinionMods(ResourceId id)
    {
        switch (id)
        {
            case ResourceId.Grain:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.StarvingNoFood);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowFoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumFoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighFoodStores);
                break;
            case ResourceId.Wood:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowWoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumWoodStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighWoodStores);
                break;
            case ResourceId.Stone:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowStoneStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumStoneStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighStoneStores);
                break;
            case ResourceId.Iron:
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.LowIronStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.MediumIronStores);
                ReputationWithRulers.RemoveOpinionsByType(OpinionModifierEnum.HighIronStores);
                break;
        }
    }
    public float GetSellCostOfResource(ResourceId resource)
    {
        return 1f;
    }
    public void UseDailyResources()
    {
        CityResources.UseDailyResources();
    }
    /// <summary>
    /// Returns percent of needs satisfied by the city
    /// </summary>
    /// <param name="resourceId"></param>
    /// <param name="city"></param>
    /// <param name="priceMult"></param>
    /// <returns></returns>
    public float RequestTradeDeal(ResourceId resourceId, CityDetails city, float priceMult)
    {
        return CityResources.RequestTradeDeal(resourceId, city, priceMult);
    }
    public void PrintDetails()
    {
        // Writes one debug line to the realm log, such as "Name[C] (Kingdom) House[L:None] : $ =
        // 120 | Food = 40/100" for a capital whose house leads its faction. A house that does not
        // lead its faction needs a non-null Faction for its liege name.
        string name = CityNameDisplay;
        if (kingdom.Capital == this)
        {
            name += "[C]";
        }
        string isKingdom = Ruler.IsFactionLeader ?
            Ruler.HouseNameDisplay + "[L:None]" :
            Ruler.HouseNameDisplay + "[L:" + Ruler.Faction.Liege.HouseNameDisplay + "]";
        string dets = name + " (" + kingdom.Name + ") " + isKingdom + " : $ = " + CityResources.GetResource(ResourceId.Wealth).ResourceCur +
                    " | Food = " + CityResources.GetResource(ResourceId.Grain).ResourceCur + "/" + CityResources.GetResource(ResourceId.Grain).ResourceMax;
        RealmSimManager.Instance.AddLogText(dets);
    }
    public void ModifySize(int change)
    {
        // The single-argument form leaves the military untouched.
        ModifySize(change, false);
    }

    public void ModifySize(int change, bool forceMilitarySize)
    {
        // change is assigned, not added, after clamping to 0..2: ModifySize(5) sets 2 and
        // ModifySize(-1) sets 0. A capital is then forced to Large, whatever was passed.
        Size = (CitySize)Mathf.Max(0, Mathf.Min(2, change));
        if (kingdom != null && kingdom.Capital == this)
        {
            Size = CitySize.Large;
        }
        OnCitySizeUpdate(forceMilitarySize);
    }
    public void ChangeCityStatus(CityStatus status, int revertToNormalInDays)
    {
        Status = status;
        // Stores the revert point as an absolute day, so 30 days from day 500 stores 530;
        // AdvanceDay compares today against it for destroyed cities. Razed and Revolt are cleared
        // first, so only the new status's event remains. Destroying a city also strips the events
        // not allowed during destruction before adding Razed.
        RevertToNormalInNumDays = WorldInfo.Instance.CurrentDaySinceStartOfTime + revertToNormalInDays;
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Razed, this);
        WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Revolt, this);

        if (status == CityStatus.REVOLTING)
        {
            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Revolt, this);
        }
        else if (status == CityStatus.DESTROYED)
        {
            List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(UniqueId);

            for (int i = 0; i < events.Count; i++)
            {
                if (events[i].EventData.AllowDuringDestroyedRegion == false)
                {
                    WorldInfo.Instance.RemoveRegionalEvent(events[i].EventData.EventId, this);
                }
            }

            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Razed, this);
        }

        if (stageObject != null)
        {
            stageObject.UpdateCityArt();
            stageObject.RefreshOverheadTextAndGraphics();
        }
    }
    private void OnCitySizeUpdate(bool forceSetMilitary)
    {
        RealmSimVarData data = RealmSimManager.Instance.Variables.Data;
        // The art refresh is skipped while stageObject is null, which is the case during
        // construction; the resource manager then recomputes for the new size.
        if (stageObject != null)
        {
            stageObject.UpdateCityArt();
        }

        CityResources.OnCitySizeUpdate();

        if (forceSetMilitary)
        {
            UpdateMilitaryStrength();
        }
    }
    public void SaveData(ES2Writer writer)
    {
        // Writes the fields in a fixed order that LoadData reads back one for one, so adding,
        // removing or reordering a field needs the same change in both, guarded by a save version.
        // Bounties and quests are stored by NodeName only; cached quests, reputations and the
        // infirmary use their own SaveData. kingdom, MajorReligion and ReputationWithRulers must
        // be non-null.
        writer.Write(kingdom.IdName);
        writer.Write(Size);
        writer.Write(MaxTradeDistance);
        MajorReligion.SaveData(writer);
        writer.Write(CultureName);
        writer.Write(Status);
        writer.Write(RevertToNormalInNumDays);
        writer.Write(NumDaysRevolting);
        writer.Write(CoinOnHand);
        writer.Write(ItemsInStock);
        writer.Write(TradeGoodItemsAllowed);
        writer.Write(TradeGoodItems.Count);
        for (int i = 0; i < TradeGoodItems.Count; i++)
        {
            TradeGoodItems[i].SaveData(writer);
        }

        writer.Write(BountyBoardNotices.Count);
        foreach (BountyQuest bounty in BountyBoardNotices)
        {
            writer.Write(bounty.NodeName);
        }

        // Each location block holds the key, then a count, then that many names, so the reader
        // knows how many entries follow.
        writer.Write(QuestByLoc.Keys.Count);
        foreach (QuestGiverLoc l in QuestByLoc.Keys)
        {
            writer.Write(l);
            writer.Write(QuestByLoc[l].Count);
            foreach (Quest q in QuestByLoc[l])
            {
                writer.Write(q.NodeName);
            }
        }
        writer.Write(CachedQuestByLoc.Keys.Count);
        foreach (QuestGiverLoc l in CachedQuestByLoc.Keys)
        {
            writer.Write(l);
            writer.Write(CachedQuestByLoc[l].Count);
            foreach (CachedQuest q in CachedQuestByLoc[l])
            {
                q.SaveData(writer);
            }
        }
        CitizenReputationOfGuild.SaveData(writer);
        ReputationWithRulers.SaveData(writer);
        writer.Write(ReputationWithFaction.Values.Count);
        foreach (SimHouseReputationData rep in ReputationWithFaction.Values)
        {
            rep.SaveData(writer);
        }
        writer.Write(HasHadGoodEconomy);
        writer.Write(HaveWeBeenToWarThisYear);
        writer.Write(InnName);
        Infirmary.SaveData(writer);
        writer.Write(ActiveCity);
        writer.Write(LastLocalDungeonIndexAccessed);
        writer.Write(LastDayOfBanditActivity);
    }
    public void LoadData(ES2Reader reader)
    {
        // Reads the fields in SaveData's order. MajorReligion must already exist, because it loads
        // in place, and kingdom is resolved from the saved IdName.
        kingdom = RealmSimManager.Instance.GetKingdom(reader.Read<string>());
        Size = reader.Read<CitySize>();
        MaxTradeDistance = reader.Read<float>();
        MajorReligion.LoadData(reader);
        CultureName = reader.Read<string>();
        Status = reader.Read<CityStatus>();
        RevertToNormalInNumDays = reader.Read<int>();
        NumDaysRevolting = reader.Read<int>();
        CoinOnHand = reader.Read<int>();
        ItemsInStock = reader.ReadList<string>();
        TradeGoodItemsAllowed = reader.ReadList<ResourceId>();
        // Only saves at or after AddedRepairItemsBuildNumber hold a trade-goods block; for older
        // files TradeGoodItems keeps its current value.
        if (SaveLoadManager.Instance.CurSaveFileHeader.VersionNum >= Boot.AddedRepairItemsBuildNumber)
        {
            TradeGoodItems = new List<TradeGoodItem>();
            int numItems = reader.Read<int>();
            for (int i = 0; i < numItems; i++)
            {
                TradeGoodItem item = new TradeGoodItem();
                item.LoadData(reader);
                TradeGoodItems.Add(item);
            }
        }
        //make sure religion became uploaded correctly
        if (!ReligionDataManager.Instance.ReligionsDictionary.ContainsKey(MajorReligion.UniqueId))
        {
            // A saved religion id that ReligionDataManager does not know falls back to the
            // kingdom's default religion.
            SetDefaultReligion();
        }

        int bountyCount = reader.Read<int>();
        BountyBoardNotices = new List<BountyQuest>();
        for (int i = 0; i < bountyCount; i++)
        {
            string nodeName = reader.Read<string>();
            // Bounties and quests are resolved by node name, and names that QuestEngine does not
            // return are dropped rather than failing the load.
            BountyQuest b = QuestEngine.Instance.GetBountyByNodeName(nodeName);
            if (b != null)
            {
                BountyBoardNotices.Add(b);
            }
        }

        QuestByLoc = new Dictionary<QuestGiverLoc, List<Quest>>();
        int keyCount = reader.Read<int>();
        for (int i = 0; i < keyCount; i++)
        {
            QuestGiverLoc key = reader.Read<QuestGiverLoc>();
            QuestByLoc[key] = new List<Quest>();
            int valCount = reader.Read<int>();
            for (int j = 0; j < valCount; j++)
            {
                Quest q = QuestEngine.Instance.GetQuestByNodeName(reader.Read<string>());
                if (q != null)
                {
                    QuestByLoc[key].Add(q);
                }
            }
        }
        // Cached quests are read only from saves at or after AddedCachedQuestToCitiesBuildNumber;
        // older saves keep the current dictionary.
        if (SaveLoadManager.Instance.CurSaveFileHeader.VersionNum >= Boot.AddedCachedQuestToCitiesBuildNumber)
        {
            CachedQuestByLoc = new Dictionary<QuestGiverLoc, List<CachedQuest>>();
            keyCount = reader.Read<int>();
            for (int i = 0; i < keyCount; i++)
            {
                QuestGiverLoc key = reader.Read<QuestGiverLoc>();
                CachedQuestByLoc[key] = new List<CachedQuest>();
                int valCount = reader.Read<int>();
                for (int j = 0; j < valCount; j++)
                {
                    CachedQuest q = new CachedQuest();
                    q.LoadData(reader);
                    CachedQuestByLoc[key].Add(q);
                }
            }
        }
        CitizenReputationOfGuild = new GuildReputation();
        CitizenReputationOfGuild.LoadData(reader);
        ReputationWithRulers = new SimHouseReputationData();
        ReputationWithRulers.LoadData(reader);
        // Faction reputations are keyed by each record's Them id and added to the existing
        // dictionary, which is not cleared first.
        keyCount = reader.Read<int>();
        for (int i = 0; i < keyCount; i++)
        {
            SimHouseReputationData val = new SimHouseReputationData();
            val.LoadData(reader);
            ReputationWithFaction[val.Them.UNIQUE_ID] = val;
        }
        HasHadGoodEconomy = reader.Read<bool>();
        HaveWeBeenToWarThisYear = reader.Read<bool>();
        InnName = reader.Read<string>();

        Infirmary = new CityInfirmaryDetails();
        Infirmary.LoadData(reader);

        ActiveCity = reader.Read<bool>();
        LastLocalDungeonIndexAccessed = reader.Read<int>();
        LastDayOfBanditActivity = reader.Read<int>();
    }
}
