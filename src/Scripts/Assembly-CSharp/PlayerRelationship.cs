/*
 * Tracks one character's float affection toward another character, from which Affection, Status
 * and StatusText are derived. The first constructor seeds the affection from shared and opposing
 * personality traits, insanity and religion, clamped to ±30. ChangeRelationship then shifts it per
 * event, scaled by the spirit modifier, and clamps the result to ±100. After LoadData only the two
 * ShortGuids are known, so Us and Them look up their characters through GuildManager on first
 * access and cache them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerRelationship
{    
	private BaseClass mUs;
	private BaseClass mThem;
	private ShortGuid UsGuid;
	private ShortGuid ThemGuid;
	public int NumMissionsTogether = 0;
	private float mAffection;

#region Exposed variables
	/// The character that has the opinion
    public BaseClass Us
    {
		get
		{
			// mUs is null after LoadData or after the constructor returned early. The lookup by
			// UsGuid fills it in, and if the lookup returns null it is tried again on the next
			// read.
			if(mUs == null)
			{
				mUs = GuildManager.Instance.GetCharacterById(UsGuid);
			}
			return mUs;
		}
		private set { mUs = value; }
    }

    
	/// The character we have the relationship with
	public BaseClass Them
	{
		get
		{
			if(mThem == null)
			{
				mThem = GuildManager.Instance.GetCharacterById(ThemGuid);
			}
			return mThem;
		}
		private set { mThem = value; }
	}

    
	/// Affection from -100 to 100, represents how the character feels towards them		
	public int Affection
	{
		get
		{
			// Rounds the stored float for display, while Status below tests the unrounded value.
			return Utility.RoundToInt(mAffection);
		}
	}
	
	public string StatusText
	{
		get
		{
			switch(Status)
			{
				case RelationshipStatus.ENEMIES:
				    return "Enemies";
				case RelationshipStatus.NEUTRAL:
				    return "Neutral";
				case RelationshipStatus.FRIENDS:
				    return "Friends";
				case RelationshipStatus.GREAT_FRIENDS:
				    return "Great Friends";
			}
			// Needed because the compiler does not treat this switch as exhaustive; Status only
			// ever returns the four values listed above.
			return "Neutral";
		}
	}
	
	public RelationshipStatus Status
	{
		get
		{
			// At the boundaries, -40 counts as Neutral, both 40 and 80 count as Friends, and
			// anything above 80, such as 80.5, counts as Great Friends.
			if(mAffection < -40f)
				return RelationshipStatus.ENEMIES;
			else if(mAffection < 40f)
				return RelationshipStatus.NEUTRAL;
			else if(mAffection <= 80f)
				return RelationshipStatus.FRIENDS;
			else
				return RelationshipStatus.GREAT_FRIENDS;
		}
	}
#endregion

	public PlayerRelationship(BaseClass us, BaseClass them)
	{
		// If either side is null, the object keeps default GUIDs and zero affection, and later
		// reads of Us or Them look up the default ShortGuid.
		if(us == null || them == null)
		   return;
		Us = us;
		Them = them;
		UsGuid = us.UNIQUE_ID;
		ThemGuid = them.UNIQUE_ID;
		
		int score = 0;
		List<CharacterTrait> usTraits = us.GetPersonalityTraits();
		List<CharacterTrait> themTraits = them.GetPersonalityTraits();
		// Each of our traits counts at most once: +5 if they share it, otherwise -5 if they have
		// its opposite. Example: if we are Brave and Greedy and they are Brave and Content, Brave
		// gives +5 and Greedy against Content gives -5, so the total is 0.
		for(int i = 0; i < usTraits.Count; i++)
		{
			if(themTraits.Contains(usTraits[i]))
				score+= 5;
			else 
			{
				List<CharacterTrait> conflicting = CharacterTraitObject.GetConflictingTraits(usTraits[i]);
				if(themTraits.Any(trait => conflicting.Contains(trait)))
					score-= 5;
			}
		}
		
		// This is added on top of the +5 the loop already gave for a shared Insane trait. If both
		// are insane the score gains a further 25; otherwise it gains a random integer from -20 to
		// 19, because Unity's integer Range excludes its upper bound.
		if(usTraits.Contains(CharacterTrait.Insane))
		{
			if(themTraits.Contains(CharacterTrait.Insane))
				score += 25;
			else
				score += UnityEngine.Random.Range(-20, 20);
		}

		
		// Only our own devotion level counts, and levels without a case add nothing. For example,
		// a ZEALOT of another faith gets -30, while a HIGH devotee of the same faith gets +15.
		bool sameReligion = (Us.CharacterInfo.Religion.UniqueId == Them.CharacterInfo.Religion.UniqueId);
		switch(Us.CharacterInfo.Religion.DevotionToReligion)
		{
			case ReligiousDevotionStatus.MEDIUM:
				score += (sameReligion) ? 5 : -1;
				break;
			case ReligiousDevotionStatus.HIGH:
				score += (sameReligion) ? 15 : -10;
				break;
			case ReligiousDevotionStatus.ZEALOT:
				score += (sameReligion) ? 15 : -30;
				break;
		}
		
		// The score is clamped to -30..30, so every new relationship starts in Neutral. For
		// example, a raw score of -45 becomes -30.
		mAffection = Mathf.Min(30, Mathf.Max(-30, score));
	}
	/// <summary>
	/// Sets the affection exactly as given, with no clamping, and stores no GUIDs, so Us and Them
	/// rely on the references passed in.
	/// </summary>
	public PlayerRelationship(BaseClass us, BaseClass them, float value)
	{
		Us = us;
		Them = them;
		mAffection = value;
	}
	
	public void DEBUG_RANDOMIZE_RELATIONSHIP()
	{
		mAffection = UnityEngine.Random.Range(-100, 100);
	}
	
	public void ChangeRelationship(RelationshipAlteringEvent relationshipEvent)
	{
		float modifier = Us.GetSpiritModifier();
		// The guild upgrade factor only scales a positive modifier. A zero modifier turns every
		// event into a no-op, and a negative modifier reverses each event's direction.
		if(modifier > 0f)
		    modifier *= GuildManager.Instance.Upgrades.GetAffinityModifier();
		
		// Antisocial gains affection at a slower rate
		float isAntisocial = (Us.HasTrait(CharacterTrait.Antisocial)) ? 0.5f : 1f;
		
		// The Antisocial halving applies only to the first two events. For example, with a
		// modifier of 1.2, entering a dungeon adds 2 × 1.2 × 0.5 = 1.2.
		switch(relationshipEvent)
		{
			case RelationshipAlteringEvent.ENTERING_DUNGEON_TOGETHER:
			    mAffection += 2f * modifier * isAntisocial;
				break;
			case RelationshipAlteringEvent.PLAYER_KNOCKED_OUT:
			    mAffection += 1f * modifier * isAntisocial;
			    break;
			case RelationshipAlteringEvent.WITNESSED_CANNIBAL:
			    mAffection -= 5f * modifier;
			    break;
			case RelationshipAlteringEvent.AGREE_WITH:
			    mAffection += 5f * modifier;
			    break;
			case RelationshipAlteringEvent.DISAGREE_WITH:
			    mAffection -= 5f * modifier;
			    break;
			case RelationshipAlteringEvent.SAVE_FROM_BLEEDOUT:
			    mAffection += 4f * modifier;
				break;
			case RelationshipAlteringEvent.SAVED_SOMEONE_FROM_BLEEDOUT:
			    mAffection += 2f * modifier;
				break;
			case RelationshipAlteringEvent.MISSION_SUCCESS:
				mAffection += 3f * modifier;
				break;
			case RelationshipAlteringEvent.MISSION_FAIL:
				mAffection += 3f * modifier;
				break;
		}
		
		// This clamp runs after every event, so repeated events cannot push affection beyond -100
		// or 100.
		mAffection = Mathf.Min(100f, Mathf.Max(-100f, mAffection));
	}

	public void SaveData(ES2Writer writer)
	{
		// Reads through Us and Them, so a GuildManager lookup may happen here. The order of these
		// three writes must match LoadData.
		writer.Write<string>(Us.UNIQUE_ID.ToString());
		writer.Write<string>(Them.UNIQUE_ID.ToString());
		writer.Write<float>(mAffection);
	}
	
	public ShortGuid LoadData(ES2Reader reader)
	{
		UsGuid = new ShortGuid(reader.Read<string>());
		ThemGuid = new ShortGuid(reader.Read<string>());
		mAffection = reader.Read<float>();
		// mUs and mThem are left as they are. The return value is the other character's ID, so the
		// caller can key the loaded relationship by it.
		return ThemGuid;
	}
}
