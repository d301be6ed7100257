/// <summary>
/// Three sizes in rising order: Low (0), Medium (1) and High (2).
/// </summary>
public enum SimSizeEnum
{
	Low,
    Medium,
    High
}
