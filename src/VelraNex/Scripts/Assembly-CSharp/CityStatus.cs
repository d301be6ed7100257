/// <summary>
/// City state: NORMAL, REVOLTING or DESTROYED; NORMAL is the default value 0.
/// </summary>
public enum CityStatus
{
    NORMAL,
    REVOLTING,
    DESTROYED
}
