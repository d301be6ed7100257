/*
 * Registers developer console commands and implements each one as a handler that takes string
 * arguments and returns a text reply for the console. Awake passes Boot.ALLOW_DEBUG to
 * OnEnableDebug, which sets the debug flags, shows or hides the input object, hides the console
 * GUI and, only when debug is on, registers each handler under a command name with
 * ConsoleCommandsRepository. Handlers change game state directly through singletons such as
 * GuildManager, PartyManager, CombatEngineTIO and TioDungeons. The public static fields hold
 * toggles and overrides that the commands write and other code can read. Two handlers start
 * coroutines that step through every world event or every stage prefab of a tileset, closing
 * popups, queuing keyboard events and killing enemies so that each step can move on to the next.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using TIO.Quests;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using TIO.Plugins;
using System;
using UnityEngine.Rendering;

/// <summary>
/// Needs child objects at the paths "Input" and "GUI/ConsoleGUI", because OnEnableDebug looks them
/// up by path during Awake and would fail if either were missing.
/// </summary>
public class ConsoleInitializer : MonoBehaviour
{
	/// <summary>
	/// Starts true; the combatEnabled command changes it only for the inputs "0", "false", "1" or
	/// "true".
	/// </summary>
	public static bool mIsCombatEnabled = true;
	public static bool mShowHitChanceDetails = true;
	/// <summary>
	/// Written by the musicEnabled command: any nonzero integer sets it to true and 0 sets it to
	/// false.
	/// </summary>
	public static bool mMusicEnabled = true;
	/// <summary>
	/// Only ever set to true in this class, by OnEnableDebug(true); nothing here sets it back to
	/// false.
	/// </summary>
	public static bool mDebugEnabled = false;
	/// <summary>
	/// Decides whether the "Input" child is active, and like the debug flag it is only ever raised
	/// here.
	/// </summary>
	public static bool mAllowDebuggerConsole = false;
	/// <summary>
	/// Follows the objectivesShown command, which sets it true only for the argument 1.
	/// </summary>
	public static bool mShowQuestObjective = true;
	/// <summary>
	/// Appended to many replies so that the next console output starts on a new line.
	/// </summary>
	private static string NEWLINE = "\n";
	
	
	/// <summary>
	/// Each of these toggles is set by a console command that treats exactly "1" as true and any
	/// other text as false.
	/// </summary>
	public static bool InjuriesEnabled = true;
	public static bool CameraPanFocusEnabled = true;
	public static bool CameraPanFocusJustOnEnemy = false;
	public static bool AllowPlayerKnockdowns = true;
	public static bool DebugAllowedDeployment = true;
	public static bool AmbushedInCombatEnabled = true;
	public static bool WorldmapCameraEnabled = true;
	public static bool AreWarsEnabled = true;
	/// <summary>
	/// Starts false, and no command in this class changes it.
	/// </summary>
	public static bool AreBountiesEnabled = false;
	/// <summary>
	/// Empty by default; the useLevel command stores its raw argument here without any checking.
	/// </summary>
	public static string FORCE_LEVEL_LAYOUT = "";
	/// <summary>
	/// Set by additionalViolentDeathChance through float.Parse, so any non-numeric input throws and
	/// leaves the old value in place.
	/// </summary>
	public static float AdditionalViolentDeathChanceVar = 0.0f;
	/// <summary>
	/// Tracks the last value sent to showUI; it is stored before the canvases are faded in or out.
	/// </summary>
	public static bool IS_DEBUG_UI_VISIBLE = true;
	
	/// <summary>
	/// Filled by startBattle only while the player is on the world map, just before the debug
	/// battle tileset is loaded.
	/// </summary>
	public static string DebugBattleEncounter = "";
	


	/// <summary>
	/// Turning debug on is one-way: enabled=false skips the flag assignments, so both flags keep
	/// whatever value they already had.
	/// </summary>
	public void OnEnableDebug(bool enabled)
	{
		if (enabled)
		{
			mAllowDebuggerConsole = true;
			mDebugEnabled = true;
		}

		// The input child follows the console flag, so when debug is off at startup the console
		// cannot take any typing.
		base.transform.Find("Input").gameObject.SetActive(mAllowDebuggerConsole);

		// The console GUI always starts hidden, whatever the debug state.
		base.transform.Find("GUI/ConsoleGUI").gameObject.SetActive(false);
			
		
			// Command registration happens only on this path, so with debug off none of the
			// handlers below can be reached from the console.
			if (mDebugEnabled)
			{
                //--------------------------------------------
                // COMBAT
                //--------------------------------------------
                ConsoleCommandsRepository.Instance.RegisterCommand("testDialogue", TestDialogue);

				ConsoleCommandsRepository.Instance.RegisterCommand("combatEnabled", CombatEnabled);
				ConsoleCommandsRepository.Instance.RegisterCommand("debugCombat", DebugCombat);
				// The command name and the handler name differ here, so a search for "addPlayer"
				// will not find a method of that name.
				ConsoleCommandsRepository.Instance.RegisterCommand("addPlayer", AddRandomPartyMember);
				ConsoleCommandsRepository.Instance.RegisterCommand("AddCharacterAtLevel", AddCharacterAtLevel);
				ConsoleCommandsRepository.Instance.RegisterCommand("newDun", GenerateNewDungeonFloor);
				ConsoleCommandsRepository.Instance.RegisterCommand("cameraPanEnabled", CameraPanEnabled);

				ConsoleCommandsRepository.Instance.RegisterCommand("setPartyHp", SetPartyMemberHealth);
				ConsoleCommandsRepository.Instance.RegisterCommand("setPartyFocus", SetPartyMemberFocus);
				// addPartyDebuff is bound to SetPartyDebuf, which always applies a charm rather
				// than a random debuff.
				ConsoleCommandsRepository.Instance.RegisterCommand("addPartyDebuff", SetPartyDebuf);
				ConsoleCommandsRepository.Instance.RegisterCommand("setFPS", SetFPS);

				ConsoleCommandsRepository.Instance.RegisterCommand("showUI", ShowUI);
				ConsoleCommandsRepository.Instance.RegisterCommand("setTurnOrder", SetCombatTurnOrder);
				ConsoleCommandsRepository.Instance.RegisterCommand("musicEnabled", SetMusicEnabled);
                ConsoleCommandsRepository.Instance.RegisterCommand("applyInjury", ApplyInjury);
				// The console name BattlemasterTeachTrait is bound to MaaTeachTrait.
				ConsoleCommandsRepository.Instance.RegisterCommand("BattlemasterTeachTrait", MaaTeachTrait);
				ConsoleCommandsRepository.Instance.RegisterCommand("SendEmissaryToCity", SendEmissaryToCity);
				ConsoleCommandsRepository.Instance.RegisterCommand("SendEmissaryToHouse", SendEmissaryToHouse);
				ConsoleCommandsRepository.Instance.RegisterCommand("PrintBackstory", PrintBackstory);
                ConsoleCommandsRepository.Instance.RegisterCommand("ManualEnemyAi", ManualEnemyAi);
                ConsoleCommandsRepository.Instance.RegisterCommand("objectivesShown", ObjectivesShown);
                ConsoleCommandsRepository.Instance.RegisterCommand("addEnemy", AddEnemy);
                ConsoleCommandsRepository.Instance.RegisterCommand("additionalViolentDeathChance", AdditionalViolentDeathChance);
                ConsoleCommandsRepository.Instance.RegisterCommand("enableInjuries", EnableInjuries);
                // These three handlers share their exact, lower-case names with the commands that
                // call them.
                ConsoleCommandsRepository.Instance.RegisterCommand("cameraPanFocusEnabled", cameraPanFocusEnabled);
                ConsoleCommandsRepository.Instance.RegisterCommand("cameraPanFocusJustOnEnemy", cameraPanFocusJustOnEnemy);
                ConsoleCommandsRepository.Instance.RegisterCommand("allowPlayerKnockdowns", allowPlayerKnockdowns);
                ConsoleCommandsRepository.Instance.RegisterCommand("DungeonComplete", DungeonComplete);
                ConsoleCommandsRepository.Instance.RegisterCommand("PostWorldEvent", PostWorldEvent);
                ConsoleCommandsRepository.Instance.RegisterCommand("modifyHouseOwnerships", ModifyHouseOwnerships);
                ConsoleCommandsRepository.Instance.RegisterCommand("changeTileset", ModifyTileset);
                ConsoleCommandsRepository.Instance.RegisterCommand("addQuestToCurrentCity", AddQuestToCurrentCity);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveTimeMod", GiveTimeMod);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveCoin", GiveCoin);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveItem", GiveItem);
                ConsoleCommandsRepository.Instance.RegisterCommand("addTrait", AddTrait);
                ConsoleCommandsRepository.Instance.RegisterCommand("runEvent", RunEvent);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveFatigue", GiveFatigue);
                ConsoleCommandsRepository.Instance.RegisterCommand("addRepToLocalCity", AddRepToLocalCity);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveRenown", GiveRenown);
                ConsoleCommandsRepository.Instance.RegisterCommand("forceLevelUp", ForceLevelUp);
                ConsoleCommandsRepository.Instance.RegisterCommand("showQuestPop", ShowQuestPop);
                ConsoleCommandsRepository.Instance.RegisterCommand("breakGear", BreakGear);
                ConsoleCommandsRepository.Instance.RegisterCommand("giveAllGear", GiveAllGear);
                ConsoleCommandsRepository.Instance.RegisterCommand("startBattle", StartBattle);
                ConsoleCommandsRepository.Instance.RegisterCommand("skipTutorial", SkipTutorial);
                ConsoleCommandsRepository.Instance.RegisterCommand("travelTo", TravelTo);
                ConsoleCommandsRepository.Instance.RegisterCommand("setBleedOutPips", SetBleedOutPips);
                ConsoleCommandsRepository.Instance.RegisterCommand("setMinCharacterLevel", SetMinCharacterLevel);
                ConsoleCommandsRepository.Instance.RegisterCommand("useLevel", UseLevel);
                ConsoleCommandsRepository.Instance.RegisterCommand("doTilesetTour", DoTilesetTour);
                ConsoleCommandsRepository.Instance.RegisterCommand("forceToRetirement", ForceToRetirement);
                ConsoleCommandsRepository.Instance.RegisterCommand("randomizeRelationships", RandomizeRelationships);
                ConsoleCommandsRepository.Instance.RegisterCommand("playDialogue", playDialogue);
                ConsoleCommandsRepository.Instance.RegisterCommand("doWorldEventsTour", DoWorldEventsTour);
                ConsoleCommandsRepository.Instance.RegisterCommand("setEnemyBrokenState", setEnemyBrokenState);
            
            }
	}


    private void Awake()
    {
        // Runs during Awake, so the console state is decided when the object first loads.
        OnEnableDebug(Boot.ALLOW_DEBUG);
    }

    /// <summary>
    /// Moves the first enemy onto the first grid cell whose ValidHexInCombat is false, taking it
    /// off a playable hex. At least one enemy must be in combat, since every line indexes
    /// GetEnemies()[0].
    /// </summary>
    private string setEnemyBrokenState(params string[] args)
    {
        // The old cell has to be saved first, because the next line overwrites StageObject.Cell
        // and the old cell still has to be told it is empty.
        Cell cellToMove = CombatEngineTIO.Instance.GetEnemies()[0].StageObject.Cell;

        CombatEngineTIO.Instance.GetEnemies()[0].StageObject.Cell = CombatEngineTIO.Instance.CellGrid.Cells.Find(d => d.ValidHexInCombat == false);
        // The old cell is cleared before the new cell takes the occupant, so the stage object is
        // never recorded in two cells at once.
        cellToMove.SetOccupiedObject(null);
        CombatEngineTIO.Instance.GetEnemies()[0].StageObject.Cell.SetOccupiedObject(CombatEngineTIO.Instance.GetEnemies()[0].StageObject);
        // Moves the transform to the new cell's position so the visible model matches the grid
        // data.
        CombatEngineTIO.Instance.GetEnemies()[0].StageObject.transform.position = CombatEngineTIO.Instance.GetEnemies()[0].StageObject.Cell.transform.position;
        return "";
    }

    /// <summary>
    /// Replies at once while the tour runs as a coroutine on this MonoBehaviour, so the tour stops
    /// if this object is disabled or destroyed.
    /// </summary>
    private string DoWorldEventsTour(params string[] args)
    {

        StartCoroutine(_runWorldEvents());

        return "";
    }

    /// <summary>
    /// For each traveling event it shows the event, waits until the game is back on the world map,
    /// closes any popup that is open, queues keyboard input and, during a player turn in a dungeon,
    /// heals the party and kills every enemy so the event can finish.
    /// </summary>
    private IEnumerator _runWorldEvents()
    {
        yield return new WaitForSeconds(1);
        // The event names are copied into a new list, so the loop walks a fixed snapshot.
        List<string> listOfTravelingEventStrings = new List<string>(ScriptedDialogueSceneManager.Instance.DEBUG_ALL_TRAVELING_EVENTS());
        int numLoops = 0;
        for (int j = 0; j < listOfTravelingEventStrings.Count; j++)
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(listOfTravelingEventStrings[j]);
            yield return new WaitForSeconds(1);
            // Polls every 0.1 seconds, so the coroutine waits for as long as the event keeps the
            // game away from the world map.
            while (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // FindObjectOfType returns just one instance, so at most one level-up screen, advisor
            // message and tooltip is closed on each pass.
            LevelUpScreen levelUp = FindObjectOfType<LevelUpScreen>();
            if (levelUp != null)
            {
                yield return new WaitForSeconds(1);
                Destroy(levelUp.gameObject);
            }

            AdvisorMessage advisorMessage = FindObjectOfType<AdvisorMessage>();
            if (advisorMessage != null)
            {
                yield return new WaitForSeconds(1);
                Destroy(advisorMessage.gameObject);
            }

            TutorialTooltip toolTip = FindObjectOfType<TutorialTooltip>();
            if (toolTip != null)
            {
                yield return new WaitForSeconds(1);
                toolTip.CloseTutorial();
            }


            // The scripted scene panel is switched to its chunked display with no delay before it.
            ScriptedSceneUiPanel panel = FindObjectOfType<ScriptedSceneUiPanel>();
            if (panel != null)
            {
                panel.OnDisplayAsChunks();
            }

            // The summary's continue button is pressed twice with a pause between presses, then
            // there is a long 3.5 second wait before the loop goes on.
            ExpeditionSummary expeditionSummary = FindObjectOfType<ExpeditionSummary>();
            if (expeditionSummary != null)
            {
                yield return new WaitForSeconds(0.2f);
                expeditionSummary.OnContinueButton();

                yield return new WaitForSeconds(1f);

                expeditionSummary.OnContinueButton();

                    yield return new WaitForSeconds(3.5f);
            }


            // Each block copies the keyboard's current state into a state event, writes 0 into one
            // key control and queues the event for the Input System's next update; the using block
            // then releases the temporary event buffer.
            var device = Keyboard.current.device;
            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["1"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }

            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["space"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }

            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["e"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }


            // Runs only in a dungeon, and only when the grid is in a unit-selected or
            // ability-selected state; every link in the chain is null-checked first.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance != null && CombatEngineTIO.Instance.CellGrid != null && CombatEngineTIO.Instance.CellGrid.CellGridState != null && (CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateUnitSelected || CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateAbilitySelected))
            {
                foreach (var item in PartyManager.Instance.GetCurrentAliveParty(false,true))
                {
                    // The party is healed, given 10 bleed-out pips and cleared of injuries before
                    // the enemies die, so that the players survive the combat.
                    item.HealSelf(9999);
                    item.CurrentBleedOutPips = 10;
                    item.RemoveAllInjuries();
                }

                // The enemies are copied into a separate list, so the loop walks a snapshot even
                // if a death changes the engine's own enemy collection.
                List<BaseEnemy> enemies = new List<BaseEnemy>(CombatEngineTIO.Instance.GetEnemies());
                foreach (var item in enemies)
                {
                    // HP is driven far below zero both before and after DEBUG_ON_DEATH, and each
                    // kill is followed by a 0.15 second pause.
                    item.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
                    item.DEBUG_ON_DEATH();
                    item.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }


        // Logged once, after every event in the snapshot has been shown.
        Debug.Log("WE FINISHED A LOOP OF ALL THE WORLD TRAVELING EVENTS YAY! numLoops = " + numLoops++);
    }


    /// <summary>
    /// args[0] has to be a theme key in the current tile settings. The theme is set before the
    /// coroutine starts because the coroutine reads that theme's stage prefab list.
    /// </summary>
    private string DoTilesetTour(params string[] args)
    {
        string theme = args[0];

        TioDungeons.Instance.SetTheme(theme);

        StartCoroutine(_runTilesets(theme));

        return "";
    }

    /// <summary>
    /// Only the dialogue name comes from the console; every other constructor argument is fixed.
    /// The catalyst is wrapped in a prepared object and handed to the manager to play now.
    /// </summary>
    private string playDialogue(params string[] args)
    {
        DynamicDialogueObjectCatalyst catalyst = new DynamicDialogueObjectCatalyst(
            new string[] { args[0] },
            -1,
            -1,
            DialogueTriggerEnum.NONE,
            DialogueTriggerEnum.NONE,
            100000,
            true,
            "",
            true,
            -1,
            new List<string>(),
            true,
            "",
            new List<RandomDialogueRequirementTags>(),
            new List<RandomDialogueRequirementTags>(),
            PartyMakeupEnum.ANY,
            1,
            4,
            new string[]{ },
            false,
            "testingDialogue");
        DynamicDialogueManager.Instance.ForceDialogueToPlayNow(new DynamicDialogueObjectPrepared(catalyst));

        return "";
    }

    /// <summary>
    /// For each stage prefab of the theme, loads the current tile with that prefab and a fixed
    /// four-enemy encounter, waits for combat or idle, clears popups, kills the enemies and then
    /// waits for the map to go idle before the next prefab.
    /// </summary>
    private IEnumerator _runTilesets(string theme)
    {

        List<string> list = new List<string>(TioDungeons.Instance.GetCurrentTileSettingsDetails().Themes[theme].StagePrefabNames);

        foreach (string prefabItem in list)
        {
            // The tile's own prefab name is blanked while the static override carries the prefab
            // under test.
            TioDungeons.Instance.MapManager.CurrentTile.TileObject.tilePrefabName = "";
            TileEngineHelper.PREFAB_DEBUG_OVERRIDE = prefabItem;
            BattleEncounter enc = new BattleEncounter();
            enc.AddEnemyId(EnemyIds.Dreadknight, EnemyVariantType.Normal);
            enc.AddEnemyId(EnemyIds.Anguished, EnemyVariantType.Normal);
            enc.AddEnemyId(EnemyIds.SpectralSoulpiercer, EnemyVariantType.Normal);
            enc.AddEnemyId(EnemyIds.Temptress, EnemyVariantType.Normal);
            // The tile's encounter list is replaced each pass, so each prefab is tested against
            // the same four enemies.
            TioDungeons.Instance.MapManager.CurrentTile.TileObject.battleEncounter = new List<BattleEncounter>();
            TioDungeons.Instance.MapManager.CurrentTile.TileObject.battleEncounter.Add(enc);
            TioDungeons.Instance.ShowParty();

            yield return new WaitForSeconds(5f);

            // The loop ends as soon as combat is active or the map is idle, checking every 2
            // seconds after the first 5 second wait.
            while (CombatEngineTIO.Instance.IsCombatActive == false && TioDungeons.Instance.MapManager.IsIdle == false)
            {
                yield return new WaitForSeconds(2);
            }

            yield return new WaitForSeconds(1);
            LevelUpScreen levelUp = FindObjectOfType<LevelUpScreen>();
            if (levelUp != null)
            {
                yield return new WaitForSeconds(1);
                Destroy(levelUp.gameObject);
            }

            AdvisorMessage advisorMessage = FindObjectOfType<AdvisorMessage>();
            if (advisorMessage != null)
            {
                yield return new WaitForSeconds(1);
                Destroy(advisorMessage.gameObject);
            }

            TutorialTooltip toolTip = FindObjectOfType<TutorialTooltip>();
            if (toolTip != null)
            {
                yield return new WaitForSeconds(1);
                toolTip.CloseTutorial();
            }


            ScriptedSceneUiPanel panel = FindObjectOfType<ScriptedSceneUiPanel>();
            if (panel != null)
            {
                panel.OnDisplayAsChunks();
            }


            var device = Keyboard.current.device;
            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["1"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }

            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["space"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }

            using (StateEvent.From(device, out InputEventPtr eventPtr))
            {
                (device)["e"].WriteValueIntoEvent<float>(0f, eventPtr);
                InputSystem.QueueEvent(eventPtr);
            }


			// Unlike the world-event tour, this check does not require the DUNGEON world state; it
			// only looks at the grid's selection state.
			if (CombatEngineTIO.Instance != null && CombatEngineTIO.Instance.CellGrid != null && 
				CombatEngineTIO.Instance.CellGrid.CellGridState != null && 
				(CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateUnitSelected 
				|| CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateAbilitySelected))
            {
				foreach (var item in PartyManager.Instance.GetCurrentAliveParty(false,true))
				{
					item.HealSelf(9999);
					item.CurrentBleedOutPips = 10;
					item.RemoveAllInjuries();
				}


				List<BaseEnemy> enemies = new List<BaseEnemy>(CombatEngineTIO.Instance.GetEnemies());
				foreach (var item in enemies)
				{
					item.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
					item.DEBUG_ON_DEATH();
					item.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
					yield return new WaitForSeconds(0.15f);
				}
			}


			// Waiting for the map to go idle makes sure the next ShowParty call starts from a
			// settled map.
			while (TioDungeons.Instance.MapManager.IsIdle == false)
            {
                yield return new WaitForSeconds(1);
            }
        }
    }

    /// <summary>
    /// Works only while an active object named "Mainmenu" carrying a MainMenu component exists,
    /// which in practice means the main menu scene.
    /// </summary>
    private string SkipTutorial(params string[] args)
    {
        GameObject.Find("Mainmenu").GetComponent<MainMenu>().SkipPrologueButton();

        return "";
    }

    private string SetFPS(params string[] args)
    {
        // int.Parse throws on non-numeric input. A value of -1 gives Unity's default platform
        // frame rate.
        Application.targetFrameRate = int.Parse(args[ 0 ]);
        return "";
    }
   



    private string AddQuestToCurrentCity(params string[] args)
    {
        // args[0] is a quest node name. The quest is appended to the Citizen quest-giver slot of
        // the city the guild is currently in.
        GuildManager.Instance.GetCurrentCity().QuestByLoc[QuestGiverLoc.Citizen].Add(QuestEngine.Instance.GetQuestByNodeName(args[0]));
        return "";
    }

    private string GiveTimeMod(params string[] args)
    {
        // Casting an int to an enum accepts any value, so a number outside TimePartyModEnum is
        // passed on unchecked.
        TioDungeons.Instance.MapManager.DungeonTime.ForceSpecificTimeMod((TimePartyModEnum)int.Parse(args[0]));
        return "";
    }

    private string GiveCoin(params string[] args)
    {
        // Negative amounts pass straight through to ModifyGold; every change is booked as
        // MiscIncome.
        GuildManager.Instance.ModifyGold(int.Parse(args[0]), GuildManager.GoldOriginType.MiscIncome);
        return "";
    }

    private string SetBleedOutPips(params string[] args)
    {
        foreach (var item in PartyManager.Instance.GetCurrentAliveParty(false,true))
        {
            // Every alive party member gets the same pip count, and the reply echoes the raw
            // argument.
            item.CurrentBleedOutPips = int.Parse(args[0]);
        }

        return "set bleedout pips to " + args[0];
    }


    private string GiveItem(params string[] args)
    {
        // The count defaults to 1, but a second argument that fails to parse becomes 0 because
        // TryParse sets its out value to 0; for example "giveItem x abc" adds nothing.
        int amount = 1;
        if (args.Length > 1)
        {
            int.TryParse(args[1], out amount);
        }

        for (int i = 0; i < amount; i++)
        {
            // A fresh copy is requested on each pass, so three items means three separate
            // inventory objects.
            GuildManager.Instance.AddItemToGuildInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem(args[0]));

        }
        return "";
    }

    private string AddTrait(params string[] args)
    {
        // -1 means every member. A second argument that fails to parse sets index to 0 and so
        // targets only the first member; "addTrait T 2" changes only the third member.
        int index = -1;
        if (args.Length > 1)
        {
            int.TryParse(args[1], out index);
        }

        int counter = 0;
        // In a dungeon the targets are the alive party members; anywhere else the whole guild
        // roster is used, counted in roster order.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            foreach (var item in PartyManager.Instance.GetCurrentAliveParty(false,true))
            {
                if (counter == index || index == -1)
                    item.AddTrait(Utility.GetEnumFromString<CharacterTrait>(args[0]));
                counter++;
            }
        }
        else
        {
            foreach (var item in GuildManager.Instance.GetRoster())
            {
                if (counter == index || index == -1)
                    item.AddTrait(Utility.GetEnumFromString<CharacterTrait>(args[0]));
                counter++;
            }
        }

        return "";
    }

    private string RunEvent(params string[] args)
    {
        // In a dungeon the name starts an NPC event for the active quest; anywhere else it is
        // shown as a scripted dialogue event.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, args[0]);
        }
        else
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(args[0]);
        }

        return "";
    }
    private string SetMusicEnabled(params string[] args)
    {

        string state = args[0];

        int intState = -1;
        if (int.TryParse(state, out intState))
        {
            // Any nonzero integer enables music and 0 disables it; input that is not a number
            // leaves the flag unchanged.
            mMusicEnabled = intState == 0 ? false : true;
            // Only the disabling path touches the volume, setting it to 0; enabling changes just
            // the flag.
            if (mMusicEnabled == false)
            {
                FModSounds.Instance.SetMusicVolume(mMusicEnabled ? 100 : 0);
            }
        }


        return "\n";
    }

    private string UseLevel(params string[] args)
    {
        FORCE_LEVEL_LAYOUT = args[0];
        return "done";
    }

    /// <summary>
    /// args[0] indexes GetRoster(true). The retirement check day is set to 0, injury points to
    /// 999999 and the character is forced to old age, so the next retirement check should find the
    /// character due. Input that is not a number does nothing.
    /// </summary>
    private string ForceToRetirement(params string[] args)
    {
        string state = args[0];

        int intState = -1;
        if (int.TryParse(state, out intState))
        {


            var val = GuildManager.Instance.GetRoster(true)[intState];
            
            val.NextCheckForRetirementDay = 0;
            val.InjuryPoints = 999999;
            val.CharacterInfo.DEBUG_FORCE_TO_OLD_AGE();
        }

        return "";
    }

    private string TravelTo(params string[] args)
    {
        // The city name must resolve to details with a stage object. Only x and y are taken from
        // the city, and the guild's existing z is kept.
        Vector3 pos = RealmSimManager.Instance.GetCityDetails(args[0]).stageObject.transform.position;
        GuildManager.Instance.GuildWorldMapLocation = new Vector3(pos.x, pos.y, GuildManager.Instance.GuildWorldMapLocation.z);
        // The map icon is moved to the same position so that it matches the stored guild location.
        WorldInfo.Instance.PlayerMapIconTransform.position = GuildManager.Instance.GuildWorldMapLocation;
        return "teleported to " + args[0] + NEWLINE;
    }

    private string AddEnemy(params string[] args)
    {
        // The named NPC joins the current combat on the "left" side.
        TIO.Quests.QuestAndDialogueLoader.Instance.AddNpcDuringCombat(args[0], "left");

        return "\n";
    }
    /// <summary>
    /// Setting the damage tracker equal to the total durability marks each equipped piece as fully
    /// worn. Empty equipment slots are skipped.
    /// </summary>
    private string BreakGear(params string[] args)
    {
        foreach (var item in PartyManager.Instance.GetCurrentAliveParty(false,true))
        {
            foreach (var armor in item.GetEquippedItems())
            {
                if (armor != null)
                {
                    Equipment equip = armor as Equipment;

                    equip.Durability.DurabilityDmgTracker = equip.Durability.Durability;
                   
                }
            }
        }
        return "\nAll gear is broken! Oh no!";
    }

    /// <summary>
    /// Adds every armor piece, offhand item and weapon known to the loot manager to the guild
    /// inventory.
    /// </summary>
    private string GiveAllGear(params string[] args)
    {
        foreach (var item in DynamicDataManager.Instance.LootManager.GetArmorIds(999,false))
        {
            GuildManager.Instance.AddItemToGuildInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem(item),true,false);
        }

        foreach (var item in DynamicDataManager.Instance.LootManager.GetOffhand(999, false))
        {
            GuildManager.Instance.AddItemToGuildInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem(item),true,false);
        }

        foreach (var item in DynamicDataManager.Instance.LootManager.GetWeaponIds(999, false))
        {
            // A separate copy is made just to check durability, and weapons with zero current
            // durability are skipped; a second copy is the one that gets added.
            if (((Item)DynamicDataManager.Instance.LootManager.GetCopyOfItem(item) as WeaponEquipment).Durability.CurrentDurability > 0)
            {
                GuildManager.Instance.AddItemToGuildInventory(DynamicDataManager.Instance.LootManager.GetCopyOfItem(item),true,false);
            }
        }

        return "\nAll equipment received!";
    }


    private string ManualEnemyAi(params string[] args)
    {
        string state = args[0];

        return  "\n";
    }

    private string AdditionalViolentDeathChance(params string[] args)
    {
        // float.Parse follows the current culture, so the decimal separator it expects depends on
        // the machine's locale.
        AdditionalViolentDeathChanceVar = float.Parse(args[0]);

        return "\n";
    }

    private void SetupFakePartyMembers()
    {
        AddRandomPartyMember("pyrolancer");
        AddRandomPartyMember("guardian");
        AddRandomPartyMember("stormcaller");
        AddRandomPartyMember("pugilist");
        AddRandomPartyMember("valkyrie");
        AddRandomPartyMember("14");
    }

	/// <summary>
	/// Returns fixed usage text and does not read its arguments.
	/// </summary>
	public string Help(params string[] args)
	{
		return "addPlayer [0-n] or [nameOfClass] -- add a random party member to your guild\n"+
		"setPartyHp [0-3] [0-MaxHP] set a party member's HP (by index)\n"+
		"addPartyDebuff [0-3] add random debuff to party member\n"+
		"musicEnabled [0-1] turn on/off the music\n"+
		"applyInjury give the leader of the party 1 random injury\n" +
		"showUI [0-1] show or hide the UI\n"+
		" +advanceRank [0-n] advance the rank of a guild member\n" ;
	}

    /// <summary>
    /// Fades every canvas except "WorldSpaceCanvas" by way of a CanvasGroup. 0 hides, any other
    /// integer shows, and input that is not a number does nothing.
    /// </summary>
    public string ShowUI(params string[] args)
    {
        string state = args[0];

        int intState = -1;
        if (int.TryParse(state, out intState))
        {
            IS_DEBUG_UI_VISIBLE = intState == 0 ? false : true;




            foreach (Canvas canvas in FindObjectsOfType(typeof(Canvas)))
            {
                if (canvas.gameObject.name != "WorldSpaceCanvas")
                {
                    CanvasGroup group;
                    if (canvas.TryGetComponent<CanvasGroup>(out group) == false)
                    {
                        // Canvases without a CanvasGroup get one added here, so repeated calls
                        // reuse it instead of adding more.
                        group = canvas.gameObject.AddComponent<CanvasGroup>();
                    }

                    if (group != null)
                    {
                        // Hiding sets alpha to 0.001 rather than 0, and showing sets it to 1.
                        group.alpha = intState == 0 ? .001f : 1f;
                    }
                }
            }

            // Images whose names contain "fader" and that carry a CanvasGroup are set to ignore
            // parent groups, so the canvas fade above does not change them. Nothing here sets the
            // flag back.
            foreach (Image image in FindObjectsOfType(typeof(Image)))
            {
                CanvasGroup group;

                if (image.gameObject.name.ToLower().Contains("fader") && image.TryGetComponent<CanvasGroup>(out group))
                {
                    group.ignoreParentGroups = true;
                }
            }
        }

        return  "\n";
    }

    public string ObjectivesShown(params string[] args)
    {
        string state = args[0];

        int intState = -1;
        if(int.TryParse(state, out intState))
        {
            // The tracker is found by tag only once and then cached. FindGameObjectWithTag returns
            // only active objects, so the cached reference is what lets a hidden tracker be shown
            // again.
            if (ObjectiveTracker == null)
            {
                ObjectiveTracker = GameObject.FindGameObjectWithTag("ObjectiveTracker");
            }

            // Exactly 1 shows the tracker; any other integer hides it.
            ObjectiveTracker.SetActive(intState == 1 ? true : false);
            mShowQuestObjective = intState == 1 ? true : false;

            if (intState == 1)
            {
                // Showing the tracker also re-initialises it so its content is rebuilt.
                GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().InitObjectiveTracker();
            }
        }
        
        return "\n";
    }

    public string SetCombatTurnOrder(params string[] args)
    {
        
        // Takes one comma-separated argument, for example "guardian,valkyrie" becomes
        // {"guardian","valkyrie"}. Spaces around the names are not trimmed.
        string[] classnames = args[0].Split(',');
        CombatEngineTIO.Instance.DebugForceTurnOrder(classnames);

        return "new combat turn order set";
    }


    public string GenerateNewDungeonFloor(params string[] args)
    {

        TioDungeons.Instance.DEBUG_GENERATE_NEW_FLOOR_AND_GO_TO_IT();
        return "generating new dungeon floor...." + NEWLINE + "entering new dungeon floor";
    }

    /// <summary>
    /// The engine's combat state and turn order are read from the component on the "Systems"-tagged
    /// object, while the grid state is read through CombatEngineTIO.Instance.
    /// </summary>
    public string DebugCombat(params string[] args)
    {
        CombatEngineTIO engine = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();

        string returned = "Current Combat State : " + (engine.CurrentCombatState) + NEWLINE + NEWLINE;

        returned += "GridState = " + CombatEngineTIO.Instance.CellGrid.GetNameOfCellGridState() + NEWLINE + NEWLINE;
        
        returned += "TurnOrder" + NEWLINE;
        int count = 0;

        // Turn order is listed from 0, one line per entry, for example "0 <first name> <last
        // name>".
        foreach (var item in engine.GetTurnOrder())
        {
            returned += count + " " + item.character.CharacterInfo.FirstLastName + NEWLINE;
            count++;
        }

        return returned;
    }

    public string SetPartyDebuf(params string[] args)
    {
        string state = args[0];

        BaseClass entry = null;
        int index = -1;

        // The index selects a member of GetCurrentParty. A charm is applied with the first enemy
        // as its source, so an enemy must be present. Input that is not a number returns "error".
        if (int.TryParse(state, out index))
        {
            entry = PartyManager.Instance.GetCurrentParty()[index];
            entry.AddDebuff(new DebuffCharm(entry, CombatEngineTIO.Instance.GetEnemies()[0], 4));
            // The stats UI is refreshed after every change so the HUD shows the new state.
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(entry);
            return "successfully added debuff";
        }


        return "error" + NEWLINE;
    }

    public string SetPartyMemberFocus(params string[] args)
    {
        string index = args[0];
        string val = args[1];
        int value = 0;

        BaseClass entry = null;
        int idx = -1;

        // Both arguments must parse: the first is the party index and the second the new base
        // focus, for example "setPartyFocus 1 5". A failure at either step returns "error".
        if (int.TryParse(index, out idx))
        {
            entry = PartyManager.Instance.GetCurrentParty()[idx];

            if (int.TryParse(val, out value))
            {
                entry.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue = value;
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(entry);

                return entry.CharacterInfo.FirstLastName + " FOCUS set to " + value + NEWLINE;
            }
            return "error" + NEWLINE;
        }
        return "error" + NEWLINE;
    }

    public string SetPartyMemberHealth(params string[] args)
    {
        string index = args[0];
        string val = args[1];
        int value = 0;

        BaseClass entry = null;
        int idx = -1;

        // Same two-step parse as the focus command. "setPartyHp 0 25" sets the first party
        // member's base HP to 25 with no cap against max HP.
        if (int.TryParse(index, out idx))
        {
            entry = PartyManager.Instance.GetCurrentParty()[idx];

            if (int.TryParse(val, out value))
            {
                entry.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = value;
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(entry);

                return entry.CharacterInfo.FirstLastName + " HP set to " + value + NEWLINE;
            }
            return "error" + NEWLINE;
        }
        return "error" + NEWLINE;
    }

    public string SendEmissaryToCity(params string[] args)
    {
        string newCity = args[0];

        CityDetails cityToMoveTo = RealmSimManager.Instance.GetCityDetails(newCity);
        // The city is checked before the emissary, so an unknown city reports its own error even
        // when there is no emissary.
        if (cityToMoveTo != null)
        {
            var emissary = GuildManager.Instance.GuildCouncil.Emissary;
            if (emissary == null)
                return "error : requires emissary" + NEWLINE;
            emissary.AddCityWorkWith(cityToMoveTo);

            return "sent emissary to " + newCity;
        }
        return "error : couldn't find details for that city" + NEWLINE;
    }

    public string PrintBackstory(params string[] args)
    {
        // Always reads the first roster member. Each backstory text is followed by a space, so the
        // reply ends with one.
        BaseClass target = GuildManager.Instance.GetRoster()[0];

        string returned = "";
        foreach (var item in target.CharacterInfo.BackstoryElements)
        {
            returned += item.Text + " ";
        }

        return returned;
    }

    public string SendEmissaryToHouse(params string[] args)
    {
        string houseName = args[0];

        var houseList = SimHouseDataManager.Instance.GetActiveHouses();

        SimRulingHouse house = null;

        // A linear search for an exact, case-sensitive UniqueHouseId match among the active
        // houses; the first match wins.
        for (int i = 0; i < houseList.Count; i++)
        {
            if (houseList[i].UniqueHouseId == houseName)
            {
                house = houseList[i];
                break;
            }
        }

        if (house != null)
        {
            var emissary = GuildManager.Instance.GuildCouncil.Emissary;
            if (emissary == null)
                return "error : requires emissary" + NEWLINE;
            emissary.AddHouseWorkWith(house);
            return "sent emissary to " + houseName;
        }
        return "error : couldn't find details for that House" + NEWLINE;
    }

    public string MaaTeachTrait(params string[] args)
    {
        string state = args[0];

        BaseClass entry = null;
        int intState = -1;

        // The trait argument is read before the index is parsed, so the command needs both
        // arguments.
        string trait = args[1];

        if (int.TryParse(state, out intState))
        {
            entry = GuildManager.Instance.GetRoster()[intState];

            // Any exception from the category parse or from the battlemaster call is reported as a
            // category parse failure.
            try
            {
                CharacterTraitCategory category = Utility.GetEnumFromString<CharacterTraitCategory>(trait);

                var maa = GuildManager.Instance.GuildCouncil.Battlemaster;
                if (maa != null)
                {
                    maa.AddCharacterLearningTrait(entry, category);
                    return entry.CharacterInfo.FirstLastName + " is set to learn a " + trait + " trait" + NEWLINE;
                }
                else
                {
                    return "a Battlemaster is required to do this" + NEWLINE;
                }
            }
            catch (Exception e)
            {
                return "couldn't parse trait category" + NEWLINE;
            }
        }

        return "\n";
    }

    public string CameraPanEnabled(params string[] args)
    {

        string state = args[0];

        int intState = -1;
        if (int.TryParse(state, out intState))
        {
            // Exactly 1 enables camera follow and any other integer disables it; input that is not
            // a number leaves it unchanged.
            CameraAnimManager.FOLLOW_ENABLE = intState == 1 ? true : false;
        }


        return "\n";
    }

    public string StartBattle(params string[] args)
    {
        // On the world map the encounter name is stored in DebugBattleEncounter and the
        // "SE.DEBUG_BATTLE" region tileset is loaded. Anywhere else the party is shown and the
        // encounter is created right away.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            DebugBattleEncounter = args[0];
            QuestAndDialogueLoader.Instance.ShowPartyOnRegionTileset("SE.DEBUG_BATTLE");
        }
        else
        {
            QuestAndDialogueLoader.Instance.ShowParty();
            QuestAndDialogueLoader.Instance.CreateBattleEncounter(args[0]);
        }

        return "\n";
    }

    /// <summary>
    /// Adds one character of each of six classes, each levelled args[0] times. The variable
    /// newGuardian is reused for every class.
    /// </summary>
    public string AddCharacterAtLevel(params string[] args)
    {
        string state = args[0];

        int intState = -1;

        if (int.TryParse(state, out intState))
        {
            PlayerBaseClass newGuardian = new Guardian();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            // The contract start day is the current day minus 360 minus a random integer from 30
            // to 499; on day 1000 that gives a day from 141 to 610. The first argument here is 12,
            // while AddRandomPartyMember passes 4.
            CharacterContract contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            newGuardian = new Pyrolancer();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            newGuardian = new Stormcaller();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            newGuardian = new Valkyrie();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            newGuardian = new Pugilist();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            newGuardian = new Huntress();
            newGuardian.Init(false);
            for (int i = 0; i < intState; i++)
            {
                newGuardian.ForceLevelUp(true);
            }
            contract = new CharacterContract(12, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
            return "Added character at level " + intState;
        }
        return "Failed Adding character";
    }

    public string AddRandomPartyMember(params string[] args)
    {
        string state = args[0];

        int intState = -1;

        // A number means that many random recruits; any other text is matched against a class
        // name, ignoring case.
        if (int.TryParse(state, out intState))
        {
            for (int i = 0; i < intState; i++)
            {
                // Random.Range with int arguments excludes the maximum, so this picks 0 to 5, one
                // value for each case below.
                int newState = UnityEngine.Random.Range(0, 6);

                switch (newState)
                {
                    case 0:
                        {
                            PlayerBaseClass newGuardian = new Guardian();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;

                    case 1:
                        {
                            PlayerBaseClass newGuardian = new Pyrolancer();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;

                    case 2:
                        {
                            PlayerBaseClass newGuardian = new Stormcaller();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;

                    case 3:
                        {
                            PlayerBaseClass newGuardian = new Valkyrie();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;
                    case 4:
                        {
                            PlayerBaseClass newGuardian = new Pugilist();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;

                    case 5:
                        {
                            PlayerBaseClass newGuardian = new Huntress();
                            newGuardian.Init(false);
                            CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                            GuildManager.Instance.AddNewRecruit(newGuardian, contract);
                        }
                        break;
                }
            }

            return "added " + intState + " + party member(s)";
        }
        else
        {
            if(args[ 0 ].ToLowerInvariant() == "guardian")
            {
                PlayerBaseClass newGuardian = new Guardian();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Guardian to the guild";
            }
            else if(args[ 0 ].ToLowerInvariant() == "pyrolancer")
            {
                PlayerBaseClass newGuardian = new Pyrolancer();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Pyrolancer to the guild";
            }
            else if(args[ 0 ].ToLowerInvariant() == "stormcaller")
            {
                PlayerBaseClass newGuardian = new Stormcaller();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Stormcaller to the guild";
            }
            else if(args[ 0 ].ToLowerInvariant() == "valkyrie")
            {
                PlayerBaseClass newGuardian = new Valkyrie();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Valkyrie to the guild";
            }
            else if(args[ 0 ].ToLowerInvariant() == "pugilist")
            {
                PlayerBaseClass newGuardian = new Pugilist();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Pugilist to the guild";
            }
            else if(args[ 0 ].ToLowerInvariant() == "huntress")
            {
                PlayerBaseClass newGuardian = new Huntress();
                newGuardian.Init(false);
                CharacterContract contract = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newGuardian), WorldInfo.Instance.CurrentDaySinceStartOfTime - 360 - UnityEngine.Random.Range(30, 500));
                GuildManager.Instance.AddNewRecruit(newGuardian, contract);

                return "added a Huntress to the guild";
            }
        }

        // Reached only when the argument is neither a number nor one of the six class names.
        return "unable to parse args";
    }

    public string TestDialogue(params string[] args)
    {
        // Ignores the console arguments and calls StartDialogueByID with no arguments.
        ConversationManager.Instance.StartDialogueByID();
        return "starting dialogue sequence if one exists by that name";
    }

	public string CombatEnabled(params string[] args)
	{
		string state = args[0];

		// Matches are exact and case-sensitive, so "True" or "FALSE" leave the flag as it was, yet
		// the reply still reports the current state.
		if (state == "0" || state == "false")
		{
			mIsCombatEnabled = false;
		}
		else if (state == "1" || state == "true")
		{
			mIsCombatEnabled = true;
		}

		return "Combat is now " + (mIsCombatEnabled ? "enabled" : "disabled");
	}

    public string GiveFatigue(params string[] args)
    {
        foreach (var item in GuildManager.Instance.GetRoster(true))
        {
            // Each member of GetRoster(true) gets its own random amount from 1 to 9, since the int
            // overload of Random.Range excludes 10.
            item.AddFatigue(UnityEngine.Random.Range(1, 10));
        }
        return "Fatigue added " + NEWLINE;
    }

    public string AddRepToLocalCity(params string[] args) 
    {
        // float.Parse throws on bad input before any reputation changes.
        float state = float.Parse(args[0]);

        GuildManager.Instance.GetCurrentCity().CitizenReputationOfGuild.ModifyReputation(state);
        // The modified event is raised after the change so listeners see the new value, which the
        // reply then reads back.
        EventManager.Instance.TriggerCityRepModiedEvent(GuildManager.Instance.GetCurrentCity());
        return "Rep now = " + GuildManager.Instance.GetCurrentCity().CitizenReputationOfGuild.Reputation;
    }

    public string GiveRenown(params string[] args)
    {
        GuildManager.Instance.Upgrades.AddRenown(int.Parse(args[0]));
        return "done" + NEWLINE;
    }

    public string RandomizeRelationships(params string[] args)
    {
        // Walks every ordered pair of roster members and skips pairs where both are the same
        // object, so each pair of characters is randomised twice, once from each side.
        foreach (var item in GuildManager.Instance.GetRoster())
        {
            foreach (var item1 in GuildManager.Instance.GetRoster())
            {
                if (item == item1)
                {
                    continue;
                }

                item.GetRelationShip(item1.UNIQUE_ID).DEBUG_RANDOMIZE_RELATIONSHIP();
            }
        }

        return "done" + NEWLINE;
    }

    public string ApplyInjury(params string[] args)
    {
        // In a dungeon the first entry of GetCurrentAliveParty(true, true) is injured; anywhere
        // else a random guild member is chosen.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            BaseClass entry = PartyManager.Instance.GetCurrentAliveParty(true, true)[0];
            entry.ApplyRandomInjuryToBodyPart(false);
            entry.GetInjuries();
            return "Injury applied" + NEWLINE;
        }
        else
        {
            BaseClass entry = GuildManager.Instance.GetRandomPerson(true);
            entry.ApplyRandomInjuryToBodyPart(false);
            entry.GetInjuries();
        }
        return "Injury applied" + NEWLINE;
    }

    public string EnableInjuries(params string[] args)
    {
        InjuriesEnabled = args[0] == "1";
        return "\n";
    }

    public string cameraPanFocusEnabled(params string[] args)
    {
        CameraPanFocusEnabled = args[0] == "1";
        return "\n";
    }
    public string cameraPanFocusJustOnEnemy(params string[] args)
    {
        CameraPanFocusJustOnEnemy = args[0] == "1";
        return "\n";
    }
    public string allowPlayerKnockdowns(params string[] args)
    {
        AllowPlayerKnockdowns = args[0] == "1";
        return "\n";
    }
    public string DungeonComplete(params string[] args)
    {
        // The primary objective is marked complete before the dungeon-complete trigger fires.
        TIO.Quests.QuestAndDialogueLoader.Instance.SetPrimaryQuestObjectiveComplete();
        TIO.Quests.QuestAndDialogueLoader.Instance.TriggerDungeonComplete("true");
        return "\n";
    }
    public string ModifyTileset(params string[] args)
    {
        // args[0] is turned into a TileSetType by name before the dungeon is told to switch.
        TileSetType newType = Utility.GetEnumFromString<TileSetType>(args[0]);


        TioDungeons.Instance.DebugForceTilsetChange(newType);
        return "\n";
    }

    public string ForceLevelUp(params string[] args)
    {
        (GuildManager.Instance.GetRoster(true)[int.Parse(args[0])] as PlayerBaseClass).ForceLevelUp(false);
        return "\n";
    }

    public string SetMinCharacterLevel(params string[] args)
    {
        int level = int.Parse(args[0]);
        // The foreach cast throws if any roster entry is not a PlayerBaseClass. Members at or
        // above the target level are left alone.
        foreach (PlayerBaseClass item in GuildManager.Instance.GetRoster(false))
        {
            // Levels up one step at a time; a level 3 character with the argument 5 gets two
            // forced level-ups.
            while (item.CurrentCharacterLevel < level)
            {
                item.ForceLevelUp(false);
            }
        }

        return "\n";
    }

    public string ShowQuestPop(params string[] args)
    {
        GuildManager.Instance.DEBUG_ShowAddQuestPopup();
        return "\n";
    }

    public string PostWorldEvent(params string[] args)
    {
        string text = "Some test event test goes here. This is enough text to at least make a few lines so I can see what it looks like.";
        // With no argument, or a null first argument, the built-in sample text is posted.
        if (args != null && args.Length > 0 && args[0] != null)
        {
            text = args[0];
        }
        // The notification is stamped with the current world day.
        NotificationEvent eventItem = new NotificationEvent(NotificationType.WorldEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, text);
        NotificationManager.Instance.AddNotification(eventItem);

        return "\n";
    }

    public string ModifyHouseOwnerships(params string[] args)
    {
        // The popup is placed under the object named "Canvas".
        Instantiate(HouseOwnershipPopupPrefab, GameObject.Find("Canvas").transform);

        return "\n";
    }

    /// <summary>
    /// Assigned in the Inspector and instantiated by the modifyHouseOwnerships command.
    /// </summary>
    [ SerializeField ] public GameObject HouseOwnershipPopupPrefab;
    /// <summary>
    /// Cache for the objective tracker so it can still be reached after it has been hidden.
    /// </summary>
    private GameObject ObjectiveTracker;
}
