/// <summary>
/// A character at the camp: resting, or keeping the lookout.
/// </summary>
public class RestObject
{
    public BaseClass Character;
    /// <summary>
    /// False by default, so a new RestObject stands for a resting character.
    /// </summary>
    public bool IsLookout;
}
