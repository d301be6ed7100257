/*
 * Sets up and starts one battle. SetBattle copies the tile's rewards, optionally resizes the enemy
 * list for difficulty, creates enemy objects, picks elites and assigns grid positions. Combat then
 * starts through a player collision or ManuallyTriggerCombat, which hands control to the combat
 * engine and rolls loot and gold into Rewards. MakeEnemiesWalkToTheirCells walks the spawned
 * enemies onto grid cells, and SetFinished opens the post-combat screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TIO;
using PlayerTurnEvents;

public class CombatEncounter : MonoBehaviour {
    CombatEngineTIO mCombatEngine;
    public BattleEncounter mBattle;
    public List<string> Rewards = new List<string>();
    public List<BaseEnemy> mEnemies = new List<BaseEnemy>();
    FModEvents MusicForBattle = FModEvents.Count;
	/// <summary>
	/// One-shot setting: the next SetBattle call reads it and resets it to false, and the enemy
	/// count changes only when it is set.
	/// </summary>
	public static bool AllowDifficultyAdjusting;
	/// <summary>
	/// Added to the target enemy count only when adjusting, but SetBattle zeroes it on every call.
	/// </summary>
	public static int ExtraUnits;
	
	public bool CustomEnemyPositions = true;
	public CombatEncounterGoal CombatGoal;
	
    /// <summary>
    /// Indexed [column, row]; each entry holds a character's unique id string, with an empty string
    /// for an unused slot.
    /// </summary>
    string[,] mCombatPositions = new string[3, 3] { { "", "", "" }, { "", "", "" }, { "", "", "" } };

    public string PostBattleEvent { get; set; }

    public string PostBattleLossEvent { get; set; }

    bool mActive = true;
	
    public bool IsActive {
        get { return mActive; }
    }

    public void SetMusic(FModEvents music) {
        MusicForBattle = music;
    }
    
    public FModEvents GetMusic() {
        return MusicForBattle;
    }

    void SetCombatPosition(BaseClass character, CombatPositionCol col, CombatPositionRow row) {
        mCombatPositions[(int)col, (int)row] = character.UNIQUE_ID.Value;
    }

    /// <summary>
    /// Scans row by row and returns the first matching slot as {column, row}, or {-1, -1} when the
    /// id is absent.
    /// </summary>
    public int[] GetCombatPos(ShortGuid guid) {
        for (int r = 0; r < 3; r++)
            for (int c = 0; c < 3; c++)
                if (mCombatPositions[c, r] == guid.Value)
                    return new int[2] { c, r };
        return new int[2] { -1, -1 };
    }
	
    void Awake() {
        // Throws if no object carries the Systems tag.
        mCombatEngine = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();

        FModEvents music = FModSounds.Instance.GetRegionalSpecificBattleMusic();

        SetMusic(music);
    }

    public void SetFinished() {
        mBattle.battleEnabled = false;
        
        // No post-combat screen is created right after a game over.
        if (!SystemsManager.Instance.JustHitGameOver) {
            GameObject go = Instantiate(CombatEngineTIO.Instance.PostCombatScreenPrefab, Vector3.zero, Quaternion.identity);
            PostCombatUI ui = go.GetComponent<PostCombatUI>();
            ui.SetEncounter(this);
        }
    }

    public void SetBattle(ref BattleEncounter battle, bool shuffleEnemies = true) {
        mBattle = battle;
		Rewards.AddRange(new List<string>(TioDungeons.Instance.CurrentTile.mTileObject.combatRewards));
        var cachedQuest = PartyManager.Instance.CurrentCachedQuest;
        int diff = TioDungeons.Instance.DungeonDifficulty;

		if (AllowDifficultyAdjusting) {
            int numBuffs = TioDungeons.Instance.MapManager.DungeonTime.NumHasTimeMod(TimePartyModEnum.ENEMY_REINFORCEMENTS);
            int numEnemiesPerFight = 1;
            
		    //Increase or Decrease Enemy Count Based on Diffculty
		    //tile level
		    List<EnemyIds> possibleEncounters = new List<EnemyIds>(battle.EnemyIds);
		    // Bosses are left out of this pool, so only non-boss ids are removed or duplicated
		    // below.
		    possibleEncounters.RemoveAll(d => DynamicDataManager.Instance.CharacterConfig[d.ToString()].IsBoss);

		    // Example with ExtraUnits at 0: hard (3) with one reinforcement time modifier gives 6
		    // + 1 = 7, and NORMAL mode adds one more because 3 > 2, giving 8.
		    switch (diff) {
		    case 2: //normal
		        numEnemiesPerFight = 5 + numBuffs;
		        break;
		    case 3: //hard
		        numEnemiesPerFight = 6 + numBuffs;
		        break;
		    case 4: //nightmare
		        numEnemiesPerFight = 6 + numBuffs;
		        break;
		    case 5: //doomed
		        numEnemiesPerFight = 7 + numBuffs;
		        break;
		    case 1: //easy
		    default: //default
		        numEnemiesPerFight = 4 + numBuffs;
		        break;
		    }

		    numEnemiesPerFight += ExtraUnits;

		    //handle users past config
		    switch (SystemsManager.Instance.DifficultyOptions.EncounterDifficulty) {
		    case EncounterDifficultyMode.EASY:
		        break;
		    case EncounterDifficultyMode.NORMAL:
		        if (diff > 2) {
		            numEnemiesPerFight++;	    
		        }
		    break;
		    case EncounterDifficultyMode.HARD:
                if (diff > 1) {
                    numEnemiesPerFight++;                
                }
            break;
		    }
            
		    //Enemies Per Fight
            //Modify the amount of bad guys in the fight

            if (numEnemiesPerFight > mBattle.EnemyIds.Count + numBuffs) {
                numBuffs = numEnemiesPerFight - mBattle.EnemyIds.Count;
            }
            else {
                //remove bad guys
                int diffNum = mBattle.EnemyIds.Count + numBuffs - numEnemiesPerFight;

                for (int i = 0; i < diffNum; i++) {
                    if (possibleEncounters.Count > 0) {
                        int rand = UnityEngine.Random.Range(0, possibleEncounters.Count);
                        mBattle.RemoveEnemyId(possibleEncounters[rand]);
                        possibleEncounters.RemoveAt(rand);
                    }
                }
            }

            // Additions draw with repetition from the pool left after removals.
            for (int i = 0; i < numBuffs; i++) {
                battle.AddEnemyId(possibleEncounters[UnityEngine.Random.Range(0, possibleEncounters.Count)]);
            }

            if (shuffleEnemies) {
                mBattle.ShuffleEnemies();
            }
		}
		
		ExtraUnits = 0;
		
        List<BaseEnemy> normalEnemiesInFight = new List<BaseEnemy>();

        for (int i = 0; i < mBattle.EnemyIds.Count; i++) {
		    var e = Utility.AddEnemyToObject(null, mBattle.EnemyIds[i]);
            mEnemies.Add(e);
            
            // Bosses never become elites; only normal enemies are candidates.
            if (!e.IsBoss) {
                normalEnemiesInFight.Add(e);
            }
        }

        // Base elite count by difficulty: for example, nightmare (4) with 5 normal enemies gives
        // 2, and doomed (5) with 7 or more gives 4. Difficulties up to 2 start at 0.
        int numEliteEnemies = 0;
        //now add elite enemies
        switch (diff) {
            case 3:
                if (normalEnemiesInFight.Count <= 4) {
                    numEliteEnemies = 1;
                }
                else {
                    numEliteEnemies = 2;
                }
                break;
            case 4:
                if (normalEnemiesInFight.Count <= 3) {
                    numEliteEnemies = 2;
                }
                else if(normalEnemiesInFight.Count >= 4 && normalEnemiesInFight.Count <= 6) {
                    numEliteEnemies = 2;
                }
                else {
                    numEliteEnemies = 3;
                }
                break;
            case 5:
                switch (normalEnemiesInFight.Count) {
                    case 0:
                    case 1:
                        numEliteEnemies = 1;
                        break;
                    case 2:
                    case 3:
                    case 4:
                        numEliteEnemies = 2;
                        break;
                    case 5:
                    case 6:
                        numEliteEnemies = 3;
                        break;
                    default:
                        numEliteEnemies = 4;
                        break;
                }

                break;
        }

        // Mode bonuses apply only above difficulty 2. HARD at difficulty 5 or more sets 15, which
        // the loop below caps at the number of normal enemies, so all 6 of 6 would become elite.
        if (diff > 2) {
            switch (SystemsManager.Instance.DifficultyOptions.EncounterDifficulty) {
                case EncounterDifficultyMode.EASY:
                    break;
                case EncounterDifficultyMode.NORMAL:
                    numEliteEnemies++;
                    break;
                case EncounterDifficultyMode.HARD:
                    if (diff >= 5) {
                        numEliteEnemies = 15;
                    }
                    else {
                        numEliteEnemies = numEliteEnemies + 2;
                    }
                    break;
            }
        }
        
        //set enemy elite bool
        normalEnemiesInFight.Shuffle();
        
        for (int i = 0; i < numEliteEnemies; i++) {
            if (i < normalEnemiesInFight.Count) {
                normalEnemiesInFight[i].Variant = EnemyVariantType.Elite;
            }
        }
        
        foreach (BaseEnemy t in mEnemies) {
            t.Init(false);
        }
        
        ConfigureEnemyPositions();

		AllowDifficultyAdjusting = false;
    }
    
    public BaseClass GetEnemyByIndex(int index) {
        // Only the upper bound is checked, so the index must not be negative.
        if (index < mEnemies.Count)
            return mEnemies[index];
        return null;
    }

    public void MakeEnemiesWalkToTheirCells() {
	    StartCoroutine(_walkToCell());
    }

    /// <summary>
    /// Each enemy is sent from its nearest cell to the cell closest to a randomly picked group
    /// position. The coroutine waits until all enemies have stopped, then sets facing and position
    /// and clears BasicEvent.IsEventSettingUpCombat.
    /// </summary>
    IEnumerator _walkToCell() {
        var customUnitGen = CombatEngineTIO.Instance.CellGrid.GetComponent<CustomUnitGenerator>();
		
        List<Vector3> positions = CustomUnitGenerator.GetEnemyGroupPositions(0, customUnitGen.FarLeft);
        // Starts as a copy of every grid cell. Each chosen target is removed from it before the
        // next enemy's lookup, which receives this list.
        List<Cell> alreadyAssignedCells = new List<Cell>(CombatEngineTIO.Instance.CellGrid.Cells);
        
        foreach (var encounter in mEnemies) {
            //get current closest cell
            var closestEnemyCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(encounter.StageObject.transform.position);

            //get desired position
            var randomDesired = positions[UnityEngine.Random.Range(0, positions.Count)];
            var random = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(randomDesired, true, alreadyAssignedCells);

            alreadyAssignedCells.Remove(random);

            //fake move cell to new cell
            encounter.StageObject.Cell = closestEnemyCell;
            closestEnemyCell.SetOccupiedObject(encounter.StageObject);
            
            // An enemy already on its target gets the enter-cell event here and again in the final
            // loop below.
            if (closestEnemyCell == random) {
                EventManager.Instance.TriggerOnEnterCombatCellEvent(encounter.StageObject.Cell, encounter);
            } else {
                List<Cell> cells = encounter.StageObject.FindPath(CombatEngineTIO.Instance.CellGrid.Cells, random);

                encounter.StageObject.Move(random, cells);
            }
        }

        yield return null;

        // Polls once per frame until no enemy's stage object reports isMoving.
        while (true) {//loop until no enemy is moving anymore
            bool isMoving = false;
            foreach (var enemy in mEnemies) {
                if (enemy.StageObject.isMoving) {
                    isMoving = true;
                }
            }

            if (!isMoving) {
                break;
            }

            yield return null;
        }
        
        //trigger enter cell on combat cell event at this point for each enemny
        //have them face towards player characters.
        foreach (var enemy in mEnemies) {
            EventManager.Instance.TriggerOnEnterCombatCellEvent(enemy.StageObject.Cell, enemy);
            // Enemies face the opposite way from StartCombatOnLeft. Each is then snapped exactly
            // onto its cell, with the Speed animation parameter set to zero.
            enemy.StageObject.SetFacing(!CombatEngineTIO.Instance.StartCombatOnLeft);
            
            //snap to cell
            enemy.StageObject.transform.position = enemy.StageObject.Cell.transform.position;

            enemy.SetAnimFloat("Speed", 0);
        }

        yield return null;

        BasicEvent.IsEventSettingUpCombat = false;
    }
    
    public void SetEnemyPosition(int index, Vector3 pos) {
        if (index < mEnemies.Count) {
            mEnemies[index].StageObject.transform.position = pos;
        } else {
            Debug.LogError("Tried to set the position of an enemy that isnt in the list");
        }
    }

    void ConfigureEnemyPositions() {
		// Runs only when CustomEnemyPositions is false, which is not its default.
		if (!CustomEnemyPositions) {
			// Local occupancy grid indexed [column, row], holding the index of the enemy placed
			// there, or -1 when free.
			int[,] setArray = new int[3, 3] {{-1,-1,-1}, {-1,-1,-1}, {-1,-1,-1}};

			for (int i = 0; i < mEnemies.Count; i++) {
                CombatPositionRow row = (CombatPositionRow)UnityEngine.Random.Range(0, 3);
                CombatPositionCol col = mEnemies[i].PreferredCol;
				float crazyJ = 0;
				int jCount = 0;

                try {
                    // The search starts at the enemy's preferred column and a random row, and each
                    // occupied slot advances the row cyclically (2 wraps to 0). crazyJ reaches 1
                    // on every second attempt, which moves the column lower for BACK and higher
                    // otherwise, with TOTAL wrapping to FRONT. Example: if rows 2 and 0 of column
                    // c are full, the third try is row 1 of the next column.
                    do {
                        // A TOTAL or out-of-range column or row ends the search and keeps those
                        // values.
                        if (
                            col != CombatPositionCol.TOTAL &&
                            row != CombatPositionRow.TOTAL &&
                            (int)col < setArray.GetLength(0) && 
                            (int)row < setArray.GetLength(1)
                        ) {
                            if (setArray[(int)col, (int)row] == -1) {
                                setArray[(int)col, (int)row] = i;
                                break;
                            }
                        } else {
                            break;
                        }

                        row = (CombatPositionRow)((((int)row + 1) >= 3) ? 0 : (int)row + 1);
                        crazyJ += 0.5f;

                        if (crazyJ == 1f) {
                            crazyJ = 0f;
                            var next = (int)col + (mEnemies[i].PreferredCol == CombatPositionCol.BACK ? -1 : 1);
                            col = (CombatPositionCol)next;

                            if (col == CombatPositionCol.TOTAL) {
                                col = CombatPositionCol.FRONT;
                            }
                        }

                        // After the eleventh failed attempt the search stops, and the slot just
                        // advanced to, which was never tried, is recorded as is.
                        if (++jCount > 10) {
                            Debug.LogWarning("Couldn't find a combat position for an enemy!");
                            break;
                        }
                    } while (true);
                } catch (System.Exception e) {
                    // Any exception during the search falls back to FRONT, TOP.
                    Debug.LogError("weird error in combat encounter = " + e.Message);
                    col = CombatPositionCol.FRONT;
                    row = CombatPositionRow.TOP;
                }
                
				SetCombatPosition(mEnemies[i], col, row);
			}
		}
    }

    public void ManuallyTriggerCombat(bool playersOnLeft) {
	    ManuallyTriggerCombat(playersOnLeft, true, true, true);
	}

	public void ManuallyTriggerCombat(bool playersOnLeft, bool updateGridPosition, bool animateWalkingToCells, bool canGetAmbushed) {
	    // Escape encounters never start as an ambush.
	    if (CombatGoal == CombatEncounterGoal.Escape) {
	        canGetAmbushed = false;
	    }
	    
		CombatEngineTIO.Instance.StartCombat(this, playersOnLeft, updateGridPosition, animateWalkingToCells, canGetAmbushed);
        mActive = false;
        // Clearing battleEnabled keeps the collider from starting this battle again.
        mBattle.battleEnabled = false;

        // Loot queued on the party is added here, and the queue is replaced with an empty list at
        // the end.
        Rewards.AddRange(PartyManager.Instance.LootForNextCombatEncounter);

        var activeQuest = PartyManager.Instance.CurrentCachedQuest;
        int diff = TioDungeons.Instance.DungeonDifficulty;

		int numRewards = 0;
		//random case to decide number of rewards
		var rand = UnityEngine.Random.Range(0, 100);
		
		switch (diff) {
		case 1: //easy
			rand = rand;
			break;
		case 2: //normal
			rand += 1;
			break;
		case 3: //hard
			rand += 2;
			break;
		case 4: //nightmare
			rand += 3;
			break;
		case 5: //doomed
			rand += 4;
			break;
		}

		//long quests are rewarding
		if (activeQuest != null) {
		    switch (activeQuest.DungeonLength) {
		    case DungeonLength.Short:
		        break;
		    case DungeonLength.Medium:
		        rand += 1;
		        break;
		    case DungeonLength.Long:
		        rand += 2;
		        break;
		    }
		}

		if (rand >= 103)
			numRewards = 3;
		else if (rand >= 92)
			numRewards = 2;
		else
			numRewards = 1;

		//setup random loot
		for (int i = 0; i < numRewards; i++) {
			// Rarity per reward: easy is always Common, normal is 10% Rare, and hard is always
			// Rare. Nightmare is 10% Epic and otherwise Rare, and doomed is 10% Legendary,
			// otherwise an even split of Epic and Rare. Any other difficulty keeps Common.
			RarityTier rarity = RarityTier.Common;
			switch (diff) {
			case 1: //Easy
				rarity = RarityTier.Common;
				break;
			case 2: //Normal
				int chance = UnityEngine.Random.Range(0, 100);
				rarity = (chance < 90) ? RarityTier.Common : RarityTier.Rare;
				break;
			case 3: //Hard
				rarity = UnityEngine.Random.Range(0, 100) >= 90 ? RarityTier.Rare : RarityTier.Rare;
				break;
			case 4: //Nightmare
				rarity = UnityEngine.Random.Range(0, 100) >= 90 ? RarityTier.Epic : RarityTier.Rare;
				break;
			case 5: //Doomed
				rarity = UnityEngine.Random.Range(0, 100) >= 90 ? RarityTier.Legendary : (UnityEngine.Random.Range(0, 100) >= 50) ? RarityTier.Epic : RarityTier.Rare;
				break;
			}

			Rewards.Add(DynamicDataManager.Instance.LootManager.GetRandomItemId(rarity));
		}

		//Gold
	    int gold = (mBattle.EnemyIds.Count * diff);

		Rewards.Add("" + gold + "gold");

		PartyManager.Instance.LootForNextCombatEncounter = new List<string>();
    }

    //if the player touches the collider, pass in boolean for where the enemy is in relation to the player
    void OnTriggerEnter2D(Collider2D obj) {
        // Fires only while the battle is enabled, the player has control, console combat is
        // enabled and the collider is tagged Player. Players count as on the left when their x is
        // below the encounter's.
        if (
            mBattle.battleEnabled && 
            StateManager.Instance.CurrentGameState == GameState.PlayerControl &&
            obj.tag == "Player" && 
            ConsoleInitializer.mIsCombatEnabled
        ) {
            ManuallyTriggerCombat((obj.transform.position.x < this.transform.position.x));
        }
    }

    public void DEBUG_START_ENCOUNTER() {
        // Starts combat with players on the left, skipping the reward roll and the escape check.
        CombatEngineTIO.Instance.StartCombat(this, true);
        mActive = false;
        mBattle.battleEnabled = false;
    }
}
