// Which hex-area animation a skill's tooltip previews.
public enum HexPreviewAnimType
{
    None,
    ArcUpOrDown,
    MiddleRow
}
