/*
 * Represents one simulated person: names, birth and death days, and family links. Spouse and
 * children are held as ShortGuid ids and resolved through PopulationManager, alongside religion
 * and culture. AdvanceDay is the daily check that removes the person once the world is past their
 * death day. SaveData and LoadData must keep the same field order, including the nested FamilyData
 * and ReligionDetails blocks and the count-prefixed child id list.
 */
using System;
using System.Collections.Generic;
using TIO;
using TIO.Debugger;
using UnityEngine;

public class PersonData {

    /// <summary>
    /// Pregnancy chance by age, read at index age minus 16 for ages 16 through 39; age 20 reads
    /// index 4, giving 30, and a person with two children then gets 28.
    /// </summary>
    static float[] pregnancyChance = new float[]{
        5, 12, 14, 20, 30, 35, 35, 35, 30, 25, 25, 25, 22, 19, 15, 12, 11 , 9, 7 , 6 , 5 , 4 , 3 , 2, 1 
    };

    public ShortGuid UniqueId = ShortGuid.NewGuid();
    public string FirstName;
    public string LastName;

    public string Nickname = "";

    public int Birthday;
    public int Deathday;

    public FamilyData Family;

    
    /// <summary>
    /// Empty means no spouse; Spouse then returns null instead of asking PopulationManager.
    /// </summary>
    private ShortGuid _spouse = ShortGuid.Empty;

    /// <summary>
    /// Sets the NonAggressionPactListDirty flag on the person's house before storing the id, so
    /// Family.FamilyHouseId must name a house present in SimHouseDataManager.Houses.
    /// </summary>
    public void SetSpouse(ShortGuid id)
    {
        SimHouseDataManager.Instance.Houses[Family.FamilyHouseId].NonAggressionPactListDirty = true;
        _spouse = id;

    }

    public PersonData Spouse
    {
        get
        {
            if(_spouse.Value != ShortGuid.Empty.Value)
            {
                return PopulationManager.Instance.GetPerson(_spouse.Value);
            }
            return null;
        }
    }

    public bool ChildrensNameTaken = false;
    public bool IsAlive = true;
    public int OrderInLineOfSuccession = -1;

    public string CultureName = "";

    /// <summary>
    /// Reads through Religion, so Religion must be set.
    /// </summary>
    public string ReligionName
    {
        get
        {
            return Religion.ReligionName;
        }
    }

    public SexEnum Sex;

    public ReligionDetails Religion;

    public virtual void SetReligion(ReligionDetails r)
    {
        Religion = r;
    }

    public List<ShortGuid> ChildrenIds = new List<ShortGuid>();

    public int NumYearsOld
    {
        get
        {
            return 30; 
        }
    }

    int NextCheckForBabyInNumDays;
    int NextCheckForSpouseInNumDays;

    /// <summary>
    /// Integer Range excludes its maximum, so the first baby check falls 120 to 239 days out and
    /// the spouse check 30 to 59.
    /// </summary>
    public PersonData()
    {
        NextCheckForBabyInNumDays = UnityEngine.Random.Range(120, 240);
        NextCheckForSpouseInNumDays = UnityEngine.Random.Range(30, 60);
    }

    public void AdvanceDay()
    {
        // The comparison is strict: with Deathday 100 the person is killed on day 101.
        if(WorldInfo.Instance.CurrentDaySinceStartOfTime > Deathday)
        {
            PopulationManager.Instance.KillPerson(UniqueId);
        }
    }

    float GetChanceToBePregnant()
    {
        int currentAge = WorldInfo.Instance.GetCurrentAgeFromBirthday(Birthday);

        if(currentAge > 15 && currentAge < 15 + pregnancyChance.Length)
        {
            return pregnancyChance[currentAge - 16] - ChildrenIds.Count;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Family and Religion must be non-null; each writes its own block in place.
    /// </summary>
    public virtual void SaveData(ES2Writer writer)
    {
        writer.Write(UniqueId.Value);

        writer.Write(FirstName);
        writer.Write(LastName);
        writer.Write(Nickname);

        writer.Write(Birthday);
        writer.Write(Deathday);
        Family.SaveData(writer);

        writer.Write(_spouse.Value);
        writer.Write(ChildrensNameTaken);
        writer.Write(Sex);
        writer.Write(IsAlive);
        writer.Write(OrderInLineOfSuccession);
        Religion.SaveData(writer);
        writer.Write(CultureName);

        writer.Write(ChildrenIds.Count);
        foreach(ShortGuid id in ChildrenIds)
        {
            writer.Write(id.Value);
        }
    }

    public virtual void LoadData(ES2Reader reader)
    {
        UniqueId = new ShortGuid(reader.Read<string>());

        FirstName = reader.Read<string>();
        LastName = reader.Read<string>();
        Nickname = reader.Read<string>();

        Birthday = reader.Read<int>();
        Deathday = reader.Read<int>();
        Family = new FamilyData();
        Family.LoadData(reader);
        string spouseId = reader.Read<string>();
        _spouse = new ShortGuid(spouseId);

        ChildrensNameTaken = reader.Read<bool>();
        Sex = reader.Read<SexEnum>();
        IsAlive = reader.Read<bool>();
        OrderInLineOfSuccession = reader.Read<int>();
        Religion = new ReligionDetails();
        Religion.LoadData(reader);
        CultureName = reader.Read<string>();

        // Reads the count written by SaveData, then that many child ids.
        int childrenCount = reader.Read<int>();
        for (int i = 0; i < childrenCount; ++i)
        {
            ChildrenIds.Add(new ShortGuid(reader.Read<string>()));
        }

    }
}

/// <summary>
/// A person's house id, parent ids and heir sex preference, written and read in the same four-field
/// order.
/// </summary>
public class FamilyData
{

    public string FamilyHouseId;
    public ShortGuid Mother;
    public ShortGuid Father;
    public SexEnum GenderHeirPreference;

    public void SaveData(ES2Writer writer)
    {
        writer.Write(FamilyHouseId);
        writer.Write(Mother.Value);
        writer.Write(Father.Value);
        writer.Write(GenderHeirPreference);
    }

    public void LoadData(ES2Reader reader)
    {
        FamilyHouseId = reader.Read<string>();
        Mother = new ShortGuid(reader.Read<string>());
        Father = new ShortGuid(reader.Read<string>());
        GenderHeirPreference = reader.Read<SexEnum>();
    }
}
