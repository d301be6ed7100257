// The job a guild-hall worker holds; the jobs share their names with WorkerSkillsEnum.
public enum JobEnum
{
    NONE,
    Physician,
    Apothecary,
    Surgeon,
    Stablemaster,
    Trader,
    Merchant
}
