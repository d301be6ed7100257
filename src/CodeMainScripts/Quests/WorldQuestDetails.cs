/*
 * Holds the runtime records for accepted quests and bounties and persists them through ES2 writer
 * and reader pairs. CachedBounty and CachedQuest track progress, expiry countdowns and links to a
 * city, ruling house and kingdom. On save they store those links as id strings, and on load they
 * resolve them back through the realm and house managers. QuestRewards and QuestObjective write
 * their own fields into the same stream, so each LoadData must read values in exactly the order
 * its SaveData wrote them. BountyQuest builds a CachedBounty from its template for a given city,
 * while CachedQuest also computes gold and xp rewards and raises advisor popups as days pass.
 */
using System.Collections.Generic;
using I2.Loc;
using TIO.Quests;
using UnityEngine;

/// <summary>
/// Live state of one accepted bounty: progress toward a goal, an optional day countdown, rewards
/// and the city, house and kingdom it belongs to.
/// </summary>
public class CachedBounty
{

	public int Difficulty { get; set; }
	public BountyQuest Bounty;
	public string Name;
	public bool IsBountyFinished => CurProgress >= ProgressGoal;
	/// <summary>
	/// DaysUntilExpiring and DayQuestReceived use -1 to mean no countdown and no recorded day.
	/// </summary>
	public bool HasExpired = false;
	public int DaysUntilExpiring = -1;
	public int DayQuestReceived = -1;
	public string TurnInLocation = "";
	public string Description;
	public string ShortDescription;

	public QuestRewards Rewards = new QuestRewards();

	//Location details
	public CityDetails CityAssociatedWithQuest;
	public SimRulingHouse HouseAssociatedWithQuest;
	public Kingdom KingdomAssociatedWithQuest;

	//Custom details
	public int RenownGainedOnQuest;
	public int ReputationGainedOnQuest;

	public int CurProgress;
	/// <summary>
	/// The default of 5 is overwritten by CreateCachedBounty with the template's GoalAmount.
	/// </summary>
	public int ProgressGoal = 5;

	/// <summary>
	/// Progress is not capped, so CurProgress can pass ProgressGoal; the return value stays true on
	/// every call after the goal is reached.
	/// </summary>
	public bool AddProgress(int amount)
	{
		CurProgress += amount;

		return CurProgress >= ProgressGoal;
	}
	public bool AdvanceDay()
	{
		// A value of -1 switches the countdown off. Otherwise the method returns true only on the
		// call that brings the counter to exactly 0; for example, starting from 3, the third call
		// sets HasExpired and returns true.
		if (DaysUntilExpiring != -1)
		{
			DaysUntilExpiring--;

			if (DaysUntilExpiring == 0)
			{
				HasExpired = true;

				return true;
			}
		}
		return false;
	}

	public void SaveData(ES2Writer writer)
	{
		// The template's node name goes first so LoadData can look the BountyQuest up again;
		// Bounty must be set before saving.
		writer.Write(Bounty.NodeName);
		writer.Write(Name);
		writer.Write(HasExpired);
		writer.Write(Description);
		writer.Write(ShortDescription);
		writer.Write(DaysUntilExpiring);
		writer.Write(DayQuestReceived);
		writer.Write(TurnInLocation);
		writer.Write(Difficulty);
		writer.Write(RenownGainedOnQuest);
		writer.Write(ReputationGainedOnQuest);
		Rewards.SaveData(writer);
		writer.Write(CurProgress);
		writer.Write(ProgressGoal);

		// Missing links are written as empty strings, and LoadData turns an empty string back into
		// null.
		writer.Write(CityAssociatedWithQuest == null ? "" : CityAssociatedWithQuest.UniqueId);
		writer.Write(HouseAssociatedWithQuest == null ? "" : HouseAssociatedWithQuest.UNIQUE_ID);
		writer.Write(KingdomAssociatedWithQuest == null ? "" : KingdomAssociatedWithQuest.IdName);
	}
	public void LoadData(ES2Reader reader)
	{
		string nodeName = reader.Read<string>();
		// The template is not stored itself; it is recovered from QuestEngine by node name.
		Bounty = QuestEngine.Instance.GetBountyByNodeName(nodeName);

		Name = reader.Read<string>();
		HasExpired = reader.Read<bool>();
		Description = reader.Read<string>();
		ShortDescription = reader.Read<string>();
		DaysUntilExpiring = reader.Read<int>();
		DayQuestReceived = reader.Read<int>();
		TurnInLocation = reader.Read<string>();
		Difficulty = reader.Read<int>();
		RenownGainedOnQuest = reader.Read<int>();
		ReputationGainedOnQuest = reader.Read<int>();
		// A fresh QuestRewards is made so the loaded values do not land in a rewards object that
		// might be shared with the template.
		Rewards = new QuestRewards();
		Rewards.LoadData(reader);
		CurProgress = reader.Read<int>();
		ProgressGoal = reader.Read<int>();
		string city = reader.Read<string>();
		string house = reader.Read<string>();
		string kingdom = reader.Read<string>();
		// The dictionary indexers throw if a saved city or house id no longer exists in the
		// managers.
		CityAssociatedWithQuest = city == "" ? null : RealmSimManager.Instance.CitiesDictionary[city];
		HouseAssociatedWithQuest = house == "" ? null : SimHouseDataManager.Instance.Houses[house];
		KingdomAssociatedWithQuest = kingdom == "" ? null : RealmSimManager.Instance.GetKingdom(kingdom);
	}
}



