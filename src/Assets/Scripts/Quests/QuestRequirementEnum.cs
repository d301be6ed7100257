/// <summary>
/// Two requirement kinds: LOCATION, the default 0, and WORLD_EVENT (1).
/// </summary>
public enum QuestRequirementEnum
{
    LOCATION,
    WORLD_EVENT
}
