/// <summary>
/// None (0) is the default; Total equals 6, one past Vanguard.
/// </summary>
public enum QuestGiverLoc
{
	None,
	Citizen,
	Noble,
	Battlemaster,
	Rumor,
	Vanguard,
	Total
}
