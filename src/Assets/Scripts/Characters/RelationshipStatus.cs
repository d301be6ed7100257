/// <summary>
/// Relationship levels ordered from ENEMIES (0) up to GREAT_FRIENDS (3).
/// </summary>
public enum RelationshipStatus
{
    ENEMIES,
    NEUTRAL,
    FRIENDS,
    GREAT_FRIENDS
}
