/*
 * Models one ruling house in the world simulation: its seat city and other holdings, its current
 * and past rulers, its faction, its laws, its AI freeze flags and the cooldown days that gate
 * plots and wars. Once OnHouseBecomesActive subscribes it to EventManager, monthly, yearly,
 * law-change and world events drive it. Law changes and ruler changes rewrite opinion modifiers in
 * the shared SimHouseDataManager.HouseRep table, and the current ruler's death runs succession to
 * pick or create the next ruler. UpdateLogic records land claims on the ruler and then hands them
 * to DoCheckForWars, which may turn the largest group of pressable claims into a WarObject;
 * CheckForPlots may likewise start a plot against a nearby house it holds in low regard. SaveData
 * and LoadData write and read the same fields in the same order, resolving cities, people and the
 * faction back from their ids.
 */
using Pathfinding.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class SimRulingHouse {
	/// <summary>
	/// Cities held besides the Seat. AddHolding keeps this list free of duplicates, and SetSeat and
	/// the council takeover in DetermineNewLeader move an entry from here into Seat.
	/// </summary>
	private List<CityDetails> _Holdings = new List<CityDetails>();
	public SimHouseData Data { get; protected set; }
    public CityDetails Seat { get; protected set; }

	/// <summary>
	/// Each read builds a new read-only wrapper over the live list, so callers see later changes
	/// but cannot add or remove entries. Loops in this class that index Holdings[i] build a wrapper
	/// on every Count and indexer access.
	/// </summary>
	public ReadOnlyCollection<CityDetails> Holdings {
		get { return new ReadOnlyCollection<CityDetails>(_Holdings); }
	}

	public GuildReputation GuildReputation { get; protected set; }
    public SimFaction Faction { get; set; }
    public string HouseNameDisplay { get; set; }

    /// <summary>
    /// An empty HouseFlagName and an index of -1 mean no flag has been chosen yet;
    /// GetHouseFlagImage fills both on first use and SaveData keeps them.
    /// </summary>
    public string HouseFlagName = "";
    public int HouseFlagIndex = -1;
    
	/// <summary>
	/// Same value as UniqueHouseId. It is the key for both levels of SimHouseDataManager.HouseRep,
	/// where HouseRep[a][b] holds house a's opinion of house b.
	/// </summary>
	public string UNIQUE_ID { get { return UniqueHouseId; } }
    public string UniqueHouseId { get; set; }
    public RulerPerson PersonInCharge { get; protected set; }
    /// <summary>
    /// DetermineNewLeader appends the outgoing ruler here before choosing a successor;
    /// GetNumGenerationsReigned reads it and SaveData stores it as a list of person ids.
    /// </summary>
    private List<RulerPerson> PreviousRulers = new List<RulerPerson>();
    /// <summary>
    /// Reads through PersonInCharge, so it throws if no ruler has been set.
    /// </summary>
    public ReligionDetails MajorReligion { get { return PersonInCharge.Religion; } }

    /// <summary>
    /// StartAWar sets this to the current day on every house of both the attacking and the
    /// defending faction.
    /// </summary>
    public int LastDayWeWentToWar;

    /// <summary>
    /// The constructor fills all four keys with false. IsAnyAiLogicFrozen and StartAWar index the
    /// keys directly, so every key must be present when they run; LoadData rebuilds the dictionary
    /// from the saved pairs.
    /// </summary>
    public Dictionary<AiLogicFrozenEnum, bool> AiLogicFrozen = new Dictionary<AiLogicFrozenEnum, bool>();
    /// <summary>
    /// The four plot cooldown days are compared with WorldInfo's CurrentDaySinceStartOfTime in
    /// CheckIfPlotTypeAllowed. A value of 0, set in the constructor, allows the plot from the first
    /// day.
    /// </summary>
    public int DayNextPlotToStealAllowed { get; set; }
    public int DayNextPlotToKidnapAllowed { get; set; }
    public int DayNextPlotToMurderAllowed { get; set; }
    public int DayNextPlotToRebel { get; set; }
    /// <summary>
    /// Set at the end of OnEndOfYear from RealmSimManager.GetIsInActiveWar. When the next
    /// OnEndOfYear reads it, it still holds the state from the previous year end.
    /// </summary>
    public bool HaveWeBeenToWarThisYear;

    /// <summary>
    /// DoCheckForWars scans claims only once the current day is past this value. Each scan adds 7
    /// to 14 days, and StartAWar resets it to the current day plus the personal war cooldown.
    /// </summary>
    public int NextDayAnyWarAllowed = 0;
    /// <summary>
    /// True only when this house is the Liege of its faction; false when Faction is null.
    /// </summary>
    public bool IsFactionLeader {
        get => Faction != null && Faction.Liege == this;
    }

    /// <summary>
    /// A faction leader whose seat is also its kingdom's capital. When the house leads a faction,
    /// Seat must be non-null or this throws.
    /// </summary>
    public bool IsKing {
		get {
            return IsFactionLeader && Seat.kingdom.Capital == Seat;
		}
    }

    /// <summary>
    /// If no name is stored, takes the banner name from Data. A name that is a key in HouseFlag
    /// returns that flag's art. Otherwise, on the first call, a random flag whose name does not
    /// contain "placeholder" is picked. Its position in the full HouseFlagList and its name are
    /// stored, and that list entry's art is returned. Random.Range with ints excludes the upper
    /// bound, so any index from 0 to Count - 1 can come out.
    /// </summary>
    public Sprite GetHouseFlagImage() {
        if (HouseFlagName == "") {
            HouseFlagName = Data.Banner;
        }

        if (!DynamicDataManager.Instance.HouseFlag.ContainsKey(HouseFlagName)) {
            if (HouseFlagIndex == -1) {
                var flags = DynamicDataManager.Instance.HouseFlagList.FindAll(d => { 
                    return !d.Name.Contains("placeholder");
                });
                var index = UnityEngine.Random.Range(0, flags.Count);
                // The filtered list has different positions, so the chosen flag's index is looked
                // up again by name in the full HouseFlagList, which is what HouseFlagIndex
                // indexes.
                HouseFlagIndex = DynamicDataManager.Instance.HouseFlagList.FindIndex(d => {
                    return d.Name == flags[index].Name;
                });
                
                HouseFlagName = flags[index].Name;
            }

            return DynamicDataManager.Instance.HouseFlagList[HouseFlagIndex].Art;
        }

        return DynamicDataManager.Instance.HouseFlag[HouseFlagName].Art;
    }

	/// <summary>
	/// Adding a city that is already held does nothing.
	/// </summary>
	public void AddHolding(CityDetails c) {
        if (!_Holdings.Contains(c)) {
            _Holdings.Add(c);
        }
	}

	/// <summary>
	/// IndexOf gives -1 for a city that is not held, and the int overload ignores negative indexes,
	/// so removing an unheld city does nothing.
	/// </summary>
	public void RemoveHolding(CityDetails c) {
        RemoveHolding(_Holdings.IndexOf(c));
	}

    public void RemoveHolding(int index) {
        if (index >= 0) {
            _Holdings.RemoveAt(index);
		}
    }

    /// <summary>
    /// Tells the seat, each holding and, for a faction leader, each vassal's ruler that the ruler's
    /// faith changed; vassals get the current ruler as their liege. Without a Seat nothing is
    /// notified, not even holdings.
    /// </summary>
    public void OnRulersFaithChanged() {
        if (Seat != null) {
            Seat.OnRulerFaithChanged();

            foreach (var k in Holdings) {
                k.OnRulerFaithChanged();
            }

            if (IsFactionLeader) {
                foreach (var r in Faction.Vassals) {
                    r.PersonInCharge.OnLiegeFaithChanged(PersonInCharge);
                }
            }
        }
    }

	/// <summary>
	/// Starts at 1 for the current ruler and adds one for every earlier ruler with the same last
	/// name, wherever it sits in the list, since the loop never stops early. For example, earlier
	/// rulers with last names A, B, A and a current ruler named A give 3, which Utility.intToRoman
	/// turns into the returned numeral.
	/// </summary>
	public string GetNumGenerationsReigned() {
		int numGenerations = 1;
		for (int i = PreviousRulers.Count - 1; i >= 0; i--) {
			if (PreviousRulers[i].LastName == PersonInCharge.LastName) {
				numGenerations++;
            }
		}

		return Utility.intToRoman(numGenerations);
	}

	/// <summary>
	/// Replaces the ruler and refreshes what depends on them. First it drops the MarriageTies
	/// opinions tied to the outgoing ruler's spouse. Then it sends the faith-change notifications
	/// and gives the other faction houses opinion modifiers based on the new ruler's stats. Last,
	/// it sets same or different culture modifiers both ways with the other rulers in the seat's
	/// kingdom.
	/// </summary>
	public void SetPersonInCharge(RulerPerson person) {
        if (PersonInCharge != null && PersonInCharge.Spouse != null) {
            // Both directions are cleared: this house's opinion of the spouse's family house and
            // that house's opinion of this one. The HouseRep indexers require both entries to
            // exist.
            SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][PersonInCharge.Spouse.Family.FamilyHouseId].RemoveOpinionsByType(OpinionModifierEnum.MarriageTies);
            SimHouseDataManager.Instance.HouseRep[PersonInCharge.Spouse.Family.FamilyHouseId][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.MarriageTies);
        }

		PersonInCharge = person;
		// Runs after the assignment, so the faith notifications and vassals see the new ruler.
		OnRulersFaithChanged();

        if (Faction != null) {
            // Only other houses of the same faction get the modifiers, and they go on their
            // opinion of this house, HouseRep[house][this].
            foreach (var house in Faction.AllHouses) {
                if (house != this) {
					var opinion = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion];
                    var modif = SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(opinion);
                    // The value AddOpinionMod returned is replaced by the ruler's Diplomacy
                    // divided by it; for example, Diplomacy 12 over a starting value of 4 leaves
                    // 3. The governance modifier below is computed the same way from Governance.
                    modif.CurrentValue = person.Stats.Diplomacy / modif.CurrentValue;

                    opinion = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.GovernanceOpinion];
                    modif = SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(opinion);
                    modif.CurrentValue = person.Stats.Governance / modif.CurrentValue;
                }
            }
        }

        if (Seat != null) {
            // Visits every county of the seat's kingdom whose ruler differs from the seat's ruler.
            // The opposite culture modifier is removed before the matching one is added, in both
            // directions, so a culture change swaps the modifier type rather than leaving both.
            foreach (var city in Seat.kingdom.counties) {
                if (city.Ruler != Seat.Ruler) {
                    if (city.Ruler.PersonInCharge.CultureName == PersonInCharge.CultureName) {
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentCulture);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameCulture]);

                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.DifferentCulture);
                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.SameCulture]);
                    }
					else {
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameCulture);
                        SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentCulture]);

                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SameCulture);
                        SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][city.Ruler.UNIQUE_ID].AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DifferentCulture]);
                    }
                }
            }
        }
	}

    /// <summary>
    /// Starts with zero plot cooldowns, every freeze flag off and random laws. Random.Range(0, 3)
    /// yields 0, 1 or 2 for each SimSizeEnum setting, and Random.Range(0, 4) yields 0 to 3 for the
    /// succession rule. LoadData later overwrites these fields for a saved house.
    /// </summary>
    public SimRulingHouse() {
        GuildReputation = new GuildReputation();
        DayNextPlotToStealAllowed = 0;
        DayNextPlotToKidnapAllowed = 0;
        DayNextPlotToMurderAllowed = 0;
        DayNextPlotToRebel = 0;

        AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;
        AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;

        SetVassalTaxes((SimSizeEnum)UnityEngine.Random.Range(0, 3));
        SetCivilianTaxes((SimSizeEnum)UnityEngine.Random.Range(0, 3));
        SetVassalLevies((SimSizeEnum)UnityEngine.Random.Range(0, 3));
        SetPersonalLevies((SimSizeEnum)UnityEngine.Random.Range(0, 3));
        SetHouseSuccessionLaw((HouseSuccessionRules)UnityEngine.Random.Range(0, 4));
    }

    /// <summary>
    /// Field initializers run before the constructor body even though this one is declared below
    /// it, so the constructor's Set calls already find a LawsOfLand here.
    /// </summary>
    public LawsOfLand Laws = new LawsOfLand();
    /// <summary>
    /// Starts true; in the code shown it is only saved and loaded.
    /// </summary>
    public bool NonAggressionPactListDirty = true;

    /// <summary>
    /// Unsubscribes first so calling this twice does not attach each handler twice; removing a
    /// handler that was never added is a no-op for C# delegates.
    /// </summary>
    public void OnHouseBecomesActive() {
        OnHouseBecomesInactive();
        EventManager.Instance.OnVassalTaxesChanged += OnVassalTaxesChanged;
        EventManager.Instance.OnVassalLeviesChanged += OnVassalLeviesChanged;
        EventManager.Instance.OnHouseSuccessionLawChanged += OnHouseSuccessionLawChanged;

        EventManager.Instance.OnEndOfYear += OnEndOfYear;
        EventManager.Instance.OnEndOfMonth += OnEndOfMonth;
        EventManager.Instance.OnWorldEventSent += OnWorldEvent;
    }

    /// <summary>
    /// Detaches the same six handlers that OnHouseBecomesActive attaches.
    /// </summary>
    public void OnHouseBecomesInactive() {
        EventManager.Instance.OnVassalTaxesChanged -= OnVassalTaxesChanged;
        EventManager.Instance.OnVassalLeviesChanged -= OnVassalLeviesChanged;
		EventManager.Instance.OnHouseSuccessionLawChanged -= OnHouseSuccessionLawChanged;

        EventManager.Instance.OnEndOfYear -= OnEndOfYear;
        EventManager.Instance.OnEndOfMonth -= OnEndOfMonth;
        EventManager.Instance.OnWorldEventSent -= OnWorldEvent;
    }

    ~SimRulingHouse() {
        OnHouseBecomesInactive();
    }

    /// <summary>
    /// Data supplies the banner name that GetHouseFlagImage falls back on.
    /// </summary>
    public void SetData(SimHouseData d) {
        Data = d;
    }

	/// <summary>
	/// Every subscribed house receives each law change, but only a house whose faction Liege made
	/// the change reacts. It clears the three succession modifiers from its opinion of the liege
	/// and adds the one for the new rule: Appointed and Elective map to their own types, and both
	/// primogeniture rules map to Dynastic. Any other rule keeps the Appointed default. There is no
	/// house != this test, so the liege also updates its own HouseRep entry for itself.
	/// </summary>
	public void OnHouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house) {
		if (house.IsFactionLeader && Faction != null && Faction.Liege == house) {
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawAppointed);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawDynastic);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuccessionLawElective);

			var type = OpinionModifierEnum.SuccessionLawAppointed;
			switch (rules) {
				case HouseSuccessionRules.Appointed:
					type = OpinionModifierEnum.SuccessionLawAppointed;
					break;

				case HouseSuccessionRules.Elective:
					type = OpinionModifierEnum.SuccessionLawElective;
					break;

                case HouseSuccessionRules.Primogeniture:
                case HouseSuccessionRules.AbsolutePrimogeniture:
					type = OpinionModifierEnum.SuccessionLawDynastic;
					break;
			}

			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(type);
		}
	}

	/// <summary>
	/// Same pattern as the succession handler: a member of the liege's faction swaps its Low,
	/// Medium or High vassal tax modifier toward the liege, and any other size keeps the Low
	/// default. The extra house != this test keeps the liege from rating itself.
	/// </summary>
	public void OnVassalTaxesChanged(SimSizeEnum amount, SimRulingHouse house) {
		if (house.IsFactionLeader && Faction != null && Faction.Liege == house && house != this) {
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesLow);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesMedium);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalTaxesHigh);

			var type = OpinionModifierEnum.VassalTaxesLow;
			switch (amount) {
				case SimSizeEnum.Low:
					type = OpinionModifierEnum.VassalTaxesLow;
					break;

				case SimSizeEnum.Medium:
					type = OpinionModifierEnum.VassalTaxesMedium;
					break;

				case SimSizeEnum.High:
					type = OpinionModifierEnum.VassalTaxesHigh;
					break;
			}

			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(type);
		}
	}

	/// <summary>
	/// Mirrors the tax handler for levies but has no house != this test, so the liege also updates
	/// HouseRep[its id][its id], which must exist.
	/// </summary>
	public void OnVassalLeviesChanged(SimSizeEnum amount, SimRulingHouse house) {
		if (house.IsFactionLeader && Faction != null && Faction.Liege == house) {
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesLow);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesMedium);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.VassalLeviesHigh);

			var type = OpinionModifierEnum.VassalLeviesLow;
			switch (amount) {
				case SimSizeEnum.Low:
					type = OpinionModifierEnum.VassalLeviesLow;
					break;

				case SimSizeEnum.Medium:
					type = OpinionModifierEnum.VassalLeviesMedium;
					break;

				case SimSizeEnum.High:
					type = OpinionModifierEnum.VassalLeviesHigh;
					break;
			}

			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].AddOpinionMod(type);
		}
	}

	/// <summary>
	/// Adds the current Wealth resource of the seat and every holding, then buckets the total:
	/// under 1000 is Low, under 5000 is Medium, anything else High. For example, a seat with 800
	/// plus holdings with 300 gives 1100, which is Medium. Seat must be non-null.
	/// </summary>
	public WealthCategory GetWealthCategory() {
        var amount = Seat.CityResources.GetResource(ResourceId.Wealth).ResourceCur;
        for (var i = 0; i < Holdings.Count; i++) {
            amount += Holdings[i].CityResources.GetResource(ResourceId.Wealth).ResourceCur;
		}

        if (amount < 1000f) {
            return WealthCategory.Low;
        }

		if (amount < 5000f) {
			return WealthCategory.Medium;
		}

		return WealthCategory.High;
    }

    /// <summary>
    /// True when at least one of the four freeze flags is set; CheckForPlots uses it to block every
    /// plot type.
    /// </summary>
    public bool IsAnyAiLogicFrozen() {
        return AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] 
            || AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie]
            || AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked]
            || AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand];
    }

    /// <summary>
    /// Builds land claims on the ruler and then may check for war. A king claims across kingdoms, a
    /// house with a seat that is not king claims inside its own kingdom, and a house without a
    /// faction does nothing.
    /// </summary>
    public void UpdateLogic() {
        if (Faction == null) {
            return;
        }

        if (IsKing) {
            // Candidate kingdoms are the king's own plus every kingdom holding a city of this
            // faction whose capital the ruler does not already claim. The Contains test keeps each
            // kingdom in the list once.
            var kingdomsWeCanClaim = new List<Kingdom>();
            kingdomsWeCanClaim.Add(Seat.kingdom);
             foreach (var city in Faction.GetCitiesInFaction()) {
                if (Seat.kingdom.counties.Contains(city) == false 
                    && PersonInCharge.Claims.Find(sc => sc.ClaimedArea == city.kingdom.Capital) == null
                    && kingdomsWeCanClaim.Contains(city.kingdom) == false) {
                    kingdomsWeCanClaim.Add(city.kingdom);
                }
            }

            // Religious claims on neighbouring kingdoms. The threshold is a quarter of the
            // neighbour's counties by integer division: 10 counties need 2, and 3 counties need 0.
            // A threshold of 0 is met on the first county checked.
            for (var i = 0; i < Seat.kingdom.Neighbors.Count; i++) {
                var k = Seat.kingdom.Neighbors[i];
                var numCountiesNeededForClaim = k.counties.Count / 4;
                var numCountiesOfSameReligion = 0;
                // Applies only to neighbours this house does not lead, only while the ruler
                // enforces religion, and only when no religious claim on that kingdom's capital
                // exists yet.
                if (k.Liege != this && PersonInCharge.IsReligionEnforced 
                    && PersonInCharge.Claims.Find(cl => cl.ClaimType == ClaimToLandType.RELIGIOUS && cl.ClaimedArea == k.Capital) == null) {
                    for (var j = 0; j < k.counties.Count; j++) {
                        // A county counts when its major religion is the ruler's and the
                        // neighbour's liege follows a different religion and enforces it.
                        if (k.counties[j].MajorReligion.ReligionName == PersonInCharge.ReligionName
                            && k.Liege.PersonInCharge.ReligionName != PersonInCharge.ReligionName
                            && k.Liege.PersonInCharge.IsReligionEnforced) {
                            numCountiesOfSameReligion++;
                        }

                        // Once the count reaches the threshold, every county of that kingdom gets
                        // a RELIGIOUS claim, and break ends the county scan for that neighbour.
                        if (numCountiesOfSameReligion >= numCountiesNeededForClaim) {
                            foreach(var count in k.counties) {
                                Debug.LogWarning("RELIGIOUS CLAIM ON LAND BY " + Seat.CityNameDisplay);
                                var sc = new SimClaimToLand();
                                sc.ClaimedArea = count;
                                sc.PersonWithClaim = PersonInCharge.UniqueId;
                                sc.ClaimType = ClaimToLandType.RELIGIOUS;
                                PersonInCharge.Claims.Add(sc);                                
                            }
                            break;
                        }
                    }
                }
            }

			// In the king's own kingdom, a LAND_BELONGS_TO_KINGDOM claim goes on each county whose
			// ruler's faction is not led by this house. The county must not already be claimed,
			// matched by UniqueId, and its ruler must pass the domestic opinion check.
			foreach (var k in kingdomsWeCanClaim) {
                if (k == Seat.kingdom) {
                    foreach (var county in k.counties) {
                        if (county.Ruler.Faction.Liege != this
                            && PersonInCharge.Claims.Find(d => d.ClaimedArea.UniqueId == county.UniqueId) == null
                            && CheckDomesticRepAsTargetOfWar(county.Ruler)) {
                            Debug.LogWarning("Dejure claim to " + Seat.CityNameDisplay);
                            var sc = new SimClaimToLand();
                            sc.PersonWithClaim = PersonInCharge.UniqueId;
                            sc.ClaimedArea = county;
                            sc.ClaimType = ClaimToLandType.LAND_BELONGS_TO_KINGDOM;
                            PersonInCharge.Claims.Add(sc);
                        }
                    }
                } else {
                    // For any other candidate kingdom, counts the counties whose ruler's faction
                    // this house leads. Half is compared as a float, so 5 counties need 3. The
                    // claim goes on the capital only, and only if it is not yet claimed and its
                    // ruler passes the foreign opinion check.
                    var countiesInK = 0;
					foreach (var county in k.counties) {
                        if (county.Ruler.Faction.Liege == this) {
                            countiesInK++;
                        }
                    }

                    if (countiesInK >= (k.counties.Count * 0.5f)
                        && PersonInCharge.Claims.Find(c => c.ClaimedArea == k.Capital) == null
                        && CheckForeignRepAsTargetOfWar(k.Capital.Ruler)) {
						Debug.LogWarning("OWNING HALF TERRITORY OUTSIDE KINGDOM CLAIM ON LAND BY " + Seat.CityNameDisplay);
						var sc = new SimClaimToLand();
						sc.PersonWithClaim = PersonInCharge.UniqueId;
						sc.ClaimedArea = k.Capital;
						sc.ClaimType = ClaimToLandType.OWNING_HALF_TERRITORY_OUTSIDE_KINGDOM;
						PersonInCharge.Claims.Add(sc);
					}
				}
			}
        } else if (Seat != null) {
            // A house that is not king counts its seat plus the counties of its kingdom whose
            // ruler's faction it leads. At half or more, every county it does not lead gets one
            // OWNING_HALF_TERRITORY_IN_KINGDOM claim. For example, 6 counties need 3.
            var numRulings = 0;
			foreach (var county in Seat.kingdom.counties) {
				if (county == Seat || county.Ruler.Faction.Liege == this) {
					numRulings++;
				}
			}

            if (numRulings >= (Seat.kingdom.counties.Count * 0.5f)) {
				foreach (var city in Seat.kingdom.counties) {
					if (PersonInCharge.Claims.Find(cl => cl.ClaimType == ClaimToLandType.OWNING_HALF_TERRITORY_IN_KINGDOM && cl.ClaimedArea == city) == null
						&& city.Ruler.Faction.Liege != this) {
						Debug.LogWarning("OWNING HALF TERRITORY INSIDE KINGDOM CLAIM ON LAND BY " + Seat.CityNameDisplay);
						var sc = new SimClaimToLand();
						sc.ClaimedArea = city;
						sc.PersonWithClaim = PersonInCharge.UniqueId;
						sc.ClaimType = ClaimToLandType.OWNING_HALF_TERRITORY_IN_KINGDOM;
						PersonInCharge.Claims.Add(sc);
                    }
				}
			}
		}

        // The war check runs only while wars are enabled in ConsoleInitializer, the house has a
        // seat and the world is not in its prologue.
        if (ConsoleInitializer.AreWarsEnabled) {
            if (Seat != null && !WorldInfo.Instance.IsInPrologue()) {
                DoCheckForWars();
            }
        }
	}

    /// <summary>
    /// Groups the claims that can be pressed now by the id of the target's faction liege, then
    /// starts one war against the liege with the most claims. Claims that no longer fit the ruler's
    /// rank are dropped along the way.
    /// </summary>
    private void DoCheckForWars() {
        var hasClaimRepDict = new Dictionary<string /*house id*/, List<SimClaimToLand>>();

        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > NextDayAnyWarAllowed) {
            // The random step of 7 to 14 days is added to the old value, not to the current day. A
            // value far behind lets the check pass again on following days until it catches up,
            // for example from 0 when the current day is 100.
            NextDayAnyWarAllowed += UnityEngine.Random.Range(7, 15);

            // ReligionLocked is cleared here, set while any RELIGIOUS claim is examined, even one
            // that is then dropped, and cleared again at the end if no war starts.
            AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;
            // RemoveAt(i--) followed by continue keeps the index on the element that slid into the
            // removed slot.
            for (var i = 0; i < PersonInCharge.Claims.Count; i++) {
				var wars = PersonInCharge.Claims[i];
				switch (wars.ClaimType) {
                    // Dropped unless this house leads its faction. It is pressed only when the
                    // ruler is not Sickly, the global king-versus-king cooldown has passed and
                    // CanWeGoToWarWithHouse allows the target's ruler.
                    case ClaimToLandType.OWNING_HALF_TERRITORY_IN_KINGDOM:
                        if (!IsFactionLeader) {
                            PersonInCharge.Claims.RemoveAt(i--);
                            continue;
                        }

                        if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly)
                            && WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed
                            && CanWeGoToWarWithHouse(wars.ClaimedArea.Ruler)) {
							if (!hasClaimRepDict.ContainsKey(wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID)) {
								hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
							}

							hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(wars);
						}
                        
                        break;


                    // Kept only while this house is king, and pressed under the same three
                    // conditions as the claim type above.
                    case ClaimToLandType.LAND_BELONGS_TO_KINGDOM:
						if (!IsKing) {
							PersonInCharge.Claims.RemoveAt(i--);
							continue;
						}

						if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly)
							&& WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed
							&& CanWeGoToWarWithHouse(wars.ClaimedArea.Ruler)) {
							if (!hasClaimRepDict.ContainsKey(wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID)) {
								hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
							}

							hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(wars);
						}
						break;

                    // Claims on lands of the house's own faction are skipped but kept. The rest
                    // are gated by the global NextDayOfReligiousWarAllowed instead of the
                    // king-versus-king day.
                    case ClaimToLandType.RESOURCES:
						if (wars.ClaimedArea.Ruler.Faction == Faction) continue;
						if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly)
							&& WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed
							&& CanWeGoToWarWithHouse(wars.ClaimedArea.Ruler)) {
							if (!hasClaimRepDict.ContainsKey(wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID)) {
								hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
							}

							hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(wars);
						}

						break;

					// Dropped if the house is not king or the claim is more than 600 days (120 *
					// 5) past its InitialClaimDate. It is pressed only against a different kingdom
					// that neighbours the seat's kingdom, after the religious-war cooldown.
					case ClaimToLandType.RELIGIOUS:                        
                        AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = true;
                        if (!IsKing || (WorldInfo.Instance.CurrentDaySinceStartOfTime - wars.InitialClaimDate > 120 * 5)) {
                            PersonInCharge.Claims.RemoveAt(i--);
                            continue;
                        }

                        //they are our neighbor and we need to go in
                        if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly)
                            && WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed
                            && wars.ClaimedArea.kingdom != Seat.kingdom
                            && Seat.kingdom.Neighbors.Contains(wars.ClaimedArea.kingdom)
                            && CanWeGoToWarWithHouse(wars.ClaimedArea.Ruler)) {
							if (!hasClaimRepDict.ContainsKey(wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID)) {
								hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
							}

							hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(wars);
						}
						break;

					// Outside-kingdom and dynastic claims share one rule: king only, target a
					// different neighbouring kingdom, and the king-versus-king cooldown must have
					// passed.
					case ClaimToLandType.OWNING_HALF_TERRITORY_OUTSIDE_KINGDOM:
					case ClaimToLandType.DYNASTIC:
						if (!IsKing) {
							PersonInCharge.Claims.RemoveAt(i--);
                            continue;
						}

						if (!PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly)
							&& WorldInfo.Instance.CurrentDaySinceStartOfTime > SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed
							&& wars.ClaimedArea.kingdom != Seat.kingdom
							&& Seat.kingdom.Neighbors.Contains(wars.ClaimedArea.kingdom)
							&& CanWeGoToWarWithHouse(wars.ClaimedArea.Ruler)) {
							if (!hasClaimRepDict.ContainsKey(wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID)) {
								hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID] = new List<SimClaimToLand>();
							}

							hasClaimRepDict[wars.ClaimedArea.Ruler.Faction.Liege.UNIQUE_ID].Add(wars);
						}
						break;
				}
            }

            // Picks the liege id with the most claims. The strict greater-than keeps the first one
            // met during enumeration on a tie, and highest stays 0 when nothing could be pressed.
            var house = "";
            var highest = 0;
            foreach (var claims in hasClaimRepDict) {
                if (claims.Value.Count > highest) {
                    house = claims.Key;
                    highest = claims.Value.Count;
                }
            }

            if (highest > 0) {
                // The key is a faction liege's id, so the defender is that liege, looked up in
                // SimHouseDataManager.Houses.
                StartAWar(hasClaimRepDict[house], SimHouseDataManager.Instance.Houses[house]);
            }
            else {
				AiLogicFrozen[AiLogicFrozenEnum.ReligionLocked] = false;
			}
		}
	}    

    /// <summary>
    /// Coroutine that may start at most one plot of each type per run. When an Honorable ruler
    /// rolls 86 to 99, yield return null pauses for one step, and execution then continues with the
    /// checks below.
    /// </summary>
    public IEnumerator CheckForPlots() {
        if (PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Honorable) && UnityEngine.Random.Range(0, 100) > 85) {
            yield return null;
        }

        var treacherous = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);

        var plotTypes = new SimPlotCategory[] { SimPlotCategory.KIDNAP, SimPlotCategory.MURDER, SimPlotCategory.STEAL };
        // Nothing starts while this house is in a war or while any active plot has this house in
        // its instigator's or target's faction; that test runs once before the plot types are
        // tried.
        if (AreWeInAWar() == false && AreWeInvolvedInPlot() == false) {
            for (var j = 0; j < plotTypes.Length; j++) {
                var plotType = plotTypes[j];
                var plotData = DynamicDataManager.Instance.SimPlots[plotType];
                // A type may go ahead only while fewer than NumAllowedAtOnce plots of it are
                // active and its cooldown, traits and scheming allow it. The house's wealth
                // category must also be listed for the type, and no freeze flag may be set.
                var canGoForward = DynamicDataManager.Instance.ActivePlots[plotType].Count < plotData.NumAllowedAtOnce && CheckIfPlotTypeAllowed(plotType);
                if (canGoForward && plotData.RequiredWealthCategory.Contains(GetWealthCategory()) == false) {
                    canGoForward = false;
                }

                if (canGoForward && IsAnyAiLogicFrozen()) {
                    canGoForward = false;
                }

                if (canGoForward) {
                    var potentialTargets = new List<SimRulingHouse>();
                    // Collects the distinct rulers of cities within 1500 of the seat. The faction
                    // liege is put at the front, or added at the front if not nearby, so it is
                    // always tried first.
                    var cityDistanceObjs = Seat.GetNearbyCities(1500f, false);
                    for (var i = 0; i < cityDistanceObjs.Count; i++) {
                        if (potentialTargets.Contains(cityDistanceObjs[i].City.Ruler) == false) {
                            if (cityDistanceObjs[i].City.Ruler == Faction.Liege) {
                                potentialTargets.Insert(0, cityDistanceObjs[i].City.Ruler);
                            }
                            else {
                                potentialTargets.Add(cityDistanceObjs[i].City.Ruler);
                            }
                        }
                    }

                    if (potentialTargets.Contains(Faction.Liege) == false) {
                        potentialTargets.Insert(0, Faction.Liege);
                    }

                    // A Treacherous ruler raises the opinion threshold by 25; for example, a
                    // required opinion of -20 becomes 5, so any target at 5 or lower qualifies.
                    var backStabTargetMod = treacherous ? 25 : 0;

                    for (var i = 0; i < potentialTargets.Count; i++) {
                        var target = potentialTargets[i];
                        // Skips this house and targets whose kingdom is not visible; a target
                        // without a seat is only logged.
                        if (target != this && target.Seat != null && target.Seat.kingdom.IsVisible) {
                            Dictionary<string, SimHouseReputationData> toDict;
                            if (SimHouseDataManager.Instance.HouseRep.TryGetValue(UNIQUE_ID, out toDict)) {
                                // The first target whose opinion from this house is at or below
                                // the threshold gets the plot, and break moves on to the next plot
                                // type. The toDict indexer throws if the target has no entry.
                                if (toDict[target.UNIQUE_ID].Rep <= plotData.RequiredTargetOpinion + backStabTargetMod) {
                                    var plot = new SimPlot(this, target, plotType);
                                    DynamicDataManager.Instance.ActivePlots[plotType].Add(plot);
                                    break;
                                }
                            }
                            else {
                                Debug.LogError("Couldnt find house rep data for " + UNIQUE_ID);
                            }
                        }
                        else if (target != this && target.Seat == null) {
                            Debug.LogError("Somehow we found a nearby house without a seat but that shouldnt be possible?????????");
                        }
                    }
                }
            }
        }
		yield return null;
    }	

    /// <summary>
    /// False if either this ruler or the other faction's liege ruler has no spouse. Otherwise true
    /// when this ruler's spouse comes from that house, or from the same family house as the liege's
    /// spouse.
    /// </summary>
    public bool HasMarriageTies(SimRulingHouse house) {
        if (PersonInCharge.Spouse == null || house.Faction.Liege.PersonInCharge.Spouse == null) {
            return false;
        }

        return PersonInCharge.Spouse.Family.FamilyHouseId == house.UNIQUE_ID
                || PersonInCharge.Spouse.Family.FamilyHouseId == house.Faction.Liege.PersonInCharge.Spouse.Family.FamilyHouseId;
    }

    /// <summary>
    /// Runs the full check, including the military strength comparison.
    /// </summary>
    public bool CanWeGoToWarWithHouse(SimRulingHouse house) {
        return CanWeGoToWarWithHouse(house, true);
    }

    /// <summary>
    /// Refuses self and targets in kingdoms that are not visible. With doLevyCheck, this
    /// faction-wide strength must reach theirs times a trait modifier. The modifier is 1.15 for
    /// Content or Pacifist, 1.05 for Cautious or SelfPreserving, 0.8 for Rash or Militant, 0.7 for
    /// Ambitious or Greedy, and otherwise 0.9, checked in that order; Treacherous overrides all
    /// with 0.65. Against strength 100, a Content ruler needs 115 and a Treacherous one 65.
    /// </summary>
    public bool CanWeGoToWarWithHouse(SimRulingHouse house, bool doLevyCheck) {
        if (house == this || !house.Seat.kingdom.IsVisible) return false;

        var military = true;
        var treacherous = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);
        if (doLevyCheck) {
            var theirMilitaryCheck = house.GetMilitaryStrength();
            var ourMilitaryCheck = GetMilitaryStrength();

            var isAmbitious = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Ambitious)
                            || PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Greedy);
            var isRash = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Rash)
                        || PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant);

            var isCautious = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Cautious)
                            || PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving);

            var isContent = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Content)
                            || PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist);

            var militaryMod = 0.9f;
            if (isContent) { militaryMod = 1.15f; } 
            else if (isCautious) { militaryMod = 1.05f; } 
            else if (isRash) { militaryMod = 0.8f; } 
            else if (isAmbitious) { militaryMod = 0.7f; }

            if (treacherous) {
                militaryMod = 0.65f;
            }

            Debug.LogWarning("our military might check = " + ourMilitaryCheck + "  |  their military might check = " + (theirMilitaryCheck * militaryMod));
                
            military = ourMilitaryCheck >= (theirMilitaryCheck * militaryMod);
        }

        // Even with enough strength, marriage ties block war, and so does failing both the foreign
        // and the domestic opinion checks.
        if (!military || HasMarriageTies(house) || (!CheckForeignRepAsTargetOfWar(house) && !CheckDomesticRepAsTargetOfWar(house))) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies only to a house in another faction. This house's opinion of both that house and its
    /// liege must be at or below the foreign-war opinion setting, raised by 25 for a Treacherous
    /// ruler.
    /// </summary>
    private bool CheckForeignRepAsTargetOfWar(SimRulingHouse house) {
        var backstabOpinion = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous) ? 25 : 0;
        return Faction != house.Faction
            && SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].Rep <= RealmSimManager.Instance.Variables.Data.OpinionOfTargetForForeignWar + backstabOpinion
            && SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.Faction.Liege.UNIQUE_ID].Rep <= RealmSimManager.Instance.Variables.Data.OpinionOfTargetForForeignWar + backstabOpinion;
    }

    /// <summary>
    /// Applies only to a house in the same faction, whose opinion must be at or below the
    /// domestic-war setting, raised by 25 for a Treacherous ruler.
    /// </summary>
    private bool CheckDomesticRepAsTargetOfWar(SimRulingHouse house) {
        var backstabOpinion = PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous) ? 25 : 0;
        return Faction == house.Faction && SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][house.UNIQUE_ID].Rep <= RealmSimManager.Instance.Variables.Data.OpinionOfTargetForDomesticWar + backstabOpinion;
	}

    /// <summary>
    /// Each month the ruler runs its own simulation step.
    /// </summary>
    public void OnEndOfMonth() {
        PersonInCharge.RunSimLogic();
    }

    /// <summary>
    /// Handles the ruler's death. The outgoing ruler is stored and may gain children generated
    /// after the fact. Every held city gets a Succession regional event. The successor is then
    /// picked by the succession law, either from the family or, for appointed or elective law,
    /// possibly from a new house or a stranger.
    /// </summary>
    private void DetermineNewLeader(RulerPerson personWhoDied, CauseOfDeath causeOfDeath) {
        PreviousRulers.Add(PersonInCharge);

        var ageOfPrevRuler = WorldInfo.Instance.GetCurrentAgeFromBirthday(PersonInCharge.Birthday);

        var chanceMod = 1f;
        var numChildrenToPotentiallyGenerate = 0;
        // Ages below 16 set an impossible chance and generate no children. 16 to 17 allow 1 child,
        // 18 to 20 allow 2, 22 to 24 allow 3 and 26 to 39 allow 6; every other age, including 21,
        // 25 and 40 or more, allows 8.
        if (ageOfPrevRuler < 16) {
            chanceMod = -10000;
        } else if (ageOfPrevRuler >= 16 && ageOfPrevRuler < 18) {
            numChildrenToPotentiallyGenerate = 1;
        } else if (ageOfPrevRuler >= 18 && ageOfPrevRuler < 21) {
            numChildrenToPotentiallyGenerate = 2;
        } else if (ageOfPrevRuler >= 22 && ageOfPrevRuler < 25) 
        {
            numChildrenToPotentiallyGenerate = 3;
        } else if (ageOfPrevRuler >= 26 && ageOfPrevRuler < 40) {
            numChildrenToPotentiallyGenerate = 6;
        } else {
            numChildrenToPotentiallyGenerate = 8;
        }

        if (PersonInCharge.Spouse != null) {
            for (var i = 0; i < numChildrenToPotentiallyGenerate; i++) {
                // Random 0 to 99 must be at most 30 plus chanceMod. The first child has a 32 in
                // 100 chance, and each success lowers it by 10 to 22, 12 and then 2 in 100. After
                // four successes the threshold is below 0, so at most four children are made.
                if (UnityEngine.Random.Range(0, 100) <= 30 + chanceMod) {
                    chanceMod -= 10;
                    var sex = UnityEngine.Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
                    // Each child takes the deceased's last name and both parents' ids and is 16 to
                    // 29 years younger than the ruler.
                    var child = PopulationManager.Instance.CreateNewMemberOfHouse(
                        this,
                        sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName(),
                        personWhoDied.LastName, sex, PersonInCharge.UniqueId, PersonInCharge.Spouse.UniqueId,
                        ageOfPrevRuler - UnityEngine.Random.Range(16, 30));
                    PersonInCharge.ChildrenIds.Add(child.UniqueId);
                }
            }
        }

        foreach (var city in GetCities()) {
			WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Succession, city);
        }


		switch (Laws.SuccessionLaw) {
			case HouseSuccessionRules.AbsolutePrimogeniture:
			// The first child in ChildrenIds order that is male, or any child under absolute
			// primogeniture, becomes ruler and the method returns.
			case HouseSuccessionRules.Primogeniture: {
				RulerPerson firstEligibleChild = null;
				var prevRuler = PersonInCharge.PreviousRuler == ShortGuid.Empty ? null : PopulationManager.Instance.GetPerson(PersonInCharge.PreviousRuler.Value) as RulerPerson;
                for (var i = 0; i < PersonInCharge.ChildrenIds.Count; i++) {
					var p = PopulationManager.Instance.GetPerson(PersonInCharge.ChildrenIds[i].Value) as RulerPerson;
					if (p.Sex == SexEnum.MALE || Laws.SuccessionLaw == HouseSuccessionRules.AbsolutePrimogeniture) {
						firstEligibleChild = p;
						break;
					}
				}

				if (firstEligibleChild != null) {
					PersonInCharge.NextRuler = firstEligibleChild.UniqueId;
					firstEligibleChild.PreviousRuler = PersonInCharge.UniqueId;
					firstEligibleChild.RelationToPreviousRuler = firstEligibleChild.Sex == SexEnum.MALE ? PersonRelation.SON : PersonRelation.DAUGHTER;
					SetPersonInCharge(firstEligibleChild);
					return;
				}

				// Falls back to siblings: the previous ruler's children other than the deceased.
				// It makes as many random picks as there are siblings, with repeats possible, and
				// takes the first eligible one.
				if (PersonInCharge.PreviousRuler != ShortGuid.Empty && prevRuler.ChildrenIds.Count > 1) {
					var siblingIds = prevRuler.ChildrenIds.ToList();
					siblingIds.Remove(PersonInCharge.UniqueId);
					for (var i = 0; i < siblingIds.Count; i++) {
						var p = PopulationManager.Instance.GetPerson(siblingIds[UnityEngine.Random.Range(0, siblingIds.Count)].Value) as RulerPerson;
						if (p.Sex == SexEnum.MALE || Laws.SuccessionLaw == HouseSuccessionRules.AbsolutePrimogeniture) {
							firstEligibleChild = p;
							break;
						}
					}

					if (firstEligibleChild != null) {
						PersonInCharge.NextRuler = firstEligibleChild.UniqueId;
						firstEligibleChild.PreviousRuler = PersonInCharge.UniqueId;
						firstEligibleChild.RelationToPreviousRuler = firstEligibleChild.Sex == SexEnum.MALE ? PersonRelation.BROTHER : PersonRelation.SISTER;
						SetPersonInCharge(firstEligibleChild);
						EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerForHouse, this, firstEligibleChild);
						return;
					}
				}

				// Next come cousins: every child of every child of the previous ruler. The first
				// eligible one becomes ruler.
				if (PersonInCharge.PreviousRuler != ShortGuid.Empty && prevRuler != null && prevRuler.ChildrenIds.Count > 1) {
					var siblingIds = prevRuler.ChildrenIds;
					var cousins = new List<RulerPerson>();
                    for (var i = 0; i < siblingIds.Count; i++) {
						var p = PopulationManager.Instance.GetPerson(siblingIds[i].Value) as RulerPerson;
                        for (var j = 0; j < p.ChildrenIds.Count; j++) {
							var p2 = PopulationManager.Instance.GetPerson(p.ChildrenIds[j].Value) as RulerPerson;
							cousins.Add(p2);
						}
					}

					if (cousins.Count > 0) {
                        for (var i = 0; i < cousins.Count; i++) {
							if (cousins[i].Sex == SexEnum.MALE || Laws.SuccessionLaw == HouseSuccessionRules.AbsolutePrimogeniture) {
								firstEligibleChild = cousins[i];
								PersonInCharge.NextRuler = firstEligibleChild.UniqueId;
								firstEligibleChild.PreviousRuler = PersonInCharge.UniqueId;
								firstEligibleChild.RelationToPreviousRuler = PersonRelation.COUSIN;
								SetPersonInCharge(firstEligibleChild);
								EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerForHouse, this, firstEligibleChild);
								break;
							}
						}

						// On a roll of 0 to 90 out of 0 to 99, a random cousin becomes a parent.
						// An unmarried one first gets a generated wife 4 years younger to 5 years
						// older than the deceased. Their new child is 6 to 30 years older than the
						// deceased, and at least 16.
						if (UnityEngine.Random.Range(0, 100) <= 90) {
							var parent = cousins[UnityEngine.Random.Range(0, cousins.Count)];
							if (parent.Spouse == null) {
								parent.SetSpouse(PopulationManager.Instance.CreateNewMemberOfHouse(this, IronOathNameGenerator.Instance.GetHumanFemaleFirstName(), parent.LastName, SexEnum.FEMALE, ShortGuid.Empty, ShortGuid.Empty, ageOfPrevRuler - UnityEngine.Random.Range(-5, 5)).UniqueId);
							}

							var sex = UnityEngine.Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
							firstEligibleChild = PopulationManager.Instance.CreateNewMemberOfHouse(
								this,
								sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName(),
								parent.LastName, sex, parent.UniqueId, parent.Spouse.UniqueId,
								Mathf.Max(16, ageOfPrevRuler - UnityEngine.Random.Range(-30, -5)));

							PersonInCharge.NextRuler = firstEligibleChild.UniqueId;
							firstEligibleChild.PreviousRuler = PersonInCharge.UniqueId;
							firstEligibleChild.RelationToPreviousRuler = firstEligibleChild.Sex == SexEnum.MALE ? PersonRelation.NEWPHEW : PersonRelation.NIECE;
							SetPersonInCharge(firstEligibleChild);
							EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerForHouse, this, firstEligibleChild);
						}
					}
				}
			}
				break;

			// Looks up the previous ruler and that ruler's predecessor through the PreviousRuler
			// links. It then rolls against configured chances for a child, a sibling, an aunt or
			// uncle, a cousin, and a generated nephew or niece. The checks run in that order, and
			// each roll takes 0 to 99 at or below its setting.
			case HouseSuccessionRules.Appointed:
			case HouseSuccessionRules.Elective: {
				var origPerson = PersonInCharge;
				var prevRulerId = PersonInCharge.PreviousRuler.Value;
				RulerPerson prevRuler = null;
				RulerPerson grandParentRuler = null;
				if (prevRulerId != ShortGuid.Empty.Value) {
					prevRuler = PopulationManager.Instance.GetPerson(PersonInCharge.PreviousRuler.Value) as RulerPerson;
					if (prevRuler != null && prevRuler.PreviousRuler.Value != ShortGuid.Empty.Value) {
						grandParentRuler = PopulationManager.Instance.GetPerson(prevRuler.PreviousRuler.Value) as RulerPerson;
					}
				}

                if (PersonInCharge.ChildrenIds.Count > 0 && UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChooseKidsChance) {
                    var child = PopulationManager.Instance.GetPerson(PersonInCharge.ChildrenIds[UnityEngine.Random.Range(0, PersonInCharge.ChildrenIds.Count)].Value) as RulerPerson;
                    PersonInCharge.NextRuler = child.UniqueId;
                    child.PreviousRuler = PersonInCharge.UniqueId;
                    child.RelationToPreviousRuler = child.Sex == SexEnum.MALE ? PersonRelation.SON : PersonRelation.DAUGHTER;
                    SetPersonInCharge(child);
					EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, child);
				}
				else if (UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceBrotherSisterTakeOver && PersonInCharge.PreviousRuler != ShortGuid.Empty && prevRuler.ChildrenIds.Count > 1) {
					var sibblingIds = prevRuler.ChildrenIds;
					sibblingIds.Remove(PersonInCharge.UniqueId);
					var sibbling = PopulationManager.Instance.GetPerson(sibblingIds[UnityEngine.Random.Range(0, sibblingIds.Count)].Value) as RulerPerson;
					PersonInCharge.NextRuler = sibbling.UniqueId;
					sibbling.PreviousRuler = PersonInCharge.UniqueId;
					sibbling.RelationToPreviousRuler = sibbling.Sex == SexEnum.MALE ? PersonRelation.BROTHER : PersonRelation.SISTER;
					SetPersonInCharge(sibbling);
					EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, sibbling);
				}
				else if (grandParentRuler != null && grandParentRuler.ChildrenIds.Count > 1) {
					if (UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceAuntUncleTakeOver) {
						var sibblingIds = grandParentRuler.ChildrenIds;
						sibblingIds.Remove(PersonInCharge.PreviousRuler);
						var sibbling = PopulationManager.Instance.GetPerson(sibblingIds[UnityEngine.Random.Range(0, sibblingIds.Count)].Value) as RulerPerson;
						PersonInCharge.NextRuler = sibbling.UniqueId;
						sibbling.PreviousRuler = PersonInCharge.UniqueId;
						sibbling.RelationToPreviousRuler = sibbling.Sex == SexEnum.MALE ? PersonRelation.UNCLE : PersonRelation.AUNT;
						SetPersonInCharge(sibbling);
						EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, sibbling);
					}
					else {
						var sibblingIds = grandParentRuler.ChildrenIds;
						var cousins = new List<RulerPerson>();
                        for (var i = 0; i < sibblingIds.Count; i++) {
							var p = PopulationManager.Instance.GetPerson(sibblingIds[i].Value) as RulerPerson;
							for (var j = 0; j < p.ChildrenIds.Count; j++) {
								var p2 = PopulationManager.Instance.GetPerson(p.ChildrenIds[j].Value) as RulerPerson;
								cousins.Add(p2);
							}
						}

						if (cousins.Count > 0) {
							if (UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceCousinTakeOver) {
								var cousin = cousins[UnityEngine.Random.Range(0, cousins.Count)];
								PersonInCharge.NextRuler = cousin.UniqueId;
								cousin.PreviousRuler = PersonInCharge.UniqueId;
								cousin.RelationToPreviousRuler = PersonRelation.COUSIN;
								SetPersonInCharge(cousin);
								EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, cousin);
							}
							else if (UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceNephewNieceTakeOver &&
								UnityEngine.Random.Range(0, 100) <= 90) {
								var parent = cousins[UnityEngine.Random.Range(0, cousins.Count)];
								if (parent.Spouse == null) {
									parent.SetSpouse(PopulationManager.Instance.CreateNewMemberOfHouse(this, IronOathNameGenerator.Instance.GetHumanFemaleFirstName(), parent.LastName, SexEnum.FEMALE, ShortGuid.Empty, ShortGuid.Empty, ageOfPrevRuler - UnityEngine.Random.Range(-5, 5)).UniqueId);
								}

								var sex = UnityEngine.Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
								var child = PopulationManager.Instance.CreateNewMemberOfHouse(
									this,
									sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName(),
									parent.LastName, sex, parent.UniqueId, parent.Spouse.UniqueId,
									Mathf.Max(16, ageOfPrevRuler - UnityEngine.Random.Range(-30, -5)));

								PersonInCharge.NextRuler = child.UniqueId;
								child.PreviousRuler = PersonInCharge.UniqueId;
								child.RelationToPreviousRuler = child.Sex == SexEnum.MALE ? PersonRelation.NEWPHEW : PersonRelation.NIECE;
								SetPersonInCharge(child);
								EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, child);
							}
						}
					}
				}

                // If no relative took over, PersonInCharge is still the deceased ruler. Two rolls
                // decide on a council takeover: one counts only with holdings, and one applies
                // regardless. Otherwise a generated distant relative takes over.
                if (origPerson == PersonInCharge) {
                    if ((UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceCouncilMemberTakeOver && Holdings.Count > 0) 
                        || UnityEngine.Random.Range(0, 100) <= RealmSimManager.Instance.Variables.Data.AppointedChanceCouncilMemberTakeOverIfNoHoldings) {
                        // With holdings, a random holding becomes this house's seat and leaves the
                        // holdings. SetNewHouseAsActive then builds a new house for the old seat,
                        // which replaces this house as faction liege or joins the faction as a
                        // vassal.
                        var oldSeat = Seat;
                        if (Holdings.Count > 0) {
                            var index = UnityEngine.Random.Range(0, Holdings.Count);
                            Seat = Holdings[index];
                            _Holdings.RemoveAt(index);
						}

                        var newHouse = SimHouseDataManager.Instance.SetNewHouseAsActive(oldSeat, ReasonForNewHouse.NewRulerAppointedFromDifferentHouse, Faction);
						if (Faction.Liege == this) {
                            Faction.Liege = newHouse;
							Faction.RemoveVassal(newHouse);
						} else {
                            Faction.AddVassal(newHouse);
                        }

                        // A house left with no seat is removed from the faction's vassals and
                        // succession stops here.
                        if (Seat == null) {
                            Faction.RemoveVassal(this);
                            return;
                        }

						// The new ruler is created as a member of the new house with a fresh last
						// name, aged 30 to 64. They are installed through this house's
						// SetPersonInCharge with a random council relation, and the event names
						// the old seat.
						var sex = UnityEngine.Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
						var p = PopulationManager.Instance.CreateNewMemberOfHouse(
							newHouse,
							sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName(),
							IronOathNameGenerator.Instance.GetHumanLastName(), sex, ShortGuid.Empty, ShortGuid.Empty,
							Mathf.Max(16, 30 + UnityEngine.Random.Range(0, 35)));

						PersonInCharge.NextRuler = p.UniqueId;
						p.PreviousRuler = PersonInCharge.UniqueId;
						var relationEnums = new PersonRelation[] { PersonRelation.COUNCIL_COIN, PersonRelation.COUNCIL_HAND, PersonRelation.COUNCIL_INTRIGUE, PersonRelation.COUNCIL_RELIGION };
						p.RelationToPreviousRuler = relationEnums[UnityEngine.Random.Range(0, relationEnums.Length)];
						SetPersonInCharge(p);
						EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedNotRelative, oldSeat, p);
					} else {
                        // Fallback successor: a generated person with a new last name, aged 30 to
                        // 64, labelled a second cousin, third cousin or distant relative.
                        var sex = UnityEngine.Random.Range(0, 100) >= 50 ? SexEnum.MALE : SexEnum.FEMALE;
                        var p = PopulationManager.Instance.CreateNewMemberOfHouse(
                            this,
                            sex == SexEnum.MALE ? IronOathNameGenerator.Instance.GetHumanMaleFirstName() : IronOathNameGenerator.Instance.GetHumanFemaleFirstName(),
                            IronOathNameGenerator.Instance.GetHumanLastName(), sex, ShortGuid.Empty, ShortGuid.Empty,
                            Mathf.Max(16, 30 + UnityEngine.Random.Range(0, 35)));

                        PersonInCharge.NextRuler = p.UniqueId;
                        p.PreviousRuler = PersonInCharge.UniqueId;
                        var relationEnums = new PersonRelation[] { PersonRelation.SECOND_COUSIN, PersonRelation.THIRD_COUSIN, PersonRelation.DISTANT_RELATIVE };
                        p.RelationToPreviousRuler = relationEnums[UnityEngine.Random.Range(0, relationEnums.Length)];
                        SetPersonInCharge(p);
                        EventManager.Instance.TriggerWorldEventSent(WorldEvent.NewRulerAppointedRelative, this, p);
                    }
                }
			}
				break;
		}
	}
	/// <summary>
	/// For HouseRulerDied, param0 is the dead ruler and param1 the cause. Succession runs only when
	/// the dead person is this house's ruler and the house still has a seat.
	/// </summary>
	public void OnWorldEvent(WorldEvent e, object param0, object param1) {
		switch(e) {
			case WorldEvent.HouseRulerDied:
				RulerPerson perishedRuler = param0 as RulerPerson;
				CauseOfDeath causeOfDeath = (CauseOfDeath)param1;
				if (perishedRuler == PersonInCharge && Seat != null) {
					DetermineNewLeader(perishedRuler, causeOfDeath);
				}
				break;
		}
	}

	/// <summary>
	/// Clears the embargo and suspicion modifiers on this house's opinion of its liege. A vassal
	/// then records peace or war toward the liege and may turn slightly suspicious. Last, the war
	/// flag is recomputed for the next year.
	/// </summary>
	public void OnEndOfYear() {
		if (Faction != null) {
			var militaryStrength = GetMilitaryStrength();
			
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.EmbargoRuiningMyTrade);
			SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID].RemoveOpinionsByType(OpinionModifierEnum.SuspiciousOpinion);

            // A vassal with no war last year gains KingdomAtPeace unless it already has
            // KingdomAtWar. In that case a negative yearly change on that modifier is flipped to
            // positive, so the penalty starts to recover.
            if (!HaveWeBeenToWarThisYear && !IsFactionLeader) {
                var modifs = SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID];
                if (modifs.HasOpinion(OpinionModifierEnum.KingdomAtWar) == false) {
                    modifs.AddOpinionMod(OpinionModifierEnum.KingdomAtPeace, true, true);
                }
                else {
                    var type = modifs.GetOpinionIfExists(OpinionModifierEnum.KingdomAtWar);
                    if (type.Count > 1) {
                        Debug.LogError("We should never have more than 1 of these");
                    }

                    if (type[0].YearlyChange < 0) {
                        type[0].YearlyChange *= -1;
                    }
                }
            }

            if (!IsFactionLeader) {
				// A vassal that was at war replaces KingdomAtPeace with KingdomAtWar.
				if (HaveWeBeenToWarThisYear) {
					var modifs = SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID];
					modifs.RemoveOpinionsByType(OpinionModifierEnum.KingdomAtPeace);
					modifs.AddOpinionMod(OpinionModifierEnum.KingdomAtWar, true, true);
				}

                // A roll of 0 to 10 out of 0 to 99, 11 in 100, adds a SuspiciousOpinion of the
                // liege; the next year end removes it again.
                if (UnityEngine.Random.Range(0, 100) <= 10) {
                    Debug.Log(HouseNameDisplay + " is midly suspicious of " + Faction.Liege.HouseNameDisplay);
                    SimHouseDataManager.Instance.HouseRep[UNIQUE_ID][Faction.Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.SuspiciousOpinion);
                }
            }
        }

        HaveWeBeenToWarThisYear = RealmSimManager.Instance.GetIsInActiveWar(this);
	}

    /// <summary>
    /// Passing null promotes the first holding to seat and removes it from the holdings; with no
    /// holdings Seat stays null.
    /// </summary>
    public void SetSeat(CityDetails city) {
        Seat = city;

        if (Seat == null && Holdings.Count > 0) {
            Seat = Holdings[0];
            RemoveHolding(Seat);
        }
    }

	/// <summary>
	/// The seat comes first, then the holdings. Without a seat the list is empty even if holdings
	/// exist.
	/// </summary>
	public List<CityDetails> GetCities() {
		var ret = new List<CityDetails>();
		if (Seat != null) {
			ret.Add(Seat);
			for (var i = 0; i < Holdings.Count; i++) {
				ret.Add(Holdings[i]);
			}
		}

		return ret;
	}

    public float GetMilitaryStrength() {
        return GetMilitaryStrength(true);
    }

    /// <summary>
    /// Collects units from every city of the faction. Cities of this house or the liege give full
    /// units. Other cities give a share set by their ruler's opinion of the liege: above 50 gives
    /// 0.75, above 0 gives 0.5, above -20 gives 0.35, above -50 gives 0.25, and anything lower
    /// gives none. An opinion of 10, for example, gives half.
    /// </summary>
    public List<MilitaryUnit> GetTroopsForWar() {
		var ret = new List<MilitaryUnit>();
		foreach (var city in Faction.GetCitiesInFaction()) {
			if (city.Ruler == this || Faction.Liege == city.Ruler) {
				ret.AddRange(city.GetMilitaryUnits(1f));
			} else {
				var rep = SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Faction.Liege.UNIQUE_ID].Rep;
				var mod = 1f;
				if (rep > 50f) {
					mod = 0.75f;
				} else if (rep > 0f) {
					mod = 0.5f;
				} else if (rep > -20f) {
					mod = 0.35f;
				} else if (rep > -50f) {
					mod = 0.25f;
				} else {
					mod = 0.0f;
				}

				if (mod > 0f) {
					ret.AddRange(city.GetMilitaryUnits(mod));
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// With includeFaction, sums faction city strength with the same opinion tiers as
	/// GetTroopsForWar, which needs a non-null Faction. Without it, only the seat and holdings
	/// count. A house without a seat returns 0.
	/// </summary>
	public float GetMilitaryStrength(bool includeFaction) {
		var mil = 0f;
		if (Seat != null) {
			if (includeFaction) {
				foreach (var city in Faction.GetCitiesInFaction()) {
					if (city.Ruler == this || Faction.Liege == city.Ruler) {
						mil += city.GetMilitaryStrength();
					} else {
						var rep = SimHouseDataManager.Instance.HouseRep[city.Ruler.UNIQUE_ID][Faction.Liege.UNIQUE_ID].Rep;
						if (rep > 50f) {
							mil += city.GetMilitaryStrength() * 0.75f;
						} else if (rep > 0f) {
							mil += city.GetMilitaryStrength() * 0.5f;
						} else if (rep > -20f) {
							mil += city.GetMilitaryStrength() * 0.35f;
						} else if (rep > -50f) {
							mil += city.GetMilitaryStrength() * 0.25f;
                        }
					}
				}
			} else {
				mil = Seat.GetMilitaryStrength();
                if (Holdings.Count > 0) {
                    mil += Holdings.Sum(h => { return h.GetMilitaryStrength(); });
                }
			}
		}

		return mil;
	}

	/// <summary>
	/// Returns a fresh object whose stats are built from this house's id.
	/// </summary>
	public NextPersonToMarryOff GetNextToMarry() {
		var ret = new NextPersonToMarryOff();
		ret.Stats = new RulerPersonStats(UNIQUE_ID);
		return ret;
	}

    /// <summary>
    /// Splits the loss evenly over the seat and holdings; 30 lost over 3 cities removes 10 from
    /// each. Returns true once faction-wide strength falls below the fixed 10 from
    /// PercentToStopSendingTroopsToBattle.
    /// </summary>
    public bool ReduceMilitary(float amountLost) {
		var cities = GetCities();
		for (var i = 0; i < cities.Count; i++) {
			cities[i].CityResources.GetResource(ResourceId.Military).RemoveResource(amountLost / (float)cities.Count);
		}

        return GetMilitaryStrength() < PercentToStopSendingTroopsToBattle();
    }

    public float PercentToStopSendingTroopsToBattle() {
        return 10f;
    }

    public bool CheckIfPlotTypeAllowed(SimPlotCategory category) {
        return CheckIfPlotTypeAllowed(category, true);
    }

    /// <summary>
    /// Picks the cooldown day for the category; any category without a case keeps 0. The ruler must
    /// have none of the disqualifying traits and the day must have been reached. When
    /// requireScheming is set, the ruler's Scheming must also reach the required value.
    /// </summary>
    public bool CheckIfPlotTypeAllowed(SimPlotCategory category, bool requireScheming) {
        var data = DynamicDataManager.Instance.SimPlots[category];
        var time = 0;
        switch (category) {
            case SimPlotCategory.STEAL:
                time = DayNextPlotToStealAllowed;
                break;

            case SimPlotCategory.KIDNAP:
                time = DayNextPlotToKidnapAllowed;
                break;

            case SimPlotCategory.MURDER:
                time = DayNextPlotToMurderAllowed;
                break;

            case SimPlotCategory.REBELLION_TO_DEPOSE:
                time = DayNextPlotToRebel;
                break;
        }

        if (requireScheming) {
            return !CheckIfRulerHasTraits(data.DisqualifyingTraits)
                && PersonInCharge.Stats.Scheming >= data.RequiredSchemingValue 
                && WorldInfo.Instance.CurrentDaySinceStartOfTime >= time;
        } else {
            return !CheckIfRulerHasTraits(data.DisqualifyingTraits) 
                && WorldInfo.Instance.CurrentDaySinceStartOfTime >= time;
        }
    }

    /// <summary>
    /// True if any active war lists this house on either side.
    /// </summary>
    public bool AreWeInAWar() {
        return RealmSimManager.Instance.ActiveWars.Find(a => a.BothSides().Contains(this)) != null;
    }

    /// <summary>
    /// True if this house belongs to the faction of the instigator or of the target of any active
    /// plot.
    /// </summary>
    public bool AreWeInvolvedInPlot() {
		foreach (var p in DynamicDataManager.Instance.ActivePlots) {
            foreach (var v in p.Value) {
                if (v.Instigator.Faction.AllHouses.Contains(this) || v.Target.Faction.AllHouses.Contains(this)) {
                    return true;
                }
            }
		}

        return false;
	}

    public bool CheckIfRulerHasTraits(List<RulerTraitsEnum> traits) {
        for (var i = 0; i < traits.Count; i++) {
            if (PersonInCharge.Stats.Traits.ContainsKey(traits[i])) {
                return true;
			}
		}

        return false;
    }

	/// <summary>
	/// Compares the lieges of both factions on opposite sides of each active war, so a war between
	/// the lieges counts for every house under them. Returns null if either faction is null or no
	/// such war exists.
	/// </summary>
	public WarObject GetAreWeAtWarWithHouse(SimRulingHouse house) {
		if (house.Faction != null && Faction != null) {
			var campaign = house.Faction.Liege;
			var thisKing = Faction.Liege;
			for (var i = 0; i < RealmSimManager.Instance.ActiveWars.Count; i++) {
				if (RealmSimManager.Instance.ActiveWars[i].AttackerSide.Contains(campaign)
					&& RealmSimManager.Instance.ActiveWars[i].DefenderSide.Contains(thisKing)) {
					return RealmSimManager.Instance.ActiveWars[i];
				} else if (RealmSimManager.Instance.ActiveWars[i].DefenderSide.Contains(campaign)
					&& RealmSimManager.Instance.ActiveWars[i].AttackerSide.Contains(thisKing)) {
					return RealmSimManager.Instance.ActiveWars[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Refuses to start if any house in this faction, or in the faction ruling the first claim's
	/// area, has HouseCannotBecomeInvolvedInWar set; claims must hold at least one entry. Otherwise
	/// it creates the war, turns off AutoSim and sets the personal and per-type cooldowns. It also
	/// removes the pressed claims from their owners and stamps both factions with today's date.
	/// </summary>
	public void StartAWar(List<SimClaimToLand> claims, SimRulingHouse defender) {
		var house = false;
		foreach (var h in Faction.AllHouses) {
			if (h.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar]) {
				house = true;
				break;
			}
		}

		foreach (var h in claims[0].ClaimedArea.Ruler.Faction.AllHouses) {
			if (h.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar]) {
				house = true;
				break;
			}
		}

        if (!house) {
			NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.WorldEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, HouseNameDisplay + " is preparing to press a claim."));
			var war = new WarObject(this, defender, claims);
			RealmSimManager.Instance.ActiveWars.Add(war);
			RealmSimManager.Instance.AutoSim = false;
			// Each cooldown is its configured value multiplied by 120 and added to the current
			// day; for example, 2 at day 500 gives 740.
			NextDayAnyWarAllowed = (WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.PersonalWarCooldownInYears * 120));
			if (war.TypeOfWar == WarType.Land) {
				SimHouseDataManager.Instance.NextDayOfKingVsKingWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.KingVsKingWarCooldownInYears * 120);
			} else if (war.TypeOfWar == WarType.Economic) {
				SimHouseDataManager.Instance.NextDayOfEconomicWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.EconomicWarCooldownInYears * 120);
			} else if (war.TypeOfWar == WarType.Religious) {
				SimHouseDataManager.Instance.NextDayOfReligiousWarAllowed = WorldInfo.Instance.CurrentDaySinceStartOfTime + (RealmSimManager.Instance.Variables.Data.ReligiousWarCooldownInYears * 120);
			}

            for (var i = 0; i < claims.Count; i++) {
				(PopulationManager.Instance.GetPerson(claims[i].PersonWithClaim.Value) as RulerPerson).Claims.Remove(claims[i]);
			}

			foreach (var h in Faction.AllHouses) {
				h.LastDayWeWentToWar = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			}

			foreach (var h in defender.Faction.AllHouses) {
				h.LastDayWeWentToWar = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			}
		}else {
            Debug.Log(HouseNameDisplay + " is trying to press a claim but couldn't");
        }
	}

	/// <summary>
	/// The law setters pass this house to Laws along with the new value.
	/// </summary>
	public void SetVassalTaxes(SimSizeEnum taxes) {
		Laws.SetVassalTaxes(taxes, this);
	}

	public void SetCivilianTaxes(SimSizeEnum taxes) {
		Laws.SetCivilianTaxes(taxes, this);
	}

	public void SetVassalLevies(SimSizeEnum levies) {
		Laws.SetVassalLevies(levies, this);
	}

	public void SetPersonalLevies(SimSizeEnum levies) {
		Laws.SetPersonalLevies(levies, this);
	}

	public void SetHouseSuccessionLaw(HouseSuccessionRules rules) {
		Laws.SetHouseSuccessionLaw(rules, this);
	}

    /// <summary>
    /// With preferThoseWithPlots, a random target of this house's active plots that still has a
    /// seat is returned. Otherwise it walks the list from GetHouseRepBetweenOtherHousesSorted and
    /// returns the first house that has a seat, is not this house and sits in a visible kingdom.
    /// </summary>
    public SimRulingHouse GetHouseWithLowestRep(bool preferThoseWithPlots) {
        var candidates = new List<SimRulingHouse>();
        if (preferThoseWithPlots) {
            foreach (var plot in DynamicDataManager.Instance.ActivePlots) {
                foreach (var party in plot.Value) {
                    if (party.Instigator == this && party.Target.Seat != null) {
                        candidates.Add(party.Target);
                    }
                }
            }
        }

        if (candidates.Count == 0) {
            var opinions = SimHouseDataManager.Instance.GetHouseRepBetweenOtherHousesSorted(this);
            foreach (var op in opinions) {
                if (op.Them.Seat != null && op.Them != this && op.Them.Seat.kingdom.IsVisible) {
                    return op.Them;
                }
            }

            Debug.LogError("Couldn't find literally anyone to set as a rival for a quest!");
        }

        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

	/// <summary>
	/// Field order here must match LoadData exactly. A missing seat is written as an empty string,
	/// and a missing faction or ruler is written as ShortGuid.Empty's value.
	/// </summary>
	public void SaveData(ES2Writer writer) {
		writer.Write(UniqueHouseId);
        writer.Write(Seat == null ? "" : Seat.UniqueId);
        // Holdings are written as a count followed by each city id.
        writer.Write(_Holdings.Count);
        for (var i = 0; i < _Holdings.Count; i++) {
            writer.Write(_Holdings[i].UniqueId);
        }

		GuildReputation.SaveData(writer);
		writer.Write(LastDayWeWentToWar);
		writer.Write(HouseFlagName);
		writer.Write(HouseFlagIndex);
        writer.Write(Faction == null ? ShortGuid.Empty.Value : Faction.UniqueId.Value);
		writer.Write(HouseNameDisplay);
		writer.Write(PersonInCharge == null ? ShortGuid.Empty.Value : PersonInCharge.UniqueId.Value);

        writer.Write(PreviousRulers.Count);
        for (var i = 0; i < PreviousRulers.Count; i++) {
            writer.Write(PreviousRulers[i].UniqueId.Value);
        }

        writer.Write(HaveWeBeenToWarThisYear);
        writer.Write(NextDayAnyWarAllowed);

        writer.Write(DayNextPlotToStealAllowed);
		writer.Write(DayNextPlotToKidnapAllowed);
		writer.Write(DayNextPlotToMurderAllowed);
		writer.Write(DayNextPlotToRebel);
        // Freeze flags are written as a count followed by key and value pairs.
        writer.Write(AiLogicFrozen.Keys.Count);
        foreach(var k in AiLogicFrozen) {
            writer.Write(k.Key);
            writer.Write(k.Value);
        }

		Laws.SaveData(writer);
        writer.Write(NonAggressionPactListDirty);
	}

	public void LoadData(ES2Reader reader) {
		UniqueHouseId = reader.Read<string>();
		// Cities are resolved from their ids through RealmSimManager.GetCityDetails.
		Seat = RealmSimManager.Instance.GetCityDetails(reader.Read<string>());

	    _Holdings = new List<CityDetails>();

	    var holdingCount = reader.Read<int>();
	    for (int i = 0; i < holdingCount; i++) {
	        var c = RealmSimManager.Instance.GetCityDetails(reader.Read<string>());
			_Holdings.Add(c);
	    }

		GuildReputation = new GuildReputation();
		GuildReputation.LoadData(reader);
		LastDayWeWentToWar = reader.Read<int>();
		HouseFlagName = reader.Read<string>();
		HouseFlagIndex = reader.Read<int>();
		Faction = SimHouseDataManager.Instance.GetFaction(new ShortGuid(reader.Read<string>()));
		HouseNameDisplay = reader.Read<string>();
        var perid = reader.Read<string>();
        // An empty id leaves the house with no ruler; otherwise the person is fetched from
        // PopulationManager.
        PersonInCharge = perid == "" ? null : PopulationManager.Instance.GetPerson(new ShortGuid(perid).Value) as RulerPerson;
        var num = reader.Read<int>();
        PreviousRulers = new List<RulerPerson>();
        for (var i = 0; i < num; i++) {
            PreviousRulers.Add(PopulationManager.Instance.GetPerson(new ShortGuid(reader.Read<string>()).Value) as RulerPerson);
		}

		HaveWeBeenToWarThisYear = reader.Read<bool>();
		NextDayAnyWarAllowed = reader.Read<int>();

        DayNextPlotToStealAllowed = reader.Read<int>();
		DayNextPlotToKidnapAllowed = reader.Read<int>();
		DayNextPlotToMurderAllowed = reader.Read<int>();
		DayNextPlotToRebel = reader.Read<int>();
        // The dictionary is replaced by exactly the saved pairs, so a flag missing from the save
        // is missing afterwards.
        AiLogicFrozen = new Dictionary<AiLogicFrozenEnum, bool>();
        num = reader.Read<int>();
        for (var i = 0; i < num; i++) {
            AiLogicFrozen[reader.Read<AiLogicFrozenEnum>()] = reader.Read<bool>();
        }

		// Laws and the pact flag come last, matching the end of SaveData.
		Laws.LoadData(reader);
		NonAggressionPactListDirty = reader.Read<bool>();
	}
}
