/// <summary>
/// Grain node whose tick amount, over-limit wealth bonus and maximum come from the food entries of
/// the loaded sim variables, read on every access.
/// </summary>
public class FarmNode : ResourceNodeBase
{
    public override ResourceId ResourceId => ResourceId.Grain;

    protected override float GetResourceTickAmount()
    {
        return RealmSimManager.Instance.Variables.Data.FoodResourceTickAmount;
    }
    protected override float GetResourceOverLimitConvertToWealthAmount()
    {
        return RealmSimManager.Instance.Variables.Data.FoodResourceOverLimitConvertToWealthAmount;
    }

    public override float MaxAmount => RealmSimManager.Instance.Variables.Data.FoodResourceStartingAmount;
}
