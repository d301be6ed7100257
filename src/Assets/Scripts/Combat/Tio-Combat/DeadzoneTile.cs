/// <summary>
/// A Nullbeast's deadzone on a cell: a Nullbeast inside one is hidden, and a Deadzone Surge strikes those standing in them.
/// </summary>
public class DeadzoneTile : EffectedTile
{
    public override void Awake()
    {
        base.Awake();
        TooltipName = "Deadzone";
        TooltipDesc = "Nullbeasts standing here are hidden. A Deadzone Surge strikes everyone standing in a deadzone.";
    }
}
