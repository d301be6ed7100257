/// <summary>
/// Icon kinds for the turn order: ally, enemy, channelling and wait.
/// </summary>
public enum TurnOrderIconEnum {
    ChannelAlly,
    ChannelEnemy,
    GoodGuy,
    BadGuy,
    Wait
}
