/*
 * Wood resource node that gives ResourceNodeBase wood's tick amount, its over-limit-to-wealth
 * amount and its cap, which is the starting amount, each read live from realm data.
 */
using Newtonsoft.Json;

public class WoodNode : ResourceNodeBase
{
    public override ResourceId ResourceId => ResourceId.Wood;

    protected override float GetResourceTickAmount() => RealmSimManager.Instance.Variables.Data.WoodResourceTickAmount;
    protected override float GetResourceOverLimitConvertToWealthAmount() => RealmSimManager.Instance.Variables.Data.WoodResourceOverLimitConvertToWealthAmount;
    public override float MaxAmount => RealmSimManager.Instance.Variables.Data.WoodResourceStartingAmount;
}
