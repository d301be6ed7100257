/// <summary>
/// Kinds of war: land, religious, economic, or rebellion.
/// </summary>
public enum WarType
{
	Land,
	Religious,
	Economic,
	Rebellion
}
