/// <summary>
/// Passives a character can carry; it holds HealingSpores and Volatile.
/// </summary>
public enum CharacterPassiveEnum
{
    HealingSpores,
    Volatile,
}
