/// <summary>
/// The optional goal of the current dungeon, shown in the objective tracker.
/// </summary>
public class OptionalDungeonQuest
{
    public string Name = "";
    public string Description = "";
}
