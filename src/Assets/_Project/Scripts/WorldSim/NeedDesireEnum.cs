// How badly a city needs a resource, from the most pressing need to none at all.
public enum NeedDesireEnum
{
    Desperate,
    Low,
    Full,
    Surplus
}
