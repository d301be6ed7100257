/// <summary>
/// Stages of an injury, from active through treatment to healed.
/// </summary>
public enum InjuryStatus
{
    ACTIVE,
    GETTING_WORSE,
    IS_BEING_TREATED,
    FINISHED_HEALING,
}