/// <summary>
/// Experience, gold and item ids granted on completion, shared by bounties and quests.
/// </summary>
public class QuestRewards
{
	public int xpReward = 0;

	public int goldReward = 0;

	public List<string> Items = new List<string>();

	public QuestRewards()
	{

	}
	/// <summary>
	/// Copies the two numbers, but Items is the same list object as in r, so adding to one copy's
	/// items changes both.
	/// </summary>
	public QuestRewards(QuestRewards r)
	{
		this.xpReward = r.xpReward;
		this.goldReward = r.goldReward;
		this.Items = r.Items;
	}

	public void SaveData(ES2Writer writer)
	{
		writer.Write(xpReward);
		writer.Write(goldReward);
		// Items are written with their count first so LoadData knows how many strings to read
		// back.
		writer.Write(Items.Count);

		for (int i = 0; i < Items.Count; i++)
		{
			writer.Write(Items[i]);
		}
	}

	public void LoadData(ES2Reader reader)
	{
		xpReward = reader.Read<int>();
		goldReward = reader.Read<int>();
		int count = reader.Read<int>();
		// A new list replaces the old one, so loading into a used instance does not append to
		// earlier items.
		Items = new List<string>();

		for (int i = 0; i < count; i++)
		{
			Items.Add(reader.Read<string>());
		}
	}
}


/// <summary>
/// UniqueId is neither saved nor loaded, so every loaded objective keeps the "primary" id.
/// </summary>
public class QuestObjective
{
	public string UniqueId = "primary";
	public string ShortDescription;
	public QuestObjectiveStatus Status;

	public void LoadData(ES2Reader reader)
	{
		ShortDescription = reader.Read<string>();
		// Status is stored as its integer value, so the enum's numbering must stay stable for old
		// saves to load correctly.
		Status = (QuestObjectiveStatus)reader.Read<int>();
	}

	public void SaveData(ES2Writer writer)
	{
		writer.Write(ShortDescription);
		writer.Write((int)Status);
	}
}


/// <summary>
/// Pairs a requirement kind with a free-form data string.
/// </summary>
public class QuestRequirement
{
	public QuestRequirementEnum Requirement;
	public string Data;
}

public class RepeatableQuestDetails
{
	public WorldEventsMissionsGeneratedEnum Type;
	public List<RepeatableQuestVariant> Variants = new List<RepeatableQuestVariant>();
	public RepeatableQuestExtraDetails ExtraDetails;
	/// <summary>
	/// Parses the type, each variant name and an optional extra-detail name into enums. An empty
	/// other leaves ExtraDetails at its default value.
	/// </summary>
	public RepeatableQuestDetails(string[] variants, string type, string other)
	{
		if (other != "")
		{
			ExtraDetails = Utility.GetEnumFromString<RepeatableQuestExtraDetails>(other);
		}

		for (int i = 0; i < variants.Length; i++)
		{
			Variants.Add(Utility.GetEnumFromString<RepeatableQuestVariant>(variants[i]));
		}
		Type = Utility.GetEnumFromString<WorldEventsMissionsGeneratedEnum>(type);
	}

