/*
 * Ranks the synergy bonuses into four tiers of six. Each bonus object gets a strength of 0.05 per
 * tier, so a higher tier means a stronger bonus.
 */
using System;

/// <summary>A party synergy bonus offered by a quest: which bonus (BonusId) and its strength (value, a fraction), by tier.</summary>
public class SynergyBonusObject
{
    /// <summary>
    /// If a bonus were listed in two arrays, it would take the lower tier, because TierOf checks
    /// Tier1 first.
    /// </summary>
    public static readonly SynergyBonuses[] Tier1 =
    {
        SynergyBonuses.AvoidTraps, SynergyBonuses.SecretFindChanceUp, SynergyBonuses.CampingTimeReduced,
        SynergyBonuses.MovementTimeReduced, SynergyBonuses.ScoutingTimeDown, SynergyBonuses.AdjacentTileEventsShown
    };
    public static readonly SynergyBonuses[] Tier2 =
    {
        SynergyBonuses.AffinityBonus, SynergyBonuses.ExtraHealingItems, SynergyBonuses.CombatTimeReduced,
        SynergyBonuses.EnvironmentHazardDmgDown, SynergyBonuses.DiscoverRandomTiles, SynergyBonuses.WaitingInCombatEvadeUp
    };
    public static readonly SynergyBonuses[] Tier3 =
    {
        SynergyBonuses.MaxHpUp, SynergyBonuses.GuildLoyaltyGainUp, SynergyBonuses.ExplorationGold,
        SynergyBonuses.MerchantCostDown, SynergyBonuses.GoldFindUp, SynergyBonuses.SpiritRegenUp
    };
    public static readonly SynergyBonuses[] Tier4 =
    {
        SynergyBonuses.SkillSpiritCostDown, SynergyBonuses.FirstActionInCombatCost0Spirit, SynergyBonuses.RestoreHpFromKills,
        SynergyBonuses.XpIncreased, SynergyBonuses.InjuriesSustainedRecoverFaster, SynergyBonuses.HealFirstCharacterKnockedDown
    };

    public SynergyBonuses BonusId;
    public float value;

    public SynergyBonusObject(SynergyBonuses bonusId)
    {
        BonusId = bonusId;
        // For example, MaxHpUp is in Tier3, so value is 0.05 × 3 ≈ 0.15, and any Tier4 bonus gets
        // about 0.2.
        value = 0.05f * TierOf(bonusId);
    }

    public static int TierOf(SynergyBonuses bonus)
    {
        // A bonus not found in tiers 1 to 3 counts as tier 4, even if Tier4 does not list it.
        if (Array.IndexOf(Tier1, bonus) >= 0) return 1;
        if (Array.IndexOf(Tier2, bonus) >= 0) return 2;
        if (Array.IndexOf(Tier3, bonus) >= 0) return 3;
        return 4;
    }
}
