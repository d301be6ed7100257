// The guild stables building: level, durability and its two upgrade lines.
public class StableDetails
{
    public GuildBuildingsType mType = GuildBuildingsType.GUILD_STABLES;
    public int mCurLevel = 1;
    public int mMaxLevel = 3;
    public int mCurDurability = 100;
    public int mMaxDurability = 100;
    public int EnduranceLevel;
    public int StrengthLevel;

    // in percent: a worn building works less well
    public int GetCurrentEfficiency()
    {
        return mMaxDurability > 0 ? mCurDurability * 100 / mMaxDurability : 0;
    }
}
