/*
 * Holds the player company's lasting state as a scene singleton reached through Instance: the
 * roster (including retired, departed and dead members), guild inventory, gold and monthly
 * ledgers, quests, bounties, mentorships and council. Daily and monthly ticks (AdvanceDay,
 * AdvanceMonth) charge upkeep and salaries through ModifyGold, which files each amount into
 * CurrentMonthlyData by origin and lets ownership contracts take a share of income. Item calls go
 * to the party inventory while in a dungeon outside a city and to the guild list otherwise. Quest
 * turn-in runs through coroutines that wait out scripted events before showing end screens.
 * SaveData and LoadData write and read fields in one fixed order that must stay in step.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Yarn;
using CharacterEnums;
using TIO.Quests;
using TIO.Pooling;
using UnityEngine.SceneManagement;
using TIO.ScriptedEvents;

public class GuildManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance; filled by a scene search the first time Instance is read while
	/// it is null.
	/// </summary>
	private static GuildManager _instance;

	/// <summary>
	/// Every hired character, kept even after retiring or leaving: those keep their entry and only
	/// change RetiredState, so the roster getters filter on RetiredState.NONE.
	/// </summary>
	private List<BaseClass> mRoster = new List<BaseClass>();

	/// <summary>
	/// Characters moved here by KillCharacter; joined with mRoster for lifetime statistics and for
	/// lookups by id or special id.
	/// </summary>
	private List<BaseClass> mDeadCharacters = new List<BaseClass>();

	/// <summary>
	/// Characters benched for the current dungeon run; the list is replaced with an empty one
	/// whenever a dungeon is exited.
	/// </summary>
	public List<BaseClass> TempBenchedCharacters = new List<BaseClass>();

	/// <summary>
	/// Recent deaths read by the RecentDeath and DeathOfSpecialId requirements; AdvanceDay drops
	/// entries more than 15 days past their DeathDay.
	/// </summary>
	private List<BaseClass> mRecentlyMurdered = new List<BaseClass>();

	private List<Item> mGuildInventoryItems = new List<Item>();

	public GuildUpgrades Upgrades = new GuildUpgrades();

	/// <summary>
	/// Running ledger for the month in progress that ModifyGold adds into; AdvanceMonth archives a
	/// report and then replaces this with a fresh record.
	/// </summary>
	public GuildMonthlyReportData CurrentMonthlyData = new GuildMonthlyReportData();

	/// <summary>
	/// Quests go from pending to active through AddActiveQuest and from active to finished through
	/// TurnInQuest; lookups search these lists by node name or id.
	/// </summary>
	private List<CachedQuest> mActiveQuests = new();
	private List<CachedQuest> mFinishedQuests = new();
	private List<CachedQuest> mPendingQuests = new();

	/// <summary>
	/// Bounties leave the active list for the finished list on turn-in, on abandonment, or when
	/// their own AdvanceDay returns true.
	/// </summary>
	private List<CachedBounty> mActiveBounties = new();
	private List<CachedBounty> mFinishedBounties = new();

	[SerializeField]
	private GameObject RosterEquippmentScreenPrefab;

	[SerializeField]
	private GameObject RosterDetailsScreenPrefab;

	[SerializeField]
	private GameObject RosterAbilityScreenPrefab;

	/// <summary>
	/// Day of the most recent salary shortfall shown to the player; -1 until the first one.
	/// </summary>
	public int LastLatePayment = -1;

	[SerializeField]
	private GameObject LevelupPrefab;

	public EndOfCombatReason LastCombatEncounterResult;

	public List<GuildHistoryNote> History;

	public int TotalBattles;

	/// <summary>
	/// Chance counter for world-map encounters, raised each day by AdvanceDay and reset to zero
	/// when the roll hits.
	/// </summary>
	public float EncounterCheck;

	public bool EnterClosestFactionOnWorldMapLoad;

	public BaseClass RecruitableNpc;
	public bool LastEncounterInDungeon = true;

	/// <summary>
	/// Companions tied to a mission, searchable by GetCharacterById and removed by quest node name
	/// when that quest ends.
	/// </summary>
	private List<TempPartyMember> TempPartyMembers = new List<TempPartyMember>();

	private GuildSkillsManager GuildSkills = new GuildSkillsManager();

	public List<GuildMonthlyReportData> MonthlyReports = new List<GuildMonthlyReportData>();
	public List<string> TutorialsCompleted = new List<string>();

	public List<OwnershipContract> OwnershipContracts = new List<OwnershipContract>();

	public List<GuildMentorObject> Mentorships = new List<GuildMentorObject>();

	/// <summary>
	/// Running mentorships keyed by the mentor's id, and in the next field by the student's id;
	/// Mentorships keeps the full history, ended ones included.
	/// </summary>
	public Dictionary<ShortGuid, GuildMentorObject> ActiveMentorshipsTeacher = new Dictionary<ShortGuid, GuildMentorObject>();

	public Dictionary<ShortGuid, GuildMentorObject> ActiveMentorshipsStudent = new Dictionary<ShortGuid, GuildMentorObject>();

	public WanderingMerchant WanderingMerchant = new WanderingMerchant();

	private TravelDestinationObj mDestinationNode;

	/// <summary>
	/// Day on or after which AdvanceDay triggers the next company-moment scene; starting at -1
	/// means the first day tick fires it.
	/// </summary>
	private int NextCompanyMomentDay = -1;

	/// <summary>
	/// Mission types generated by events in the current region, rebuilt on region entry and on
	/// load; AdvanceDay reads it to raise the encounter rate.
	/// </summary>
	public List<WorldEventsMissionsGeneratedEnum> CachedMissionsRelationToRegion = new List<WorldEventsMissionsGeneratedEnum>();

	/// <summary>
	/// Filled with the city closest to the company whenever it is read through GetCurrentCity or
	/// GetCurrentKingdom while null.
	/// </summary>
	private CityDetails CurrentCity = null;

	/// <summary>
	/// Backing field for LastWorldMapNode, which fills it with the nearest event node when read
	/// while null.
	/// </summary>
	private TravelPathNode mLastWorldMapNode = null;

	[SerializeField]
	private CharacterCustomizerScreen CharacterCustomizerPrefab;

	[SerializeField]
	private SpriteRenderer CompanyFlagBgImage;

	[SerializeField]
	private SpriteRenderer CompanyFlagSigilImage;

	public WorldTravelSpeedAugment WorldTravelSpeed;

	/// <summary>
	/// One flag per campaign progress tier; CheckForCampaignProgressTier sets the first five
	/// entries and counts how many are true.
	/// </summary>
	List<bool> CampaignProgressTier = new List<bool> { false, false, false, false, false, false };

	/// <summary>
	/// Day on which MaxDifficultyWeCanDo was last computed, so the costlier query runs at most once
	/// per in-game day.
	/// </summary>
	private int _DaysSinceLastCachedMaxDifficulty;

	private int MaxDifficultyWeCanDo = 1;

	/// <summary>
	/// Gold is kept as a float and exposed rounded through Gold; ModifyGold clamps it at zero.
	/// </summary>
	private float mGold;

	public float DistanceTraveled;

	public delegate void FunctionDelegate();

	/// <summary>
	/// ModifyGold books an amount to a CurrentMonthlyData bucket chosen by this tag; expense tags
	/// expect negative amounts and store their negation as a positive cost.
	/// </summary>
	public enum GoldOriginType
	{
		MissionReward = 0,
		Looted = 1,
		Stolen = 2,
		SoldItems = 3,
		ItemsPurchased = 4,
		InfirmaryCosts = 5,
		TravelCosts = 6,
		MiscExpenses = 7,
		MiscIncome = 8,
		GuildCouncil = 9,
		SalaryCosts = 10,
		SalaryBonusCosts = 11,
		PayBountyBribe = 12,
		BuyBooze = 13,
		DailyUpkeep = 14,
		Repair = 15
	}

	/// <summary>
	/// True once an instance has been cached; unlike Instance, reading it never searches the scene.
	/// </summary>
	public static bool isActive => _instance != null;

	public static GuildManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// FindObjectOfType scans loaded objects, so this runs only while the cache is
				// null; the result stays null if no GuildManager exists.
				_instance = FindObjectOfType(typeof(GuildManager)) as GuildManager;
			}
			return _instance;
		}
	}

	public int MaxRosterSize => Upgrades.GetRosterCapacity();

	/// <summary>
	/// Builds a new list of roster entries followed by the dead on every read, so reading it inside
	/// a loop allocates each time.
	/// </summary>
	public IList<BaseClass> AllPastAndPresentGuildMembers => mRoster.Concat(mDeadCharacters).ToList();

	/// <summary>
	/// Prologue is detected by the world map restricting travel to a set of allowed destinations;
	/// any entry there counts as prologue.
	/// </summary>
	public bool AreWeInPrologue => WorldInfo.Instance.WorldMap.DestinationsAllowedTravel.Count > 0;

    public GuildCouncil GuildCouncil { get; set; }

    private EventManager.ScriptedSceneUiPanelClose ScriptedSceneUiClose;

	/// <summary>
	/// Setting hides the enter button on the old destination and shows it on the new one, so only
	/// the current destination offers entry.
	/// </summary>
	public TravelDestinationObj DestinationNode
	{
		get
		{
			return mDestinationNode;
		}
		set
		{
			if (mDestinationNode != null)
				mDestinationNode.ShowEnterButton(false);
			mDestinationNode = value;
			if (mDestinationNode != null)
				mDestinationNode.ShowEnterButton(true);
		}
	}

	/// <summary>
	/// An empty name is ignored and the old name kept; a null name throws on Length.
	/// </summary>
	public void SetGuildName(string name)
	{
		if (name.Length > 0)
		{
			GuildName = name;
		}
	}

	/// <summary>
	/// When unset, picks the event node nearest to GuildWorldMapLocation and caches it; it stays
	/// null only if there are no such nodes.
	/// </summary>
	public TravelPathNode LastWorldMapNode
	{
		get
		{
			if (mLastWorldMapNode == null)
			{
				// Starting bound larger than any expected map distance so the first node checked
				// always becomes the candidate.
				float closest = 999999f;
				foreach (TravelPathNode node in WorldInfo.Instance.NodesWithPotentialEvents)
				{
					float dist = Vector2.Distance(node.transform.position, GuildWorldMapLocation);
					if (dist < closest)
					{
						mLastWorldMapNode = node;
						closest = dist;
					}
				}
			}
			return mLastWorldMapNode;
		}
		set
		{
			mLastWorldMapNode = value;
		}
	}


	/// <summary>
	/// Square brackets are stripped so script tokens match: "[Abc]" becomes "Abc". The first
	/// living, retired, departed or dead member whose SpecialId collection contains the id is
	/// returned, else null.
	/// </summary>
	public BaseClass GetSpecialCharacter(string id)
	{
		id = id.Replace("[", "");
		id = id.Replace("]", "");
		foreach (BaseClass c in AllPastAndPresentGuildMembers)
		{
			if (c.SpecialId.Contains(id))
			{
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns a value cached per day; the first call on a new day recomputes it through
	/// Quest.MaxDifficultylevelWeCanDo and discards its out value.
	/// </summary>
	public int GetCurrentMaxDifficultyWeCanDo()
	{
		//Cache this so it doesnt have to loop and check every single time;
		if (WorldInfo.Instance.CurrentDaySinceStartOfTime > _DaysSinceLastCachedMaxDifficulty)
		{
			_DaysSinceLastCachedMaxDifficulty = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			float unused;
			MaxDifficultyWeCanDo = Quest.MaxDifficultylevelWeCanDo(out unused);
		}
		return MaxDifficultyWeCanDo;
	}

	//Checks what tier of campaign process we are at:
	//Tier1: 10 Guild members, Tier2: 5 Renown, Tier3: A character level 7, Tier4 and Tier5: campaign acts complete
	public void CheckForCampaignProgressTier()
	{
		//tier1 - 10 people in guild
		CampaignProgressTier[0] = false;
		// The first and third flags are reset and recomputed on each call, so they can fall back
		// if the roster shrinks or changes; the other flags, once true, are never cleared here.
		if (GetRoster(false).Count >= 10)
			CampaignProgressTier[0] = true;

		//tier 2 - renown level
		if (Upgrades.RenownLevel >= 5)
		{
			CampaignProgressTier[1] = true;
		}

		//tier3 - A character is level 7
		CampaignProgressTier[2] = false;
		foreach (BaseClass b in GetRoster(false))
		{
			if (b.CurrentCharacterLevel >= 7)
			{
				CampaignProgressTier[2] = true;
				break;
			}
		}

		//tier 4
		if (QuestAndDialogueLoader.Instance.GetVariable("$QuestA2Complete").ToLowerInvariant() == "true" ||
			GuildManager.Instance.GetAllFinishedQuests().FirstOrDefault(d=>d.Quest.NodeName == "Quest.CampaignPathOfVengeanceA2Pt2") != null)
		{
			// Either the script variable, compared as lowercase text "true", or a finished Pt2
			// quest marks the tier reached.
			CampaignProgressTier[3] = true;
		}

        //tier 5
        if (QuestAndDialogueLoader.Instance.GetVariable("$QuestA3Complete").ToLowerInvariant() == "true" ||
            GuildManager.Instance.GetAllFinishedQuests().FirstOrDefault(d => d.Quest.NodeName == "Quest.CampaignPathOfVengeanceA3Pt2") != null)
        {
            CampaignProgressTier[4] = true;
        }

		//See if we officially progressed to the next tier!
		int numTiersWereAt = CampaignProgressTier.FindAll(d => d).Count;
		for (int t = 0; t < mActiveQuests.Count; t++)
		{
			CachedQuest q = mActiveQuests[t];
			if (q.Quest.QuestGoal == QuestGoal.COMPANY_TIER5 && numTiersWereAt >= 5)
			{
				QuestAndDialogueLoader.Instance.CompleteQuest(q.Quest.NodeName);
				return;
			}
		}
	}

	/// <summary>
	/// Base stash of 25 slots plus the upgrade bonus truncated to int: a bonus of 7.8 gives 32.
	/// </summary>
	public int GetStashSize()
	{
		return (25 + (int)Upgrades.GetBonusCarryingCapacity());
	}

	/// <summary>
	/// Only unequipped items count against the stash, and reading GuildInventoryItemsNotEquipped
	/// can itself remove items from the guild list.
	/// </summary>
	public bool AreWeOverencumbered()
	{
		if (GuildManager.Instance.GuildInventoryItemsNotEquipped.Count > GetStashSize())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Council seat replacements forward to GuildCouncil, which Awake creates.
	/// </summary>
	public void ReplaceBattlemaster(GuildCouncilBattlemaster maa)
	{
		this.GuildCouncil.SetBattlemaster(maa);
	}

	public void ReplaceEmissary(GuildCouncilEmissary emissary)
	{
		this.GuildCouncil.SetMasterEmissary(emissary);
	}

	public void ReplaceSpymaster(GuildCouncilSpymaster moi)
	{
		this.GuildCouncil.SetSpymaster(moi);
	}

	/// <summary>
	/// Sums kills across living, retired, departed and dead members through
	/// AllPastAndPresentGuildMembers.
	/// </summary>
	public int GetTotalEnemiesKilled()
	{
		int tot = 0;
		foreach (BaseClass c in AllPastAndPresentGuildMembers)
		{
			tot += c.TotalKills;
		}
		return tot;
	}

	public int GetTotalBattles()
	{
		return TotalBattles;
	}

	public int GetTotalDamageDealt()
	{
		int tot = 0;
		foreach (BaseClass c in AllPastAndPresentGuildMembers)
		{
			tot += c.TotalDamageDealt;
		}
		return tot;
	}

	/// <summary>
	/// Each roster screen is created under the given canvas and centred; restrictive mode is
	/// applied before the character list is set, and minMode only takes effect in restrictive mode.
	/// </summary>
	public void GoToGearScreen(Transform canvas, BaseClass character, IList<BaseClass> allCharacters, bool isRestrictiveMode, bool minMode = false)
	{
		GuildManagementRosterGear rg = GameObject.Instantiate(RosterEquippmentScreenPrefab, canvas).GetComponent<GuildManagementRosterGear>();
		rg.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		if (isRestrictiveMode)
		{
			rg.SetRestrictiveMode(minMode);
		}
		rg.SetCharacter(allCharacters, character);
	}

	public void GoToDetailsScreen(Transform canvas, BaseClass character, IList<BaseClass> allCharacters, bool isRestrictiveMode, bool minMode)
	{
		GuildManagementRosterDetails rg = GameObject.Instantiate(RosterDetailsScreenPrefab, canvas).GetComponent<GuildManagementRosterDetails>();
		rg.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		if (isRestrictiveMode)
		{
			rg.SetRestrictiveMode(minMode);
		}
		rg.SetCharacter(allCharacters, character);
	}

	public void GoToAbilityScreen(Transform canvas, BaseClass character, IList<BaseClass> allCharacters, bool isRestrictiveMode, bool minMode)
	{
		GuildManagementAbilityScreen rg = GameObject.Instantiate(RosterAbilityScreenPrefab, canvas).GetComponent<GuildManagementAbilityScreen>();
		rg.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		if (isRestrictiveMode)
		{
			rg.SetRestrictiveMode(minMode);
		}
		rg.SetCharacter(allCharacters, character);
	}

	/// <summary>
	/// Records the mentorship in the history and in both active lookups; an existing active entry
	/// for the same mentor or student is overwritten in the lookups but stays in Mentorships.
	/// </summary>
	public void AddMentorship(BaseClass mentor, BaseClass student)
	{
		GuildMentorObject mentorship = new GuildMentorObject();
		mentorship.Mentor = mentor;
		mentorship.Student = student;
		mentorship.StartDayOfMentorship = WorldInfo.Instance.CurrentDaySinceStartOfTime;

		Mentorships.Add(mentorship);
		ActiveMentorshipsTeacher[mentor.UNIQUE_ID] = mentorship;
		ActiveMentorshipsStudent[student.UNIQUE_ID] = mentorship;
	}

	/// <summary>
	/// The student must have an active mentorship, or the dictionary indexer throws
	/// KeyNotFoundException. The end day is stamped on the record before both lookup entries are
	/// dropped; the record stays in Mentorships.
	/// </summary>
	public void EndMentorship(BaseClass mentor, BaseClass student)
	{
		ActiveMentorshipsStudent[student.UNIQUE_ID].EndDayOfMentorship = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		ActiveMentorshipsStudent.Remove(student.UNIQUE_ID);
		ActiveMentorshipsTeacher.Remove(mentor.UNIQUE_ID);
	}

	/// <summary>
	/// One coin a day per three available members, by integer division: 7 members cost 2, and 2
	/// members cost nothing.
	/// </summary>
	public int GetDailyUpkeepCost()
	{
		return GetRoster(true).Count / 3;
	}

	/// <summary>
	/// Read-only view over the live list, so callers see later changes but must add and remove
	/// items through the methods here.
	/// </summary>
	public IList<Item> GuildInventoryItems
	{
		get
		{
			return mGuildInventoryItems.AsReadOnly();
		}
	}

	/// <summary>
	/// Copies the inventory and drops anything a non-retired roster member has equipped.
	/// </summary>
	public IList<Item> GuildInventoryItemsNotEquipped
	{
		get
		{
			List<Item> returnItemList = new List<Item>(mGuildInventoryItems);
			returnItemList.RemoveAll(r => r is Equipment && Instance.GetWhoItemIsCurrentlyEquippedWith(r as Equipment) != null);

			//This causes zeros to be in equupped non stash items ?? oh well lets just check here?
			for (int i = 0; i < returnItemList.Count; i++)
			{
				// Reading this property has a side effect: equipment whose Durability.CanBreak is
				// false is removed from the real guild inventory, and i steps back so the next
				// entry is not skipped.
				if (returnItemList[i] is Equipment && !(returnItemList[i] as Equipment).Durability.CanBreak)
				{
					//lets remove this item which is being a zero
					RemoveItemFromGuildInventory(returnItemList[i]);
					returnItemList.RemoveAt(i--);
				}
			}
			return returnItemList;
		}
	}

	/// <summary>
	/// Searches the guild list by generated id; only in a dungeon outside a city does it fall back
	/// to the party's carried items.
	/// </summary>
	public Item GetItemByID(ShortGuid generatedUniqueId)
	{
		Item ret = mGuildInventoryItems.Find(d => d.generatedUniqueId == generatedUniqueId);
		if (ret == null && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
		{
			foreach (Item i in PartyManager.Instance.InventoryItems)
			{
				if (i.generatedUniqueId == generatedUniqueId)
				{
					ret = i;
					break;
				}
			}
		}
		return ret;
	}

    public string GuildName { get; private set; }
    public string YourTitle { get; private set; }

    /// <summary>
    /// Sums TotalGold over every archived monthly report plus the month in progress.
    /// </summary>
    public int GoldReceivedAllTime
    {
        get
        {
			int tot = 0;
			foreach(GuildMonthlyReportData d in MonthlyReports)
            {
				tot += d.TotalGold;
            }
			return tot + CurrentMonthlyData.TotalGold;
        }
    }

    public float GoldSpentThisMonth
	{
		get
		{
			return CurrentMonthlyData.TotalGoldExpenses;
		}
	}

	public float GoldReceivedThisMonth
	{
		get
		{
			return CurrentMonthlyData.TotalGoldIncome;
		}
	}

	/// <summary>
	/// Whole-coin view of mGold using Unity's rounding, which sends exact halves to the even
	/// number.
	/// </summary>
	public int Gold => Mathf.RoundToInt(mGold);

	public int LastBoozePurchaseDate { get; set; }

	public int LastRestAtInn { get; set; }

	public Vector3 GuildWorldMapLocation { get; set; }

	public Vector3 PrevGuildWorldMapLocation { get; set; }

	/// <summary>
	/// Position from two moves ago, per UpdateWorldMapGuildLocation; AttemptEntryToRegion sends the
	/// map icon back here when entry to a region is refused.
	/// </summary>
	public Vector3 LastKnownGoodGuildWorldMapLocation { get; set; }

	public IList<CachedBounty> ActiveBounties
	{
		get
		{
			return mActiveBounties.AsReadOnly();
		}
	}

	/// <summary>
	/// Creates the council before anything can reach it, seeds the location history from the map
	/// icon, picks the nearest city, and starts DelayedSetup, which finishes council setup later.
	/// </summary>
	public void Awake()
	{
		this.GuildCouncil = new GuildCouncil();
		Upgrades.LoadUpgradeData();
		GuildWorldMapLocation = WorldInfo.Instance.PlayerMapIconTransform.position;
		PrevGuildWorldMapLocation = GuildWorldMapLocation;
		CurrentCity = RealmSimManager.Instance.GetClosestCity(GuildWorldMapLocation, new List<CityStatus>());
		LastBoozePurchaseDate = 0;
		LastRestAtInn = 0;
		History = new List<GuildHistoryNote>();
		StartCoroutine(DelayedSetup());
	}

	/// <summary>
	/// Starting coin goes through ModifyGold so it is booked as MiscIncome in the month's ledger.
	/// </summary>
	public void InitNewGame()
	{
		GuildName = SystemsManager.Instance.DifficultyOptions.CompanyName;
		this.YourTitle = SystemsManager.Instance.DifficultyOptions.MyTitle;
		ModifyGold((int)SystemsManager.Instance.DifficultyOptions.StartingCoin, GoldOriginType.MiscIncome);
	}

	/// <summary>
	/// Subscribed here and removed in OnDisable in matching pairs, so a disabled manager receives
	/// no level-up, dungeon-exit or reputation events.
	/// </summary>
	private void OnEnable()
	{
		EventManager.Instance.OnCharacterLevelUp += Instance_OnCharacterLevelUp;
		EventManager.Instance.OnDungeonExit += Instance_OnDungeonExit;
		EventManager.Instance.OnCityRepModiedEvent += Instance_OnCityRepModiedEvent;
	}

	private void Instance_OnCityRepModiedEvent(CityDetails city)
	{
		OnEnterCityQuestCheck(city);

	}

    /// <summary>
    /// Any active CITY_HIGH_REP quest is marked complete-but-active once the given city's citizens
    /// regard the guild at GREAT_FRIENDS or better; the objective text then names the quest's
    /// turn-in city. Runs on each city reputation change.
    /// </summary>
    public void OnEnterCityQuestCheck(CityDetails city)
    {
		if (mActiveQuests != null)
        {
            foreach (CachedQuest q in this.mActiveQuests)
            {
                if (q.CurrentQuestState == QuestState.ACTIVE && q.Quest.QuestGoal == QuestGoal.CITY_HIGH_REP)
                {
                    RelationshipStatus rs = city.CitizenReputationOfGuild.Status;
                    if (rs >= RelationshipStatus.GREAT_FRIENDS)
                    {
                        QuestEngine.Instance.UpdateQuestState(q, QuestState.COMPLETE_BUT_STILL_ACTIVE);
                        QuestAndDialogueLoader.Instance.UpdateQuestObjective(q.Quest.NodeName, "primary", "success", "Go to " + RealmSimManager.Instance.GetCityDetails(q.TurnInLocation).CityNameDisplay);

                    }
                }

            }
        }
    }

	private void Instance_OnDungeonExit(bool missionSuccess)
	{
		TempBenchedCharacters = new List<BaseClass>();
	}

	private void OnDisable()
	{
		EventManager.Instance.OnCharacterLevelUp -= Instance_OnCharacterLevelUp;
		EventManager.Instance.OnDungeonExit -= Instance_OnDungeonExit;
		EventManager.Instance.OnCityRepModiedEvent -= Instance_OnCityRepModiedEvent;
	}

	private void Instance_OnCharacterLevelUp(BaseClass character)
	{
		ShowLevelUpScreen(character);
	}

	/// <summary>
	/// Reuses an open level-up screen already showing this character instead of stacking a second
	/// one; otherwise creates one under the Canvas-tagged object.
	/// </summary>
	public void ShowLevelUpScreen(BaseClass character)
	{
		GameObject[] levelUpScreens = GameObject.FindGameObjectsWithTag("LevelUpScreen");

		for (int i = 0; i < levelUpScreens.Length; i++)
		{
			if (levelUpScreens[i].GetComponent<LevelUpScreen>().GetCurrentCharacter().UNIQUE_ID == character.UNIQUE_ID)
			{
				levelUpScreens[i].GetComponent<LevelUpScreen>().SetCharacter(character);
				return;
			}
		}
		GameObject go = Instantiate(LevelupPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
		LevelUpScreen lus = go.GetComponent<LevelUpScreen>();
		lus.SetCharacter(character);
	}

	/// <summary>
	/// Stamped with the current day and no renown change.
	/// </summary>
	public void AddHistoricalEvent(string description)
	{
		GuildHistoryNote hn = new GuildHistoryNote();
		hn.Date = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		hn.RenownChange = 0;
		hn.Description = description;
		History.Add(hn);
	}

	/// <summary>
	/// Shifts a three-step history: last-known-good takes the previous position, previous takes the
	/// current one, then the new position is stored.
	/// </summary>
	public void UpdateWorldMapGuildLocation(Vector3 pos)
	{
		LastKnownGoodGuildWorldMapLocation = PrevGuildWorldMapLocation;
		PrevGuildWorldMapLocation = GuildWorldMapLocation;
		GuildWorldMapLocation = pos;
	}

	/// <summary>
	/// Polls once per frame until dynamic data has loaded and at least one city exists, then runs
	/// council setup, which waits on both.
	/// </summary>
	private IEnumerator DelayedSetup()
	{
		while (!DynamicDataManager.Instance.FinishedLoading)
		{
			yield return null;
		}
		while (RealmSimManager.Instance.GetCities().Count == 0)
		{
			yield return null;
		}
		this.GuildCouncil.Setup();
	}

	/// <summary>
	/// Sprites are chosen by the flag and sigil ids in the difficulty options, which must be valid
	/// indices into the global art lists.
	/// </summary>
	public void UpdateCompanyFlag()
	{
        CompanyFlagBgImage.sprite = GlobalPrefabs.Instance.CompanyFlagBG[SystemsManager.Instance.DifficultyOptions.FlagBGId].Art;
        CompanyFlagSigilImage.sprite = GlobalPrefabs.Instance.CompanySigil[SystemsManager.Instance.DifficultyOptions.SigilId].Art;
    }

	/// <summary>
	/// The battlemaster bonus is added to 1 and scaled by the difficulty multiplier: a rate of 0.1
	/// with multiplier 1.5 gives 1.65, and an empty seat gives just the multiplier.
	/// </summary>
	public float GetXpRate()
	{
		return (1 + (this.GuildCouncil.Battlemaster == null ? 0 : this.GuildCouncil.Battlemaster.XpRate)) * SystemsManager.Instance.DifficultyOptions.XpMultiplier;
	}

	public void ShowCharacterCustomizer(BaseClass character)
	{
		GameObject go = GameObject.Instantiate(CharacterCustomizerPrefab, GameObject.FindGameObjectWithTag("CanvasScreenSpace").transform).gameObject;
		CharacterCustomizerScreen cms = go.GetComponent<CharacterCustomizerScreen>();
		cms.SetCharacter(character);
	}

	/// <summary>
	/// Ids are compared in string form, searching the roster, then the dead, then temporary party
	/// members; null if none match. LoadData resolves saved recently-murdered ids through this, so
	/// those lists must be loaded first.
	/// </summary>
	public BaseClass GetCharacterById(ShortGuid guid)
	{
		for (int i = 0; i < mRoster.Count; i++)
		{
			if (mRoster[i].UNIQUE_ID.ToString() == guid.ToString())
			{
				return mRoster[i];
			}
		}
		for (int i = 0; i < mDeadCharacters.Count; i++)
		{
			if (mDeadCharacters[i].UNIQUE_ID.ToString() == guid.ToString())
			{
				return mDeadCharacters[i];
			}
		}
		foreach (TempPartyMember tpm in TempPartyMembers)
		{
			if (tpm.CharacterClass.UNIQUE_ID.ToString() == guid.ToString())
			{
				return tpm.CharacterClass;
			}
		}
		return null;
	}

	/// <summary>
	/// No bounds check; index must lie within the active quest list.
	/// </summary>
	public CachedQuest GetQuestByIndex(int index)
	{
		return mActiveQuests[index];
	}

	public bool IsQuestActive(string questName)
	{
		for (int i = 0; i < mActiveQuests.Count; i++)
		{
			if (mActiveQuests[i].Quest.NodeName == questName)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsBountyActive(string questName)
	{
		for (int i = 0; i < mActiveBounties.Count; i++)
		{
			if (mActiveBounties[i].Bounty.NodeName == questName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only acts in a dungeon outside a city: picks one stealable resource or consumable from the
	/// party's carried items at random, removes one unit of it and returns it; null otherwise.
	/// </summary>
	public Item LoseRandomItem()
	{
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
		{
			List<Item> items = new List<Item>();
			foreach (Item i in PartyManager.Instance.InventoryItems)
			{
				if (i.itemType == ItemType.Resource || i.itemType == ItemType.Consumable)
				{
					if (i.IsStealable)
					{
						items.Add(i);
					}
				}
			}
			if (items.Count > 0)
			{
				Item removedItem = items[UnityEngine.Random.Range(0, items.Count)];
				// The Item overload, in this state, removes from the party inventory.
				RemoveItemFromGuildInventory(removedItem);
				return removedItem;
			}
		}
		return null;
	}

	/// <summary>
	/// Removes by item type id rather than by instance. The list scanned is the party inventory in
	/// a dungeon outside a city, else the guild list. Each step removes one unit, paying cost times
	/// sellPercent per unit when selling.
	/// </summary>
	public void RemoveItemFromGuildInventory(string uniqueId, bool isSellingItem = false, bool removeAll = false, float sellPercent = 1f)
	{
		int num = GuildManager.Instance.mGuildInventoryItems.Count;
		bool isParty = false;
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
		{
			num = PartyManager.Instance.InventoryItems.Count;
			isParty = true;
		}
		for (int j = 0; j < num; j++)
		{
			Item tempItem = !isParty ? GuildManager.Instance.mGuildInventoryItems[j] : PartyManager.Instance.InventoryItems[j];
			if (tempItem.uniqueID == uniqueId)
			{
				// With removeAll and an entry holding 4, four single-unit removals run, and when
				// selling four payments are made.
				int removeNum = (!removeAll) ? 1 : tempItem.itenCount;
				for (int i = 0; i < removeNum; i++)
				{
					if (isSellingItem)
					{
						float toAdd = tempItem.GetCost(true, true) * sellPercent;
						GuildManager.Instance.ModifyGold(Utility.RoundToInt(toAdd), GoldOriginType.SoldItems);
					}
					RemoveItemFromGuildInventory(tempItem);
				}
				if (isParty)
				{
					// Resyncs num with the list's new length after removals, since num - (num -
					// count) equals count.
					num -= (num - PartyManager.Instance.InventoryItems.Count);
				}
				else
				{
					num -= (num - GuildManager.Instance.mGuildInventoryItems.Count);
				}
				// Without removeAll the first matching entry ends the scan; with it the scan goes
				// on to further stacks of the same id.
				if (!removeAll)
				{
					break;
				}
				continue;
			}
		}
	}

	public void RemoveAllOfItemFromGuildInventory(string uniqueId, bool isSellingItems, float sellPercent)
	{
		RemoveItemFromGuildInventory(uniqueId, isSellingItems, true, sellPercent);
	}

	public void RemoveItemFromGuildInventory(Item item)
	{
		RemoveItemFromGuildInventory(item, false);
	}

	/// <summary>
	/// Equipment is unequipped first so a worn item is never removed while still on a character. In
	/// a dungeon outside a city, unless forced, the party inventory handles removal; otherwise one
	/// unit is taken from the guild stack.
	/// </summary>
	public void RemoveItemFromGuildInventory(Item item, bool forceFromGuildInventory)
	{
		if (item != null)
		{
			if (item is Equipment)
			{
				var whoHasItem = GetWhoItemIsCurrentlyEquippedWith(item as Equipment);
				if (whoHasItem != null)
				{
					whoHasItem.UnequpItem(item);
				}
			}
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !forceFromGuildInventory && !CityViewerController.Instance.IsInCity)
			{
				PartyManager.Instance.RemoveItemFromInventory(item);
			}
			else
			{
				// Captured before the decrement; only a stack that was full triggers the refill
				// below.
				bool WasMaxStack = item.itenCount == item.maxStack;
				if (--item.itenCount <= 0)
				{
					// An emptied stack is dropped by its generated id.
					mGuildInventoryItems.RemoveAll(d => d.generatedUniqueId == item.generatedUniqueId);
				}
				else if (WasMaxStack)
				{
					//lets see if we have another version of this with stack space
					List<Item> allList = mGuildInventoryItems.FindAll(d => d.uniqueID == item.uniqueID);
					Item smallestStack = null;
					for (int i = 0; i < allList.Count; i++)
					{
						if (allList[i].uniqueID == item.uniqueID && item.generatedUniqueId != allList[i].generatedUniqueId)
						{
							if (smallestStack == null || allList[i].itenCount < smallestStack.itenCount)
							{
								smallestStack = allList[i];
							}
						}
					}
					// Moves one unit from the smallest other stack of the same item into this one,
					// keeping full stacks full: with a max of 10 and stacks of 10 and 3, removing
					// from the first leaves 10 and 2. A donor stack reaching zero is removed.
					if (smallestStack != null)
					{
						item.itenCount++;
						if (--smallestStack.itenCount <= 0)
						{
							mGuildInventoryItems.Remove(smallestStack);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// In a dungeon the party inventory is checked first, even inside a city, then the guild list
	/// by item type id; returns the first match or null.
	/// </summary>
	public Item GetItemFromGuildInventory(string itemId)
	{
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
		{
			var item = PartyManager.Instance.GetItemFromInventory(itemId);
			if (item != null)
			{
				return item;
			}
		}
		for (int i = 0; i < mGuildInventoryItems.Count; i++)
		{
			if (mGuildInventoryItems[i].uniqueID == itemId)
			{
				return mGuildInventoryItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Books numGold to the monthly bucket for origin, then adds it to mGold. Expense origins
	/// expect negative amounts and store their negation, so costs appear as positive numbers in the
	/// report.
	/// </summary>
	public void ModifyGold(int numGold, GoldOriginType origin)
	{
		switch (origin)
		{
			case GoldOriginType.GuildCouncil:
				Instance.CurrentMonthlyData.CouncilCosts += -numGold;
				break;
			case GoldOriginType.MissionReward:
				Instance.CurrentMonthlyData.MissionIncome += numGold;
				break;
			case GoldOriginType.Looted:
				// The quest in progress is credited with the base loot before any trait bonus is
				// added.
				if (QuestEngine.Instance.CurrentlyActiveQuest != null)
					QuestEngine.Instance.CurrentlyActiveQuest.mGoldReceivedOnQuest += numGold;
				if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
				{
					//lets see if we have any characters with the midas touch trait
					int lootedGold = numGold;
					foreach (BaseClass b in PartyManager.Instance.GetCurrentAliveParty(false, true))
					{
						// Each alive party member with MidasTouch adds 10% of the base loot,
						// truncated: 100 looted with two such members gives 120.
						if (lootedGold > 0 && b.HasTrait(CharacterTrait.MidasTouch))
							numGold += (int)(lootedGold * 0.1f);
					}

				}
				Instance.CurrentMonthlyData.GoldLooted += numGold;
				break;
			case GoldOriginType.Stolen:
				Instance.CurrentMonthlyData.GoldStolen += numGold;
				break;
			case GoldOriginType.DailyUpkeep:
				Instance.CurrentMonthlyData.DailyUpkeep += -numGold;
				break;
			case GoldOriginType.SoldItems:
				Instance.CurrentMonthlyData.SoldItemsGold += numGold;
				break;
			case GoldOriginType.ItemsPurchased:
				Instance.CurrentMonthlyData.GoldSpentOnItems += -numGold;
				break;
			case GoldOriginType.InfirmaryCosts:
				Instance.CurrentMonthlyData.InfirmaryCosts += -numGold;
				break;
			case GoldOriginType.TravelCosts:
				Instance.CurrentMonthlyData.TravelCosts += -numGold;
				break;
			case GoldOriginType.MiscIncome:
				Instance.CurrentMonthlyData.MiscIncome += numGold;
				break;
			case GoldOriginType.PayBountyBribe:
			case GoldOriginType.MiscExpenses:
				Instance.CurrentMonthlyData.MiscExpenses += -numGold;
				break;
			case GoldOriginType.SalaryBonusCosts:
				Instance.CurrentMonthlyData.SalaryBonusCosts += -numGold;
				break;
			case GoldOriginType.SalaryCosts:
				Instance.CurrentMonthlyData.SalaryCosts += -numGold;
				break;
			case GoldOriginType.BuyBooze:
				CheckForAlcoholicTrait();
				LastBoozePurchaseDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
				Instance.CurrentMonthlyData.BoozeExpenses += -numGold;
				break;
		}
		if (numGold > 0)
		{
			//Ownership contracts take their share of any income here
			int totalMoney = numGold;
			int subTractedSum = 0;
			foreach (OwnershipContract c in OwnershipContracts)
			{
				// Each contract is offered the full income rather than what earlier contracts
				// left, and returns the share it takes; the shares are summed and subtracted once.
				subTractedSum += c.ProcessPayment(totalMoney);
			}
			Debug.Log("Got " + numGold + " but after ownership payments we are left with a profit of " + (numGold - subTractedSum));
			numGold -= subTractedSum;
		}
		mGold += numGold;
		// The balance floors at zero: a cost larger than the balance is booked in full in the
		// ledger but only drains gold to 0.
		mGold = Mathf.Max(0, mGold);
		WorldInfo.Instance.RefreshUiInfo();
	}

	/// <summary>
	/// Recommends only items not already held unequipped. For a weapon the first roster member
	/// whose class can use it decides: a common weapon is recommended if they still carry their
	/// default weapon, otherwise only if it is exactly one rarity tier above their current weapon.
	/// Armour keeps scanning until a member fits.
	/// </summary>
	public bool DoWeRecommendPurchasingItem(Item item)
	{
		List<Item> allGear = GuildManager.Instance.GuildInventoryItemsNotEquipped.ToList();
		Item alreadyHave = allGear.Find(d => d.uniqueID == item.uniqueID);
		if (alreadyHave != null)
		{
			return false;
		}

		if (item.itemType == ItemType.Weapon)
		{
			WeaponEquipment weaponItem = item as WeaponEquipment;
			IList<BaseClass> allRoster = GetRoster();
			foreach (BaseClass b in allRoster)
			{
				if (weaponItem.ClassRequirement.Contains(b.ClassName))
				{
					if (weaponItem.rarity == RarityTier.Common && b.Gear.WeaponItem.uniqueID == b.DefaultWeapon)
						//if its common we always recommend it because it will be better than their default weapon
						return true;
					return b.Gear.WeaponItem.rarity == weaponItem.rarity - 1;
				}
			}
		}
		else if (item.itemType == ItemType.Armor)
		{
			ArmorEquipment armorItem = item as ArmorEquipment;
			IList<BaseClass> allRoster = GetRoster();
			foreach (BaseClass b in allRoster)
			{
				if (armorItem.ClassRequirement.Contains(b.ClassName))
				{
					// A member with no armour at all only gets a recommendation for common armour.
					if (b.Gear.ArmorItem == null)
					{
						//We dont have any armor at all so lets buy this
						return armorItem.rarity == RarityTier.Common;
					}
					else if (b.Gear.ArmorItem.rarity == armorItem.rarity - 1)
					{
						return true;
					}
				}
			}
		}
		else if (item.itemType == ItemType.OffHand)
		{
			OffhandEquipment armorItem = item as OffhandEquipment;
			IList<BaseClass> allRoster = GetRoster();
			foreach (BaseClass b in allRoster)
			{
				if (armorItem.ClassRequirement.Contains(b.ClassName))
				{
					if (b.Gear.ArmorItem == null)
					{
						//We dont have any armor at all so lets buy this
						return armorItem.rarity == RarityTier.Common;
					}
					else if (b.Gear.WeaponItem.rarity == armorItem.rarity - 1)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True once xp meets the threshold for curLevel + 1: at level 3 it checks the level-4
	/// requirement.
	/// </summary>
	public static bool CheckForLevelUp(int xp, int curLevel)
	{
		int checkLevel = curLevel + 1;
		int requiredXp = GetXpForLevel(checkLevel);
		return xp >= requiredXp;
	}

	/// <summary>
	/// Level 1 and below need 0 xp and level 100 and above return the cap 9999999; levels 2 to 99
	/// index SystemsManager's precalculated table, which must cover them.
	/// </summary>
	public static int GetXpForLevel(int level)
	{
		if (level <= 1)
		{
			return 0;
		}
		if (level >= 100)
		{
			return 9999999;
		}

		return (int)SystemsManager.Instance.PrecalculatedXpAtEachLevel[level];
	}

	private void CheckForAlcoholicTrait()
	{
		int daysSincePurchase = WorldInfo.Instance.CurrentDaySinceStartOfTime - LastBoozePurchaseDate;
		if (daysSincePurchase < 3)
		{
			int roll = UnityEngine.Random.Range(0, 100);
			if ((float)roll <= 30f)
			{
			}
		}
		else if (daysSincePurchase < 15)
		{
			UnityEngine.Random.Range(0, 100);
		}
		if (daysSincePurchase < 30)
		{
			UnityEngine.Random.Range(0, 100);
		}
	}

	/// <summary>
	/// Compares by reference against what each non-retired member has in that item type's slot;
	/// returns the first holder or null.
	/// </summary>
	public BaseClass GetWhoItemIsCurrentlyEquippedWith(Equipment item)
	{
		var roster = GetRoster(false);
		foreach (BaseClass b in roster)
		{
			if (b.GetEquippedItem(item.itemType) == item)
			{
				return b;
			}
		}
		return null;
	}

	/// <summary>
	/// Sells only an item in the guild list. The price is read before removal, the item is forced
	/// out of the guild list even in a dungeon, and if a scripted-event panel is open the unrounded
	/// amount is written into it.
	/// </summary>
	public void SellItem(Item item, float multiplier = 1f)
	{
		if (mGuildInventoryItems.Contains(item))
		{
			float toAdd = item.GetCost(true, true) * multiplier;
			RemoveItemFromGuildInventory(item, true);
			GuildManager.Instance.ModifyGold(Utility.RoundToInt(toAdd), GoldOriginType.SoldItems);
            if (QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel() != null)
            {
				if (toAdd > 0)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.Coins);
					TIO.Quests.QuestAndDialogueLoader.Instance.InsertTextIntoScriptedEvent("Received " + toAdd + Utility.CoinAbbrev);
				}
				else if (toAdd < 0)
				{
					TIO.Quests.QuestAndDialogueLoader.Instance.InsertTextIntoScriptedEvent("Lost " + (-1 * toAdd) + Utility.CoinAbbrev);
				}
			
			}
		}
	}

	/// <summary>
	/// Defaults to the current city, which GetCurrentCity resolves to the nearest city when unset;
	/// events are looked up by that city's id.
	/// </summary>
	public List<RegionalWorldEvent> GetCurrentRegionalWorldEvents(CityDetails city = null)
	{
		if (city == null)
			city = GetCurrentCity();
		return WorldInfo.Instance.GetActiveRegionalEvents(city.UniqueId);
	}

	/// <summary>
	/// Adds the Value of every matching effect across all active regional events; 0 when none
	/// match.
	/// </summary>
	public float GetTotalValueModifierFromRegionalEventEffect(WorldEventEffectsEnum effect)
	{
		var worldEvets = GetCurrentRegionalWorldEvents(null);
		float totalValue = 0;
		for (int i = 0; i < worldEvets.Count; i++)
		{
			for (int j = 0; j < worldEvets[i].EventData.Effects.Count; j++)
			{
				if (worldEvets[i].EventData.Effects[j].EffectId == effect)
				{
					totalValue += worldEvets[i].EventData.Effects[j].Value;
				}
			}
		}
		return totalValue;
	}

	/// <summary>
	/// Collects each distinct mission type generated by the city's regional events, logging each as
	/// it is added; order is first appearance.
	/// </summary>
	public List<WorldEventsMissionsGeneratedEnum> GetEventRelatedMissionsToRegion(CityDetails city = null)
	{
		var allMissions = new List<WorldEventsMissionsGeneratedEnum>();
		var worldEvets = GetCurrentRegionalWorldEvents(city);
		for (int i = 0; i < worldEvets.Count; i++)
		{
			for (int j = 0; j < worldEvets[i].EventData.GeneratedMissionTypes.Count; j++)
			{
				if (!allMissions.Contains(worldEvets[i].EventData.GeneratedMissionTypes[j]))
				{
					if (worldEvets[i].EventData.GeneratedMissionTypes[j] == WorldEventsMissionsGeneratedEnum.Plots)
					{
						Debug.Log("WorldEventsMissionsGeneratedEnum.Plots");
					}
					else if (worldEvets[i].EventData.GeneratedMissionTypes[j] == WorldEventsMissionsGeneratedEnum.War)
					{
						Debug.Log("WorldEventsMissionsGeneratedEnum.War");
					}
					else
					{

						Debug.Log(worldEvets[i].EventData.GeneratedMissionTypes[j].ToString());
					}
					allMissions.Add(worldEvets[i].EventData.GeneratedMissionTypes[j]);
				}

			}
		}
		return allMissions;
	}

	/// <summary>
	/// Returns true at the first event carrying the effect.
	/// </summary>
	public bool GetHasEventEffect(WorldEventEffectsEnum effect)
	{
		var worldEvets = GetCurrentRegionalWorldEvents(null);
		for (int i = 0; i < worldEvets.Count; i++)
		{
			for (int j = 0; j < worldEvets[i].EventData.Effects.Count; j++)
			{
				if (worldEvets[i].EventData.Effects[j].EffectId == effect)
				{
					return true;
				}
			}
		}
		return false;
	}

	public RegionalWorldEvent GetFirstEventWithEffect(WorldEventEffectsEnum effect)
	{
		var worldEvets = GetCurrentRegionalWorldEvents(null);
		for (int i = 0; i < worldEvets.Count; i++)
		{
			for (int j = 0; j < worldEvets[i].EventData.Effects.Count; j++)
			{
				if (worldEvets[i].EventData.Effects[j].EffectId == effect)
				{
					return worldEvets[i];
				}
			}
		}
		return null;
	}

	// Will return value in the format of 1.11 for an 11% increase or 0.89 for an 11% decrease
	public float GetValueMultipliedTogetherModifierFromRegionalEventEffect(WorldEventEffectsEnum effect)
	{
		// Starts from 1 and multiplies each matching value in, so no match gives 1, and effects of
		// 1.1 and 0.9 give 0.99.
		var worldEvets = GetCurrentRegionalWorldEvents(null);
		float totalValue = 1;
		for (int i = 0; i < worldEvets.Count; i++)
		{
			for (int j = 0; j < worldEvets[i].EventData.Effects.Count; j++)
			{
				if (worldEvets[i].EventData.Effects[j].EffectId == effect)
				{
					totalValue *= worldEvets[i].EventData.Effects[j].Value;
				}
			}
		}

		return totalValue;
	}

	public void AddItemToGuildInventory(Item item)
	{
		AddItemToGuildInventory(item, false, false);
	}

	public void AddNewItemToGuildInventory(Item item)
	{
		AddItemToGuildInventory(item, false, true);
	}

	/// <summary>
	/// An item wanted by an active, unfinished bounty first adds its whole itenCount to the first
	/// such bounty; completion is checked at once only on the world map or in a city.
	/// </summary>
	public void AddItemToGuildInventory(Item item, bool forceToGuildInv, bool isNew = false)
	{
		if (item != null)
		{
			for (int i = 0; i < ActiveBounties.Count; i++)
			{
				if (!ActiveBounties[i].IsBountyFinished && ActiveBounties[i].Bounty.BountyItem == item.uniqueID)
				{
					ActiveBounties[i].AddProgress(item.itenCount);
					Debug.Log("TODO : Show bounty progress updated somewhere. [Bounty progress: " + ActiveBounties[i].CurProgress + " / " + ActiveBounties[i].ProgressGoal + "]");
					if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || CityViewerController.Instance.IsInCity)
					{
						Instance.CheckForBountiesComplete();
					}
					break;
				}
			}

			//In a dungeon (or while choosing mission gear) items go to the party inventory unless forced into the guild inventory.
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || MissionGearSelectScreen.IsUp)
			{
				// LoadData passes true here so saved guild items land in the guild list even when
				// loading during a dungeon.
				if (!forceToGuildInv)
				{
					Debug.Log("+Adding " + item.DisplayName + " to PARTY inventory");
					PartyManager.Instance.AddItemToInventory(item, isNew);
					return;
				}
			}

			// Consumables are refused from the guild list and logged as an error; the item is
			// stored nowhere.
			if (item is ConsumableEquipment)
			{
				Debug.LogError("Tried to add a consumable to our guild inv which we shouldnt be able to do! " + item.DisplayName);
				return;
			}
			Debug.Log("+Adding " + item.DisplayName + " to GUILD inventory");
			// Stackables merge into the first stack of the same id with room; overflow stays on
			// the incoming item, which is then added as its own entry: max 10, existing 8, adding
			// 5 leaves 10 and a new entry of 3. With no stack having room the item is added whole.
			if (item.maxStack > 1)
			{

				List<Item> allItems = mGuildInventoryItems.FindAll(i => i.uniqueID == item.uniqueID);
				bool shouldAdd = false;

				for (int i = 0; i < allItems.Count; i++)
				{
					if (allItems[i].itenCount < item.maxStack)
					{
						shouldAdd = true;
						allItems[i].itenCount += item.itenCount;

						if (allItems[i].itenCount > allItems[i].maxStack)
						{
							int overflow = allItems[i].itenCount - allItems[i].maxStack;
							if (overflow > 0)
							{
								allItems[i].itenCount = allItems[i].maxStack;
								item.itenCount = overflow;
								shouldAdd = false;
							}
						}
						break;
					}
				}

				if (!shouldAdd)
				{
					mGuildInventoryItems.Add(item);
				}
			}
			else if (!mGuildInventoryItems.Contains(item) && mGuildInventoryItems.Find(d => d.generatedUniqueId == item.generatedUniqueId) == null)
			{
				// Non-stackables are added once; both the same instance and another instance with
				// the same generated id are refused.
				mGuildInventoryItems.Add(item);
			}
		}
	}

	/// <summary>
	/// Null when no month has been archived yet.
	/// </summary>
	public GuildMonthlyReportData GetLatestMonthlyReport()
	{
		if (MonthlyReports.Count == 0)
			return null;
		return MonthlyReports[MonthlyReports.Count - 1];
	}

	/// <summary>
	/// For each non-retired member the contract clock ticks down unless they are resting at an
	/// infirmary; expiries, unpaid salaries and zero-loyalty departures are gathered and handled
	/// after the report by DoContractNegotiations.
	/// </summary>
	public void AdvanceMonth()
	{
		List<BaseClass> cannotAfford = new List<BaseClass>();
		List<BaseClass> expiredContracts = new List<BaseClass>();
		List<BaseClass> charactersWithZeroLoyalty = new List<BaseClass>();
		foreach (BaseClass bc in GetRoster(false))
		{
			if (bc.RestingAtInfirmaryDetails == null)
				bc.Contract.RemainingContractTime--;
			if (bc.Contract.RemainingContractTime == 0)
			{
				expiredContracts.Add(bc);
			}
			// Salary falls due whenever the remaining time is a multiple of 4, 0 included: a tick
			// from 9 to 8 charges, to 7 does not. A salary the gold can't cover is queued for
			// negotiation instead of charged.
			if (bc.Contract.RemainingContractTime % 4 == 0)
			{
				if (Instance.Gold - bc.Contract.YearlySalaryAfterPerks < 0)
				{
					cannotAfford.Add(bc);
				}
				else
				{
					ModifyGold(-bc.Contract.YearlySalaryAfterPerks, GoldOriginType.SalaryCosts);
				}
				// Zero loyalty overrides the other outcomes, after any salary already charged: the
				// member is queued to leave and removed from the expiry and can't-afford lists.
				// Loyalty is only checked on salary ticks.
				if (bc.Loyalty == 0)
				{
					charactersWithZeroLoyalty.Add(bc);
					expiredContracts.Remove(bc);
					cannotAfford.Remove(bc);
				}
			}
		}

		// In debug simulation every expiry and shortfall is settled with a fixed new contract and
		// the lists are emptied, so no screens appear for them.
		if (WorldInfo.IS_DEBUG_SIMMING)
		{
			foreach (BaseClass c in expiredContracts)
			{

				c.AcceptNewContract(new CharacterContract(1000, 10, WorldInfo.Instance.CurrentDaySinceStartOfTime));
			}
			expiredContracts = new List<BaseClass>();
			foreach (BaseClass c in cannotAfford)
			{
				c.AcceptNewContract(new CharacterContract(1000, 10, WorldInfo.Instance.CurrentDaySinceStartOfTime));
			}
			cannotAfford = new List<BaseClass>();
		}

		// The report is generated and the council updated before the month's ledger is replaced
		// with a fresh record.
		MonthlyReports.Add(GuildMonthlyReport.GenerateMonthlyReport());
		this.GuildCouncil.OnMonthlyUpdate();
		CurrentMonthlyData = new GuildMonthlyReportData();
		StartCoroutine(DoContractNegotiations(expiredContracts, cannotAfford, charactersWithZeroLoyalty));
	}

	/// <summary>
	/// Pauses the sim only when something needs handling, waits out scene changes and scripted
	/// events, lets zero-loyalty members leave with one scripted scene, then opens one negotiation
	/// screen at a time for shortfalls and then expiries, each waiting until its screen object is
	/// destroyed.
	/// </summary>
	private IEnumerator DoContractNegotiations(List<BaseClass> expiredContracts, List<BaseClass> cannotAfford, List<BaseClass> charactersWithZeroLoyalty)
	{
		if ((expiredContracts.Count > 0 || cannotAfford.Count > 0 || charactersWithZeroLoyalty.Count > 0))
			WorldInfo.Instance.StopSim();
		while (GameSceneManager.Instance.IsChangingScenes)
		{
			yield return true;
		}
		while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
		{
			yield return null;
		}
		if (charactersWithZeroLoyalty.Count > 0)
		{
			for (int i = 0; i < charactersWithZeroLoyalty.Count; i++)
			{
				charactersWithZeroLoyalty[i].LeaveGuild(RetiredState.LEFT_GUILD_BAD_TERMS);
			}
			ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_LEAVE_LOW_REP);
		}
		yield return null; //Just in case, this will cause error if we try to mess with payment before the event is complete. Just to be safe;
		// A second wait covers the departure scene just triggered and any running attack-camera
		// animation.
		while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent || WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera)
		{
			yield return null;
		}

		for (int i = 0; i < cannotAfford.Count; i++)
		{
			GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Screens/ContractNegotiationsScreen.prefab"), GameObject.Find("Canvas").transform);
			ContractNegotiationsScreen cns = go.GetComponent<ContractNegotiationsScreen>();
			cns.InitAsCantAfford();
			cns.SetCharacter(cannotAfford[i]);
			// Recorded as each shortfall screen opens.
			LastLatePayment = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			while (go != null)
			{
				//Yarn scripts are super preferable so we can change this stuff, but for now, this job has to be done, to prevent issues with the blackout attack camera
				if (WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera)
				{
					go.SetActive(false);
				}
				else
				{
					go.SetActive(true);
				}
				yield return null;
			}
		}
		for (int i = 0; i < expiredContracts.Count; i++)
		{
			// Members who already left or retired, for example through the loyalty path, get no
			// renewal screen.
			if (expiredContracts[i].RetiredState == RetiredState.NONE)
			{
				GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Screens/ContractNegotiationsScreen.prefab"), GameObject.Find("Canvas").transform);
				ContractNegotiationsScreen cns = go.GetComponent<ContractNegotiationsScreen>();
				cns.SetCharacter(expiredContracts[i]);
				while (go != null)
				{
					//Yarn scripts are super preferable so we can change this stuff, but for now, this job has to be done, to prevent issues with the blackout attack camera
					if (WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera)
					{
						go.SetActive(false);
					}
					else
					{
						go.SetActive(true);
					}
					yield return null;
				}
			}
		}
		// Travel resumes only if the sim is still stopped once all screens have closed.
		if (!WorldInfo.Instance.IsSimRunning)
		{
			WorldInfo.Instance.ResumeTravel();
		}
	}

	public float GetAverageProfits()
	{
		return GetAverageProfits(MonthlyReports.Count);
	}

	public float GetAverageProfits(int numMonths)
	{
		float profits = 0;
		// Walks from the newest report backwards and stops once numMonths reports are summed; the
		// check comes after adding, so at least one report is summed when any exist.
		for (int i = MonthlyReports.Count - 1; i >= 0; i--)
		{
			GuildMonthlyReportData r = MonthlyReports[i];
			profits += r.Profit;
			if (MonthlyReports.Count - i >= numMonths)
			{
				break;
			}
		}
		if (MonthlyReports.Count > 0)
		{
			profits /= MonthlyReports.Count;
		}
		return profits;
	}

	public enum QuestSuggestionCriteria
	{
		GOLD,
		XP
	}

	/// <summary>
	/// Linear scan keeping the first quest with the highest gold or xp reward; ties keep the
	/// earlier quest, and no active quests gives null.
	/// </summary>
	public CachedQuest GetSuggestedQuest(QuestSuggestionCriteria criteria)
	{
		if (mActiveQuests.Count == 0)
		{
			return null;
		}
		int bestQuest = 0;
		for (int i = 1; i < mActiveQuests.Count; i++)
		{
			switch (criteria)
			{
				case QuestSuggestionCriteria.GOLD:
					{
						if (mActiveQuests[i].Rewards.goldReward <= mActiveQuests[bestQuest].Rewards.goldReward)
						{
							continue;
						}
						bestQuest = i;
						continue;
					}
				case QuestSuggestionCriteria.XP:
					{
						if (mActiveQuests[i].Rewards.xpReward <= mActiveQuests[bestQuest].Rewards.xpReward)
						{
							continue;
						}
						bestQuest = i;
						break;
					}
			}
		}
		return mActiveQuests[bestQuest];
	}

	/// <summary>
	/// Non-retired members whose loyalty is below 15.
	/// </summary>
	public List<BaseClass> GetUnitsLowOnLoyalty()
	{
		List<BaseClass> ret = new List<BaseClass>();
		foreach (BaseClass bc in GetRoster(false))
		{
			if (bc.Loyalty < 15)
			{
				ret.Add(bc);
			}
		}
		return ret;
	}

	/// <summary>
	/// Clears any remaining injuries and posts one notification, worded for a single character or
	/// as a list with one name per line for several.
	/// </summary>
	private void CharacterRejoinGuildFromInfirmary(List<BaseClass> characters)
	{
		foreach (BaseClass bc in characters)
		{
			bc.RemoveAllInjuries();
		}
		string desc = "";
		if (characters.Count == 1)
		{
			desc = characters[0].CharacterInfo.FirstLastName + " has rejoined the company after recovering from " + characters[0].CharacterInfo.pronounPossessive + " injuries.";
		}
		else
		{
			desc = "The following character's injuries have healed and have returned to active duty.\n\n";
			for (int i = 0; i < characters.Count; i++)
			{
				desc += characters[i].CharacterInfo.FirstLastName;
				if (i < characters.Count - 1)
				{
					desc += "\n";
				}
			}
		}
		NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, desc));
	}

	/// <summary>
	/// Daily tick in order: upkeep, the company-moment timer, pruning old murders, each member's
	/// day and infirmary releases, quest and bounty timers, the council, and last the encounter
	/// roll.
	/// </summary>
	public void AdvanceDay()
	{
		ModifyGold(-GetDailyUpkeepCost(), GoldOriginType.DailyUpkeep);
		if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCompanyMomentDay && !GameSceneManager.Instance.IsChangingScenes)
		{
			ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_COMPANY_MOMENT);
			// The next moment lands 60 to 119 days ahead, since integer Random.Range excludes its
			// upper bound; during a scene change the moment waits for a later day.
			NextCompanyMomentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(60, 120);
		}
		// Entries more than 15 days old are dropped; i steps back after each removal so the
		// following entry is still checked.
		for (int i = 0; i < mRecentlyMurdered.Count; i++)
		{
			if (WorldInfo.Instance.CurrentDaySinceStartOfTime - mRecentlyMurdered[i].DeathDay > 15)
			{
				mRecentlyMurdered.RemoveAt(i--);
			}
		}

		List<BaseClass> finishedInfirmaryStay = new List<BaseClass>();
		for (int r = 0; r < mRoster.Count; r++)
		{
			BaseClass b = mRoster[r];
			// Whether the member was under treatment is captured before their day runs, so a
			// release today can be told apart from never having been treated.
			bool wasInInfirmary = b.GetInjuries().FirstOrDefault(d => d.Status == InjuryStatus.IS_BEING_TREATED) != null;
			// A true result is handled by stepping r back, so the loop expects that member to have
			// left mRoster during their own day.
			if (b.AdvanceDay())
			{
				r--;
			}
			else
			{
				// Members whose last treated injury cleared today are released from the infirmary
				// and gathered for one notification.
				if (wasInInfirmary)
				{
					var stillHasInjury = b.GetInjuries().FirstOrDefault(d => d.Status == InjuryStatus.IS_BEING_TREATED);
					if (stillHasInjury == null)
					{
						finishedInfirmaryStay.Add(b);
						if (b.RestingAtInfirmaryDetails != null)
							b.RestingAtInfirmaryDetails.RemovePatient(b);
					}
				}
			}
		}
		if (finishedInfirmaryStay.Count > 0)
		{
			foreach (BaseClass c in finishedInfirmaryStay)
			{
				c.OnFatigueEnded();
			}
			CharacterRejoinGuildFromInfirmary(finishedInfirmaryStay);
		}

		for (int i = 0; i < mActiveQuests.Count; i++)
		{
			// A quest returning true from its own day is failed through the dialogue loader; i
			// steps back on the expectation that failing removes it from mActiveQuests.
			if (mActiveQuests[i].AdvanceDay())
			{
				QuestAndDialogueLoader.Instance.FailQuest(mActiveQuests[i--].Quest.NodeName);
			}
		}

		for (int i = 0; i < mActiveBounties.Count; i++)
		{
			// Bounties whose day tick returns true are moved to the finished list.
			if (mActiveBounties[i].AdvanceDay())
			{
				mFinishedBounties.Add(mActiveBounties[i]);
				mActiveBounties.RemoveAt(i--);
			}
		}
		this.GuildCouncil.AdvanceDay();

		//The chance to run into a random encounter on the world map be higher if a enemy faction/event is causing instability in the region.
		bool foundEventRelatedToEncounter = false;
		// At most one +0.5 bonus per day however many matching mission types the region has,
		// because the loop stops at the first match.
		for (int i = 0; i < CachedMissionsRelationToRegion.Count; i++)
		{
			switch (CachedMissionsRelationToRegion[i])
			{
				case WorldEventsMissionsGeneratedEnum.Voidspawn:
				case WorldEventsMissionsGeneratedEnum.Undead:
				case WorldEventsMissionsGeneratedEnum.Bandits:
				case WorldEventsMissionsGeneratedEnum.EncroachingWildlife:
				case WorldEventsMissionsGeneratedEnum.PatrollingForBandits:
				case WorldEventsMissionsGeneratedEnum.PatrollingForAttackers:
				case WorldEventsMissionsGeneratedEnum.War:
				case (WorldEventsMissionsGeneratedEnum)16:
				case (WorldEventsMissionsGeneratedEnum)17:
				case WorldEventsMissionsGeneratedEnum.SkirmishEncounters:
				case WorldEventsMissionsGeneratedEnum.PatrolEncounters:
				case WorldEventsMissionsGeneratedEnum.BanditsSearchingForMedicine:
				case WorldEventsMissionsGeneratedEnum.BanditsSearchingForFood:
				case WorldEventsMissionsGeneratedEnum.WildlifeEncounters:
					foundEventRelatedToEncounter = true;
					EncounterCheck += 0.5f;
					break;
			}
			if (foundEventRelatedToEncounter)
				break;
		}
		// The roll is 55 to 99, so no encounter can happen until EncounterCheck reaches 55: at 0.5
		// a day that takes 110 days, at 1.0 in a hostile region 55 days; from 99 on every roll
		// hits.
		EncounterCheck += 0.5f;
		Debug.Log("EncounterCheck = " + EncounterCheck);
		if (UnityEngine.Random.Range(55, 100) <= EncounterCheck)
		{
			// The counter resets on a hit even when the company is within 180 units of the closest
			// city, where no encounter scene is started.
			EncounterCheck = 0;
			Debug.Log("Overworld encounter!");
			float d;
			var stage = RealmSimManager.Instance.GetClosestCityWithDistance(GuildWorldMapLocation, out d).stageObject;
			if (d > 180)
			{
				// Falls back to the closest city's stage object as the return point when the
				// nearest-node lookup found nothing.
				if (LastWorldMapNode == null)
				{
					LastWorldMapNode = stage;
				}
				ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ENCOUNTER_ON_WORLD_MAP);
			}
		}
	}

	/// <summary>
	/// Pending quests from the giver location come first, then active ones.
	/// </summary>
	public List<CachedQuest> GetQuestsByLoc(QuestGiverLoc loc)
	{
		List<CachedQuest> returnList = new List<CachedQuest>();
		foreach (CachedQuest q in mPendingQuests)
		{
			if (q.Quest.QuestGiverLocation == loc)
			{
				returnList.Add(q);
			}
		}
		foreach (CachedQuest q in mActiveQuests)
		{
			if (q.Quest.QuestGiverLocation == loc)
			{
				returnList.Add(q);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Extra recruit slots in cities from the council battlemaster; 0 when the seat is empty.
	/// </summary>
	public int ExtraPossibleRecruits
	{
		get
		{
			if (this.GuildCouncil.Battlemaster == null)
			{
				return 0;
			}
			return this.GuildCouncil.Battlemaster.ExtraRecruitsInCities;
		}
	}

	/// <summary>
	/// Only active bounties are turned in: a required item is removed one unit per GoalAmount by
	/// type id, the finish day is stamped, the bounty moves to finished and its gold is paid as
	/// MissionReward.
	/// </summary>
	public void TurnInBounty(CachedBounty bounty)
	{
		if (mActiveBounties.Contains(bounty))
		{
			if (bounty.Bounty.BountyItem != "")
			{
				for (int i = 0; i < bounty.Bounty.GoalAmount; i++)
					RemoveItemFromGuildInventory(bounty.Bounty.BountyItem);
			}
			bounty.Bounty.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			mFinishedBounties.Add(bounty);
			mActiveBounties.Remove(bounty);
			ModifyGold(bounty.Rewards.goldReward, GoldOriginType.MissionReward);
		}
		else
		{
			Debug.LogWarning("Tried to remove bounty but it isn't an active bounty at the moment");
		}
	}

	public void AbandonBounty(CachedBounty bounty)
	{
		if (mActiveBounties.Remove(bounty))
		{
			mFinishedBounties.Add(bounty);
		}
	}

	public void CheckForBountiesComplete()
	{
		StartCoroutine(_checkForBountiesComplete());
	}

	/// <summary>
	/// Finished bounties are collected first because TurnInBounty removes from mActiveBounties.
	/// Each one shows an advisor message and is turned in only after the player closes it, one at a
	/// time.
	/// </summary>
	private IEnumerator _checkForBountiesComplete()
	{
		List<CachedBounty> finishedBounties = new List<CachedBounty>();
		for (int i = 0; i < ActiveBounties.Count; i++)
		{
			CachedBounty b = ActiveBounties[i];
			if (b.IsBountyFinished)
			{
				finishedBounties.Add(b);
			}
		}
		if (finishedBounties.Count > 0)
		{
			for (int i = 0; i < finishedBounties.Count; i++)
			{
				var go = AdvisorMessage.CreateAdvisorMessage(LocalizationManager.GetTranslation("tio_BountyCompleteHeader"), finishedBounties[i].Description, finishedBounties[i].Bounty.BountyCompletionText, LocalizationManager.GetTranslation("tio_advisorConfirmationButton"), "close", "", "", "", "");
				while (go != null)
				{
					yield return null;
				}
				TurnInBounty(finishedBounties[i]);
			}
		}
	}

	/// <summary>
	/// Only an active quest is turned in: its map dungeon is deactivated, its quest item removed,
	/// its state set CLOSED, reputation raised unless failed, and monthly counters bumped. It moves
	/// to the finished list before the end-of-quest coroutine starts, so later lookups already see
	/// it as finished.
	/// </summary>
	public void TurnInQuest(CachedQuest quest, FunctionDelegate func = null, bool forceSkipEndOfQuestScreen = false, bool forceSkipTurnInEvent = false)
	{
		if (mActiveQuests.Contains(quest))
		{
			WorldInfo.Instance.WorldMap.SetDungeonInactive(quest.Quest.NodeName);
			if (quest.Quest.QuestItem != "")
			{
				RemoveItemFromGuildInventory(quest.Quest.QuestItem);
			}
			QuestEngine.Instance.UpdateQuestState(quest, QuestState.CLOSED);
			if (quest.CityAssociatedWithQuest != null && !quest.DidWeFailQuest)
			{
				// Reputation gain is 5 scaled by the emissary bonus: a 0.2 bonus gives 6. The
				// event raised next also runs the CITY_HIGH_REP check for this city.
				quest.CityAssociatedWithQuest.CitizenReputationOfGuild.ModifyReputation(5f * (1f + this.GuildCouncil.Emissary.FactionRepGainBonus));
				EventManager.Instance.TriggerCityRepModiedEvent(quest.CityAssociatedWithQuest);
			}
			if (quest.HouseAssociatedWithQuest != null && !quest.DidWeFailQuest)
			{
				quest.HouseAssociatedWithQuest.GuildReputation.ModifyReputation(5f * (1f + this.GuildCouncil.Emissary.FactionRepGainBonus));
			}
			if (quest.PrimaryFactionAssociated != null && !quest.DidWeFailQuest)
			{
				WorldFactionDetails wfd;
				if (DynamicDataManager.Instance.WorldFactions.TryGetValue(quest.PrimaryFactionAssociated, out wfd))
				{
					wfd.ReputationWithGuild.ModifyReputation(5f * (1f + this.GuildCouncil.Emissary.FactionRepGainBonus));
				}
			}
			// Both counters rise even for a failed quest; DidWeFailQuest only affects reputation
			// and the choice of turn-in event.
			CurrentMonthlyData.TotalAttemptedQuests++;
			CurrentMonthlyData.QuestsCompleted++;

			mFinishedQuests.Add(quest);
			mActiveQuests.Remove(quest);
			StartCoroutine(_showEndOfQuestScreen(quest, func, forceSkipEndOfQuestScreen, forceSkipTurnInEvent));
            EventManager.Instance.TriggerRemoveQuest(quest);
            // On the world map the map UI is refreshed when its canvas is found by that path.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
			{
				GameObject c = GameObject.Find("Canvas/MapUi");
				if (c != null)
				{
					c.GetComponent<WorldMapCanvasUi>().UpdateUiInfo();
				}
			}
		}
		else
		{
			Debug.LogWarning("Tried to remove quest but it isn't an active quest at the moment");
		}
	}

	/// <summary>
	/// Items tagged turnToCoinOnQuestEnd for this quest's node are turned into their cost as
	/// MiscIncome and removed; only the first such tag on an item is looked at. Items are gathered
	/// before removal so the list is not changed while it is walked.
	/// </summary>
	private void _DoEndOfQuestItemCheck(CachedQuest quest)
	{
		List<Item> toRemove = new List<Item>();
		for (int i = 0; i < mGuildInventoryItems.Count; i++)
		{
			foreach (string s in mGuildInventoryItems[i].tags)
			{
				if (s.Contains("turnToCoinOnQuestEnd"))
				{
					//EX: turnToCoinOnQuestEnd:Quest.Headwinds_1 <- we need the section after the colon
					if (s.Split(':')[1] == quest.Quest.NodeName)
					{
						toRemove.Add(mGuildInventoryItems[i]);
					}
					break;
				}
			}
		}
		foreach (Item item in toRemove)
		{
			int goldAmount = item.GetCost(true, true);
			Debug.Log("A quest completed causing us to turn an item into coins (most likely a coin pouch) " + goldAmount);
			ModifyGold(goldAmount, GoldOriginType.MiscIncome);
			RemoveItemFromGuildInventory(item);
		}
	}

	/// <summary>
	/// Serialises end-of-quest handling: waits for any other pause and for scripted events, claims
	/// WaitOnPauseToFinish so a second turn-in waits its turn, then waits for tutorial tooltips to
	/// close.
	/// </summary>
	private IEnumerator _showEndOfQuestScreen(CachedQuest quest, FunctionDelegate func, bool forceSkipEndOfQuestScreen, bool forceSkipTurnInEvent)
	{
		while (QuestAndDialogueLoader.Instance.WaitOnPauseToFinish || StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
		{
			yield return null;
		}
		QuestAndDialogueLoader.Instance.WaitOnPauseToFinish = true;
		yield return null;
		while (TutorialTooltip.IsShown)
		{
			yield return true;
		}
		// Temporary companions tied to this quest are removed.
		for (int i = 0; i < TempPartyMembers.Count; i++)
		{
			if (TempPartyMembers[i].QuestNodeId == quest.Quest.NodeName)
			{
				TempPartyMembers.RemoveAt(i--);
			}
		}
		// forceSkipTurnInEvent blanks the node so the direct path below is taken.
		string turnInNode = forceSkipTurnInEvent ? "" : quest.Quest.TurnInEventNode;
		// Direct path when there is no turn-in event, or the quest failed and has no fail event.
		// The claim is released only once the end screen object is gone, or at once when the
		// screen was skipped and null came back.
		if (turnInNode == "" || (quest.DidWeFailQuest && quest.Quest.TurnInEventNodeOnFail == ""))
		{
			_DoEndOfQuestItemCheck(quest);
			var s = ShowEndOfQuestScreen(quest, func, forceSkipEndOfQuestScreen);
			while (true)
			{
				if (s == null || s.gameObject == null)
				{
					break;
				}
				yield return null;
			}
			QuestAndDialogueLoader.Instance.WaitOnPauseToFinish = false;
		}
		else
		{
			// Event path: the claim is released as soon as the event starts, and the item check
			// and end screen wait for the next scripted panel close.
			QuestAndDialogueLoader.Instance.WaitOnPauseToFinish = false;
			ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(quest.DidWeFailQuest ? quest.Quest.TurnInEventNodeOnFail : turnInNode, quest);

            // Any earlier pending handler is detached first so only this quest's handler is
            // subscribed; ShowEndOfQuestScreen detaches it again, so it runs once.
            if (ScriptedSceneUiClose != null)
                EventManager.Instance.OnScriptedSceneUiPanelClose -= ScriptedSceneUiClose;
            ScriptedSceneUiClose = () =>
            {
                _DoEndOfQuestItemCheck(quest);
                ShowEndOfQuestScreen(quest, func, forceSkipEndOfQuestScreen);
            };
            EventManager.Instance.OnScriptedSceneUiPanelClose += ScriptedSceneUiClose;
        }
	}

	/// <summary>
	/// Runs the campaign tier check and detaches the pending panel-close handler first. With
	/// forceSkipEndOfQuestScreen the callback runs at once and null is returned; otherwise the new
	/// screen holds the callback for when it closes.
	/// </summary>
	public ContractCompletedUI ShowEndOfQuestScreen(CachedQuest quest, FunctionDelegate func, bool forceSkipEndOfQuestScreen)
	{
		CheckForCampaignProgressTier();
		if (ScriptedSceneUiClose != null)
			EventManager.Instance.OnScriptedSceneUiPanelClose -= ScriptedSceneUiClose;

		if (forceSkipEndOfQuestScreen)
		{
			if (func != null)
				func();
			return null;
		}
		GameObject newMissionSetupParty = GameObject.Instantiate(Loader.Instance.LoadObjectAsset("Prefabs/UI/Dungeon/MissionComplete/MissionCompleteScreen.prefab"),
			GameObject.Find("Canvas").transform) as GameObject;
		ContractCompletedUI gcs2 = newMissionSetupParty.GetComponent<ContractCompletedUI>();
		gcs2.OnCloseCallback = func;
		gcs2.SetQuest(quest);
		return gcs2;
	}

	public IList<CachedQuest> GetAllActiveQuests()
	{
		return mActiveQuests.AsReadOnly();
	}

	public IList<CachedQuest> GetAllPendingQuests()
	{
		return mPendingQuests.AsReadOnly();
	}

	public IList<CachedQuest> GetAllFinishedQuests()
	{
		return mFinishedQuests.AsReadOnly();
	}
	/// <summary>
	/// Double quotes become spaces and the ends are trimmed, so a node name wrapped in quotes
	/// matches the bare name.
	/// </summary>
	public CachedQuest GetActiveQuestByNodeName(string node)
	{
		node = node.Replace('"', ' ').Trim();
		return mActiveQuests.FirstOrDefault(q => q.Quest.NodeName == node);
	}


	/// <summary>
	/// Sets the city directly, skipping the faction check, music and mission-cache update done by
	/// AttemptEntryToRegion.
	/// </summary>
	public void ForceUpdateCurrentCity(CityDetails city)
	{
		CurrentCity = city;
	}

	public void AttemptEntryToRegion(CityDetails city)
	{
		AttemptEntryToRegion(city, false);
	}

	/// <summary>
	/// Acts only when the city changes to a non-null one. Crossing into another ruler's faction may
	/// trigger a scripted scene; if it plays, the sim stops, the icon returns to the last known
	/// good position and CurrentCity is left unchanged.
	/// </summary>
	public void AttemptEntryToRegion(CityDetails city, bool forceAllowEntry)
	{
		if (city != CurrentCity)
		{
			if (city != null)
			{
				bool showedScriptedEvent = false;
				if (CurrentCity != null && CurrentCity.Ruler.Faction != city.Ruler.Faction)
				{
					if (ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.LEAVING_FACTION_REGION))
					{
						WorldInfo.Instance.StopSim();
						showedScriptedEvent = true;
						WorldInfo.Instance.PlayerMapIconTransform.transform.position = LastKnownGoodGuildWorldMapLocation;
						UpdateWorldMapGuildLocation(LastKnownGoodGuildWorldMapLocation);
					}
				}
				if (!showedScriptedEvent)
				{
					// A first city plays the regional music here; oldCity then equals city, so the
					// kingdom check below does not play it a second time.
					if(CurrentCity == null)
					{
						CurrentCity = city;
						FModSounds.Instance.PlayRegionalSpecificMusic();
					}
					var oldCity = this.CurrentCity;
					CurrentCity = city;
					if(oldCity == null || CurrentCity.kingdom != oldCity.kingdom)
					{
						FModSounds.Instance.PlayRegionalSpecificMusic();
					}
					// Cached mission types are rebuilt for the new region; AdvanceDay uses them
					// for encounter odds.
					CachedMissionsRelationToRegion = GetEventRelatedMissionsToRegion();
				}
			}
		}
	}
	/// <summary>
	/// Resolves the nearest city when none is set before reading its kingdom.
	/// </summary>
	public Kingdom GetCurrentKingdom()
	{
		if (CurrentCity == null)
		{
			CurrentCity = RealmSimManager.Instance.GetClosestCity(Instance.GuildWorldMapLocation, new List<CityStatus>());
		}
		return CurrentCity.kingdom;
	}

	public CityDetails GetCurrentCity()
	{
		if (CurrentCity == null)
			CurrentCity = RealmSimManager.Instance.GetClosestCity(Instance.GuildWorldMapLocation, new List<CityStatus>());
		return CurrentCity;
	}

	public void MarkTutorialDone(string tutorialId)
	{
		TutorialsCompleted.Add(tutorialId);
	}

	/// <summary>
	/// Active quests are searched before finished ones.
	/// </summary>
	public CachedQuest GetActiveOrFinishedQuestByNodeName(string node)
	{
		CachedQuest ret;
		ret = mActiveQuests.FirstOrDefault(q => q.Quest.NodeName == node);
		if (ret == null)
		{
			ret = mFinishedQuests.FirstOrDefault(q => q.Quest.NodeName == node);
		}
		return ret;
	}

	/// <summary>
	/// Refuses a second active bounty with the same Bounty.ID; otherwise marks it ACTIVE and counts
	/// the use.
	/// </summary>
	public bool AddActiveBounty(CachedBounty bounty)
	{
		if (!mActiveBounties.Exists(q => q.Bounty.ID == bounty.Bounty.ID))
		{
			bounty.Bounty.CurrentQuestState = QuestState.ACTIVE;
			bounty.Bounty.NumTimesUsed++;
			mActiveBounties.Add(bounty);
			return true;
		}
		return false;
	}

	public bool HasQuest(ShortGuid id)
	{
		return mActiveQuests.Exists(q => q.Quest.ID == id) || mPendingQuests.Exists(q => q.Quest.ID == id);
	}

	public bool HasActiveQuest(ShortGuid id)
	{
		return mActiveQuests.Exists(q => q.Quest.ID == id);
	}

	public bool HasPendingQuest(ShortGuid id)
	{
		return mPendingQuests.Exists(q => q.Quest.ID == id);
	}

	/// <summary>
	/// Fails if the quest is already pending or active; otherwise counts a use and stores a fresh
	/// cached instance as pending.
	/// </summary>
	public bool AddPendingQuest(ShortGuid id)
	{
		if (!HasQuest(id))
		{
			Quest q = QuestEngine.Instance.GetQuestById(id);
			q.NumTimesUsed++;
			var cachedQ = q.CreateCachedQuest();
			mPendingQuests.Add(cachedQ);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes the quest out of pending if it is there, else builds a fresh cached instance, then
	/// hands it to the CachedQuest overload, which counts a use as well.
	/// </summary>
	public bool AddActiveQuest(ShortGuid id)
	{
		if (!HasActiveQuest(id))
		{
			CachedQuest cachedQ = null;
			if (HasPendingQuest(id))
			{
				cachedQ = mPendingQuests.Find(q => q.Quest.ID == id);
				mPendingQuests.Remove(cachedQ);
			}
			else
			{
				cachedQ = QuestEngine.Instance.GetQuestById(id).CreateCachedQuest();
			}
			return AddActiveQuest(cachedQ);
		}
		return false;
	}

	/// <summary>
	/// Refuses an instance already in the list, compared by reference.
	/// </summary>
	public bool AddActiveQuest(CachedQuest cachedQuest)
	{
		if (!mActiveQuests.Contains(cachedQuest))
		{
			cachedQuest.Quest.NumTimesUsed++;
			mActiveQuests.Add(cachedQuest);
			// Quests without a tileset need no dungeon. Others get one now on the world map;
			// elsewhere HasLocation stays false until CheckForQuestsWithoutDungeons runs back on
			// the map.
			if (cachedQuest.TileSet == TileSetType.none)
			{
				cachedQuest.HasLocation = true;
			}
			else if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
			{
				AssignDungeonForQuest(cachedQuest);
			}
			else
			{
				cachedQuest.HasLocation = false; //Wait until you are back on the map to choose a dungeon... BE IT A DEFEND or not... 
			}
			if(cachedQuest.Quest.RepeatableDetails.Type == WorldEventsMissionsGeneratedEnum.TransportGoods ||
				cachedQuest.Quest.RepeatableDetails.Type == WorldEventsMissionsGeneratedEnum.TransportPeople ||
				cachedQuest.Quest.RepeatableDetails.ExtraDetails == RepeatableQuestExtraDetails.Delivery)
            {
				//a transport mission, it should auto complete
				QuestEngine.Instance.UpdateQuestState(cachedQuest, QuestState.COMPLETE_BUT_STILL_ACTIVE);
            }
			// Listeners hear of the quest only after its state and location are settled.
			EventManager.Instance.TriggerAddQuest(cachedQuest);
			if(cachedQuest.Quest.QuestGoal == QuestGoal.COMPANY_TIER5)
            {
				//check if we should do a bonus reward here for the 5 tier? that way it appears instantly instead of visiting castle agan
				CheckForCampaignProgressTier();
            }
			// The quest is withdrawn from every city's offers at its giver location so it can't be
			// taken again.
			foreach (CityDetails city in RealmSimManager.Instance.GetCities())
			{
				if (city.QuestByLoc[cachedQuest.Quest.QuestGiverLocation].Contains(cachedQuest.Quest))
				{
					city.QuestByLoc[cachedQuest.Quest.QuestGiverLocation].Remove(cachedQuest.Quest);
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Marks the quest located first; an auto-start quest opens the dungeon-entry flow instead of
	/// placing a dungeon on the map.
	/// </summary>
	public void AssignDungeonForQuest(CachedQuest quest)
	{
		quest.HasLocation = true;
		if (quest.Quest.StartDungeonAutomatically)
		{
			SystemsManager.Instance.StartEnterDungeonScreenFlow(quest.Quest.NodeName);
			return;
		}
		if (quest.TileSet != TileSetType.none)
		{
			WorldInfo.Instance.WorldMap.AssignDungeonToQuest(quest);
		}
	}

	/// <summary>
	/// Applies each attribute of the consumable to the given character, or to every alive party
	/// member when character is null, and removes one from party inventory only if some attribute
	/// had an effect. isPotion reports whether an HP or spirit restore was present.
	/// </summary>
	private bool ConsumedItemUsed(BaseClass character, Item item, out bool isPotion)
	{
		isPotion = false;
		List<BaseClass> charsToCheck = new List<BaseClass>();
		if (character == null)
		{
			charsToCheck.AddRange(PartyManager.Instance.GetCurrentAliveParty(false, true));
		}
		else
		{
			charsToCheck.Add(character);
		}


		// Precondition: item is a ConsumableEquipment, since the as-cast gives null otherwise.
		var ce = item as ConsumableEquipment;
		if(ce.RequiredTrait != CharacterTrait.NONE)
        {
			// A trait-gated item may target only one character. If that character lacks the trait,
			// their index in the alive party forms the speaker tag (the third member gives
			// [player2]) and the item is not used.
			if(charsToCheck.Count > 1)
            {
				Debug.LogError("We cant have an item that requires a trait and also effects the entire party!");
				return false;
            }
			if(!charsToCheck[0].HasTrait(ce.RequiredTrait))
            {

				var indx = 0;
				foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty(false, true))
				{
					if (c == character)
					{
						break;
					}
					indx++;
				}
				TIO.Quests.QuestAndDialogueLoader.Instance.Talk("[player" + indx + "]", ce.LackTraitToUseMessage);
				return false;
            }
        }

		bool usedSomething = false;
		for (int i = 0; i < item.itemAttributes.Count; i++)
		{
			if (item.itemAttributes[i].attributeName == "RestoreHP")
			{
				isPotion = true;
				foreach (BaseClass c in charsToCheck)
				{
					// Only characters below full HP are healed, so the potion is kept when nobody
					// needs it.
					if (c.GetSubStat(CharacterSubStats.HP).Percent < 1f)
					{
						usedSomething = true;
						c.HealSelf(item.itemAttributes[i].attributeValue);
					}
				}
				if (usedSomething)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.UseHealingPotion);
				}
			}
			else if (item.itemAttributes[i].attributeName == "RestoreSpirit")
			{
				isPotion = true;
				foreach (BaseClass c in charsToCheck)
				{
					if (c.GetSubStat(CharacterSubStats.SPIRIT).Percent < 1f)
					{
						usedSomething = true;
						c.ModifySpirit(item.itemAttributes[i].attributeValue, true);
					}
				}
				if (usedSomething)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
				}
			}
			else if (item.itemAttributes[i].attributeName == "Adrenaline")
			{
				// Each combat skill short of its maximum uses regains one use; every character
				// helped also loses one bleed-out pip, which this never takes below 1.
				usedSomething = false;
				List<BaseClass> charsToRemoveBleedingPip = new List<BaseClass>();
				//lets find characters that have missing uses
				foreach (BaseClass c in charsToCheck)
				{
					List<BaseSkill> skillsToCheck = (c as PlayerBaseClass).GetCombatActiveSkills();
					for (int j = 0; j < skillsToCheck.Count; j++)
					{
						if (skillsToCheck[j] is PlayerSkill)
						{
							PlayerSkill pSkill = (skillsToCheck[j] as PlayerSkill);
							if (pSkill.UpgradeData.CurrentUsesRemaining < pSkill.UpgradeData.MaxUses)
							{
								usedSomething = true;
								pSkill.UpgradeData.GiveNumUses(1);
								if (!charsToRemoveBleedingPip.Contains(c))
									charsToRemoveBleedingPip.Add(c);
							}
						}
					}
				}
				//We use the bleed pip up as adrenaline also !
				foreach (BaseClass c in charsToRemoveBleedingPip)
				{
					if (c.CurrentBleedOutPips > 1)
					{
						c.CurrentBleedOutPips--;
					}
					CombatEngineTIO.Instance.UpdatePlayerStatsUI(c);
				}
				if (usedSomething)
				{
					FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
				}
			}
			else if (item.itemAttributes[i].attributeName.Contains("Resist"))
			{
				if (CombatEngineTIO.Instance.IsCombatActive)
				{
					usedSomething = true;
					//EX:ResistPoison
					ResistType type = Utility.GetEnumFromString<ResistType>(item.itemAttributes[i].attributeName.Substring(6).ToUpperInvariant());
					foreach (BaseClass c in charsToCheck)
					{
						c.AddTempResist(type);
					}
				}
			}
			else if (item.itemAttributes[i].attributeName.Contains("Bonus"))
			{
				if (CombatEngineTIO.Instance.IsCombatActive)
				{
					usedSomething = true;
					FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
					//EX:BonusDefense
					string bonus = item.itemAttributes[i].attributeName.Substring(5);
					int bonusAmount = item.itemAttributes[i].attributeValue;
					foreach (BaseClass c in charsToCheck)
					{
						if (bonus.Contains("Speed"))
						{
							c.GetSubStat(CharacterSubStats.SPD).StatMods.Add(new StatMod(999, bonusAmount, 0));
						}
						else if (bonus.Contains("Crit"))
						{
							c.GetSubStat(CharacterSubStats.CRIT_CHANCE).StatMods.Add(new StatMod(999, bonusAmount, 0));
						}
						else if (bonus.Contains("Def"))
						{
							c.GetSubStat(CharacterSubStats.DEF).StatMods.Add(new StatMod(999, bonusAmount, 0));
						}
					}
				}
			}
			else if (item.itemAttributes[i].attributeName == "Antidote")
			{
				if (CombatEngineTIO.Instance.IsCombatActive)
				{
					usedSomething = true;
					FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
					foreach (BaseClass c in charsToCheck)
					{
						c.ClearConditions(false, true, true);
					}
				}
			}
			else if (item.itemAttributes[i].attributeName == "StabilizeInjuries")
			{
				// Bandages go only on unbandaged characters who have injuries.
				foreach (BaseClass c in charsToCheck)
				{
					if (!c.IsBandaged && c.GetInjuries().Count > 0)
					{
						usedSomething = true;
						FModSounds.Instance.PlayOneShot(FModEvents.UseBandage);
						c.ApplyBandage(true);
					}
				}
			}
			else if (item.itemAttributes[i].attributeName == "DispelBleed")
			{
				foreach (BaseClass c in charsToCheck)
				{
					if (c.HasDebuff(ResistType.BLEED))
					{
						usedSomething = true;
						c.RemoveDebuffByType(ResistType.BLEED);
					}
				}
			}
			else if (item.itemAttributes[i].attributeName == "Camp")
			{
				// Camp never marks the item as used, so it is not removed here; in combat it only
				// shows a refusal popup, outside combat it opens the camping prompt.
				if (CombatEngineTIO.Instance.IsCombatActive)
				{
					GenPop g = PopupManager.Instance.SpawnGenPop("Can't use In Combat", "Unable to use this item while in combat.");
					g.AddOkButton();
					g.Show();
				}
				else
				{
					RestingManager.Instance.ShowPreCampingPopup();
				}
			}
		}
		// The stats UI is refreshed for every target whether or not anything happened.
		foreach (BaseClass c in charsToCheck)
		{
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(c);
		}
		if (usedSomething)
		{
			PartyManager.Instance.RemoveItemFromInventory(item, false);
		}
		return usedSomething;
	}

	/// <summary>
	/// In combat the game state is set to Combat first. After a potion given to a specific
	/// character with the Addict trait, another item of the same kind from the party inventory is
	/// consumed by them too; the return value reflects only the first use.
	/// </summary>
	public bool OnConsumeItem(Item item, BaseClass character)
	{
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			StateManager.Instance.ChangeGameState(GameState.Combat);
		}
		bool hasUsedItem = false;
		bool isPotion;
		hasUsedItem = ConsumedItemUsed(character, item, out isPotion);
		if (isPotion)
		{
			if (character != null)
			{
				if (character.HasTrait(CharacterTrait.Addict))
				{
					Item consumedItem = null;
					foreach (Item i in PartyManager.Instance.InventoryItems)
					{
						if (i.IsConsumable && i.uniqueID == item.uniqueID && item != i)
						{
							consumedItem = i;
							break;
						}
					}
					if (consumedItem != null)
					{
						bool throwAway;
						ConsumedItemUsed(character, consumedItem, out throwAway);
					}
				}
			}
		}

		return hasUsedItem;
	}

	/// <summary>
	/// Opens a recruitment screen only for someone not already in the non-retired roster,
	/// remembering them as RecruitableNpc.
	/// </summary>
	public void ShowNewRecruitNegotiationsScreen(BaseClass bc)
	{
		if (!GetRoster().Contains(bc))
		{
			RecruitableNpc = bc;
			GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Screens/ContractNegotiationsScreen.prefab"), GameObject.Find("Canvas").transform);
			ContractNegotiationsScreen cns = go.GetComponent<ContractNegotiationsScreen>();
			cns.SetCharacter(RecruitableNpc);
		}
	}

	/// <summary>
	/// Applies the contract, pays its sign-on bonus as SalaryBonusCosts and adds the recruit to
	/// mRoster, then links relationships both ways with every entry in mRoster, retired and
	/// departed members included.
	/// </summary>
	public void AddNewRecruit(BaseClass classObj, CharacterContract contract)
	{
		classObj.Contract = contract;
		ModifyGold(-contract.SignOnBonus, GoldOriginType.SalaryBonusCosts);
		mRoster.Add(classObj);
		classObj.OnJoinGuild();
		{
			for (int j = 0; j < mRoster.Count; j++)
			{
				classObj.AddRelationship(mRoster[j]);
				mRoster[j].AddRelationship(classObj);
			}
		}
		float loyaltyBonus = Instance.Upgrades.GetLoyaltyBonusToNewRecruits();
		// Starting loyalty is 40 plus the upgrade bonus.
		classObj.SetLoyalty(LoyaltyEvents.Recruited, loyaltyBonus + 40f);
		// In a dungeon outside a city the recruit joins the field party at once if fewer than four
		// members are alive in it.
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
		{
			if(PartyManager.Instance.GetCurrentAliveParty(true, true).Count < 4)
            {
				PartyManager.Instance.AddPartyMember(classObj);
				CombatEngineTIO.Instance.AddCharacterToTeamStats(classObj);
				TioDungeons.Instance.SpawnPartyOnField(TioDungeons.Instance.CurrentTile);
			}
			
		}
		// Tiers are rechecked because roster size drives the first one.
		CheckForCampaignProgressTier();
	}

	/// <summary>
	/// The chance is the upgrade's rate minus a quarter per difficulty point, as a percentage: rate
	/// 0.6 at difficulty 1 gives 35, so rolls 0 to 35 of 0 to 99 succeed, 36 in 100.
	/// </summary>
	public bool GetWasBribeIntimidateOrPursuasionSuccessful(float difficulty)
	{
		if ((UnityEngine.Random.Range(0, 100) <= Utility.RoundToInt((Instance.Upgrades.GetChanceToBribeIntimidatePursuadeSomeone()-(0.25f*difficulty)) * 100)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the character to the dead list. The game ends when no available, non-retired member is
	/// alive, which also holds when every remaining member is unavailable for duty.
	/// </summary>
	public void KillCharacter(BaseClass character)
	{
		mRoster.Remove(character);
		mDeadCharacters.Add(character);
		bool stillAlive = false;
		foreach (BaseClass bc in GetRoster(true))
		{
			if (bc.IsAlive)
			{
				stillAlive = true;
				break;
			}
		}
		if (!stillAlive)
		{
			QuestAndDialogueLoader.Instance.TriggerGameOver();
			Debug.Log("Triggering game over!");
			SystemsManager.Instance.JustHitGameOver = true;
			FModSounds.Instance.PlayMusic(FModEvents.GameOver);
		}
	}

	/// <summary>
	/// Temporary companions are not recorded. Otherwise the death is kept, a company moment is
	/// scheduled 3 days out, and unless the game has just ended the ally-death scene is tried;
	/// returns whether that scene triggered.
	/// </summary>
	public bool AddToRecentlyMurdered(BaseClass character)
	{
		if (TempPartyMembers.Find(d => d.CharacterClass == character) == null)
		{
			mRecentlyMurdered.Add(character);
			ScriptedDialogueSceneManager.Instance.OnEventToChangeCooldown("characterMurdered");
			NextCompanyMomentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + 3;
			if (!SystemsManager.Instance.JustHitGameOver)
				return ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_ALLY_DEATH);
		}
		return false;
	}

	public BaseClass GetRandomPerson(bool activeOnly = true)
	{
		IList<BaseClass> roster = GetRoster(activeOnly);
		if (roster.Count > 0)
		{
			return roster[UnityEngine.Random.Range(0, roster.Count)];
		}
		return null;
	}

	/// <summary>
	/// GetRoster returns a new list from FindAll, so shuffling it leaves mRoster's order alone;
	/// returns up to num members.
	/// </summary>
	public List<BaseClass> GetRandomActiveRoster(int num)
	{
		IList<BaseClass> activeRoster = GetRoster(true);
		Utility.Shuffle(activeRoster);
		List<BaseClass> ret = new List<BaseClass>();
		for (int i = 0; i < num; i++)
		{
			if (i >= activeRoster.Count)
			{
				break;
			}
			ret.Add(activeRoster[i]);
		}
		return ret;
	}

	public IList<TempPartyMember> GetTempPartyMembers()
	{
		return TempPartyMembers.AsReadOnly();
	}

	public void AddTempPartyMember(TempPartyMember tpm)
	{
		TempPartyMembers.Add(tpm);
	}

	public void RemoveTempNpcsForQuest(string nodeName)
	{
		//An empty node name would match every temp npc without a quest node, so only remove when a node name is given
		if (nodeName != "")
		{
			for (int i = 0; i < TempPartyMembers.Count; i++)
			{
				if (TempPartyMembers[i].QuestNodeId == nodeName)
					TempPartyMembers.RemoveAt(i--);
			}
		}
	}

	/// <summary>
	/// onlyActive also requires IsAvailableForDuty; both forms exclude retired and departed
	/// members, and each call returns a new list.
	/// </summary>
	public IList<BaseClass> GetRoster(bool onlyActive)
	{
		if (onlyActive)
		{
			return mRoster.FindAll(c => c.RetiredState == RetiredState.NONE && c.IsAvailableForDuty());
		}
		else
		{
			return mRoster.FindAll(c => c.RetiredState == RetiredState.NONE);
		}
	}

	/// <summary>
	/// Newest retirement first.
	/// </summary>
	public IList<BaseClass> GetRetiredRoster()
	{
		return mRoster.FindAll(c => c.RetiredState == RetiredState.RETIRE).OrderByDescending(d => d.RetireDate).ToList();
	}

	public IList<BaseClass> GetThoseThatLeftGuild(bool leftOnGoodTerms)
	{
		return mRoster.FindAll(c => c.RetiredState == (leftOnGoodTerms ? RetiredState.LEFT_GUILD_GOOD_TERMS : RetiredState.LEFT_GUILD_BAD_TERMS));
	}

	public IList<BaseClass> GetRoster()
	{
		return GetRoster(false);
	}

	public List<BaseClass> GetRecentlyMurdered()
	{
		return new List<BaseClass>(mRecentlyMurdered);
	}

	public void RemoveFromActiveRosterTemporarily(BaseClass bc)
	{
		TempBenchedCharacters.Add(bc);
	}

	/// <summary>
	/// Debug popup listing every quest with the cities offering it; choosing one plays its intro
	/// event if it has one, else activates it directly.
	/// </summary>
	public void DEBUG_ShowAddQuestPopup()
	{
		GenPop pop = PopupManager.Instance.SpawnGenPop("Add Quest", "Select quest to start", 1200);
		foreach (Quest q in QuestEngine.Instance.GetAllQuests())
		{
			string locations = " [";
			if (q.QuestGiverLocation == QuestGiverLoc.Citizen || q.QuestGiverLocation == QuestGiverLoc.Noble)
			{
				foreach (CityDetails city in RealmSimManager.Instance.GetCities())
				{
					foreach (Quest q2 in city.GetAllQuests())
					{
						if (q2 == q)
						{
							locations += city.CityNameDisplay + " ";
						}
					}
				}
				locations = locations.TrimEnd(',');
				locations += "]";
			}
			else
			{
				locations = " [Unavailable In Cities]";
			}
			CachedQuest questToAdd = q.CreateCachedQuest();
			pop.AddButton(questToAdd.Name + locations, () =>
			{
				if (questToAdd.Quest.IntroEvent != "")
				{
					ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(questToAdd.Quest.IntroEvent, questToAdd);
				}
				else
				{
					Instance.AddActiveQuest(questToAdd);
				}
				pop.Shutdown();
			});
		}
		pop.Show();
	}

	/// <summary>
	/// Resolves a scripted-event requirement string to one character by substring tokens.
	/// LastRetiree and LastLeave read the retired or departed lists; otherwise the given roster is
	/// narrowed by relationship, special, age, birthplace, tenure and loyalty tokens and a random
	/// survivor is returned. Some tokens return directly instead of filtering.
	/// </summary>
	public BaseClass GetCharacterByReq(string req, IList<BaseClass> roster, IList<BaseClass> involvedInEventSoFar)
	{
		int curDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		if (req.Contains("LastRetiree"))
		{
			IList<BaseClass> retired = Instance.GetRetiredRoster();
			if (retired.Count > 0)
				return retired[retired.Count - 1];
			return null;
		}
		else if (req.Contains("LastLeave"))
		{
			IList<BaseClass> leaves = Instance.GetThoseThatLeftGuild(req.Contains("GoodTerms"));
			if (leaves.Count > 0)
			{
				// 1Year looks backwards for a departure at least 120 days old by someone with five
				// or more missions.
				if (req.Contains("1Year"))
				{
					for (int i = leaves.Count - 1; i >= 0; i--)
					{
						if (WorldInfo.Instance.CurrentDaySinceStartOfTime - leaves[i].RetireDate >= 120 && leaves[i].NumMissions >= 5)
							return leaves[i];
					}
					return null;
				}
				else
					return leaves[leaves.Count - 1];
			}
			return null;
		}
		else
		{
			// NonLowRepThem is tested before LowRepThem, which it contains as a substring; the
			// character these compare against is the first one already involved in the event.
			if (req.Contains("NonLowRepThem"))
			{
				BaseClass them = involvedInEventSoFar.Count > 0 ? involvedInEventSoFar[0] : null;
				if (them != null)
				{
					roster = roster.Where(d => d.GetRelationShip(them.UNIQUE_ID).Status >= RelationshipStatus.NEUTRAL).ToList();
				}
			}
			else if (req.Contains("HighRepThem"))
			{
				BaseClass them = involvedInEventSoFar.Count > 0 ? involvedInEventSoFar[0] : null;
				if (them != null)
				{
					roster = roster.Where(d => d.GetRelationShip(them.UNIQUE_ID).Status >= RelationshipStatus.FRIENDS).ToList();
				}
				// Outside dungeon combat this returns null; in combat with nobody adjacent to that
				// character it falls through to the later filters.
				if (req.Contains("HighRepThemIsCloseby"))
				{
					if (them != null && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
					{
						foreach (BaseClass bc in roster)
						{
							if (bc.StageObject.Cell.GetDistance(them.StageObject.Cell) == 1)
							{
								return bc;
							}
						}
					}
					else
					{
						return null;
					}
				}
			}
			else if (req.Contains("LowRepThem"))
			{
				BaseClass them = involvedInEventSoFar.Count > 0 ? involvedInEventSoFar[0] : null;
				if (them != null)
				{
					roster = roster.Where(d => d.GetRelationShip(them.UNIQUE_ID).Status < RelationshipStatus.NEUTRAL).ToList();
				}
				// Unlike the HighRep variant, this returns null whenever no adjacent match is
				// found.
				if (req.Contains("LowRepThemIsCloseby"))
				{
					if (them != null && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
					{
						foreach (BaseClass bc in roster)
						{
							if (bc.StageObject.Cell.GetDistance(them.StageObject.Cell) == 1)
							{
								return bc;
							}
						}
					}
					return null;
				}
			}
			// Random and RandomNonSpecial return straight away, skipping every filter below.
			if (req.Contains("Random"))
			{
				if (req.Contains("RandomNonSpecial"))
				{
					roster = roster.Where(d => d.SpecialId.Count == 0).ToList();
				}
				if (roster.Count == 0)
				{
					return null;
				}
				int randomIndex = UnityEngine.Random.Range(0, roster.Count);
				return roster[randomIndex];
			}
			else if (req.Contains("DeathOfSpecialId"))
			{
				// DeathOfSpecialId is tested before SpecialId, which it contains; the rest of the
				// token goes to GetSpecialCharacter, which strips brackets.
				if (mRecentlyMurdered.Count > 0)
				{
					string specialId = req.Replace("DeathOfSpecialId", "");
					BaseClass bc = Instance.GetSpecialCharacter(specialId);
					if (mRecentlyMurdered.Contains(bc))
					{
						return bc;
					}
				}
				return null;
			}
			else if (req.Contains("SpecialId"))
			{
				string specialId = req.Replace("SpecialId", "");
				BaseClass bc = Instance.GetSpecialCharacter(specialId);
				if (bc != null)
				{
					if (bc.IsAlive)
						return bc;
				}
				return null;
			}
			else if (req.Contains("NonSpecial"))
			{
				roster = roster.Where(d => d.SpecialId.Count == 0).ToList();
			}

			// RecentDeath returns the latest murder regardless of the filtered roster.
			if (req.Contains("RecentDeath"))
			{
				if (mRecentlyMurdered.Count > 0)
				{
					return mRecentlyMurdered[mRecentlyMurdered.Count - 1];
				}
				return null;
			}
			else if (req.Contains("AgeOver50"))
			{
				// Only the first matching age band applies, the stricter bands being tested first.
				roster = roster.Where(d => d.CharacterInfo.GetAge() >= 50).ToList();
			}
			else if (req.Contains("AgeOver40"))
			{
				roster = roster.Where(d => d.CharacterInfo.GetAge() >= 40).ToList();
			}
			else if (req.Contains("AgeOver30"))
			{
				roster = roster.Where(d => d.CharacterInfo.GetAge() >= 30).ToList();
			}
			else if (req.Contains("AgeUnder21"))
			{
				roster = roster.Where(d => d.CharacterInfo.GetAge() < 21).ToList();
			}

			if (req.Contains("BornNearby"))
			{
				// Birthplace is compared to CurrentCity's id, read directly rather than through
				// GetCurrentCity.
				roster = roster.Where(d => d.CharacterInfo.PlaceOfBirth == CurrentCity.UniqueId).ToList();
			}

			// Tenure thresholds count days at 120 per unit: GreaterThan10 means hired at least
			// 1200 days ago.
			if (req.Contains("GreaterThan10"))
			{
				roster = roster.Where(d => d.Contract.HireDate <= (curDay - 1200)).ToList();
			}
			else if (req.Contains("GreaterThan20"))
			{
				roster = roster.Where(d => d.Contract.HireDate <= (curDay - 2400)).ToList();
			}
			else if (req.Contains("GreaterThan30"))
			{
				roster = roster.Where(d => d.Contract.HireDate <= (curDay - 3600)).ToList();
			}
			else if (req.Contains("GreaterThan50"))
			{
				roster = roster.Where(d => d.Contract.HireDate <= (curDay - 6000)).ToList();
			}

			// High loyalty means above 80, low means below 20.
			if (req.Contains("HighLoyalty"))
			{
				roster = roster.Where(d => d.Loyalty > 80).ToList();
			}
			else if (req.Contains("LowLoyalty"))
			{
				roster = roster.Where(d => d.Loyalty < 20).ToList();
			}

			// LowUsage and HighUsage ignore the filtered roster and scan the whole available
			// roster: LowUsage takes the first member last used more than 240 days ago, HighUsage
			// the first non-WorkHorse member used on 5 or more missions in the last 120 days.
			if (req.Contains("LowUsage"))
			{
				foreach (BaseClass bc in Instance.GetRoster(true))
				{
					if (bc.LastDungeonStats != null && bc.LastDungeonStats.DayOfUsage > 0 &&
						(bc.LastDungeonStats.DayOfUsage + 12 * 20) < (curDay))
					{
						return bc;
					}
				}
				return null;
			}
			else if (req.Contains("HighUsage"))
			{
				foreach (BaseClass bc in Instance.GetRoster(true))
				{
					if (!bc.HasTrait(CharacterTrait.WorkHorse))
					{
						int amount = 0;
						//now lets look at the dates its been used
						for (int i = bc.DatesUsedOnMissions.Count - 1; i >= 0; i--)
						{
							if (curDay - bc.DatesUsedOnMissions[i] <= 120)
							{
								amount++;
							}
						}
						if (amount >= 5)
						{
							return bc;
						}
					}
				}
				return null;
			}

			if (roster.Count > 0)
			{
				int randomIndex = UnityEngine.Random.Range(0, roster.Count);
				return roster[randomIndex];
			}
			else
			{
				return null;
			}
		}
	}

	public IList<BaseClass> GetDeadCharacters()
	{
		return mDeadCharacters.AsReadOnly();
	}

	/// <summary>
	/// Clears HasLocation on quests that claim a location with an empty dungeon name, then tries to
	/// place a dungeon for every unlocated quest.
	/// </summary>
	public void CheckForQuestsWithoutDungeons()
	{
		for (int i = 0; i < mActiveQuests.Count; i++)
		{
			CachedQuest q = mActiveQuests[i];
			if (q.HasLocation && q.DungeonLocation == "")
			{
				Debug.Log(q.Name + " has a location but no actual location set so lets check if we can add one");
				q.HasLocation = false;
			}
			if (!q.HasLocation)
			{
				AssignDungeonForQuest(q);
			}
		}
	}

	/// <summary>
	/// Parses a comma-separated trait list and finds the first character involved in the current
	/// scripted event with any of them. Their index in the available roster and first name go into
	/// Yarn variables; if they are not in that roster the index equals its size. Returns false when
	/// nobody matches.
	/// </summary>
	public bool ParseTraitsAndFindCharacter(string traitsText)
	{
		var chars = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved;

		string[] traitsToCheck = traitsText.Trim().Split(',');
		var traits = new List<CharacterTrait>();
		foreach (string t in traitsToCheck)
		{
			traits.Add(Utility.GetEnumFromString<CharacterTrait>(t));
		}

		int indx = 0;

		//Find character with specific trait
		foreach (BaseClass bc in chars)
		{
			if (bc.GetPersonalityTraits().Any(x => traits.Any(y => y == x)))
			{
				indx = 0;
				foreach (BaseClass c in GetRoster(true))
				{
					if (c == bc)
					{
						break;
					}
					indx++;
				}
				QuestAndDialogueLoader.Instance.SetVariable("$CharacterWithTrait", new Yarn.Value(indx));
				QuestAndDialogueLoader.Instance.SetVariable("$CharacterWithTraitName", new Yarn.Value(bc.CharacterInfo.FirstName));
				return true;
			}
			indx++;
		}
		return false;
	}

	/// <summary>
	/// Writes every lasting field in a fixed order that LoadData reads back one for one; any added,
	/// removed or reordered write must be mirrored there or later values are read from the wrong
	/// place.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		writer.Write<string>(GuildName);
		writer.Write<Vector3>(GuildWorldMapLocation);
		writer.Write<float>(DistanceTraveled);
		writer.Write<WorldTravelSpeedAugment>(WorldTravelSpeed);
		writer.Write<int>(GuildManager.Instance.GuildInventoryItems.Count);
		for (int i = 0; i < GuildManager.Instance.GuildInventoryItems.Count; i++)
		{
			// A type tag precedes each item so the loader knows which class to construct;
			// subclasses not listed here are saved as plain Item.
			if (GuildManager.Instance.GuildInventoryItems[i] is WeaponEquipment)
			{
				writer.Write<string>("Weapon");
			}
			else if (GuildManager.Instance.GuildInventoryItems[i] is ArmorEquipment)
			{
				writer.Write<string>("Armor");
			}
			else if (GuildManager.Instance.GuildInventoryItems[i] is ReadableItem)
			{
				writer.Write<string>("Readable");
			}
			else if (GuildManager.Instance.GuildInventoryItems[i] is TradeGoodItem)
			{
				writer.Write<string>("TradeGood");
			}
			else if (GuildManager.Instance.GuildInventoryItems[i] is OffhandEquipment)
			{
				writer.Write<string>("Offhand");
			}
			else
			{
				writer.Write<string>("Item");
			}
			GuildManager.Instance.GuildInventoryItems[i].SaveData(writer);
		}
		//Roster saving:
		writer.Write<int>(mRoster.Count);
		// Class names for the whole roster are written before any character data, letting the
		// loader build each instance by type name before reading its fields; the dead list uses
		// the same layout.
		for (int i = 0; i < mRoster.Count; i++)
		{
			writer.Write<string>(mRoster[i].ClassName);
		}
		for (int i = 0; i < mRoster.Count; i++)
		{
			mRoster[i].SaveData(writer);
		}

		//Dead chars
		writer.Write<int>(mDeadCharacters.Count);
		for (int i = 0; i < mDeadCharacters.Count; i++)
		{
			writer.Write<string>(mDeadCharacters[i].ClassName);
		}
		for (int i = 0; i < mDeadCharacters.Count; i++)
		{
			mDeadCharacters[i].SaveData(writer);
		}

		//TempParty members from missions
		writer.Write<int>(TempPartyMembers.Count);
		for (int i = 0; i < TempPartyMembers.Count; i++)
		{
			TempPartyMembers[i].SaveData(writer);
		}

		writer.Write<string>(TutorialsCompleted);

		//GuildCouncil
		this.GuildCouncil.SaveData(writer);

		//GuildSkills
		GuildSkills.SaveData(writer);

		//MonthlyReports
		writer.Write<int>(MonthlyReports.Count);
		for (int i = 0; i < MonthlyReports.Count; i++)
		{
			MonthlyReports[i].SaveData(writer);
		}

		writer.Write<int>(Mentorships.Count);
		for (int i = 0; i < Mentorships.Count; i++)
		{
			Mentorships[i].SaveData(writer);
		}

		//mCurrentMonthlyData
		CurrentMonthlyData.SaveData(writer);

		//mGold
		writer.Write<float>(mGold);

		//Save purchases data for alcholist trait
		writer.Write<int>(LastBoozePurchaseDate);

		writer.Write<int>(LastRestAtInn);

		//Save ACTIVE QUEST STATE
		writer.Write<int>(mActiveQuests.Count);
		for (int i = 0; i < mActiveQuests.Count; i++)
		{
			mActiveQuests[i].SaveData(writer);
		}

		//save FINISHED QUEST STATE
		writer.Write<int>(mFinishedQuests.Count);
		for (int i = 0; i < mFinishedQuests.Count; i++)
		{
			mFinishedQuests[i].SaveData(writer);
		}
		//save PENDING QUEST STATE
		writer.Write<int>(mPendingQuests.Count);
		for (int i = 0; i < mPendingQuests.Count; i++)
		{
			mPendingQuests[i].SaveData(writer);
		}
		writer.Write<int>(mActiveBounties.Count);
		for (int i = 0; i < mActiveBounties.Count; i++)
		{
			mActiveBounties[i].SaveData(writer);
		}
		writer.Write<int>(mFinishedBounties.Count);
		for (int i = 0; i < mFinishedBounties.Count; i++)
		{
			mFinishedBounties[i].SaveData(writer);
		}

		writer.Write<int>(History.Count);
		for (int i = 0; i < History.Count; i++)
		{
			History[i].SaveData(writer);
		}

		writer.Write<int>(TotalBattles);
		writer.Write<int>(NextCompanyMomentDay);

		Upgrades.SaveData(writer);

		writer.Write<int>(mRecentlyMurdered.Count);
		for (int i = 0; i < mRecentlyMurdered.Count; i++)
		{
			// Recent murders are stored as ids only and resolved again on load.
			writer.Write<string>(mRecentlyMurdered[i].UNIQUE_ID.ToString());
		}
		// Nodes are stored by object name, with an empty string meaning none.
		if (DestinationNode == null)
		{
			writer.Write<string>("");
		}
		else
		{
			writer.Write<string>(DestinationNode.name);
		}
		if (mLastWorldMapNode == null)
		{
			writer.Write<string>("");
		}
		else
		{
			writer.Write<string>(mLastWorldMapNode.name);
		}
		// CurrentCity must be set by now, as its id is written unconditionally.
		writer.Write<string>(CurrentCity.UniqueId);
		writer.Write<bool>(EnterClosestFactionOnWorldMapLoad);
		writer.Write<string>(YourTitle);
		//Ownership contracts
		writer.Write<int>(OwnershipContracts.Count);
		foreach (OwnershipContract r in OwnershipContracts)
		{
			r.SaveData(writer);
		}
		writer.Write<int>(LastLatePayment);
	}

	/// <summary>
	/// Mirror of SaveData: reads in the same order and rebuilds lists rather than appending to
	/// them. The map icon and camera move to the loaded position before anything else is read.
	/// </summary>
	public void LoadData(ES2Reader reader)
	{
		GuildName = reader.Read<string>();
		GuildWorldMapLocation = reader.Read<Vector3>();
		DistanceTraveled = reader.Read<float>();
		WorldTravelSpeed = reader.Read<WorldTravelSpeedAugment>();
		WorldInfo.Instance.PlayerMapIconTransform.position = GuildWorldMapLocation;
		WorldInfo.Instance.WorldMap.mCameraPos = GuildWorldMapLocation;
		WorldInfo.Instance.WorldMap.PlaceCameraNow();

		//Inventory:
		int num = reader.Read<int>();
		// Items go through AddItemToGuildInventory with force set, so dungeon routing is bypassed;
		// stackables can merge into earlier non-full stacks of the same id as they load.
		mGuildInventoryItems = new List<Item>();
		for (int i = 0; i < num; i++)
		{
			string type = reader.Read<string>();
			switch (type)
			{
				case "Weapon":
					{
						WeaponEquipment ww = new WeaponEquipment();
						ww.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(ww, true);
						break;
					}
				case "Armor":
					{
						ArmorEquipment aa = new ArmorEquipment();
						aa.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(aa, true);
						break;
					}
				case "Readable":
					{
						ReadableItem rr = new ReadableItem();
						rr.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(rr, true);
						break;
					}
				case "TradeGood":
					{
						TradeGoodItem tt = new TradeGoodItem();
						tt.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(tt, true);
						break;
					}
				case "Offhand":
					{
						OffhandEquipment oo = new OffhandEquipment();
						oo.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(oo, true);
						break;
					}
				default:
					{
						Item ii = new Item();
						ii.LoadData(reader);
						GuildManager.Instance.AddItemToGuildInventory(ii, true);
						break;
					}
			}
		}

		//Roster saving:
		List<string> rosterClassNames = new List<string>();
		num = reader.Read<int>();
		for (int i = 0; i < num; i++)
		{
			rosterClassNames.Add(reader.Read<string>());
		}
		List<BaseClass> rosterLoad = new List<BaseClass>();
		for (int i = 0; i < rosterClassNames.Count; i++)
		{
			// Type.GetType must resolve the saved class name to a BaseClass subclass; living
			// members are initialised with true and the dead with false before their data is read.
			BaseClass c = (BaseClass)Activator.CreateInstance(Type.GetType(rosterClassNames[i]));
			c.Init(true);
			c.LoadData(reader);

			rosterLoad.Add(c);
		}
		mRoster = rosterLoad;

		//Dead chars
		rosterClassNames = new List<string>();
		num = reader.Read<int>();
		for (int i = 0; i < num; i++)
		{
			rosterClassNames.Add(reader.Read<string>());
		}
		rosterLoad = new List<BaseClass>();
		for (int i = 0; i < rosterClassNames.Count; i++)
		{
			BaseClass c = (BaseClass)Activator.CreateInstance(Type.GetType(rosterClassNames[i]));
			c.Init(false);
			c.LoadData(reader);
			rosterLoad.Add(c);
		}
		mDeadCharacters = rosterLoad;

		//TempParty members from missions
		TempPartyMembers = new List<TempPartyMember>();
		num = reader.Read<int>();
		for (int i = 0; i < num; i++)
		{
			TempPartyMember tpm = new TempPartyMember();
			tpm.LoadData(reader);
			TempPartyMembers.Add(tpm);
		}
		{
			TutorialsCompleted = reader.ReadList<string>();
		}

		//GuildCouncil
		this.GuildCouncil.LoadData(reader);

		//GuildSkills
		GuildSkills.LoadData(reader);

		//MonthlyReports
		int numReports = reader.Read<int>();
		MonthlyReports = new List<GuildMonthlyReportData>();
		for (int i = 0; i < numReports; i++)
		{
			GuildMonthlyReportData r = new GuildMonthlyReportData();
			r.LoadData(reader);
			MonthlyReports.Add(r);
		}

		//Character mentorship states
		int numMentorships = reader.Read<int>();
		Mentorships = new List<GuildMentorObject>();
		ActiveMentorshipsTeacher = new Dictionary<ShortGuid, GuildMentorObject>();
		ActiveMentorshipsStudent = new Dictionary<ShortGuid, GuildMentorObject>();
		for (int i = 0; i < numMentorships; i++)
		{
			GuildMentorObject mentorship = new GuildMentorObject();
			mentorship.LoadData(reader);
			Mentorships.Add(mentorship);
			// Only mentorships whose end day is still -1 are put back into the active lookups.
			if (mentorship.EndDayOfMentorship == -1)
			{
				ActiveMentorshipsTeacher[mentorship.Mentor.UNIQUE_ID] = mentorship;
				ActiveMentorshipsStudent[mentorship.Student.UNIQUE_ID] = mentorship;
			}
		}

		//mCurrentMonthlyData
		CurrentMonthlyData.LoadData(reader);

		//mGold
		mGold = reader.Read<float>();
		LastBoozePurchaseDate = reader.Read<int>();
		LastRestAtInn = reader.Read<int>();

		//Load Active QUEST STATE
		num = reader.Read<int>();
		mActiveQuests = new List<CachedQuest>();
		for (int i = 0; i < num; i++)
		{
			CachedQuest q = new CachedQuest();
			q.LoadData(reader);
			mActiveQuests.Add(q);
		}
		//Load FINISHED QUEST STATE
		num = reader.Read<int>();
		mFinishedQuests = new List<CachedQuest>();
		for (int i = 0; i < num; i++)
		{
			CachedQuest q = new CachedQuest();
			q.LoadData(reader);
			mFinishedQuests.Add(q);
		}
		//Load PENDING QUEST STATE
		num = reader.Read<int>();
		mPendingQuests = new List<CachedQuest>();
		for (int i = 0; i < num; i++)
		{
			CachedQuest q = new CachedQuest();
			q.LoadData(reader);
			mPendingQuests.Add(q);
		}
		num = reader.Read<int>();
		mActiveBounties = new List<CachedBounty>();
		for (int i = 0; i < num; i++)
		{
			CachedBounty b = new CachedBounty();
			b.LoadData(reader);
			mActiveBounties.Add(b);
		}
		num = reader.Read<int>();
		mFinishedBounties = new List<CachedBounty>();
		for (int i = 0; i < num; i++)
		{
			CachedBounty b = new CachedBounty();
			b.LoadData(reader);
			mFinishedBounties.Add(b);
		}
		num = reader.Read<int>();
		History = new List<GuildHistoryNote>();
		for (int i = 0; i < num; i++)
		{
			GuildHistoryNote hn = new GuildHistoryNote();
			hn.LoadData(reader);
			History.Add(hn);
		}
		TotalBattles = reader.Read<int>();
		NextCompanyMomentDay = reader.Read<int>();

		Upgrades.LoadData(reader);

		mRecentlyMurdered = new List<BaseClass>();
		num = reader.Read<int>();
		// Ids resolve through GetCharacterById, which is why roster, dead and temporary members
		// are loaded first; an id matching nobody adds null.
		for (int i = 0; i < num; i++)
		{
			ShortGuid g = new ShortGuid(reader.Read<string>());
			mRecentlyMurdered.Add(GetCharacterById(g));
		}

		//CURRENT WORLD MAP CONTROLLERS
		string destNode = reader.Read<string>();
		// Assigning through DestinationNode also updates the enter buttons.
		if (destNode != "")
		{
			TravelDestinationObj dNode;
			if (WorldInfo.Instance.WorldMap.AllNodes.TryGetValue(destNode, out dNode))
			{
				DestinationNode = dNode;
			}
		}
		else
		{
			DestinationNode = null;
		}
		string loadMapTravel = reader.Read<string>();
		if (loadMapTravel != "")
		{
			TravelDestinationObj lastWorldMapNode;
			if (WorldInfo.Instance.WorldMap.AllNodes.TryGetValue(loadMapTravel, out lastWorldMapNode))
			{
				LastWorldMapNode = lastWorldMapNode;
			}
		}
		else
		{
			this.LastWorldMapNode = null;
		}
		// The mission cache is built before CurrentCity is read back, so it uses whichever city
		// GetCurrentCity holds at this moment.
		CachedMissionsRelationToRegion = GetEventRelatedMissionsToRegion();
		CurrentCity = RealmSimManager.Instance.GetCityDetails(reader.Read<string>());
		EnterClosestFactionOnWorldMapLoad = reader.Read<bool>();

		YourTitle = reader.Read<string>();
		//OwnershipContracts
		OwnershipContracts = new List<OwnershipContract>();
		num = reader.Read<int>();
		for (int i = 0; i < num; i++)
		{
			OwnershipContract t = new OwnershipContract();
			t.LoadData(reader);
			OwnershipContracts.Add(t);
		}
		LastLatePayment = reader.Read<int>();

		//fix up campaign journey quests: 
		var allQuests = GetAllActiveQuests();
		// If a save has finished the first part of act 2 or 3 but holds the matching Pt2 quest
		// neither active nor finished, that Pt2 quest is assigned now so the campaign can go on.
		bool hasA2FinishedQuest = false, hasA3FinishedQuest = false, hasA2Progess = false, hasA3Progress = false;
		for (int i = 0; i < allQuests.Count; i++)
		{
			if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA2Pt2")
			{
				hasA2Progess = true;
			}
			else if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA3Pt2")
			{
				hasA3Progress = true;
			}
		}
		allQuests = GetAllFinishedQuests();
		for (int i = 0; i < allQuests.Count; i++)
		{
			if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA2" && !hasA2Progess)
			{
				hasA2FinishedQuest = true;
			}
			else if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA3" && !hasA3Progress)
			{
				hasA3FinishedQuest = true;
			}
			if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA2Pt2")
			{
				hasA2Progess = true;
			}
			else if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA3Pt2")
			{
				hasA3Progress = true;
			}
		}
		if (hasA2FinishedQuest && !hasA2Progess)
		{
			allQuests = GetAllFinishedQuests();
			for (int i = 0; i < allQuests.Count; i++)
			{
				if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA2Pt2")
				{
					hasA2Progess = true;
					break;
				}
			}
		}
		if (hasA3FinishedQuest && !hasA3Progress)
		{
			allQuests = GetAllFinishedQuests();
			for (int i = 0; i < allQuests.Count; i++)
			{
				if (allQuests[i].Quest.NodeName == "Quest.CampaignPathOfVengeanceA3Pt2")
				{
					hasA3Progress = true;
					break;
				}
			}
		}
		if (hasA2FinishedQuest && !hasA2Progess)
		{
			QuestAndDialogueLoader.Instance.AssignQuestToParty("Quest.CampaignPathOfVengeanceA2Pt2");
		}
		if (hasA3FinishedQuest && !hasA3Progress)
		{
			QuestAndDialogueLoader.Instance.AssignQuestToParty("Quest.CampaignPathOfVengeanceA3Pt2");
		}
	}
}
