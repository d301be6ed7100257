/// <summary>
/// Kinds of trap: a generic one or one that blocks a path.
/// </summary>
public enum TrapType
{
	Generic,
	BlockedPath
}
