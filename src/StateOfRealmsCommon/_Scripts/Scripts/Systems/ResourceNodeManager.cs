/*
 * Rolls the monthly regional world events for every city and keeps the growing odds for the
 * realm-wide ones. The constructor hooks Instance_OnEndOfMonth onto EventManager's month-end
 * event, and OnRealmUnloaded removes it. Each month the handler first rolls per-city bandit, void
 * and blight events. It then raises the chance counters, and when a roll succeeds it gives that
 * event to the first qualifying city in a random order and lowers or resets the counter. Cities of
 * visible kingdoms showing no iconed event then get one random filler event, and SaveData and
 * LoadData carry the counters across saves in one fixed order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourceNodeManager
{
    /// <summary>
    /// Writes the seven counters in the same order LoadData reads them; reordering either side
    /// shifts every value into the wrong field.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(ChanceAtRareResource);
        writer.Write(ChanceAtTournament);
        writer.Write(ChanceAtFair);
        writer.Write(ChanceAtNobleBanquet);
        writer.Write(ChanceAtSandstorm);
        writer.Write(ChanceAtBlizzard);
        writer.Write(ChanceAtUndead);
    }

    public void LoadData(ES2Reader reader)
    {
        // Saves whose header version is older than this build number hold none of these counters,
        // so nothing is read and the field defaults below stay in place.
        if (SaveLoadManager.Instance.CurSaveFileHeader.VersionNum >= Boot.AddedResourceManagerToSavesBuildNumber)
        {
            ChanceAtRareResource = reader.Read<int>();
            ChanceAtTournament = reader.Read<int>();
            ChanceAtFair = reader.Read<int>();
            ChanceAtNobleBanquet = reader.Read<int>();
            ChanceAtSandstorm = reader.Read<int>();
            ChanceAtBlizzard = reader.Read<int>();
            ChanceAtUndead = reader.Read<int>();
        }
    }

    /// <summary>
    /// Percent counters compared with an integer Random.Range(0, 100) roll using &lt;=, so a value
    /// v gives a (v + 1) in 100 chance; for example 5 succeeds on rolls 0..5, which is 6%. A
    /// negative value never succeeds until it climbs back to 0.
    /// </summary>
    public int ChanceAtRareResource = 5;
    public int ChanceAtTournament = 3;
    public int ChanceAtFair = 3;
    public int ChanceAtNobleBanquet = 3;
    public int ChanceAtSandstorm = 5;
    public int ChanceAtBlizzard = 5;
    public int ChanceAtUndead = 10;

	public ResourceNodeManager()
	{
        // Every constructed manager reacts to month ends from here on, until OnRealmUnloaded
        // removes the handler.
        EventManager.Instance.OnEndOfMonth += Instance_OnEndOfMonth;

    }

    private void Instance_OnEndOfMonth()
    {
        // Bandit event length in days; twice this length after a city's last bandit event forms a
        // cooldown window that lowers its bandit odds.
        int banditActivityLength = DynamicDataManager.Instance.RegionalWorldEventData[RegionalWorldEventEnum.BanditActivity].LengthOfEvent;
        foreach (var city in RealmSimManager.Instance.GetCities())
        {
            List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
            // Only cities showing fewer than three events with a non-empty icon, and no bandit
            // event already, can roll for bandits.
            if (events.FindAll(d => d.EventData.EventIcon != "").Count < 3)
            {
                if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.BanditActivity) == null)
                {
                    float percentChance = 0;
                    float diminishingPercentChance = 0;
                    // Inside the cooldown window the chance is cut by half a point per remaining
                    // day: with length 30, last bandit day 100 and today 130, the window ends at
                    // 160, so 30 days remain and 15 points are subtracted.
                    if (WorldInfo.Instance.CurrentDaySinceStartOfTime < city.LastDayOfBanditActivity + (banditActivityLength * 2))
                    {
                        diminishingPercentChance = ((city.LastDayOfBanditActivity + (banditActivityLength * 2)) - WorldInfo.Instance.CurrentDaySinceStartOfTime) * .5f;
                    }
                    if (diminishingPercentChance > -100)
                    {
                        // War adds 10, a decent economy 5 and thriving trade 10; in the example
                        // above, war plus economy gives 15, and minus 15 leaves 0, so the roll
                        // cannot succeed.
                        if (RealmSimManager.Instance.GetIsInActiveWar(city.Ruler)) { percentChance += 10; }

                        if (city.CityResources.DoWeHaveADecentEconomy()) { percentChance += 5; }

                        if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.ThrivingTrade) != null) { percentChance += 10; }

                        // The bonus sum is capped at 40 before the cooldown cut is taken off.
                        if (UnityEngine.Random.Range(0f, 100f) < Mathf.Min(40,percentChance) - diminishingPercentChance)
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.BanditActivity, city);
                            // Records the day so that the next cooldown window starts from this
                            // event.
                            city.LastDayOfBanditActivity = WorldInfo.Instance.CurrentDaySinceStartOfTime;
                        }
                    }
                }
            }

            // Void breach and voidspawn each get their own 3% roll, or 5% while the scourge world
            // state is anything but None. Unlike bandits, these ignore the three-event limit and
            // only respect the city's excluded events.
            int voidspawnChance = 3;
            if (RealmSimManager.Instance.ScourgeDragonManager.WorldState != ScourgeWorldState.None) { voidspawnChance += 2; }
            if (UnityEngine.Random.Range(0, 100) < voidspawnChance && !city.ExcludedEvents.Contains(RegionalWorldEventEnum.VoidBreach))
            {
                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.VoidBreach, city);
            }
            if (UnityEngine.Random.Range(0, 100) < voidspawnChance && !city.ExcludedEvents.Contains(RegionalWorldEventEnum.VoidspawnActivity))
            {
                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.VoidspawnActivity, city);
            }

            //blighted chance
            if (RealmSimManager.Instance.ScourgeDragonManager.WorldState != ScourgeWorldState.None)
            {
                // Blight is rolled only outside ScourgeWorldState.None: 5% base, +45 with an
                // active dragon attack and +10 with an active void breach, so at most 60%.
                float blightChance = 5;
                if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.DragonAttack) != null) { blightChance += 45; }
                if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.VoidBreach) != null) { blightChance += 10; }
                if (UnityEngine.Random.Range(0f, 100f) < blightChance && !city.ExcludedEvents.Contains(RegionalWorldEventEnum.BlightedActivity))
                {
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.BlightedActivity, city);
                }
            }
        }

        // Rare resource odds grow by 5 each month; starting from 5, the first roll succeeds on
        // 0..10, an 11% chance.
        ChanceAtRareResource += 5;
        if (UnityEngine.Random.Range(0, 100) <= ChanceAtRareResource)
        {
            // The 15-point penalty is taken as soon as the roll succeeds, even if no city is
            // found; for example 10 drops to -5, so the next month sits at 0, a 1% chance.
            ChanceAtRareResource -= 15;
            // A null result means no city was found, and nothing is granted.
            CityDetails cityToAdd = RealmSimManager.Instance.GetRandomCityLessThanNumEvents(3);
            if (cityToAdd != null)
            {
                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.RareResourceDiscovered, cityToAdd);
                Debug.Log("Rare resource was just discovered in " + cityToAdd.CityNameDisplay);

                // Rolls 0..33 (34 values) add 100 aether, 34..66 add 100 gems and 67..99 add 100
                // gold, so aether is slightly favoured.
                int value = UnityEngine.Random.Range(0, 100);
                if (value <= 33)
                {
                    cityToAdd.CityResources.GetResource(ResourceId.Aether).ResourceCur += 100;
                }
                else if (value <= 66)
                {
                    cityToAdd.CityResources.GetResource(ResourceId.Gems).ResourceCur += 100;
                }
                else
                {
                    cityToAdd.CityResources.GetResource(ResourceId.Gold).ResourceCur += 100;
                }
            }
        }

        // Sandstorm odds grow by 2 a month and reset to 0 only when a city without the exclusion
        // takes the event; if every city excludes it, the counter keeps climbing.
        ChanceAtSandstorm += 2;
        if (UnityEngine.Random.Range(0, 100) <= ChanceAtSandstorm)
        {
            foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
            {
                if (!city.ExcludedEvents.Contains(RegionalWorldEventEnum.SandStorm))
                {
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.SandStorm, city);
                    ChanceAtSandstorm = 0;
                    break;
                }
            }
        }

        // Uses the same scheme as the sandstorm above, for blizzards.
        ChanceAtBlizzard += 2;
        if (UnityEngine.Random.Range(0, 100) <= ChanceAtBlizzard)
        {
            foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
            {
                if (!city.ExcludedEvents.Contains(RegionalWorldEventEnum.Blizzard))
                {
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Blizzard, city);
                    ChanceAtBlizzard = 0;
                    break;
                }
            }
        }

        // Undead odds grow by 3 a month. The event goes to the first city, in random order, that
        // doesn't exclude it, shows at most two iconed events and has none of the listed clashing
        // events.
        ChanceAtUndead += 3;
        if (UnityEngine.Random.Range(0, 100) <= ChanceAtUndead)
        {
            foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
            {
                if (!city.ExcludedEvents.Contains(RegionalWorldEventEnum.UndeadActivity))
                {
                    List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
                    if (events.FindAll(d => d.EventData.EventIcon != "").Count <= 2)
                    {
                        if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.BlightedActivity || d.EventData.EventId == RegionalWorldEventEnum.ThrivingTrade ||
                        d.EventData.EventId == RegionalWorldEventEnum.NobleBanquet || d.EventData.EventId == RegionalWorldEventEnum.Tournament ||
                        d.EventData.EventId == RegionalWorldEventEnum.VoidBreach || d.EventData.EventId == RegionalWorldEventEnum.VoidspawnActivity) == null)
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.UndeadActivity, city);
                            // Only a placed event costs 15 points; a search that finds no city
                            // keeps the raised odds for next month.
                            ChanceAtUndead -= 15;
                            break;
                        }
                    }
                }
            }
        }

        // Banquets, tournaments and fairs build up and roll only while the scourge world state is
        // None; otherwise their counters stay frozen.
        if (RealmSimManager.Instance.ScourgeDragonManager.WorldState == ScourgeWorldState.None)
        {
            ChanceAtNobleBanquet += 1;
            if (UnityEngine.Random.Range(0, 100) <= ChanceAtNobleBanquet)
            {
                foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
                {
                    // A city qualifies with a decent economy, or without one when the ruler trait
                    // check for Extravagant, Greedy or Insane passes.
                    var decentEcon = city.CityResources.DoWeHaveADecentEconomy();
                    if (!decentEcon && !city.Ruler.CheckIfRulerHasTraits(new List<RulerTraitsEnum>() { RulerTraitsEnum.Extravagant, RulerTraitsEnum.Greedy, RulerTraitsEnum.Insane }))
                        continue;

                    List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
                    if (events.FindAll(d => d.EventData.EventIcon != "").Count <= 2)
                    {
                        if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.DragonAttack || d.EventData.EventId == RegionalWorldEventEnum.AtWar ||
                        d.EventData.EventId == RegionalWorldEventEnum.BlightedActivity || d.EventData.EventId == RegionalWorldEventEnum.VoidBreach ||
                        d.EventData.EventId == RegionalWorldEventEnum.VoidspawnActivity || d.EventData.EventId == RegionalWorldEventEnum.Scourge ||
                        d.EventData.EventId == RegionalWorldEventEnum.UndeadActivity) == null)
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.NobleBanquet, city);
                            ChanceAtNobleBanquet = 0;

                            // A banquet held without a decent economy adds a civilian opinion
                            // modifier of -20 that ends 300 days from today.
                            if (!decentEcon)
                            {
                                var opinion = city.ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.GeneralCivilianOpinion);
                                opinion.CurrentValue = -20f;
                                opinion.LastDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + 300;
                            }
                            break;
                        }
                    }
                }
            }

            ChanceAtTournament += 1;
            if (UnityEngine.Random.Range(0, 100) <= ChanceAtTournament)
            {
                foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
                {
                    // Tournaments need peace and a good economy, where fairs need only a decent
                    // one, and they skip cities with plague or any of the listed hostile events.
                    if (!RealmSimManager.Instance.GetIsInActiveWar(city.Ruler) && city.CityResources.DoWeHaveAGoodEconomy())
                    {
                        List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
                        if (events.FindAll(d => d.EventData.EventIcon != "").Count <= 2)
                        {
                            if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.Plague || d.EventData.EventId == RegionalWorldEventEnum.DragonAttack || d.EventData.EventId == RegionalWorldEventEnum.AtWar ||
                            d.EventData.EventId == RegionalWorldEventEnum.BlightedActivity || d.EventData.EventId == RegionalWorldEventEnum.VoidBreach ||
                            d.EventData.EventId == RegionalWorldEventEnum.VoidspawnActivity || d.EventData.EventId == RegionalWorldEventEnum.Scourge ||
                            d.EventData.EventId == RegionalWorldEventEnum.UndeadActivity) == null)
                            {
                                WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Tournament, city);
                                ChanceAtTournament = 0;
                                break;
                            }
                        }
                    }
                }
            }

            ChanceAtFair += 1;
            // This if has no braces, so the roll guards the whole foreach below it.
            if (UnityEngine.Random.Range(0, 100) <= ChanceAtFair)
            foreach (var city in RealmSimManager.Instance.GetCitiesInRandomOrder())
            {
                if (!RealmSimManager.Instance.GetIsInActiveWar(city.Ruler) && city.CityResources.DoWeHaveADecentEconomy())
                {
                    List<RegionalWorldEvent> events = WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
                    if (events.FindAll(d => d.EventData.EventIcon != "").Count <= 2)
                    {
                        if (events.Find(d => d.EventData.EventId == RegionalWorldEventEnum.Plague || d.EventData.EventId == RegionalWorldEventEnum.DragonAttack || d.EventData.EventId == RegionalWorldEventEnum.AtWar ||
                        d.EventData.EventId == RegionalWorldEventEnum.BlightedActivity || d.EventData.EventId == RegionalWorldEventEnum.VoidBreach ||
                        d.EventData.EventId == RegionalWorldEventEnum.VoidspawnActivity || d.EventData.EventId == RegionalWorldEventEnum.Scourge ||
                        d.EventData.EventId == RegionalWorldEventEnum.UndeadActivity) == null)
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Fair, city);
                            ChanceAtFair = 0;
                            break;
                        }
                    }
                }
            }
        }

        // Runs every month whatever the counters say: each city of a visible kingdom showing no
        // iconed event gets one of five filler events.
        foreach (var city in RealmSimManager.Instance.GetCities())
        {
            if (city.kingdom.IsVisible)
            {
                if (WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId).FindAll(d => d.EventData.EventIcon != "").Count == 0)
                {
                    // Range(0, 5) yields 0..4, so each filler event has a 1 in 5 chance.
                    switch (UnityEngine.Random.Range(0, 5))
                    {
                        case 0:
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.BanditActivity, city);
                            break;
                        case 1:
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.UndeadActivity, city);
                            break;
                        case 2:
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Patrols, city);
                            break;
                        case 3:
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.EncroachingWildlife, city);
                            break;
                        case 4:
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.ThrivingTrade, city);
                            break;
                    }
                }
            }
        }
    }

    ~ResourceNodeManager()
    {
        OnRealmUnloaded();
    }

    /// <summary>The manager stops handling the run's events: its realm is torn down (RealmSimManager.OnDestroy).</summary>
    public void OnRealmUnloaded()
    {
        EventManager.Instance.OnEndOfMonth -= Instance_OnEndOfMonth;
    }

    public void AdvanceDay()
	{
    }
}
