using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The noble houses of the realm (from Data/WorldSim/houses.json, SimHouseData objects), the factions they form,
/// the opinion every house holds of every other (HouseRep[us][them]) and the realm-wide war cooldowns.
/// A house is active while it belongs to a faction.
/// </summary>
public class SimHouseDataManager
{
    private static SimHouseDataManager _instance;
    private static List<SimHouseData> sHouseData = new List<SimHouseData>();
    private RealmSimManager mRealm;

    /// <summary>The houses of the current realm: each realm (the campaign's Global object) starts from the data file's houses.</summary>
    public static SimHouseDataManager Instance
    {
        get
        {
            RealmSimManager realm = RealmSimManager.Instance;
            if (_instance == null || (realm != null && _instance.mRealm != realm))
            {
                _instance = new SimHouseDataManager();
                _instance.mRealm = realm;
                _instance.InitHouses(sHouseData);
            }
            return _instance;
        }
    }

    public HouseTable Houses;
    public Dictionary<string, Dictionary<string, SimHouseReputationData>> HouseRep = new Dictionary<string, Dictionary<string, SimHouseReputationData>>();
    public List<SimFaction> Factions = new List<SimFaction>();

    public int NextDayOfKingVsKingWarAllowed;
    public int NextDayOfEconomicWarAllowed;
    public int NextDayOfReligiousWarAllowed;
    public int NextDayOfResourceRaidAllowed;

    /// <summary>Creates the houses of the data file (a new campaign starts from them).</summary>
    public void InitHouses(List<SimHouseData> houseData)
    {
        sHouseData = houseData;
        Houses = new HouseTable(this);
        HouseRep = new Dictionary<string, Dictionary<string, SimHouseReputationData>>();
        Factions = new List<SimFaction>();
        foreach (SimHouseData data in houseData)
        {
            AddHouse(data);
        }
    }

    /// <summary>
    /// The houses by id. A save names a house before its own data comes (the company's quests and council and the
    /// cities, read first, name houses made during play): while a save is read, a house so named is made on the spot, with its opinion of
    /// every other house, and LoadData fills in its data.
    /// Values go over the houses in the order they came, one by one: the month's and the year's end go over them a
    /// frame each, and a house founded in those frames (a revolt's) is gone over in its turn.
    /// </summary>
    public class HouseTable : Dictionary<string, SimRulingHouse>
    {
        private readonly SimHouseDataManager mManager;
        private readonly List<string> mIdsInOrder = new List<string>();

        public new IEnumerable<SimRulingHouse> Values
        {
            get
            {
                for (int i = 0; i < mIdsInOrder.Count; i++)
                {
                    yield return base[mIdsInOrder[i]];
                }
            }
        }

        public HouseTable(SimHouseDataManager manager)
        {
            mManager = manager;
        }

        public new SimRulingHouse this[string id]
        {
            get
            {
                if (!ContainsKey(id) && SaveLoadManager.ARE_WE_LOADING)
                {
                    mManager.AddHouse(new SimHouseData { UniqueId = id });
                }
                return base[id];
            }
            set
            {
                if (!ContainsKey(id))
                {
                    mIdsInOrder.Add(id);
                }
                base[id] = value;
            }
        }
    }

    private SimRulingHouse AddHouse(SimHouseData data)
    {
        SimRulingHouse house = new SimRulingHouse();
        house.SetData(data);
        house.UniqueHouseId = data.UniqueId;
        house.HouseNameDisplay = data.HouseName;
        Houses[data.UniqueId] = house;
        EnsureReputations(house);
        return house;
    }

    private void EnsureReputations(SimRulingHouse house)
    {
        if (!HouseRep.ContainsKey(house.UNIQUE_ID))
        {
            HouseRep[house.UNIQUE_ID] = new Dictionary<string, SimHouseReputationData>();
        }
        // every pair, a house with itself too: the faction code reads it when a liege leaves its own vassals
        // and a ruler weighs its own holdings
        foreach (SimRulingHouse other in Houses.Values)
        {
            if (!HouseRep[house.UNIQUE_ID].ContainsKey(other.UNIQUE_ID))
            {
                HouseRep[house.UNIQUE_ID][other.UNIQUE_ID] = new SimHouseReputationData { Us = house, Them = other };
            }
            if (!HouseRep[other.UNIQUE_ID].ContainsKey(house.UNIQUE_ID))
            {
                HouseRep[other.UNIQUE_ID][house.UNIQUE_ID] = new SimHouseReputationData { Us = other, Them = house };
            }
        }
    }

