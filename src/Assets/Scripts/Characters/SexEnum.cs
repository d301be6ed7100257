/// <summary>
/// MALE (0) and FEMALE (1); NUM equals 2, one past the last value.
/// </summary>
public enum SexEnum
{
    MALE,
    FEMALE,
    NUM
}
