/*
 * Holds a story character's identity, birth day, religion and backstory entries, with calendar
 * math based on 120-day years counted from WorldInfo's current day. Setting Sex also sets the six
 * pronoun properties, so LoadData's assignment through Sex restores them as well. SaveData and
 * LoadData stream their fields in one fixed order and must stay in step; the religion is read back
 * only from saves at or above a version threshold. AdvanceDay keeps a private day counter that
 * restarts after random intervals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryPerson
{	
	public string CultureName = "";
	public ReligionDetails Religion;
	public List<BackstoryForPerson> BackstoryElements = new List<BackstoryForPerson>();
	
	private SexEnum mSex;
	private int mCurrentDay = 0;
	private int mLastSimDay = 0;
	private int mNextSimDay = 0;
	
	public StoryPerson()
	{
		FirstName = "";
		LastName = "";
		Title = "";
		PlaceOfBirth = "";
		// Every new person gets a random religion, and LoadData keeps that random religion when
		// the save is too old to contain one.
		Religion = new ReligionDetails(ReligionDataManager.Instance.GetRandomReligion());
	}
	
	public string FirstName
	{
		get;
		set;
	}
	
	public string LastName
	{
		get;
		set;
	}
	
	public string pronounSingular
	{
		get;
		set;
	}

	public string pronounObjective
	{
		get;
		set;
	}

	public string pronounPossessive
	{
		get;
		set;
	}
	
	public string PronounSingular
	{
		get;
		set;
	}
	
	public string PronounObjective
	{
		get;
		set;
	}
	
	public string PronounPossessive
	{
		get;
		set;
	}
    
    public int DayBorn
    {
		get;
		set;
    }

    public string PlaceOfBirth
    {
		get;
		set;
    }
    
    public int YearBorn
    {
    	get
    	{
			// DayBorn / 120 is integer division, so it truncates before RoundToInt is reached. For
			// example, a DayBorn of 359 gives 2.
			return Utility.RoundToInt(DayBorn / 120);
    	}
    }
    
    public string ReligionName
    {
    	get
    	{
    		return Religion.ReligionName;
    	}
    }
    
	public string FirstLastName
	{
		get
		{
			if(LastName != "")
				return FirstName + " " + LastName;
			return FirstName;
		}
	}
	
    public RaceEnum Race
    {
		get;
		set;
    }
    
    public SexEnum Sex
    {
		get { return mSex;}
		set 
		{
			mSex = value; 
			
			// Any value other than MALE gets the female pronoun forms.
			if(value == SexEnum.MALE)
			{
				pronounSingular = "he";
				pronounObjective = "him";
				pronounPossessive = "his";
				PronounSingular = "He";
				PronounObjective = "Him";
				PronounPossessive = "His";
			}
			else
			{
				pronounSingular = "she";
				pronounObjective = "her";
				pronounPossessive = "her";
				PronounSingular = "She";
				PronounObjective = "Her";
				PronounPossessive = "Her";
			}
		}
    }
    
    public string SexString
    {
    	get
    	{
			if(Sex == SexEnum.FEMALE)
				return "Female";
			else 
				return "Male";
    	}
    }
    
	public string Title
	{
		get;
		set;
	}
	
	public void DEBUG_FORCE_TO_OLD_AGE()
	{
		// 51 years old
		DayBorn = WorldInfo.Instance.CurrentDaySinceStartOfTime - (51 * 120);
	}
	
	public int GetAge()
	{
		// Also integer division: 6119 elapsed days gives 50, not 51.
		return Utility.RoundToInt((WorldInfo.Instance.CurrentDaySinceStartOfTime - DayBorn) / 120);
	}
	
	public bool IsTodayOurBirthday()
	{
		// True on the day of birth itself (a difference of 0) and every 120 days after that.
		return ((WorldInfo.Instance.CurrentDaySinceStartOfTime - DayBorn) % 120 == 0);
	}
	
	public virtual void AdvanceDay()
	{	
		// The post-increment compares the old day count. The first call fails (0 > 0), and the
		// second succeeds (1 > 0), setting mLastSimDay to 2. With a random gap of 5, the next
		// reset comes when the old count reaches 8, seven calls later, so each gap lasts the
		// random value plus 2 calls.
		if(mCurrentDay++ > mLastSimDay + mNextSimDay)
		{
			mLastSimDay = mCurrentDay;
			// The interval is an integer from 5 to 14, because Unity's integer Range excludes its
			// upper bound.
			mNextSimDay = UnityEngine.Random.Range(5, 15);
		}
	}

	public string PlainTextOriginDescription
	{
		get { return "GET THE DESCRIPTION!"; }
	}

	// Saving/Load
	public void SaveData(ES2Writer writer)
	{
		writer.Write<string>(FirstName);
		writer.Write<string>(LastName);
		writer.Write<string>(PlaceOfBirth);
		
		writer.Write<int>(DayBorn);
		
		writer.Write<SexEnum>(Sex);
		writer.Write<RaceEnum>(Race);
		writer.Write<string>(Title);
		writer.Write<string>(CultureName);
		
		// The count is written first so that LoadData knows how many backstory records follow.
		writer.Write<int>(BackstoryElements.Count);
            
		for(int i = 0; i < BackstoryElements.Count; i++)
		    BackstoryElements[i].SaveData(writer);

		// The religion is written last, after the backstory entries.
		Religion.SaveData(writer);
	}
	
	public void LoadData(ES2Reader reader)
	{
		FirstName = reader.Read<string>();
		LastName = reader.Read<string>();
		PlaceOfBirth = reader.Read<string>();
		
		DayBorn = reader.Read<int>();
		
		// Assigning through the setter rebuilds the pronoun properties, which are not saved.
		Sex = reader.Read<SexEnum>();
		Race = reader.Read<RaceEnum>();
		Title = reader.Read<string>();
		
		CultureName = reader.Read<string>();
		
		int count = reader.Read<int>();
		// Any existing backstory entries are replaced rather than appended to.
		BackstoryElements = new List<BackstoryForPerson>();
            
		for(int i = 0; i < count; i++)
		{
			BackstoryForPerson backstory = new BackstoryForPerson();
			backstory.LoadData(reader);
		    BackstoryElements.Add(backstory);
		}

		// Older saves do not contain religion data, so the random religion chosen in the
		// constructor stays in place for them.
		if(SaveLoadManager.Instance.CUR_SAVE_FILE_LOADING_FILE_VERSION_INT >= 50000561)
			Religion.LoadData(reader);
	}
}
