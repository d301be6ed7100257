/*
 * Models a faction as one liege house plus a list of vassal houses, and keeps opinions, rebellions
 * and membership consistent as houses join, leave or die out. UpdateLogic first drops vassals that
 * have no seat. It then promotes the strongest vassal if the liege is gone. Finally it may choose
 * potential rebels and register a REBELLION_TO_DEPOSE plot, parking the rebels in
 * HousesPreparedToRebel until BeginRebellion moves them into a new faction. Joins and exits go
 * through AddVassal, RemoveVassal and OnVassalExit, which update each vassal's reactions to the
 * liege's laws. SaveData and LoadData must read and write fields in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
public class SimFaction
{
    /// <summary>
    /// Backing field for Liege. LoadData and RemoveLiegeVassalOpinions read or write it directly,
    /// so neither goes through the setter's side effects.
    /// </summary>
    protected SimRulingHouse _Liege = null;

    /// <summary>
    /// The setter runs all clean-up before the assignment at its end. While it runs, _Liege still
    /// names the outgoing liege, so RemoveLiegeVassalOpinions strips every vassal's liege-derived
    /// modifiers toward the old liege rather than the new one.
    /// </summary>
    public SimRulingHouse Liege
    {
        get
        {
            return _Liege;
        }
        set
        {
            // Only runs when replacing an existing liege. The incoming house is also dropped from
            // this faction's vassal list, so it is never both liege and vassal.
            if (_Liege != null)
            {
                foreach (SimRulingHouse h in Vassals)
                    RemoveLiegeVassalOpinions(h);
                RemoveVassal(value);
            }
            // A house arriving from another faction's vassal list is removed there first, so it is
            // not counted in two factions. A house that already leads another faction is only
            // logged and is still assigned below.
            if (value != null && value.Faction != null)
            {
                if (!value.IsFactionLeader)
                {
                    if (value.Faction.Vassals.Contains(value))
                        value.Faction.RemoveVassal(value);
                }
                else
                    Debug.LogError("Tried to add a house as the leader of 2 factions. This might be possible but im not sure so if I see this error I'll figure it out and we might need to implement it");
            }
            _Liege = value;
        }
    }

    /// <summary>
    /// Vassals only. The liege is kept apart in _Liege, and AllHouses joins the two.
    /// </summary>
    private List<SimRulingHouse> _Vassals = new List<SimRulingHouse>();
    /// <summary>
    /// Filled by UpdateLogic when a rebellion plot is registered. While it is non-empty,
    /// UpdateLogic skips new rebellion checks. BeginRebellion consumes it and resets it to an empty
    /// list.
    /// </summary>
    public List<SimRulingHouse> HousesPreparedToRebel = new List<SimRulingHouse>();
    /// <summary>
    /// Returns the live list, not a copy, so RemoveVassal's Vassals.Remove edits _Vassals directly.
    /// </summary>
    public IList<SimRulingHouse> Vassals
    {
        get { return _Vassals; }
    }

    /// <summary>
    /// Each incoming house is pulled out of its current faction, unless it leads one, which is only
    /// logged. Its reactions to this faction's liege taxes, levies and faith are then updated. The
    /// passed list itself becomes _Vassals, so Liege must be set before the call. Previous members
    /// are replaced without RemoveVassal, so their liege opinions are not stripped.
    /// </summary>
    public void SetVassals(List<SimRulingHouse> vassals)
    {
        for (int r = 0; r < vassals.Count; r++)
        {
            if (vassals[r].IsFactionLeader)
                Debug.LogError("We just tried to set a liege of another faction as the vassal of another! This CANNOT happen! Fix immmediately cause everything is fucked going forward");
            else
                vassals[r].Faction.RemoveVassal(vassals[r]);
            vassals[r].OnVassalTaxesChanged(Liege.Laws.VassalTaxes, Liege);
            vassals[r].OnVassalLeviesChanged(Liege.Laws.VassalLevies, Liege);
            vassals[r].OnRulersFaithChanged();
        }
        _Vassals = vassals;
    }

    /// <summary>
    /// Fresh per instance; LoadData replaces it with the saved id.
    /// </summary>
    public ShortGuid UniqueId = ShortGuid.NewGuid();

    /// <summary>
    /// Gathers foreign cities bordering any city of this faction whose status is in the filter. The
    /// Contains check lists a city bordered twice only once, so it is not weighted double in the
    /// draw. Random.Range with int bounds excludes the upper bound, so every index 0..Count-1 is
    /// reachable.
    /// </summary>
    public CityDetails GetRandomCityInNeighboringFaction(List<CityStatus> status)
    {
        List<CityDetails> neighborCities = new List<CityDetails>();
        foreach (CityDetails c in GetCitiesInFaction())
            foreach (CityDetails c2 in c.NeighborCities)
                if (!c.AreWeInSameFaction(c2) && !neighborCities.Contains(c2) && status.Contains(c2.Status))
                    neighborCities.Add(c2);

        if (neighborCities.Count > 0)
            return neighborCities[Random.Range(0, neighborCities.Count)];
        else
            return Liege.Seat.kingdom.Neighbors[0].Capital;
    }

    /// <summary>
    /// True only when the house is not the liege, can go to war with it, may start the rebellion
    /// plot type and has no frozen AI logic. Its opinion of the liege must also be at or below the
    /// plot's required opinion plus a margin. Example: with a required opinion of -20, a
    /// treacherous ruler qualifies at 5 or below and others only at -20 or below.
    /// </summary>
    public bool CheckIfCanRebelAgainstLiege(SimRulingHouse house, bool areWeTreacherous)
    {
        if (Liege.UniqueHouseId != house.UniqueHouseId && house.CanWeGoToWarWithHouse(Liege, false))
        {
            bool plotAllowed = house.CheckIfPlotTypeAllowed(SimPlotCategory.REBELLION_TO_DEPOSE, false);

            if (plotAllowed && house.IsAnyAiLogicFrozen())
                plotAllowed = false;

            float minOpinion = areWeTreacherous ? 25f : 0f;

            if (plotAllowed && SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].Rep <= DynamicDataManager.Instance.SimPlots[SimPlotCategory.REBELLION_TO_DEPOSE].RequiredTargetOpinion + minOpinion)
                return true;
        }
        return false;
    }

    public void DoLiegeExistCheck()
    {
        if (Liege == null || Liege.Seat == null)
        {
            Liege = null;
            if (_Vassals.Count > 0)
            {
                // Starting at -1 lets a vassal with strength 0 still be chosen. The strict > keeps
                // the earliest vassal on ties.
                float maxStrength = -1;
                SimRulingHouse strongest = Vassals[0];
                for (int i = 0; i < _Vassals.Count; i++)
                {
                    float s = _Vassals[i].GetMilitaryStrength(false);
                    if (s > maxStrength)
                    {
                        maxStrength = s;
                        strongest = _Vassals[i];
                    }
                }
                RemoveVassal(strongest);
                Liege = strongest;
            }
        }
    }

    public void UpdateLogic()
    {
        // Decrementing i after RemoveAt re-checks the element that shifted into slot i. Without
        // it, two seatless neighbours would leave the second one in place.
        for (int i = 0; i < _Vassals.Count; i++)
            if (_Vassals[i].Seat == null)
                _Vassals.RemoveAt(i--);

        // Runs after the prune, so a promoted vassal always has a seat.
        DoLiegeExistCheck();

        // Only vassals can rebel
        if (Liege != null && !Liege.IsAnyAiLogicFrozen() && HousesPreparedToRebel.Count == 0)
        {
            List<SimRulingHouse> potentialRebels = new List<SimRulingHouse>();

            SimPlotData plotData = DynamicDataManager.Instance.SimPlots[SimPlotCategory.REBELLION_TO_DEPOSE];
            // Global cap across all factions on concurrently active rebellion plots.
            if (DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE].Count < plotData.NumAllowedAtOnce)
            {
                for (int i = 0; i < Vassals.Count; i++)
                {
                    SimRulingHouse v = Vassals[i];
                    bool areWeTreacherous = v.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous);
                    // Vassals already at war, in a plot or with frozen AI are not considered.
                    if (v.AreWeInAWar() || v.AreWeInvolvedInPlot() || v.IsAnyAiLogicFrozen())
                        continue;

                    if (CheckIfCanRebelAgainstLiege(v, areWeTreacherous))
                        potentialRebels.Add(v);
                }
            }
            if (potentialRebels.Count > 0)
            {
                // Splits military strength into two sides. The rebel side sums potential rebels.
                // The loyalist side is the liege plus every other vassal. The >= makes the last of
                // equally strong rebels the strongest.
                float strongestRebelStrength = 0;
                SimRulingHouse strongestRebel = null;

                float otherVassalStrength = Liege.GetMilitaryStrength(false);

                float rebelStrength = 0;
                for (int i = 0; i < Vassals.Count; i++)
                {
                    if (potentialRebels.Contains(Vassals[i]))
                    {
                        float s = Vassals[i].GetMilitaryStrength(false);
                        rebelStrength += s;
                        if (s >= strongestRebelStrength)
                        {
                            strongestRebelStrength = s;
                            strongestRebel = Vassals[i];
                        }
                    }
                    else
                        otherVassalStrength += Vassals[i].GetMilitaryStrength(false);
                }


                // rebelLeader becomes the rebel whose summed opinion of the other potential rebels
                // is highest; later rebels win ties. The -100000 start lets the first sum replace
                // it.
                int rebelLeader = -1;

                float highestRepTotal = -100000;
                List<float> personalities = new List<float>();
                for (int i = 0; i < potentialRebels.Count; i++)
                {
                    // Score is 10 per holding plus trait bonuses and penalties. Example: 3
                    // holdings with Charismatic and Tyrant gives 30 + 20 - 30 = 20.
                    personalities.Add(potentialRebels[i].Holdings.Count * 10);
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Prodigy))
                        personalities[i] += 30;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Charismatic))
                        personalities[i] += 20;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Honorable))
                        personalities[i] += 20;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.BattlefieldLeader))
                        personalities[i] += 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Strategist))
                        personalities[i] += 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant))
                        personalities[i] += 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Tyrant))
                        personalities[i] -= 30;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Insane))
                        personalities[i] -= 20;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Repulsive))
                        personalities[i] -= 20;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Treacherous))
                        personalities[i] -= 20;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving))
                        personalities[i] -= 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.TacticallyInept))
                        personalities[i] -= 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Sickly))
                        personalities[i] -= 10;
                    if (potentialRebels[i].PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist))
                        personalities[i] -= 10;

                    float totalHouseRep = 0;
                    for (int j = 0; j < potentialRebels.Count; j++)
                        if (i != j)
                            totalHouseRep += SimHouseDataManager.Instance.HouseRep[potentialRebels[i].UNIQUE_ID][potentialRebels[j].UNIQUE_ID].Rep;
                    if (totalHouseRep >= highestRepTotal)
                    {
                        highestRepTotal = totalHouseRep;
                        rebelLeader = i;
                    }
                }
                // The opinion-based leader and the strongest rebel each get +20. One house can be
                // both and get +40.
                personalities[rebelLeader] += 20;
                if (strongestRebel != null)
                    personalities[potentialRebels.IndexOf(strongestRebel)] += 20;

                // Strict > keeps the lowest index on tied scores.
                int chosenOne = 0;
                float chosenOnePersonality = personalities[0];
                for (int i = 1; i < personalities.Count; i++)
                {
                    if (personalities[i] > chosenOnePersonality)
                    {
                        chosenOnePersonality = personalities[i];
                        chosenOne = i;
                    }
                }

                SimRulingHouse chosenRebel = potentialRebels[chosenOne];
                // These flags only choose the strength ratio below. They are tested in priority
                // order, so a Content ruler who is also Ambitious uses 1.5.
                bool chosenOneAmbitious = chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Ambitious) || chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Greedy);
                bool chosenOneImpulsive = chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Rash) || chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Militant);
                bool chosenOneCautious = chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Cautious) || chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.SelfPreserving);
                bool chosenOneLessLikely = chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Content) || chosenRebel.PersonInCharge.Stats.Traits.ContainsKey(RulerTraitsEnum.Pacifist);

                // Rebels act only if their total strength is at least loyalist strength times this
                // factor. Example: loyalists at 100 need rebels at 90 by default, 120 if cautious,
                // and 70 if ambitious.
                float minRequiredStrength = 0.9f;

                if (chosenOneLessLikely)
                    minRequiredStrength = 1.5f;
                else if (chosenOneCautious)
                    minRequiredStrength = 1.2f;
                else if (chosenOneImpulsive)
                    minRequiredStrength = 0.8f;
                else if (chosenOneAmbitious)
                    minRequiredStrength = 0.7f;

                if (rebelStrength >= otherVassalStrength * minRequiredStrength)
                {
                    if(HousesPreparedToRebel.Count > 0)
                    {
                        Debug.LogError("Something bad happened. Trying to start 2 rebellions in the same faction");
                        return;
                    }

                    Debug.LogWarning(chosenRebel.Seat.CityNameDisplay + " is about to lead a rebellion!");

                    // The whole rebel group is stored, not just the chosen rebel. The plot names
                    // the chosen rebel as instigator and the liege as target.
                    HousesPreparedToRebel = potentialRebels;
                    SimPlot plot = new SimPlot(chosenRebel, Liege, SimPlotCategory.REBELLION_TO_DEPOSE);
                    DynamicDataManager.Instance.ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE].Add(plot);
                }
            }
        }
    }

    /// <summary>
    /// CreateFaction must run first, because the member list is read from the leader's new Faction.
    /// The list may differ from HousesPreparedToRebel. Members are removed straight from _Vassals,
    /// without RemoveVassal, so their liege-derived opinions are not stripped here.
    /// </summary>
    public void BeginRebellion(SimRulingHouse rebelLeader)
    {
        SimHouseDataManager.Instance.CreateFaction(rebelLeader, HousesPreparedToRebel);
        List<SimRulingHouse> rebellionMembers = rebelLeader.Faction.AllHouses;
        for (int h = 0; h < _Vassals.Count; h++)
            if (HousesPreparedToRebel.Contains(_Vassals[h]))
                _Vassals.RemoveAt(h--);

        // Also removes the leader in case it was not among the prepared houses.
        _Vassals.Remove(rebelLeader);

        // Every non-member county ruler of the leader's kingdom and of each neighbouring kingdom
        // gains Oathbreaker opinion toward every member. A ruler of several counties is applied
        // once per county.
        Kingdom k = rebelLeader.Seat.kingdom;
        for (int i = 0; i < k.counties.Count; i++)
            if (!rebellionMembers.Contains(k.counties[i].Ruler))
                for (int j = 0; j < rebellionMembers.Count; j++)
                    SimHouseDataManager.Instance.HouseRep[k.counties[i].Ruler.UNIQUE_ID][rebellionMembers[j].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Oathbreaker);



        for (int i = 0; i < k.Neighbors.Count; i++)
            for (int r = 0; r < k.Neighbors[i].counties.Count; r++)
                if (!rebellionMembers.Contains(k.Neighbors[i].counties[r].Ruler))
                    for (int h = 0; h < rebellionMembers.Count; h++)
                        SimHouseDataManager.Instance.HouseRep[k.Neighbors[i].counties[r].Ruler.UNIQUE_ID][rebellionMembers[h].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Oathbreaker);


        // The deposed liege gains Traitor opinion toward each member. The prepared list is then
        // cleared so UpdateLogic can plan again.
        for (int i = 0; i < rebellionMembers.Count; i++)
            SimHouseDataManager.Instance.HouseRep[Liege.UNIQUE_ID][rebellionMembers[i].UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.Traitor);
        HousesPreparedToRebel = new List<SimRulingHouse>();
    }

    /// <summary>
    /// Ignored for existing vassals and for the liege itself. Liege must be non-null, since its
    /// laws set the new vassal's tax, levy and faith reactions.
    /// </summary>
    public void AddVassal(SimRulingHouse vassal)
    {
        if (!_Vassals.Contains(vassal) && Liege != vassal)
        {
            vassal.Faction = this;
            vassal.OnVassalTaxesChanged(Liege.Laws.VassalTaxes, Liege);
            vassal.OnVassalLeviesChanged(Liege.Laws.VassalLevies, Liege);
            vassal.OnRulersFaithChanged();
            SimHouseDataManager.Instance.UpdateKingdomSizeOpinions(Liege);
            _Vassals.Add(vassal);
        }
    }

    /// <summary>
    /// GetCitiesInFaction builds a new list, so shuffling leaves faction state untouched. An empty
    /// status list accepts any status and a null exclusion excludes nothing. Returns null when no
    /// city qualifies.
    /// </summary>
    public CityDetails GetRandomCity(CityDetails excludingThisOne, List<CityStatus> status)
    {
        List<CityDetails> cities = GetCitiesInFaction();
        cities.Shuffle();
        foreach (CityDetails c in cities)
            if ((excludingThisOne == null || c.UniqueId != excludingThisOne.UniqueId) && (status.Count == 0 || status.Contains(c.Status)))
                return c;

        return null;
    }

    /// <summary>
    /// Moves every vassal, then the liege if it still has a seat, into the target as vassals, and
    /// then unregisters this faction. AddVassal on the target does not touch this faction's list,
    /// so the index loop sees every vassal.
    /// </summary>
    public void MergeIntoFaction(SimFaction faction)
    {
        if (this == faction)
        {
            Debug.LogError("Tried to merge a faction into itself! Infinite loop! Don't do that!");
            return;
        }
        for (int v = 0; v < _Vassals.Count; v++)
        {
            faction.AddVassal(_Vassals[v]);
            _Vassals[v].Faction = faction;
        }
        if (Liege.Seat != null)
        {
            faction.AddVassal(Liege);
            Liege.Faction = faction;
        }
        SimHouseDataManager.Instance.RemoveFaction(this);
    }

    /// <summary>
    /// The liege's opinion of the offending house picks the tier, and a higher opinion means a
    /// milder punishment. Every shown category adds a fee to the liege's wealth. A steal attempt
    /// goes unpunished at or above PlotToStealNoPunishmentOpinion. Kidnap revokes one holding and
    /// murder revokes all of them.
    /// </summary>
    public void PunishVassalFromPlot(SimRulingHouse house, SimPlotData plot)
    {
        TypeOfPunishment punishment = TypeOfPunishment.NONE;
        float opinion = SimHouseDataManager.Instance.HouseRep[Liege.UNIQUE_ID][house.UNIQUE_ID].Rep;
        RealmSimVarData vars = RealmSimManager.Instance.Variables.Data;
        int numTitlesRevoked = 0;
        switch (plot.Category)
        {
            case SimPlotCategory.STEAL:
                Liege.Seat.CityResources.GetResource(ResourceId.Wealth).AddResource(vars.FeeFromFailedPlotToSteal);
                if (opinion < vars.PlotToStealNoPunishmentOpinion)
                {
                    if (opinion >= vars.PlotToStealBanishmentOpinion)
                    {
                        punishment = TypeOfPunishment.BANISHMENT;
                        SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
                    }
                    else if (opinion >= vars.PlotToStealImprisonmentOpinion)
                    {
                        punishment = TypeOfPunishment.IMPRISONMENT;
                        SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
                    }
                    else
                    {
                        punishment = TypeOfPunishment.EXECUTED;
                        SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
                    }
                }
                break;
            case SimPlotCategory.KIDNAP:
                numTitlesRevoked = 1;
                Liege.Seat.CityResources.GetResource(ResourceId.Wealth).AddResource(vars.FeeFromFailedPlotToKidnap);
                if (opinion >= vars.PlotToKidnapBanishmentOpinion)
                {
                    punishment = TypeOfPunishment.BANISHMENT;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
                }
                else if (opinion >= vars.PlotToKidnapImprisonmentOpinion)
                {
                    punishment = TypeOfPunishment.IMPRISONMENT;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
                }
                else
                {
                    punishment = TypeOfPunishment.EXECUTED;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
                }
                break;
            case SimPlotCategory.MURDER:
                numTitlesRevoked = 999;
                Liege.Seat.CityResources.GetResource(ResourceId.Wealth).AddResource(vars.FeeFromFailedPlotToKidnap);
                if (opinion >= vars.PlotToMurderBanishmentOpinion)
                {
                    punishment = TypeOfPunishment.BANISHMENT;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.BanishedMyKin);
                }
                else if (opinion >= vars.PlotToMurderImprisonmentOpinion)
                {
                    punishment = TypeOfPunishment.IMPRISONMENT;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ImprisonedMyKin);
                }
                else
                {
                    punishment = TypeOfPunishment.EXECUTED;
                    SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.ExecutedMyKin);
                }
                break;
        }

        // Post-decrement makes the loop run exactly numTitlesRevoked times at most. Example:
        // murder sets 999, and a house with 3 holdings hands all 3 to the liege, then stops at the
        // empty check.
        int numTransferred = 0;
        while (numTitlesRevoked-- > 0)
        {
            if (house.Holdings.Count == 0)
                break;

            Liege.AddHolding(house.Holdings[0]);
            house.RemoveHolding(0);
            numTransferred++;
        }

        if (numTransferred > 0)
            SimHouseDataManager.Instance.HouseRep[house.UNIQUE_ID][Liege.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.RevokedMyHolding);

        // Banishment and imprisonment end the ruler as a natural-causes death; execution uses
        // EXECUTION.
        switch (punishment)
        {
            case TypeOfPunishment.BANISHMENT:
                house.PersonInCharge.KillCharacter(CauseOfDeath.NATURAL_CAUSES);
                break;
            case TypeOfPunishment.IMPRISONMENT:
                house.PersonInCharge.KillCharacter(CauseOfDeath.NATURAL_CAUSES);
                break;
            case TypeOfPunishment.EXECUTED:
                house.PersonInCharge.KillCharacter(CauseOfDeath.EXECUTION);
                break;
        }
    }

    /// <summary>
    /// Opinions are stripped while _Liege still refers to this faction's liege, before the house
    /// leaves the list.
    /// </summary>
    public void RemoveVassal(SimRulingHouse h)
    {
        RemoveLiegeVassalOpinions(h);

        Vassals.Remove(h);
    }

    /// <summary>
    /// Clears the modifier types a vassal holds toward the liege because of the liege's wars,
    /// taxes, religion, trade and succession laws. It does nothing when either house is null.
    /// </summary>
    private void RemoveLiegeVassalOpinions(SimRulingHouse h)
    {
        if (_Liege != null && h != null)
            SimHouseDataManager.Instance.HouseRep[h.UNIQUE_ID][_Liege.UNIQUE_ID].RemoveOpinionsByType(
                OpinionModifierEnum.KingdomAtPeace, OpinionModifierEnum.KingdomAtWar,
                OpinionModifierEnum.CivilianTaxesLow, OpinionModifierEnum.CivilianTaxesMedium, OpinionModifierEnum.VassalTaxesHigh,
                OpinionModifierEnum.OfficialReligionIsMine, OpinionModifierEnum.OfficialReligionIsNotMine,
                OpinionModifierEnum.MyReligionIsEnforced, OpinionModifierEnum.MyReligionIsNotEnforced, OpinionModifierEnum.AnotherReligionIsEnforced,
                OpinionModifierEnum.EmbargoRuiningMyTrade, OpinionModifierEnum.SuccessionLawAppointed, OpinionModifierEnum.SuccessionLawDynastic, OpinionModifierEnum.SuccessionLawElective
            );
    }

    /// <summary>
    /// Builds a new list each call with the liege last, so callers may change it freely.
    /// </summary>
    public List<SimRulingHouse> AllHouses
    {
        get
        {
            List<SimRulingHouse> houses = new List<SimRulingHouse>(Vassals);
            if (_Liege != null)
                houses.Add(_Liege);
            return houses;
        }
    }

    public bool CheckForHouse(SimRulingHouse house)
    {
        return Liege == house || Vassals.Contains(house);
    }

    public List<SimRulingHouse> FindTradePartners()
    {
        return AllHouses;
    }

    public void OnVassalExit(SimRulingHouse vassal)
    {
        OnVassalExit(vassal, true);
    }

    /// <summary>
    /// Liege cities come first, then each vassal's cities, all in a new list.
    /// </summary>
    public List<CityDetails> GetCitiesInFaction()
    {
        List<CityDetails> temp = new List<CityDetails>();
        if (Liege != null)
            temp.AddRange(Liege.GetCities());

        for (int i = 0; i < Vassals.Count; i++)
            temp.AddRange(Vassals[i].GetCities());
        return temp;
    }

    /// <summary>
    /// houseHasSeat false means the house is finished: it only loses its seat. Otherwise the exit
    /// is logged, and the manager looks for allies to form the departing house a new faction.
    /// </summary>
    public void OnVassalExit(SimRulingHouse vassal, bool houseHasSeat)
    {
        RemoveVassal(vassal);
        if (houseHasSeat)
        {
            RealmSimManager.Instance.AddLogText(vassal.HouseNameDisplay + " (and Holdings) have left the " + Liege.Seat.kingdom);
            // When the leaver's seat lies in the liege's kingdom, every other vassal ruling a
            // county there follows if its relationship toward the leaver is FRIENDLY or better.
            // Each follower exits recursively, and its own friends may follow too.
            if (vassal.Seat.kingdom == Liege.Seat.kingdom)
            {
                List<SimRulingHouse> potentialOverlords = new List<SimRulingHouse>();
                for (int i = 0; i < vassal.Seat.kingdom.counties.Count; i++)
                    if (!potentialOverlords.Contains(vassal.Seat.kingdom.counties[i].Ruler) && Vassals.Contains(vassal.Seat.kingdom.counties[i].Ruler))
                        potentialOverlords.Add(vassal.Seat.kingdom.counties[i].Ruler);

                for (int i = 0; i < potentialOverlords.Count; i++)
                    if (SimHouseDataManager.Instance.HouseRep[potentialOverlords[i].UNIQUE_ID][vassal.UNIQUE_ID].GetRelationshipStatus() >= HouseRelationship.FRIENDLY)
                        OnVassalExit(potentialOverlords[i]);
            }

            SimHouseDataManager.Instance.SearchForPotentialAlliesAndFormFaction(vassal);
        }
        else
        {
            vassal.SetSeat(null);
        }
    }

    /// <summary>
    /// Order is liege id, faction id, rebel count and ids, then vassal count and ids. LoadData
    /// reads back in exactly this order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(_Liege.UniqueHouseId);
        writer.Write(UniqueId.ToString());

        writer.Write(HousesPreparedToRebel.Count);
        for (int i = 0; i < HousesPreparedToRebel.Count; i++)
            writer.Write(HousesPreparedToRebel[i].UniqueHouseId);

        writer.Write(_Vassals.Count);
        for (int i = 0; i < _Vassals.Count; i++)
            writer.Write(_Vassals[i].UniqueHouseId);
    }

    /// <summary>
    /// Assigns _Liege directly, so no opinions are stripped while loading. Every id must already
    /// exist in SimHouseDataManager.Houses.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        _Liege = SimHouseDataManager.Instance.Houses[reader.Read<string>()];
        UniqueId = new ShortGuid(reader.Read<string>());

        HousesPreparedToRebel = new List<SimRulingHouse>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
            HousesPreparedToRebel.Add(SimHouseDataManager.Instance.Houses[reader.Read<string>()]);

        _Vassals = new List<SimRulingHouse>();
        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
            _Vassals.Add(SimHouseDataManager.Instance.Houses[reader.Read<string>()]);
    }
}
