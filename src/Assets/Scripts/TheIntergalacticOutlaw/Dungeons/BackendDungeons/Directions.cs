/// <summary>
/// Five direction values: None, then Up, Right, Down and Left.
/// </summary>
public enum Directions
{
    None,
    Up,
    Right,
    Down,
    Left
}
