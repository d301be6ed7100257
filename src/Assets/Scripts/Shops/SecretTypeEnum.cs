/// <summary>
/// Seven secret kinds with lower-case names, from random (0) through uniqueEvent (6).
/// </summary>
public enum SecretTypeEnum
{
    random,
    consumables,
    equipment,
    miscItems,
    enemyEncounter,
    newPath,
    uniqueEvent
}
