/// <summary>
/// Punishment outcomes; NONE is 0, so it is the default value.
/// </summary>
public enum TypeOfPunishment
{
	NONE,
	BANISHMENT,
	IMPRISONMENT,
	EXECUTED
}
