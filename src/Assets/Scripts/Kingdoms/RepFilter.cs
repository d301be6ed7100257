/// <summary>
/// Three filter groups: Houses (0), Cities (1) and Factions (2).
/// </summary>
public enum RepFilter
{
	Houses,
	Cities,
	Factions
}
