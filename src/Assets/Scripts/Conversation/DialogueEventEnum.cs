/// <summary>
/// Dialogue commands, each matched by member name to the script's text.
/// </summary>
public enum DialogueEventEnum
{
    OpenTownHubLocation
}
