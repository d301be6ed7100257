/// <summary>
/// ACTIVE is 0, so it is the default status for an objective.
/// </summary>
public enum QuestObjectiveStatus
{
    ACTIVE,
    SUCCESS,
    FAILED
}
