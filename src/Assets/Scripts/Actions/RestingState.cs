/// <summary>
/// Three resting states: CHOOSE_LENGTH (0), SIMMING (1) and WAITING (2).
/// </summary>
public enum RestingState
{
	CHOOSE_LENGTH,
	SIMMING,
	WAITING
}
