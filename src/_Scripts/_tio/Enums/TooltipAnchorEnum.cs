/// <summary>
/// Tooltip anchor choice: follow the mouse or sit top-middle.
/// </summary>
public enum TooltipAnchorEnum {
    MOUSE,
    TOP_MID
}