    public List<SimRulingHouse> GetActiveHouses()
    {
        return Factions.SelectMany(f => f.AllHouses).Distinct().ToList();
    }

    public SimFaction GetFaction(ShortGuid id)
    {
        return Factions.Find(f => f.UniqueId == id);
    }

    public SimHouseReputationData GetReputationDataOfTwoHouses(SimRulingHouse us, SimRulingHouse them)
    {
        Dictionary<string, SimHouseReputationData> reps;
        SimHouseReputationData rep;
        if (us != null && them != null && HouseRep.TryGetValue(us.UNIQUE_ID, out reps) && reps.TryGetValue(them.UNIQUE_ID, out rep))
        {
            return rep;
        }
        return null;
    }

    /// <summary>What this house thinks of every other house, worst opinion first.</summary>
    public List<SimHouseReputationData> GetHouseRepBetweenOtherHousesSorted(SimRulingHouse house)
    {
        return HouseRep[house.UNIQUE_ID].Values.Where(r => r.Them != house).OrderBy(r => r.Rep).ToList();
    }

    // ------------------- factions -------------------
    public SimFaction CreateFaction(SimRulingHouse liege, List<SimRulingHouse> vassals)
    {
        SimFaction faction = new SimFaction();
        faction.Liege = liege;
        liege.Faction = faction;
        List<SimRulingHouse> members = new List<SimRulingHouse>(vassals);
        members.Remove(liege);
        if (members.Count > 0)
        {
            faction.SetVassals(members);
        }
        foreach (SimRulingHouse vassal in members)
        {
            vassal.Faction = faction;
        }
        Factions.Add(faction);
        UpdateKingdomSizeOpinions(liege);
        return faction;
    }

    public void RemoveFaction(SimFaction faction)
    {
        Factions.Remove(faction);
    }

    // The houses still naming a faction that is gone (its former liege, left without a city) stand outside every
    // faction and leave play, as a save read back finds them (LoadData keeps only the houses of a faction active).
    private void DissolveFaction(SimFaction faction)
    {
        foreach (SimRulingHouse house in Houses.Values)
        {
            if (house.Faction == faction)
            {
                house.Faction = null;
                house.OnHouseBecomesInactive();
            }
        }
        RemoveFaction(faction);
    }

    /// <summary>
    /// A house that left its faction joins the faction whose liege it likes best (at least friendly), or stands alone.
    /// </summary>
    public void SearchForPotentialAlliesAndFormFaction(SimRulingHouse house)
    {
        SimFaction best = null;
        float bestRep = float.MinValue;
        foreach (SimFaction faction in Factions)
        {
            if (faction.CheckForHouse(house) || faction.Liege == null)
            {
                continue;
            }
            SimHouseReputationData rep = GetReputationDataOfTwoHouses(house, faction.Liege);
            if (rep != null && rep.GetRelationshipStatus() >= HouseRelationship.FRIENDLY && rep.Rep > bestRep)
            {
                best = faction;
                bestRep = rep.Rep;
            }
        }
        if (best != null)
        {
            best.AddVassal(house);
        }
        else
        {
            CreateFaction(house, new List<SimRulingHouse>());
        }
    }

    /// <summary>The houses of a faction count each other as allies (the bigger the faction, the more allies).</summary>
    public void UpdateKingdomSizeOpinions(SimRulingHouse liege)
    {
        if (liege == null || liege.Faction == null)
        {
            return;
        }
        List<SimRulingHouse> members = liege.Faction.AllHouses;
        foreach (SimRulingHouse a in members)
        {
            foreach (SimRulingHouse b in members)
            {
                if (a != b)
                {
                    HouseRep[a.UNIQUE_ID][b.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MyAlly, true, true);
                }
            }
        }
    }

