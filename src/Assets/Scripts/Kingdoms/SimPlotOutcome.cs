/// <summary>
/// IN_PROGRESS is 0, the default, ahead of SUCCESS, FAILURE and PARTIAL_SUCCESS.
/// </summary>
public enum SimPlotOutcome
{
    IN_PROGRESS,
    SUCCESS,
    FAILURE,
    PARTIAL_SUCCESS
}
