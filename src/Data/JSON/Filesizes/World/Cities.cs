/// <summary>
/// City entry: an id, name, kingdom, resources, neighbours, excluded events, a capital flag and a
/// codex string.
/// </summary>
public class CitiesJson
{
    public string Id;
    public string Name;
    public string Kingdom;
    public string[] Resources;
    public string[] Neighbors;
    public string[] ExcludedEvents;
    public bool IsCapital;
    public string Codex;
}
