/*
 * Models a guild worker with a random sex, first name and birthday, plus a fixed table of ten
 * skills that each hold a value and an ambition. The constructor sets every skill to zero and low
 * ambition first. It then rolls values and ambitions for the skills of the given building and
 * records that building; a COUNT building is first replaced by a random one. Age is worked out on
 * demand from the stored birthday through WorldInfo.
 */
using UnityEngine;
using System;

public class Worker
{

    public string FirstLastName {
        get {return firstName;}
    }

    /// <summary>
    /// Indexed by WorkerSkillsEnum value; any skill value of 10 or more falls outside the array.
    /// </summary>
    private SkillObject[] mSkills = new SkillObject[10];

    private string firstName;
    public bool IsMale;
    private int mBirthDay;
    private int mBirthMonth;
    private int mBirthYear;
    public SkillAmbition Ambition { get; set; }

    private JobEnum mCurrentJob;
    public JobEnum CurrentJob {
        get { return mCurrentJob; }
        set { mCurrentJob = value; }
    }

    private GuildBuildingsEnum mJobBuilding;
    public GuildBuildingsEnum JobBuilding
    {
        get { return mJobBuilding; }
    }

    public Worker(GuildBuildingsEnum placeOfWork) {
        // Range(0,100) gives 0 to 99, so rolls of 50 and up (half of them) make the worker male.
        IsMale = UnityEngine.Random.Range(0,100) >= 50;

        for(int i = 0; i < 10; i++) {
            mSkills[i] = new SkillObject();
            mSkills[i].skill = (WorkerSkillsEnum)i;
            mSkills[i].ambition = SkillAmbition.Low;
            mSkills[i].value = 0;
        }

        // Day 0 to 59, month 0 or 1, and a year 18 to 59 years before the current one.
        mBirthDay = UnityEngine.Random.Range(0,60);
        mBirthMonth = UnityEngine.Random.Range(0,2);
        mBirthYear = WorldInfo.Instance.CurrentYear - UnityEngine.Random.Range(18,60);
        
        if(IsMale) {
            firstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
        } else {
            firstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
        }

        // COUNT is replaced by a random building from values 0 to 4. Buildings without a case
        // below leave every skill at zero and JobBuilding at its default value.
        if(placeOfWork == GuildBuildingsEnum.COUNT) {
            placeOfWork = (GuildBuildingsEnum)UnityEngine.Random.Range(0,5);
        }

        switch(placeOfWork) {
            case GuildBuildingsEnum.INFIRMARY:
                _SetAsDoctor();
            break;
            case GuildBuildingsEnum.MARKET:
                _SetAsMerchantTrader();
            break;
            case GuildBuildingsEnum.STABLE:
                _SetAsStableMaster();
            break;
        }
    }

    public void AdvanceDay() {

    }

    /// <summary>
    /// Each of the three skills rolls 1 to 49 and an ambition from 0 to 3, then one of them at
    /// random gets +15, so the highest possible value is 64. For example, a Surgeon roll of 30 that
    /// is picked becomes 45.
    /// </summary>
    private void _SetAsDoctor() {
        WorkerSkillsEnum[] specialized = { WorkerSkillsEnum.Physician, WorkerSkillsEnum.Apothecary, WorkerSkillsEnum.Surgeon,};
        mSkills[(int)WorkerSkillsEnum.Physician].value = UnityEngine.Random.Range(1,50);
        mSkills[(int)WorkerSkillsEnum.Apothecary].value = UnityEngine.Random.Range(1,50);
        mSkills[(int)WorkerSkillsEnum.Surgeon].value = UnityEngine.Random.Range(1,50);

        mSkills[(int)WorkerSkillsEnum.Physician].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);
        mSkills[(int)WorkerSkillsEnum.Apothecary].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);
        mSkills[(int)WorkerSkillsEnum.Surgeon].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);

        mSkills[(int)specialized[UnityEngine.Random.Range(0,specialized.Length)]].value += 15;

        mJobBuilding = GuildBuildingsEnum.INFIRMARY;
    }

    private void _SetAsMerchantTrader() {
        WorkerSkillsEnum[] specialized = { WorkerSkillsEnum.Merchant, WorkerSkillsEnum.Trader,};
        mSkills[(int)WorkerSkillsEnum.Merchant].value = UnityEngine.Random.Range(1,50);
        mSkills[(int)WorkerSkillsEnum.Trader].value = UnityEngine.Random.Range(1,50);

        mSkills[(int)WorkerSkillsEnum.Merchant].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);
        mSkills[(int)WorkerSkillsEnum.Trader].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);

        mSkills[(int)specialized[UnityEngine.Random.Range(0,specialized.Length)]].value += 15;

        mJobBuilding = GuildBuildingsEnum.MARKET;
    }

    /// <summary>
    /// Only one skill is involved, so no specialisation bonus is added here.
    /// </summary>
    private void _SetAsStableMaster() {
        mSkills[(int)WorkerSkillsEnum.Stablemaster].value = UnityEngine.Random.Range(1,50);

        mSkills[(int)WorkerSkillsEnum.Stablemaster].ambition = (SkillAmbition)UnityEngine.Random.Range(0,4);

        mJobBuilding = GuildBuildingsEnum.STABLE;
    }

    public int CurrentAge { get { return WorldInfo.Instance.GetCurrentAgeFromBirthday(mBirthDay, mBirthMonth, mBirthYear); } }

    public int GetSkillValue(WorkerSkillsEnum skill) {
        return mSkills[(int)skill].value;
    }

    public SkillAmbition GetSkillAmbition(WorkerSkillsEnum skill) {
        return mSkills[(int)skill].ambition;
    }
}
