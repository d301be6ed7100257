/// <summary>
/// The ways a mission's location may be set: None or BasedOnTileset.
/// </summary>
public enum MissionLocationEnum
{
    None,
    BasedOnTileset
}
