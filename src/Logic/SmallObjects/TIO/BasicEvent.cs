/*
 * Stages a scripted encounter on the current dungeon tile. AddNPC spawns placeholder units, snaps
 * each onto a combat-grid cell near a spawn point and records it in NPCs, and StartEncounter waits
 * for the dialogue panel to close. DialogueClosed then either starts combat or removes the
 * placeholders and returns to tile view. _startCombat builds a BattleEncounter from the NPCs still
 * in combat and creates a CombatEncounter. DelayUntilCombatStart waits for combat or deployment,
 * moves the real enemies onto the placeholders' cells and destroys the placeholders. NPCs, the
 * excluded-index list and SpecifiedLocations are shared across these steps and must stay in step
 * with each other.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using TIO.Quests;

/// <summary>
/// Simple Event in which an enemy party appears on the map and starts a fight.
/// </summary>
public class BasicEvent : MonoBehaviour
{
	/// <summary>
	/// Characters that will appear in the dialogue cutscene.
	/// </summary>
	public GameObject[] Characters;

	/// <summary>
	/// Placeholder objects in creation order; a unit's position in this list is the index used by
	/// NPCIndexesNotInCombat and by the "NPC&lt;n&gt;" spawn-point lookup.
	/// </summary>
	protected List<GameObject> NPCs = new List<GameObject>();

	/// <summary>
	/// Indexes into NPCs; _startCombat destroys these objects instead of adding them to the
	/// encounter.
	/// </summary>
	protected List<int> NPCIndexesNotInCombat = new List<int>();

	/// <summary>
	/// Script to start after the fight finishes.
	/// </summary>
	public string ScriptedEventToRun = "";

	/// <summary>
	/// FModEvents.Count means no music was chosen, so _startCombat calls SetMusic only when this
	/// was changed.
	/// </summary>
	private FModEvents mMusicForBattle = FModEvents.Count;

	/// <summary>
	/// Handed to the CombatEncounter as PostBattleEvent; the loss variant below goes to
	/// PostBattleLossEvent.
	/// </summary>
	private string mPostBattleEventToRun = "";

	private string mPostBattleLossEventToRun = "";

	/// <summary>
	/// Determines if the camera actually moves or stays put
	/// </summary>
	public bool UpdateCamera = false;

	public Vector3 CameraPosition = Vector3.zero;

	/// <summary>
	/// Set once any NPC finds a named spawn point, and nothing here clears it; it makes units face
	/// the leader and selects the cell-assigning path in DelayUntilCombatStart.
	/// </summary>
	private bool SpecifiedLocations = false;

	/// <summary>
	/// Used to make the enemy not active in combat.  Must be called before starting combat.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="isEnabled"></param>
	public void SetNpcInCombat(int index, bool isEnabled)
	{
		// Enabling removes the index and disabling adds it only if absent, so no index is listed
		// twice; DialogueClosed compares this list's count against NPCs.Count.
		if (isEnabled)
		{
			if (NPCIndexesNotInCombat.Contains(index))
			{
				NPCIndexesNotInCombat.Remove(index);
			}
		}
		else if (!NPCIndexesNotInCombat.Contains(index))
		{
			NPCIndexesNotInCombat.Add(index);
		}
	} // SetNpcInCombat

	/// <summary>
	/// Creates a unit and adds it to the event on the dungeon floor.  If isActiveInCombat is false it is kept out of the combat.
	/// Be sure to call WaitOnAnimToFinish before continuing to use EventUnits after this.
	/// </summary>
	public BaseUnitStageObject AddNPC(string npc, bool isActiveInCombat, int posAroundHexNum, int posRemovedFromCenterNum)
	{
		GameObject go = NpcEventManager.Instance.CreateNpc(npc);

		if (go != null)
		{
			Vector3 PartyPos = PartyManager.Instance.GetLeader().StageObject.transform.position;
			go.transform.SetParent(GameObject.FindGameObjectWithTag("DungeonFloor").transform, false);
			if (!isActiveInCombat)
			{
				// NPCs.Count is read before the Add below, so it is the index this object is about
				// to receive.
				NPCIndexesNotInCombat.Add(NPCs.Count);
			}
			NPCs.Add(go);
			ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Add(go);
			Vector3 newPos = new Vector3();
			Vector3 tilePos = TioDungeons.Instance.CurrentTile.gameObject.transform.position;
			BoxCollider tileCombatArea = TioDungeons.Instance.CurrentTile.GetComponent<BoxCollider>();
			Vector3 tilePosByCenter = TioDungeons.Instance.CurrentTile.GetCombatAreaCenter();

			// Looks for a child named after the new index: the third NPC added looks for "NPC2".
			Transform spawn = TioDungeons.Instance.CurrentTile.SpawnLocation.Find("NPC" + (NPCs.Count - 1).ToString());
			float direction = 1;
			if (spawn != null)
			{
				SpecifiedLocations = true;
				newPos = spawn.position;
			}
			else
			{
				// direction mirrors every horizontal offset below; a left-side start uses +1 and
				// spawns from SpawnLocationAlt.
				direction = CombatEngineTIO.Instance.StartCombatOnLeft ? 1 : -1;
				newPos = CombatEngineTIO.Instance.StartCombatOnLeft ? TioDungeons.Instance.CurrentTile.SpawnLocationAlt.position : TioDungeons.Instance.CurrentTile.SpawnLocation.position;
			}

			// Snapping the base to a cell centre first makes the hex offsets measured from a cell
			// centre.
			newPos = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(newPos, false).transform.position;
			// Worked example: posAroundHexNum 7 with posRemovedFromCenterNum 1 gives actualPos 2
			// and ring distance 2, so case 2 adds (WIDTH_OF_CELL * direction, WIDTH_OF_CELL).
			int actualPos = posAroundHexNum % 5;
			int posRemovedFromCenter = posRemovedFromCenterNum + posAroundHexNum / 5;
			// Cases 0 to 4 step half or whole cell widths in the directions down-forward, forward,
			// up-forward, up-back and back, with "forward" set by direction.
			switch (actualPos)
			{
				case 0:
					newPos += new Vector3(((CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter) * direction, -(CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter, 0);
					break;
				case 1:
					newPos += new Vector3(CellGrid.WIDTH_OF_CELL * posRemovedFromCenter * direction, 0, 0);
					break;
				case 2:
					newPos += new Vector3((CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter * direction, CellGrid.WIDTH_OF_CELL * 0.5f * posRemovedFromCenter, 0);
					break;
				case 3:
					newPos += new Vector3(-(CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter * direction, (CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter, 0);
					break;
				case 4:
					newPos += new Vector3(-CellGrid.WIDTH_OF_CELL * posRemovedFromCenter * direction, 0, 0);
					break;
				case 5:
					newPos += new Vector3(-(CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter * direction, -(CellGrid.WIDTH_OF_CELL * 0.5f) * posRemovedFromCenter, 0);
					break;

			}
			// The offset point is snapped again to a real cell, which is then marked occupied, and
			// the unit is placed one unit above it.
			Cell foundCell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(newPos);
			BaseUnitStageObject unitObj = go.GetComponent<BaseUnitStageObject>();
			foundCell.SetOccupiedObject(unitObj);
			unitObj.Cell = foundCell;
			unitObj.transform.position = foundCell.transform.position + new Vector3(0, 1.0f, 0);

			if (SpecifiedLocations)
			{
				// With named spawns the unit faces the leader, comparing x positions; otherwise
				// the start side alone decides facing.
				unitObj.SetFacing(PartyManager.Instance.GetLeader().StageObject.transform.position.x > unitObj.transform.position.x);
			}
			else
			{
				unitObj.SetFacing(!CombatEngineTIO.Instance.StartCombatOnLeft);
			}


			if (unitObj is BaseEnemyStageObject)
			{
				// Enemy units get their BaseEnemy from EnemyId, and a "*" anywhere in the npc
				// string makes the enemy Elite.
				BaseEnemy enemy = Utility.AddEnemyToObject(unitObj, (unitObj as BaseEnemyStageObject).EnemyId, true);
				if (npc.Contains("*"))
				{
					enemy.Variant = EnemyVariantType.Elite;
				}
			} // if
			else
			{
				Utility.AddCharacterToObject(unitObj, npc);
			} // else
			return unitObj;
		} // if
		else
		{
			Debug.LogWarning("Tried making an npc but it didnt work | " + npc);
			return null;
		}
	} // AddNPC

	public void Update()
	{
		if (UpdateCamera && TioDungeons.Instance.CurrentTile)
		{
			_ = QuestAndDialogueLoader.Instance.WaitOnAnimToFinish;
		}
	} // Update

	public void SetMusicForBattle(FModEvents music)
	{
		mMusicForBattle = music;
		// The music name is matched case-insensitively, and every call overwrites IsBossEncounter,
		// so only the last choice counts.
		if (mMusicForBattle.ToString().ToLowerInvariant().Contains("boss"))
		{
			CombatEngineTIO.Instance.IsBossEncounter = true;
		}
		else
		{
			CombatEngineTIO.Instance.IsBossEncounter = false;
		}
	} // SetMusicForBattle

	public void SetPostBattleEvent(string eventName)
	{
		mPostBattleEventToRun = eventName;
	} // SetPostBattleEvent

	public void SetPostBattleLossEvent(string eventName)
	{
		mPostBattleLossEventToRun = eventName;
	} // SetPostBattleLossEvent

	public void StartEncounter(CachedQuest quest)
	{
		// DialogueClosed removes this handler itself, so each StartEncounter subscribes once per
		// dialogue.
		EventManager.Instance.OnScriptedSceneUiPanelClose += DialogueClosed;
		IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty(false, true);
		for (int i = 0; i < party.Count; i++)
		{
			// Zeroing Speed stops the party's walk animation while the scene plays.
			party[i].SetAnimFloat("Speed", 0);
		} // for

		StartCoroutine(TioDungeons.Instance.FindValidPositionsOnTile());


		// ReadyToShow sets UpdateCamera only after WaitOnAnimToFinish turns false.
		StartCoroutine(ReadyToShow());
	}

	IEnumerator _startCombat()
	{
		// Static flag raised for the whole setup; in the shown code it is lowered only in
		// DelayUntilCombatStart's specified-location branch.
		IsEventSettingUpCombat = true;
		// Polls each frame until the tile and its stage object exist, then every 0.05 s until the
		// cell grid reports it is set up.
		while (TioDungeons.Instance.CurrentTile == null ||
			TioDungeons.Instance.CurrentTile.gameObject == null)
		{
			yield return null;
		}
		while (TioDungeons.Instance.MapManager.CurrentTile.TileObject.stageObject == null)
		{
			yield return null;
		}
		if (CombatEngineTIO.Instance.CellGrid.IsSettingUpGrid)
		{
			while (!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
			{
				yield return new WaitForSeconds(0.05f);
			}
		}
		while (!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
		{
			yield return new WaitForSeconds(0.05f);
		}
		// Captured once so that ManuallyTriggerCombat and the player position override use the
		// same side.
		bool StartCombatLeft = CombatEngineTIO.Instance.StartCombatOnLeft;
		BattleEncounter encounter = new BattleEncounter();
		for (int i = 0; i < NPCs.Count; i++)
		{
			if (NPCs[i] != null)
			{
				if (!NPCIndexesNotInCombat.Contains(i))
				{
					// Each in-combat NPC must carry a BaseEnemyStageObject, whose EnemyId and
					// Variant are added to the encounter in NPC order.
					BaseEnemy baseEnemy = NPCs[i].GetComponent<BaseEnemyStageObject>().CharacterClass as BaseEnemy;
					encounter.AddEnemyId(NPCs[i].GetComponent<BaseEnemyStageObject>().EnemyId, baseEnemy.Variant);
				}
				else
				{
					Destroy(NPCs[i]);
				}
			}
		}
		TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter.Add(encounter);

		GameObject combatEncounter = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), new Vector3(), Quaternion.identity);
		combatEncounter.transform.parent = GameObject.Find("CombatEncounters").transform;
		CombatEncounter battle = combatEncounter.GetComponent<CombatEncounter>();
		if (mMusicForBattle != FModEvents.Count)
		{
			battle.SetMusic(mMusicForBattle);
		}
		battle.PostBattleEvent = this.mPostBattleEventToRun;
		battle.PostBattleLossEvent = this.mPostBattleLossEventToRun;
		battle.CustomEnemyPositions = true;
		// SetBattle takes the encounter by ref and may append enemies; each extra one gets its own
		// placeholder. With 2 enemies before and 3 after, one AddNPC call is made for index 2.
		int enemiesBefore = encounter.EnemyIds.Count;
		battle.SetBattle(ref encounter, false);
		for (int i = enemiesBefore; i < encounter.EnemyIds.Count; i++)
		{
			AddNPC(encounter.EnemyIds[i].ToString(), true, 0, 1);
		}
		// Placeholders release their cells so that the real combat units can occupy them.
		for (int i = 0; i < NPCs.Count; i++)
		{
			if (NPCs[i] != null)
			{
				NPCs[i].GetComponent<BaseUnitStageObject>().Cell.SetOccupiedObject(null);
			}
		}
		foreach (BaseEnemy e in battle.mEnemies)
		{
			e.SkipAwakeningSound = true;
		}
		battle.ManuallyTriggerCombat(StartCombatLeft, true, true, false);
		// The player spawn point sits two cell widths inward from the spawn point opposite the
		// enemies.
		if (StartCombatLeft)
		{
			CustomUnitGenerator.PlayerPosOverride = TioDungeons.Instance.CurrentTile.SpawnLocation.position + new Vector3(CellGrid.WIDTH_OF_CELL * 2, 0);
		}
		else
		{
			CustomUnitGenerator.PlayerPosOverride = TioDungeons.Instance.CurrentTile.SpawnLocationAlt.position - new Vector3(CellGrid.WIDTH_OF_CELL * 2, 0);
		}

		StartCoroutine(DelayUntilCombatStart(battle));
	} // _startCombat

	public static bool IsEventSettingUpCombat = false;

	protected void DialogueClosed()
	{
		try
		{
			// Does nothing while shutting down or loading; any exception is logged by its message
			// only.
			if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown && !SaveLoadManager.ARE_WE_LOADING)
			{
				UpdateCamera = false;
				EventManager.Instance.OnScriptedSceneUiPanelClose -= DialogueClosed;
				// Combat starts if at least one NPC is in combat; otherwise the placeholders are
				// destroyed and, unless dungeon visuals are animating, the grid is hidden and tile
				// view is restored.
				if (NPCs.Count != NPCIndexesNotInCombat.Count)
				{
					StartCoroutine(_startCombat());
				}
				else
				{
					DestroyNPCObjects();
					if (!TioDungeons.Instance.AnimatingInDungeonVisuals)
					{
						StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
						if (CombatEngineTIO.Instance != null &&
							CombatEngineTIO.Instance.CellGrid != null &&
							CombatEngineTIO.Instance.CellGrid.Cells != null)
						{
							CombatEngineTIO.Instance.CellGrid.IsCellGridSetup = false;
							foreach (Cell cell in CombatEngineTIO.Instance.CellGrid.Cells)
							{
								cell.gameObject.SetActive(false);
							}
						}
						if (TioDungeons.Instance != null &&
							TioDungeons.Instance.MapManager != null &&
							!TioDungeons.Instance.MapManager.ShowingMap)
						{
							TioDungeons.Instance.ShowTileView();
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}

	protected IEnumerator DelayUntilCombatStart(CombatEncounter encounter)
	{
		// Leaves the loop on either the Combat state or the deployment phase, then waits until the
		// grid and tile animations settle.
		while (StateManager.Instance.CurrentGameState != GameState.Combat)
		{
			if (CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateDeploymentPhase)
			{
				break;
			}
			yield return null;
		}
		while (CombatEngineTIO.Instance.CellGrid.IsSettingUpGrid || TioDungeons.Instance.MapManager.TilesAnimating)
		{
			yield return null;
		}
		// currentNpc advances only for non-null NPCs, pairing them in order with encounter enemy
		// indexes, which _startCombat filled in the same NPC order; the loop stops if the
		// encounter runs out of enemies.
		int currentNpc = 0;
		for (int i = 0; i < NPCs.Count; i++)
		{
			if (NPCs[i] != null)
			{
				Transform t = NPCs[i].GetComponent<BaseUnitStageObject>().transform;
				encounter.SetEnemyPosition(currentNpc, t.transform.position);
				BaseClass movedEnemy = encounter.GetEnemyByIndex(currentNpc);
				if (movedEnemy == null)
				{
					break;
				}
				movedEnemy.StageObject.Cell?.SetOccupiedObject(null);
				movedEnemy.StageObject.GetAnimator().Play("Idle");
				// Without named spawns only the position is copied and enemies later walk to their
				// cells; with named spawns the cell is assigned, occupied and the enter-cell event
				// fires.
				if (!SpecifiedLocations)
				{
					movedEnemy.StageObject.transform.position = NPCs[i].GetComponent<BaseUnitStageObject>().Cell.transform.position;
				}
				else
				{
					movedEnemy.StageObject.Cell = NPCs[i].GetComponent<BaseUnitStageObject>().Cell;
					movedEnemy.StageObject.transform.position = movedEnemy.StageObject.Cell.transform.position;
					movedEnemy.StageObject.Cell.SetOccupiedObject(movedEnemy.StageObject);
					EventManager.Instance.TriggerOnEnterCombatCellEvent(movedEnemy.StageObject.Cell, movedEnemy);
				}
				if (SpecifiedLocations)
				{
					movedEnemy.StageObject.SetFacing(PartyManager.Instance.GetLeader().StageObject.transform.position.x > movedEnemy.StageObject.transform.position.x);
				}
				else
				{
					movedEnemy.StageObject.SetFacing(!CombatEngineTIO.Instance.StartCombatOnLeft);
				}
				movedEnemy.StageObject.Initialize();
				currentNpc++;
			}
		}
		for (int i = 0; i < NPCs.Count; i++)
		{
			if (NPCs[i] != null)
			{
				// Moves the visual child far away so the placeholder vanishes at once, since
				// Unity's Destroy takes effect only at the end of the frame.
				NPCs[i].transform.GetChild(0).position = new Vector3(9999.0f, 9999.0f, 99999.0f);
			}
		}
		DestroyNPCObjects();
		while (TioDungeons.Instance.MapManager.TilesAnimating)
		{
			yield return null;
		}
		CombatEngineTIO.Instance.CellGrid.RecalculateTopAndBottomY();
		// Only the spawn-point path skips the walk and lowers IsEventSettingUpCombat here.
		if (!SpecifiedLocations)
		{
			encounter.MakeEnemiesWalkToTheirCells();
		}
		else
		{
			IsEventSettingUpCombat = false;
		}
	} // DelayUntilCombatStart

	/// <summary>
	/// Besides the placeholders, this also destroys the object of NpcEventManager's current event,
	/// if one exists.
	/// </summary>
	private void DestroyNPCObjects()
	{
		for (int i = 0; i < NPCs.Count; i++)
		{
			if (NPCs[i] != null)
			{
				Destroy(NPCs[i]);
			}
		}
		if (NpcEventManager.Instance != null &&
			NpcEventManager.Instance.CurrentEvent != null &&
			NpcEventManager.Instance.CurrentEvent.gameObject != null)
		{
			Destroy(NpcEventManager.Instance.CurrentEvent.gameObject);
		}
	}

	private IEnumerator ReadyToShow()
	{
		while (QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
		{
			yield return null;
		}

		UpdateCamera = true;
	}
} // class BasicEvent
