/*
 * A process-wide hub of C# events through which combat, character and gear, quest, dialogue and
 * ui, dungeon and world-sim code report to each other. Listeners add handlers to an On... event,
 * and senders call the matching Trigger... method, which passes its arguments on unchanged and
 * does nothing when no one listens. End-of-turn listeners are a plain public list instead, changed
 * through two methods and called from a copy. The instance is a lazily made plain object, not a
 * component, so it and its subscriptions outlive scene loads, and a destroyed component stays
 * subscribed until it removes its handler.
 */
using System.Collections.Generic;

/// <summary>
/// The game's event hub: systems subscribe to the On... events and raise them through the Trigger... methods.
/// The end-of-turn listeners are kept in a list because CombatEngineTIO counts them and calls the ones added while it waits.
/// </summary>
public class EventManager
{
    private static EventManager _instance;
    public static EventManager Instance
    {
        get
        {
            // Made on first access and never replaced or cleared, so every caller shares it and
            // handlers added once stay until removed.
            if (_instance == null)
            {
                _instance = new EventManager();
            }
            return _instance;
        }
    }

    // ------------------- delegate types -------------------
    public delegate void EnterCombatCell(Cell cell, BaseClass character);
    public delegate void MouseOverCombatCell(Cell cell);
    public delegate void MouseExitCombatCell(Cell cell);
    public delegate void CastElementTypeOnCell(Cell cell, ElementType element);
    public delegate void CharacterDiedEvent(BaseClass character, Cell cell);
    /// <summary>
    /// Several events share one delegate type: CharacterEvent types the knock-out, damage-survived,
    /// level-up and finished-leveling events, so one handler method can serve any of them.
    /// </summary>
    public delegate void CharacterEvent(BaseClass character);
    public delegate void StartCombatTurn(BaseClass character);
    /// <summary>
    /// EndOfCombatTurn types the entries of EndOfCombatTurnListeners; no event is declared with it.
    /// </summary>
    public delegate void EndOfCombatTurn(BaseClass character);
    public delegate void StartOfNewRound();
    public delegate void CombatEnd(EndOfCombatReason reason);
    public delegate void CombatStart();
    public delegate void EffectTileAdded(EffectedTile tile);
    public delegate void CharacterInfoConfirmation(BaseClass character, int meta);
    public delegate void CharacterTargetted(BaseClass character, bool show);
    /// <summary>
    /// The percentage is passed on as the raiser gives it; nothing here checks its range.
    /// </summary>
    public delegate void BaseClassHpChanged(BaseClass character, float percentHpRemaining);
    public delegate void BaseClassDamage(BaseClass character, BaseSkill attack, float amount);
    public delegate void CritEvent(BaseClass target, BaseSkill skill);
    public delegate void AbilitySelectedOnTaskBar(BaseSkill skill);
    public delegate void GearEquipmentChange(BaseClass character, Equipment equipment);
    /// <summary>
    /// Worker is passed by ref, so a handler may replace the raiser's worker, and with several
    /// handlers each sees what the one before it left.
    /// </summary>
    public delegate void NewEmployeeHired(ref Worker worker, JobEnum job);
    public delegate void PathfindingComplete();
    public delegate void QuestEvent(CachedQuest quest);
    public delegate void DialogueObjectEvent(DynamicDialogueObjectPrepared dialogue);
    public delegate void DynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character);
    public delegate void ScriptedSceneUiPanelOpen();
    public delegate void ScriptedSceneUiPanelClose();
    public delegate void PopupEvent(InputHandlerBase popup);
    public delegate void HintObjectEvent(UiHintObject hint);
    public delegate void DragStartCharacterPortraitUi(CharacterUiDraggable item);
    public delegate void DragEndCharacterPortraitUi();
    public delegate void BoolEvent(bool value);
    public delegate void SimpleEvent();
    public delegate void CityEvent(CityDetails city);
    public delegate void HouseSizeEvent(SimSizeEnum amount, SimRulingHouse house);
    public delegate void HouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house);
    /// <summary>
    /// param0 and param1 are object, so handlers must cast them; a cast to the wrong type throws
    /// InvalidCastException.
    /// </summary>
    public delegate void WorldEventSent(WorldEvent worldEvent, object param0, object param1);
    /// <summary>
    /// Old state comes first, then new; the parameters share a type, so swapped arguments compile
    /// without error.
    /// </summary>
    public delegate void GameStateChanged(GameState oldState, GameState newState);
    public delegate void DungeonTileEvent(TioDungeonTile tile);

    // ------------------- combat -------------------
    public event EnterCombatCell OnEnterCombatCellEvent;
    /// <summary>
    /// Enter and exit share the EnterCombatCell signature, so one handler method fits both.
    /// </summary>
    public event EnterCombatCell OnExitCombatCellEvent;
    public event MouseOverCombatCell OnMouseOverCombatCell;
    public event MouseExitCombatCell OnMouseExitCombatCell;
    public event CastElementTypeOnCell OnCastElementTypeOnCell;
    public event CharacterDiedEvent OnCharacterDiedEvent;
    public event CharacterEvent OnCharacterKnockedOutEvent;
    public event CharacterEvent OnTakeDamageAndSurvived;
    public event StartCombatTurn OnStartCombatTurnEvent;
    public event StartOfNewRound OnStartOfNewRound;
    public event CombatEnd OnCombatEnd;
    public event CombatStart OnCombatStart;
    public event EffectTileAdded OnEffectTileAdded;
    public event CharacterTargetted OnCharacterTargetted;
    public event BaseClassHpChanged OnBaseClassHpChanged;
    /// <summary>
    /// Raised by TriggerBaseClassDamageEvent, whose name differs from the event's; the overshield
    /// check shares the signature but is a separate event with its own trigger.
    /// </summary>
    public event BaseClassDamage OnBaseClassTakeDamageEvent;
    public event BaseClassDamage OnBaseClassCheckForOvershield;
    public event CritEvent OnJustGotACritEvent;
    public event AbilitySelectedOnTaskBar OnAbilitySelectedOnTaskBar;

    /// <summary>
    /// A public field, so code can also read or change it directly; duplicates are allowed and each
    /// copy is called.
    /// </summary>
    public List<EndOfCombatTurn> EndOfCombatTurnListeners = new List<EndOfCombatTurn>();

    // ------------------- characters and gear -------------------
    public event CharacterEvent OnCharacterLevelUp;
    public event CharacterEvent OnCharacterFinishedLevelingUp;
    public event CharacterInfoConfirmation OnCharacterInfoConfirmation;
    public event GearEquipmentChange OnGearEquipmentChange;
    /// <summary>
    /// Removal and zero-durability share the GearEquipmentChange signature with
    /// OnGearEquipmentChange.
    /// </summary>
    public event GearEquipmentChange OnGearEquipmentRemoved;
    public event GearEquipmentChange OnGearHit0Durability;
    public event NewEmployeeHired OnNewEmployeeHired;
    public event DragStartCharacterPortraitUi OnDragStartCharacterPortraitUi;
    public event DragEndCharacterPortraitUi OnDragEndCharacterPortraitUi;
    public event SimpleEvent OnInventoryClosed;

    // ------------------- quests, dialogue, ui -------------------
    public event QuestEvent OnAddQuest;
    public event QuestEvent OnRemoveQuest;
    public event QuestEvent OnUpdateQuest;
    public event DialogueObjectEvent OnAdviserPopClose;
    public event DialogueObjectEvent OnDialogueFinished;
    public event DynamicDialogueEvent OnDynamicDialogueEvent;
    public event ScriptedSceneUiPanelOpen OnScriptedSceneUiPanelOpen;
    public event ScriptedSceneUiPanelClose OnScriptedSceneUiPanelClose;
    /// <summary>
    /// The popup events pass the screen itself, so handlers can compare it with the screen they
    /// track.
    /// </summary>
    public event PopupEvent OnClosePrimaryPopup;
    public event PopupEvent OnMakePrimaryPopupFocus;
    public event HintObjectEvent OnHintObjectInteractionClick;
    public event HintObjectEvent OnHintObjectInteractionHoverOver;
    public event HintObjectEvent OnHintObjectInteractionHoverExit;
    public event SimpleEvent OnPopupShow;
    public event SimpleEvent OnPopupClose;
    public event SimpleEvent OnScreenBlur;
    public event SimpleEvent OnScreenUnBlur;
    public event SimpleEvent OnTutorialTooltipShown;
    public event GameStateChanged OnGameStateChanged;

    // ------------------- dungeon -------------------
    public event BoolEvent OnDungeonComplete;
    public event BoolEvent OnDungeonExit;
    public event BoolEvent OnEnterNewDungeonFloor;
    public event DungeonTileEvent OnPlayerMoveToNewTile;

    // ------------------- world -------------------
    public event PathfindingComplete OnPathfindingComplete;
    /// <summary>
    /// Day, month and year ends are three separate events.
    /// </summary>
    public event SimpleEvent OnNewDayPassed;
    public event SimpleEvent OnEndOfMonth;
    public event SimpleEvent OnEndOfYear;
    public event SimpleEvent OnForceWorldSimStopped;
    public event CityEvent OnCityRepModiedEvent;
    /// <summary>
    /// The four tax and levy events share HouseSizeEvent; a handler on one hears nothing from the
    /// others.
    /// </summary>
    public event HouseSizeEvent OnCivilianTaxesChanged;
    public event HouseSizeEvent OnPersonalLeviesChanged;
    public event HouseSizeEvent OnVassalTaxesChanged;
    public event HouseSizeEvent OnVassalLeviesChanged;
    public event HouseSuccessionLawChanged OnHouseSuccessionLawChanged;
    public event WorldEventSent OnWorldEventSent;

    // ------------------- end of turn listeners -------------------
    public void AddEndOfTurnCombatListener(EndOfCombatTurn listener)
    {
        // Adds even if already present, so a listener added twice runs twice each turn end.
        EndOfCombatTurnListeners.Add(listener);
    }

    public void RemoveEndOfTurnCombatListener(EndOfCombatTurn listener)
    {
        // Remove matches by delegate equality, same method and target, and takes out the first
        // match only; a new lambda never equals an earlier one, so keep the delegate that was
        // added to remove it later.
        EndOfCombatTurnListeners.Remove(listener);
    }

    /// <summary>
    /// Loops over a copy: a listener removed during the loop still runs in this pass if not yet
    /// reached, one added during it waits for the next call, and the loop never throws for a
    /// changed list. If a listener throws, those after it do not run.
    /// </summary>
    public void TriggerEndOfCombatTurn(BaseClass character)
    {
        // listeners often remove themselves while being called
        foreach (EndOfCombatTurn listener in new List<EndOfCombatTurn>(EndOfCombatTurnListeners))
        {
            listener(character);
        }
    }

    // ------------------- triggers: combat -------------------
    public void TriggerOnEnterCombatCellEvent(Cell cell, BaseClass character) { OnEnterCombatCellEvent?.Invoke(cell, character); }
    /// <summary>
    /// Each trigger reads its event once through ?.Invoke: with no handlers nothing happens,
    /// handlers run in the order they subscribed, and a handler that throws stops the rest and
    /// passes the exception to the caller. Unsubscribing inside a handler does not change the call
    /// in progress.
    /// </summary>
    public void TriggerOnExitCombatCellEvent(Cell cell, BaseClass character) { OnExitCombatCellEvent?.Invoke(cell, character); }
    public void TriggerCastElementTypeOnCell(Cell cell, ElementType element) { OnCastElementTypeOnCell?.Invoke(cell, element); }
    public void TriggerMouseOverCombatCell(Cell cell) { OnMouseOverCombatCell?.Invoke(cell); }
    public void TriggerMouseExitCombatCell(Cell cell) { OnMouseExitCombatCell?.Invoke(cell); }
    public void TriggerCharacterDiedEvent(BaseClass character, Cell cell) { OnCharacterDiedEvent?.Invoke(character, cell); }
    public void TriggerCharacterKnockedOutEvent(BaseClass character) { OnCharacterKnockedOutEvent?.Invoke(character); }
    public void TriggerOnTakeDamageAndSurvived(BaseClass character) { OnTakeDamageAndSurvived?.Invoke(character); }
    public void TriggerOnStartCombatTurnEvent(BaseClass character) { OnStartCombatTurnEvent?.Invoke(character); }
    public void TriggerStartOfNewRound() { OnStartOfNewRound?.Invoke(); }
    public void TriggerCombatEnd(EndOfCombatReason reason) { OnCombatEnd?.Invoke(reason); }
    public void TriggerCombatStart() { OnCombatStart?.Invoke(); }
    public void TriggerEffectTileAdded(EffectedTile tile) { OnEffectTileAdded?.Invoke(tile); }
    public void TriggerCharacterTargetted(BaseClass character, bool show) { OnCharacterTargetted?.Invoke(character, show); }
    public void TriggerBaseClassHpChanged(BaseClass character, float percentHpRemaining) { OnBaseClassHpChanged?.Invoke(character, percentHpRemaining); }
    /// <summary>
    /// Raises OnBaseClassTakeDamageEvent; the overshield check below is a separate call, so a
    /// raiser wanting both must make both, in the order it needs.
    /// </summary>
    public void TriggerBaseClassDamageEvent(BaseClass character, BaseSkill attack, float amount) { OnBaseClassTakeDamageEvent?.Invoke(character, attack, amount); }
    public void TriggerBaseClassCheckForOvershield(BaseClass character, BaseSkill attack, float amount) { OnBaseClassCheckForOvershield?.Invoke(character, attack, amount); }
    public void TriggerJustGotACritEvent(BaseClass target, BaseSkill skill) { OnJustGotACritEvent?.Invoke(target, skill); }
    public void TriggerAbilitySelectedOnTaskBar(BaseSkill skill) { OnAbilitySelectedOnTaskBar?.Invoke(skill); }

    // ------------------- triggers: characters and gear -------------------
    public void TriggerCharacterLevelUp(BaseClass character) { OnCharacterLevelUp?.Invoke(character); }
    public void TriggerCharacterFinishedLevelingUp(BaseClass character) { OnCharacterFinishedLevelingUp?.Invoke(character); }
    /// <summary>
    /// meta is passed on untouched; its meaning is set by raiser and handler, not here.
    /// </summary>
    public void TriggerCharacterInfoConfirmation(BaseClass character, int meta) { OnCharacterInfoConfirmation?.Invoke(character, meta); }
    public void TriggerOnGearEquipmentRemoved(BaseClass character, Equipment equipment) { OnGearEquipmentRemoved?.Invoke(character, equipment); }
    public void TriggerOnGearHit0Durability(BaseClass character, Equipment equipment) { OnGearHit0Durability?.Invoke(character, equipment); }
    /// <summary>
    /// Drag start passes the dragged item; drag end passes nothing, so handlers keep the item from
    /// the start if they need it.
    /// </summary>
    public void TriggerDragStartCharacterPortraitUi(CharacterUiDraggable item) { OnDragStartCharacterPortraitUi?.Invoke(item); }
    public void TriggerDragEndCharacterPortraitUi() { OnDragEndCharacterPortraitUi?.Invoke(); }
    public void TriggerInventoryClosed() { OnInventoryClosed?.Invoke(); }

    // ------------------- triggers: quests, dialogue, ui -------------------
    public void TriggerAddQuest(CachedQuest quest) { OnAddQuest?.Invoke(quest); }
    public void TriggerRemoveQuest(CachedQuest quest) { OnRemoveQuest?.Invoke(quest); }
    /// <summary>
    /// The three quest triggers pass the same quest argument to every handler in turn.
    /// </summary>
    public void TriggerUpdateQuest(CachedQuest quest) { OnUpdateQuest?.Invoke(quest); }
    public void TriggerAdviserPopClose(DynamicDialogueObjectPrepared dialogue) { OnAdviserPopClose?.Invoke(dialogue); }
    public void TriggerDialogueFinished(DynamicDialogueObjectPrepared dialogue) { OnDialogueFinished?.Invoke(dialogue); }
    public void TriggerDynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character) { OnDynamicDialogueEvent?.Invoke(trigger, character); }
    public void TriggerScriptedSceneUiPanelOpen() { OnScriptedSceneUiPanelOpen?.Invoke(); }
    public void TriggerScriptedSceneUiPanelClose() { OnScriptedSceneUiPanelClose?.Invoke(); }
    public void TriggerClosePrimaryPopup(InputHandlerBase popup) { OnClosePrimaryPopup?.Invoke(popup); }
    public void TriggerMakePrimaryPopupFocus(InputHandlerBase popup) { OnMakePrimaryPopupFocus?.Invoke(popup); }
    /// <summary>
    /// Click, hover-over and hover-exit are three events on the same UiHintObject; each trigger
    /// raises only its own.
    /// </summary>
    public void TriggerHintObjectInteractionClick(UiHintObject hint) { OnHintObjectInteractionClick?.Invoke(hint); }
    public void TriggerHintObjectInteractionHoverOver(UiHintObject hint) { OnHintObjectInteractionHoverOver?.Invoke(hint); }
    public void TriggerOnHintObjectInteractionHoverExit(UiHintObject hint) { OnHintObjectInteractionHoverExit?.Invoke(hint); }
    public void TriggerPopupShow() { OnPopupShow?.Invoke(); }
    public void TriggerPopupClose() { OnPopupClose?.Invoke(); }
    /// <summary>
    /// Blur and unblur are separate events with no count or pairing kept here, so two blurs and one
    /// unblur reach handlers as three plain calls.
    /// </summary>
    public void TriggerScreenBlur() { OnScreenBlur?.Invoke(); }
    public void TriggerScreenUnBlur() { OnScreenUnBlur?.Invoke(); }
    public void TriggerOnTutorialTooltipShown() { OnTutorialTooltipShown?.Invoke(); }
    /// <summary>
    /// Arguments go on in the given order, old state first.
    /// </summary>
    public void TriggerGameStateChanged(GameState oldState, GameState newState) { OnGameStateChanged?.Invoke(oldState, newState); }

    // ------------------- triggers: dungeon -------------------
    public void TriggerDungeonComplete(bool exitImmediately) { OnDungeonComplete?.Invoke(exitImmediately); }
    /// <summary>
    /// All dungeon bool triggers share BoolEvent, but going by the parameter names the bool means
    /// something different in each: exit immediately, mission success, start of dungeon.
    /// </summary>
    public void TriggerOnDungeonExit(bool missionSuccess) { OnDungeonExit?.Invoke(missionSuccess); }
    public void TriggerEnterNewDungeonFloor(bool isStartOfDungeon) { OnEnterNewDungeonFloor?.Invoke(isStartOfDungeon); }
    public void TriggerPlayerMoveToNewTile(TioDungeonTile tile) { OnPlayerMoveToNewTile?.Invoke(tile); }

    // ------------------- triggers: world -------------------
    public void TriggerPathfindingComplete() { OnPathfindingComplete?.Invoke(); }
    /// <summary>
    /// Raises only the day event; month and year end handlers run only when TriggerEndOfMonth or
    /// TriggerEndOfYear is also called.
    /// </summary>
    public void TriggerNewDayPassed() { OnNewDayPassed?.Invoke(); }
    public void TriggerEndOfMonth() { OnEndOfMonth?.Invoke(); }
    public void TriggerEndOfYear() { OnEndOfYear?.Invoke(); }
    public void TriggerForceWorldSimStopped() { OnForceWorldSimStopped?.Invoke(); }
    public void TriggerCityRepModiedEvent(CityDetails city) { OnCityRepModiedEvent?.Invoke(city); }
    /// <summary>
    /// Calling the wrong one of these four compiles, since they share a signature, and reaches the
    /// wrong handlers.
    /// </summary>
    public void TriggerCivilianTaxesChanged(SimSizeEnum amount, SimRulingHouse house) { OnCivilianTaxesChanged?.Invoke(amount, house); }
    public void TriggerPersonalLeviesChanged(SimSizeEnum amount, SimRulingHouse house) { OnPersonalLeviesChanged?.Invoke(amount, house); }
    public void TriggerVassalTaxesChanged(SimSizeEnum amount, SimRulingHouse house) { OnVassalTaxesChanged?.Invoke(amount, house); }
    public void TriggerVassalLeviesChanged(SimSizeEnum amount, SimRulingHouse house) { OnVassalLeviesChanged?.Invoke(amount, house); }
    public void TriggerHouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house) { OnHouseSuccessionLawChanged?.Invoke(rules, house); }
    /// <summary>
    /// param0 and param1 reach handlers as passed, with no check that they match the WorldEvent.
    /// </summary>
    public void TriggerWorldEventSent(WorldEvent worldEvent, object param0, object param1) { OnWorldEventSent?.Invoke(worldEvent, param0, param1); }
}
