/// <summary>
/// Three wealth tiers, ordered Low, Medium, High by values 0, 1, 2.
/// </summary>
public enum WealthCategory
{
	Low,
	Medium,
	High
}
