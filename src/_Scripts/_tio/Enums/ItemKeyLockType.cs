/// <summary>
/// The kinds of lock a dungeon key item opens.
/// </summary>
public enum ItemKeyLockType
{
    BASIC_LOCK
}
