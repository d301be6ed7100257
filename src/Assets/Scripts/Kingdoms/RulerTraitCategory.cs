/// <summary>
/// Four trait categories: Personality, Abilities, Health and Other, numbered 0 to 3.
/// </summary>
public enum RulerTraitCategory
{
    Personality,
    Abilities,
    Health,
    Other
}