	public RepeatableQuestDetails()
	{
		// The parameterless form marks the details as having no generated type.
		Type = WorldEventsMissionsGeneratedEnum.None;
	}
}

/// <summary>
/// Live state of one accepted quest: its template, state, objectives, rewards, location links,
/// synergy bonuses and a string variable table that scripted text can read.
/// </summary>
public class CachedQuest
{
	/// <summary>
	/// Key in Vars that holds "0" until MarkObjectiveComplete sets it to "1".
	/// </summary>
	public static string VAR_OBJECTIVE_COMPLETE = "ObjectiveComplete";

	public Quest Quest;
	public QuestState CurrentQuestState = QuestState.ACTIVE;
	public string Name;
	public bool HasExpired = false;
	public List<FindDungeonLocation> FindDungeonQualifiers { get; set; }
	public DungeonLength DungeonLength = DungeonLength.Any;
	public string Description = "";
	public int DaysUntilExpiring = -1;
	public int DayQuestReceived = -1;
	public string TurnInLocation = "";
	public string DungeonLocation { get; set; }

	//Enemies
	public string EnemyCategoryGroup = "";

	//Where the quest takes place
	public string DungeonLocationName = "";
	public TileSetType TileSet = TileSetType.plains;
	public MissionLocationEnum DungeonLocationArtType = MissionLocationEnum.BasedOnTileset;

	public string QuestGiverFirstLastName => QuestGiverFirstName + " " + QuestGiverLastName;
	private Dictionary<string, string> NpcNames = new Dictionary<string, string>();

	/// <summary>
	/// Items we should not sell the related labors items too
	/// </summary>
	public List<string> MustNotSellitems = new List<string>();

	public int Difficulty { get; set; }

	//Rewards
	public QuestRewards Rewards = new QuestRewards();
	/// <summary>
	/// Total gold counts dungeon pickups plus the fixed reward; for example, 120 found plus a 950
	/// reward gives 950 + 120 = 1070, while GoldReceivedInDungeon stays 120.
	/// </summary>
	public int GoldReceivedOnQuest => mGoldReceivedOnQuest + Rewards.goldReward;
	public int GoldReceivedInDungeon => mGoldReceivedOnQuest;
	public int RenownGainedOnQuest => mRenownGainedOnQuest + Rewards.xpReward;
	public int mGoldReceivedOnQuest;
	public int mRenownGainedOnQuest;
	public int ReputationGainedOnQuest;
	public int CompanyPerkPointsGainedOnQuest;
	/// <summary>
	/// Reads only the first objective, so it needs at least one objective in the list.
	/// </summary>
	public bool DidWeFailQuest => Objectives[0].Status == QuestObjectiveStatus.FAILED;

	//Location details
	public bool HasLocation = true;
	public CityDetails CityAssociatedWithQuest;
	public SimRulingHouse HouseAssociatedWithQuest;
	public Kingdom KingdomAssociatedWithQuest;
	public CityDetails CityNegativelyAssociatedWithQuest;
	public SimRulingHouse HouseNegativelyAssociatedWithQuest;
	public ShrineDataObject ShrineData;
	public List<SynergyBonusObject> SynergyBonuses = new List<SynergyBonusObject>();
	public Dictionary<string, string> Vars = new Dictionary<string, string>();
	public List<string> QuestNotes = new List<string>();
	public string QuestGiverFirstName = "";
	public string QuestGiverLastName = "";
	public string PrimaryFactionAssociated = "";
	public List<QuestObjective> Objectives = new List<QuestObjective>();

