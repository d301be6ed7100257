// The guild market building: its level, its four upgrade lines and the worker being replaced when hiring.
public class MarketDetails
{
    public int mCurLevel = 1;
    public int mMaxLevel = 3;
    public int ConnectionsLevel;
    public int HagglingLevel;
    public int ProfiteeringLevel;
    public int MerchantsLevel;
    public Worker WorkerToReplace;
}
