// How much an object on a cell blocks line of sight through it.
public enum ObstructionTypeEnum
{
    NONE,
    PARTIAL,
    FULL
}