	/// <summary>
	/// Each new quest starts with the objective flag at "0" and one random synergy bonus from each
	/// of the four tiers. LoadData clears these bonuses and replaces them with the saved ones.
	/// </summary>
	public CachedQuest()
	{
		Vars[VAR_OBJECTIVE_COMPLETE] = "0";
		DungeonLocation = "";
		SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier1[Random.Range(0, SynergyBonusObject.Tier1.Length)]));
		SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier2[Random.Range(0, SynergyBonusObject.Tier2.Length)]));
		SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier3[Random.Range(0, SynergyBonusObject.Tier3.Length)]));
		SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier4[Random.Range(0, SynergyBonusObject.Tier4.Length)]));

		Difficulty = 1;
	}

	public void CalculateRewards()
	{
		// Adds bonuses for length, difficulty and quest giver to a base of 300 gold and 50 xp. For
		// example, Medium, difficulty 3 and a Noble giver give 300+250+250+150 = 950 gold and
		// 50+75+125 = 250 xp. Lengths other than the three listed, and difficulties outside 1 to
		// 5, add nothing. Quest must be set.
		int gold = 300;
		int xp = 50;

		switch (DungeonLength)
		{
			case DungeonLength.Short:
				gold += 0;
				break;
			case DungeonLength.Medium:
				gold += 250;
				xp += 75;
				break;
			case DungeonLength.Long:
				gold += 600;
				xp += 150;
				break;
		}

		switch (Difficulty)
		{
			case 1:
				gold += 0;
				break;
			case 2:
				gold += 150;
				xp += 50;
				break;
			case 3:
				gold += 250;
				xp += 125;
				break;
			case 4:
				gold += 400;
				xp += 200;
				break;
			case 5:
				gold += 550;
				xp += 300;
				break;
		}

		switch (Quest.QuestGiverLocation)
		{
			case QuestGiverLoc.Noble:
				gold += 150;
				break;
			case QuestGiverLoc.Vanguard:
				xp += 30;
				break;
			default:
				xp += 15;
				break;
		}

		Rewards.xpReward = xp;
		Rewards.goldReward = gold;
	}

	public void MarkObjectiveComplete()
	{
		// Spirit is granted only outside the world map, to each living party member.
		if(GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
		{
			foreach (var b in PartyManager.Instance.GetCurrentAliveParty(false, true))
			{
				CombatEngineTIO.Instance.GenerateSpirit(b, SpiritChangeAction.OBJECTIVE_COMPLETE);
			}
		}

		// An active countdown gains 240 days once the objective is done; a quest with no countdown
		// (-1) is left without one.
		if (DaysUntilExpiring != -1)
			DaysUntilExpiring += 240;
		Vars[VAR_OBJECTIVE_COMPLETE] = "1";
		// The update event fires after the flag is set, so listeners already see "1".
		EventManager.Instance.TriggerUpdateQuest(this);
	}

	public string GetDungeonLengthString()
	{
		switch (DungeonLength)
		{
			case DungeonLength.Short:
				return ScriptLocalization.tio_DungeonLengthShort;
			case DungeonLength.Medium:
				return ScriptLocalization.tio_DungeonLengthMedium;
			case DungeonLength.Long:
				return ScriptLocalization.tio_DungeonLengthLong;
		}

		// Any length other than Medium or Long, such as Any, is shown as short.
		return ScriptLocalization.tio_DungeonLengthShort;
	}

	public void AddObjective(QuestObjective o)
	{
		Objectives.Add(o);
		// The add-quest event fires on every call, once for each objective added.
		EventManager.Instance.TriggerAddQuest(this);
	}

	public string GetObjectiveText(bool onlyFirstActive)
	{
		// Objectives are joined with newlines and no trailing newline. With onlyFirstActive, the
		// first ACTIVE objective's text is returned on its own. For example, with A complete and B
		// active, true gives "B" and false gives "A\nB". If none are active, true also returns the
		// full joined text.
		string text = "";
		for (int i = 0; i < Objectives.Count; i++)
		{
			QuestObjective o = Objectives[i];

			text += o.ShortDescription;
			if (i < Objectives.Count - 1)
			{
				text += "\n";
			}
			if (onlyFirstActive && o.Status == QuestObjectiveStatus.ACTIVE)
			{
				// Text goes through ParseText with this quest and then through tag replacement, so
				// the tags in it can resolve against the quest's data.
				return Utility.ReplaceTagsInStringForDialogue(ScriptedSceneUiPanel.ParseText(o.ShortDescription, this));
			}
		}

		return Utility.ReplaceTagsInStringForDialogue(ScriptedSceneUiPanel.ParseText(text, this));
	}

	//Called by the quest Manager or the turn manager once per day to count down these quests
	public bool AdvanceDay()
	{
		// A value of -1 means no countdown. When the counter reaches 0, the quest is marked
		// expired and the method returns true; on every other day it returns false.
		if (DaysUntilExpiring != -1)
		{
			DaysUntilExpiring--;

			if (DaysUntilExpiring == 0)
			{
				HasExpired = true;

				// The template's own expiration event takes priority over the generic advisor
				// messages.
				if (Quest.ExpirationEvent != "")
				{
					ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(Quest.ExpirationEvent);
				}
				else if (Quest.NodeName.ToLowerInvariant().Contains("campaign"))
				{
					QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Campaign Contract Expiration", "",
						"Our leads have grown cold, [FNameA0] has evaded us it seems. We'll keep our ears to the ground in case he resurfaces but I fear our chance as revenge might be over.",
						"Thank you for bringing this to my attention.");

				}
				else
				{
					QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Contract Expiration", "",
						"[myTitle], I bring bad news. The following contract we took on has expired.\n\n" + Quest.Name,
						"Thanks for letting me know.");
				}
				return true;
			}
		}

		// Warnings are checked after the decrement. At 180 and 90 days left, only campaign quests
		// warn; at 60 days, only non-campaign quests do. For example, a campaign quest entering
		// the day at 91 drops to 90 and shows its warning.
		if (DaysUntilExpiring != -1)
		{
			if (DaysUntilExpiring == 180 || DaysUntilExpiring == 90 || DaysUntilExpiring == 60)
			{
				// A quest counts as a campaign quest when its node name contains "campaign" in any
				// letter case.
				bool isCampaignQuest = Quest.NodeName.ToLowerInvariant().Contains("campaign");

				if (DaysUntilExpiring == 180 || DaysUntilExpiring == 90)
				{
					if (isCampaignQuest)
					{
						QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Campaign Contract Expiring", "",
							"[myTitle], we're close to losing the thread on a very important mission. If we don't act soon we might " +
							"be unable to get revenge for our fallen comrades. [FNameA0] might elude us forever if we don't act soon." +
							"\n\n" + Quest.Name + " " + DaysUntilExpiring + Utility.TimeCostIcon, "Thanks for bringing this to my attention.");
					}
				}
				else
				{
					//Only show 60 day popup for non campaign quests
					if (!isCampaignQuest)
					{
						QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Contract Expiration Warning", "",
							"[myTitle], I wanted to bring to your attention that the following contract is going to expire in " + DaysUntilExpiring + " days.\n\n" +
							Quest.Name, "Thanks for bringing this to my attention.");
					}
				}
			}
		}
		return false;
	}

	public void GenerateQuestGiverDetails()
	{
		// A template without a first name gets a random human name of the template's gender;
		// otherwise the template's first and last names are copied as they are.
		if (Quest.questGiverFirstName == null || Quest.questGiverFirstName == "")
		{
			if (Quest.questGiverIsMale)
			{
				QuestGiverFirstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
				QuestGiverLastName = IronOathNameGenerator.Instance.GetHumanLastName();
			}
			else
			{
				QuestGiverFirstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
				QuestGiverLastName = IronOathNameGenerator.Instance.GetHumanLastName();
			}
		}
		else
		{
			QuestGiverFirstName = Quest.questGiverFirstName;
			QuestGiverLastName = Quest.questGiverLastName;
		}
	}

	public void SaveData(ES2Writer writer)
	{
		// The template's node name comes first so LoadData can fetch the Quest from QuestEngine;
		// Quest must be set before saving.
		writer.Write(Quest.NodeName);
		writer.Write(CurrentQuestState);
		writer.Write(Name);
		writer.Write(HasExpired);
		writer.Write(Description);
		writer.Write(DaysUntilExpiring);
		writer.Write(DayQuestReceived);
		writer.Write(TurnInLocation);
		writer.Write(EnemyCategoryGroup);
		writer.Write(DungeonLocationName);
		writer.Write(DungeonLength);
		writer.Write(TileSet);
		writer.Write(DungeonLocationArtType);
		writer.Write(FindDungeonQualifiers);
		// Objectives are written with their count first, and each one then writes its own fields.
		writer.Write(Objectives.Count);

		foreach (var item in Objectives)
		{
			item.SaveData(writer);
		}

		writer.Write(CityAssociatedWithQuest == null ? "" : CityAssociatedWithQuest.UniqueId);
		writer.Write(HouseAssociatedWithQuest == null ? "" : HouseAssociatedWithQuest.UNIQUE_ID);
		writer.Write(KingdomAssociatedWithQuest == null ? "" : KingdomAssociatedWithQuest.IdName);
		Rewards.SaveData(writer);
		writer.Write(CityNegativelyAssociatedWithQuest == null ? "" : CityNegativelyAssociatedWithQuest.UniqueId);
		writer.Write(HouseNegativelyAssociatedWithQuest == null ? "" : HouseNegativelyAssociatedWithQuest.UNIQUE_ID);
		writer.Write(HasLocation);
		writer.Write(DungeonLocation);
		// A presence flag comes before the shrine data, so LoadData reads the shrine block only
		// when the flag is true.
		writer.Write(ShrineData != null);
		if (ShrineData != null)
		{
			ShrineData.SaveData(writer);
		}

		// Bonuses are saved as a count followed by an id and value pair for each bonus.
		writer.Write(SynergyBonuses.Count);
		for (int i = 0; i < SynergyBonuses.Count; i++)
		{
			writer.Write(SynergyBonuses[i].BonusId);
			writer.Write(SynergyBonuses[i].value);
		}
		writer.Write(Vars);

		//Quest notes
		writer.Write(QuestNotes);
		writer.Write(QuestGiverFirstName);
		writer.Write(QuestGiverLastName);
		writer.Write(Difficulty);

		writer.Write(mGoldReceivedOnQuest);
		writer.Write(mRenownGainedOnQuest);
		writer.Write(ReputationGainedOnQuest);
		writer.Write(CompanyPerkPointsGainedOnQuest);
		writer.Write(PrimaryFactionAssociated);
		writer.Write(MustNotSellitems);
	}

	public void LoadData(ES2Reader reader)
	{
		string nodeName = reader.Read<string>();
		// Reads in the same order as SaveData. Objectives are appended to the existing list, so
		// this expects a newly constructed CachedQuest.
		Quest = QuestEngine.Instance.GetQuestByNodeName(nodeName);
		CurrentQuestState = reader.Read<QuestState>();
		Name = reader.Read<string>();
		HasExpired = reader.Read<bool>();

		Description = reader.Read<string>();
		DaysUntilExpiring = reader.Read<int>();
		DayQuestReceived = reader.Read<int>();
		TurnInLocation = reader.Read<string>();

		EnemyCategoryGroup = reader.Read<string>();
		DungeonLocationName = reader.Read<string>();
		DungeonLength = reader.Read<DungeonLength>();
		TileSet = reader.Read<TileSetType>();
		DungeonLocationArtType = reader.Read<MissionLocationEnum>();
		FindDungeonQualifiers = reader.ReadList<FindDungeonLocation>();

		int numberOfObjectives = reader.Read<int>();
		for (int i = 0; i < numberOfObjectives; i++)
		{
			QuestObjective o = new QuestObjective();
			o.LoadData(reader);
			Objectives.Add(o);
		}

		string city = reader.Read<string>();
		string house = reader.Read<string>();
		string kingdom = reader.Read<string>();

		CityAssociatedWithQuest = city == "" ? null : RealmSimManager.Instance.CitiesDictionary[city];
		HouseAssociatedWithQuest = house == "" ? null : SimHouseDataManager.Instance.Houses[house];
		KingdomAssociatedWithQuest = kingdom == "" ? null : RealmSimManager.Instance.GetKingdom(kingdom);

		// Rewards come between the positive and negative location links, matching the order in
		// SaveData.
		Rewards.LoadData(reader);

		string cityBad = reader.Read<string>();
		string houseBad = reader.Read<string>();
		CityNegativelyAssociatedWithQuest = cityBad == "" ? null : RealmSimManager.Instance.CitiesDictionary[cityBad];
		HouseNegativelyAssociatedWithQuest = houseBad == "" ? null : SimHouseDataManager.Instance.Houses[houseBad];
		HasLocation = reader.Read<bool>();
		DungeonLocation = reader.Read<string>();
		if (reader.Read<bool>())
		{
			ShrineData = new ShrineDataObject();
			ShrineData.LoadData(reader);
		}


		int numberOfBonuses = reader.Read<int>();
		// Clears the random bonuses the constructor rolled, so only the saved ones remain.
		SynergyBonuses.Clear();
		for (int i = 0; i < numberOfBonuses; i++)
		{
			SynergyBonusObject synergyObject = new SynergyBonusObject(reader.Read<SynergyBonuses>());
			synergyObject.value = reader.Read<float>();
			SynergyBonuses.Add(synergyObject);
		}

		Vars = reader.ReadDictionary<string, string>();
		QuestNotes = reader.ReadList<string>();

		QuestGiverFirstName = reader.Read<string>();
		QuestGiverLastName = reader.Read<string>();

		//Load the quest stuff
		Difficulty = reader.Read<int>();

		mGoldReceivedOnQuest = reader.Read<int>();
		mRenownGainedOnQuest = reader.Read<int>();
		ReputationGainedOnQuest = reader.Read<int>();
		CompanyPerkPointsGainedOnQuest = reader.Read<int>();
		PrimaryFactionAssociated = reader.Read<string>();

		MustNotSellitems = reader.ReadList<string>();
		// A quest loaded as COMPLETE_BUT_STILL_ACTIVE with no turn-in place is given its
		// associated city, or else the city closest to the guild's world map position. Any
		// exception is logged and the load carries on.
		try
		{
			if (TurnInLocation == "" && (CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE))
			{
				CityDetails cityToTurnInQuestAt = CityAssociatedWithQuest != null ? CityAssociatedWithQuest : RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>());
				TurnInLocation = cityToTurnInQuestAt.UniqueId;
			}
		}
		catch (System.Exception x)
		{
			Debug.LogError(x.Message);
		}

		// As the last step, the fully loaded quest is handed to the world map.
		WorldInfo.Instance.WorldMap.SetDungeonActive(this);
	}
}

