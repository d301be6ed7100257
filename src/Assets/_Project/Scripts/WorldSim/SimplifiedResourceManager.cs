/*
 * Keeps one city's resource trackers, which SetCity must create before any other call, since every
 * method indexes them directly. AdvanceDay updates every 25 to 29 days: each resource drifts up or
 * down from a d20 roll shifted by the resource kind and the city's active regional events, and
 * then the ThrivingTrade event is removed or added from the results. RaidCheckLogic handles raids
 * and shortages for grain, wood, stone and iron, and a shortage makes the matching _RunLowOn
 * method ask RealmSimManager for a trade at double price. RequestTradeDeal carries out a purchase
 * from another city, paying with this city's wealth and capping the amount at what it can afford.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimplifiedResourceManager : ICityResourceManager
{
    /// <summary>
    /// Per-resource trackers filled by SetCity; lookups below throw for a key SetCity did not
    /// create.
    /// </summary>
    private Dictionary<ResourceId, ResourceTracker> Resources = new Dictionary<ResourceId, ResourceTracker>();
    private CityDetails City;
    private List<ResourceId> PreferredResources = new List<ResourceId>();

    /// <summary>
    /// Day on or after which AdvanceDay next updates; -1 lets the first call update on any
    /// non-negative day.
    /// </summary>
    private int NextUpdateDay = -1;
    
    /// <summary>
    /// CurPercent thresholds: above 0.5 on the five checked resources counts as a good economy,
    /// above 0.35 on four counts as decent.
    /// </summary>
    private static float GOOD_ECONOMY_VALUE = 0.5f;
    private static float DECENT_ECONOMY_VALUE = 0.35f;

    public void AdvanceDay()
    {
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextUpdateDay)
        {
            // The next update lands 25 to 29 days later, since integer Random.Range excludes 30;
            // the date advances even when the event check below skips the update.
            NextUpdateDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(25, 30);

            var regionalEffects = WorldInfo.Instance.GetActiveRegionalEvents(City.UniqueId);

            // With three or more active regional events, no resource changes and ThrivingTrade is
            // left as it is for this cycle.
            if(regionalEffects.Count < 3)
            {
                bool hasRareResourcesDiscovered = regionalEffects.Find(df => df.EventData.EventId == RegionalWorldEventEnum.RareResourceDiscovered) != null;

                bool isStillGoodEconomy = true;

                foreach (ResourceTracker r in Resources.Values)
                {
                    // Raw roll 1 to 20; the shifts below can push it outside that range.
                    int chanceHigherOrLower = UnityEngine.Random.Range(1, 21);

                    bool needsChecked = true;

                    // Grain, wood, stone and iron are biased down by 1; because the big branches
                    // match exactly 1 and 20, a raw 2 becomes 1 and risks a large loss, while a
                    // raw 1 becomes 0 and (without events) only loses 3.
                    switch (r.ResourceId)
                    {
                        case ResourceId.Grain:
                        case ResourceId.Wood:
                        case ResourceId.Stone:
                        case ResourceId.Iron:
                            
							chanceHigherOrLower -= 1;
                            
                            break;

                        // The two monster-head resources skip the big branches; they get +3 with a
                        // rare-resource event active, which also adds 1 in the event loop, so
                        // ignoring other events a raw 6 or more reaches 10 and gains. Without it
                        // they get -5 and need a raw 15 or more.
                        case ResourceId.FeatherSerpentHead:
                        case ResourceId.HydraHead:
                            
                            needsChecked = false;

                            if (hasRareResourcesDiscovered)
                            {
                                chanceHigherOrLower += 3;
                            }
                            else
                            {
                                chanceHigherOrLower -= 5;
                            }
                            break;
                    }

                    // Each active event shifts the roll by one: disasters push it down and also
                    // mark the economy as no longer good, pressures push it down, recovery and
                    // festive events push it up, and unlisted events change nothing.
                    for (int i = 0; i < regionalEffects.Count; i++)
                    {
                        switch (regionalEffects[i].EventData.EventId)
                        {
                            case RegionalWorldEventEnum.Rebellion:
                            case RegionalWorldEventEnum.Razed:
                            case RegionalWorldEventEnum.Pillaged:
                            case RegionalWorldEventEnum.Plague:
                            case RegionalWorldEventEnum.Sickness:
                            case RegionalWorldEventEnum.Famine:
                            case RegionalWorldEventEnum.DragonAttack:
                                isStillGoodEconomy = false;
                                chanceHigherOrLower -= 1;
                                break;

                            case RegionalWorldEventEnum.AtWar:
                            case RegionalWorldEventEnum.ResourceWar:
                            case RegionalWorldEventEnum.Scourge:
                            case RegionalWorldEventEnum.ResourceDispute:
                            case RegionalWorldEventEnum.KingdomWar:
                            case RegionalWorldEventEnum.HouseWar:
                            case RegionalWorldEventEnum.CivilianUnrest:
                            case RegionalWorldEventEnum.Revolt:
                            case RegionalWorldEventEnum.Besieged:
                            case RegionalWorldEventEnum.Monsoon:
                            case RegionalWorldEventEnum.Blizzard:
                            case RegionalWorldEventEnum.Lockdown:
                            case RegionalWorldEventEnum.BanditActivity:
                                chanceHigherOrLower -= 1;
                                break;

                            case RegionalWorldEventEnum.PostWar:
                            case RegionalWorldEventEnum.PostScourge:
                            case RegionalWorldEventEnum.Succession:
                            case RegionalWorldEventEnum.CityRebuilt:
                            case RegionalWorldEventEnum.RareResourceDiscovered:
                            case RegionalWorldEventEnum.Tournament:
                            case RegionalWorldEventEnum.Fair:
                            case RegionalWorldEventEnum.NobleBanquet:
                            case RegionalWorldEventEnum.GreatHunt:
                            case RegionalWorldEventEnum.Rebuilding:
                            case RegionalWorldEventEnum.Repairs:
                            case RegionalWorldEventEnum.SpoilsOfWar:
                            case RegionalWorldEventEnum.NewGovernment:
                                chanceHigherOrLower += 1;
                                break;
                        }
                    }

                    int totalToChange = 0;

                    if (needsChecked)
                    {
                        // A shifted 1 rerolls, giving -10 on another 1 and -5 otherwise; a shifted
                        // 20 rerolls, giving +6 on a 1 and +5 otherwise; 10 or more gives +3, and
                        // below 10 gives -3.
                        if (chanceHigherOrLower == 1)
                        {
                            chanceHigherOrLower = UnityEngine.Random.Range(1, 21);
                            if (chanceHigherOrLower == 1)
                            {
                                totalToChange = -10;
                            }
                            else
                            {
                                totalToChange = -5;
                            }
                        }
                        else if (chanceHigherOrLower == 20)
                        {
                            chanceHigherOrLower = UnityEngine.Random.Range(1, 21);
                            if (chanceHigherOrLower == 1)
                            {
                                totalToChange = 6;
                            }
                            else
                            {
                                totalToChange = 5;
                            }
                        }
                        else if (chanceHigherOrLower >= 10)
                        {
                            totalToChange = 3;
                        }
                        else
                        {
                            totalToChange = -3;
                        }
                    }
                    else
                    {
                        // Monster heads only ever move by 3 in either direction.
                        if (chanceHigherOrLower >= 10)
                        {
                            totalToChange = 3;
                        }
                        else
                        {
                            totalToChange = -3;
                        }
                    }

                    // The tracker always receives a positive amount, with the sign choosing
                    // between AddResource and RemoveResource.
                    if (totalToChange > 0)
                    {
                        r.AddResource(totalToChange);
                    }
                    else if (totalToChange < 0)
                    {
                        r.RemoveResource(totalToChange * -1);
                    }
                }
                
                // A disaster event removes ThrivingTrade; otherwise it is added when the economy
                // is good, and left unchanged when it is not.
                if (!isStillGoodEconomy)
                {
                    WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.ThrivingTrade, City);
                }
                else if (DoWeHaveAGoodEconomy())
                {
                    WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.ThrivingTrade, City);
                }
            }
        }
    }


    public bool DoWeHaveAGoodEconomy()
    {
        // True only when grain, iron, meat, wood and stone all have CurPercent above 0.5.
        return (Resources[ResourceId.Grain].CurPercent > GOOD_ECONOMY_VALUE) && (Resources[ResourceId.Iron].CurPercent > GOOD_ECONOMY_VALUE) && (Resources[ResourceId.Meat].CurPercent > GOOD_ECONOMY_VALUE) && (Resources[ResourceId.Wood].CurPercent > GOOD_ECONOMY_VALUE) && (Resources[ResourceId.Stone].CurPercent > GOOD_ECONOMY_VALUE);
    }

    public bool DoWeHaveADecentEconomy()
    {
        // The same test at 0.35 on four resources; stone is not checked here.
        return (Resources[ResourceId.Grain].CurPercent > DECENT_ECONOMY_VALUE) && (Resources[ResourceId.Iron].CurPercent > DECENT_ECONOMY_VALUE) && (Resources[ResourceId.Meat].CurPercent > DECENT_ECONOMY_VALUE) && (Resources[ResourceId.Wood].CurPercent > DECENT_ECONOMY_VALUE);
    }

    public ResourceTracker FindResourceWeNeedTheMost(ResourceId exclude)
    {
        // Returns the grain tracker whatever exclude is.
        return Resources[ResourceId.Grain];
    }

    public CityDetails GetCity()
    {
        return City;
    }

    public ResourceTracker GetResource(ResourceId id)
    {
        return Resources[id];
    }

    public float OnCitySizeUpdate()
    {
        // Sets every tracker's ResourceMax from the city size, 100 for small, 110 for medium and
        // 120 for large; any other size leaves maxima unchanged, and the method always returns 0.
        switch (City.Size)
        {
            case CitySize.Small:
            {
                foreach (ResourceTracker r in Resources.Values)
                {
                    r.ResourceMax = 100;
                }

                break;
            }
            case CitySize.Medium:
            {
                foreach (ResourceTracker r in Resources.Values)
                {
                    r.ResourceMax = 110;
                }

                break;
            }

            case CitySize.Large:
            {
                foreach (ResourceTracker r in Resources.Values)
                {
                    r.ResourceMax = 120;
                }

                break;
            }
        }

        return 0;
    }

    public void RaidCheckLogic()
    {
        // Each of grain, wood, stone and iron gets the same steps: a non-zero NextDayOfRaid sends
        // the tracker to City.RaidForResource; a CurPercent under ResourceMinNeededPercent adds
        // one low day and starts a double-price purchase; a healthy level resets the low-day count
        // to 0.
        if (Resources[ResourceId.Grain].NextDayOfRaid != 0)
        {
            City.RaidForResource(Resources[ResourceId.Grain]);
        }
        if (Resources[ResourceId.Grain].CurPercent < Resources[ResourceId.Grain].ResourceMinNeededPercent)
        {
            Resources[ResourceId.Grain].DaysRunningLow++;
            _RunLowOnGrainTradeLogic();
        }
        else
        {
            Resources[ResourceId.Grain].DaysRunningLow = 0;
        }

        if (Resources[ResourceId.Wood].NextDayOfRaid != 0)
        {
            City.RaidForResource(Resources[ResourceId.Wood]);
        }
        if (Resources[ResourceId.Wood].CurPercent < Resources[ResourceId.Wood].ResourceMinNeededPercent)
        {
            Resources[ResourceId.Wood].DaysRunningLow++;
            _RunLowOnWoodTradeLogic();
        }
        else
        {
            Resources[ResourceId.Wood].DaysRunningLow = 0;
        }
        
        if (Resources[ResourceId.Stone].NextDayOfRaid != 0)
        {
            City.RaidForResource(Resources[ResourceId.Stone]);
        }
        if (Resources[ResourceId.Stone].CurPercent < Resources[ResourceId.Stone].ResourceMinNeededPercent)
        {
            Resources[ResourceId.Stone].DaysRunningLow++;
            _RunLowOnStoneTradeLogic();
        }
        else
        {
            Resources[ResourceId.Stone].DaysRunningLow = 0;
        }
        
        if (Resources[ResourceId.Iron].NextDayOfRaid != 0)
        {
            City.RaidForResource(Resources[ResourceId.Iron]);
        }
        if (Resources[ResourceId.Iron].CurPercent < Resources[ResourceId.Iron].ResourceMinNeededPercent)
        {
            Resources[ResourceId.Iron].DaysRunningLow++;
            _RunLowOnIronTradeLogic();
        }
        else
        {
            Resources[ResourceId.Iron].DaysRunningLow = 0;
        }
    }

    /// <summary>
    /// Buys resourceId from otherCity and returns how much this city still desires afterwards, or 0
    /// when this city lacks the resource or the seller has nothing tradeable at priceMult.
    /// </summary>
    public float RequestTradeDeal(ResourceId resourceId, CityDetails otherCity, float priceMult)
    {
        // The bought resource is looked up through City, while wealth comes from this manager's
        // own table.
        ResourceTracker resource = City.GetResource(resourceId);
        ResourceTracker otherResource = otherCity.GetResource(resourceId);

        if (resource == null)
        {
            return 0;
        }

        var hasNeed = resource.GetMinAmountNeeded() > 0;

        var tradedAmount = otherResource.GetTradeableAmount(priceMult);
        
        if (tradedAmount > 0)
        {
            // Never buys more than this city desires.
            tradedAmount = Mathf.Min(resource.GetAmountDesired(), tradedAmount);

            float cost = tradedAmount * otherCity.GetSellCostOfResource(resourceId) * priceMult;

            // With too little wealth, the amount and the cost are scaled by the affordable
            // fraction and all wealth is spent; for example, wealth 30 against a cost of 60 for 10
            // units gives a fraction of 0.5, so 5 units are bought for 30.
            if (Resources[ResourceId.Wealth].ResourceCur < cost)
            {
                float percMult = Resources[ResourceId.Wealth].ResourceCur / cost;
                tradedAmount *= percMult;
                Resources[ResourceId.Wealth].ResourceCur = 0;
                cost *= percMult;
            }
            else
            {
                Resources[ResourceId.Wealth].RemoveResource(cost);
            }
            
            ResourceTracker otherWealth = otherCity.GetResource(ResourceId.Wealth);
            // The seller is paid only when it tracks wealth; the buyer pays either way.
            if (otherWealth != null)
            {
                otherWealth.AddResource(cost);
            }
            
            resource.AddResource(tradedAmount);
            

            otherResource.RemoveResource(tradedAmount);

            return resource.GetAmountDesired();
        }

        return 0;
    }

    private float GetStartingResourceAmount(ResourceId resource)
    {
        // A uniform float from 35 to 75, the same range for every resource; the id is not used.
        return UnityEngine.Random.Range(35f, 75f);
    }
    public void SetCity(CityDetails city)
    {
        City = city;
        // Creates a new tracker for each enum value 0 through 17, replacing any existing tracker
        // at those keys, so a second call resets those amounts.
        for (int i = 0, j = 18; i < j; i++)
        {
            Resources[(ResourceId)i] = new ResourceTracker();
        }


        // Aether and gold start empty, and every other listed resource gets a random 35 to 75;
        // ResourceId is set on each tracker because AdvanceDay switches on it.
        Resources[ResourceId.Aether].ResourceName = "Aether Crystals";
        Resources[ResourceId.Aether].ResourceCur = 0;
        Resources[ResourceId.Aether].ResourceId = ResourceId.Aether;

        Resources[ResourceId.Gold].ResourceName = "Gold Ore";
        Resources[ResourceId.Gold].ResourceCur = 0;
        Resources[ResourceId.Gold].ResourceId = ResourceId.Gold;

        Resources[ResourceId.Ale].ResourceName = "Ale";
        Resources[ResourceId.Ale].ResourceCur = GetStartingResourceAmount(ResourceId.Ale);
        Resources[ResourceId.Ale].ResourceId = ResourceId.Ale;

        Resources[ResourceId.Fish].ResourceName = "Fish";
        Resources[ResourceId.Fish].ResourceCur = GetStartingResourceAmount(ResourceId.Fish);
        Resources[ResourceId.Fish].ResourceId = ResourceId.Fish;

        Resources[ResourceId.Furs].ResourceName = "Pelts";
        Resources[ResourceId.Furs].ResourceCur = GetStartingResourceAmount(ResourceId.Furs);
        Resources[ResourceId.Furs].ResourceId = ResourceId.Furs;

        Resources[ResourceId.Cloth].ResourceName = "Cloth";
        Resources[ResourceId.Cloth].ResourceCur = GetStartingResourceAmount(ResourceId.Cloth);
        Resources[ResourceId.Cloth].ResourceId = ResourceId.Cloth;

        Resources[ResourceId.Gems].ResourceName = "Gems";
        Resources[ResourceId.Gems].ResourceCur = GetStartingResourceAmount(ResourceId.Gems);
        Resources[ResourceId.Gems].ResourceId = ResourceId.Gems;

        Resources[ResourceId.Grain].ResourceName = "Grain";
        Resources[ResourceId.Grain].ResourceCur =  GetStartingResourceAmount(ResourceId.Grain);
        Resources[ResourceId.Grain].ResourceId = ResourceId.Grain;

        Resources[ResourceId.Iron].ResourceName = "Iron";
        Resources[ResourceId.Iron].ResourceCur = GetStartingResourceAmount(ResourceId.Iron);
        Resources[ResourceId.Iron].ResourceId = ResourceId.Iron;

        Resources[ResourceId.Meat].ResourceName = "Meat";
        Resources[ResourceId.Meat].ResourceCur = GetStartingResourceAmount(ResourceId.Meat);
        Resources[ResourceId.Meat].ResourceId = ResourceId.Meat;

        Resources[ResourceId.Medicine].ResourceName = "Medicine";
        Resources[ResourceId.Medicine].ResourceCur = GetStartingResourceAmount(ResourceId.Medicine);
        Resources[ResourceId.Medicine].ResourceId = ResourceId.Medicine;

        Resources[ResourceId.Military].ResourceName = "Military";
        Resources[ResourceId.Military].ResourceCur = GetStartingResourceAmount(ResourceId.Military);
        Resources[ResourceId.Military].ResourceId = ResourceId.Military;

        Resources[ResourceId.Salt].ResourceName = "Salt";
        Resources[ResourceId.Salt].ResourceCur = GetStartingResourceAmount(ResourceId.Salt);
        Resources[ResourceId.Salt].ResourceId = ResourceId.Salt;

        Resources[ResourceId.Spice].ResourceName = "Spice";
        Resources[ResourceId.Spice].ResourceCur = GetStartingResourceAmount(ResourceId.Spice);
        Resources[ResourceId.Spice].ResourceId = ResourceId.Spice;

        Resources[ResourceId.Stone].ResourceName = "Stone";
        Resources[ResourceId.Stone].ResourceCur = GetStartingResourceAmount(ResourceId.Stone);
        Resources[ResourceId.Stone].ResourceId = ResourceId.Stone;

        Resources[ResourceId.Wealth].ResourceName = "Wealth";
        Resources[ResourceId.Wealth].ResourceCur = GetStartingResourceAmount(ResourceId.Wealth);
        Resources[ResourceId.Wealth].ResourceId = ResourceId.Wealth;

        Resources[ResourceId.Wine].ResourceName = "Wine";
        Resources[ResourceId.Wine].ResourceCur = GetStartingResourceAmount(ResourceId.Wine);
        Resources[ResourceId.Wine].ResourceId = ResourceId.Wine;

        Resources[ResourceId.Wood].ResourceName = "Wood";
        Resources[ResourceId.Wood].ResourceCur = GetStartingResourceAmount(ResourceId.Wood);
        Resources[ResourceId.Wood].ResourceId = ResourceId.Wood;
    }
    public void UseDailyResources()
    {

    }

    /// <summary>
    /// The four _RunLowOn methods differ only in the resource: each acts only when
    /// GetMinAmountNeeded reports a positive shortfall, then logs it and asks RealmSimManager for a
    /// trade with a price multiplier of 2.
    /// </summary>
    public void _RunLowOnGrainTradeLogic()
    {
        float numToBuy = Resources[ResourceId.Grain].GetMinAmountNeeded();

        if (numToBuy > 0)
        {
            RealmSimManager.Instance.AddLogText(City.CityNameDisplay + " is low on Grain (needs " + numToBuy + " more Grain) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.Grain, City, 2f);
        }
    }

    public void _RunLowOnWoodTradeLogic()
    {
        float numToBuy = Resources[ResourceId.Wood].GetMinAmountNeeded();

        if (numToBuy > 0)
        {
            RealmSimManager.Instance.AddLogText(City.CityNameDisplay + " is low on Wood (needs " + numToBuy + " more Wood) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.Wood, City, 2f);
        }
    }

    public void _RunLowOnStoneTradeLogic()
    {
        float numToBuy = Resources[ResourceId.Stone].GetMinAmountNeeded();

        if (numToBuy > 0)
        {
            RealmSimManager.Instance.AddLogText(City.CityNameDisplay + " is low on Stone (needs " + numToBuy + " more Stone) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.Stone, City, 2f);
        }
    }

    public void _RunLowOnIronTradeLogic()
    {
        float numToBuy = Resources[ResourceId.Iron].GetMinAmountNeeded();

        if (numToBuy > 0)
        {
            RealmSimManager.Instance.AddLogText(City.CityNameDisplay + " is low on Iron (needs " + numToBuy + " more Iron) so they are going to buy some at a high price from allies");
            RealmSimManager.Instance.RequestTrade(ResourceId.Iron, City, 2f);
        }
    }

    public void OnRulerChange()
    {
        
    }

    public void SetPreferredResources(List<ResourceId> resources)
    {
        

        // Stores the caller's list itself, so the caller's later changes to it show through, while
        // GetPreferredResources hands out a copy.
        PreferredResources = resources;
    }

    public List<ResourceId> GetPreferredResources()
    {
        return new List<ResourceId>(PreferredResources);
    }

    
}
