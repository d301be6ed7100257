/// <summary>
/// Holds a single variant, Common, which is also the default value.
/// </summary>
public enum RepeatableQuestVariant
{
    Common
}
