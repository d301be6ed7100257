/// <summary>
/// An OutlawMarksman with its class name set and an empty description.
/// </summary>
public class Warlord : OutlawMarksman
{
	public Warlord()
    {
		ClassName = "Warlord";
		ClassDescription = "";
	}
}