/// <summary>
/// Bounty template that adds a goal count, a despawn timer and a bounty item to Quest, and creates
/// CachedBounty records from itself.
/// </summary>
public class BountyQuest : Quest
{
	public int GoalAmount = 5;
	public int DespawnTimer = 0;
	public string BountyItem = "";
	public string BountyCompletionText = "";

	public QuestState CurrentQuestState;
	public CityDetails CityAssociatedWithQuest;
	public SimRulingHouse HouseAssociatedWithQuest;

	/// <summary>
	/// The bounty's name is the city's display name followed by the template name. The countdown
	/// comes from DaysBeforeExpiring, the goal from GoalAmount, and the received day from the
	/// current world day.
	/// </summary>
	public CachedBounty CreateCachedBounty(CityDetails city)
	{
		CachedBounty b = new CachedBounty();
		b.Name = city.CityNameDisplay + " " + Name;
		b.Bounty = this;
		b.Description = Description;
		b.ShortDescription = ShortDescription;
		b.DaysUntilExpiring = DaysBeforeExpiring;
		b.ProgressGoal = GoalAmount;
		b.Rewards = GetCopyOfRewards();
		b.Difficulty = Quest.CalculateCachedQuestDifficulty();
		if (city != null)
		{
			b.CityAssociatedWithQuest = city;
			b.HouseAssociatedWithQuest = city.Ruler;
			b.KingdomAssociatedWithQuest = city.kingdom;
		}
		b.DayQuestReceived = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		return b;
	}

	public void SetDespawnTime(int days)
	{
		DespawnTimer = days;
	}

	public void SetBountyItem(string bountyItem)
	{
		// Expects "item:amount" or "item:min-max". For example, "pelt:3" sets the goal to 3, while
		// "pelt:2-5" picks 2, 3 or 4, because the integer Random.Range excludes its upper bound.
		var split = bountyItem.Split(':');

		BountyItem = split[0];
		int result = 0;
		if (!int.TryParse(split[1], out result))
		{
			var split2 = split[1].Split('-');
			//done as [inclusive..exclusive)
			result = Random.Range(int.Parse(split2[0]), int.Parse(split2[1]));
		}

		GoalAmount = result;
	}
}
