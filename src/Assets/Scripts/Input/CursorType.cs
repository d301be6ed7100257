/// <summary>
/// The mouse cursors, one per Cursor*/TextureCursor* field of TioInputManager, in the same order.
/// </summary>
public enum CursorType
{
    HAND,
    MOVE,
    ATTACK,
    BUY,
    CAMERA,
    PICKUP,
    PICKUP_INVALID,
    SELL,
    SWAP,
    SWAP_INVALID,
    USE_ITEM,
    DRAW_PATH
}
