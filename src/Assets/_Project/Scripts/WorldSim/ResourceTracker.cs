using UnityEngine;

// One resource a city keeps (grain, wood, wealth...): how much it has, what it needs and what it can trade.
public class ResourceTracker
{
    // below this share of the maximum the city is short of it
    public const float MIN_NEEDED_PERCENT = 0.3f;
    // the share of the maximum a city wants to keep before it sells
    public const float DESIRED_PERCENT = 0.75f;
    // days a city goes short before it plans a raid for it
    public const int DAYS_LOW_BEFORE_RAID = 30;

    public ResourceId ResourceId;
    public string ResourceName = "";
    public float ResourceMax = 100f;
    public float ResourceMinNeededPercent = MIN_NEEDED_PERCENT;

    private float mResourceCur;
    public float ResourceCur
    {
        get { return mResourceCur; }
        set { mResourceCur = Mathf.Max(0f, value); }
    }

    public float CurPercent
    {
        get { return ResourceMax > 0f ? ResourceCur / ResourceMax : 0f; }
    }

    public CityDetails RaidTarget;
    public int NextDayOfRaid = 0;

    private int mDaysRunningLow;
    public int DaysRunningLow
    {
        get { return mDaysRunningLow; }
        set
        {
            mDaysRunningLow = value;
            if (mDaysRunningLow >= DAYS_LOW_BEFORE_RAID && NextDayOfRaid == 0)
            {
                NextDayOfRaid = WorldInfo.Instance.CurrentDaySinceStartOfTime + Random.Range(10, 30);
            }
        }
    }

    // true when the stock is full and the rest was lost
    public bool AddResource(float amount)
    {
        bool overLimit = ResourceCur + amount > ResourceMax;
        ResourceCur = Mathf.Min(ResourceMax, ResourceCur + amount);
        return overLimit;
    }

    public void RemoveResource(float amount)
    {
        ResourceCur = ResourceCur - amount;
    }

    public void AddPercent(float percent)
    {
        AddResource(ResourceMax * percent / 100f);
    }

    public void RemovePercent(float percent)
    {
        RemoveResource(ResourceMax * percent / 100f);
    }

    // what is missing to reach the minimum
    public float GetMinAmountNeeded()
    {
        return Mathf.Max(0f, ResourceMax * ResourceMinNeededPercent - ResourceCur);
    }

    // what is missing to reach the stock the city wants
    public float GetAmountDesired()
    {
        return Mathf.Max(0f, ResourceMax * DESIRED_PERCENT - ResourceCur);
    }

    // what the city will sell; a higher price makes it keep less
    public float GetTradeableAmount(float priceMult)
    {
        float keep = ResourceMax * DESIRED_PERCENT / Mathf.Max(1f, priceMult);
        return Mathf.Max(0f, ResourceCur - keep);
    }

    public NeedDesireEnum HowBadlyDoWeNeedThis()
    {
        if (CurPercent < ResourceMinNeededPercent)
            return NeedDesireEnum.Desperate;
        if (CurPercent < DESIRED_PERCENT)
            return NeedDesireEnum.Low;
        if (CurPercent < 1f)
            return NeedDesireEnum.Full;
        return NeedDesireEnum.Surplus;
    }
}
