/// <summary>
/// Backstory categories Origin through YoungAdultEvent, numbered 0 to 3.
/// </summary>
public enum BackstoryCategoryEnum
{
    Origin,
    Family,
    ChildhoodEvent,
    YoungAdultEvent,
}
