/// <summary>
/// Plain holder pairing a city with a float distance value.
/// </summary>
public class CityDistanceObject {
	public float Distance;
	public CityDetails City;
}
