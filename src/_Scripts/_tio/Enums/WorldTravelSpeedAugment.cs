/// <summary>
/// World travel speed settings: Normal at 0, then Fast and Extreme.
/// </summary>
public enum WorldTravelSpeedAugment
{
	Normal,
	Fast,
	Extreme
}
