/// <summary>
/// Two detail kinds: Normal, the default 0, and Delivery (1).
/// </summary>
public enum RepeatableQuestExtraDetails
{
	Normal,
	Delivery
}
