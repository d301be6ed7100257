/// <summary>
/// Relationship tiers between houses, from -100 to 100 in steps of 50.
/// </summary>
public enum HouseRelationship
{
    SEETHING_HATRED = -100,
    UNFRIENDLY = -50,
    NEUTRAL = 0,
    FRIENDLY = 50,
    GREAT_FRIENDS = 100
}
