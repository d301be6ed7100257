/// <summary>
/// Options for the outcome of a party wipe: None, Fail or RETRY_LAST_ROOM.
/// </summary>
public enum OnPartyWipeType
{
    None,
    Fail,
    RETRY_LAST_ROOM
}
