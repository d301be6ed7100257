/*
 * Models dynamic dialogue in three stages. DynamicDialogueObject holds the authored definition,
 * and the Catalyst copy tracks its use against WorldInfo's day count. The Prepared copy stamps the
 * day it was prepared and its expiry day, and reports plays back through DynamicDialogueManager.
 * Saving writes only the ID and required party member IDs, then each subclass appends its own
 * ints, while definition fields come from the constructors. FakeLoadDataForMissingId reads and
 * discards the same sequence, which keeps the stream aligned when a saved ID has no matching
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DynamicDialogueObjectCatalyst : DynamicDialogueObject
{
	public int TimesUsed { get; private set; }

	public int LastUsedDay { get; private set; }

	public int NextCanUseDate { get; private set; }

	public bool IsAvailable
	{
		get
		{
			// Compares the current day with NextCanUseDate, which starts at 0 until the first use.
			return WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCanUseDate;
		}
	}

	public DynamicDialogueObjectCatalyst(DynamicDialogueObject editorDialogueObj) : base(editorDialogueObj)
	{
	} // constructor

	public DynamicDialogueObjectCatalyst(string[] text, int expireDay, int dontTriggeBeforeDay, DialogueTriggerEnum firingTrigger, DialogueTriggerEnum catalystTrigger, int priority, bool clearQueueOnFinish, string questName, bool fireInstantly, int delayBeforeRepeating, List<string> classReq, bool currentGuildMembersOnly, string additionalData, List<RandomDialogueRequirementTags> catalystTags, List<RandomDialogueRequirementTags> triggerTags, PartyMakeupEnum partyMakeup, int numPartyMembersRequired, int advanceTimer, string[] tooltip, bool requireNewRelationship, string uniqueName) : base(text, expireDay, dontTriggeBeforeDay, firingTrigger, catalystTrigger, priority, clearQueueOnFinish, questName, fireInstantly, delayBeforeRepeating, classReq, currentGuildMembersOnly, additionalData, catalystTags, triggerTags, partyMakeup, numPartyMembersRequired, advanceTimer, tooltip, requireNewRelationship, uniqueName)
	{
	} // constructor

	/// <summary>
	/// Worked example: a use on day 100 with a 7-day delay gives NextCanUseDate 107.
	/// </summary>
	public void IncrementUsage()
	{
		TimesUsed++;

		LastUsedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		// A delay of -1 sets 9999999, so IsAvailable stays false until the day count reaches that
		// value.
		if (DelayBeforeRepeatInDays == -1)
		{
			NextCanUseDate = 9999999;
			return;
		}

		NextCanUseDate = LastUsedDay + DelayBeforeRepeatInDays;
	} // IncrementUsage

	public override void SaveData(ES2Writer writer)
	{
		// The write order must match LoadData: base data first, then TimesUsed, LastUsedDay and
		// NextCanUseDate.
		base.SaveData(writer);

		writer.Write(TimesUsed);
		writer.Write(LastUsedDay);
		writer.Write(NextCanUseDate);
	} // SaveData

	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);

		TimesUsed = reader.Read<int>();
		LastUsedDay = reader.Read<int>();
		NextCanUseDate = reader.Read<int>();
	} // LoadData

	/// <summary>
	/// Consumes exactly what LoadData would, base data plus three ints, without keeping any values.
	/// </summary>
	public static void FakeLoadDataForMissingId(ES2Reader reader)
	{
		DynamicDialogueObject.FakeLoadDataForMissingId(reader);

		reader.Read<int>();
		reader.Read<int>();
		reader.Read<int>();
	} // FakeLoadDataForMissingId
} // end of class DynamicDialogueObjectCatalyst

public class DynamicDialogueObjectPrepared : DynamicDialogueObject
{
	public DynamicDialogueObjectPrepared(DynamicDialogueObjectCatalyst dialogueObj) : base(dialogueObj)
	{
		// With a null catalyst the base constructor returns early, and both dates here stay 0.
		if (dialogueObj != null)
		{
			PreparedDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

			// ExpireDay counts days from preparation: a dialogue prepared on day 50 with ExpireDay
			// 10 expires on day 60.
			DateSinceStartOfTimeToExpire = PreparedDay + ExpireDay;
		}
	} // constructor

	public int DateSinceStartOfTimeToExpire { get; private set; }

	public int PreparedDay { get; private set; }



	public void OnDialoguePlayed()
	{
		// Usage is counted by the manager; this object holds no usage count of its own.
		DynamicDialogueManager.Instance.IncrementDialogueObjectUsage(this);
	} // OnDialoguePlayed

	public override void SaveData(ES2Writer writer)
	{
		base.SaveData(writer);

		writer.Write(DateSinceStartOfTimeToExpire);
		writer.Write(PreparedDay);
	} // SaveData

	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);

		DateSinceStartOfTimeToExpire = reader.Read<int>();
		PreparedDay = reader.Read<int>();
	} // LoadData
} // end of class DynamicDialogueObjectPrepared

public class DynamicDialogueObject
{
	/// <summary>
	/// The copy constructor and LoadData overwrite this ID, so a catalyst and the objects copied
	/// from it share one ID.
	/// </summary>
	public ShortGuid ID = Guid.NewGuid();

	public List<string> DialogueText { get; private set; }

	public int ExpireDay { get; private set; }

	public int DontTriggerBeforeDay { get; private set; }

	public DialogueTriggerEnum FiringTrigger { get; private set; } // dictates when the dialogue prepares to fire

	public DialogueTriggerEnum CatalystTrigger { get; private set; } // dictates if the conditions are appropriate for this dialogue prepare

	public string UniqueName = "";

	public int Priority { get; private set; }

	public bool ClearQueueOnFinish { get; private set; }

	public string QuestName { get; private set; }

	public bool FireInstantly { get; private set; }

	public int DelayBeforeRepeatInDays { get; private set; }

	/// <summary>
	/// Saved and loaded as player ID strings; the constructors leave this list empty.
	/// </summary>
	public List<DialogueRequirementCharacterObject> RequiredPartyMembers = new List<DialogueRequirementCharacterObject>();

	public int NumPartyMembersRequired { get; private set; }

	public bool RequireNewRelationship = false;

	public int AutoAdvanceTimer { get; private set; }

	public List<string> CharacterClassReq = new List<string>();
	
	public bool CurrentGuildMembersOnly { get; private set; }

	public string AdditionalData { get; private set; }

	public List<RandomDialogueRequirementTags> CatalystReqTags = new List<RandomDialogueRequirementTags>();

	public List<RandomDialogueRequirementTags> TriggeringTagReqs = new List<RandomDialogueRequirementTags>();

	public PartyMakeupEnum PartyMakeupReq = PartyMakeupEnum.ANY;

	private string[] mToolTip = new string[0];

	public string[] Tooltip
	{
		get { return mToolTip; }
		set { mToolTip = value; }
	}

	private int[] WhenCanWeRepeat = new int[17] { 999999999, 0, 1, 7, 14, 21, 30, 60, 90, 90, 180, 270, 360, 440, 530, 1060, 1500 };


	public DynamicDialogueObject(string[] dialogue, int expireDay, int dontTriggeBeforeDay, DialogueTriggerEnum firingTrigger, DialogueTriggerEnum catalystTrigger, int priority, bool clearQueueOnFinish, string questName, bool fireInstantly, int delayBeforeRepeating, List<string> classReq, bool currentGuildMembersOnly, string additionalData, List<RandomDialogueRequirementTags> catalystTags, List<RandomDialogueRequirementTags> triggerTags, PartyMakeupEnum partyMakeup, int numPartyMembersRequired, int advanceTimer, string[] tooltip, bool requireNewRelationship, string uniqueName)
	{
		// Copies the array into a new list.
		DialogueText = new List<string>(dialogue);
		ExpireDay = expireDay;
		DontTriggerBeforeDay = dontTriggeBeforeDay;
		FiringTrigger = firingTrigger;
		CatalystTrigger = catalystTrigger;
		Priority = priority;
		ClearQueueOnFinish = clearQueueOnFinish;
		QuestName = questName;
		FireInstantly = fireInstantly;
		DelayBeforeRepeatInDays = delayBeforeRepeating;
		NumPartyMembersRequired = numPartyMembersRequired;
		AutoAdvanceTimer = advanceTimer;
		RequireNewRelationship = requireNewRelationship;
		UniqueName = uniqueName;

		CharacterClassReq = classReq;
		// Pads the class requirements to four entries with "None": one given class gains three
		// "None" entries.
		for (int i = classReq.Count; i < 4; i++)
		{
			CharacterClassReq.Add("None");
		}

		CurrentGuildMembersOnly = currentGuildMembersOnly;
		AdditionalData = additionalData;
		CatalystReqTags = catalystTags;
		TriggeringTagReqs = triggerTags;
		PartyMakeupReq = partyMakeup;
		Tooltip = tooltip;
	} // constructor

	public DynamicDialogueObject(DynamicDialogueObject dialogueObj)
	{
		// With a null source every field keeps its default, including a null DialogueText.
		if (dialogueObj == null)
		{
			return;
		}

		ID = dialogueObj.ID;
		// DialogueText and Tooltip are shared by reference with the source, while the class and
		// tag lists are copied item by item into this object's own lists.
		DialogueText = dialogueObj.DialogueText;
		ExpireDay = dialogueObj.ExpireDay;
		DontTriggerBeforeDay = dialogueObj.DontTriggerBeforeDay;
		FiringTrigger = dialogueObj.FiringTrigger;
		CatalystTrigger = dialogueObj.CatalystTrigger;
		Priority = dialogueObj.Priority;
		ClearQueueOnFinish = dialogueObj.ClearQueueOnFinish;
		QuestName = dialogueObj.QuestName;
		FireInstantly = dialogueObj.FireInstantly;
		DelayBeforeRepeatInDays = dialogueObj.DelayBeforeRepeatInDays;
		NumPartyMembersRequired = dialogueObj.NumPartyMembersRequired;
		AutoAdvanceTimer = dialogueObj.AutoAdvanceTimer;
		RequireNewRelationship = dialogueObj.RequireNewRelationship;
		UniqueName = dialogueObj.UniqueName;

		for (int i = 0; i < dialogueObj.CharacterClassReq.Count; i++)
		{
			CharacterClassReq.Add(dialogueObj.CharacterClassReq[i]);
		}

		CurrentGuildMembersOnly = dialogueObj.CurrentGuildMembersOnly;
		AdditionalData = dialogueObj.AdditionalData;

		for (int i = 0; i < dialogueObj.CatalystReqTags.Count; i++)
		{
			CatalystReqTags.Add(dialogueObj.CatalystReqTags[i]);
		}

		for (int i = 0; i < dialogueObj.TriggeringTagReqs.Count; i++)
		{
			TriggeringTagReqs.Add(dialogueObj.TriggeringTagReqs[i]);
		}

		PartyMakeupReq = dialogueObj.PartyMakeupReq;
		Tooltip = dialogueObj.Tooltip;
	} // constructor

	public virtual void SaveData(ES2Writer writer)
	{
		// Stream format: ID string, member count, then one player ID string per member.
		writer.Write(ID.ToString());

		writer.Write(RequiredPartyMembers.Count);
		foreach (DialogueRequirementCharacterObject character in RequiredPartyMembers)
		{
			writer.Write(character.playerId.ToString());
		}
	} // SaveData

	public virtual void LoadData(ES2Reader reader)
	{
		// Loaded members are appended to RequiredPartyMembers rather than replacing it.
		ID = new ShortGuid(reader.Read<string>());

		int reqPartyCount = reader.Read<int>();
		for (int i = 0; i < reqPartyCount; i++)
		{
			DialogueRequirementCharacterObject newObj = new DialogueRequirementCharacterObject();
			newObj.playerId = new ShortGuid(reader.Read<string>());
			RequiredPartyMembers.Add(newObj);
		}
	} // LoadData

	public static void FakeLoadDataForMissingId(ES2Reader reader)
	{
		// Mirrors LoadData's reads so the next record starts where expected.
		reader.Read<string>();

		int reqPartyCount = reader.Read<int>();
		for (int i = 0; i < reqPartyCount; i++)
		{
			reader.Read<string>();
		}
	} // FakeLoadDataForMissingId
} // end of class DynamicDialogueObject

public class DialogueHelperUtility
{
	/// <summary>
	/// Twelve display labels for party makeup requirements.
	/// </summary>
	public static string[] PartyMakeUpStrings = new string[]
	{
		"Any",
		"SameParty",
		"Target",
		"Target+RandAlly",
		"Target+RandGoodAlly",
		"Target+RandEvilAlly",
		"Target+RandFriendly",
		"Target+RandRival",
		"Target+2RandAlly",
		"Target+2GoodAllies",
		"2NonTargetFriendlyAllies",
		"2NonTargetAllies"
	}; 
} // end of class DialogueHelperUtility
