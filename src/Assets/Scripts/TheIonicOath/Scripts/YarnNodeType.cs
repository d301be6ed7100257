/// <summary>
/// Four kinds of Yarn node; NONE, listed first, is the enum's default value.
/// </summary>
public enum YarnNodeType
{
    NONE,
    EVENT,
    QUEST,
    DYNAMIC_DIALOGUE
}
