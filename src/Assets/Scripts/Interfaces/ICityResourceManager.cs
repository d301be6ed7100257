/*
 * Contract for one city's resource economy. It is bound to a city, tracks resources and preferred
 * resources, runs daily use and trade deals, and checks for raids and overall economic health.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ICityResourceManager
{
    CityDetails GetCity();
    void SetCity(CityDetails city);
    void SetPreferredResources(List<ResourceId> resources);
    List<ResourceId> GetPreferredResources();
    float OnCitySizeUpdate();
    void UseDailyResources();
    void OnRulerChange();
    float RequestTradeDeal(ResourceId resourceId, CityDetails city, float priceMult);
    ResourceTracker GetResource(ResourceId id);
    void AdvanceDay();
    void RaidCheckLogic();
    void _RunLowOnGrainTradeLogic();
    void _RunLowOnWoodTradeLogic();
    void _RunLowOnStoneTradeLogic();
    void _RunLowOnIronTradeLogic();
    /// <summary>
    /// Takes one resource id to leave out of the search.
    /// </summary>
    ResourceTracker FindResourceWeNeedTheMost(ResourceId exclude);
    bool DoWeHaveAGoodEconomy();
    bool DoWeHaveADecentEconomy();
}
