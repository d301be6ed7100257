/// <summary>
/// Four platform values, XBOX (0) through PC (3), with no count member.
/// </summary>
public enum PlatformEnum
{
    XBOX,
	PS4,
    SWITCH,
    PC
}
