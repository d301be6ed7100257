/// <summary>
/// Four Body Mind Soul tree values, named ONE through FOUR.
/// </summary>
public enum AbilityBodyMindSoulTree
{
    ONE,
    TWO,
    THREE,
    FOUR,
}
