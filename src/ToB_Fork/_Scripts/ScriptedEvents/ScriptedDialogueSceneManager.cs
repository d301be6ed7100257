/*
 * Picks, starts and ends scripted dialogue scenes, and keeps the per-trigger cooldowns, the tag
 * indexes and the saved state they depend on. Events are registered through AddEvent into three
 * lookups: by trigger and priority, by name, and by prefixed tag. Game code calls
 * TriggerScriptedScene or ShowScriptedEvent, and GetScriptedScene filters candidates against
 * world, quest, party and history conditions. A coroutine then hands the chosen event to
 * QuestAndDialogueLoader and switches the game state. CloseScriptedUiPanel restores the previous
 * state when the UI panel closes. Day-passed events tick the cooldowns and release queued events,
 * and SaveData and LoadData write and read this state in a fixed order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using TinyTween;
using System.Xml.Linq;
using TIO.Quests;
using Tiles.DungeonEvents;

public class ScriptedDialogueSceneManager : MonoBehaviour
{
	/// <summary>
	/// Cached singleton reference; isActive only reports whether it has been set, not whether a
	/// scene is playing.
	/// </summary>
	static ScriptedDialogueSceneManager _instance = null;
	/// <summary>
	/// Game state captured just before a scene starts, so the same state can be restored when the
	/// scene's panel closes.
	/// </summary>
	GameState mPreviousState;
	public static bool isActive { get { return _instance != null; } }
	public static ScriptedDialogueSceneManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(ScriptedDialogueSceneManager)) as ScriptedDialogueSceneManager;
			return _instance;
		}
	}


	/// <summary>
	/// NPC definitions shared across events, keyed by IdName; saved and loaded as a whole.
	/// </summary>
	public Dictionary<string, EventNpcData> GlobalEventNpcData = new Dictionary<string, EventNpcData>();

	/// <summary>
	/// A duplicate IdName replaces the stored entry after a warning, so the last registration wins.
	/// </summary>
	public void AddGlobalEventNpc(EventNpcData data)
	{
		if (GlobalEventNpcData.ContainsKey(data.IdName))
		{
			Debug.LogWarning("Adding an NPC with the name " + data.IdName + " which already exists. Overwritting old data. (this might be fine just letting you know!)");
		}
		GlobalEventNpcData[data.IdName] = data;
	}

	/// <summary>
	/// Returns null when the id is not registered; the result otherwise comes from TryGetValue.
	/// </summary>
	public EventNpcData GetGlobalNpc(string idName)
	{
		EventNpcData data = new EventNpcData("", "", "", "");
		if (GlobalEventNpcData.TryGetValue(idName, out data))
		{
			return data;
		}
		return null;
	}


	/// <summary>
	/// Per-trigger cooldown counted in game days: it counts down once per day-passed event, and a
	/// trigger may fire only when it reaches zero.
	/// </summary>
	class TriggerEventDaysRemainingObj
	{
		public int DaysRemaining;
		public int[] DaysRange = new int[2];
		/// <summary>
		/// The first argument is the starting cooldown; low and high are the range used by every
		/// later ResetEvent.
		/// </summary>
		public TriggerEventDaysRemainingObj(int daysRemaining, int low, int high)
		{
			//Initial start is also initial cooldown
			EventManager.Instance.OnNewDayPassed += AdvanceDay;
			DaysRemaining = daysRemaining;

			DaysRange[0] = low;
			DaysRange[1] = high;
		}

		~TriggerEventDaysRemainingObj()
		{
			EventManager.Instance.OnNewDayPassed -= AdvanceDay;
		}

		/// <summary>
		/// Counts down by one per day and holds at zero, so a long wait never leaves a negative
		/// count.
		/// </summary>
		private void AdvanceDay()
		{
			DaysRemaining--;
			if (DaysRemaining < 0)
			{
				DaysRemaining = 0;
			}
		}

		/// <summary>
		/// Uses the integer overload of Random.Range, which excludes the upper bound: (50, 75)
		/// yields 50 to 74, while (30, 30) returns 30.
		/// </summary>
		public void ResetEvent()
		{
			DaysRemaining = UnityEngine.Random.Range(DaysRange[0], DaysRange[1]);			
		}
	}

	/// <summary>
	/// One cooldown object per trigger, created in Awake; TriggerScriptedScene reads it and
	/// GetScriptedScene resets it.
	/// </summary>
	Dictionary<ScriptedEventTriggers, TriggerEventDaysRemainingObj> TriggerEventDaysRemaining = new Dictionary<ScriptedEventTriggers, TriggerEventDaysRemainingObj>();


	/// <summary>
	/// Events grouped by trigger, then by priority key; the SortedList keeps keys ascending, and
	/// GetScriptedScene walks them from the highest down.
	/// </summary>
	Dictionary<ScriptedEventTriggers, SortedList<int, List<ScriptedEventObject>>> mScriptedScenes = new Dictionary<ScriptedEventTriggers, SortedList<int, List<ScriptedEventObject>>>();

	/// <summary>
	/// Every registered event keyed by EventNameId; this is the lookup used for names, saving and
	/// loading.
	/// </summary>
	Dictionary<string, ScriptedEventObject> AllScriptedScenes = new Dictionary<string, ScriptedEventObject>();

	/// <summary>
	/// Event names keyed by tag with an optional "Lock.", "Door.", "Key." or "BlockedPath." prefix,
	/// filled in AddEvent and read when dungeon event pools are built.
	/// </summary>
	Dictionary<string, List<string>> ScriptedScenesByTag = new Dictionary<string, List<string>>();

	/// <summary>
	/// Names passed to RemoveEventFromFutureUse; saved so that LoadData can apply the same removals
	/// again.
	/// </summary>
	List<string> EventsThatHaveBeenRemoveFromActiveUse = new List<string>();

	/// <summary>
	/// NPC objects spawned for the running scene; "[npcN]" names in GetCharacter index into this
	/// list.
	/// </summary>
	public List<GameObject> NpcCharactersForCurrentEvent = new List<GameObject>();
	/// <summary>
	/// Names of every event that has started, in order; PreviousNodes and DisqualifyingNodes checks
	/// read it.
	/// </summary>
	List<string> ScriptedEventsRunPreviously = new List<string>();
	[SerializeField]
	List<GameObject> AnimationsContainer = new List<GameObject>();
	Dictionary<string, GameObject> Animations = new Dictionary<string, GameObject>();

	//only used for debug reasons!
	List<string> AllowOnlyEventsFromThisQuest = new List<string>();

	/// <summary>
	/// An event name plus the absolute day on which it should be enabled.
	/// </summary>
	public class QueuedEvent
	{
		public string name;
		public int day;
	}

	List<QueuedEvent> EventsQueued = new List<QueuedEvent>();
	public void Awake()
	{
		// The serialized container is read by position, so it needs at least three entries in this
		// order.
		Animations["SmokeBomb"] = AnimationsContainer[0];
		Animations["Tempest"] = AnimationsContainer[1];
		Animations["FloorExplosion"] = AnimationsContainer[2];

		// Creates an empty priority table and a zero-day cooldown for each trigger value from
		// ENTER_TOWN_HUB up to 20, so the dictionary lookups elsewhere find an entry.
		int enumLength = 21;
		for (int i = (int)ScriptedEventTriggers.ENTER_TOWN_HUB; i < enumLength; ++i)
		{
			mScriptedScenes[(ScriptedEventTriggers)i] = new SortedList<int, List<ScriptedEventObject>>();
			TriggerEventDaysRemaining[(ScriptedEventTriggers)i] = new TriggerEventDaysRemainingObj(0, 0, 0);
		}

		// Replaces the default cooldowns for the listed triggers: the first number is the starting
		// wait, the other two are the reset range. ON_COMPANY_MOMENT starts at 30 days and later
		// resets to 60 to 89.
		TriggerEventDaysRemaining[ScriptedEventTriggers.ENTER_TOWN_HUB] = new TriggerEventDaysRemainingObj(0, 0, 0);
		TriggerEventDaysRemaining[ScriptedEventTriggers.TRAVELING_ON_WORLD_MAP] = new TriggerEventDaysRemainingObj(0, 50, 75);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ENCOUNTER_ON_WORLD_MAP] = new TriggerEventDaysRemainingObj(0, 3, 5);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ON_COMPANY_MOMENT] = new TriggerEventDaysRemainingObj(30, 60, 90);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ENTER_INN] = new TriggerEventDaysRemainingObj(0, 10, 30);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ON_RETIREMENT] = new TriggerEventDaysRemainingObj(0, 0, 0);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ON_LEAVE_BAD_TERMS] = new TriggerEventDaysRemainingObj(0, 30, 30);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ON_LEAVE_GOOD_TERMS] = new TriggerEventDaysRemainingObj(0, 30, 30);
		TriggerEventDaysRemaining[ScriptedEventTriggers.ON_ALLY_DEATH] = new TriggerEventDaysRemainingObj(0, 0, 0);
		TriggerEventDaysRemaining[ScriptedEventTriggers.GAME_OVER] = new TriggerEventDaysRemainingObj(0, 0, 0);
	}

	/// <summary>
	/// Draws a fresh cooldown for the trigger from its configured range.
	/// </summary>
	public void ResetEventTrigger(ScriptedEventTriggers t)
	{
		TriggerEventDaysRemaining[t].ResetEvent();
	}

	/// <summary>
	/// Unknown event names give TileEventIcon.None.
	/// </summary>
	public TileEventIcon GetIconForEvent(string scriptedEvent)
	{
		ScriptedEventObject obj;
		if (AllScriptedScenes.TryGetValue(scriptedEvent, out obj))
		{
			return obj.EventIcon;
		}
		return TileEventIcon.None;
	}

	public void SetDaysRemainingForTrigger(ScriptedEventTriggers trigger, int days)
	{
		// Values above 90 are not capped; they become 0, so 120 days makes the trigger ready at
		// once.
		if (days > 90)
		{
			Debug.LogWarning("Tried to change a trigger to a really high day. if we meant to then we\'ll need to up this value in code from 90");
			days = 0;
		}

		TriggerEventDaysRemaining[trigger].DaysRemaining = days;
	}

	public void OnEventToChangeCooldown(string eventName)
	{
		// Only "characterMurdered" is handled: it makes a company moment possible after one more
		// day passes.
		if (eventName == "characterMurdered")
		{
			TriggerEventDaysRemaining[ScriptedEventTriggers.ON_COMPANY_MOMENT].DaysRemaining = 1;
		}
	}

	public void SetAllowOnlyEventsFromThisQuest(string questName)
	{
		// Quotes and backslashes are stripped, then the string is split on commas without
		// trimming, so "a, b" stores "a" and " b".
		questName = questName.Replace("\"", "");
		questName = questName.Replace("\\", "");
		AllowOnlyEventsFromThisQuest = new List<string>();
		if (questName != "")
		{
			AllowOnlyEventsFromThisQuest.AddRange(questName.Split(','));
		}
	}

	public bool CheckIfAllowedEventsFromQuest(string questName)
	{
		// An empty filter lets every quest through.
		if (AllowOnlyEventsFromThisQuest.Count == 0)
			return true;

		return AllowOnlyEventsFromThisQuest.Contains(questName);
	}

	public void PlayAnimationEffect(string name, Vector3 pos)
	{
		// Unknown effect names are ignored. Known ones are parented under the object tagged
		// DungeonFloor and placed at pos.
		if (Animations.ContainsKey(name))
		{
			GameObject go = Instantiate(Animations[name]);
			go.transform.SetParent(GameObject.FindGameObjectWithTag("DungeonFloor").transform);
			go.transform.position = pos;
		}
	}

	public void MoveNpc(BaseUnitStageObject stageObj, Vector3 dx, float speed = 1f)
	{
		// A zero speed would divide by zero in the duration below, so it becomes 0.1.
		if (speed == 0) speed = 0.1f;

		Vector3 pos = stageObj.transform.position + dx;

		// Frees the cell the NPC is leaving; an NPC without a cell is first given the cell closest
		// to where it stands.
		if (stageObj.Cell != null)
		{
			stageObj.Cell.SetOccupiedObject(null);
		}
		else
		{
			stageObj.Cell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(stageObj.transform.position);
		}

		stageObj.GetAnimator().Play("Idle", 0);

		// Duration is distance / 300 / speed: 600 units at speed 1 takes 2, and at speed 2 takes
		// 1.
		Cell c = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(pos);
		stageObj.MoveToNewLocationGradually(c, Vector2.Distance(c.transform.position, stageObj.transform.position) / 300f / speed);
	}

	/// <summary>
	/// Stores an absolute day: with current day 10 and days 5, the event is enabled on the first
	/// day-passed event at day 15 or later.
	/// </summary>
	public void QueueEvent(string name, int days)
	{
		QueuedEvent qe = new QueuedEvent();
		qe.name = name;
		qe.day = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
		EventsQueued.Add(qe);
	}

	public bool IsEventRunning { get; private set; }

	public void OnEnable()
    {
		EventManager.Instance.OnScriptedSceneUiPanelClose += CloseScriptedUiPanel;
		EventManager.Instance.OnNewDayPassed += Instance_OnNewDayPassed;
	}

	/// <summary>
	/// Enables each queued event whose day has come and drops it from the queue. The index steps
	/// back after RemoveAt so the entry that moves into the freed slot is still checked.
	/// </summary>
	private void Instance_OnNewDayPassed()
	{
		int day = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		for (int i = 0; i < EventsQueued.Count; ++i)
		{
			if (day >= EventsQueued[i].day)
			{
				//enable the event
				ScriptedEventObject obj = AllScriptedScenes[EventsQueued[i].name];
				if (obj != null)
				{
					obj.SetEnabled(true);
				}

				//remove from queue
				EventsQueued.RemoveAt(i);
				i--;
			}
		}
	}

	public void OnDisable()
    {
		EventManager.Instance.OnScriptedSceneUiPanelClose -= CloseScriptedUiPanel;
		EventManager.Instance.OnNewDayPassed -= Instance_OnNewDayPassed;

	}

	/// <summary>
	/// Runs when the scripted scene panel closes. In dungeon combat it refocuses the camera on the
	/// unit whose turn it is, then clears the event NPCs and returns to the state stored when the
	/// scene started.
	/// </summary>
	void CloseScriptedUiPanel()
	{
		if (GameSceneManager.Instance != null && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance != null && CombatEngineTIO.Instance.IsCombatActive)
		{
			CameraAnimManager.Instance.AddCameraFocus(CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.GetCameraFocusPosition(), 0.3f, 0.3f);
		}
		NpcCharactersForCurrentEvent = new List<GameObject>();
		IsEventRunning = false;
		StateManager.Instance.ChangeGameState(mPreviousState);
	}

	/// <summary>
	/// Returns a random agreeing line when the character has the traits, a random objecting line
	/// when it has traits that conflict with them, and an empty string otherwise.
	/// </summary>
	public string GetReaction(List<CharacterTrait> traits, BaseClass character)
	{
		string[] badReactions = { "I can\'t agree to this.", "This seems unwise.", "Why should we concern ourselves with this?", "Ughhhh", "Hmmmm...", "Not the decision I would have made.", "Terrible..." };
		string[] goodReactions = { "Great idea.", "I agree.", "Splendid.", "Excellent!", "Very good.", "Right away.", "A fine idea.", "I concur.", "Agreed." };

		string reaction = "";

		if (character.HasTraits(traits))
		{
			return goodReactions[UnityEngine.Random.Range(0, goodReactions.Length)];
		}	

		//check for "no" responses
		List<CharacterTrait> counterTraits = new List<CharacterTrait>();
		for (int i = 0; i < traits.Count; ++i)
		{
			counterTraits.AddRange(CharacterTraitObject.GetConflictingTraits(traits[i]));
		}

		if (character.HasTraits(counterTraits))
		{
			return badReactions[UnityEngine.Random.Range(0, badReactions.Length)];
		}
		return reaction;
	}

	/// <summary>
	/// Like GetReaction but returns the category. traitsWeHave holds the matched traits for
	/// Positive, the matched conflicting traits for Negative, and the empty conflict result for
	/// Neutral.
	/// </summary>
	public DialogueReactionType GetReactionType(List<CharacterTrait> traits, BaseClass character, out List<CharacterTrait> traitsWeHave)
	{
		traitsWeHave = character.GetTraitsWeHaveFromList(traits);
		if (traitsWeHave.Count > 0)
		{
			return DialogueReactionType.Positive;
		}

		//check for "no" responses
		List<CharacterTrait> counterTraits = new List<CharacterTrait>();
		for (int i = 0; i < traits.Count; ++i)
		{
			counterTraits.AddRange(CharacterTraitObject.GetConflictingTraits(traits[i]));
		}

		traitsWeHave = character.GetTraitsWeHaveFromList(counterTraits);
		if (traitsWeHave.Count > 0)
		{
			return DialogueReactionType.Negative;
		}

		return DialogueReactionType.Neutral;
	}

	/// <summary>
	/// Indices past the end are ignored. The NPC is barred from combat in the event, its cell is
	/// freed and its object destroyed, but the list is not shortened, so later "[npcN]" indices
	/// keep pointing at the same NPCs.
	/// </summary>
	public void RemoveNpcFromCurrentEvent(int index)
    {
		if (index < Instance.NpcCharactersForCurrentEvent.Count)
        {
			NpcEventManager.Instance.AllowNpcInCombatInCurrentEvent(index, false);
			BaseUnitStageObject so = Instance.NpcCharactersForCurrentEvent[index].GetComponent<BaseUnitStageObject>();
			Cell c = so.Cell;
			if (c != null)
			{
				so.Cell.SetOccupiedObject(null);
			}

			GameObject.Destroy(Instance.NpcCharactersForCurrentEvent[index].gameObject);
		}
	}

	/// <summary>
	/// Registers an event in three places: its trigger and priority bucket, the name lookup, and
	/// the tag index. A repeated EventNameId replaces the name lookup entry after logging an error.
	/// </summary>
	public void AddEvent(ScriptedEventObject obj)
	{
		if (!mScriptedScenes[obj.ScriptedTrigger].ContainsKey(obj.Priority))
		{
			mScriptedScenes[obj.ScriptedTrigger][obj.Priority] = new List<ScriptedEventObject>();
		}
		
		mScriptedScenes[obj.ScriptedTrigger][obj.Priority].Add(obj);


		if (AllScriptedScenes.ContainsKey(obj.EventNameId))
		{
			Debug.LogError(obj.EventNameId + " EventNameId is already in the dictionary! Overwritting previous one");
		}
		AllScriptedScenes[obj.EventNameId] = obj;

		// The prefix is chosen from the lowercased name in the order lock, door, key, blockedpath,
		// so only the first match is used. For example, an event named "Door.Cave1" with tag
		// "Cave" is indexed under "Door.Cave".
		string prefix = "";
		if (obj.EventNameId.ToLowerInvariant().Contains("lock."))
		{
			prefix = "Lock.";
		}
		else if (obj.EventNameId.ToLowerInvariant().Contains("door."))
		{
			prefix = "Door.";
		}
		else if (obj.EventNameId.ToLowerInvariant().Contains("key."))
		{
			prefix = "Key.";
		}
		else if (obj.EventNameId.ToLowerInvariant().Contains("blockedpath."))
		{
			prefix = "BlockedPath.";
		}

		for (int i = 0; i < obj.TriggerReqTags.Count; ++i)
		{
			if (!ScriptedScenesByTag.ContainsKey(prefix + obj.TriggerReqTags[i]))
			{
				ScriptedScenesByTag[prefix+obj.TriggerReqTags[i]] = new List<string>();
			}
			ScriptedScenesByTag[prefix+obj.TriggerReqTags[i]].Add(obj.EventNameId);
		}
	}

	/// <summary>
	/// Per-dungeon draw pools, rebuilt by InitRepeatableEventsForCurrentDungeon and consumed from
	/// the front by the GetRepeatable methods.
	/// </summary>
	List<ScriptedEventObject> RepeatableEventsForCurrentDungeon = new List<ScriptedEventObject>();
	List<ScriptedEventObject> PositiveEventsForCurrentDungeon = new List<ScriptedEventObject>();
	List<ScriptedEventObject> RepeatableDoorEventsForCurrentDungeon = new List<ScriptedEventObject>();
	List<ScriptedEventObject> RepeatableKeyEventsForCurrentDungeon = new List<ScriptedEventObject>();

	/// <summary>
	/// Builds the shuffled pools for a dungeon from its tags. Each candidate must suit the current
	/// tileset, be available, and have every TriggerReqTags entry among the dungeon's tags. The
	/// first pass uses unprefixed tags, and the next two use "Door." and "Key." tags.
	/// </summary>
	public void InitRepeatableEventsForCurrentDungeon(List<string> tags)
	{
		PositiveEventsForCurrentDungeon = new List<ScriptedEventObject>();
		RepeatableEventsForCurrentDungeon = new List<ScriptedEventObject>();
		List<string> tagsCopy = new List<string>(tags);
		for(int i=0;i<tags.Count;i++)
        {
			tagsCopy.Add("Lock."+tags[i]);
		}
		TileSetType currentTileSet = TioDungeons.Instance.GetCurrentTileSettingsDetails().Type;
		foreach (string tag in tags)
		{
			// A name already in the pool is skipped, so an event listed under several dungeon tags
			// is added at most once.
			if (ScriptedScenesByTag.TryGetValue(tag, out List<string> eventNames))
			{
				foreach (string ev in eventNames)
				{
					if (!RepeatableEventsForCurrentDungeon.Contains(AllScriptedScenes[ev]))
					{
						//skip ones that dont match tileset
						bool canFireForTileset = true;
						// An empty RequiredTileset, or one containing TileSetType.none, means any
						// tileset is acceptable.
						if (AllScriptedScenes[ev].RequiredTileset.Count > 0 && !AllScriptedScenes[ev].RequiredTileset.Contains(TileSetType.none))
						{
							if (!AllScriptedScenes[ev].RequiredTileset.Contains(currentTileSet))
							{
								canFireForTileset = false;
							}
						}
						if (canFireForTileset)
						{
							if (AllScriptedScenes[ev].IsAvailable)
							{
								bool isAllowed = true;
								foreach (string reqTag in AllScriptedScenes[ev].TriggerReqTags)
								{
									if (!tags.Contains(reqTag))
									{
										isAllowed = false;
										break;
									}
								}
								if (isAllowed)
								{
									// Positive events get their own pool so
									// GetRepeatableEventForDungeon can hand them out on request.
									if (AllScriptedScenes[ev].EventClassification == EventClassificationEnum.Positive)
									{
										PositiveEventsForCurrentDungeon.Add(AllScriptedScenes[ev]);
									}
									else
									{
										RepeatableEventsForCurrentDungeon.Add(AllScriptedScenes[ev]);
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// A tag with no events is only logged, and the remaining tags are still processed.
				Debug.LogWarning("No events with tag " + tag);
			}
		}

		// Door events are looked up under "Door." + tag and use the same tileset, availability and
		// tag checks; a tileset mismatch skips to the next name.
		RepeatableDoorEventsForCurrentDungeon = new List<ScriptedEventObject>();
		foreach (string tag in tags)
		{
			string prefix = "Door." + tag;
			if (ScriptedScenesByTag.TryGetValue(prefix, out List<string> eventNames))
			{
				foreach (string ev in eventNames)
				{
					if (!RepeatableDoorEventsForCurrentDungeon.Contains(AllScriptedScenes[ev]))
					{
						if (AllScriptedScenes[ev].RequiredTileset.Count > 0 && !AllScriptedScenes[ev].RequiredTileset.Contains(TileSetType.none))
						{
							if (!AllScriptedScenes[ev].RequiredTileset.Contains(currentTileSet))
							{
								continue;
							}
						}


						if (AllScriptedScenes[ev].IsAvailable)
						{
							bool isAllowed = true;
							foreach (string reqTag in AllScriptedScenes[ev].TriggerReqTags)
							{
								if (!tags.Contains(reqTag))
								{
									isAllowed = false;
									break;
								}
							}
							if (isAllowed)
							{
								RepeatableDoorEventsForCurrentDungeon.Add(AllScriptedScenes[ev]);
							}
						}
					}
				}
			}
		}


		// Key events are looked up under "Key." + tag with the same checks as the door pool.
		RepeatableKeyEventsForCurrentDungeon = new List<ScriptedEventObject>();
		foreach (string tag in tags)
		{
			string prefix = "Key." + tag;
			if (ScriptedScenesByTag.TryGetValue(prefix, out List<string> eventNames))
			{
				foreach (string ev in eventNames)
				{
					if (!RepeatableKeyEventsForCurrentDungeon.Contains(AllScriptedScenes[ev]))
					{
						bool check = true;
						if (AllScriptedScenes[ev].RequiredTileset.Count > 0 && !AllScriptedScenes[ev].RequiredTileset.Contains(TileSetType.none))
						{
							if (!AllScriptedScenes[ev].RequiredTileset.Contains(currentTileSet))
							{
								check = false;
							}
						}
						if (check && AllScriptedScenes[ev].IsAvailable)
						{
							bool isAllowed = true;
							foreach (string reqTag in AllScriptedScenes[ev].TriggerReqTags)
							{
								if (!tags.Contains(reqTag))
								{
									isAllowed = false;
									break;
								}
							}
							if (isAllowed)
							{
								RepeatableKeyEventsForCurrentDungeon.Add(AllScriptedScenes[ev]);
							}
						}
					}
				}
			}
		}

		// Shuffling makes the front-of-list draws below random for each dungeon.
		Utility.Shuffle(RepeatableEventsForCurrentDungeon);
		Utility.Shuffle(RepeatableKeyEventsForCurrentDungeon);
		Utility.Shuffle(RepeatableDoorEventsForCurrentDungeon);
		Utility.Shuffle(PositiveEventsForCurrentDungeon);
	}

	/// <summary>
	/// Returns "" when the pool is empty. The last remaining key event is never removed, so once
	/// one is left it is returned on every call.
	/// </summary>
	public string GetRepeatableKeyEventForDungeon()
	{
		if (RepeatableKeyEventsForCurrentDungeon.Count > 0)
		{
			string eventRet = RepeatableKeyEventsForCurrentDungeon[0].EventNameId;
			if (RepeatableKeyEventsForCurrentDungeon.Count > 1)
			{
				RepeatableKeyEventsForCurrentDungeon.RemoveAt(0);
			}
			return eventRet;
		}
		return "";
	}

	/// <summary>
	/// Same draw rule as the key pool: the final door event stays and repeats.
	/// </summary>
	public string GetRepeatableDoorEventForDungeon()
	{
		if (RepeatableDoorEventsForCurrentDungeon.Count > 0)
		{
			string eventRet = RepeatableDoorEventsForCurrentDungeon[0].EventNameId;
			if (RepeatableDoorEventsForCurrentDungeon.Count > 1)
			{
				RepeatableDoorEventsForCurrentDungeon.RemoveAt(0);
			}
			return eventRet;
		}
		return "";
	}
	/// <summary>
	/// A Positive request takes from the positive pool while it has entries; otherwise, or for
	/// other types, it takes from the general pool. Both pools shrink on every draw and give ""
	/// once empty.
	/// </summary>
	public string GetRepeatableEventForDungeon(EventClassificationEnum type)
	{
		if(type == EventClassificationEnum.Positive && PositiveEventsForCurrentDungeon.Count>0)
        {
			string eventRet = PositiveEventsForCurrentDungeon[0].EventNameId;
			PositiveEventsForCurrentDungeon.RemoveAt(0);
			return eventRet;
		}

		if (RepeatableEventsForCurrentDungeon.Count > 0)
		{
			string eventRet = RepeatableEventsForCurrentDungeon[0].EventNameId;
			RepeatableEventsForCurrentDungeon.RemoveAt(0);
			return eventRet;
		}
		return "";
	}

	public static int GetEnumFromScriptedEventTriggerString(string text)
	{
		return 0;
	}

	public static int GetEnumFromScriptedEventReqTagString(string text)
	{
		return 0;
	}

	public void ShowScriptedEvent(string eventName)
	{
		ShowScriptedEvent(eventName, null);
	}

	/// <summary>
	/// Plays a named event directly, without cooldown or condition checks. Quotes are stripped from
	/// the name. An empty or unknown name logs an error and returns control to the dungeon tile
	/// view or player control.
	/// </summary>
	public void ShowScriptedEvent(string eventName, CachedQuest questAssociated)
	{
		eventName = eventName.Replace("\"", "");
		Debug.Log("Playing the scripted event " + eventName);
		NpcCharactersForCurrentEvent = new List<GameObject>();

		// During a debug simulation nothing is shown, but the NPC list has already been cleared.
		if (WorldInfo.IS_DEBUG_SIMMING)
		{
			return;
		}

		if (eventName == "")
		{
			Debug.LogError("Tried to show an event but it doesnt exist " + eventName);
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
			{
				StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
			}
			else
			{
				StateManager.Instance.ChangeGameState(GameState.PlayerControl);
			}
			return;
		}

		AllScriptedScenes.TryGetValue(eventName, out ScriptedEventObject obj);
		if (obj == null)
		{
			Debug.LogError("Tried to show an event but it doesnt exist " + eventName);
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
			{
				StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
			}
			else
			{
				StateManager.Instance.ChangeGameState(GameState.PlayerControl);
			}
			return;
		}

		PlayScriptedScene(obj, questAssociated);
		Debug.Log("obj.CharactersInvoled.Count " + obj.CharactersInvolved.Count);

		// An event with no chosen characters gets the living party in a dungeon or the roster
		// elsewhere, shuffled.
		if (obj.CharactersInvolved.Count == 0)
		{
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
			{
				obj.CharactersInvolved.AddRange(new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, false)));
			}
			else
			{
				obj.CharactersInvolved.AddRange(new List<BaseClass>(GuildManager.Instance.GetRoster(true)));
			}
		
			// When the first requirement's data contains "nonspecial" and the shuffle put a
			// character with a SpecialId first, that character is moved to the end of the list.
			bool doShuffle = true;
			if (obj.Requirements.Count > 0 && obj.Requirements[0] != null && obj.Requirements[0].Data.ToLowerInvariant().Contains("nonspecial"))
			{
				doShuffle = false;
			}
			Utility.Shuffle(obj.CharactersInvolved);

			if (!doShuffle && obj.CharactersInvolved.Count>0 && obj.CharactersInvolved[0].SpecialId.Count > 0)
			{
				//move the main character to the back of the Charactersinvolved list.
				BaseClass ch = obj.CharactersInvolved[0];
				obj.CharactersInvolved.RemoveAt(0);
				obj.CharactersInvolved.Add(ch);
			}
		}
	}

	/// <summary>
	/// Returns true only when the trigger's cooldown has run out and a qualifying event was found
	/// and started. The cooldown reset happens inside GetScriptedScene when an event qualifies.
	/// </summary>
	public bool TriggerScriptedScene(ScriptedEventTriggers trigger)
	{
		Debug.Log("TriggerScriptedScene = " + trigger);
		if (WorldInfo.IS_DEBUG_SIMMING || GameSceneManager.Instance.IsChangingScenes)
		{
			return false;
		}

		if (TriggerEventDaysRemaining[trigger].DaysRemaining <= 0)
		{
			ScriptedEventObject obj = GetScriptedScene(trigger);

			if (obj != null)
			{
				Debug.Log("Searched for an event and found " + obj.EventNameId);

				PlayScriptedScene(obj);
			}
			else
			{
				Debug.Log("Unable to find an event that was ready for this trigger. But  that's ok.");
			}

			Debug.Log("We found an event " + (obj != null));
			return obj != null;
		}

		Debug.Log("TriggerScriptedScene was called but need to wait for more days to pass before this one can trigger again");
		return false;
	}

	private void PlayScriptedScene(ScriptedEventObject obj)
	{
		PlayScriptedScene(obj, null);
	}

	/// <summary>
	/// Nothing starts for a null event or right after a game over.
	/// </summary>
	private void PlayScriptedScene(ScriptedEventObject obj, CachedQuest questAssociated)
	{
		if (obj != null && !SystemsManager.Instance.JustHitGameOver)
		{
			StartCoroutine(EventFinishedSettingUp(obj, questAssociated));
		}
	}

	/// <summary>
	/// Takes the event out of its trigger's priority bucket and sets its trigger to NONE, so
	/// GetScriptedScene no longer offers it. The event stays in the name lookup, so it can still be
	/// shown by name.
	/// </summary>
	public void RemoveEventFromFutureUse(string eventName)
	{
		var e = AllScriptedScenes[eventName];
		if (mScriptedScenes[e.ScriptedTrigger].TryGetValue(e.Priority, out List<ScriptedEventObject> events))
		{
			if (events.Contains(e))
            {
				events.Remove(e);
			}
		}

		e.UpdateTrigger(ScriptedEventTriggers.NONE);
		EventsThatHaveBeenRemoveFromActiveUse.Add(eventName);
	}
	/// <summary>
	/// Stops the world simulation, then polls every 0.1 seconds while the loader forces a pause.
	/// When no pause is forced it reaches the hand-off in the same frame.
	/// </summary>
	IEnumerator EventFinishedSettingUp(ScriptedEventObject eventObject, CachedQuest questAssociated)
	{
		WorldInfo.Instance.StopSim();
		Debug.Log("Preparing to show event, ensuring world sim has stopped.");

		while (QuestAndDialogueLoader.Instance.ForceScriptToPause)
        {
			Debug.Log("ScriptedEvent has been forced to pause..");
			yield return new WaitForSeconds(0.1f);
		}

		// Recorded before playback so PreviousNodes and DisqualifyingNodes checks see it from now
		// on.
		ScriptedEventsRunPreviously.Add(eventObject.EventNameId);

		QuestAndDialogueLoader.Instance.PlayScriptedEvent(eventObject, questAssociated);
		IsEventRunning = true;

		// The state is read before switching to ScriptedEvent; in the reverse order
		// CloseScriptedUiPanel would restore the scripted state itself.
		mPreviousState = StateManager.Instance.CurrentGameState;
		StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
	}

	/// <summary>
	/// Splits the quest's MetaData on commas, and each part containing "RequiredCity:" becomes the
	/// event's TriggerMetaData with that label removed, so the last such part wins. The
	/// ENTER_TOWN_HUB check in GetScriptedScene compares this value with the current city.
	/// </summary>
	public void GrabQuestDataForEvent(string eventNode, string questNode)
	{
		ScriptedEventObject thisObj = AllScriptedScenes[eventNode];
		if (thisObj != null)
		{
			var quest = QuestEngine.Instance.GetQuestByNodeName(questNode);
			if (quest != null)
			{
				var str = quest.MetaData;
				var parts = str.Split(',');
				foreach (string s in parts)
				{

					str = s;
					if (str.Contains("RequiredCity:"))
					{
						thisObj.TriggerMetaData = str.Replace("RequiredCity:", "");
					}
				}
			}
		}
	}

	/// <summary>
	/// Shuffles the events inside each priority bucket, so ties between events of equal priority
	/// resolve differently. The priority order itself is unchanged.
	/// </summary>
	public void RandomizeEventOrder()
	{
		int enumLength = 21;
		for (int i = (int)ScriptedEventTriggers.ENTER_TOWN_HUB; i < enumLength; ++i)
		{
			foreach (List<ScriptedEventObject> l in mScriptedScenes[(ScriptedEventTriggers)i].Values)
			{
				Utility.Shuffle(l);
			}
		}
	}

	public void FinishedLoading()
	{
	}


    /// <summary>
    /// Writes each event's GroupName on its own line to a file path relative to the working
    /// directory.
    /// </summary>
    public void DebugWriteEventsToFile(List<ScriptedEventObject> obs)
    {
		List<string> a = new List<string>();
		foreach (var ob in obs)
        {
			a.Add(ob.GroupName);
        }
		System.IO.File.WriteAllLines("ScriptedEventNodes.txt", a);
	}

	/// <summary>
	/// Walks the trigger's priority buckets from the highest key down and returns the first
	/// available event that passes every check below. Passing also resets the trigger's cooldown.
	/// Returns null if nothing qualifies, and each failed check just moves on to the next
	/// candidate.
	/// </summary>
	private ScriptedEventObject GetScriptedScene(ScriptedEventTriggers trigger)
	{
		List<ScriptedEventObject> ScriptedEventObjectToRun = new List<ScriptedEventObject>();

		bool shouldRun = false;
		for (int i = mScriptedScenes[trigger].Keys.Count - 1; i >= 0; --i)
		{
			//filter out ones with cooldown
			List<ScriptedEventObject> copyOfEvents = mScriptedScenes[trigger].Values[i].Where(a => a.IsAvailable).ToList();

			List<WorldEventsMissionsGeneratedEnum> catToCheck = GuildManager.Instance.GetEventRelatedMissionsToRegion();

			for (int j = 0; j < copyOfEvents.Count; j++)
			{
				//basic req
				bool canRun = true;

				
				// With OnlyNeed1RegionalEvent, one listed activity present in the region is
				// enough; otherwise every listed activity must be present.
				if (copyOfEvents[j].RequiredRegionalActivity.Count > 0)
				{
					if (copyOfEvents[j].OnlyNeed1RegionalEvent)
					{
						canRun = false;
						foreach (WorldEventsMissionsGeneratedEnum val in copyOfEvents[j].RequiredRegionalActivity)
						{
							if (catToCheck.Contains(val))
							{
								canRun = true;
								break;
							}
						}
					}
					else
					{
						foreach (WorldEventsMissionsGeneratedEnum val in copyOfEvents[j].RequiredRegionalActivity)
						{
							if (!catToCheck.Contains(val))
							{
								canRun = false;
								break;
							}
						}
					}
				}

				// -1 means no difficulty requirement; any other value must not exceed the guild's
				// current maximum difficulty.
				if (copyOfEvents[j].RequiredMinDifficulty != -1)
				{
					if (GuildManager.Instance.GetCurrentMaxDifficultyWeCanDo() < copyOfEvents[j].RequiredMinDifficulty)
					{
						canRun = false;
					}
				}


				if (canRun)
				{
					// WorldMapTerrainType.Total means any terrain, and the check is skipped while
					// there is no last world map node.
					if (copyOfEvents[j].TerrainType != WorldMapTerrainType.Total)
					{
						if (GuildManager.Instance.LastWorldMapNode != null)
						{
							if (GuildManager.Instance.LastWorldMapNode.Terrain != copyOfEvents[j].TerrainType)
							{
								canRun = false;
							}
						}
					}
				}

				if (canRun)
				{
					if (copyOfEvents[j].RequiredTileset.Count > 0)
					{
						// A real tileset requirement only passes inside a dungeon whose current
						// tileset type is listed.
						if (!copyOfEvents[j].RequiredTileset.Contains(TileSetType.none))
						{
							//can we check outside of the dungeons?
							if (GameSceneManager.Instance.CurrentWorldState != WorldState.DUNGEON)
							{
								canRun = false;
								break;
							}
							else
							{
								canRun = false;
								TilesetDetails curTile = TioDungeons.Instance.GetCurrentTileSettingsDetails();
								if (copyOfEvents[j].RequiredTileset.Contains(curTile.Type))
								{
									canRun = true;
								}
							}
						}
					}
				}



				CachedQuest questThatWasFound = null;
				// A "[TurnIn]" marker is removed from the quest node name and additionally
				// requires the active quest to be COMPLETE_BUT_STILL_ACTIVE.
				if (canRun && copyOfEvents[j].QuestToCheckFor != null && copyOfEvents[j].QuestToCheckFor != "")
				{
					string questNode = copyOfEvents[j].QuestToCheckFor;

					bool mustBeCompletedQuest = false;
					if (copyOfEvents[j].QuestToCheckFor.Contains("[TurnIn]"))
					{
						questNode = questNode.Replace("[TurnIn]", "");
						mustBeCompletedQuest = true;
					}
					
					questThatWasFound = GuildManager.Instance.GetActiveQuestByNodeName(questNode);
					canRun = questThatWasFound != null;
					if(canRun && mustBeCompletedQuest)
                    {
						canRun = (questThatWasFound.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE);
					}

					if (canRun)
					{
						// For world map triggers, the debug quest filter must include the found
						// quest's node name.
						if(trigger == ScriptedEventTriggers.TRAVELING_ON_WORLD_MAP || trigger == ScriptedEventTriggers.ENCOUNTER_ON_WORLD_MAP)
                        {
							if (AllowOnlyEventsFromThisQuest.Count > 0 && !AllowOnlyEventsFromThisQuest.Contains(questThatWasFound.Quest.NodeName))
							{
								canRun = false;
							}
						}

						// Destination arrival events need the current destination to be a dungeon
						// travel destination for the same quest node.
						if (canRun && trigger == ScriptedEventTriggers.ON_QUEST_DESTINATION_ARRIVAL)
						{
							if (GuildManager.Instance.DestinationNode is DungeonTravelDestinationObj)
							{
								if ((GuildManager.Instance.DestinationNode as DungeonTravelDestinationObj).QuestNodeName != questNode)
								{
									canRun = false;
								}
							}
							else
							{
								//a non dungeon travel (aka roaming) destination wont trigger destination arrival events? since they dont have any concept of arrival
								canRun = false;
							}
						}
					}

					//wait to show the event until we are back in the town which is the quest destination
					if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CityViewerController.Instance.IsInCity)
					{
						if (PartyManager.Instance.CurrentCachedQuest == null || PartyManager.Instance.CurrentCachedQuest.Quest.NodeName != copyOfEvents[j].QuestToCheckFor)
						{
							canRun = false;
						}
					}

					if (canRun)
					{
						//save quest data..
						GrabQuestDataForEvent(copyOfEvents[j].EventNameId, copyOfEvents[j].QuestToCheckFor);
					}
				}
				else if (canRun && AllowOnlyEventsFromThisQuest.Count > 0 && trigger != ScriptedEventTriggers.GAME_OVER)
				{
					canRun = false;
				}
				else if(canRun && copyOfEvents[j].CompletedQuestToCheckFor != "")
                {
					string[] quests = copyOfEvents[j].CompletedQuestToCheckFor.Split(',');
					for (int i1 = 0; i1 < quests.Length; i1++)
					{
						if (canRun)
						{
							canRun = GuildManager.Instance.GetAllFinishedQuests().FirstOrDefault(q => q.Quest.NodeName == quests[i1]) != null;
						}
					}
				}

				if (canRun)
				{
					if(copyOfEvents[j].RequiredLoc != "")
                    {
						string reqLoc = copyOfEvents[j].RequiredLoc;
						
						canRun = false;

						// "[destinationCity]" needs a found quest whose turn-in location is the
						// current city while the quest's associated city is a different one.
						if (reqLoc == "[destinationCity]")
						{
							if (questThatWasFound != null)
							{
								string curCityGuid = GuildManager.Instance.GetCurrentCity().UniqueId;
								if (questThatWasFound.TurnInLocation == curCityGuid && questThatWasFound.CityAssociatedWithQuest != null && questThatWasFound.CityAssociatedWithQuest.UniqueId != curCityGuid)
								{
									canRun = true;
								}
							}
							else
							{
								canRun = false;
							}
						}
						else if(reqLoc.Contains("[$"))
                        {
							reqLoc = reqLoc.Replace("[", "").Replace("]", "");
							reqLoc = QuestAndDialogueLoader.Instance.GetVariable(reqLoc);
							canRun = GuildManager.Instance.GetCurrentCity().UniqueId == reqLoc;
						}
						else
						{
							canRun = (GuildManager.Instance.GetCurrentCity().UniqueId == reqLoc);
						}
					}
				}

				if (canRun)
				{
					// Every listed previous event must already have run, and no disqualifying
					// event may have run.
					if(copyOfEvents[j].PreviousNodes.Count > 0)
                    {
						for (int k = 0; k < copyOfEvents[j].PreviousNodes.Count; ++k)
                        {
							if (!ScriptedEventsRunPreviously.Contains(copyOfEvents[j].PreviousNodes[k]))
							{ 
								canRun = false; 
								break;
							}
						}
					}
				}
				if (canRun)
				{
					if (copyOfEvents[j].DisqualifyingNodes.Count > 0)
					{
						for (int k = 0; k < copyOfEvents[j].DisqualifyingNodes.Count; ++k)
						{
							if (ScriptedEventsRunPreviously.Contains(copyOfEvents[j].DisqualifyingNodes[k]))
							{
								canRun = false;
								break;
							}
						}
					}
				}

				if (canRun)
				{
					// The involved characters are rebuilt for each check. Each requirement starts
					// as failing, and the first failure skips the rest; a type not handled below
					// stays failed.
					copyOfEvents[j].CharactersInvolved = new List<BaseClass>();
					//check if it even was setup. Do we have enough valid people for this?
					foreach (ScriptedEventRequirement req in copyOfEvents[j].Requirements)
					{
						if (!canRun)
						{
							break;
						}

						// The pool of characters is fetched again for each requirement: the guild
						// roster outside dungeons, the living party inside.
						IList<BaseClass> availableChars;
						if (GameSceneManager.Instance.CurrentWorldState != WorldState.DUNGEON)
						{
							availableChars = GuildManager.Instance.GetRoster(true);
						}
						else
						{
							availableChars = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, true));
						}

						canRun = false;
						switch (req.Type)
						{
							case ScriptedEventRequirementType.CompanyMoment:
							case ScriptedEventRequirementType.Party:
								// Each comma-separated part must resolve to a character. Matched
								// characters are removed from this requirement's pool and added to
								// the event, and one unmatched part fails the requirement.
								foreach (string part in req.Data.Split(','))
								{
									BaseClass bc = GuildManager.Instance.GetCharacterByReq(part, availableChars, copyOfEvents[j].CharactersInvolved);
									if (bc != null)
									{
										availableChars.Remove(bc);
										copyOfEvents[j].CharactersInvolved.Add(bc);
										canRun = true;
									}
									else
									{
										canRun = false;
										break;
									}
								}
								break;
							case ScriptedEventRequirementType.Trap:
								canRun = true;
								break;
							case ScriptedEventRequirementType.EnemyOfLocalCivilians:
								canRun = true;
								// Passes only while the guild's standing is at or below ENEMIES in
								// the RelationshipStatus ordering.
								if (GuildManager.Instance.GetCurrentCity().CitizenReputationOfGuild.Status > RelationshipStatus.ENEMIES)
								{
									//has to be an enemy of the locals to qualify
									canRun = false;
								}
								break;
							case ScriptedEventRequirementType.EnemyOfLocalHouse:
								canRun = true;
								if (GuildManager.Instance.GetCurrentCity().Ruler.GuildReputation.Status > RelationshipStatus.ENEMIES)
								{
									//has to be an enemy of the locals to qualify
									canRun = false;
								}
								break;
							case ScriptedEventRequirementType.CharacterInjury:
								// Unparsable data counts as tier 0. Passes when any available
								// character has an injury of at least that tier.
								int injuryTierToCheck = 0;
								if (!int.TryParse(req.Data, out injuryTierToCheck))
								{
									Debug.LogWarning("Had a scripted event with an injury requirement that we couldn\'t parse! Setting to tier 0");
									injuryTierToCheck = 0;
								}
								foreach (BaseClass b in availableChars)
								{
									foreach (BodyPartInjuryTier bpit in b.GetInjuries())
									{
										if (bpit.InjuryTier >= injuryTierToCheck)
										{
											canRun = true;
											break;
										}
									}
								}
								break;
						}
					}

					// If the requirements chose nobody, the whole living party, or the roster
					// outside dungeons, is used in shuffled order.
					if(copyOfEvents[j].CharactersInvolved.Count == 0)
                    {
						if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
						{
							copyOfEvents[j].CharactersInvolved.AddRange(new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, false)));
						}
						else
						{
							copyOfEvents[j].CharactersInvolved.AddRange(new List<BaseClass>(GuildManager.Instance.GetRoster(true)));
						}


						Utility.Shuffle(copyOfEvents[j].CharactersInvolved);
					}
				}

				if (canRun && copyOfEvents[j].ScriptedTrigger == ScriptedEventTriggers.ENTER_TOWN_HUB)
				{
					// Town hub events with TriggerMetaData only run in the city whose unique id
					// matches it, compared without regard to case.
					if (copyOfEvents[j].TriggerMetaData != "")
					{
						if (RealmSimManager.Instance.GetCityDetails(CityViewerController.Instance.InsideTownHubScreen.City.UniqueId).UniqueId.ToLowerInvariant() != copyOfEvents[j].TriggerMetaData.ToLowerInvariant())
						{
							canRun = false;
						}
					}
				}

				if (canRun)
				{
					// Random.Range(0, 100) yields 0 to 99, and the roll must not exceed
					// RandomChanceToTrigger: a value of 30 passes on 0 to 30, which is 31 of 100
					// rolls.
					int chance = UnityEngine.Random.Range(0, 100);
					if (chance > copyOfEvents[j].RandomChanceToTrigger)
					{
						Debug.Log("Scripted Event almost fired off but random chance dice roll was too low");
						canRun = false;
					}
				}

				// The first qualifying event ends the search of its bucket, and shouldRun then
				// ends the walk over priorities.
				if (canRun)
				{
					ScriptedEventObjectToRun.Add(copyOfEvents[j]);
					shouldRun = true;
					TriggerEventDaysRemaining[trigger].ResetEvent();
					break;
				}
			}

			if (shouldRun)
			{
				//we found a list of valid scripted events
				//now pick one of the valid scripted events to trigger at random
				break;
			}
		}

		if (!shouldRun)
		{
			return null;
		}
		
		// The loops stop right after adding one event, so the random pick returns that event.
		return ScriptedEventObjectToRun[UnityEngine.Random.Range(0, ScriptedEventObjectToRun.Count)];
	}


	/// <summary>
	/// Forces the Idle state to its end before setting the trigger, and records the trigger on the
	/// stage object. Death and block triggers play the character's sounds. Out of combat, death or
	/// damage on a character that can bleed spawns blood within a random 5 by 5 box around its
	/// centre, parented to this manager.
	/// </summary>
	public void SetAnimTrigger(string character, string trigger)
    {
		BaseUnitStageObject so = GetCharacter(character);
		if (so != null)
		{
			so.LastTriggerUsed = trigger;
			so.GetAnimator().Play("Idle", 0, 1);
			so.GetAnimator().SetTrigger(trigger);
			if (trigger == "IsDead" && so.CharacterClass != null)
            {
				so.CharacterClass.PlayDeathSound();
			}
			if (trigger == "BlockAttack" && so.CharacterClass != null)
			{
				FModSounds.Instance.PlayOneShot(so.CharacterClass.BlockDodgeSoundEffect);
			}
			if (trigger == "IsDead" || trigger == "TakeDamage")
            {
                if (!CombatEngineTIO.Instance.IsCombatActive && so.CharacterClass != null && so.CharacterClass.CanBleed)
                {
                    GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.MEDIUM_AMOUNT, so.GetCenterOfCharacter().position + Utility.RandomPointInBox(new Vector2(5, 5))).transform.SetParent(transform);
                }
			}
		}
	}

	/// <summary>
	/// Returns null for unknown names.
	/// </summary>
	public ScriptedEventObject GetScriptedEventInfo(string obj)
	{
		ScriptedEventObject seo;
		if (AllScriptedScenes.TryGetValue(obj, out seo))
		{
			return seo;
		}

		return null;
	}

	/// <summary>
	/// Aims 65 units above the character. When no character is found the target stays zero, and the
	/// loader's wait flag is cleared at once so the dialogue does not stall.
	/// </summary>
	public void FocusCameraOnCharacter(string character)
	{
		Vector3 focusTarget = Vector3.zero;
		BaseUnitStageObject so = GetCharacter(character);

		if (so != null)
		{
			focusTarget = so.transform.position + new Vector3(0, 65, 0);
		}

		if (focusTarget != Vector3.zero)
		{
			StartCoroutine(_moveCamera(focusTarget));
		}
		else
		{
			//immediately finish the wait
			QuestAndDialogueLoader.Instance.WaitOnCameraFocusToFinish = false;
		}
	}

	/// <summary>
	/// Resolves "[playerN]" to the Nth living party member and "[npcN]" to the Nth event NPC,
	/// clamping N to the last index and using 0 when it does not parse. Names containing
	/// "mainChar0" go to the guild's special character lookup, and anything else gives null.
	/// </summary>
	public BaseUnitStageObject GetCharacter(string character)
	{
		BaseUnitStageObject so = null;
		if (character.Contains("[player"))
		{
			// The number is read from a fixed offset past the seven-character "[player" prefix, so
			// "[player2]" becomes "2].", then "2" once the bracket is removed.
			string number = character.Substring(7).Replace("]", "");
			int index = 0;
			if (!int.TryParse(number, out index))
			{
				index = 0;
			}

			IList<BaseClass> active = PartyManager.Instance.GetCurrentAliveParty(false, true);
			if (index >= active.Count)
			{
				index = active.Count - 1;
			}
			so = active[index].StageObject;
		}
		else if (character.Contains("[npc"))
		{
			// Same parsing with the four-character "[npc" prefix: "[npc3]" becomes 3.
			string number = character.Substring(4).Replace("]", "");
			int index = 0;
			if (!int.TryParse(number, out index))
			{
				index = 0;
			}

			if (index >= Instance.NpcCharactersForCurrentEvent.Count)
			{
				index = Instance.NpcCharactersForCurrentEvent.Count-1;
			}
			// Any lookup error is logged and the result stays null.
			try
			{
				so = Instance.NpcCharactersForCurrentEvent[index].GetComponent<BaseUnitStageObject>();
			}
			catch (Exception e)
			{
				Debug.Log(e.Message);
			}
		}
		else if (character.Contains("mainChar0"))
		{
			so = GuildManager.Instance.GetSpecialCharacter(character).StageObject;
		}

		return so;
	}

	/// <summary>
	/// Turns off the current event's own camera updates, then eases the camera to the target over
	/// distance / 500 seconds: 1000 units takes 2 seconds. A zero distance skips the tween, and the
	/// loader's wait flag is cleared in either case.
	/// </summary>
	IEnumerator _moveCamera(Vector3 position)
	{
		var curEvent = NpcEventManager.Instance.CurrentEvent;
		curEvent.UpdateCamera = false;
		float dist = Vector3.Distance(curEvent.CameraPosition, position);
		Vector3Tween tween = new Vector3Tween();
		if (dist > 0.0f)
		{
			tween.Start(curEvent.CameraPosition, position, dist / 500f, ScaleFuncs.SineEaseInOut);
			while (tween.State == TweenState.Running)
			{
				tween.Update(Time.deltaTime);
				curEvent.CameraPosition = tween.CurrentValue;
				yield return null;
			}
		}

		QuestAndDialogueLoader.Instance.WaitOnCameraFocusToFinish = false;
	}

	/// <summary>
	/// Write order, which LoadData reads back identically: NPC count and entries, event count and
	/// entries, run-history count and names, each trigger's days remaining in dictionary key order,
	/// the debug quest filter, and the removed-event names.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{	
		writer.Write(GlobalEventNpcData.Keys.Count);
		foreach (var i in GlobalEventNpcData)
		{
			i.Value.SaveData(writer);
		}

		writer.Write(AllScriptedScenes.Keys.Count);
		foreach (ScriptedEventObject current in AllScriptedScenes.Values)
		{
			current.SaveData(writer);
		}

		writer.Write(ScriptedEventsRunPreviously.Count);
		foreach (var i in ScriptedEventsRunPreviously)
		{
			writer.Write(i);
		}

		foreach (var i in TriggerEventDaysRemaining.Keys)
		{
			writer.Write(TriggerEventDaysRemaining[i].DaysRemaining);
		}

		writer.Write(AllowOnlyEventsFromThisQuest);

		writer.Write(EventsThatHaveBeenRemoveFromActiveUse);
	}

	/// <summary>
	/// Must run after Awake and after the events have been registered with AddEvent. Saved events
	/// that are not registered are read and discarded, and the trigger days are read in this
	/// dictionary's key order.
	/// </summary>
	public void LoadData(ES2Reader reader)
	{
		int GlobalEventNpcDataCount = reader.Read<int>();
		for (int i = 0; i < GlobalEventNpcDataCount; i++)
		{
			EventNpcData data = new EventNpcData("", "", "", "");
			data.LoadData(reader);
			GlobalEventNpcData[data.IdName] = data;
		}

		int AllScriptedScenesCount = reader.Read<int>();
		for (int i = 0; i < AllScriptedScenesCount; i++)
		{
			ScriptedEventObject.ScriptedEventLoadDataTempHolder data = new ScriptedEventObject.ScriptedEventLoadDataTempHolder();
			data.LoadData(reader);
			if(AllScriptedScenes.ContainsKey(data.EventNodeName))
            {
				// Only the enabled flag, last used day, next usable date and use count are
				// restored onto the registered event.
				AllScriptedScenes[data.EventNodeName].SetEnabled(data.IsEnabled);
				AllScriptedScenes[data.EventNodeName].LastUsedDay = data.LastUsedDay;
				AllScriptedScenes[data.EventNodeName].NextCanUseDate = data.NextCanUseDate;
				AllScriptedScenes[data.EventNodeName].TimesUsed = data.TimesUsed;
			}
		}

		int justRunEventsCount = reader.Read<int>();
		ScriptedEventsRunPreviously = new List<string>();
		for (int i = 0; i < justRunEventsCount; i++)
		{
			ScriptedEventsRunPreviously.Add(reader.Read<string>());
		}

		foreach (var thing in TriggerEventDaysRemaining.Keys)
		{
			TriggerEventDaysRemaining[thing].DaysRemaining = reader.Read<int>();
		}

		AllowOnlyEventsFromThisQuest = reader.ReadList<string>();

		// Removals are applied again through RemoveEventFromFutureUse, which also adds the names
		// back to the removal list, so the next save carries them forward.
		List<string> eventsThatWereRemovedInAddDlc = reader.ReadList<string>();
		for(int i=0;i<eventsThatWereRemovedInAddDlc.Count;i++)
        {
			RemoveEventFromFutureUse(eventsThatWereRemovedInAddDlc[i]);
        }
	}

	/// <summary>
	/// Lists the names of every event still registered under TRAVELING_ON_WORLD_MAP, bucket by
	/// bucket in ascending priority.
	/// </summary>
	public List<string> DEBUG_ALL_TRAVELING_EVENTS()
	{
		List<string> names = new List<string>();
		foreach (List<ScriptedEventObject> l in mScriptedScenes[ScriptedEventTriggers.TRAVELING_ON_WORLD_MAP].Values)
		{
			foreach (var item in l)
            {
				names.Add(item.EventNameId);
            }
		}
		return names;
	}
}
