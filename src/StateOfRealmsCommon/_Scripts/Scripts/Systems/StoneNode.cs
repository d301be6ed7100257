/*
 * Stone resource node that gives ResourceNodeBase stone's tick amount, its over-limit-to-wealth
 * amount and its cap, which is the starting amount, each read live from realm variable data.
 */
using Newtonsoft.Json;

public class StoneNode : ResourceNodeBase
{
    public override ResourceId ResourceId => ResourceId.Stone;

    protected override float GetResourceTickAmount() => RealmSimManager.Instance.Variables.Data.StoneResourceTickAmount;
    protected override float GetResourceOverLimitConvertToWealthAmount() => RealmSimManager.Instance.Variables.Data.StoneResourceOverLimitConvertToWealthAmount;
    public override float MaxAmount => RealmSimManager.Instance.Variables.Data.StoneResourceStartingAmount;
}
