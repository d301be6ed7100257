/// <summary>
/// Enemy groups are skeleton, human or animal, with NONE meaning none of these.
/// </summary>
public enum EnemyGroupClassification
{
    SKELETON,
    HUMAN,
    ANIMAL,

    NONE
}
