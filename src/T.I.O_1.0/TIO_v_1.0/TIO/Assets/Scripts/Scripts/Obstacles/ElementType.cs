/// <summary>
/// Names an element, FIRE (0) or WATER (1); FIRE is the default.
/// </summary>
public enum ElementType
{
    FIRE,
    WATER,
}
