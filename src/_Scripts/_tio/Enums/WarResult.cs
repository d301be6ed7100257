/// <summary>
/// War state: ACTIVE is 0 and the default, then win, truce or NOBODY.
/// </summary>
public enum WarResult {
    ACTIVE,
    SIDE_A_WON,
    SIDE_B_WON,
    TRUCE,
    NOBODY
}
