// Row of a character in the 3x3 combat formation. Code indexes arrays with it.
public enum CombatPositionRow
{
	TOP,
	MIDDLE,
	BOTTOM,
	TOTAL
}
