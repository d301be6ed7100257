/*
 * Runs turn-based hex-grid combat as a scene singleton. StartCombat rolls for ambushes, places the
 * grid and starts PostCombatFieldSetup, which creates enemy stage objects and health overlays and
 * then hands control to the cell grid for deployment; FinishedDeployment resets per-battle static
 * flags and starts the turn cycle. Each turn, CalculateTurnOrder picks the next actor from speed,
 * the per-round bookkeeping lists and channeling placeholders. GoToNextTurn runs a coroutine that
 * waits on blockers, dialogue, camera and death animations, then declares victory or defeat or
 * tells the grid to end the turn. Animation-event callbacks forward to the queued ability, and
 * EndCombat tears down all per-combat state, UI and enemy objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using WorldMapStrategyKit;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using HexBoardDemo;
using FMODUnity;
using System.Linq;
using WorldMapStrategyKit.GUI.ComboBox;
using TIO.Quests;
using TMPro;

public class CombatEngineTIO : InputHandlerBase
{
    /// <summary>
    /// A reinforcement waiting to appear: the enemy type, the cell it will take, the warning object
    /// shown on that cell until then, and a countdown that CalculateTurnOrder lowers once per new
    /// round.
    /// </summary>
    private class SpawnInEnemies
    {
        public EnemyIds id;
        public Cell CellToSpawnIn;
        public GameObject SpawnInWarningObject;
        /// <summary>
        /// Decremented before it is tested at each new round, and the enemy spawns once it reaches
        /// zero or below, so the default of 1 means it spawns at the very next new round.
        /// </summary>
        public int RoundsUntilSpawn = 1;
    }


    /// <summary>
    /// Cached by the Instance getter after the first scene lookup.
    /// </summary>
    private static CombatEngineTIO _instance;

    /// <summary>
    /// Living enemies of the current encounter. PostCombatFieldSetup replaces it with a copy of the
    /// encounter's list, OnCharactersDeath moves entries to mDefeatedEnemies, and EndCombat empties
    /// it.
    /// </summary>
    private List<BaseEnemy> mEnemies = new List<BaseEnemy>();
    /// <summary>
    /// Enemies that died in combat. GetCharacterClassFromObject still searches them, and their
    /// stage objects are destroyed or shut down after the fight.
    /// </summary>
    public List<BaseEnemy> mDefeatedEnemies = new List<BaseEnemy>();
    /// <summary>
    /// Seeded from the alive party in StartCombat. Party members are removed from it on death or by
    /// RemoveFromCurrentCombatAlive.
    /// </summary>
    public List<BaseClass> ActiveCharactersInCombat = new List<BaseClass>();
    /// <summary>
    /// Every encounter started is appended here and the list is never cleared in this class, so it
    /// spans all battles.
    /// </summary>
    public List<CombatEncounter> CombatEncounters = new List<CombatEncounter>();
    public List<EffectedTile> EffectedTiles = new List<EffectedTile>();
    /// <summary>
    /// The order shown by TurnOrderUI. Index 0 is the character acting now. Entries with a null
    /// character mark the start of the next round, and ChannelingDelayObject entries mark where a
    /// channeled ability resolves.
    /// </summary>
    private List<TurnOrderCalculationObject> mTurnOrder = new List<TurnOrderCalculationObject>();

    /// <summary>
    /// Markers for targets with no line of sight. CalculateLineOfSight creates them and
    /// ClearLineOfSightObjects destroys them.
    /// </summary>
    public List<GameObject> LineOfSightObjects = new List<GameObject>();
    public List<GameObject> PushPullObjects = new List<GameObject>();
    /// <summary>
    /// Partial-cover markers. IsPartiallyBlockedCell looks up cells in this list, so it has to be
    /// cleared together with the markers it points to.
    /// </summary>
    public List<PartialLoSBlockedCell> PartialLineOfSightObjects = new List<PartialLoSBlockedCell>();

    private CellGrid mCellGrid;

    /// <summary>
    /// The ability being targeted or executed. Animation-event callbacks forward to it, and it is
    /// nulled at every turn calculation, on cancel and when combat ends.
    /// </summary>
    private BaseSkill mQueuedAbility;

    [SerializeField]
    private ExtraCombatInfoUI ExtraCombatInfo;

    [SerializeField]
    private GameObject DeathBloodSpray;

    private CombatState mCombatState;
    private CombatEncounter mCurrentCombatEncounter;

    /// <summary>
    /// Read case-insensitively as "left" or "right" by PositionCellGrid. It is cleared there when
    /// in a dungeon, and always cleared by EndCombat.
    /// </summary>
    public string ForcedCombatSide = "";
    /// <summary>
    /// Scripted events checked each time a round completes. At most one fires per round and it is
    /// removed once shown.
    /// </summary>
    public List<MidCombatEvent> MidCombatEvents = new List<MidCombatEvent>();

    /// <summary>
    /// Delayed callbacks. Each one counts the turn starts of its own character and fires when the
    /// count reaches its wait.
    /// </summary>
    private List<CombatActionOnAnotherTurn> mCombatActionsOnStartOfTurn = new List<CombatActionOnAnotherTurn>();
    /// <summary>
    /// While any blocker remains, CoroutineGoToNextTurn polls and will not advance, so every
    /// AddEndOfRoundBlock needs a matching RemoveEndOfRoundBlock.
    /// </summary>
    private List<CodeBlocker> mEndOfRoundBlocks = new List<CodeBlocker>();
    public List<CombatGridObstacle> CombatObstacles = new List<CombatGridObstacle>();

    /// <summary>
    /// Pending reinforcements. It is drained by CalculateTurnOrder when the countdowns expire and
    /// emptied (with the warning objects destroyed) by EndCombat.
    /// </summary>
    private List<SpawnInEnemies> SpawnInEnemiesList = new List<SpawnInEnemies>();

    /// <summary>
    /// Only the value "WasAmbushed" is tested. It forces the ambush roll to run and makes Ambushed
    /// true, and StartCombat resets it to empty afterwards.
    /// </summary>
    public string ForcingAmbush = "";
    public List<BaseClass> ActedThisRound = new List<BaseClass>(); // Characters who have performed an action this round (at all)
    private List<ChannelingDelayObject> ChannelingDelayObjects = new List<ChannelingDelayObject>(); // Characters who are currently channeling an ability
    public List<BaseClass> ForcedToEndOfList = new List<BaseClass>(); // Characters who moved towards an enemy to perform an attack, we should move them to the end of the list
    public List<BaseClass> MovedThisRound = new List<BaseClass>(); // Characters who have moved at any point this round
    private AudioClip[] mCombatAudio;

    [SerializeField]
    public CanvasGroup[] CanvasGroupsToShowHideWhenUiHidden;

    [SerializeField]
    public Transform CombatUi;

    public bool IsBossEncounter = false;
    public bool IsCombatActive = false;

    private SkillbarUI mSkillBarObject;
    private PlayerTeamStatsUI mPlayerTeamStats;
    private EnemyTeamStatsUI mEnemyTeamStats;
    private TargetStatsUI mTargetUI;

    public bool OverrideCannotMiss = false;
    public bool OverrideDisableStatMods = false;

    private Transform mTurnSpotlight;
    private bool IsSideSelectedYet;


    // Ui stuff
    private GameObject mObjectiveTracker;
    private CanvasGroup mCombatUiCanvasGroup;
    public Material OverlayMaterial;

    public GameObject PostCombatScreenPrefab;

    public bool IsForcedTutorialActive = false;

    /// <summary>
    /// Zero during the first round and incremented when each later round begins. First-round-only
    /// traits such as Hesitant and ReadyForAction test for zero.
    /// </summary>
    private int mNumRounds = 0;

    [SerializeField]
    public SpriteRenderer ScreenCover;

    /// <summary>
    /// PostCombatFieldSetup keeps waiting while this object exists. Unity's null comparison becomes
    /// true once the object is destroyed, which releases the wait.
    /// </summary>
    private GameObject AmbushedWarningGameObject;

    /// <summary>
    /// Set by other code to give a character an extra turn. The next CalculateTurnOrder moves it to
    /// the front, does not record it in ActedThisRound, and then clears this field.
    /// </summary>
    public BaseClass ForceToFrontOfOrder;

    public TurnOrderUI TurnOrderUI;

    public GameObject TutorialGameObject;

    /// <summary>
    /// Together with prevState, this lets Update swap the grid into the cell-details state while
    /// the details button is held and restore the earlier state on release.
    /// </summary>
    private bool detailsButtonHeld;
    private CellGridState prevState;

    /// <summary>
    /// Reset to true by CalculateTurnOrder and set to false when GoToNextTurn(BaseClass, int)
    /// accepts a request, so only the first request per turn starts the next-turn coroutine.
    /// </summary>
    public bool CanWeAdvanceToNextTurn;
    public bool AbilityIsAnimating;
    public bool IsCombatWaiting;
    /// <summary>
    /// Static, so it survives between encounters. FinishedDeployment and EndCombat reset it, and
    /// CoroutineGoToNextTurn waits while it is true.
    /// </summary>
    public static bool WaitingOnDeathAnim;
    /// <summary>
    /// Taken from the first entry of the freshly built turn order. GetCurrentCharactersTurn falls
    /// back to the party leader when it is null.
    /// </summary>
    private BaseClass CurrentCharactersTurn;
    /// <summary>
    /// True while DelayedForcedAbilityUsage runs. GoToNextTurn(BaseClass, int) ignores requests
    /// during that time.
    /// </summary>
    public bool IsForcingAbility;

    static public CombatEngineTIO Instance
    {
        get
        {
            // Comparing with default uses Unity's overloaded equality, so a destroyed instance
            // also triggers a fresh FindObjectOfType search.
            if (_instance == default(CombatEngineTIO))
            {
                _instance = FindObjectOfType(typeof(CombatEngineTIO)) as CombatEngineTIO;
            }

            return _instance;
        }
    }

    public BaseSkill QueuedAbility
    {
        get
        {
            return mQueuedAbility;
        }
    }

    public CombatState CurrentCombatState
    {
        get
        {
            return mCombatState;
        }
    }

    public HexDirection AimDirection
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns the current position of an enemy by looking at it's direct combat location
    /// </summary>
    public int[] GetEnemyCombatPos(ShortGuid guid)
    {
        if (mCurrentCombatEncounter != null)
        {
            return mCurrentCombatEncounter.GetCombatPos(guid);
        }
        Debug.LogWarning("Tried getting an enemy position but we don't have a current CombatEncounter cached to check it from");
        // The {-1, -1} sentinel lets callers detect that there is no encounter without an
        // exception being thrown.
        return new int[2] { -1, -1 };
    }
    public CombatEncounter CurrentCombatEncounter
    {
        get
        {
            return mCurrentCombatEncounter;
        }
    }

    /// <summary>
    /// PositionCellGrid stores its startOnRight result here unchanged. ForcedCombatSide "left"
    /// therefore sets this to true and "right" sets it to false.
    /// </summary>
    public bool StartCombatOnLeft
    {
        get;
        private set;
    }

    /// <summary>
    /// The party was surprised. StartCombat decides this, and it also stops the ReadyForAction
    /// trait from granting the top speed in round one.
    /// </summary>
    public bool Ambushed
    {
        get;
        private set;
    }

    /// <summary>
    /// The party surprised the enemy. This requires a scouted tile and a final roll above 95, and
    /// it can never be true together with Ambushed.
    /// </summary>
    public bool AmbushedEnemy
    {
        get;
        private set;
    }

    /// <summary>
    /// Restored to true by EndCombat, so turning deployment off only lasts for one fight.
    /// </summary>
    public bool DeploymentEnabled
    {
        get;
        set;
    } = true;

    public SkillbarUI SkillBarUiObject
    {
        get
        {
            return mSkillBarObject;
        }
    }

    public CellGrid CellGrid
    {
        get
        {
            return mCellGrid;
        }
    }

    public int NumRounds
    {
        get
        {
            return mNumRounds;
        }
    }

    /// <summary>
    /// Returns the key that RemoveEndOfRoundBlock needs. Until that key is removed,
    /// CoroutineGoToNextTurn keeps polling every 0.08 seconds.
    /// </summary>
    public ShortGuid AddEndOfRoundBlock(string reason)
    {
        CodeBlocker cb = new CodeBlocker();
        cb.reason = reason;
        mEndOfRoundBlocks.Add(cb);
        Debug.Log("Adding Combat Log Blocker = " + reason + " | " + cb.guid);

        return cb.guid;
    }

    public void RemoveEndOfRoundBlock(ShortGuid guid)
    {
        // An unknown or already-removed key only logs a warning, so removing a key twice has no
        // effect.
        CodeBlocker blocker = mEndOfRoundBlocks.Find(b => b.guid == guid);
        if (blocker != null)
        {
            Debug.Log("Removing Combat Log Blocker = " + blocker.reason + " | " + blocker.guid);
            mEndOfRoundBlocks.Remove(blocker);
        }
        else
        {
            Debug.LogWarning("Tried to remove a blocker " + guid + " but couldnt find it");
        }
    }

    public void HidePlayerEnemyTeamStats()
    {
        mPlayerTeamStats.DestroyAllPlayerStatsObject();
        mEnemyTeamStats.DestroyAllPlayerStatsObject();
    }

    public void Awake()
    {

        // Every UI reference is found by tag or hierarchy path once at startup, so these objects
        // must exist in the scene when this component wakes.
        mCombatUiCanvasGroup = GameObject.FindGameObjectWithTag("CombatUI").GetComponent<CanvasGroup>();
        mTargetUI = GameObject.FindGameObjectWithTag("TargetStatsUI").GetComponent<TargetStatsUI>();
        mTargetUI.gameObject.SetActive(false);
        mSkillBarObject = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        mTurnSpotlight = GameObject.Find("Lighting/PlayerTurnLight").transform;
        // Sets the spotlight fully transparent and hides it until CellGridFinishedSetup turns it
        // on.
        mTurnSpotlight.gameObject.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        mTurnSpotlight.gameObject.SetActive(false);
        mPlayerTeamStats = GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>();
        mEnemyTeamStats = GameObject.Find("Canvas/CombatUIOther/EnemyTeamStats").GetComponent<EnemyTeamStatsUI>();
        mObjectiveTracker = GameObject.FindGameObjectWithTag("ObjectiveTracker");
        GameObject.FindGameObjectWithTag("CombatUI").GetComponent<CanvasGroup>().alpha = 0;


        mCellGrid = GameObject.Find("CellGrid").GetComponent<CellGrid>();
        // The grid stays inactive between fights. StartCombat enables it and CheckForEndOfDungeon
        // disables it again.
        mCellGrid.gameObject.SetActive(false);

        ShowCurrentPartyUi();
    }

    public void ShowCurrentPartyUi()
    {
        // Fills the party panel only when it is empty, so calling this again while portraits are
        // shown does nothing.
        if (mPlayerTeamStats.NumPlayers == 0)
        {
            StartCoroutine(DelayedAwake());
        }
    }

    private IEnumerator DelayedAwake()
    {
        // Waits frame by frame until both the quest/dialogue loader and the dynamic data manager
        // report they are done, because the party list is not ready before that.
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading)
        {
            yield return null;
        }
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty(false, false);
        mPlayerTeamStats.SetPlayers(party);
    }

    // In combat we need the player_team_state obj to be the transform of the original gameobject in MoneyAndPartyMenu/PlayerFormation.
    // But when we are in the use item ui, we want to use the team_state obj in useItemUi.
    public void SetCharacterPortraitParent(bool useTeamStatsGameObject)
    {
        // true puts each portrait back into the team stats panel as a column stacked downward, so
        // the third portrait found sits at y = -2 × PLAYER_STAT_BOX_SIZE. false moves the
        // portraits into the use-item thumbnails and keeps their world position.
        if (useTeamStatsGameObject)
        {
            // Counts only the portraits actually found, so a character without a portrait leaves
            // no gap in the column.
            int offsetNumber = 0;
            foreach (BaseClass mCharacter in PartyManager.Instance.GetCurrentAliveParty(false, false))
            {
                PlayerStatsUI playerExtraInfo = mPlayerTeamStats.GetPlayerStatsUI(mCharacter);
                if (playerExtraInfo != null)
                {
                    playerExtraInfo.SetMode(true);
                    playerExtraInfo.gameObject.transform.SetParent(mPlayerTeamStats.transform, false);
                    playerExtraInfo.Rect.anchoredPosition = new Vector2(0, -mPlayerTeamStats.PLAYER_STAT_BOX_SIZE * offsetNumber);
                    offsetNumber++;
                }
            }
        }
        else
        {
            foreach (BaseClass mCharacter in PartyManager.Instance.GetCurrentAliveParty(false, false))
            {
                PlayerStatsUI playerExtraInfo = mPlayerTeamStats.GetPlayerStatsUI(mCharacter);
                if (playerExtraInfo != null)
                {
                    playerExtraInfo.SetMode(false);
                    // worldPositionStays is true here and false above, so the portraits keep their
                    // on-screen position when moved into the item UI.
                    playerExtraInfo.gameObject.transform.SetParent(PlayerInventory.Instance.useItemUi.GetComponent<UseItemUi>().Thumbnails.transform, true);
                }
            }
        }
    }

    public void AddEnemyToCurrentEncounterInNumRounds(EnemyIds id, Cell cellToSpawnIn, int numRoundsUntilSpawnedIn)
    {
        // Queues the enemy instead of spawning it. With numRoundsUntilSpawnedIn = 2,
        // CalculateTurnOrder lowers the counter to 1 and then 0 over the next two new rounds and
        // spawns the enemy on the second.
        SpawnInEnemies sie = new SpawnInEnemies();
        sie.CellToSpawnIn = cellToSpawnIn;
        sie.id = id;
        sie.RoundsUntilSpawn = numRoundsUntilSpawnedIn;
        sie.SpawnInWarningObject = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/CommonProps/_Hazards/approachingEnemyWarning/approachingEnemyWarning.prefab", BundleEnum.Dungeons));
        // The warning prefab sits on the target cell until the spawn, or until EndCombat destroys
        // it.
        sie.SpawnInWarningObject.transform.position = sie.CellToSpawnIn.transform.position;

        SpawnInEnemiesList.Add(sie);


        CameraAnimManager.Instance.AddCameraFocus(cellToSpawnIn.transform.position, 1, 1.5f);
    }

    public BaseClass AddEnemyToCurrentEncounter(EnemyIds enemyId, Cell cellToSpawnIn, bool canActThisRound = false)
    {
        // A random walk over adjacent cells looks for a free cell, starting again from the
        // original cell whenever no neighbour is returned. Because of the post-increment test, up
        // to thirteen stepped-to cells are checked before the spawn is abandoned and null
        // returned.
        Cell cellBackup = cellToSpawnIn;
        int count = 0;
        while (cellToSpawnIn.IsTaken)
        {
            // Each step starts from the last cell tried rather than the original, so the search
            // can drift several cells away from the requested spot.
            cellToSpawnIn = CombatEngineTIO.Instance.CellGrid.GetRandomAdjacentCell(cellToSpawnIn);
            if (cellToSpawnIn == null)
            {
                cellToSpawnIn = cellBackup;
            }
            if (count++ > 12)
            {
                return null;
            }
        }
        BaseEnemy newEnemy = Utility.AddEnemyToObject(null, enemyId);
        newEnemy.SkipAwakeningSound = false;
        // The enemy is added to both the encounter's list and mEnemies, keeping the two lists in
        // step for enemies added mid-fight.
        mCurrentCombatEncounter.mEnemies.Add(newEnemy);
        mEnemies.Add(newEnemy);

        GameObject enemyCharacterObject = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset(newEnemy.ResourceObject, BundleEnum.Enemies), cellToSpawnIn.transform.position, Quaternion.identity);
        enemyCharacterObject.transform.parent = GameObject.FindGameObjectWithTag("Units").transform;
        newEnemy.SetStageObject(enemyCharacterObject.GetComponent<BaseUnitStageObject>());
        newEnemy.StartNewCombatEncounter();

        GameObject healthPlayerOverlay = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/HealthOverlay.prefab"), Vector3.zero, Quaternion.identity);
        healthPlayerOverlay.GetComponent<PlayerHealthbarOverlay>().SetCharacter(newEnemy);
        GameObject holder = GameObject.FindGameObjectWithTag("HealthBarOverlays");
        healthPlayerOverlay.GetComponent<RectTransform>().SetParent(holder.transform, false);


        mEnemyTeamStats.AddPlayer(newEnemy);


        Transform unitHolder = GameObject.FindGameObjectWithTag("Units").transform;
        // The stage object created above was parented last under the Units holder, so its last
        // child is that object and it is handed to SpawnUnit.
        Unit u = CellGrid.GetComponent<IUnitGenerator>().SpawnUnit(newEnemy, cellToSpawnIn, unitHolder.GetChild(unitHolder.childCount - 1).GetComponent<Unit>());
        u.SetCharacterClassObject(newEnemy);
        CellGrid.Units.Add(u);

        // A newcomer that may not act is marked as already acted, so CalculateTurnOrder skips it
        // until the next new round clears ActedThisRound. Scheduled reinforcements pass true.
        if (!canActThisRound)
        {
            ActedThisRound.Add(u.CharacterClass);
        }
        return newEnemy;
    }

    public BaseClass GetClosestOpponent(BaseClass bc)
    {
        // Party members search the enemy list and enemies search the alive party. Opponents
        // without a cell are skipped, and null is returned when none qualify.
        if (bc.IsGoodGuy)
        {
            BaseClass closestChar = null;
            int curDist = 9999;
            var enemies = Instance.GetEnemies();
            foreach (BaseClass e in enemies)
            {
                if (e.IsAlive && e.StageObject.Cell != null)
                {
                    int dist = e.StageObject.Cell.GetDistance(bc.StageObject.Cell);
                    // Because the test is <=, a tie goes to the opponent found later in the list.
                    // Distances above the 9999 starting value are never chosen.
                    if (dist <= curDist)
                    {
                        curDist = dist;
                        closestChar = e;
                    }
                }
            }
            return closestChar;
        }
        else
        {
            BaseClass closestChar = null;
            int curDist = 9999;
            var players = PartyManager.Instance.GetCurrentAliveParty();
            foreach (BaseClass e in players)
            {
                if (e.IsAlive && e.StageObject.Cell != null)
                {
                    int dist = e.StageObject.Cell.GetDistance(bc.StageObject.Cell);
                    if (dist <= curDist)
                    {
                        curDist = dist;
                        closestChar = e;
                    }
                }
            }
            return closestChar;
        }
    }

    /// <summary>
    /// Refreshed after deployment and after every turn change from the character whose turn it now
    /// is.
    /// </summary>
    public bool IsCurrentTurnAlly
    {
        get;
        private set;
    }

    public IEnumerator PostCombatFieldSetup()
    {
        // Yields briefly before the setup so the rest of StartCombat finishes first.
        yield return new WaitForSeconds(.01f);
        ShowCurrentPartyUi();

        // Music:
        var music = mCurrentCombatEncounter.GetMusic();

        // FModEvents.Count works as a "no specific track" value, which falls back to the region's
        // battle music.
        if (music == FModEvents.Count)
        {
            FModSounds.Instance.PlayRegionalSpecificBattleMusic();
        }
        else
        {
            FModSounds.Instance.PlayMusic(music);
        }

        FModSounds.Instance.PlayOneShot(FModEvents.CombatStart);

        // Paired with the unsubscribe in EndCombat. Starting a combat without ending the previous
        // one would register OnCharacterDeath twice.
        EventManager.Instance.OnCharacterDiedEvent += OnCharacterDeath;
        EventManager.Instance.TriggerCombatStart();
        GameObject.FindGameObjectWithTag("Canvas").transform.Find("WorldInfo").GetComponent<CanvasGroup>().alpha = 0;
        mCombatUiCanvasGroup.blocksRaycasts = true;
        StartCoroutine(Utility.ShowHide(true, mCombatUiCanvasGroup));
        mQueuedAbility = null;
        // Stays WAITING until deployment completes and CellGridFinishedSetup moves the state on.
        mCombatState = CombatState.WAITING;
        TurnOrderUI.SetVisible(true);
        Vector3 oldCamPos = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().transform.localPosition;
        oldCamPos.z = 0;


        // Copies the encounter's list so that removals from mEnemies on death do not change the
        // encounter's own roster.
        mEnemies = new List<BaseEnemy>(mCurrentCombatEncounter.mEnemies);

        for (int i = 0; i < mEnemies.Count; i++)
        {
            // Enemy objects are created at (-9999, -9999) instead of on a cell.
            GameObject enemyCharacterObject = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset(mEnemies[i].ResourceObject, BundleEnum.Enemies), new Vector3(-9999, -9999, 0), Quaternion.identity);
            enemyCharacterObject.transform.parent = GameObject.FindGameObjectWithTag("Units").transform;
            mEnemies[i].SetStageObject(enemyCharacterObject.GetComponent<BaseUnitStageObject>());
            mEnemies[i].StartNewCombatEncounter();

            GameObject healthPlayerOverlay = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/HealthOverlay.prefab"), Vector3.zero, Quaternion.identity);
            healthPlayerOverlay.GetComponent<PlayerHealthbarOverlay>().SetCharacter(mEnemies[i]);

            GameObject holder = GameObject.FindGameObjectWithTag("HealthBarOverlays");
            healthPlayerOverlay.GetComponent<RectTransform>().SetParent(holder.transform, false);
        }
        mCellGrid.PostInit();



        StartCoroutine(Utility.ShowHide(false, mPlayerTeamStats.GetComponent<CanvasGroup>(), 1.1f));

        StartCoroutine(Utility.ShowHide(true, mPlayerTeamStats.GetComponent<CanvasGroup>()));
        // Converts the enemy list to BaseClass because the enemy stats panel takes the common base
        // type.
        mEnemyTeamStats.SetPlayers(mEnemies.Cast<BaseClass>().ToList<BaseClass>(), 2f);

        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        // Every alive party member is reset for the encounter, put into an idle animation, and has
        // its physics and mouse-over colliders disabled.
        for (int i = 0; i < party.Count; i++)
        {
            party[i].StartNewCombatEncounter();
            party[i].SetAnimFloat("Speed", 0);
            party[i].StageObject.DisableCollision();
            party[i].StageObject.SetMouseOverCollisionEnabled(false);
            GameObject healthPlayerOverlay = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/HealthOverlay.prefab"), Vector3.zero, Quaternion.identity);
            healthPlayerOverlay.GetComponent<PlayerHealthbarOverlay>().SetCharacter(party[i]);
            GameObject holder = GameObject.FindGameObjectWithTag("HealthBarOverlays");
            healthPlayerOverlay.GetComponent<RectTransform>().SetParent(holder.transform, false);
        }


        // Holds the intro until dialogue animation has finished and any ambush banner has been
        // destroyed.
        while (QuestAndDialogueLoader.Instance.WaitOnAnimToFinish || AmbushedWarningGameObject != null)
        {
            yield return null;
        }


        PlayStartOfCombatAnim();
        // CombatEntroAnimDone runs when the blur finishes. The grid game starts after a fixed 1.5
        // second wait, independent of that callback.
        CameraAnimManager.Instance.Effects.DoBlur(CombatEntroAnimDone, 1.2f);
        FModSounds.Instance.PlayOneShot(FModEvents.CombatIntro);
        yield return new WaitForSeconds(1.5f);
        mCellGrid.StartGame();

        TioDungeons.Instance.ShowHints(false);
    }

    public void PlayAmbushWarning(bool weWereAmbushed)
    {
        // The instance is stored so PostCombatFieldSetup can wait for it to go away.
        AmbushedWarningGameObject = Instantiate(TioDungeons.Instance.AmbushAnimPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
        if (weWereAmbushed)
        {
            AmbushedWarningGameObject.transform.GetChild(0).Find("Ambush").GetComponent<TextMeshProUGUI>().SetText("");
        }
        else
        {
            AmbushedWarningGameObject.transform.GetChild(0).Find("BeenAmbushed").GetComponent<TextMeshProUGUI>().SetText("");
        }

    }

    public void PlayStartOfCombatAnim()
    {
        Instantiate(TioDungeons.Instance.StartOfCombatAnimPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
    }

    public void FinishedDeployment()
    {
        // These flags are static, so their values would otherwise carry over from the previous
        // battle into this one.
        WaitingOnDeathAnim = false;
        BaseEnemy.DRAMATIC_DEATH_PLAYING = false;
        
        BountyHunterEnemy.GrenadeInUse = false;
        Ritualist.HasSummonedThisBattle = false;
        BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;
        FallingRocksTrapTile.BigRocksFalling = false;
        SpectralBladeTileTrap.SpectralBladesAttacking = false;
        
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        foreach (BaseClass c in party)
        {
            c.StageObject.StartCombat();
            // An InspirationalLeader gives +5 spirit to each adjacent ally other than itself, and
            // both characters record an INSPIRED relationship event toward each other.
            if (c.HasTrait(CharacterTrait.InspirationalLeader))
            {
                var ss = c.StageObject.Cell.GetValidCellNeighboursWithUnits();
                foreach (Cell s in ss)
                {
                    if (s.Unit.CharacterClass != c && s.Unit.CharacterClass.IsGoodGuy)
                    {
                        s.Unit.CharacterClass.ModifySpirit(5);
                        c.AlterRelationship(s.Unit.CharacterClass.UNIQUE_ID, RelationshipAlteringEvent.INSPIRED);
                        s.Unit.CharacterClass.AlterRelationship(c.UNIQUE_ID, RelationshipAlteringEvent.INSPIRED);
                    }
                }
            }
        }




        mCellGrid.FinishedDeployment();

        // The turn order already exists at this point, so this reads whoever acts first.
        IsCurrentTurnAlly = GetCurrentCharactersTurn().IsGoodGuy;
        StateManager.Instance.ChangeGameState(GameState.Combat);
        // Calls CellGridFinishedSetup directly, which turns on the spotlight and the skill bar.
        CellGridFinishedSetup();
    }

    public void RemoveFromCurrentCombatAlive(BaseClass character)
    {
        // Takes the character out of the fight without killing it: it leaves the combat list and
        // the turn order, its cell is freed, and its object is moved far off-screen.
        ActiveCharactersInCombat.Remove(character);
        mTurnOrder.RemoveAll(d => d.character == character);
        UpdateTurnOrderUI(false);
        // The exit-cell event fires before the cell's Unit is cleared, so listeners still see the
        // character on that cell.
        EventManager.Instance.TriggerOnExitCombatCellEvent(character.StageObject.Cell, character);
        if (character.StageObject.Cell.Unit != null)
        {
            character.StageObject.Cell.Unit = null;
        }
        character.StageObject.transform.position = new Vector3(-9999, -9999, 0);
    }

    public void StartCombat(CombatEncounter encounter, bool playersOnLeft)
    {
        // The short form always moves the grid, animates walking into cells and disables ambushes.
        StartCombat(encounter, playersOnLeft, true, true, false);
    }

    public void StartCombat(CombatEncounter encounter, bool playersOnLeft, bool updateGridPosition, bool animateWalkingToCells, bool canGetAmbushed)
    {
        // Boss fights can never produce an ambush.
        canGetAmbushed = Instance.IsBossEncounter ? false : canGetAmbushed;

        try
        {

            // A visible boss icon on the current map tile also disables ambushes. If the lookup
            // throws, the error is only logged and ambushes stay allowed.
            if (TioDungeons.Instance.MapManager.CurrentTile.EventIcon.IsBossIconVisible())
            {
                canGetAmbushed = false;
            }
        }
        catch (System.Exception)
        {
            Debug.Log("Error looking for boss fight icon");
        }
        GuildManager.Instance.TotalBattles++;
        TioDungeons.Instance.MapManager.DungeonTime.OnCombatStart();

        ActiveCharactersInCombat = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, false).ToList());


        IsForcedTutorialActive = false;
        mCellGrid.gameObject.SetActive(true);

        IsCombatActive = true;
        mCellGrid.AnimateWalkingToCells = animateWalkingToCells;
        SkillBarUiObject.UpdateInfoBar(InfoBarDetailEnum.None);
        // Round bookkeeping is reset so nothing from an earlier fight affects who has moved or
        // acted.
        MovedThisRound = new List<BaseClass>();
        ActedThisRound = new List<BaseClass>();
        ForcedToEndOfList = new List<BaseClass>();
        mNumRounds = 0;
        if (updateGridPosition)
        {
            PositionCellGrid();
        }

        if (CityViewerController.Instance.IsInCity)
        {
            TioDungeons.Instance.WorldInfoUi.gameObject.SetActive(false);
        }

        // track all combat encounters
        CombatEncounters.Add(encounter);
        // Kept as the current encounter until EndCombat marks it finished and clears it.
        mCurrentCombatEncounter = encounter;

        // The roll is 0–99 plus party perception, with -5 for each HardOfHearing member and +5 for
        // each Vigilant one. The threshold is 16 minus the guild detection bonus plus 10 per
        // ENEMY_PREPARATIONS mod. Example: roll 10, perception 3 and one Vigilant give 18; one
        // preparation mod makes the threshold 26, and 18 < 26 means an ambush if the tile is
        // unscouted.
        if (ForcingAmbush == "WasAmbushed" || (canGetAmbushed && ConsoleInitializer.AmbushedInCombatEnabled))
        {
            float rand = UnityEngine.Random.Range(0, 100) + PartyManager.Instance.GetPartyPerception();
            float detectionThreshold = 16;
            detectionThreshold -= GuildManager.Instance.Upgrades.GetDetectAmbushBonus();

            foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
            {
                if (c.HasTrait(CharacterTrait.HardOfHearing))
                {
                    rand -= 5;
                }

                if (c.HasTrait(CharacterTrait.Vigilant))
                {
                    rand += 5;
                }
            }

            detectionThreshold += TioDungeons.Instance.MapManager.DungeonTime.NumHasTimeMod(TimePartyModEnum.ENEMY_PREPARATIONS) * 10;


            Debug.Log("PERCEPTION ROLL = " + rand);
            // A scouted tile prevents an ambush unless one is being forced.
            Ambushed = (rand < detectionThreshold && !TioDungeons.Instance.MapManager.CurrentTile.BeenScouted) || ForcingAmbush == "WasAmbushed";

            // Tactician bonuses and the guild upgrade are added only after Ambushed has been
            // decided, so they affect only the chance of ambushing the enemy.
            foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
            {
                if (c.HasTrait(CharacterTrait.Tactician))
                {
                    if (TioDungeons.Instance.CurrentTile.mTileObject.wasScouted)
                    {
                        rand += 5;
                    }
                }
            }

            rand += GuildManager.Instance.Upgrades.GetAmbushChanceIncrease();

            // Example: a final value of 97 on a scouted tile with no ambush sets AmbushedEnemy. On
            // an unscouted tile it stays false whatever the roll.
            AmbushedEnemy = !Ambushed && ((rand > 95 && TioDungeons.Instance.MapManager.CurrentTile.BeenScouted));

            if (Ambushed)
            {
                PlayAmbushWarning(true);
                foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
                {
                    GenerateSpirit(c, SpiritChangeAction.BEEN_AMBUSHED);
                }
            }
            else if (AmbushedEnemy)
            {
                foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
                {
                    GenerateSpirit(c, SpiritChangeAction.AMBUSHING_AN_ENEMY);
                }
            }
        }
        else
        {
            Ambushed = false;
        }

        // Clears the forced ambush so it applies to this fight only.
        ForcingAmbush = "";
        mTargetUI.gameObject.SetActive(true);
        mTargetUI.Hide();
        StartCoroutine(PostCombatFieldSetup());
        // Drops input registrations left over from before the fight.
        Inputs = new List<TioInputRegister>();
    }

    public void PositionCellGrid()
    {
        Debug.Log("positionCellGrid called");
        // The grid hangs under the current tile's stage object at a fixed local offset, so it
        // moves with that tile.
        mCellGrid.transform.SetParent(TioDungeons.Instance.MapManager.CurrentTile.TileObject.stageObject.transform);
        Debug.Log("CellGrid parent set");
        mCellGrid.transform.localPosition = new Vector3(-1071, -1717, 0);

        // The side is chosen once per fight. EndCombat clears IsSideSelectedYet so the next fight
        // chooses again.
        if (!IsSideSelectedYet)
        {
            bool startOnRight = TioDungeons.Instance.MapManager.LastMoveToRight;
            if (TioDungeons.Instance.NotInADungeon)
            {
                // Outside a dungeon, Random.Range(0, 2) returns 0 or 1, which gives a 50/50 side.
                startOnRight = UnityEngine.Random.Range(0, 2) == 0;
            }

            // A forced side overrides both the last move direction and the random choice.
            if (CombatEngineTIO.Instance.ForcedCombatSide.ToLowerInvariant() == "left")
            {
                startOnRight = true;
            }
            else if (CombatEngineTIO.Instance.ForcedCombatSide.ToLowerInvariant() == "right")
            {
                startOnRight = false;
            }

            // Outside a dungeon the forced side is kept for later calls until EndCombat clears it.
            if (!TioDungeons.Instance.NotInADungeon)
            {
                ForcedCombatSide = "";
            }

            StartCombatOnLeft = startOnRight;
            IsSideSelectedYet = true;
        }
    }

    public Transform GetCombatFocusTransform()
    {
        // Returns no focus while the combat UI is still fading in or no turn order exists yet.
        if (mCombatUiCanvasGroup.alpha < 1 || mTurnOrder.Count == 0 || CurrentCharactersTurn.StageObject == null)
        {
            return null;
        }
        return GetCurrentCharactersTurn().StageObject.GetStageObjectCharacterTransform();
    }

    private void CombatEntroAnimDone()
    {
        // Runs as the blur callback once the combat intro finishes.
        DynamicDialogueManager.Instance.PlayDialogue();
        mObjectiveTracker.SetActive(true);
    }

    public void CellGridFinishedSetup()
    {
        // Goes through WAITING, and DelayOfCombat then switches straight to CHOOSE_ACTION and
        // activates the skill bar.
        mCombatState = CombatState.WAITING;
        mTurnSpotlight.gameObject.SetActive(true);
        DelayOfCombat();
    }

    /// <summary>
    /// This is called by an animation event.
    /// </summary>
    public void OnAttackLanded()
    {
        // This and the callbacks below are triggered by animations, so each one ignores calls that
        // arrive when no ability is queued instead of throwing.
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnAttackLanded called with no mQueuedAbility");
            return;
        }
        mQueuedAbility.PrepareDamage();
    }

    public void OnCharacterVoicePlay()
    {
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnCharacterVoicePlay called with no mQueuedAbility");
            return;
        }
        mQueuedAbility.PlayCharacterVoice();
    }

    public void OnMiscCallbackForAbility()
    {
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnMiscCallbackForAbility called with no mQueuedAbility");
            return;
        }
        mQueuedAbility.MiscCallback();
    }

    /// <summary>
    /// With no queued ability, this clears a stuck attack-of-opportunity flag
    /// (CoroutineGoToNextTurn waits on it) and tells the current character its ability finished, so
    /// the turn can still move on.
    /// </summary>
    public void OnAttackAnimComplete()
    {
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnAttackAnimComplete called with no mQueuedAbility");

            if(BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
            {
                Debug.LogError("no queued ability and an AOO is happening. might have a soft lock. Setting it to false to hopefully stop it");
                BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;
            }

            Instance.CurrentCharactersTurn?.AbilityFinished();
            
            return;
        }
        mQueuedAbility.OnAttackAnimComplete();
    }

    public void OnPlayAudio()
    {
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnPlayAudio called with no mQueuedAbility");
            return;
        }
        mQueuedAbility.OnPlayAudio();
    }

    public void OnPlayGetHitAudio()
    {
        if (mQueuedAbility == null)
        {
            Debug.LogWarning("OnPlayAudio called with no mQueuedAbility");
            return;
        }
        mQueuedAbility.PlayHitLandedSound();
    }

    public void SetQueuedAbility(BaseSkill skill)
    {
        mQueuedAbility = skill;
    }

    public void DebugForceTurnOrder(string[] newTurnOrder)
    {
        // int.Parse throws a FormatException on non-numeric entries. Values at or above the party
        // size have the party count subtracted, and the order is then rebuilt by
        // CalculateTurnOrder.
        mTurnOrder = new List<TurnOrderCalculationObject>();
        IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();

        for (int i = 0; i < newTurnOrder.Length; i++)
        {
            int v = int.Parse(newTurnOrder[i]);
            if (v >= party.Count)
            {
                v -= party.Count;
            }
        }
        CalculateTurnOrder();
    }

    public void StartChanneling(BaseClass user, int numTurns)
    {
        // global:: reaches the TurnOrderUI type, because this class has a field with the same
        // name.
        global::TurnOrderUI.ForceNextUpdateToRefresh = true;
        ChannelingDelayObject cdo = new ChannelingDelayObject();
        cdo.character = user;
        // The character leaves the normal order (IsChanneling) and is represented by this
        // placeholder. CalculateTurnOrder lowers NumTurnsLeft before placing it, so the +1 cancels
        // that first decrement: numTurns 2 is stored as 3, becomes 2, and is inserted two real
        // turns ahead.
        cdo.speedPool = -1;
        cdo.NumTurnsLeft = numTurns + 1;
        ChannelingDelayObjects.Add(cdo);
    }

    public void CharacterIsInterrupted(BaseClass bc)
    {
        global::TurnOrderUI.ForceNextUpdateToRefresh = true;
        // Removing the placeholder makes the character count as an ordinary actor again at the
        // next order calculation.
        ChannelingDelayObjects.RemoveAll(d => d.character == bc);
    }

    public bool IsChanneling(BaseClass bc)
    {
        ChannelingDelayObject o = ChannelingDelayObjects.Find(b => b.character == bc);
        return o != null;
    }

    public void MovedCharacter(BaseClass bc)
    {
        // Duplicates can be added. RemoveMovedCharacter removes every copy.
        MovedThisRound.Add(bc);
    }

    public void RemoveMovedCharacter(BaseClass bc)
    {
        MovedThisRound.RemoveAll(b => b == bc);
    }



    /// <summary>
    /// Set when a round banner is shown and cleared when the next turn change starts.
    /// </summary>
    public bool IsNewRound;

    public void ShowCurrentRound()
    {
        IsNewRound = true;
        FModSounds.Instance.PlayOneShot(FModEvents.NewRound);
        GameObject roundTextObj = (GameObject)GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/NewRoundText/RoundText.prefab"), Vector3.zero, Quaternion.identity);
        // mNumRounds has already been incremented when this runs, so the first banner after round
        // one reads mNumRounds + 1 = 2. The localized text takes that number as its argument and
        // is uppercased invariantly.
        roundTextObj.GetComponentInChildren<TextMeshProUGUI>().SetText((LocalizationManager.GetTranslation("tio_CombatRoundNumLabel", (mNumRounds + 1).ToString(), true, 0, true, false, null, null)).ToUpperInvariant());
        roundTextObj.GetComponent<RectTransform>().SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        // Offsets the banner 360 units below its anchor on the main canvas.
        roundTextObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -360);
    }

    public void SetupCurrentCharacter()
    {
        mSkillBarObject.SetCurrentlySelectedCharacter(GetCurrentCharactersTurn());
        mPlayerTeamStats.SetCurrentPlayer(GetCurrentCharactersTurn());
        mEnemyTeamStats.SetCurrentPlayer(GetCurrentCharactersTurn());
    }

    public void ShowDeathBloodSpray(Unit unit)
    {
        GameObject bloodSpray = Instantiate(DeathBloodSpray, Vector3.zero, Quaternion.identity);

        // Mirrors the spray horizontally with an x scale of -1 when the unit faces left.
        bloodSpray.transform.localScale = new Vector3(unit.CharacterClass.StageObject.IsFacingRight ? 1 : -1, 1, 1);

        bloodSpray.transform.SetParent(unit.transform, false);
        bloodSpray.transform.position = unit.CharacterClass.StageObject.GetCenterOfCharacterWorldPos();
        // Offsets the child downward by the character's center height plus 26, measured from the
        // center position set above.
        bloodSpray.transform.GetChild(0).localPosition = new Vector3(0, -unit.CharacterClass.StageObject.GetCenterOfCharacter().localPosition.y - 26, 0);
    }


    public bool CalculateTurnOrder(bool newRound)
    {
        // Builds the order for the next turn and starts that turn. It returns false when the turn
        // is skipped or no one could act, and true otherwise.
        CanWeAdvanceToNextTurn = true;

        // Round-level events fire first, and ForcedToEndOfList only lasts within a single round.
        if (newRound)
        {
            TioDungeons.Instance.OnNewRoundInCombat();
            EventManager.Instance.TriggerStartOfNewRound();
            ForcedToEndOfList = new List<BaseClass>();
        }

        if (ForceToFrontOfOrder != null)
        {
            // A character forced to the front gets a turn even if it has already acted this round.
            ActedThisRound.Remove(ForceToFrontOfOrder);
        }

        Debug.Log("CalculateTurnOrder : newRound = " + newRound);
        CheckIfCharactersAreFlanked();
        mCombatState = CombatState.CHOOSE_ACTION;
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();

        CameraAnimManager.Instance.AddQueueEmptyFocus();

        if (newRound)
        {
            // Expired reinforcements are spawned with canActThisRound = true and face the first
            // party member. RemoveAt(i--) keeps the index valid while removing.
            for (int i = 0; i < SpawnInEnemiesList.Count; i++)
            {
                var sie = SpawnInEnemiesList[i];
                int rounds = --sie.RoundsUntilSpawn;
                if (rounds <= 0)
                {
                    SpawnInEnemiesList[i].SpawnInWarningObject.GetComponentInChildren<CombatGridObstacle>().SetHex(null);
                    Destroy(SpawnInEnemiesList[i].SpawnInWarningObject);
                    SpawnInEnemiesList[i].CellToSpawnIn.gameObject.SetActive(true);
                    AddEnemyToCurrentEncounter(SpawnInEnemiesList[i].id, SpawnInEnemiesList[i].CellToSpawnIn, true)?.StageObject.SetFacing(party[0].StageObject.transform.position.x > SpawnInEnemiesList[i].CellToSpawnIn.transform.position.x);
                    SpawnInEnemiesList.RemoveAt(i--);
                }
            }

            // Clearing MovedThisRound and ActedThisRound here starts the new round's bookkeeping.
            // Only living characters get StartNewCombatRound.
            MovedThisRound = new List<BaseClass>();
            ActedThisRound = new List<BaseClass>();
            mNumRounds++;
            ShowCurrentRound();
            for (int i = 0; i < mEnemies.Count; i++)
            {
                if (mEnemies[i].IsAlive)
                {
                    mEnemies[i].StartNewCombatRound();
                }
            }
            for (int i = 0; i < party.Count; i++)
            {
                if (party[i].IsAlive)
                {
                    party[i].StartNewCombatRound();
                }
            }
        }
        mTurnOrder = new List<TurnOrderCalculationObject>();
        // Enemies are added before party members. Channeling characters are left out because their
        // placeholder stands in for them.
        List<BaseClass> charactersThatCanStillAct = new List<BaseClass>();
        for (int i = 0; i < mEnemies.Count; i++)
        {
            if (mEnemies[i].IsAlive && !IsChanneling(mEnemies[i]))
            {
                charactersThatCanStillAct.Add(mEnemies[i]);
            }
        }
        for (int i = 0; i < party.Count; i++)
        {
            if (party[i].IsAlive && !IsChanneling(party[i]))
            {
                charactersThatCanStillAct.Add(party[i]);
            }
        }

        ForcedToEndOfList.RemoveAll(c => c == null || !c.IsAlive);
        ActedThisRound.RemoveAll(c => c == null || !c.IsAlive);

        // The round counts as finished only when someone has acted, nobody is waiting to be moved
        // to the end, and every character who can act is in ActedThisRound.
        bool everyoneHasFinishedThisRound;
        if (ActedThisRound.Count > 0 && ForcedToEndOfList.Count == 0)
        {
            everyoneHasFinishedThisRound = true;
            for (int i = 0; i < charactersThatCanStillAct.Count; i++)
            {
                if (!ActedThisRound.Contains(charactersThatCanStillAct[i]))
                {
                    everyoneHasFinishedThisRound = false;
                    break;
                }
            }
        }
        else
        {
            everyoneHasFinishedThisRound = false;
        }

        if (everyoneHasFinishedThisRound)
        {
            // When the round has finished, at most one due mid-combat event fires and the method
            // recurses as a new round. If a brand-new round already has nobody left to act, it
            // gives up and returns false.
            if (!newRound)
            {
                for (int i = 0; i < MidCombatEvents.Count; i++)
                {
                    MidCombatEvent mce = MidCombatEvents[i];

                    // An event fires once mNumRounds + 1 >= round - 1. For round = 3 that first
                    // holds when the round with mNumRounds = 1 completes.
                    if (mNumRounds + 1 >= mce.round - 1)
                    {
                        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(mce.eventName);
                        MidCombatEvents.RemoveAt(i--);
                        break;
                    }
                }

                return CalculateTurnOrder(true);
            }
            else
            {
                Debug.Log("Somehow we started a new round but didn't find anyone with a turn. Only way this should happen is if everyone is unconscious or has some debuff greatly reducing their speed. Or we might be stuck in a loop.");
                return false;
            }
        }

        List<TurnOrderCalculationObject> toAdd = new List<TurnOrderCalculationObject>();
        for (int i = 0; i < charactersThatCanStillAct.Count; i++)
        {
            TurnOrderCalculationObject toc = new TurnOrderCalculationObject();
            // Speed is the current SPD. LoneWolf gives -2 next to a good-guy unit and +2
            // otherwise. In the first round Hesitant sets speed to 0, and ReadyForAction sets it
            // to 9999 unless the party was ambushed.
            float speed = charactersThatCanStillAct[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD);
            if (charactersThatCanStillAct[i].HasTrait(CharacterTrait.LoneWolf))
            {
                bool hasAllyAdjacent = false;
                foreach (Cell c in charactersThatCanStillAct[i].StageObject.Cell.GetValidCellNeighbours())
                {
                    if (c.Unit != null)
                    {
                        if (c.Unit.CharacterClass.IsGoodGuy)
                        {
                            hasAllyAdjacent = true;
                            break;
                        }
                    }
                }
                speed += hasAllyAdjacent ? -2 : +2;
            }
            if (mNumRounds == 0)
            {
                if (charactersThatCanStillAct[i].HasTrait(CharacterTrait.Hesitant))
                {
                    speed = 0;
                }
                else if (charactersThatCanStillAct[i].HasTrait(CharacterTrait.ReadyForAction) && !Ambushed)
                {
                    speed = 9999;
                }
            }

            toc.character = charactersThatCanStillAct[i];
            toc.speedPool = speed;

            // Tie-breaker: party members add DEX / 100 and enemies add MOV / 100. Example: SPD 7
            // with DEX 12 gives 7.12, while an enemy with SPD 7 and MOV 4 gives 7.04, so the party
            // member goes first.
            if (toc.character.IsGoodGuy)
            {
                toc.speedPool += (toc.character.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX) * 0.01f);
            }
            else
            {
                toc.speedPool += (toc.character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.MOV) * 0.01f);
            }



            toAdd.Add(toc);
        }

        // Sort via speedpool
        toAdd = (toAdd.OrderByDescending(d => d.speedPool)).ToList<TurnOrderCalculationObject>();


        // The candidates are now sorted by descending speed, and OrderByDescending is stable, so
        // equal values keep enemies ahead of party members. Characters in ForcedToEndOfList are
        // taken out of that order here and appended again after everyone who has not acted.
        BaseClass interuppted = null;
        List<TurnOrderCalculationObject> removed = new List<TurnOrderCalculationObject>();
        for (int i = 0; i < toAdd.Count; i++)
        {
            if (toAdd[i].character == interuppted)
            {
                break;
            }

            for (int j = 0; j < ForcedToEndOfList.Count; j++)
            {
                if (toAdd[i].character == ForcedToEndOfList[j])
                {
                    interuppted = ForcedToEndOfList[j];
                    TurnOrderCalculationObject removedItem = toAdd[i];
                    toAdd.RemoveAt(i--);
                    removed.Add(removedItem);
                    break;
                }
            }
        }

        // A snapshot of one full round in speed order, without the forced-to-end characters. It is
        // used to fill in the rounds that follow.
        List<TurnOrderCalculationObject> toAddForListSize = new List<TurnOrderCalculationObject>(toAdd);




        if (ForceToFrontOfOrder != null)
        {
            for (int i = 0; i < toAdd.Count; i++)
            {
                if (toAdd[i].character == ForceToFrontOfOrder)
                {
                    TurnOrderCalculationObject t = toAdd[i];
                    toAdd.RemoveAt(i);
                    toAdd.Insert(0, t);
                    break;
                }
            }
        }

        // Removes everyone who has already taken a turn this round, so the list starts with the
        // remaining actors of the current round.
        for (int i = 0; i < ActedThisRound.Count; i++)
        {
            toAdd.RemoveAll(r => r.character == ActedThisRound[i]);
        }


        toAdd.AddRange(removed);
        // Adds a null separator followed by a full round until there are NUM_VISIBLE real slots
        // plus one per separator. With NUM_VISIBLE 8, three actors left and four per round: 3
        // grows to 8, then 13, and is trimmed to 10 — three current, null, four, null, one.
        if (toAddForListSize.Count > 0)
        {
            int count = 0;
            while (toAdd.Count < global::TurnOrderUI.NUM_VISIBLE + count)
            {
                TurnOrderCalculationObject blankObj = new TurnOrderCalculationObject();
                blankObj.character = null;
                toAdd.Add(blankObj);
                toAdd.AddRange(toAddForListSize);
                count++;
            }
            // Each calculation brings every channel one turn closer before the placeholders are
            // inserted.
            foreach (ChannelingDelayObject c in ChannelingDelayObjects)
            {
                c.NumTurnsLeft -= 1;
            }

            foreach (ChannelingDelayObject c in ChannelingDelayObjects)
            {
                // The insert index skips the separators within the first NumTurnsLeft entries.
                // With NumTurnsLeft 2 and the order [A, null, B, …], one separator is counted and
                // the channel goes in at index 3, right after B. At 0 it goes to the front and
                // resolves now.
                if (c.NumTurnsLeft <= toAdd.Count)
                {
                    int empties = 0;
                    int num = 0;
                    foreach (TurnOrderCalculationObject calcObj in toAdd)
                    {
                        if (num >= c.NumTurnsLeft)
                        {
                            break;
                        }
                        if (calcObj.character == null)
                        {
                            empties++;
                        }
                        num++;
                    }
                    toAdd.Insert(Mathf.Max(0, c.NumTurnsLeft + empties), c);
                }
            }
            // Trims the list so exactly NUM_VISIBLE real entries remain visible after the
            // separators.
            toAdd.RemoveRange(global::TurnOrderUI.NUM_VISIBLE + count, toAdd.Count - (global::TurnOrderUI.NUM_VISIBLE + count));
        }

        bool wasChanneling = false;

        if (toAdd.Count > 0)
        {
            // A channel placeholder at the front means its character acts now to finish the
            // channel. That turn is not counted against the character's normal turn this round.
            if (toAdd[0] is ChannelingDelayObject)
            {
                wasChanneling = true;
            }
            CurrentCharactersTurn = toAdd[0].character;
            if (CurrentCharactersTurn != null)
            {
                ActiveTurnCharactersId = CurrentCharactersTurn.UNIQUE_ID;
            }
            else
            {
                ActiveTurnCharactersId = ShortGuid.Empty;
                Debug.LogError("Not 100% sure this is an error but it seems weird to ever get here");
                // A separator at the front means the current round is used up, so the order is
                // rebuilt as a new round.
                return CalculateTurnOrder(true);
            }
        }
        else
        {
            toAdd = null;
        }
        // Forced-front turns and channel completions are not added to ActedThisRound, so the
        // character still gets its regular turn later in the round.
        if (CurrentCharactersTurn != ForceToFrontOfOrder && !wasChanneling && CurrentCharactersTurn != null)
        {
            ActedThisRound.Add(CurrentCharactersTurn);
        }

        ForceToFrontOfOrder = null;


        mTurnOrder = new List<TurnOrderCalculationObject>();
        string names = "";
        if (toAdd != null)
        {
            foreach (TurnOrderCalculationObject toc in toAdd)
            {
                names += toc.character + ",";
                mTurnOrder.Add(toc);
            }
        }
        Debug.Log("Turn order " + names);

        BaseClass charactersTurn = GetCurrentCharactersTurn();
        bool startTurnCancelled = false;

        SetQueuedAbility(null);
        if (charactersTurn != null)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.NewTurn);
            // StartCombatTurn can cancel the turn. Start-of-turn actions belonging to this
            // character advance their counters, fire once CurTurn reaches NumTurnsToWaitToCall,
            // and are removed. If the action sets SkipNextCombatTurn, the turn is cancelled.
            startTurnCancelled = charactersTurn.StartCombatTurn();
            for (int i = 0; i < mCombatActionsOnStartOfTurn.Count; i++)
            {
                if (mCombatActionsOnStartOfTurn[i].Character.UNIQUE_ID == charactersTurn.UNIQUE_ID)
                {
                    Debug.Log("CurTurn = " + mCombatActionsOnStartOfTurn[i].CurTurn + 1);
                    Debug.Log("NumTurnsToWaitToCall = " + mCombatActionsOnStartOfTurn[i].NumTurnsToWaitToCall);
                    mCombatActionsOnStartOfTurn[i].CurTurn += 1;
                    if (mCombatActionsOnStartOfTurn[i].CurTurn >= mCombatActionsOnStartOfTurn[i].NumTurnsToWaitToCall)
                    {
                        mCombatActionsOnStartOfTurn[i].FunctionToCall(mCombatActionsOnStartOfTurn[i].Character, mCombatActionsOnStartOfTurn[i].SecondaryCharacter);
                        if (mCombatActionsOnStartOfTurn[i].Character.SkipNextCombatTurn)
                        {
                            startTurnCancelled = true;
                        }
                        mCombatActionsOnStartOfTurn.RemoveAt(i--);
                    }
                }
            }
        }

        if (mTurnOrder.Count > 0 && CellGrid.HasFinishedDeployment)
        {
            SetupCurrentCharacter();
        }

        // The intro animation of the order UI plays only for the very first turn of a fight.
        UpdateTurnOrderUI(mNumRounds == 0 && ActedThisRound.Count == 1);

        ClearLineOfSightObjects();
        // Once a forced-to-end character finally gets its turn it leaves that list, so the next
        // calculation treats it normally.
        ForcedToEndOfList.Remove(GetCurrentCharactersTurn());


        if (toAdd != null && toAdd[0] != null)
        {
            if (toAdd.Count > 0 && toAdd[0] is ChannelingDelayObject)
            {
                // A channel placeholder that has just taken its turn is removed so it cannot come
                // up again.
                ChannelingDelayObjects.Remove(toAdd[0] as ChannelingDelayObject);
            }
        }
        else
        {
            Debug.LogWarning("turn order is null");
            for (int i = 0; i < ChannelingDelayObjects.Count; i++)
            {
                if (!ChannelingDelayObjects[i].character.IsGoodGuy)
                {
                    ChannelingDelayObjects[i].character.InterruptCasting();
                    i--;
                }
            }
            // With no order at all, enemy channels are interrupted and the turn is treated as
            // cancelled.
            startTurnCancelled = true;
        }

        // Skip turn
        if (GetCurrentCharactersTurn().SkipNextCombatTurn || !GetCurrentCharactersTurn().IsConscious || startTurnCancelled)
        {
            // A skipped or cancelled turn, or one for an unconscious character, leaves the grid
            // waiting for input with the skill bar disabled. It clears the skip flag and advances
            // after a 2 second delay, which is why false is returned.
            Instance.CellGrid.CellGridState = new CellGridStateWaitingForInput(Instance.CellGrid, GetCurrentCharactersTurn().StageObject.CharacterUnit);
            DisableAllAbilitiesOnTaskBar();

            GetCurrentCharactersTurn().SkipNextCombatTurn = false;

            mCombatState = CombatState.WAITING;
            GoToNextTurn(GetCurrentCharactersTurn(), 2);
            return false;
        }

        return true;
    }

    public void AddToFrontOfTurnOrder(BaseClass character)
    {
        // The character is put into ForcedToEndOfList, so the next CalculateTurnOrder places it
        // after everyone in the round who has not acted. Null and duplicate requests are ignored.
        if (!ForcedToEndOfList.Contains(character) && character != null)
        {
            ForcedToEndOfList.Add(character);
            int start = 99999;
            // Finds the first round separator. If there is none, the start stays at 99999 so no
            // channel is shifted.
            for (int i = 0; i < mTurnOrder.Count; i++)
            {
                if (mTurnOrder[i].character == null)
                {
                    start = i;
                    break;
                }
            }
            foreach (ChannelingDelayObject delayObj in ChannelingDelayObjects)
            {
                // Channels that resolve at or after the separator move one turn later because an
                // extra turn is inserted. With the separator at index 3, NumTurnsLeft 4 becomes 5
                // and 2 stays 2.
                if (delayObj.NumTurnsLeft >= start)
                {
                    delayObj.NumTurnsLeft++;
                }
            }
        }
    }

    public bool IsPartiallyBlockedCell(Cell c)
    {
        // Find returns the matching component or null, and Unity's implicit bool conversion turns
        // that into true or false.
        return PartialLineOfSightObjects.Find(cell => cell.Cell == c);
    }

    public void ClearPushPullObjects()
    {
        foreach (GameObject g in PushPullObjects)
        {
            Destroy(g);
        }
        PushPullObjects = new List<GameObject>();
    }

    public void ClearLineOfSightObjects(bool onlyClearPushPull = false)
    {
        // Push/pull markers are always cleared. The flag only decides whether the line-of-sight
        // markers are cleared too.
        ClearPushPullObjects();
        if (!onlyClearPushPull)
        {
            foreach (GameObject g in LineOfSightObjects)
            {
                Destroy(g);
            }

            LineOfSightObjects = new List<GameObject>();
            foreach (PartialLoSBlockedCell g in PartialLineOfSightObjects)
            {
                Destroy(g.gameObject);
            }
            PartialLineOfSightObjects = new List<PartialLoSBlockedCell>();
        }


    }

    public int _DoLineOfSightCellToCellCalculations(MyHexagon start, MyHexagon end, ObstructionTypeEnum obstructionType)
    {
        // Casts 4 × 4 = 16 lines between the Top, Left, Right and Bottom anchors of both hexes.
        // The result is how many of those lines cross an intermediate hex (never start or end)
        // whose obstacle or unit has the given obstruction type, from 0 to 16.
        Transform[] beginCells = new Transform[] { start.Top.transform, start.Left.transform, start.Right.transform, start.Bottom.transform };
        Transform[] endCells = new Transform[] { end.Top.transform, end.Left.transform, end.Right.transform, end.Bottom.transform };

        int numFullyBlocked = 0;
        for (int i = 0; i < beginCells.Length; i++)
        {
            for (int j = 0; j < endCells.Length; j++)
            {
                RaycastHit2D[] hits = Physics2D.LinecastAll(beginCells[i].position, endCells[j].position);

                foreach (RaycastHit2D r in hits)
                {
                    MyHexagon h = r.collider.GetComponent<MyHexagon>();

                    if (h != null && h != start && h != end)
                    {
                        if ((h.Obstacle != null && h.Obstacle.ObstructionType == obstructionType) ||
                           (h.Unit != null && h.Unit.ObstructionType == obstructionType))
                        {
                            numFullyBlocked++;
                            // The break counts each line once, however many blocking hexes it
                            // crosses.
                            break;
                        }
                    }
                }
            }
        }
        return numFullyBlocked;
    }

    public void CalculateLineOfSight(BaseSkill skill, ref List<Cell> cellsToCheck)
    {
        // Works on the caller's list: targets with no line of sight are removed, partial cover
        // only adds a marker, and old markers are cleared first.
        ClearLineOfSightObjects();
        BaseUnitStageObject caster = GetCurrentCharactersTurn().StageObject;

        List<Cell> cellsToRemove = new List<Cell>();

        for (int i = 0; i < cellsToCheck.Count; i++)
        {
            BaseUnitStageObject targetObj = CellGrid.GetUnitOfCell(cellsToCheck[i]) as BaseUnitStageObject;
            // Every cell is checked when the skill can target empty cells. Otherwise only cells
            // holding a unit are checked.
            if (skill.CanTargetEmptyCell || (targetObj != null && cellsToCheck.Contains(targetObj.Cell)))
            {
                RaycastHit2D[] hits = Physics2D.LinecastAll(caster.Cell.transform.position, cellsToCheck[i].transform.position);
                List<MyHexagon> hexsThatAreInTheWay = new List<MyHexagon>();
                foreach (RaycastHit2D r in hits)
                {
                    MyHexagon h = r.collider.GetComponent<MyHexagon>();
                    BaseUnitStageObject u = CellGrid.GetUnitOfCell(h) as BaseUnitStageObject;

                    // A hex counts as in the way if its obstacle blocks at all, or if it holds a
                    // blocking unit that is not the target and not on the good-guy side.
                    // Enemy-side units therefore block shots whichever side is casting.
                    if ((h != null && h.Obstacle != null && h.Obstacle.ObstructionType != ObstructionTypeEnum.NONE) ||
                        (u != null && u.ObstructionType != ObstructionTypeEnum.NONE && u != targetObj && !u.CharacterClass.IsGoodGuy))
                    {
                        // For LOS_ONLY_FULL_BLOCKED skills, obstacles other than FULL are ignored.
                        // Unit-only hexes still pass because their Obstacle is null.
                        if (h.Obstacle == null || (skill.RequiresLineOfSight != LineOfSightType.LOS_ONLY_FULL_BLOCKED) || (skill.RequiresLineOfSight == LineOfSightType.LOS_ONLY_FULL_BLOCKED && h.Obstacle.ObstructionType == ObstructionTypeEnum.FULL))
                        {
                            hexsThatAreInTheWay.Add(h);
                        }
                    }
                }

                MyHexagon startHex = caster.Cell as MyHexagon;



                // Checking to see if any obstacle blocks it. FULL blocks it from every angle. Partial blocks it if it's more than one cell away from the caster, and more than half way to the target
                int lineOfSightObstruction = 0; // 0-> nothing, 1-> partial, 2-> full
                // The center line only picks the candidate hexes. A FULL obstacle gives full
                // blocking only when at least 15 of the 16 anchor lines are blocked, and partial
                // cover otherwise.
                for (int j = 0; j < hexsThatAreInTheWay.Count; j++)
                {
                    if (lineOfSightObstruction == 2)
                    {
                        break;
                    }
                    if (hexsThatAreInTheWay[j].Obstacle != null && hexsThatAreInTheWay[j].Obstacle.ObstructionType == ObstructionTypeEnum.FULL)
                    {
                        MyHexagon targetHex = cellsToCheck[i] as MyHexagon;
                        int numBlocked = _DoLineOfSightCellToCellCalculations(startHex, targetHex, ObstructionTypeEnum.FULL);
                        if (numBlocked >= 15)
                        {
                            lineOfSightObstruction = 2;
                        }
                        else
                        {
                            lineOfSightObstruction = 1;
                        }
                    }
                    else if (lineOfSightObstruction == 0 && hexsThatAreInTheWay[j].GetDistance(startHex) > 1)
                    {
                        //check partial cell blocking, if half blocked -> partially blockw wall, fully is double

                        if (hexsThatAreInTheWay[j].Unit != null) // if its a character, if we are in the cell, not stopped. if cell away from target, not stopped. Else yes
                        {
                            MyHexagon targetHex = cellsToCheck[i] as MyHexagon;
                            if (hexsThatAreInTheWay[j].GetDistance(targetHex) == 1)
                            {
                                // A unit next to the target gives partial cover only when at least
                                // 12 of the 16 anchor lines cross PARTIAL obstructions.
                                int numBlocked = _DoLineOfSightCellToCellCalculations(targetHex, startHex, ObstructionTypeEnum.PARTIAL);
                                if (numBlocked >= 12)
                                {
                                    lineOfSightObstruction = 1;
                                }
                            }
                        }
                        else
                        {
                            lineOfSightObstruction = 1;
                        }
                    }
                }
                if (targetObj != null)
                {
                    // The partial marker appears only for targets on the opposite side, and never
                    // for skills that treat partial cover as nothing. The target stays in the list
                    // either way.
                    if (lineOfSightObstruction == 1 && targetObj.CharacterClass.IsGoodGuy != caster.CharacterClass.IsGoodGuy && skill.RequiresLineOfSight != LineOfSightType.LOS_PARTIAL_TREATED_AS_NOTHING)
                    {
                        GameObject g = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/HexPrefabs/PartialLineOfSight.prefab"), targetObj.GetCenterOfCharacter().position, Quaternion.identity);
                        g.GetComponent<PartialLoSBlockedCell>().Cell = targetObj.Cell;
                        PartialLineOfSightObjects.Add(g.GetComponent<PartialLoSBlockedCell>());
                    }
                    else if (lineOfSightObstruction == 2)
                    {
                        // Only full blocking removes a target. Empty cells are never removed
                        // because targetObj is null for them.
                        GameObject g = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/HexPrefabs/NoLineOfSight.prefab"), targetObj.GetCenterOfCharacter().position, Quaternion.identity);
                        LineOfSightObjects.Add(g);
                        cellsToRemove.Add(targetObj.Cell);
                    }
                }
            }
        }
        // Removal waits until after the loop, so indices into cellsToCheck stay valid while it is
        // being checked.
        for (int i = 0; i < cellsToRemove.Count; i++)
        {
            cellsToCheck.Remove(cellsToRemove[i]);
        }
    }

    public void DisableAllAbilitiesOnTaskBar()
    {
        mSkillBarObject.DisableAllAbilities();
    }

    private void UpdateTurnOrderUI(bool playIntro)
    {
        TurnOrderUI.SetTurnOrder(mTurnOrder, playIntro);
    }

    private void DelayOfCombat()
    {

        // Unlocks the skill bar for the first actor after deployment.
        mCombatState = CombatState.CHOOSE_ACTION;
        mSkillBarObject.IsActive = true;
    }

    public bool CalculateTurnOrder()
    {
        // Default form used when the current round continues.
        return CalculateTurnOrder(false);
    }

    private float mCombatSpeed = 1f;
    public float CombatSpeed
    {
        get
        {
            // Adds the options speed minus 1 to the local multiplier, which is 1 or 1.5 while
            // Space is held. With the option at 1.25 and Space held, that gives 1.75. Values at or
            // below 0, or above 1000, fall back to 1.
            float speed = mCombatSpeed + (GlobalPrefabs.Instance.SystemOptions.CombatSpeed - 1);
            if (speed <= 0 || speed > 1000)
            {
                speed = 1;
            }
            return speed;
        }
    }

    /// <summary>
    /// The character whose turn is active. GoToNextTurn(BaseClass, int) ignores requests from
    /// anyone else while it is set.
    /// </summary>
    private ShortGuid ActiveTurnCharactersId = ShortGuid.Empty;

    private void Update()
    {


        // Unit detailsss
        if (CellGrid != null)
        {
            // Holding the details button swaps the grid into the cell-details state, but only from
            // the unit-selected, ability-selected or deployment states, and remembers the state it
            // left.
            if (CellGrid.CellGridState != null)
            {
                if (TioInputManager.Instance.DetailsButtonHeld)
                {
                    detailsButtonHeld = true;
                    if (CellGrid.CellGridState is CellGridStateUnitSelected || CellGrid.CellGridState is CellGridStateAbilitySelected
                        || CellGrid.CellGridState is CellGridStateDeploymentPhase)
                    {
                        if (CellGrid.CellGridState is CellGridStateDeploymentPhase)
                        {
                            (CellGrid.CellGridState as CellGridStateDeploymentPhase).ResetToCurrentCell();
                        }
                        prevState = CellGrid.CellGridState;
                        CellGrid.CellGridState = new CellGridStateCellDetails(CellGrid);
                    }
                }
                else if (detailsButtonHeld)
                {
                    // On release, a deployment state is rebuilt fresh after hiding all cells, and
                    // any other remembered state is restored as it was.
                    detailsButtonHeld = false;
                    if (CellGrid.CellGridState is CellGridStateCellDetails)
                    {
                        if (prevState is CellGridStateDeploymentPhase)
                        {
                            for (int i = 0; i < CellGrid.Cells.Count; i++)
                            {
                                CellGrid.Cells[i].HideAll();
                            }
                            CellGrid.CellGridState = new CellGridStateDeploymentPhase(CellGrid);
                        }
                        else
                        {
                            CellGrid.CellGridState = prevState;
                        }
                    }
                }
            }
        }





        if (Instance.IsCombatActive)
        {
            // Holding Space speeds up combat through the CombatSpeed property.
            if (Keyboard.current.spaceKey.isPressed)
            {
                mCombatSpeed = 1.5f;
            }
            else
            {
                mCombatSpeed = 1;
            }


            // Left Shift starts and ends path planning, but only while a unit is selected.
            if (Keyboard.current.leftShiftKey.wasPressedThisFrame && CellGrid.CellGridState is CellGridStateUnitSelected)
            {
                TioInputManager.Instance.SetCursor(CursorType.DRAW_PATH);
                (CellGrid.CellGridState as CellGridStateUnitSelected).StartPlanningPath();
            }
            if (Keyboard.current.leftShiftKey.wasReleasedThisFrame && CellGrid.CellGridState is CellGridStateUnitSelected)
            {
                TioInputManager.Instance.SetCursor(CursorType.HAND);
                (CellGrid.CellGridState as CellGridStateUnitSelected).EndPlanningPath();
            }

            //   SKIPPING FUNCTIONALITY
            if (Keyboard.current.f10Key.wasPressedThisFrame && ConsoleInitializer.mAllowDebuggerConsole)
            {
                // F10 forces the current turn to end, and only when the debug console is allowed.
                GoToNextTurn(Instance.GetCurrentCharactersTurn(), 0);
            }


            // The debug keys work only with debug enabled while waiting for input or with a unit
            // selected: Shift+X sets spirit, Z kills (Shift+Z leaves 1 HP), End flips facing, and
            // Ctrl-drag moves a unit.
            if (((ConsoleInitializer.mDebugEnabled && mCellGrid.CellGridState is CellGridStateWaitingForInput) ||
                ( ConsoleInitializer.mDebugEnabled && mCellGrid.CellGridState is CellGridStateUnitSelected)))
            {
                if (Keyboard.current.leftShiftKey.isPressed && Keyboard.current.xKey.wasPressedThisFrame)
                {
                    // A raycast with a zero direction returns the collider under the mouse point.
                    RaycastHit2D hit = Physics2D.Raycast(CameraAnimManager.GetCamera().ScreenToWorldPoint(Mouse.current.position.ReadValue()), Vector2.zero);
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "Hexagon")
                        {
                            Unit u = CellGrid.GetUnitOfCell(hit.collider.GetComponent<Cell>());
                            u.CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.SPIRIT).BaseValue = 100;
                            UpdatePlayerStatsUI(u.CharacterClass);
                        }
                    }
                }
                else if (Keyboard.current.zKey.wasPressedThisFrame)
                {
                    RaycastHit2D hit = Physics2D.Raycast(CameraAnimManager.GetCamera().ScreenToWorldPoint(Mouse.current.position.ReadValue()), Vector2.zero);
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "Hexagon")
                        {
                            Unit u = CellGrid.GetUnitOfCell(hit.collider.GetComponent<Cell>());
                            if (u != null && u.CharacterClass != null)
                            {
                                if (Keyboard.current.leftShiftKey.isPressed)
                                {
                                    u.CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 1;
                                }
                                else
                                {

                                    u.CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;
                                    u.CharacterClass.DEBUG_ON_DEATH();
                                     u.CharacterClass.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -99999;

                                }
                            }
                        }
                    }
                }
                else if (Keyboard.current.endKey.wasPressedThisFrame)
                {
                    RaycastHit2D hit = Physics2D.Raycast(CameraAnimManager.GetCamera().ScreenToWorldPoint(Mouse.current.position.ReadValue()), Vector2.zero);
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "Hexagon")
                        {
                            Unit u = CellGrid.GetUnitOfCell(hit.collider.GetComponent<Cell>());
                            u.CharacterClass.StageObject.SetFacing(!u.CharacterClass.StageObject.IsFacingRight);
                        }
                    }
                }
                else if (Keyboard.current.leftCtrlKey.isPressed && Mouse.current.leftButton.wasPressedThisFrame)
                {
                    var mousePos = Mouse.current.position.ReadValue();
                    RaycastHit2D hit = Physics2D.Raycast(CameraAnimManager.GetCamera().ScreenToWorldPoint(mousePos), Vector2.zero);
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "Hexagon")
                        {
                            mDebugCharacterDragged = CellGrid.GetUnitOfCell(hit.collider.GetComponent<Cell>());
                        }
                    }
                }
                else if (mDebugCharacterDragged != null && !Mouse.current.leftButton.isPressed)
                {
                    // On mouse release, the dragged unit moves to the hex under the cursor if that
                    // hex is free. The drag is cleared whether or not the move happened.
                    RaycastHit2D hit = Physics2D.Raycast(CameraAnimManager.GetCamera().ScreenToWorldPoint(Mouse.current.position.ReadValue()), Vector2.zero);
                    if (hit.collider != null)
                    {
                        if (hit.collider.name == "Hexagon" && !hit.collider.GetComponent<Cell>().IsTaken)
                        {
                            mDebugCharacterDragged.Cell.SetOccupiedObject(null);
                            mDebugCharacterDragged.Cell = hit.collider.GetComponent<Cell>();
                            mDebugCharacterDragged.Cell.SetOccupiedObject(mDebugCharacterDragged.CharacterClass.StageObject);
                            mDebugCharacterDragged.transform.position = mDebugCharacterDragged.Cell.transform.position;
                            CellGrid.RefreshAllCellStates();
                        }
                    }
                    mDebugCharacterDragged = null;
                }
            }
        }
    }

    private Unit mDebugCharacterDragged;

    public void UpdateTargetUI(Cell cell)
    {
        if (Instance.IsCombatActive)
        {
            // The target panel shows the unit on the cell, or hides when the cell is empty.
            Unit u = CellGrid.GetUnitOfCell(cell);
            ShowTargettingUi(u == null ? null : u.CharacterClass);
        }
    }

    public void RefreshTargetUI()
    {
        if (Instance.IsCombatActive)
        {
            mTargetUI.RefreshData();
        }
    }

    public void ShowTargettingUi(BaseClass character)
    {
        if (character != null)
        {
            mTargetUI.Show();

            mTargetUI.SetCharacter(character);
        }
        else
        {
            // Hiding the panel also clears the target preview in the enemy stats panel.
            mTargetUI.Hide();
            mEnemyTeamStats.HideTargetInfo();
        }
    }

    public BaseClass GetTargetedCharacter()
    {
        return mTargetUI.mCharacter;
    }

    public void UpdateTargetDetailsUI(BaseClass caster, List<BaseClass> targets, BaseSkill skill)
    {
        // The target panel shows only the first target, while the enemy stats panel receives them
        // all. An empty list changes nothing.
        if (targets.Count > 0)
        {
            mTargetUI.SetTargetDetails(caster, targets[0], skill);
            mEnemyTeamStats.ShowTargetInfo(caster, skill, targets);
        }
    }

    public ShortGuid AddCombatActionOnTurn(CombatActionOnAnotherTurn ca)
    {
        // The returned ID is what RemoveCombatActionForTurn needs to cancel the action.
        mCombatActionsOnStartOfTurn.Add(ca);
        return ca.ID;
    }

    public void RemoveCombatActionForTurn(ShortGuid id)
    {
        mCombatActionsOnStartOfTurn.RemoveAll(d => d.ID == id);
    }

    public void GenerateSpirit(BaseClass character, SpiritChangeAction action)
    {
        // Only party members gain or lose spirit, and the amount comes from the spirit table for
        // the action.
        if (character.IsGoodGuy)
        {
            int s = SpiritGenAmounts.Instance.GetSpiritFromAction(action);

            character.ModifySpirit(s);
        }
    }

    public void AddCharacterToTeamStats(BaseClass player)
    {
        if (player.IsGoodGuy)
        {
            mPlayerTeamStats.AddPlayer(player);
            // we dont need to update player param box like below because its gonna use it right away anywy
        }
        else
        {
            mEnemyTeamStats.AddPlayer(player);
        }
    }

    public void UpdatePlayerStatsUI(BaseClass player)
    {
        if (player.IsGoodGuy)
        {
            mPlayerTeamStats.UpdatePlayerInfo(player);
        }
        else
        {
            mEnemyTeamStats.UpdatePlayerInfo(player);
        }
    }

    public PlayerStatsUI GetPlayerStatsUI(BaseClass player)
    {
        PlayerStatsUI psu = null;
        if (player.IsGoodGuy)
        {
            psu = mPlayerTeamStats.GetPlayerStatsUI(player);
        }
        else
        {
            psu = mEnemyTeamStats.GetPlayerStatsUI(player);
        }
        return psu;
    }

    public List<BaseEnemy> GetEnemies()
    {
        return mEnemies;
    }

    public List<BaseClass> GetEnemiesAsBaseClass()
    {
        List<BaseClass> ac = new List<BaseClass>();
        // Null entries are removed from mEnemies itself while the copy is built, so this call also
        // cleans up the live list.
        for (int i = 0; i < mEnemies.Count; i++)
        {
            if (mEnemies[i] == null)
            {
                mEnemies.RemoveAt(i--);
            }
            else
            {
                ac.Add(mEnemies[i]);
            }
        }

        return ac;
    }

    public BaseEnemy GetEnemyByStageObject(GameObject g)
    {
        for (int i = 0; i < mEnemies.Count; i++)
        {
            // Matches on instance ID against each living enemy's stage object. Defeated enemies
            // are not searched.
            if (g.GetInstanceID() == mEnemies[i].StageObject.GetStageObject().GetInstanceID())
            {
                return mEnemies[i];
            }
        }
        return null;
    }

    public List<BaseClass> GetCharacters()
    {
        List<BaseClass> allCharacters = new List<BaseClass>();

        foreach (var enemy in mEnemies)
            allCharacters.Add(enemy);

        // The party part uses GetCurrentParty rather than the alive-only list used elsewhere in
        // this class.
        foreach (var p in PartyManager.Instance.GetCurrentParty())
            allCharacters.Add(p);

        return allCharacters;
    }

    public void GoToNextTurn(BaseClass character, int delay = 0)
    {
        Debug.Log("gotonextturn? = " + CanWeAdvanceToNextTurn + " | IsForcingAbility = " + IsForcingAbility);
        // Accepts a request only once per turn, only when it comes from the active character (or
        // no character is active), and never while a forced ability is running.
        if (CanWeAdvanceToNextTurn)
        {
            if (ActiveTurnCharactersId == ShortGuid.Empty || ActiveTurnCharactersId == character.UNIQUE_ID)
            {
                if (!IsForcingAbility)
                {
                    CanWeAdvanceToNextTurn = false;
                    ActiveTurnCharactersId = ShortGuid.Empty;
                    GoToNextTurn(delay);
                }
            }
            else
            {
                Debug.LogWarning("Just tried to go to the next turn for the wrong character! probably from a channel that needs something updated. Don't worry, shouldnt break anything????");
            }
        }
    }

    public void GoToNextTurn(float delay)
    {
        // Camera effects are reset and the item window is closed even when combat is no longer
        // active, but the turn only advances during combat.
        CameraAnimManager.Instance.Effects.ZoomOut();
        CameraAnimManager.Instance.Effects.TiltShiftOff();
        PlayerInventory.Instance.ForceCloseUseItemUi();
        if (IsCombatActive)
        {
            AimDirection = HexDirection.RIGHT;
            StartCoroutine(CoroutineGoToNextTurn(delay));
        }
    }

    private IEnumerator CoroutineGoToNextTurn(float delay)
    {
        // The steps below run in a fixed order; each one waits for the previous to settle before
        // the outcome is checked.
        Instance.DisableAllAbilitiesOnTaskBar();
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        while (CameraAnimManager.Instance.Effects.IsZoomedIn)
        {
            yield return null;
        }

        // End-of-turn listeners run before the attack-of-opportunity and blocker waits.
        EventManager.Instance.TriggerEndOfCombatTurn(GetCurrentCharactersTurn());

        Debug.Log("Going to next turn");

        Debug.Log("AOO?=" + BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS);
 
        while (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            yield return null;
        }

        IsNewRound = false;
        IsCombatWaiting = true;

        // Listeners registered while blockers hold the turn would miss the event that has already
        // fired, so the new ones are called right away. Example: 3 listeners at start, one is
        // added, and index 3 is invoked.
        int callOnEndOfCombatTurnCount = EventManager.Instance.EndOfCombatTurnListeners.Count;
        while (mEndOfRoundBlocks.Count > 0)
        {
            if (EventManager.Instance.EndOfCombatTurnListeners.Count > callOnEndOfCombatTurnCount)
            {
                Debug.LogWarning("We added an end of combat round trigger while in the loop waiting for end round blocks are being checked. Now calling immediately the new event function");
                int numExtra = EventManager.Instance.EndOfCombatTurnListeners.Count - callOnEndOfCombatTurnCount;
                for (int i = EventManager.Instance.EndOfCombatTurnListeners.Count - numExtra; i < EventManager.Instance.EndOfCombatTurnListeners.Count; i++)
                {
                    EventManager.Instance.EndOfCombatTurnListeners[i](GetCurrentCharactersTurn());
                }
            }
            foreach (CodeBlocker cb in mEndOfRoundBlocks)
            {
                Debug.Log("A blocker is in place, wait until it's finished before continuing to next phase of combat [name:" + cb.reason + "]");
            }
            yield return new WaitForSeconds(.08f);
            callOnEndOfCombatTurnCount = EventManager.Instance.EndOfCombatTurnListeners.Count;
        }

        IsCombatWaiting = false;


        DynamicDialogueManager.Instance.PlayDialogue();
        Debug.Log("DynamicDialogueManager.Instance.DialogueIsActive =" + DynamicDialogueManager.Instance.DialogueIsActive);
        if (DynamicDialogueManager.Instance.DialogueIsActive)
        {
            yield return new WaitForSeconds(.5f);
        }

        Debug.Log("is still? DynamicDialogueManager.Instance.DialogueIsActive =" + DynamicDialogueManager.Instance.DialogueIsActive);
        while (DynamicDialogueManager.Instance.DialogueIsActive)
        {
            yield return null;
        }

        bool isScriptedDialogueActive = QuestAndDialogueLoader.Instance.IsScriptedEventVisible();
        Debug.Log("isScriptedEventVisible=" + isScriptedDialogueActive);
        while (isScriptedDialogueActive)
        {
            isScriptedDialogueActive = QuestAndDialogueLoader.Instance.IsScriptedEventVisible();
            yield return null;
        }

        StateManager.Instance.ChangeGameState(GameState.Combat);

        // The camera wait gives up after 2 seconds, so a camera animation that keeps running
        // cannot hold the turn indefinitely.
        float timer = Time.time;
        while (CameraAnimManager.Instance.GetIsAnimating())
        {
            yield return null;

            if (Time.time - timer >= 2f)
            {
                break;
            }
        } // animation stuff

        yield return new WaitForSeconds(.25f);

        Debug.Log("WaitingOnDeathAnim=" + WaitingOnDeathAnim);
        while (WaitingOnDeathAnim)
        {
            yield return null;
        }

        for (int i = 0; i < mEnemies.Count; i++)
        {

            BaseClass bc = mEnemies[i];
            // Waits until each enemy has a stage object linked back to its class before the
            // outcome is checked.
            while (bc == null || bc.StageObject == null || bc.StageObject.CharacterClass == null)
            {
                yield return null;
            }
        }

        bool atLeast1Up = false;

        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        foreach (BaseClass c in party)
        {
            // Each turn change advances the temporary resists, immunities and vulnerabilities. The
            // test happens before the increment, so with TotalRounds 2 an entry survives two
            // passes and is removed on the third.
            for (int i = 0; i < c.mTempResists.Count; i++)
            {
                if (c.mTempResists[i].CurrentRound++ >= c.mTempResists[i].TotalRounds)
                {
                    c.mTempResists.RemoveAt(i--);
                }
            }
            for (int i = 0; i < c.mTempImmunity.Count; i++)
            {
                if (c.mTempImmunity[i].CurrentRound++ >= c.mTempImmunity[i].TotalRounds)
                {
                    c.mTempImmunity.RemoveAt(i--);
                }
            }
            for (int i = 0; i < c.mTempVulnerability.Count; i++)
            {
                if (c.mTempVulnerability[i].CurrentRound++ >= c.mTempVulnerability[i].TotalRounds)
                {
                    c.mTempVulnerability.RemoveAt(i--);
                }
            }

            if (!c.IsKnockedDown)
            {
                atLeast1Up = true;
            }
        }
        Debug.Log("atLeast1Up?" + atLeast1Up);

         // If no party member is standing, each one still alive is forced to die, with its
         // bleed-out pips set to 0.
         if (!atLeast1Up)
         {
            Debug.Log("Nobody is up so kill anuone with bleedout points remaining");
            foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty().ToList())
            {
                c.CurrentBleedOutPips = 0;
                c.ForceDeath();
            }
         }


        if (!SystemsManager.Instance.JustHitGameOver)
        {
            // Defeat when the alive-party call with true returns no one. Victory when no enemies
            // remain, or when an Escape encounter's default alive-party call is empty. Otherwise
            // the grid ends the turn.
            if (PartyManager.Instance.GetCurrentAliveParty(true).Count == 0)
            {
                yield return new WaitForSeconds(.25f);
                while (CameraAnimManager.Instance.EffectsZoomOverride || WaitingOnDeathAnim)
                {
                    yield return null;
                }
                PartyManager.Instance.OnPartyWipe();
                EndCombat(EndOfCombatReason.DEFEAT);
            }
            else if (mEnemies.Count == 0 || (PartyManager.Instance.GetCurrentAliveParty().Count == 0 && CurrentCombatEncounter.CombatGoal == CombatEncounterGoal.Escape))
            {
                yield return new WaitForSeconds(.25f);
                while (CameraAnimManager.Instance.EffectsZoomOverride || WaitingOnDeathAnim)
                {
                    yield return null;
                }
                EndCombat(EndOfCombatReason.VICTORY);
            }
            else
            {
                mQueuedAbility = null;
                mCellGrid.EndTurn();
                IsCurrentTurnAlly = GetCurrentCharactersTurn().IsGoodGuy;
            }
        }
        else
        {
            Debug.Log("We just got a gameover mid combat");
        }



    }

    public void OnCombatVisualsHidden()
    {
        // Runs after the combat visuals are gone. The grid goes back under the dungeon floor, and
        // the objects of both living and defeated enemies are destroyed.
        mCellGrid.transform.SetParent(GameObject.FindGameObjectWithTag("DungeonFloor").transform);
        for (int i = 0; i < mEnemies.Count; i++)
        {
            mEnemies[i].DestroyStageObject();
        }
        for (int i = 0; i < mDefeatedEnemies.Count; i++)
        {
            mDefeatedEnemies[i].DestroyStageObject();
        }

        // Go Through all our units, if we died and they aren't a part of our active party, destroy
        IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();
        // Party members who died lose their stage objects, while the living keep theirs.
        for (int i = 0; i < party.Count; i++)
        {
            if (!party[i].IsAlive && party[i].StageObject != null)
            {
                DestroyCharacterStageObj(party[i]);
            }
        }
    }

    public void DestroyCharacterStageObj(BaseClass character)
    {
        character.ShutdownStageObjects();
        Destroy(character.StageObject.GetStageObject());
    }

    // If our character is dead we can get rid of their token in mEnemies list and move them to their active team
    public void OnCharactersDeath(BaseClass character)
    {
        // A living character is refused. Otherwise the character is removed from the turn order
        // and from channels, its cell's exit event fires, and it is filed as a defeated enemy or
        // dropped from the active party list.
        if (character.IsAlive)
        {
            Debug.LogWarning("We just tried to kill a character that is still alive for some reason");
            return;
        }

        mTurnOrder.RemoveAll(d => d.character == character);
        ChannelingDelayObjects.RemoveAll(d => d.character == character);
        UpdateTurnOrderUI(false);

        EventManager.Instance.TriggerOnExitCombatCellEvent(character.StageObject.Cell, character);

        if (!character.IsGoodGuy)
        {
            BaseEnemy be = character as BaseEnemy;
            mDefeatedEnemies.Add(be);
            mEnemies.Remove(be);


            mEnemyTeamStats.RemovePlayer(character);

            character.StageObject.GetStageObjectCharacterTransform().SetParent( GameObject.Find("_DeadUnits").transform);
            // The death pause holds an end-of-round block for 1.25 seconds, so the next turn waits
            // for the death to play out.
            StartCoroutine(DeathPause());
        }
        else
        {
            ActiveCharactersInCombat.Remove(character);
            StartCoroutine(DeathPause());
        }
    }

    private IEnumerator DeathPause()
    {
       ShortGuid block =  AddEndOfRoundBlock("Someone died");
        yield return new WaitForSeconds(1.25f);
        RemoveEndOfRoundBlock(block);
    }

    public List<TurnOrderCalculationObject> GetTurnOrder()
    {
        return mTurnOrder;
    }

    public BaseClass GetCurrentCharactersTurnIfInCombat()
    {
        if (!IsCombatActive)
        {
            return null;
        }
        
        return CurrentCharactersTurn;
    }
    public BaseClass GetCurrentCharactersTurn()
    {
        // Falls back to the first alive party member when no turn has been set yet, such as before
        // the first order exists.
        if (CurrentCharactersTurn == null)
        {
            return PartyManager.Instance.GetCurrentAliveParty()[0];
        }

        return CurrentCharactersTurn;
    }

    public BaseClass GetCharacterClassFromObject(GameObject obj)
    {
        // Searched in order: living enemies, defeated enemies, the current party, then the guild's
        // dead characters. The first match wins.
        foreach (BaseClass c in mEnemies)
        {
            if (c.StageObject.GetStageObject() == obj)
            {
                return c;
            }
        }

        foreach (BaseClass c in mDefeatedEnemies)
        {
            if (c.StageObject.GetStageObject() == obj)
            {
                return c;
            }
        }

        foreach (BaseClass c in PartyManager.Instance.GetCurrentParty())
        {
            if (c.StageObject != null && c.StageObject.GetStageObject() == obj)
            {
                return c;
            }
        }

        foreach (BaseClass c in GuildManager.Instance.GetDeadCharacters())
        {
            if (c.StageObject != null && c.StageObject.GetStageObject() == obj)
            {
                return c;
            }
        }


        return null;
    }
    public void KnockbackCharacter(BaseClass originalTarget, bool dmgOnKnockbackCollision, ResistType dmgType,
                                                        float dmgAmount, int colsToKnockback)
    {
        Debug.LogWarning("Need to implement knockbackCharacter");
    }

    public void SetCombatState(CombatState state)
    {
        mCombatState = state;
    }

    public void ForceAbilityUseOnTarget(BaseSkill skill, BaseClass target, float delay)
    {
        // Puts combat into WAITING and runs the forced ability after the given delay.
        mCombatState = CombatState.WAITING;
        StartCoroutine(DelayedForcedAbilityUsage(target.StageObject.Cell, skill, delay));
    }

    private IEnumerator DelayedForcedAbilityUsage(Cell c, BaseSkill skill, float delay)
    {
        // Set for the whole coroutine so turn-advance requests from elsewhere are ignored while
        // the forced ability plays out.
        IsForcingAbility = true;
        yield return new WaitForSeconds(delay);
        mQueuedAbility = skill;
        // If the target is out of range, the caster first moves to the free valid cell, within its
        // movement points, that is closest to the target.
        if (skill != null && c.GetDistance(skill.Caster.StageObject.Cell) > mQueuedAbility.Range)
        {
            List<Cell> cellsInRange = Instance.CellGrid.GetCellsInRange(skill.Caster.StageObject.Cell, skill.Caster.MovementPoints);
            int closestCell = -1;
            int closestDist = 99999;
            for (int i = 0; i < cellsInRange.Count; i++)
            {
                if (cellsInRange[i].ValidHexInCombat && !cellsInRange[i].IsTaken)
                {
                    int dist = cellsInRange[i].GetDistance(c);
                    // Ties are broken when Random.Range(0, 100) returns above 50, which happens
                    // for 49 of its 100 values.
                    if (dist < closestDist || (dist == closestDist && UnityEngine.Random.Range(0, 100) > 50))
                    {
                        closestCell = i;
                        closestDist = dist;
                    }
                }
            }

            if (closestCell != -1)
            {
                List<Cell> path = skill.Caster.StageObject.FindPath(Instance.CellGrid.Cells, cellsInRange[closestCell]);
                if (path.Count > 0)
                {
                    skill.Caster.StageObject.Move(cellsInRange[closestCell], path, false);
                    // Polls every 0.1 seconds until the move finishes, before checking range
                    // again.
                    while (skill.Caster.StageObject.isMoving)
                    {
                        yield return new WaitForSeconds(.1f);
                    }
                }
            }
        }

        // The flag is cleared before GoToNextTurn so that call is accepted. The ability is used
        // only if it is still queued, now in range and the caster is alive.
        if (mQueuedAbility == null || c.GetDistance(skill.Caster.StageObject.Cell) > mQueuedAbility.Range || !skill.Caster.IsAlive)
        {
            IsForcingAbility = false;
            GoToNextTurn(skill.Caster);
        }
        else
        {
            CombatTargetSelected(c);
        }
        IsForcingAbility = false;
    }

    public void FleeFromCombat()
    {
        foreach (BaseClass c in PartyManager.Instance.GetCurrentAliveParty())
        {
            GenerateSpirit(c, SpiritChangeAction.RUNNING_AWAY_FROM_BATTLE);
        }
        // Every alive party member loses or gains the spirit set for running away before the flee
        // sequence starts.
        StartCoroutine(FleeAnim());
    }

    private IEnumerator FleeAnim()
    {
        // fade
        GameObject fader = GameObject.FindGameObjectWithTag("Canvas").transform.Find("Fader").gameObject;
        // Fades to black at 1.25 alpha per second, about 0.8 seconds, and resizes the fader to the
        // screen every frame.
        CanvasGroup faderCanvasGroup = fader.GetComponent<CanvasGroup>();
        faderCanvasGroup.alpha = 0;
        while (faderCanvasGroup.alpha < 1)
        {
            fader.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            fader.transform.position = new Vector2(0, 0);
            faderCanvasGroup.alpha = faderCanvasGroup.alpha + Time.deltaTime * 1.25f;
            yield return null;
        }
        faderCanvasGroup.alpha = 1;

        // Choose injuries
        int numInjured = 0;
        // Roll 0–99: 98–99 injures 4 members, 91–97 injures 3, 51–90 injures 2, 31–50 injures 1,
        // and 0–30 injures none.
        int testRand = UnityEngine.Random.Range(0, 100);
        if (testRand > 97)
        {
            numInjured = 4;
        }
        else if (testRand > 90)
        {
            numInjured = 3;
        }
        else if (testRand > 50)
        {
            numInjured = 2;
        }
        else if (testRand > 30)
        {
            numInjured = 1;
        }

        List<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty().ToList();
        // Shuffling picks random victims, and a party smaller than the count limits the number of
        // injuries.
        Utility.Shuffle(party);
        List<RecentInjuryStatus> injuries = new List<RecentInjuryStatus>();
        for (int i = 0; i < numInjured; i++)
        {
            if (i < party.Count)
            {
                party[i].PlayTakeDamageSound();
                injuries.Add(party[i].ApplyRandomInjuryToBodyPart());
                yield return new WaitForSeconds(.3f);
            }
        }
        yield return new WaitForSeconds(.3f);
        string summary = "";
        if (injuries.Count == 0)
        {
            summary = "You managed to escape without sustaining any injuries.";
        }
        else
        {
            for (int i = 0; i < injuries.Count; i++)
            {
                summary += injuries[i].Character.CharacterInfo.FirstLastName + " : " + injuries[i].Part.ToString();
                if (i + 1 < injuries.Count)
                {
                    summary += "\n";
                }
            }
        }

        GenPop g = PopupManager.Instance.SpawnSimpleGenPop("Summary", summary, true);
        g.AddOkButton();
        g.Show();
        // EndCombat waits until the summary popup has been dismissed.
        while (PopupManager.Instance.DoesPopupExist)
        {
            yield return null;
        }

        EndCombat(EndOfCombatReason.RUN);

        yield return new WaitForSeconds(.5f);
        // unfade
        while (faderCanvasGroup.alpha > 0)
        {
            fader.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            fader.transform.position = new Vector2(0, 0);
            faderCanvasGroup.alpha = faderCanvasGroup.alpha - Time.deltaTime * 1.25f;
            yield return null;
        }
        faderCanvasGroup.alpha = 0;
    }

    public void CancelAbility()
    {
        // Returns the current character to choosing an action with a fresh waiting-for-input grid
        // state.
        mQueuedAbility = null;
        mCombatState = CombatState.CHOOSE_ACTION;
        mCellGrid.CellGridState = new CellGridStateWaitingForInput(mCellGrid, GetCurrentCharactersTurn().StageObject.CharacterUnit);
        mSkillBarObject.SetCurrentlySelectedCharacter(GetCurrentCharactersTurn());
    }

    public void UseAbility(BaseSkill skillToUse)
    {
        // SelectAbility looks the skill up by name on the current character and may return null,
        // in which case nothing changes.
        mQueuedAbility = GetCurrentCharactersTurn().SelectAbility(skillToUse.Name);
        if (mQueuedAbility != null)
        {
            mCombatState = CombatState.CHOOSE_TARGET;
            mQueuedAbility.UpdateSkillBarInfoDetails();
            bool selected = mQueuedAbility.OnSelectedOnTaskBar(GetCurrentCharactersTurn());
            // Checked again after OnSelectedOnTaskBar because that call can decline the selection
            // or clear the queued ability. Only then is the grid switched to ability targeting.
            if (mQueuedAbility != null && selected)
            {
                mCellGrid.CellGridState = new CellGridStateAbilitySelected(mCellGrid, GetCurrentCharactersTurn().StageObject.CharacterUnit, mQueuedAbility);
            }
        }
    }

    public void SetExtraInfoText(string text)
    {
        ExtraCombatInfo.SetText(text);
    }

    public void CombatTargetSelected(Cell cell)
    {
        // Only acts when both a character and a queued ability exist. The ability is run by its
        // IdName on the chosen cell.
        mCombatState = CombatState.WAITING;
        BaseClass user = GetCurrentCharactersTurn();
        if (user != null && mQueuedAbility != null)
        {
            user.DoAbility(mQueuedAbility.IdName, cell, true);
        }

    }

    public void OnCharacterDeath(BaseClass characterThatDied, Cell c)
    {
        // Subscribed in PostCombatFieldSetup and removed in EndCombat. Only party members'
        // portraits are removed here.
        if (characterThatDied.IsGoodGuy && mPlayerTeamStats != null && mPlayerTeamStats.gameObject != null)
        {
            mPlayerTeamStats.RemovePlayer(characterThatDied);
        }
    }

    private void EndCombat(EndOfCombatReason endOfCombatReason)
    {
        mObjectiveTracker.SetActive(true);
        TioDungeons.Instance.MapManager.DungeonTime.OnCombatEnd();
        // Pending reinforcements are dropped together with their warning objects, and
        // RemoveAt(i--) keeps the index valid.
        for (int i = 0; i < SpawnInEnemiesList.Count; i++)
        {
            SpawnInEnemiesList[i].SpawnInWarningObject.GetComponentInChildren<CombatGridObstacle>().SetHex(null);
            Destroy(SpawnInEnemiesList[i].SpawnInWarningObject);
            SpawnInEnemiesList.RemoveAt(i--);
        }

        // All round and channel bookkeeping is reset so the next StartCombat begins clean.
        ChannelingDelayObjects = new List<ChannelingDelayObject>();
        MidCombatEvents = new List<MidCombatEvent>();
        MovedThisRound = new List<BaseClass>();
        ActedThisRound = new List<BaseClass>();
        ForcedToEndOfList = new List<BaseClass>();
        WaitingOnDeathAnim = false;
        ForcedCombatSide = "";
        IsSideSelectedYet = false;

        // The result is stored on the guild manager so code outside combat can read how the fight
        // ended.
        GuildManager.Instance.LastCombatEncounterResult = endOfCombatReason;
        Debug.Log("END OF COMBAT " + endOfCombatReason);

        EffectedTiles = new List<EffectedTile>();
        mCombatUiCanvasGroup.blocksRaycasts = false;
        StartCoroutine(Utility.ShowHide(false, mCombatUiCanvasGroup, 1f, 0));
        Debug.Log("End of combat called");
        TioInputManager.Instance.SetReticleVisible(true);
        FModSounds.Instance.StopMusic();
        if (endOfCombatReason == EndOfCombatReason.VICTORY)
        {
            if (IsBossEncounter)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.VictoryFanfareBoss);
            }
            else
            {
                FModSounds.Instance.PlayOneShot(FModEvents.VictoryFanfare);
            }

        }
        IsBossEncounter = false;
        Inputs = new List<TioInputRegister>();
        ClearLineOfSightObjects();
        RestingManager.Instance.WereWeCamping = false;

        DeploymentEnabled = true;

        TioInputManager.Instance.SetCursor(CursorType.HAND);
        EventManager.Instance.TriggerCombatEnd(endOfCombatReason);
        // Matches the subscription made in PostCombatFieldSetup.
        EventManager.Instance.OnCharacterDiedEvent -= OnCharacterDeath;

        mTurnSpotlight.gameObject.SetActive(false);
        mSkillBarObject.IsActive = false;

        CameraAnimManager.Instance.AddQueueEmptyFocus();

        StateManager.Instance.ChangeGameState(GameState.EndOfCombat);
        mEnemyTeamStats.SetCurrentPlayer(null);
        mEnemyTeamStats.DestroyAllPlayerStatsObject();
        mPlayerTeamStats.SetCurrentPlayer(null);
        GameObject.FindGameObjectWithTag("Canvas").transform.Find("WorldInfo").GetComponent<CanvasGroup>().alpha = 1;
        IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();
        for (int i = 0; i < party.Count; i++)
        {
            party[i].EndCombat();
        }
        IList<BaseClass> aliveParty = PartyManager.Instance.GetCurrentAliveParty(true);
        for (int i = 0; i < aliveParty.Count; i++)
        {
            // Survivors above 1 HP gain victory spirit only on a win. Anyone alive at 1 HP or
            // below is set to exactly 1 HP, so a member at 0 HP who is still alive ends the fight
            // on 1.
            if (aliveParty[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) > 1)
            {
                if (endOfCombatReason == EndOfCombatReason.VICTORY)
                {
                    GenerateSpirit(aliveParty[i], SpiritChangeAction.WINNING_BATTLE);
                }
            }
            else
            {
                if (aliveParty[i].IsAlive)
                {
                    aliveParty[i].GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 1;
                }
            }
            aliveParty[i].SetAnimBool("IsKnockedDown", false);
            aliveParty[i].SetAnimBool("IsResting", false);
            Instance.UpdatePlayerStatsUI(aliveParty[i]);
        }

        foreach (GameObject p in GameObject.FindGameObjectsWithTag("HPOverlay"))
        {
            Destroy(p);
        }

        // make sure a wiped party disappears
        foreach (BaseEnemy p in mEnemies)
        {
            // Enemies still alive, for example after a defeat or a flight, are shut down and their
            // objects destroyed.
            p.ShutdownStageObjects();
            Destroy(p.StageObject.GetStageObject());
        }

        mEnemies.Clear();
        mEnemies = new List<BaseEnemy>();
        GameObject.FindGameObjectWithTag("CombatUI").GetComponent<CanvasGroup>().alpha = 0;

        TioDungeons.Instance.CheckForEndOfDungeon();
        TurnOrderUI.SetVisible(false);
        mTargetUI.gameObject.SetActive(false);
        // The encounter is marked finished before the reference is cleared.
        if (mCurrentCombatEncounter != null)
        {
            mCurrentCombatEncounter.SetFinished();
        }
        mCurrentCombatEncounter = null;
        IsCombatActive = false;

        SetQueuedAbility(null);

        StartCoroutine(CheckForEndOfDungeon());
    }

    private IEnumerator CheckForEndOfDungeon()
    {
        // Waits until the end of the frame before turning off the grid.
        yield return new WaitForEndOfFrame();
        mCellGrid.gameObject.SetActive(false);
        // Checks every 0.5 seconds until the party manager allows play to continue.
        while (!PartyManager.Instance.AreWeClearToContinue)
        {
            yield return new WaitForSeconds(.5f);
        }

        Quest q = QuestEngine.Instance.GetQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);
        // A quest whose goal is a single fight counts as a completed dungeon once that fight ends.
        if (q != null && q.QuestGoal == QuestGoal.SINGLE_FIGHT)
        {
            EventManager.Instance.TriggerDungeonComplete(true);
        }
        FModSounds.Instance.PlayRegionalSpecificMusic(false);

        yield return new WaitForSeconds(1.5f);
        // Defeated enemies' objects are shut down 1.5 seconds after the regional music returns.
        foreach (BaseClass c in mDefeatedEnemies)
        {
            c.ShutdownStageObjects();
        }
    }

    public void AddMidCombatEvent(MidCombatEvent mce)
    {
        MidCombatEvents.Add(mce);
    }

    public void CheckIfCharactersAreFlanked()
    {
        IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        // Check Player flanked
        for (int i = 0; i < party.Count; i++)
        {
            bool previousSide = party[i].StageObject.IsFlanked;
            party[i].StageObject.IsFlanked = Hexagon.CheckIfFlanked(party[i]);
            // The flanked debuff is added or removed only when the flanked state changes, so it is
            // never stacked. The -1 passed to it is its duration argument.
            if (party[i].StageObject.IsFlanked != previousSide)
            {
                if (party[i].StageObject.IsFlanked)
                {
                    DebuffFlanked d = new DebuffFlanked(party[i], null, -1);
                    party[i].AddDebuff(d);
                }
                else
                {
                    party[i].RemoveDebuffByType(ResistType.FLANKED);
                }
            }
        }
        // Check enemies flanked
        for (int i = 0; i < mEnemies.Count; i++)
        {
            bool previousSide = mEnemies[i].StageObject.IsFlanked;
            mEnemies[i].StageObject.IsFlanked = Hexagon.CheckIfFlanked(mEnemies[i]);
            if (mEnemies[i].StageObject.IsFlanked != previousSide)
            {
                if (mEnemies[i].StageObject.IsFlanked)
                {
                    DebuffFlanked d = new DebuffFlanked(mEnemies[i], null, -1);
                    mEnemies[i].AddDebuff(d);
                }
                else
                {
                    mEnemies[i].RemoveDebuffByType(ResistType.FLANKED);
                }
            }
        }
    }

    public void CharacterHitByAttack(BaseClass attacker, BaseClass target, BLOOD_EFFECT type, ResistType dmgType)
    {
        // Three splats of decreasing size land at random points within a 30 × 20 box around the
        // target's center and are parented to this engine.
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, target.StageObject.GetCenterOfCharacter().position + Utility.RandomPointInBox(new Vector2(30, 20)), -1).transform.SetParent(transform);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.MEDIUM_AMOUNT, target.StageObject.GetCenterOfCharacter().position + Utility.RandomPointInBox(new Vector2(30, 20)), -1).transform.SetParent(transform);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, target.StageObject.GetCenterOfCharacter().position + Utility.RandomPointInBox(new Vector2(30, 20)), -1).transform.SetParent(transform);
    }

    private IEnumerator _coroutineSkillMouseOver(BaseSkill skill)
    {
        // Gets the targetable cells, prunes them for line of sight when the skill needs it,
        // unmarks every other cell, then marks the rest as ally or attack targets.
        mouseOverSkillIsQueued = false;
        isCalculatingMouseOverSkill = true;
        List<Cell> cellsHover = skill.GetTargettableCells(GetCurrentCharactersTurn().StageObject.CharacterUnit);
        if (skill.RequiresLineOfSight != LineOfSightType.LOS_NOT_REQUIRED)
        {
            Instance.CalculateLineOfSight(skill, ref cellsHover);
        }
        else
        {
            Instance.ClearLineOfSightObjects();
        }

        foreach (Cell c in CellGrid.Cells)
        {
            if (!cellsHover.Contains(c))
            {
                c.UnMark();
            }
        }

        foreach (Cell c in cellsHover)
        {
            // Occupied cells are left unmarked for skills that can only target empty cells, and
            // they get no hover callback.
            if (skill.CanOnlyTargetEmptyCell && c.IsTaken)
            {
                continue;
            }

            if (skill.ForUseOnAlly)
            {
                c.MarkAsAllyTargettable();
            }
            else
            {
                c.MarkAsAttackable();
            }

            skill.OnMouseOverAbilityOnTaskBar(GetCurrentCharactersTurn().StageObject.CharacterUnit, c);
        }

        yield return new WaitForEndOfFrame();
        // The flag stays set until the end of the frame in which the marking ran.
        isCalculatingMouseOverSkill = false;
    }

    public void SkillUiMouseOver(BaseSkill skill)
    {
        // Hovering a skill removes the attack-of-opportunity icons and any channel preview. A
        // player skill with a channel length then shows its own preview.
        if (CellGrid.CellGridState is CellGridStateUnitSelected)
        {
            (CellGrid.CellGridState as CellGridStateUnitSelected).DestroyAooIcons();
        }
        Instance.TurnOrderUI.DestroyChannelPreview();

        if (skill.IsPlayerSkill)
        {
            PlayerSkill ps = skill as PlayerSkill;
            if (ps.LengthOfChannel > 0)
            {
                Instance.TurnOrderUI.SetChannelPreview(ps.LengthOfChannel);
            }
        }

        StartCoroutine(_coroutineSkillMouseOver(skill));
    }

    private bool isCalculatingMouseOverSkill = false;
    private bool mouseOverSkillIsQueued = false;
    private int skillOverNum = 0;

    public void SkillUiMouseExit(BaseSkill skill)
    {
        // The cell refresh is decided at the end of the frame, so moving straight from one skill
        // button to another keeps the marks.
        StartCoroutine(_skillMouseOverExit());
        if (skill.IsPlayerSkill && (skill as PlayerSkill).LengthOfChannel > 0)
        {
            Instance.TurnOrderUI.DestroyChannelPreview();
        }
        // Afterwards the current grid state gets a chance to restore its own channel preview or
        // details view.
        if (CellGrid.CellGridState is CellGridStateAbilitySelected)
        {
            (CellGrid.CellGridState as CellGridStateAbilitySelected).CheckForChannelPreview();
        }
        else if (CellGrid.CellGridState is CellGridStateCellDetails)
        {
            (CellGrid.CellGridState as CellGridStateCellDetails)._doLogic();
        }
    }

    private IEnumerator _skillMouseOverExit()
    {
        bool foundOne = false;
        // Waits until the end of the frame so the next button's hover state is up to date, and
        // refreshes the cell states only when no skill button is under the mouse.
        yield return new WaitForEndOfFrame();
        foreach (SkillUI s in FindObjectsOfType<SkillUI>())
        {
            if (s.IsMouseOver)
            {
                foundOne = true;
                break;
            }
        }
        if (!foundOne)
        {
            CellGrid.CellGridState.RefreshCellStates();
        }
        yield return null;
    }
}
