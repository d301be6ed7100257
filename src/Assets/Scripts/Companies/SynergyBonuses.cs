/// <summary>
/// There is no count member. Values run 0 to 23 by position, and only appending new bonuses leaves
/// the existing values unchanged.
/// </summary>
public enum SynergyBonuses
{
    AvoidTraps, //avoid traps
    AffinityBonus, //bonus to affinities
    MaxHpUp, //health up
    SecretFindChanceUp,
    ExtraHealingItems, //extra healing items
    GuildLoyaltyGainUp, //guild loyalty up
    ExplorationGold, //gold during exploration (postcombat) up
    MerchantCostDown, //shops don't mark up pricetags for items purchased
    SkillSpiritCostDown, //use abilities cheaply
    CombatTimeReduced, //quick to get into fights
    CampingTimeReduced,//quick to camp
    EnvironmentHazardDmgDown,
    MovementTimeReduced,
    SpiritRegenUp,
    WaitingInCombatEvadeUp,
    ScoutingTimeDown,
    GoldFindUp,
    DiscoverRandomTiles,
    FirstActionInCombatCost0Spirit,
    RestoreHpFromKills,
    XpIncreased,
    InjuriesSustainedRecoverFaster,
    AdjacentTileEventsShown,//part of extraexploration synergy,
    HealFirstCharacterKnockedDown
}
