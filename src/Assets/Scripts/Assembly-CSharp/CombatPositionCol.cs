// Column of a character in the 3x3 combat formation; FRONT faces the opponents. Code indexes arrays with it.
public enum CombatPositionCol
{
	FRONT,
	MIDDLE,
	BACK,
	TOTAL
}
