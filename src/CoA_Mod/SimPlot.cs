/*
 * Models timed schemes between ruling houses and the opinion bookkeeping they feed. SimPlotData
 * turns a JSON record into the rules for one plot category, and each SimPlot looks those rules up
 * by category. A new SimPlot freezes several AI outcomes for both houses. RunLogic is then polled
 * until the end day passes, when it rolls for success and exposure. FinishPlot applies wealth
 * changes, a possible killing and opinion modifiers, then removes the plot from
 * DynamicDataManager's active list. Opinion modifiers land in SimHouseReputationData objects
 * reached through SimHouseDataManager.HouseRep, and their sum sets the relationship band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Rule set for one plot category, built once from its JSON record; SimPlot instances hold the
/// object looked up by category rather than a copy of its values.
/// </summary>
public class SimPlotData
{
    public int RequiredTargetOpinion;
    public int RequiredSchemingValue;
    public int NumAllowedAtOnce;
    public int GlobalYearCooldown;
    /// <summary>
    /// SimPlot's constructor converts this to days at 120 per year, so 2 means a 240-day wait
    /// before the instigator may start another plot of the same category.
    /// </summary>
    public int PersonalYearCooldown;

    //% Chance of success is: The base stat for the governance stat (ie schemingValue) for the plotter times the success chance multiplier, divided by the base value of the defence stat for the receiver (Target).
    public int SuccessChancePlotterSchemingValue;
    /// <summary>
    /// RunLogic evaluates strictly left to right: plotter scheming times
    /// SuccessChancePlotterSchemingValue, divided by target scheming, then times this multiplier.
    /// With 10, 5, 25 and 2 that is 10*5=50, 50/25=2, 2*2=4.
    /// </summary>
    public int SuccessChanceSchemingValueMultiplier;

    public List<RulerTraitsEnum> DisqualifyingTraits = new List<RulerTraitsEnum>();
    public List<WealthCategory> RequiredWealthCategory = new List<WealthCategory>();
    public string[] QuestNodes;
    public string[] QuestsFromSuccess;
    public string[] QuestsFromFailure;


    /// <summary>
    /// Plotter amounts are added to, and target amounts removed from, each seat's Wealth resource,
    /// so a positive target value is a loss for the target.
    /// </summary>
    public int WealthPlotterChangeOnSuccess;
    public int WealthPlotterChangeOnFailure;
    public int WealthTargetChangeOnSuccess;
    public int WealthTargetChangeOnFailure;
    public SimPlotCategory Category;

    /// <summary>
    /// Matched against the target ruler's traits in RunLogic: each match here adds 15 to the
    /// success value, while each match in the subtract list removes 15 and also marks the target
    /// wary, which opens the exposure roll.
    /// </summary>
    public List<RulerTraitsEnum> TraitsThatAddToSuccessChance = new List<RulerTraitsEnum>();
    public List<RulerTraitsEnum> TraitsThatSubtractSuccessChance = new List<RulerTraitsEnum>();

    public SimPlotData(SimPlotDataJsonObject jsonData)
    {
        this.RequiredTargetOpinion = jsonData.RequiredTargetOpinion;
        this.RequiredSchemingValue = jsonData.RequiredSchemingValue;
        this.NumAllowedAtOnce = jsonData.NumAllowedAtOnce;
        this.GlobalYearCooldown = jsonData.GlobalYearCooldown;
        this.PersonalYearCooldown = jsonData.PersonalYearCooldown;
        this.SuccessChancePlotterSchemingValue = jsonData.SuccessChancePlotterSchemingValue;
        this.SuccessChanceSchemingValueMultiplier = jsonData.SuccessChanceSchemingValueMultiplier;

        this.WealthPlotterChangeOnSuccess = jsonData.WealthPlotterChangeOnSuccess;
        this.WealthPlotterChangeOnFailure = jsonData.WealthPlotterChangeOnFailure;
        this.WealthTargetChangeOnSuccess = jsonData.WealthTargetChangeOnSuccess;
        this.WealthTargetChangeOnFailure = jsonData.WealthTargetChangeOnFailure;
        this.QuestNodes = jsonData.QuestNodes;
        this.QuestsFromSuccess = jsonData.QuestsFromSuccess;
        this.QuestsFromFailure = jsonData.QuestsFromFailure;

        // The parsed category is the key used for DynamicDataManager.SimPlots and ActivePlots.
        this.Category = Utility.GetEnumFromString<SimPlotCategory>(jsonData.SimPlotCategory);

        // These two arrays are read without a null check, so the JSON must supply them, even if
        // empty; the two success-chance trait arrays below may be absent and then stay empty.
        for (int i = 0; i < jsonData.DisqualifyingTraits.Length; i++)
        {
            this.DisqualifyingTraits.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.DisqualifyingTraits[i]));
        }
        for (int i = 0; i < jsonData.RequiredWealthCategory.Length; i++)
        {
            this.RequiredWealthCategory.Add(Utility.GetEnumFromString<WealthCategory>(jsonData.RequiredWealthCategory[i]));
        }

        if (jsonData.TraitsThatAddToSuccessChance != null)
        {
            for (int i = 0; i < jsonData.TraitsThatAddToSuccessChance.Length; i++)
            {
                this.TraitsThatAddToSuccessChance.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.TraitsThatAddToSuccessChance[i]));
            }
        }
        if (jsonData.TraitsThatSubtractSuccessChance != null)
        {
            for (int i = 0; i < jsonData.TraitsThatSubtractSuccessChance.Length; i++)
            {
                this.TraitsThatSubtractSuccessChance.Add(Utility.GetEnumFromString<RulerTraitsEnum>(jsonData.TraitsThatSubtractSuccessChance[i]));
            }
        }


    }

}

/// <summary>
/// One running plot from Instigator against Target; it sits in DynamicDataManager.ActivePlots under
/// its category and removes itself from there when it ends.
/// </summary>
public class SimPlot
{
    public SimPlotData Data;
    public SimPlotOutcome Outcome;
    public SimRulingHouse Instigator { get; private set; }
    public SimRulingHouse Target { get; private set; }

    /// <summary>
    /// Days counted on WorldInfo.CurrentDaySinceStartOfTime; the plot resolves on the first
    /// RunLogic call where the current day exceeds EndDay.
    /// </summary>
    public int StartDay;
    public int EndDay;

    /// <summary>
    /// Used before LoadData; Instigator, Target and Data stay null until it runs.
    /// </summary>
    public SimPlot()
    {
    }

    /// <summary>
    /// Field order must match LoadData exactly. Only the category is written, not the rule values,
    /// so a loaded plot uses whatever SimPlotData is registered for that category; houses are
    /// written by UniqueHouseId.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write<SimPlotCategory>(Data.Category);
        writer.Write<SimPlotOutcome>(Outcome);
        writer.Write<int>(StartDay);
        writer.Write<int>(EndDay);

        writer.Write<string>(Instigator.UniqueHouseId);
        writer.Write<string>(Target.UniqueHouseId);
    }

    public void LoadData(ES2Reader reader)
    { 
        Data = DynamicDataManager.Instance.SimPlots[reader.Read<SimPlotCategory>()];
        Outcome = reader.Read<SimPlotOutcome>();
        StartDay = reader.Read<int>();
        EndDay = reader.Read<int>();

        // Ids are resolved at once, so the houses must already be registered with RealmSimManager
        // when a plot loads.
        Instigator = RealmSimManager.Instance.GetHouse(reader.Read<string>());
        Target = RealmSimManager.Instance.GetHouse(reader.Read<string>());
    }

    public SimPlot(SimRulingHouse instigator, SimRulingHouse target, SimPlotCategory type)
    {
        Instigator = instigator;
        Target = target;
        Data = DynamicDataManager.Instance.SimPlots[type];

        StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        // Unity's integer Random.Range excludes the upper bound, so the plot lasts 90 to 119 days
        // from its start.
        EndDay = StartDay + UnityEngine.Random.Range(90, 120);

        // These flags keep war, land loss and ruler death from disrupting either house while the
        // plot runs; ResetHouseVariables clears them when it ends.
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = true;
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = true;
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = true;

        target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = true;
        target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = true;
        target.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = true;

        // Each of the instigator's cities gets a HouseTensions regional event.
        foreach (CityDetails cit in instigator.GetCities())
        {
            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.HouseTensions, cit);
        }

        // Only these four categories set a personal cooldown; for example StartDay 1000 with
        // PersonalYearCooldown 2 gives 1000 + 240 = 1240.
        switch (type)
        {
            case SimPlotCategory.STEAL:
                Instigator.DayNextPlotToStealAllowed = StartDay + (Data.PersonalYearCooldown * 120);
                break;
            case SimPlotCategory.KIDNAP:
                Instigator.DayNextPlotToKidnapAllowed = StartDay + (Data.PersonalYearCooldown * 120);
                break;
            case SimPlotCategory.MURDER:
                Instigator.DayNextPlotToMurderAllowed = StartDay + (Data.PersonalYearCooldown * 120);
                break;
            case SimPlotCategory.REBELLION_TO_DEPOSE:
                Instigator.DayNextPlotToRebel = StartDay + (Data.PersonalYearCooldown * 120);
                break;
        }
    }

    /// <summary>
    /// Sets the flags to false outright rather than restoring whatever they held before the plot
    /// began.
    /// </summary>
    private void ResetHouseVariables()
    {
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        Instigator.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;

        Target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotBecomeInvolvedInWar] = false;
        Target.AiLogicFrozen[AiLogicFrozenEnum.HouseCannotLoseLand] = false;
        Target.AiLogicFrozen[AiLogicFrozenEnum.RulerCannotDie] = false;
    }

    //Returns false only while the plot is not finished, true when the plot is finished
    public bool RunLogic()
    {
        // If either house has lost its faction, the plot is dropped with no roll, no wealth change
        // and no opinion effects.
        if (Instigator.Faction == null || Target.Faction == null)
        {
            ResetHouseVariables();
            DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
            return true;
        }
        // Strictly greater, so with EndDay 1100 the plot resolves on day 1101.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > EndDay)
        {
            ResetHouseVariables();

            // Rebellion plots skip the success roll and start a rebellion in the instigator's
            // faction instead, so they never reach FinishPlot.
            if (Data.Category == SimPlotCategory.REBELLION_TO_DEPOSE)
            {
                Instigator.Faction.BeginRebellion(Instigator);
                DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
                return true;
            }

            float val = Instigator.PersonInCharge.Stats.Scheming * Data.SuccessChancePlotterSchemingValue / Target.PersonInCharge.Stats.Scheming * Data.SuccessChanceSchemingValueMultiplier;

            for (int i = 0; i < Data.TraitsThatAddToSuccessChance.Count; i++)
            {
                if (Target.PersonInCharge.Stats.Traits.ContainsKey(Data.TraitsThatAddToSuccessChance[i]))
                {
                    val += 15;
                }
            }

            bool targetIsWary = false;
            for (int i = 0; i < Data.TraitsThatSubtractSuccessChance.Count; i++)
            {
                if (Target.PersonInCharge.Stats.Traits.ContainsKey(Data.TraitsThatSubtractSuccessChance[i]))
                {
                    val -= 15;
                    targetIsWary = true;
                }
            }
            // A target without any subtracting trait can still be wary through its own scheming:
            // with RequiredSchemingValue 30, a target score of 41 or more qualifies.
            if (!targetIsWary && Target.PersonInCharge.Stats.Scheming > Data.RequiredSchemingValue + 10)
            {
                targetIsWary = true;
            }

            // Random.Range(0, 100) yields 0 to 99, so a value of 50 passes on 51 of 100 rolls, 99
            // or more always succeeds and a negative value never does. Exposure needs a wary
            // target and a second roll of 20 or less, a 21% chance.
            FinishPlot(UnityEngine.Random.Range(0, 100) <= val, targetIsWary && UnityEngine.Random.Range(0, 100) <= 20);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Witnesses are the instigator's faction houses plus rulers of cities within 1200 of either
    /// seat, added only once each; the target can stay in this list and then receives both its
    /// personal modifier and the reputation modifier.
    /// </summary>
    private void FinishPlot(bool success, bool plotWasExposed)
    {
        List<SimRulingHouse> nearbyHouses = new List<SimRulingHouse>(Instigator.Faction.AllHouses);

        foreach (CityDistanceObject cit in Instigator.Seat.GetNearbyCities(1200, false))
        {
            if (!nearbyHouses.Contains(cit.City.Ruler))
            {
                nearbyHouses.Add(cit.City.Ruler);
            }
        }
        if (Target.Seat != null)
        {
            foreach (CityDistanceObject cit in Target.Seat.GetNearbyCities(1200, true))
            {
                if (!nearbyHouses.Contains(cit.City.Ruler))
                {
                    nearbyHouses.Add(cit.City.Ruler);
                }
            }
        }

        // Dropping the instigator keeps it from gaining an opinion of itself.
        nearbyHouses.Remove(Instigator);

        if (success)
        {
            if (Instigator.Seat != null)
            {
                Instigator.Seat.CityResources.GetResource(ResourceId.Wealth).AddResource(Data.WealthPlotterChangeOnSuccess);
            }
            if (Target.Seat != null)
            {
                Target.Seat.CityResources.GetResource(ResourceId.Wealth).RemoveResource(Data.WealthTargetChangeOnSuccess);
            }
            if (Data.Category == SimPlotCategory.MURDER)
            {
                // Only murder plots kill the target's ruler, and they do so on success whether or
                // not the plot is exposed.
                Target.PersonInCharge.KillCharacter(CauseOfDeath.ASSASSIN);
            }
            if (plotWasExposed)
            {
                // Faction punishment happens only on an exposed success against the faction's
                // liege; a failed plot never triggers it.
                if (Instigator.Faction != null && Target == Instigator.Faction.Liege)
                {
                    Instigator.Faction.PunishVassalFromPlot(Instigator, Data);
                }

                switch (Data.Category)
                {
                    case SimPlotCategory.STEAL:
                        // These single-argument AddOpinionMod calls replace any existing modifier
                        // of the same type, so repeated exposures refresh rather than stack it.
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.StoleFromMe);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownThief);
                        }
                        break;
                    case SimPlotCategory.MURDER:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.MurderedMyKin);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownMurderer);
                        }
                        break;
                    case SimPlotCategory.KIDNAP:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KidnappedMyKin);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.KnownKidnapper);
                        }
                        break;
                }
            }
        }
        else
        {
            // Failure still applies its own wealth amounts from the plot data.
            if (Instigator.Seat != null)
            {
                Instigator.Seat.CityResources.GetResource(ResourceId.Wealth).AddResource(Data.WealthPlotterChangeOnFailure);
            }
            if (Target.Seat != null)
            {
                Target.Seat.CityResources.GetResource(ResourceId.Wealth).RemoveResource(Data.WealthTargetChangeOnFailure);
            }
            if (plotWasExposed)
            {
                switch (Data.Category)
                {
                    case SimPlotCategory.STEAL:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToStealFromMe);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedThief);
                        }
                        break;
                    case SimPlotCategory.MURDER:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToMurderMe);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedMurderer);
                        }
                        break;
                    case SimPlotCategory.KIDNAP:
                        SimHouseDataManager.Instance.HouseRep[Target.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedToKidnapMyKin);
                        foreach (SimRulingHouse hou in nearbyHouses)
                        {
                            SimHouseDataManager.Instance.HouseRep[hou.UNIQUE_ID][Instigator.UNIQUE_ID].AddOpinionMod(OpinionModifierEnum.AttemptedKidnapper);
                        }
                        break;
                }
            }

        }
        // Each plot that reaches FinishPlot leaves the active list here; RunLogic returns true
        // right after.
        DynamicDataManager.Instance.ActivePlots[Data.Category].Remove(this);
    }

}


public class SimRegionalEvent
{
    public CityDetails City;

    public SimRegionalEvent()
    {

    }

}

/// <summary>
/// Opinion held by house Us toward house Them, reached through HouseRep with the holding house as
/// the first index, as FinishPlot's StoleFromMe entries show.
/// </summary>
public class SimHouseReputationData
{
    public SimRulingHouse Us;
    public SimRulingHouse Them;
    List<OpinionModifier> OpinionMods = new List<OpinionModifier>();

    public bool HasOpinion(OpinionModifierEnum op)
    {
        return OpinionMods.Find(o => o.Data.Type == op) != null;
    }

    /// <summary>
    /// Returns an empty list, not null, when no modifier matches.
    /// </summary>
    public List<OpinionModifier> GetOpinionIfExists(OpinionModifierEnum op)
    {
        return OpinionMods.FindAll(o => o.Data.Type == op);
    }

    /// <summary>
    /// The enum overloads resolve the type to its shared OpinionModifierData and defer to the full
    /// overload; the shorter forms replace an existing modifier of the same type.
    /// </summary>
    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], true, false);
    }
    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod, bool exclusive, bool dontUpdateUnlessNew)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], exclusive, dontUpdateUnlessNew);
    }
    public OpinionModifier AddOpinionMod(OpinionModifierEnum mod, bool exclusive)
    {
        return AddOpinionMod(DynamicDataManager.Instance.OpinionModifiers[mod], exclusive, false);
    }

    public OpinionModifier AddOpinionMod(OpinionModifierData mod)
    {
        return AddOpinionMod(mod, true, false);
    }

    /// <summary>
    /// Keeps at most one modifier per type: an existing one is returned untouched when
    /// dontUpdateUnlessNew is set, or otherwise removed so the fresh modifier replaces it and its
    /// state starts over.
    /// </summary>
    public OpinionModifier AddOpinionMod(OpinionModifierData mod, bool exclusive, bool dontUpdateUnlessNew)
    {
        OpinionModifier newMod = new OpinionModifier(mod);
        OpinionModifier opinion = OpinionMods.Find(f => f.Data.Type == mod.Type);
        if (opinion != null)
        {
            if (dontUpdateUnlessNew)
            {
                return opinion;
            }
            else
            {
                OpinionMods.Remove(opinion);
            }
        }
        OpinionMods.Add(newMod);
        return newMod;
    }

    /// <summary>
    /// Returns a copy, so callers may iterate it while modifiers are added or removed here.
    /// </summary>
    public List<OpinionModifier> GetAllOpinions()
    {
        return new List<OpinionModifier>(OpinionMods);
    }

    /// <summary>
    /// Decrementing i after RemoveAt keeps the loop from skipping the element that shifts into the
    /// freed slot.
    /// </summary>
    public void UpdateLogic()
    {
        for (int i = 0; i < OpinionMods.Count; i++)
        {
            if (OpinionMods[i].UpdateLogic())
            {
                OpinionModifierEnum expiredType = OpinionMods[i].Data.Type;
                OpinionMods.RemoveAt(i--);
                switch (expiredType)
                {
                    // An expired diplomacy or governance modifier is re-added at once, with its
                    // value set to Them's ruler stat divided by the value the new modifier starts
                    // with; for example, diplomacy 12 over a starting value of 4 gives 3. Other
                    // types simply expire.
                    case OpinionModifierEnum.DiplomacyOpinion:
                        OpinionModifierData op = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.DiplomacyOpinion];
                        OpinionModifier mod = SimHouseDataManager.Instance.HouseRep[Us.UNIQUE_ID][Them.UNIQUE_ID].AddOpinionMod(op);
                        mod.CurrentValue = Them.PersonInCharge.Stats.Diplomacy / mod.CurrentValue;
                        break;
                    case OpinionModifierEnum.GovernanceOpinion:
                        OpinionModifierData op2 = DynamicDataManager.Instance.OpinionModifiers[OpinionModifierEnum.GovernanceOpinion];
                        OpinionModifier mod2 = SimHouseDataManager.Instance.HouseRep[Us.UNIQUE_ID][Them.UNIQUE_ID].AddOpinionMod(op2);
                        mod2.CurrentValue = Them.PersonInCharge.Stats.Governance / mod2.CurrentValue;
                        break;
                }
            }
        }
    }
    public void RemoveAllOpinions()
    {
        // Replaces the list, so copies handed out by GetAllOpinions keep the old entries.
        OpinionMods = new List<OpinionModifier>();
    }
    public void RemoveOpinionsByType(OpinionModifierEnum type)
    {
        RemoveOpinionsByType(new OpinionModifierEnum[] { type });
    }
    public void RemoveOpinionsByType(params OpinionModifierEnum[] types)
    {
        // An empty types array removes nothing.
        OpinionMods.RemoveAll(o => types.Contains(o.Data.Type));
        for (int i = 0; i < OpinionMods.Count; i++)
        {
            if (types.Contains(OpinionMods[i].Data.Type))
            {
                OpinionMods[i] = null;
                OpinionMods.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Sum of current values; an empty list gives 0, which GetRelationshipStatus reports as
    /// NEUTRAL.
    /// </summary>
    public float Rep
    {
        get
        {
            return OpinionMods.Sum(o => o.CurrentValue);
        }
    }

    /// <summary>
    /// The bands use strict greater-than: exactly 80 is FRIENDLY, exactly 20 is NEUTRAL, exactly
    /// -20 is UNFRIENDLY, and -80 or below is SEETHING_HATRED. Rep is summed again for each
    /// comparison reached.
    /// </summary>
    public HouseRelationship GetRelationshipStatus()
    {
        if (Rep > 80)
        {
            return HouseRelationship.GREAT_FRIENDS;
        }
        else if (Rep > 20)
        {
            return HouseRelationship.FRIENDLY;
        }
        else if (Rep > -20)
        {
            return HouseRelationship.NEUTRAL;
        }
        else if (Rep > -80)
        {
            return HouseRelationship.UNFRIENDLY;
        }
        else
        {
            return HouseRelationship.SEETHING_HATRED;
        }
    }
    /// <summary>
    /// Writes the Us id, the Them id, the count, then each modifier; LoadData reads in the same
    /// order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Us.UniqueHouseId);
        writer.Write(Them.UniqueHouseId);
        writer.Write<int>(OpinionMods.Count);
        foreach (OpinionModifier opinionMod in OpinionMods)
        {
            opinionMod.SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        string us = reader.Read<string>();
        string them = reader.Read<string>();
        // A null or empty id leaves Us or Them as it was; any other id must be a key in Houses.
        if (us != "" && us != null)
        {
            Us = SimHouseDataManager.Instance.Houses[us];
        }
        if (them != "" && them != null)
        {
            Them = SimHouseDataManager.Instance.Houses[them];
        }
        int count = reader.Read<int>();
        // The list is rebuilt, so loading discards any modifiers held before.
        OpinionMods = new List<OpinionModifier>();
        for (int i = 0; i < count; i++)
        {
            // Each modifier starts with null data and is filled by its own LoadData.
            OpinionModifier data = new OpinionModifier(null);
            data.LoadData(reader);
            OpinionMods.Add(data);
        }
    }
}
