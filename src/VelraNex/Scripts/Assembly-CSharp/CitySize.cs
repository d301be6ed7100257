/// <summary>
/// City size, Small, Medium or Large as 0 to 2; Small is the default.
/// </summary>
public enum CitySize
{
    Small,
    Medium,
    Large
}
