/// <summary>
/// Four quest sort orders, Newest (0) through Expiring (3).
/// </summary>
public enum QuestSorting
{
	Newest,
	Oldest,
	Proximity,
	Expiring,
}
