/*
 * Loads the world simulation's tuning values from a JSON file into RealmSimVarData, and offers
 * random draws from two of its ranges. Init must run once before anything reads Data, since the
 * helpers here and the resource node classes dereference it with no checks. Array fields used as
 * ranges hold the minimum at index 0 and the maximum at index 1.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Plain fields that Json.NET fills from keys of the same names; a key missing from the file leaves
/// its field at 0 or null.
/// </summary>
public class RealmSimVarData
{
    public float CostToHireNewSoldier;
    public float BattleAttritionHomeTeamPercent;
    /// <summary>
    /// Read as a two-element range: index 0 is the lowest and index 1 the highest daily attrition
    /// for the home side.
    /// </summary>
    public float[] HomeTeamAttritionPerDayRange;
    public float[] AwayTeamAttritionPerDayRange;
    public int SimDaysBetweenBattleChecks;
    public int[] NextBattleDaysBetween;

    /// <summary>
    /// Passed to the int overload of Random.Range, so index 1 is exclusive: [3, 6] yields 3, 4 or 5
    /// days.
    /// </summary>
    public int[] LengthOfBattles;
    public string WealthResourceName;
    public float WealthResourceMax;
    public float[] WealthResourceStartingAmount;
    public float WealthDesiredMinPercent;
    /// <summary>
    /// On a successful raid this amount is taken from the defending city's wealth and the same
    /// amount given to the attacker's.
    /// </summary>
    public float WealthLostFromRaid;
    public float ResourceLostFromRaid;
    public string FoodResourceName;
    /// <summary>
    /// FarmNode reports this as its MaxAmount, so it is also what a farm refills to in SetActive.
    /// </summary>
    public float FoodResourceStartingAmount;
    public float FoodResourceSmallCityMax;
    public float FoodResourceMediumCityMax;
    public float FoodResourceLargeCityMax;
    public float FoodResourceDesiredMinPercent;
    /// <summary>
    /// Amount a FarmNode loses per tick; its harvester receives this times the node's yield.
    /// </summary>
    public float FoodResourceTickAmount;
    /// <summary>
    /// Wealth granted to the receiving city when adding harvested food returns true.
    /// </summary>
    public float FoodResourceOverLimitConvertToWealthAmount;
    public int FoodResourceNodesMax;
    public float FoodResourceHighValue;
    public float FoodResourceMediumValue;
    public float FoodResourceLowValue;
    public string WoodResourceName;
    public float WoodResourceStartingAmount;
    public float WoodResourceSmallCityMax;
    public float WoodResourceMediumCityMax;
    public float WoodResourceLargeCityMax;
    public float WoodResourceDesiredMinPercent;
    public float WoodResourceTickAmount;
    public float WoodResourceOverLimitConvertToWealthAmount;
    public int WoodResourceNodesMax;
    public float WoodResourceHighValue;
    public float WoodResourceMediumValue;
    public float WoodResourceLowValue;
    public string IronResourceName;
    /// <summary>
    /// IronNode reports this as its MaxAmount.
    /// </summary>
    public float IronResourceStartingAmount;
    public float IronResourceSmallCityMax;
    public float IronResourceMediumCityMax;
    public float IronResourceLargeCityMax;
    public float IronResourceDesiredMinPercent;
    /// <summary>
    /// Iron counterparts of the food tick and over-limit wealth values, read by IronNode.
    /// </summary>
    public float IronResourceTickAmount;
    public float IronResourceOverLimitConvertToWealthAmount;
    public int IronResourceNodesMax;
    public float IronResourceHighValue;
    public float IronResourceMediumValue;
    public float IronResourceLowValue;
    public string StoneResourceName;
    public float StoneResourceStartingAmount;
    public float StoneResourceSmallCityMax;
    public float StoneResourceMediumCityMax;
    public float StoneResourceLargeCityMax;
    public float StoneResourceDesiredMinPercent;
    public float StoneResourceTickAmount;
    public float StoneResourceOverLimitConvertToWealthAmount;
    public int StoneResourceNodesMax;
    public float StoneResourceHighValue;
    public float StoneResourceMediumValue;
    public float StoneResourceLowValue;
    public string MilitaryResourceName;
    public float MilitaryResourceStartingAmount;
    public float MilitaryResourceSmallCityMax;
    public float MilitaryResourceMediumCityMax;
    public float MilitaryResourceLargeCityMax;
    public int DaysBetweenResourceTicks;

    public float UnrestToAddToCityForCriticalFoodShortage;
    public float UnrestToAddToCityForUnhappyCitizens;
    public int DaysToLastToPutDownRevolt;
    public float TroopsKilledPerTickDuringRevolt;

    public int DefaultRecruitsPerCity;
    public int DefaultDaysToTeachTraits;
    public int DefaultDaysToRemoveTraits;

    public string[] KingdomCouncilPositions;
    public float FertilityScorePercentMultiplier;
    public float AngerWithLiegeOverForcingReligion;
    public float PercentAppeasedOverLiegeGivingUpHolding;
    public float AppointedChooseKidsChance;
    public float AppointedChanceBrotherSisterTakeOver;
    public float AppointedChanceAuntUncleTakeOver;
    public float AppointedChanceCousinTakeOver;
    public float AppointedChanceNephewNieceTakeOver;
    public float AppointedChanceCouncilMemberTakeOver;
    public float AppointedChanceCouncilMemberTakeOverIfNoHoldings;
    public float[] ReligionChangeOverTimeThroughForce;
    public float ReligionSupportAfterConversion;
    public float UnrestToAddToCityFromReligiousConversion;

    public int FeeFromFailedPlotToSteal;
    public int FeeFromFailedPlotToKidnap;
    public int FeeFromFailedPlotToMurder;
    public int PlotToStealNoPunishmentOpinion;
    public int PlotToStealBanishmentOpinion;
    public int PlotToStealImprisonmentOpinion;
    public int PlotToStealExecutionOpinion;
    public int PlotToKidnapBanishmentOpinion;
    public int PlotToKidnapImprisonmentOpinion;
    public int PlotToKidnapExecutionOpinion;
    public int PlotToMurderBanishmentOpinion;
    public int PlotToMurderImprisonmentOpinion;
    public int PlotToMurderExecutionOpinion;

    public int OpinionOfTargetForForeignWar;
    public int OpinionOfTargetForDomesticWar;
    public int KingVsKingWarCooldownInYears;
    public int EconomicWarCooldownInYears;
    public int BuildupDaysBeforeWarStarts;
    public int PersonalWarCooldownInYears;
    public int ReligiousWarCooldownInYears;
    public int TroopsCountLow;
    public int ClaimedAreaScoreTotalWorth;
    public int WarScoreChangeFromBattle;
    public int WarScoreChangePlayerInfluenceSmall;
    public int WarScoreChangePlayerInfluenceMedium;
    public int WarScoreChangePlayerInfluenceLarge;
    public int WarScoreChangePlayerInfluenceEnormous;
    
    public int[] BountyLight;
    public int BountyLightBribeMultiplier;
    public int[] BountyLightMonthsLength;
    public int[] BountyMedium;
    public int BountyMediumBribeMultiplier;
    public int[] BountyMediumYearsLength;
    public int[] BountyHigh;
    public int BountyHighBribeMultiplier;
    public int[] BountyHighYearsLength;
    public int[] BountySevere;
    public int BountySevereBribeMultiplier;
    public int[] BountySevereYearsLength;
}

public class RealmSimVariables
{
    /// <summary>
    /// Null until Init runs.
    /// </summary>
    public RealmSimVarData Data;
    
    /// <summary>
    /// The relative path is appended to DATA_FOLDER with no separator added, so that folder string
    /// must end with one; a missing file makes ReadAllText throw before Data is set.
    /// </summary>
    public void Init()
    {
        var json = File.ReadAllText(GlobalPrefabs.Instance.DATA_FOLDER + "WorldSim/simVariables.json");
        Data = JsonConvert.DeserializeObject<RealmSimVarData>(json);
    }

    /// <summary>
    /// Each side gets its own draw from the float overload of Random.Range, where both bounds are
    /// inclusive; home is drawn before away.
    /// </summary>
    public void GetDailyBattleDeaths(out float home, out float away)
    {
        home = UnityEngine.Random.Range(Data.HomeTeamAttritionPerDayRange[0], Data.HomeTeamAttritionPerDayRange[1]);
        away = UnityEngine.Random.Range(Data.AwayTeamAttritionPerDayRange[0], Data.AwayTeamAttritionPerDayRange[1]);
    }

    /// <summary>
    /// Returns whole days; equal bounds return that bound.
    /// </summary>
    public int GetLengthOfBattles()
    {
        return UnityEngine.Random.Range(Data.LengthOfBattles[0], Data.LengthOfBattles[1]);
    }
}
