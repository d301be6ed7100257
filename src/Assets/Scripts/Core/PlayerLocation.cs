/// <summary>
/// Two locations: PARTY, the default value 0, and INFIRMARY (1).
/// </summary>
public enum PlayerLocation
{
    PARTY,
    INFIRMARY
}