    /// <summary>Every house re-rates the diplomacy and governance of the rulers in its faction.</summary>
    public void UpdateDiplomacyOpinions()
    {
        foreach (SimFaction faction in Factions)
        {
            foreach (SimRulingHouse us in faction.AllHouses)
            {
                foreach (SimRulingHouse them in faction.AllHouses)
                {
                    if (us == them || them.PersonInCharge == null)
                    {
                        continue;
                    }
                    OpinionModifier mod = HouseRep[us.UNIQUE_ID][them.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion]);
                    mod.CurrentValue = them.PersonInCharge.Stats.Diplomacy / mod.CurrentValue;
                    mod = HouseRep[us.UNIQUE_ID][them.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.GovernanceOpinion]);
                    mod.CurrentValue = them.PersonInCharge.Stats.Governance / mod.CurrentValue;
                }
            }
        }
    }

    // ------------------- houses coming to power -------------------
    /// <summary>Puts an inactive house (or a newly founded one) in charge of the city, inside the faction.</summary>
    public SimRulingHouse SetNewHouseAsActive(CityDetails city, ReasonForNewHouse reason, SimFaction faction)
    {
        List<SimRulingHouse> active = GetActiveHouses();
        foreach (SimRulingHouse holder in active)
        {
            if (holder.Seat == city)
            {
                holder.SetSeat(null);
            }
            else if (holder.Holdings.Contains(city))
            {
                holder.RemoveHolding(city);
            }
        }

        List<SimRulingHouse> candidates = Houses.Values.Where(h => !active.Contains(h) && h.Seat == null && h.PersonInCharge == null).ToList();
        SimRulingHouse house;
        if (candidates.Count > 0)
        {
            house = candidates[Random.Range(0, candidates.Count)];
        }
        else
        {
            SimHouseData data = new SimHouseData();
            data.UniqueId = ShortGuid.NewGuid().Value;
            data.HouseName = IronOathNameGenerator.Instance.GetHumanLastName();
            data.DefaultCity = "";
            data.Banner = "";
            // a house founded in the city holds the city's faith, as the realm's start gives each ruling house its
            // city's (CityDetails.SetDefaultReligion); its ruler is given the house's faith below
            data.Religion = city.MajorReligion.UniqueId;
            house = AddHouse(data);
        }
        Debug.Log("House " + house.HouseNameDisplay + " comes to power in " + city.UniqueId + " (" + reason + ")");
        return SetNewHouseAsActive(city, reason, house, faction);
    }

    public SimRulingHouse SetNewHouseAsActive(CityDetails city, ReasonForNewHouse reason, SimRulingHouse house, SimFaction faction)
    {
        EnsureReputations(house);
        if (house.PersonInCharge == null)
        {
            SexEnum sex = Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
            string firstName = sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
            RulerPerson ruler = PopulationManager.Instance.CreateNewMemberOfHouse(house, firstName, house.HouseNameDisplay, sex, ShortGuid.Empty, ShortGuid.Empty, Random.Range(20, 55));
            if (!string.IsNullOrEmpty(house.Data.Religion))   // a house of the data file keeps its faith
            {
                ruler.Religion = new ReligionDetails(ReligionDataManager.Instance.ReligionsDictionary[house.Data.Religion]);
            }
            house.SetPersonInCharge(ruler);
        }
        house.SetSeat(city);
        if (faction != null && faction.Liege != house)
        {
            faction.AddVassal(house);
        }
        house.Faction = faction;
        house.OnHouseBecomesActive();
        return house;
    }

    // ------------------- daily simulation -------------------
    public void AdvanceDay()
    {
        foreach (Dictionary<string, SimHouseReputationData> reps in HouseRep.Values)
        {
            foreach (SimHouseReputationData rep in reps.Values)
            {
                rep.UpdateLogic();
            }
        }
        foreach (SimFaction faction in new List<SimFaction>(Factions))
        {
            faction.UpdateLogic();
            // a liege that lost its last city (BattleObject) with no vassal left to take its place is cleared by
            // the faction's own check: a faction with no liege holds no house, and is gone from the realm
            if (faction.Liege == null)
            {
                DissolveFaction(faction);
            }
        }
        foreach (SimRulingHouse house in GetActiveHouses())
        {
            house.UpdateLogic();
            if (house.PersonInCharge != null)
            {
                SystemsManager.Instance.StartChildCoroutine(house.CheckForPlots());
            }
        }
        foreach (List<SimPlot> plots in DynamicDataManager.Instance.ActivePlots.Values)
        {
            foreach (SimPlot plot in new List<SimPlot>(plots))
            {
                plot.RunLogic();
            }
        }
    }

    // ------------------- save / load -------------------
    public void SaveData(ES2Writer writer)
    {
        writer.Write(NextDayOfKingVsKingWarAllowed);
        writer.Write(NextDayOfEconomicWarAllowed);
        writer.Write(NextDayOfReligiousWarAllowed);
        writer.Write(NextDayOfResourceRaidAllowed);

        writer.Write(Houses.Count);
        foreach (SimRulingHouse house in Houses.Values)
        {
            writer.Write(JsonConvert.SerializeObject(new SimHouseData
            {
                UniqueId = house.Data.UniqueId, HouseName = house.Data.HouseName, Description = house.Data.Description,
                DefaultCity = house.Data.DefaultCity, Religion = house.Data.Religion, CodexEntry = house.Data.CodexEntry,
                Banner = house.Data.Banner, ForcesReligionOnOwnPeople = house.Data.ForcesReligionOnOwnPeople, Colors = house.Data.Colors
            }));
        }

        writer.Write(Factions.Count);
        foreach (SimFaction faction in Factions)
        {
            faction.SaveData(writer);
        }
        foreach (SimRulingHouse house in Houses.Values)
        {
            house.SaveData(writer);
        }

        List<SimHouseReputationData> reps = HouseRep.Values.SelectMany(d => d.Values).ToList();
        writer.Write(reps.Count);
        foreach (SimHouseReputationData rep in reps)
        {
            rep.SaveData(writer);
        }

        List<SimPlot> plots = DynamicDataManager.Instance.ActivePlots.Values.SelectMany(p => p).ToList();
        writer.Write(plots.Count);
        foreach (SimPlot plot in plots)
        {
            plot.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        NextDayOfKingVsKingWarAllowed = reader.Read<int>();
        NextDayOfEconomicWarAllowed = reader.Read<int>();
        NextDayOfReligiousWarAllowed = reader.Read<int>();
        NextDayOfResourceRaidAllowed = reader.Read<int>();

        foreach (SimRulingHouse house in Houses.Values)
        {
            house.OnHouseBecomesInactive();
        }
        List<SimRulingHouse> order = new List<SimRulingHouse>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            SimHouseData data = JsonConvert.DeserializeObject<SimHouseData>(reader.Read<string>());
            SimRulingHouse house;
            if (!Houses.TryGetValue(data.UniqueId, out house))
            {
                house = AddHouse(data);
            }
            else if (house.HouseNameDisplay == null)   // named by a city before its data came
            {
                house.SetData(data);
                house.HouseNameDisplay = data.HouseName;
            }
            order.Add(house);
        }

        Factions = new List<SimFaction>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            SimFaction faction = new SimFaction();
            faction.LoadData(reader);
            Factions.Add(faction);
        }
        foreach (SimRulingHouse house in order)
        {
            house.LoadData(reader);
        }
        foreach (SimRulingHouse house in GetActiveHouses())
        {
            house.OnHouseBecomesActive();
        }

        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            SimHouseReputationData rep = new SimHouseReputationData();
            rep.LoadData(reader);
            HouseRep[rep.Us.UNIQUE_ID][rep.Them.UNIQUE_ID] = rep;
        }

        foreach (List<SimPlot> plots in DynamicDataManager.Instance.ActivePlots.Values)
        {
            plots.Clear();
        }
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            SimPlot plot = new SimPlot();
            plot.LoadData(reader);
            DynamicDataManager.Instance.ActivePlots[plot.Data.Category].Add(plot);
        }
    }
}
