/// <summary>
/// SMALL (0) and LARGE (1); NUM equals 2, one past the last size.
/// </summary>
public enum SizeID
{
    SMALL,
    LARGE,
    NUM
}
