using System.Collections.Generic;

/// <summary>
/// One node of an ability's upgrade tree (tier 0..3, index inside the tier). Holds its effect and whether
/// the character has unlocked it; SkillUpgradeData links the nodes and sums their effects.
/// </summary>
public class AbilityUpgradeTierObject
{
    public int Tier;
    public int Index;
    public bool IsUnlocked;

    public AbilityUpgradeEffectEnum Effect = AbilityUpgradeEffectEnum.CUSTOM;
    public float Amount;
    // rounds a timed effect lasts (user/target stat changes applied on success)
    public int RoundsToLast = 1;
    // name tested by SkillUpgradeData.CustomUpgradeCheck and handed to the skill's custom handlers
    public string CustomEffect = "";

    public List<AbilityUpgradeTierObject> PrevNodes = new List<AbilityUpgradeTierObject>();
    public List<AbilityUpgradeTierObject> NextNodes = new List<AbilityUpgradeTierObject>();

    private readonly SkillUpgradeData mOwner;

    public AbilityUpgradeTierObject(SkillUpgradeData owner, int tier, int index)
    {
        mOwner = owner;
        Tier = tier;
        Index = index;
    }

    // localization terms: tio_upgrade_<Class><AbilityId><tier>_<index>Name/Description/Tooltip
    private string TermPrefix
    {
        get { return "tio_upgrade_" + mOwner.ClassName + mOwner.AbilityId + Tier + "_" + Index; }
    }

    public string DisplayName { get { return TermPrefix + "Name"; } }
    public string Description { get { return TermPrefix + "Description"; } }
    public string Tooltip { get { return TermPrefix + "Tooltip"; } }

    public void SetEffect(AbilityUpgradeEffectEnum effect, float amount)
    {
        SetEffect(effect, amount, 1);
    }

    public void SetEffect(AbilityUpgradeEffectEnum effect, float amount, int roundsToLast)
    {
        Effect = effect;
        Amount = amount;
        RoundsToLast = roundsToLast;
    }

    public void SetEffect(string customEffect)
    {
        Effect = AbilityUpgradeEffectEnum.CUSTOM;
        Amount = 1f;
        CustomEffect = customEffect;
    }
}
