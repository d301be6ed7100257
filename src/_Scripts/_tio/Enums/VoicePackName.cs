/// <summary>
/// Four voice pack identifiers; declaration order gives values 0 to 3.
/// </summary>
public enum VoicePackName {
    FEMALE0,
    MALE0,
    MALE1,
    DEMON0
}
