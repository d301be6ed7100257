/// <summary>
/// None (0) is the default, ahead of PreScourge, ScourgeActive and PostScourge.
/// </summary>
public enum ScourgeWorldState
{
	None,
	PreScourge,
	ScourgeActive,
	PostScourge
}
