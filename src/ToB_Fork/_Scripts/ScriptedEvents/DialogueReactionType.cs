/// <summary>
/// Four reaction kinds; Neutral is 0 and so the default value.
/// </summary>
public enum DialogueReactionType
{
    Neutral,
    Positive,
    Negative,
    DisplayOnly
}
