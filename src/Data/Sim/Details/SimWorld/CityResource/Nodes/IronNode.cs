/// <summary>
/// Iron node whose tick amount, over-limit wealth bonus and maximum come from the iron entries of
/// the loaded sim variables, read on every access.
/// </summary>
public class IronNode : ResourceNodeBase
{
    public override ResourceId ResourceId => ResourceId.Iron;

    protected override float GetResourceTickAmount()
    {
        return RealmSimManager.Instance.Variables.Data.IronResourceTickAmount;
    }
    protected override float GetResourceOverLimitConvertToWealthAmount()
    {
        return RealmSimManager.Instance.Variables.Data.IronResourceOverLimitConvertToWealthAmount;
    }
    public override float MaxAmount => RealmSimManager.Instance.Variables.Data.IronResourceStartingAmount;
}
