/*
 * Drives a scripted combat tutorial as a chain of dialogue-driven steps. While enabled it sets the
 * enemy health and attack-power difficulty options to 1, turns off misses, crits, injuries, stat
 * mods and dynamic hazards, and fixes unit speeds; OnDisable puts these back. Each step is keyed
 * by the lowercased AdditionalData of the dialogue held in ForcedDialoguePlayed. Closing an
 * adviser popup, finishing a dialogue, a unit finishing its move, or a skill being picked on the
 * skill bar each switch on that key. The handlers then limit which cells and skills can be used,
 * place an arrow, and either play the next dialogue or subscribe to the next event. Every new
 * combat turn hides the arrows and clears those limits through SetupNewTutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatTutorial : MonoBehaviour
{

    [SerializeField] public DungeonTile Tile;
    /// <summary>
    /// Dialogue ids handed out in order by GetForcedDialogueOnTurn, one per call; CurForcedDialogue
    /// is the index of the next one to hand out.
    /// </summary>
    [SerializeField] public string[] ForcedDialogueToPlayOnTurn;

    /// <summary>
    /// World-space arrow placed on the cell the player must move to or target; hidden at each turn
    /// start and when a tracked move begins finishing.
    /// </summary>
    [SerializeField] private GameObject ArrowPointer;
    /// <summary>
    /// World-space arrow placed over the target cell once the expected skill has been picked on the
    /// skill bar.
    /// </summary>
    [SerializeField] private GameObject AbilityArrowPointer;
    /// <summary>
    /// UI arrow reparented onto the skill button the player should press; destroyed when combat
    /// ends or this component is disabled.
    /// </summary>
    [SerializeField] private RectTransform uiArrowPointer;

    [SerializeField] public bool ForcedDialoguedOnlyOnAllyTurns = true;

    /// <summary>
    /// Dialogue whose AdditionalData selects the current step in every handler's switch. It is
    /// replaced each time a forced dialogue is looked up and each time a tile dialogue callback
    /// fires.
    /// </summary>
    private DynamicDialogueObjectCatalyst ForcedDialoguePlayed;
    private int CurForcedDialogue;

    /// <summary>
    /// Cells whose ValidHexInCombat this script set to false; SetupNewTutorial sets each of them
    /// back to true before starting a fresh list.
    /// </summary>
    private List<Cell> CellsToTrackForTutorial = new List<Cell>();

    /// <summary>
    /// Speed MaxStat values saved before being overridden. Roster members are added first in
    /// OnEnable, then enemies are appended when combat starts; OnDisable reads entries back by
    /// index, one per roster member.
    /// </summary>
    List<float> oldSpeedValues = new List<float>();

    /// <summary>
    /// Cell chosen in the ReturnToCinder step; Instance_OnEnterCombatCellEvent compares entered
    /// cells against it.
    /// </summary>
    private Cell TutorialCell;
    /// <summary>
    /// Trap whose ForcedRecoveryCell is set during the hazards step.
    /// </summary>
    public CryptPlankTrapTile PlankTrap;

    /// <summary>
    /// Copy of the enemy health and attack-power difficulty values, taken in OnEnable and written
    /// back in OnDisable.
    /// </summary>
    private DifficultyOptions BackupDifficultyOptions;

    /// <summary>
    /// Returns the next id and advances the index; with no array, or after the last id, every call
    /// returns an empty string. For example, with three ids, successive calls return ids 0, 1 and
    /// 2, then empty strings.
    /// </summary>
    public string GetForcedDialogueOnTurn()
    {
        if (ForcedDialogueToPlayOnTurn != null && CurForcedDialogue < ForcedDialogueToPlayOnTurn.Length)
        {
            return ForcedDialogueToPlayOnTurn[CurForcedDialogue++];
        }
        return "";
    }

    /// <summary>
    /// Disables every skill on the bar, enables only the one with this id, and can also move the UI
    /// arrow onto its button. The skill bar is found by hierarchy path on each call, so the canvas
    /// must keep that path.
    /// </summary>
    private void PointArrowToAbility(string id, bool showArrow = true)
    {
        SkillbarUI skillbar = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillbar.DisableAllAbilities();
        SkillUI skillUI = skillbar.GetSkill(id);
        skillUI.SetUsable(true);
        if (showArrow)
        {
            uiArrowPointer.gameObject.SetActive(true);
            uiArrowPointer.SetParent(skillUI.transform, false);
            // For the Wait button the arrow is pushed 20 units down from the anchored position it
            // kept through SetParent.
            if(id.ToLowerInvariant() == "wait")
                uiArrowPointer.gameObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -20);
        }
    }

    /// <summary>
    /// For tutorial, usually after forced dialogue plays we show some arrows that move over time to instruct
    /// user.
    /// Dialogue events call _CloseAdviserWindow and then Instance_OnDialogueFinished. 
    /// </summary>
    private void ForcePlayDialogue(string id, float delay = 0.0f)
    {
        // Runs through a coroutine so that a delay can be given. With zero delay, the lookup and
        // play happen at once, because a coroutine runs synchronously until its first yield.
        StartCoroutine(_delayForcedPlay(id, delay));
    }

    /// <summary>
    /// Looks up the dialogue by id with no trigger and stores it as the current step, then forces
    /// it to play. ForcedDialoguePlayed is overwritten even when the lookup returns null; in that
    /// case nothing plays.
    /// </summary>
    private IEnumerator _delayForcedPlay(string id, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        ForcedDialoguePlayed = DynamicDialogueManager.Instance.GetDynamicDialogues(DialogueTriggerEnum.NONE, id);
        if (ForcedDialoguePlayed != null)
        {
            DynamicDialogueManager.Instance.ForceDialogueToPlayNow(new DynamicDialogueObjectPrepared(ForcedDialoguePlayed));
        }
    }

    /// <summary>
    /// Handler for an adviser popup closing. It acts only when the closed dialogue's AdditionalData
    /// equals the current step's. The key then picks the follow-up: play another dialogue, point at
    /// a skill and wait for it to be selected, or highlight a cell and wait for the current unit to
    /// finish moving.
    /// </summary>
    public void _CloseAdviserWindow(DynamicDialogueObjectPrepared obj)
    {
        if(obj != null && ForcedDialoguePlayed.AdditionalData == obj.AdditionalData)
        {
            switch (ForcedDialoguePlayed.AdditionalData.ToLowerInvariant())
            {
                case "tutorial0":
                    ForcePlayDialogue("TutorialDialogue0");
                    break;
                case "tutorialendturn":
                    PointArrowToAbility("Wait");
                    break;
                case "tutorialabilities":
                    PointArrowToAbility("ReturnToCinder");
                    // The selection handler unsubscribes itself when it sees its expected skill,
                    // so each step that waits on a skill subscribes again.
                    EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                    break;
                case "tutorialhazards":
                    Cell newCell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    // Two hexes right and then one up-right of the current unit. Only this cell is
                    // made selectable; SetupNewTutorial left every other cell unselectable.
                    newCell = newCell.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.UP_RIGHT);
                    newCell.Selectable = true;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell.transform.position;
                    // The trap's recovery cell is one more step up-right. The as-cast yields null
                    // if that neighbour is not a MyHexagon.
                    PlankTrap.ForcedRecoveryCell = newCell.GetCelInDirection(HexDirection.UP_RIGHT) as MyHexagon;
                    // StageObject_UnitFinishedMoving removes itself on its first call, so every
                    // step that waits on a move adds it again.
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    break;
                case "tutorialaoo":
                    ForcePlayDialogue("TutorialDialogueConserveStam");
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    break;
                case "tutorialawareness":
                    Cell newCell2 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell2 = newCell2.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.UP_RIGHT).GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.UP_RIGHT);
                    newCell2.Selectable = true;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell2.transform.position;
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    break;
                case "tutorialspirit":
                    // Because of the 0.1 s delay, the cell setup below runs first. By the time the
                    // move ends, ForcedDialoguePlayed is normally TutorialFlanking, which is the
                    // key _finishUnitMove handles.
                    ForcePlayDialogue("TutorialFlanking", 0.1f);
                    Cell newCell3 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell3 = newCell3.GetCelInDirection(HexDirection.LEFT);
                    newCell3.Selectable = true;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell3.transform.position;
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    break;
            }
        }
    }


    /// <summary>
    /// Runs when a dialogue finishes during active combat and that dialogue matches the current
    /// step. Each case either opens a cell and waits for a move, or points at a skill and waits for
    /// it to be selected.
    /// </summary>
    private void Instance_OnDialogueFinished(DynamicDialogueObjectPrepared obj)
    {
        if (CombatEngineTIO.Instance.IsCombatActive && ForcedDialoguePlayed != null && obj != null && ForcedDialoguePlayed.AdditionalData == obj.AdditionalData)
        {
            switch (ForcedDialoguePlayed.AdditionalData.ToLowerInvariant())
            {
                case "tutorialdialogue0":
                    Cell newCell1 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell1 = newCell1.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);
                    newCell1.Selectable = true;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell1.transform.position;
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    // This replaces ForcedDialoguePlayed, so when the move ends _finishUnitMove
                    // sees the TutorialMove key rather than this one.
                    ForcePlayDialogue("TutorialMove");
                    break;
                case "tutorialdialogueconservestam":
                    ForcePlayDialogue("TutorialBasicAttack");
                    PointArrowToAbility("guardianBasicAttack");
                    EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                    break;
                case "tutorialprotectdialogue":
                    Cell newCell2 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell2 = newCell2.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.UP_RIGHT).GetCelInDirection(HexDirection.RIGHT);
                    newCell2.Selectable = true;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell2.transform.position;
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                    break;
                case "tutorialstormcallerattack":
                    ForcePlayDialogue("TutorialLineOfSight");
                    PointArrowToAbility("Conduit");
                    EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                    break;
                case "tutorialfinishhimoff":
                    Cell newCell3 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell3 = newCell3.GetCelInDirection(HexDirection.UP_RIGHT);
                    newCell3.Selectable = true;
                    PointArrowToAbility("pugilistBasicAttack", false);
                    // Requires a unit on the up-right cell; its base HP is set to 75 before the
                    // player attacks it.
                    newCell3.Unit.CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 75;
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell3.transform.position;
                    break;
                case "tutorialendthis":
                    // OnEnable turned off crits and stat mods; both are turned back on here before
                    // the crit-chance mod is added.
                    BaseSkill.IS_CRIT_ALLOWED = true;
                    CombatEngineTIO.Instance.OverrideDisableStatMods = false;
                    
                    var CritThisGuy = new StatMod(1, 9999, 1000);
                    CombatEngineTIO.Instance.GetCurrentCharactersTurn().AddSubStatMod(CharacterEnums.CharacterSubStats.CRIT_CHANCE, CritThisGuy);
                    // Uses the first entry of GetEnemies, so at least one enemy must remain; its
                    // base HP is set to 130.
                    CombatEngineTIO.Instance.GetEnemies()[0].GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 130;

                    Cell newCell5 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                    newCell5 = newCell5.GetCelInDirection(HexDirection.UP_RIGHT).GetCelInDirection(HexDirection.RIGHT);
                    newCell5.Selectable = true;
                    // Leaves newCell5 as the only valid hex; every other valid cell is invalidated
                    // and tracked so it can be restored.
                    SetupNewAbilityToUse(newCell5);
                    PointArrowToAbility("stormcallerBasicAttack", false);
                    ArrowPointer.SetActive(true);
                    ArrowPointer.transform.position = newCell5.transform.position;
                    break;
            }
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes from the current unit before starting the coroutine. It
    /// treats the unit whose turn it is as the one that moved.
    /// </summary>
    private void StageObject_UnitFinishedMoving(object sender, System.EventArgs e)
    {
        CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving -= StageObject_UnitFinishedMoving;
        StartCoroutine(_finishUnitMove());
    }

    /// <summary>
    /// Hides the cell arrow, then waits one end-of-frame at a time until the current unit's
    /// isMoving clears, so the next step starts only after movement stops. The follow-up is chosen
    /// by the step key current at that moment.
    /// </summary>
    IEnumerator _finishUnitMove()
    {
        ArrowPointer.SetActive(false);
        yield return new WaitForEndOfFrame();
        while (CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.isMoving)
        {
            yield return new WaitForEndOfFrame();
        }
        switch (ForcedDialoguePlayed.AdditionalData.ToLowerInvariant())
        {
            case "tutorialmove":
                ForcePlayDialogue("TutorialEndTurn");
                break;
            case "tutorialhazards":
                // Subscribes before pointing at CrescentWave, so that picking it runs the
                // CrescentWave branch of the selection handler.
                EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                PointArrowToAbility("CrescentWave");
                break;
            case "tutorialprotectdialogue":
                ForcePlayDialogue("TutorialAoO");
                break;
            case "tutorialawareness":
                // Every enemy gets a very large hate value toward the special character. It is
                // also given a forced next move that keeps it on its own cell and melee-attacks
                // that character with its first skill.
                foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
                {
                    BaseClass mainChar = GuildManager.Instance.GetSpecialCharacter("mainChar0");
                    enemy.AddHate(10000000000, mainChar);
                    CellToConsider cell = new CellToConsider();
                    cell.AbilityToConsider = new AbilityToConsider();
                    cell.AbilityToConsider.CombatDesire = new AiCombatDesire(AiCombatDesireType.MeleeAttack, enemy.GetSkills()[0], 99999);
                    cell.AbilityToConsider.PrimaryTarget = mainChar;
                    cell.AbilityToConsider.Cells.Add(cell);
                    cell.Cell = enemy.StageObject.Cell;
                    cell.TargettedCell = mainChar.StageObject.Cell;
                    cell.Usefullness = 9999999;
                    enemy.ForceNextMovementToCell(cell);
                }
                break;
            case "tutorialflanking":
                Cell newCell3 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                newCell3 = newCell3.GetCelInDirection(HexDirection.DOWN_RIGHT);
                newCell3.Selectable = true;
                ArrowPointer.SetActive(true);
                ArrowPointer.transform.position = newCell3.transform.position;
                // The arrow goes on the cell down-right, and only guardianBasicAttack is usable;
                // no UI arrow is shown on the skill button.
                PointArrowToAbility("guardianBasicAttack", false);
                break;
        }
    }
    
    /// <summary>
    /// Sets ValidHexInCombat back to true on every tracked cell, starts an empty tracking list,
    /// makes every grid cell unselectable and disables all skill-bar abilities. Each step then
    /// opens only the cell or skill it needs.
    /// </summary>
    private void SetupNewTutorial()
    {
        if (CellsToTrackForTutorial != null)
        {
            foreach (var cel in CellsToTrackForTutorial)
            {
                cel.ValidHexInCombat = true;
            }
        }
        CellsToTrackForTutorial = new List<Cell>();
        foreach (var cell in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            cell.Selectable = false;
        }
        GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>().DisableAllAbilities();
    }

    /// <summary>
    /// Called with the dialogue used on this tile. It marks a forced tutorial as active, stores the
    /// dialogue as the current step, hides both world arrows and clears cell and skill limits
    /// before the per-key setup.
    /// </summary>
    public void ForcedDialogueUsedOnThisTileCallback(DynamicDialogueObjectCatalyst dialogueUsed)
    {
        CombatEngineTIO.Instance.IsForcedTutorialActive = true;
        ForcedDialoguePlayed = dialogueUsed;
        AbilityArrowPointer.SetActive(false);
        ArrowPointer.SetActive(false);
        SetupNewTutorial();
        switch (dialogueUsed.AdditionalData.ToLowerInvariant())
        {
            case "tutorial0": // Set up zone, all cells are invalid and no abilities can be used.

                // count is the enemy's position in GetEnemies order; the enemies at positions 1
                // and 2 get forced moves toward party members 1 and 3.
                int count = 0;
                foreach(var enemy in CombatEngineTIO.Instance.GetEnemies())
                {
                    for(int i = 0; i < enemy.GetSkills().Count; ++i)
                    {
                        var skill = enemy.GetSkills()[i];
                        skill.CanWeCrit = false;
                        if (skill.IdName == "Channel" || skill.IdName == "Repel")
                        {
                            // Every enemy skill loses crits, and Channel and Repel are removed. i
                            // is decremented after use so the skill that shifts into slot i is
                            // checked next. For example, with skills [A, Channel, B], Channel is
                            // removed at i=1, i drops to 0, and ++i makes it 1, which is now B.
                            enemy.CarefullyRemoveSkillWARNING(i--);
                        }
                    }

                    if (count == 1 || count == 2)
                    {
                        // Position 1 targets party index 1 and position 2 targets index 3, so the
                        // current party needs at least four members.
                        BaseClass target = PartyManager.Instance.GetCurrentParty()[count == 1 ? 1 : 3];
                        enemy.AddHate(100000000, target);
                        CellToConsider cell = new CellToConsider();
                        cell.AbilityToConsider = new AbilityToConsider();
                        cell.AbilityToConsider.CombatDesire = new AiCombatDesire(AiCombatDesireType.MeleeAttack, enemy.GetSkills()[0], 99999);
                        cell.AbilityToConsider.PrimaryTarget = target;
                        cell.AbilityToConsider.Cells.Add(cell);
                        // The forced destination is three hexes left of the enemy, attacking the
                        // target from there with its first remaining skill.
                        cell.Cell = enemy.StageObject.Cell.GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT);
                        cell.TargettedCell = target.StageObject.Cell;
                        cell.Usefullness = 999999;
                        enemy.ForceNextMovementToCell(cell);
                    } 
                
                    // An OutlawMarksman gets a ranged forced move at the special character. If it
                    // also sits at position 1 or 2, this ForceNextMovementToCell call comes after
                    // the melee one.
                    if(enemy is OutlawMarksman)
                    {
                        BaseClass mainChar = GuildManager.Instance.GetSpecialCharacter("mainChar0");
                        enemy.AddHate(100000000, mainChar);
                        CellToConsider cell = new CellToConsider();
                        cell.AbilityToConsider = new AbilityToConsider();
                        cell.AbilityToConsider.CombatDesire = new AiCombatDesire(AiCombatDesireType.RangeAttack, enemy.GetSkills()[0], 99999);
                        cell.AbilityToConsider.PrimaryTarget = mainChar;
                        cell.AbilityToConsider.Cells.Add(cell);
                        cell.Cell = enemy.StageObject.Cell.GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT);
                        cell.TargettedCell = mainChar.StageObject.Cell;
                        cell.Usefullness = 999999;
                        enemy.ForceNextMovementToCell(cell);

                    }
                    count++;
                }
                break;
            case "tutorialabilities":
                break;
            case "tutorialhazards":
                break;
        }
    }

    /// <summary>
    /// Saves the enemy health and attack-power difficulty values and then sets both to 1. It
    /// subscribes to the combat and dialogue events, hides all three arrows, and turns off misses,
    /// stat mods, injuries, dynamic hazards and crits.
    /// </summary>
    private void OnEnable()
    {
        BackupDifficultyOptions = new DifficultyOptions();
        BackupDifficultyOptions.EnemyAttackPower = SystemsManager.Instance.DifficultyOptions.EnemyAttackPower;
        BackupDifficultyOptions.EnemyHealth = SystemsManager.Instance.DifficultyOptions.EnemyHealth;
        SystemsManager.Instance.DifficultyOptions.EnemyHealth = 1;
        SystemsManager.Instance.DifficultyOptions.EnemyAttackPower = 1;
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnCombatEnd += _OnTutorialEnd;
        EventManager.Instance.OnAdviserPopClose += _CloseAdviserWindow;
        EventManager.Instance.OnDialogueFinished += Instance_OnDialogueFinished;
        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnCombatStart += Instance_OnCombatStart;
        ArrowPointer.SetActive(false);
        AbilityArrowPointer.SetActive(false);
        uiArrowPointer.gameObject.SetActive(false);
        CombatEngineTIO.Instance.OverrideCannotMiss = true;
        CombatEngineTIO.Instance.OverrideDisableStatMods = true;
        InjuriesManager.Instance.InjuriesEnabled = false;
        // Speeds are assigned in roster order from this four-entry array, so the roster must have
        // at most four members.
        int[] speeds = new int[] { 11, 2, 15, 0};
        int speedCount = 0;
        TioDungeons.Instance.GetCurrentTileSettingsDetails().AllowDynamicHazards = false;
        BaseSkill.IS_CRIT_ALLOWED = false;
        foreach (BaseClass character in GuildManager.Instance.GetRoster(false))
        {
            // MaxStat is saved before SetStartingValue overwrites it, so that OnDisable can
            // restore it.
            oldSpeedValues.Add(character.GetSubStat(CharacterEnums.CharacterSubStats.SPD).MaxStat);
            character.GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(speeds[speedCount++]);
        }
    }

    /// <summary>
    /// Enemies may not be listed yet when combat starts, so their speed setup runs in a coroutine.
    /// </summary>
    private void Instance_OnCombatStart()
    {
        StartCoroutine(_docombatstuff());
    }

    IEnumerator _docombatstuff()
    {
        // Polls once per frame until the engine reports enemies, then gives them speeds 8, 7 and 7
        // in list order; at most three enemies fit the array.
        while (CombatEngineTIO.Instance.GetEnemies().Count == 0)
        {
            yield return null;
        }
        int[] speeds = new int[] { 8, 7, 7, };
        int speedCount = 0;
        foreach (BaseClass character in CombatEngineTIO.Instance.GetEnemies())
        {
            oldSpeedValues.Add(character.GetSubStat(CharacterEnums.CharacterSubStats.SPD).MaxStat);
            character.GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(speeds[speedCount++]);
        }
    }

    /// <summary>
    /// Undoes OnEnable: it restores the difficulty values, crits, engine overrides, injuries and
    /// dynamic hazards, unsubscribes from the events, and destroys the UI arrow.
    /// </summary>
    private void OnDisable()
    {
        SystemsManager.Instance.DifficultyOptions.EnemyHealth = BackupDifficultyOptions.EnemyHealth;
        SystemsManager.Instance.DifficultyOptions.EnemyAttackPower = BackupDifficultyOptions.EnemyAttackPower;
        BaseSkill.IS_CRIT_ALLOWED = true;
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnCombatEnd -= _OnTutorialEnd;
        EventManager.Instance.OnAdviserPopClose -= _CloseAdviserWindow;
        EventManager.Instance.OnDialogueFinished -= Instance_OnDialogueFinished;
        EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
        CombatEngineTIO.Instance.OverrideCannotMiss = false;
        CombatEngineTIO.Instance.OverrideDisableStatMods = false;
        InjuriesManager.Instance.InjuriesEnabled = true;
        if (uiArrowPointer != null)
            Destroy(uiArrowPointer.gameObject);

        // Restores roster speeds by index from oldSpeedValues, which relies on GetRoster(false)
        // returning the same members in the same order as in OnEnable. Ability uses are reset as
        // well.
        int counter = 0;
        foreach (BaseClass character in GuildManager.Instance.GetRoster(false))
        {
            character.GetSubStat(CharacterEnums.CharacterSubStats.SPD).SetStartingValue(oldSpeedValues[counter++]);
            character.ResetAllAbilityUses();
        }
        TioDungeons.Instance.GetCurrentTileSettingsDetails().AllowDynamicHazards = true;
    }

    /// <summary>
    /// On combat end it drops the skill-selection, combat-end and adviser handlers, makes every
    /// cell selectable again, removes the move handler from each living party member, and hides or
    /// destroys the arrows. Removing a handler that was never added has no effect on a C# event.
    /// The remaining subscriptions stay until OnDisable.
    /// </summary>
    private void _OnTutorialEnd(EndOfCombatReason reason)
    {
        EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
        EventManager.Instance.OnCombatEnd -= _OnTutorialEnd;
        EventManager.Instance.OnAdviserPopClose -= _CloseAdviserWindow;
        foreach (var cell in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            cell.Selectable = true;
        }
        foreach (BaseClass character in PartyManager.Instance.GetCurrentAliveParty(false))
        {
            character.StageObject.UnitFinishedMoving -= StageObject_UnitFinishedMoving;
        }
        if (ArrowPointer != null)
            ArrowPointer.SetActive(false);
        if (uiArrowPointer != null)
            Destroy(uiArrowPointer.gameObject);
    }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        // When an OutlawEnforcer enters TutorialCell while that cell holds a turn-ending trap,
        // every unoccupied valid neighbour except the one to the right is invalidated and tracked.
        // This leaves the right-hand cell as its only open neighbour.
        if (TutorialCell == cell && obj is OutlawEnforcer && cell.ContainsTurnEndingTrap)
        {
            Cell cellInLoc = cell.GetCelInDirection(HexDirection.RIGHT);
            foreach(Cell celli in cell.GetValidCellNeighboursNotOccupied())
            {
                if(celli != cellInLoc)
                {
                    celli.ValidHexInCombat = false;
                    CellsToTrackForTutorial.Add(celli);
                }
            }
        }
    }

    /// <summary>
    /// Disables all skills and marks every valid cell except the given one as invalid, recording
    /// each in a new tracking list. For example, with 40 valid cells including the given one, 39
    /// are invalidated and tracked.
    /// </summary>
    private void SetupNewAbilityToUse(Cell cell)
    {
        GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>().DisableAllAbilities();
        CellsToTrackForTutorial = new List<Cell>();
        foreach (var cel in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            if (cell != cel && cel.ValidHexInCombat)
            {
                cel.ValidHexInCombat = false;
                CellsToTrackForTutorial.Add(cel);
            }
        }
    }


    /// <summary>
    /// A null skill returns early. Otherwise all arrows are hidden. If the skill is one the
    /// tutorial expects, the handler unsubscribes itself and marks that skill's target cell with
    /// the ability arrow.
    /// </summary>
    private void Instance_OnAbilitySelectedOnTaskBar(BaseSkill skill)
    {
        if (skill == null)
        {
            Debug.Log("We tried to click a skill too soon in the tutorial! That was close! Almost crashed!");
            return;
        }
        if (uiArrowPointer != null)
            uiArrowPointer.gameObject.SetActive(false);
        if (AbilityArrowPointer != null)
            AbilityArrowPointer.SetActive(false);
        if (ArrowPointer != null)
            ArrowPointer.SetActive(false);
        if (skill.IdName == "CrescentWave")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            Cell char0 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
            char0 = char0.GetCelInDirection(HexDirection.UP_RIGHT);
            SetupNewAbilityToUse(char0);
            if (AbilityArrowPointer != null)
            {                
                AbilityArrowPointer.SetActive(true);
                AbilityArrowPointer.transform.position = char0.transform.position;
            }
            // A second cell, one further up-right, is made valid again after SetupNewAbilityToUse;
            // it is not added to the tracking list.
            char0 = char0.GetCelInDirection(HexDirection.UP_RIGHT);
            char0.ValidHexInCombat = true;
        }

        if (skill.IdName == "ReturnToCinder")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            Cell char0 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
            char0 = char0.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);
            SetupNewAbilityToUse(char0);
            if (AbilityArrowPointer != null)
            {
                AbilityArrowPointer.SetActive(true);
                AbilityArrowPointer.transform.position = char0.transform.position;

            }
            // Stored so that Instance_OnEnterCombatCellEvent can react when an enemy steps onto
            // this cell.
            TutorialCell = char0;
        }
        if(skill.IdName == "guardianBasicAttack")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            Cell char0 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
            // This branch does not call SetupNewAbilityToUse, so the set of valid cells stays as
            // it was.
            char0 = char0.GetCelInDirection(HexDirection.DOWN_LEFT);
            if (AbilityArrowPointer != null)
            {
                AbilityArrowPointer.SetActive(true);
                AbilityArrowPointer.transform.position = char0.transform.position;
            }
        }
        else if (skill.IdName == "Conduit")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            Cell char0 = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
            char0 = char0.GetCelInDirection(HexDirection.DOWN_RIGHT).GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);
            SetupNewAbilityToUse(char0);
            if (AbilityArrowPointer != null)
            {
                AbilityArrowPointer.SetActive(true);
                AbilityArrowPointer.transform.position = char0.transform.position;
            }
        }
    }

    /// <summary>
    /// Each turn start hides all three arrows and clears cell and skill limits through
    /// SetupNewTutorial; steps then open only what they need.
    /// </summary>
    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        ArrowPointer.SetActive(false);
        AbilityArrowPointer.SetActive(false);
        uiArrowPointer.gameObject.SetActive(false);
        SetupNewTutorial();
    }
}
