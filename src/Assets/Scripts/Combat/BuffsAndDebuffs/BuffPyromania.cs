/// <summary>Shows the Pyromania damage mod on its target; removing the buff removes the mod.</summary>
public class BuffPyromania : BuffBase
{
    private readonly OnDamageMod mDamageMod;

    public BuffPyromania(BaseClass character, OnDamageMod damageMod, int roundsToLast, bool alsoMarks) : base(character, null, roundsToLast)
    {
        mDamageMod = damageMod;
        Name = "Pyromania";
        UniqueNameId = "Pyromania";
        ResourceIcon = "burning";
        Description = "Attacks set targets on fire" + (alsoMarks ? " and mark them" : "");
    }

    protected override void OnShutdown()
    {
        if (mDamageMod != null && Character.CurrentDamageMods.Contains(mDamageMod))
        {
            Character.RemoveOnDamageMod(mDamageMod);
        }
    }
}
