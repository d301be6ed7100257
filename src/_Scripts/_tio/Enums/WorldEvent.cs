/// <summary>
/// World events about house rulers dying, seats gained and rulers appointed.
/// </summary>
public enum WorldEvent
{
	HouseRulerDied,
	NewHouseGainsSeat,
	NewRulerAppointedNotRelative,
	NewRulerAppointedRelative,
	NewRulerForHouse
}
