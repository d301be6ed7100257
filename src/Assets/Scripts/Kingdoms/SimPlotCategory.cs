/// <summary>
/// Four plot kinds, STEAL (0) to REBELLION_TO_DEPOSE (3); Count equals 4.
/// </summary>
public enum SimPlotCategory
{
	STEAL,
	MURDER,
	KIDNAP,
	REBELLION_TO_DEPOSE,
	Count
}
