/*
 * Data for one camping incense: its tier, point cost and two effects, with effect descriptions
 * read from the resting manager's table keyed by effect.
 */
using CharacterEnums;

public class CampingIncense
{
    public string UniqueId = "";

    public string Name;

    public int Tier;

    public int PointCost;

    public IncenseEffectEnum PrimaryEffect;

    public IncenseEffectEnum SecondaryEffect;

    /// <summary>
    /// The unlock flag is not stored here; it is read live from the guild perk whose key is
    /// UniqueId.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            return GuildManager.Instance.Upgrades.PerksById[UniqueId].IsUnlocked;
        }
    }

    public string GetPrimaryEffectDescription()
    {
        return RestingManager.Instance.IncenseEffectDescriptions[PrimaryEffect];
    }

    public string GetSecondaryEffectDescription()
    {
        return RestingManager.Instance.IncenseEffectDescriptions[SecondaryEffect];
    }
}
