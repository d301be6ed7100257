/*
 * Runs a boss encounter in stages. StartEncounter spawns the boss characters, shows the quest's
 * boss dialogue, and starts a coroutine that builds the cell grid and lets a subclass place the
 * NPCs on cells. When the scripted dialogue panel closes, DialogueClosed builds a battle from the
 * NPCs and triggers combat. DelayUntilCombatStart then waits for the Combat state, moves each
 * combat enemy onto its NPC's position and cell, and hides the NPCs. NPCs and NpcCells are
 * parallel lists, so entry i of each must describe the same character.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossEncounter : MonoBehaviour
{
    /// <summary>
    /// One NPC is spawned per prefab, and this array order becomes the enemy index used once combat
    /// starts.
    /// </summary>
    public GameObject[] Characters;

    protected List<GameObject> NPCs = new List<GameObject>();
    /// <summary>
    /// SetNpcPositions fills this list with one cell per NPC, in NPC order, and
    /// DelayUntilCombatStart reads it by the same index.
    /// </summary>
    protected List<Cell> NpcCells = new List<Cell>();
    /// <summary>
    /// Used only when the quest's BossEvent is empty; an empty value here means no dialogue is
    /// shown.
    /// </summary>
    public string ScriptedEventToRun = "";

    public void StartEncounter(CachedQuest quest)
    {
        // Holds back the tile transition until FindValidPositionsOnTile has placed the NPCs and
        // sets this back to true.
        TioDungeons.Instance.READY_TO_TRANSITION_IN = false;

        for (int i = 0; i < Characters.Length; i++)
        {
            var go = Instantiate(Characters[i], new Vector3(0, 0, 0), Quaternion.identity);
            go.transform.SetParent(transform, false);
            NPCs.Add(go);
        }

        ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.AddRange(NPCs);

        if (quest.Quest.BossEvent != "")
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(quest.Quest.BossEvent);
        }
        else if (ScriptedEventToRun != "")
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(ScriptedEventToRun);
        }

        // The handler unsubscribes itself once it runs, so one dialogue close sets up combat only
        // once.
        EventManager.Instance.OnScriptedSceneUiPanelClose += DialogueClosed;

        StartCoroutine(FindValidPositionsOnTile());
    }

    protected void DialogueClosed()
    {
        // During shutdown the handler does nothing and stays subscribed.
        if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
            EventManager.Instance.OnScriptedSceneUiPanelClose -= DialogueClosed;

            BattleEncounter bossBattle = new BattleEncounter();

            //Add our boss characters
            for (int i = 0; i < NPCs.Count; i++)
            {
                // Each character prefab needs both BaseEnemyStageObject and BaseUnitStageObject
                // components, or GetComponent returns null here.
                var npcId = NPCs[i].GetComponent<BaseEnemyStageObject>().EnemyId;

                // Enemies are added in NPC order, so enemy i in the encounter matches NPCs[i] in
                // DelayUntilCombatStart.
                bossBattle.AddEnemyId(npcId, EnemyVariantType.Normal);

                var enemy = Utility.AddEnemyToObject(null, npcId, true);

                enemy.SetStageObject(NPCs[i].GetComponent<BaseUnitStageObject>());
            }
            TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter.Add(bossBattle);

            var combatGo = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), new Vector3(0, 0, 0), Quaternion.identity);
            combatGo.transform.parent = GameObject.Find("CombatEncounters").transform;

            CombatEncounter encounter = combatGo.GetComponent<CombatEncounter>();
            encounter.CustomEnemyPositions = true;
            encounter.SetBattle(ref bossBattle, true);
            encounter.ManuallyTriggerCombat(true);

            // Places the player three cells in from the left edge, 45 units below the grid's
            // vertical middle. For example, FarLeftX 0, cell width 100, BottomY 0 and TopY 600
            // give (300, 255, 0).
            CustomUnitGenerator.PlayerPosOverride = new Vector3(CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3, CellGrid.BottomY + (CellGrid.TopY - CellGrid.BottomY) * 0.5f - 45f, 0);

            StartCoroutine(DelayUntilCombatStart(encounter));
        }
    }

    protected System.Collections.IEnumerator DelayUntilCombatStart(CombatEncounter encounter)
    {
        // Polls once per frame, because the combat enemies can be moved only after the game state
        // reaches Combat.
        while (StateManager.Instance.CurrentGameState != GameState.Combat)
        {
            yield return null;
        }

        //Move our enemies to the right cell
        for (int i = 0; i < NPCs.Count; i++)
        {
            var npc = NPCs[i].transform;
            // Moves combat enemy i onto the spot where NPC i was standing.
            encounter.SetEnemyPosition(i, npc.transform.position);

            BaseClass combatEnemy = encounter.GetEnemyByIndex(i);

            // Reuses the cell that SetNpcPositions chose for this NPC, so the cell and the enemy
            // point at each other.
            NpcCells[i].SetOccupiedObject(combatEnemy.StageObject);
            combatEnemy.StageObject.Cell = NpcCells[i];


            combatEnemy.StageObject.Initialize();
            EventManager.Instance.TriggerOnEnterCombatCellEvent(NpcCells[i], combatEnemy);

            // Copies the facing from the NPC's own stage object, so the combat enemy looks the
            // same way the NPC did.
            combatEnemy.StageObject.SetFacing(npc.GetComponent<BaseClass>().StageObject.IsFacingRight);

        }


        // The NPC objects are only deactivated; they stay in NPCs and remain children of this
        // object.
        DestroyNPCObjects();
    }

    private void DestroyNPCObjects()
    {
        for (int i = 0; i < NPCs.Count; i++)
        {
            NPCs[i].gameObject.SetActive(false);
        }
    }

    private System.Collections.IEnumerator FindValidPositionsOnTile()
    {
        // The grid must be positioned and initialized before SetNpcPositions can ask it for the
        // closest cells.
        CombatEngineTIO.Instance.PositionCellGrid();

        yield return CombatEngineTIO.Instance.CellGrid.Initialize();

        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(true);

        // Yields the grid's setup check each pass until IsCellGridSetup reports true.
        while (!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
        {
            yield return CombatEngineTIO.Instance.CellGrid.CheckIfGridSetup();
        }

        CombatEngineTIO.Instance.CellGrid.PostInit(false);

        SetNpcPositions();

        // The grid is hidden again once the NPCs are placed, and the tile is then free to
        // transition in.
        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(false);

        TioDungeons.Instance.READY_TO_TRANSITION_IN = true;
    }

    /// <summary>
    /// Hook for subclasses; the base version places nothing. An override must add one cell to
    /// NpcCells per NPC, in NPC order.
    /// </summary>
    protected virtual void SetNpcPositions()
    {
     
    }

}
