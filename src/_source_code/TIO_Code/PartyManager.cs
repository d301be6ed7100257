/*
 * Keeps the adventuring party, its inventory, the loot gained on the current mission and a 3x3
 * combat-position grid in one singleton that survives scene loads. Items enter through
 * AddItemToInventory, which stacks them by uniqueID, and leave through RemoveItemFromInventory,
 * which updates both the inventory and loot lists. Party queries go through GetCurrentAliveParty,
 * which switches to the combat engine's active list while combat runs in a dungeon. At dungeon
 * end, PrepareForEndOfDungeon applies fatigue, loyalty and relationship changes, and OnExitDungeon
 * moves non-consumables to the guild inventory. SaveData and LoadData write and read grid, quest
 * name, party ids, flags, loot and inventory in one fixed order, and PostCharacterLoadCheck then
 * puts equipped instances back into the lists.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TIO;
using TIO.Quests;
using Newtonsoft.Json;


public class PartyManager : MonoBehaviour
{
    #region singleton stuff

    /// <summary>
    /// Set only by the lazy lookup in Instance; nothing here assigns it in Awake.
    /// </summary>
    private static PartyManager _instance;

    /// <summary>
    /// Finds the scene's PartyManager on first access and caches it; if none exists yet, this
    /// returns null and the search runs again on the next access.
    /// </summary>
    public static PartyManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(PartyManager)) as PartyManager;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Reports only whether Instance has already found an object, without searching the scene
    /// itself.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }

    #endregion

    public string DynamicTravelDestNodeId = "";

    private CombatEngineTIO mCombatEngineRef;

    private MessageDisplayedInScene MessageUiObject;

    /// <summary>
    /// Items picked up during the current mission; each is also in mInventoryItems, because
    /// AddItemToInventory adds it to both lists when it is marked as new loot.
    /// </summary>
    private List<Item> mLootFromMission = new List<Item>();
    private List<Item> mInventoryItems = new List<Item>();
    public List<BrokenGear> BrokenItems = new List<BrokenGear>();

    /// <summary>
    /// Grid indexed as [column, row], holding the UNIQUE_ID string of the character standing there;
    /// an empty string marks a free cell.
    /// </summary>
    string[,] mCombatPositions = new string[3, 3] { { "", "", "" }, { "", "", "" }, { "", "", "" } };

    /// <summary>
    /// Upper bound on party size, checked in AddPartyMember; it is also the number of desired
    /// combat positions tried for a new member.
    /// </summary>
    public static int MAX_PARTY_MEMBERS = 4;

    /// <summary>
    /// Index of the column in the two-element array that GetCombatPos returns; COMBAT_ROW is the
    /// index of the row.
    /// </summary>
    public static int COMBAT_COL = 0;
    public static int COMBAT_ROW = 1;

    public int CurrentSynergyLevel = 0;
    public bool ForceExitAfterCombat;

    public bool TurnInQuestOnExit = false;

    bool mCanWeRest;
    int mCurrentActiveCharacter = 0;


    /// <summary>
    /// Loot ids queued through AddToNextEncounterLoot for whoever builds the next combat's rewards.
    /// </summary>
    public List<string> LootForNextCombatEncounter = new List<string>();
    public List<SynergyBonusObject> CurrentlyActiveSynergyBonuses = new List<SynergyBonusObject>();

    #region Getters for Privates

    /// <summary>
    /// Pairs a piece of gear with the character it belongs to.
    /// </summary>
    public class BrokenGear
    {
        public Equipment Gear;
        public BaseClass BC;

    }

    public IList<Item> InventoryItems
    {
        // Read-only wrapper over the live list, so callers see later changes but must use the Add
        // and Remove methods to change it.
        get { return mInventoryItems.AsReadOnly(); }
    }

    /// <summary>
    /// Returns a copy of the inventory minus any equipment that a current party member has in the
    /// matching slot, matched by generatedUniqueId.
    /// </summary>
    public IList<Item> InventoryItemsNotEquipped
    {
        get {
            List<Item> listToReturn = new List<Item>(mInventoryItems);
            listToReturn.RemoveAll(r => r is Equipment && GetWhoItemIsCurrentlyEquippedWith(r as Equipment) != null );
            return listToReturn;
        }
    }

    /// <summary>
    /// Replaces every consumable in the mission loot with a fresh copy of the resource named by
    /// ConvertsToResourceAtEndOfDungeon, or just drops it when that id is empty. Conversions are
    /// collected first and added only after the loop, so the new items do not land in the list
    /// being scanned.
    /// </summary>
    public void DoConsumableToResourceConversionIfPossible()
    {

        List<Item> loots = new List<Item>();
        for (int i = 0; i < mLootFromMission.Count; i++)
        {
            if(mLootFromMission[i] is ConsumableEquipment)
            {
                string conversionId = (mLootFromMission[i] as ConsumableEquipment).ConvertsToResourceAtEndOfDungeon;
                if(conversionId != "")
                {
                    loots.Add(DynamicDataManager.Instance.LootManager.GetCopyOfItem(conversionId));
                }
                // Removing the whole stack deletes the entry from both the inventory and the loot
                // list, which shifts later elements down; the decrement re-checks the same index.
                RemoveItemFromInventory(mLootFromMission[i], true);
                i--;


            }
        }

        for (int i = 0; i < loots.Count; i++)
        {
            // Added as new loot, so converted resources appear in LootFromMission and go to the
            // guild with the rest of the inventory.
            AddItemToInventory(loots[i], true);
        }
    }

    public IList<Item> LootFromMission
    {
        get
        {
            // Works on a copy, so hiding consumables here leaves the stored loot list intact for
            // the end-of-dungeon conversion.
            List<Item> listToReturn = new List<Item>(mLootFromMission);

            listToReturn.RemoveAll(r => r is ConsumableEquipment);
            return listToReturn;
        }
    }

    /// <summary>
    /// Looks only at the slot matching the item's type on each member and compares
    /// generatedUniqueId, so two copies with the same uniqueID are told apart. Returns null when
    /// nobody in the current party wears it.
    /// </summary>
    public BaseClass GetWhoItemIsCurrentlyEquippedWith(Equipment item)
    {
        foreach (var _char in mCurrentParty)
        {
            Item eq = _char.GetEquippedItem(item.itemType);

            if (eq != null)
            {
                if(eq.generatedUniqueId == item.generatedUniqueId)
                {
                    return _char;
                }
            }
        }

        return null; 
    }

    public string EventToPlayOnLoad { get; set; }
    #endregion


    void Awake()
    {
        // Keeps the party and inventory alive across scene changes between the guild and dungeons.
        DontDestroyOnLoad(this);
        EventToPlayOnLoad = "";
    }

    /// <summary>
    /// The stack count is always decremented, and the entry leaves both lists when the count
    /// reaches zero or the caller asks for the whole stack. For example, a stack of 3 becomes 2 and
    /// stays; a stack of 1 becomes 0 and is removed.
    /// </summary>
    public void RemoveItemFromInventory(Item item, bool removeEntireStack = false)
    {
        if (item != null)
        {
            if (--item.itenCount <= 0 || removeEntireStack)
            {
                mInventoryItems.Remove(item);
                mLootFromMission.Remove(item);
            }
        }
    }

    /// <summary>
    /// Matches the template uniqueID rather than generatedUniqueId, so with several stacks of one
    /// item the first one in list order is returned.
    /// </summary>
    public Item GetItemFromInventory(string itemId)
    {
        for (int i = 0; i < mInventoryItems.Count; i++)
        {
            if(mInventoryItems[i].uniqueID == itemId)
            {
                return mInventoryItems[i];
            }
        }

        return null;
    }

    public void ClearInventory()
    {
        Debug.Log("ClearInventory() called");
        // Only the inventory is cleared; the mission loot list keeps its references.
        mInventoryItems.Clear();
    }

    /// <summary>
    /// Backing field for CurrentDungeonDifficulty; -1 means not yet resolved.
    /// </summary>
    int dungeonDifficulty = -1;

    /// <summary>
    /// An item that List.Contains already finds is ignored. For stackable items, the first existing
    /// entry with the same uniqueID and room below maxStack gains one count, and the passed object
    /// itself is discarded. Only when no stack has room is it appended as a new entry. For example,
    /// with maxStack 3 and an existing stack at 2, that stack becomes 3, and the next copy is added
    /// as a separate entry.
    /// </summary>
    public void AddItemToInventory(Item item, bool isNewLoot = false)
    {
        if (item != null && !mInventoryItems.Contains(item))
        {
            if (item.maxStack > 1)
            {
                List<Item> same = mInventoryItems.FindAll(i => i.uniqueID == item.uniqueID);
                bool added = false;
                for (int i = 0; i < same.Count; i++)
                {
                    if (same[i].itenCount < item.maxStack)
                    {               
                        // When the item merges into an existing stack, the loot list is left
                        // unchanged, even for new loot.
                        added = true;
                        same[i].itenCount++;
                        break;
   
                    }
                }
                if (!added)
                {
                    mInventoryItems.Add(item);
                    if (isNewLoot)
                    {
                        // New loot is tracked separately so end-of-mission steps can tell what was
                        // found on this run.
                        mLootFromMission.Add(item);
                    }
                }
            }
            else
            {
                mInventoryItems.Add(item);
                if (isNewLoot)
                {
                    mLootFromMission.Add(item);

                }
            }
        }
    }

    public void AddToNextEncounterLoot(string lootUniqueId)
    {
        LootForNextCombatEncounter.Add(lootUniqueId);
    }

    /// <summary>
    /// Every inventory item is also removed, stack and all, from the guild inventory before the
    /// party inventory is emptied.
    /// </summary>
    public void OnPartyWipe()
    {
        // remove loot from mission before wiping away inventory
        mLootFromMission = new List<Item>();
        for (int i = 0; i < mInventoryItems.Count; i++)
        {
            GuildManager.Instance.RemoveItemFromGuildInventory(mInventoryItems[i], true);
        }
        ClearInventory();       
    }

    /// <summary>
    /// With the switch as shown, toUse stays null for every key type, so the result is
    /// ShortGuid.Empty.
    /// </summary>
    public ShortGuid FindKeyItemId(ItemKeyLockType key)
    {
        Item toUse = null;

        switch (key)
        {
            case ItemKeyLockType.BASIC_LOCK:
                //NOTE Default door lock should be a basic lock
                break;

        }

        if(toUse != null)
        {
            if (mInventoryItems.Find(a => a.uniqueID == toUse.uniqueID) != null)
            {
                return (ShortGuid)toUse.uniqueID;
            }
        }
        return ShortGuid.Empty;
    }

    /// <summary>
    /// Builds two parallel lists sorted by ascending grid distance to the enemy, using an insertion
    /// sort that scans from the back for the last entry with a smaller distance. A tie goes in
    /// front of the existing equal entries: with ranges [1, 3], a new 3 is inserted at index 1,
    /// giving [1, 3new, 3].
    /// </summary>
    public void GetPartySortedByRangeFromEnemy(BaseEnemy enemy, out List<BaseClass> characters, out List<int> range)
    {
        characters = new List<BaseClass>();
        range = new List<int>();

        foreach (var character in Instance.GetCurrentAliveParty())
        {
            // Find a place to insert
            int index = 0;
            int distance = character.StageObject.Cell.GetDistance(enemy.StageObject.Cell);

            for (int i = characters.Count - 1; i >= 0; i--)
            {
                if (distance > range[i])
                {
                    index = i + 1;
                    break;
                }
            }

            characters.Insert(index, character);
            range.Insert(index, distance);
        }
    }

    /// <summary>
    /// Searches the characters involved in the current scripted scene, skipping the one at
    /// excludingIndex. The first character having any of the comma-separated traits wins: it shows
    /// a reaction, and its index in that list and its first name are written to Yarn variables for
    /// the dialogue. Traits are tried in the listed order for each character.
    /// </summary>
    public bool ParseTraitsAndFindCharacter(string traitsText, int excludingIndex = -1)
    {
        List<BaseClass> charsToCheck = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved;

        string[] traits = traitsText.Trim().Split(',');

        List<CharacterTrait> charTraits = new List<CharacterTrait>();

        foreach (string trait in traits)
        {
            charTraits.Add(Utility.GetEnumFromString<CharacterTrait>(trait));
        }

        int count = 0;
        foreach (var bc in charsToCheck)
        {
            if (count != excludingIndex)
            {
                CharacterTrait traitFound = CharacterTrait.NONE;
                foreach (var ct in charTraits)
                {
                    if (bc.GetPersonalityTraits().Contains(ct))
                    {
                        traitFound = ct;
                        break;
                    }
                }

                if (traitFound != CharacterTrait.NONE)
                {
                    CombatEngineTIO.Instance.GetPlayerStatsUI(bc).ShowReaction(DialogueReactionType.DisplayOnly, new List<CharacterTrait>() { traitFound });
                    QuestAndDialogueLoader.Instance.SetVariable("$CharacterWithTrait", new Yarn.Value(count));
                    QuestAndDialogueLoader.Instance.SetVariable("$CharacterWithTraitName", new Yarn.Value(bc.CharacterInfo.FirstName));

                    return true;
                }
            }
            count++;
        }
        return false;
    }

    /// <summary>
    /// For each listed trait in order, picks the first alive party member not already chosen who
    /// has that trait; "any" matches anyone. The nth pick sets $Person{n} to that member's index in
    /// GetCurrentAliveParty and $Person{n}Name to their first name. For example, "Brave,any" sets
    /// $Person0 for a brave member and $Person1 for any other member. Returns true only if every
    /// trait got a distinct member.
    /// </summary>
    public bool ParseTraitsAndFindMultipleCharacters(string traitsText)
    {
        List<BaseClass> charsToCheck = new List<BaseClass>();

        string[] traits = traitsText.Trim().Split(',');

        List<CharacterTrait> charTraits = new List<CharacterTrait>();

        foreach (string trait in traits)
        {
            if(trait.ToLowerInvariant() == "any")
            {
                charTraits.Add(CharacterTrait.NONE);
            } else
            {
                charTraits.Add(Utility.GetEnumFromString<CharacterTrait>(trait));
            }
        }
        foreach (var ct in charTraits)
        {
            int counter = 0;
            foreach (var bc in Instance.GetCurrentAliveParty())
            {
                if (!charsToCheck.Contains(bc))
                {
                    if (bc.GetPersonalityTraits().Contains(ct) || ct == CharacterTrait.NONE)
                    {
                        CombatEngineTIO.Instance.GetPlayerStatsUI(bc).ShowReaction(DialogueReactionType.DisplayOnly, new List<CharacterTrait>() { ct });
                        QuestAndDialogueLoader.Instance.SetVariable("$Person" + charsToCheck.Count, new Yarn.Value(counter));
                        QuestAndDialogueLoader.Instance.SetVariable("$Person" + charsToCheck.Count + "Name", new Yarn.Value(bc.CharacterInfo.FirstName));
                        charsToCheck.Add(bc);
                        break;
                    }
                }
                // Counts every alive member, chosen or not, so the stored index refers to the
                // position in the alive-party list.
                counter++;
            }

            
        }
        if(charsToCheck.Count >= charTraits.Count)
        {
            return true; //we got everyone we need!
        }
        return false;
    }

    public List<BaseClass> GetAdjacentAllies(BaseClass bc)
    {
        List<BaseClass> adjacentChars = new List<BaseClass>();

        // Only neighbours holding a unit whose class is a good guy count, so enemies and empty
        // cells are skipped.
        List<Cell> charNeighbours = bc.StageObject.Cell.GetValidCellNeighbours();
        foreach (var cell in charNeighbours)
        {
            if(cell.Unit != null && cell.Unit.CharacterClass.IsGoodGuy)
            {
                adjacentChars.Add(cell.Unit.CharacterClass);
            }
        }
        return adjacentChars;
    }

    /// <summary>
    /// First alive member in party order; StartDungeon moves the "mainChar0" character to the end
    /// of this order.
    /// </summary>
    public BaseClass GetLeader()
    {
        for (int i = 0; i < mCurrentParty.Count; i++)
        {
            if (mCurrentParty[i].IsAlive)
            {
                return mCurrentParty[i];
            }
        }

        return null;
    }

    public BaseClass GetCurrentlyActiveCharacter()
    {
        // Assumes the index is inside the party list; it is not re-clamped when the party shrinks.
        return mCurrentParty[mCurrentActiveCharacter];
    }

    public void SetCurrentActiveCharacterToLeader()
    {
        mCurrentActiveCharacter = 0;
    }

    /// <summary>
    /// Moves by the given step and wraps to the other end when it runs past either end. With 4
    /// members, index 3 plus 1 becomes 0, and index 0 minus 1 becomes 3. A larger step wraps to the
    /// end rather than by modulo.
    /// </summary>
    public void NextCurrentActiveCharacter(int direction)
    {
        mCurrentActiveCharacter += direction;

        // wrap around both ways
        if (mCurrentActiveCharacter < 0)
        {
            mCurrentActiveCharacter = mCurrentParty.Count - 1;
        }
        else if (mCurrentActiveCharacter > mCurrentParty.Count - 1)
        {
            mCurrentActiveCharacter = 0;
        }
    }

    /// <summary>
    /// Replaces the party order with a copy of the given list and disables collision on each
    /// member's stage object.
    /// </summary>
    public void SetOrder(List<BaseClass> characters)
    {
        mCurrentParty = new List<BaseClass>();
        foreach (var bc in characters)
        {
            mCurrentParty.Add(bc);
            if (bc.StageObject != null)
            {
                bc.StageObject.ToggleLight(mCurrentParty.Count == 0);
                bc.StageObject.DisableCollision();
            }
        }
    }

    /// <summary>
    /// Only CLEAR_COMBAT quests with at least one living member qualify. The scan returns early
    /// while any occupied tile still has an enabled final battle encounter or an unvisited tile
    /// carrying one of the quest's dungeon events. Otherwise the objective is marked complete and
    /// the dungeon-complete trigger runs. Then either the quest's goal-met event is shown or the
    /// primary objective is completed directly.
    /// </summary>
    public void CheckForQuestCompletion()
    {
        CachedQuest cachedQuest = GuildManager.Instance.GetActiveQuestByNodeName(CurrentlActiveQuestBeingRun);
        if (cachedQuest != null && cachedQuest.Quest.QuestGoal == QuestGoal.CLEAR_COMBAT && GetCurrentAliveParty().Count > 0)
        {
            foreach (TileObject tile in TioDungeons.Instance.GetOccupiedTiles())
            {
                // a fight is still waiting for us
                if (tile.battleEncounter.Count > 0 && tile.battleEncounter[tile.battleEncounter.Count - 1].battleEnabled)
                {
                    return;
                }

                // a quest event the party hasn't visited yet
                if (tile.scriptedEventName != null && cachedQuest.Quest.DungeonEvents.Contains(tile.scriptedEventName) && !tile.hasPartyVisitedHere)
                {
                    return;
                }
            }

            cachedQuest.MarkObjectiveComplete();
            QuestAndDialogueLoader.Instance.TriggerDungeonComplete();

            if (cachedQuest.Quest.GoalMetEvent != "")
            {
                ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(cachedQuest.Quest.GoalMetEvent);
            }
            else
            {
                QuestAndDialogueLoader.Instance.SetPrimaryQuestObjectiveComplete();
            }
        }
    }

    /// <summary>
    /// An occupied cell is reported as an error, but the assignment still happens and overwrites
    /// the other character's id.
    /// </summary>
    public void SetCombatPosition(BaseClass character, CombatPositionCol col, CombatPositionRow row)
    {
        // check we aren't trying to set a char to the same position as another
        if (mCombatPositions[(int)col, (int)row] != "")
        {
            Debug.LogError("Trying to set the combat pos of a character to the same as another, this shouldn't be able to happen");
        }
        mCombatPositions[(int)col, (int)row] = character.UNIQUE_ID.Value;
    }
        
    /// <summary>
    /// Adds up the counts of every campsite stack; for example, stacks of 3 and 1 give 4 camps.
    /// </summary>
    public int GetNumTimesWeCanCamp()
    {
        var campList = mInventoryItems.FindAll(d => d.uniqueID == "tio_campsite");
        if (campList.Count == 0)  return 0;

        return campList.Sum(d => d.itenCount);
    }

    /// <summary>
    /// Returns [column, row] for the id, or column 2 and row 1 when the id is not on the grid.
    /// </summary>
    public int[] GetCombatPos(ShortGuid guid)
    {
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                if (mCombatPositions[c, r] == guid.Value)
                    return new int[2] { c, r };
            }
        }
        return new int[2] { 2, 1 };
    }

    public bool IsCombatPosTaken(CombatPositionCol c, CombatPositionRow r)
    {
        return mCombatPositions[(int)c, (int)r] != "";
    }


    /// <summary>
    /// getAll bypasses the in-combat list, so living members outside the current fight and living
    /// temp members also receive the XP.
    /// </summary>
    public void AddXp(int xp)
    {
        foreach (var character in GetCurrentAliveParty(getAll: true))
        {
            character.AddXp(xp, true);
        }
    }


    /// <summary>
    /// Resolved once and cached until set again. Order of preference: the running cached quest's
    /// difficulty, the active scene's associated quest, the scene event's RequiredMinDifficulty
    /// when not -1, and otherwise the computed cached-quest difficulty plus one, capped at 5. With
    /// no quest and no active scene it stays -1, so the lookup repeats on the next read.
    /// </summary>
    public int CurrentDungeonDifficulty
    {
        get
        {
            if (dungeonDifficulty == -1)
            {
                if (CurrentCachedQuest != null)
                {
                    dungeonDifficulty = Instance.CurrentCachedQuest.Difficulty;
                }
                else
                {
                    ScriptedSceneUiPanel activeScene = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel();
                    if(activeScene != null)
                    {
                        if(activeScene.AssociatedQuest != null)
                        {
                            dungeonDifficulty = activeScene.AssociatedQuest.Difficulty;
                        } else
                        {
                            if(activeScene.ScriptedEventObject.RequiredMinDifficulty != -1)
                            {
                                dungeonDifficulty = activeScene.ScriptedEventObject.RequiredMinDifficulty;
                            } else
                            {
                                dungeonDifficulty = Mathf.Min(5, Quest.CalculateCachedQuestDifficulty() + 1);
                            }
                        }
                    }
                }
            }
                
            return dungeonDifficulty;
        }
        set
        {
            dungeonDifficulty = value;
        }
    }

    /// <summary>
    /// Scales perception to a percentage-style chance, so a perception of 12 gives 60.
    /// </summary>
    public float GetPartyPerceptionChanceToDetect()
    {
        return GetPartyPerception() * 5f;
    }

    /// <summary>
    /// Each living member's PER is reduced by the amounts of their AmbushedChance injury effects,
    /// and the highest result is returned. Because the maximum starts at 0, the result is never
    /// negative. For example, PER values 8 and 10 with a 3-point injury on the second give max(8,
    /// 7) = 8.
    /// </summary>
    public float GetPartyPerception()
    {
        float totalPercep = 0;
        float divisor = 0;
        float highestPercep = 0;
        foreach (BaseClass character in GetCurrentAliveParty())
        {
            divisor += 1;
            float thisCharPer = character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.PER);

            var injuryList = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.AmbushedChance }, character);
            foreach (var effect in injuryList)
            {
                thisCharPer -= effect.InjuryEffect.Amount;
            }
            totalPercep += thisCharPer;

            if (thisCharPer > highestPercep) highestPercep = thisCharPer;
        }
        return highestPercep;
    }

    /// <summary>
    /// True when Yarn is not running any node, meaning no dialogue or scene is blocking progress.
    /// </summary>
    public bool AreWeClearToContinue { get { return QuestAndDialogueLoader.Instance.currentYarnNodeType == YarnNodeType.NONE; } }


    #region Character Stats Setters/Getters ---------------------------------------

    public void SetCanWeRest(bool canWeRest)
    {
        Debug.Log("SetCanWeRest = " + canWeRest);
        mCanWeRest = canWeRest;
    }
    #endregion

    public BaseClass GetPlayerById(ShortGuid id)
    {
        // Searches only the main party, not temp members.
        return mCurrentParty.Find(c => c.UNIQUE_ID == id);
    }

    public BaseClass GetClassByStageObject(GameObject obj)
    {
        if (obj == null)
        {
            Debug.LogWarning("We tried to get a class based on a NULL stage object");
            return null;
        }

        // Temp members are included here, so their stage objects resolve as well.
        foreach (BaseClass bc in mCurrentParty.Concat(mTempPartyMembers))
        {
            if (bc.StageObject != null && bc.StageObject.GetStageObject() == obj)
            {
                return bc;
            }
        }



        return null;
    }

    string mCurrentlyActiveQuestBeingRun = "";

    public string CurrentlActiveQuestBeingRun { get { return mCurrentlyActiveQuestBeingRun; } }

    /// <summary>
    /// Looked up from the guild on every access; null when no active quest matches the running node
    /// name.
    /// </summary>
    public CachedQuest CurrentCachedQuest { get { return GuildManager.Instance.GetActiveQuestByNodeName(CurrentlActiveQuestBeingRun); } }

    /// <summary>
    /// False only if some objective with id "primary" is not SUCCESS. No quest, or no primary
    /// objective, counts as complete.
    /// </summary>
    public bool IsPrimaryObjectiveComplete {
        get
        {
            if(CurrentCachedQuest != null)
            {
                foreach (var obj in CurrentCachedQuest.Objectives)
                {
                    if(obj.UniqueId == "primary")
                    {
                        if(obj.Status != QuestObjectiveStatus.SUCCESS)
                        {
                            return false;
                        }
                    }
                }
            }
  
            return true;
        } 
    }

    /// <summary>
    /// Resets per-run state for a new quest or scripted event. Passing two empty strings means
    /// nothing is running, so the party is cleared and its stage objects are destroyed instead of
    /// bounties being initialised.
    /// </summary>
    public void SetCurretlyActiveQuestWeOnPlaying(string name, string scriptToPlayOnLoad)
    {
        TurnInQuestOnExit = false;
        mCurrentlyActiveQuestBeingRun = name;
        EventToPlayOnLoad = scriptToPlayOnLoad;

        // Copies the quest engine's current quest into the dialogue loader so both refer to the
        // same quest during the run.
        QuestAndDialogueLoader.Instance.CurrentQuestCached = QuestEngine.Instance.CurrentlyActiveQuest;

        if (name != "" || scriptToPlayOnLoad != "")
        {
            InitCurrentDungeonBounties();
        }
        else
        {
            ClearCurrentParty();
        }
        ActiveShrineEffects = new List<ShrineEffect>();
    }


    List<CachedBounty> mCurrentDungeonBounties = new List<CachedBounty>();
    public void InitCurrentDungeonBounties()
    {
        var bounties = GuildManager.Instance.ActiveBounties;
        mCurrentDungeonBounties = new List<CachedBounty>();
        if (QuestEngine.Instance.CurrentlyActiveQuest != null)
        {
            for (int i = 0; i < bounties.Count; i++)
            {
            }
        }
    }

    
    #region Movement works for animation - doesnt do anything else


    /// <summary>
    /// Zeroes the "Speed" animation parameter so walking animations stop; positions are not
    /// touched.
    /// </summary>
    public void StopAllPlayerMovements()
    {
        // getAll bypasses the in-combat list, so living members outside the fight also stop
        // animating.
        IList<BaseClass> players = Instance.GetCurrentAliveParty(true);
        //  Reset animation speed
        for (int i = 0; i < players.Count; i++)
        {
            players[i].SetAnimFloat("Speed", 0);
        }
    }

    #endregion
    /// <summary>
    /// Every other party member adjusts their relationship toward the given character; the
    /// character's own record is not changed.
    /// </summary>
    public void AlterRelationshipForEntireParty(BaseClass character, RelationshipAlteringEvent relationshipAlteringEvent)
    {
        for (int i = 0; i < mCurrentParty.Count; i++)
        {
            if (character != mCurrentParty[i])
                mCurrentParty[i].AlterRelationship(character.UNIQUE_ID, relationshipAlteringEvent);
        }
    }

    /// <summary>
    /// DestroyStageObject runs first, and the GameObject is destroyed directly if a stage object
    /// reference still remains afterwards.
    /// </summary>
    public void ClearCurrentParty()
    {
        for (int i = 0; i < mCurrentParty.Count; i++)
        {
            mCurrentParty[i].DestroyStageObject();

            if (mCurrentParty[i].StageObject != null)
            {
                Destroy(mCurrentParty[i].StageObject.gameObject);
            }
        }
        mCurrentParty.Clear();
        mCurrentParty = new List<BaseClass>();
    }

    #region Level Up Stuff Maybe move

    public void StartDungeon()
    {
        foreach (var c in GetCurrentAliveParty())
        {
           // Called once per living member, so each pair of members in the main party gets the
           // entering-dungeon event in both directions.
           AlterRelationshipForEntireParty(c, RelationshipAlteringEvent.ENTERING_DUNGEON_TOGETHER);
        }
        // Mission loot starts empty for each dungeon; stale loot would otherwise count toward this
        // run.
        mLootFromMission = new List<Item>();

        //always move mainChar0 to last
        var mc0 = GuildManager.Instance.GetSpecialCharacter("mainChar0");
        // Moving this character to the end makes GetLeader and default turn order prefer the other
        // members first.
        if (mCurrentParty.Contains(mc0))
        {
            mCurrentParty.Remove(mc0);
            mCurrentParty.Add(mc0);
        }
    }
        #endregion
    /// <summary>
    /// Rejects null, enemies, a full party and duplicates. A full party also gets a popup saying
    /// the character joins later. After joining, the member's desired combat positions are tried in
    /// priority order, and the first free cell is taken; if all tried cells are taken, no grid
    /// position is recorded.
    /// </summary>
    public void AddPartyMember(BaseClass character)
    {
        if(character == null)
        {
            Debug.LogError("Can't add to party because character is null");
            return;
        }

        if(character is BaseEnemy)
        {
            Debug.LogWarning("Why did we just try and add an enemy to our party!");
            return;
        }

        if (mCurrentParty.Count >= MAX_PARTY_MEMBERS) 
        {
            Debug.Log("Tried adding a 5th party member! Can't do that!");

            var notice = PopupManager.Instance.SpawnSimpleGenPop("Notice", "You're party is full. " + character.CharacterInfo.FirstLastName + " will join you later when you get back to the rest of the Company.", true);
            notice.AddOkButton();
            notice.Shutdown();
            return;
        }
        else if (mCurrentParty.Contains(character))
        {
            Debug.LogWarning("tried adding a party member that is already in the party");
            return;
        }
        else
        {
            mCurrentParty.Add(character);
        }

        for (int i = 0; i < MAX_PARTY_MEMBERS; i++)
        {
            BaseClass.DesiredCombatPos desiredPos = character.GetDesiredCombatPos(i);
            if (!IsCombatPosTaken(desiredPos.Col, desiredPos.Row))
            {
                SetCombatPosition(character, desiredPos.Col, desiredPos.Row);
                break;
            }
        }
    }

    private void ShutdownUiMessage()
    {
        if (MessageUiObject != null)
        {
            MessageUiObject.Shutdown();
            MessageUiObject = null;
        }
    }
    
    #region Gamestate stuffs
    public void EnemyKilled(BaseEnemy character)
    {
    }

    /// <summary>
    /// Clears the party and resets every grid cell to free, without touching stage objects.
    /// </summary>
    public void RemoveAllPartyMembers()
    {
        mCurrentParty = new List<BaseClass>();
        mCombatPositions = new string[3, 3] { { "", "", "" }, { "", "", "" }, { "", "", "" } };
    }
    /// <summary>
    /// Removes a character from the party and frees their combat position.
    /// </summary>
    /// <param name="character"></param>
    public void RemovePartyMember(BaseClass character)
    {
        mCurrentParty.Remove(character);

        // Only the first grid cell matching the character's id is cleared, then the method
        // returns.
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                if (mCombatPositions[r, c] == character.UNIQUE_ID.ToString())
                {
                    mCombatPositions[r, c] = "";
                    return;
                }
            }
        }
    }

    /// <summary>
    /// When a combat engine is found, each member's stats panel is refreshed after the spirit
    /// change; outside combat, only the values change.
    /// </summary>
    public void AllGenerateSpirit(int spirit)
    {
        if (_GetCombatEngine() != null)
        {
            foreach (var character in GetCurrentParty())
            {
                character.ModifySpirit(spirit, true);
                _GetCombatEngine().UpdatePlayerStatsUI(character);
            }
   
        }
        else
        {
            foreach (var character in GetCurrentParty())
            {
                character.ModifySpirit(spirit, true);
            }
        }

    }

    #endregion

    /// <summary>
    /// Looks up the combat engine on the object tagged "Systems" and caches it once found. Any
    /// exception from the lookup is swallowed, leaving null so callers take their non-combat path.
    /// </summary>
    CombatEngineTIO _GetCombatEngine()
    {
        try
        {
            if (mCombatEngineRef == null)
            {
                mCombatEngineRef = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
            }
        }
        catch
        {
            // not in combat, so there is no combat engine to find
        }
        return mCombatEngineRef;
    }


    #region Temp Party Member Stuff

    /// <summary>
    /// Characters who travel with the party without being in mCurrentParty; OnExitDungeon empties
    /// this list.
    /// </summary>
    List<BaseClass> mTempPartyMembers = new List<BaseClass>();//can join and leave, save is okay

    public void InitTempMembers()
    {
        mTempPartyMembers = new List<BaseClass>();
    }

    public void AddTempCharacter(BaseClass bc)
    {
        mTempPartyMembers.Add(bc);
    }
    #endregion


    List<BaseClass> mCurrentParty = new List<BaseClass>();

    public IList<BaseClass> GetCurrentParty()
    {
        return mCurrentParty.AsReadOnly();
    }

    /// <summary>
    /// During active dungeon combat, unless getAll is set, the combat engine's active characters
    /// are used instead of the party list. Otherwise only living party members are returned. Living
    /// temp members are appended in both cases unless alsoGetTempMembers is false. getAll does not
    /// include dead members; it only skips the combat list.
    /// </summary>
    public IList<BaseClass> GetCurrentAliveParty(bool getAll = false, bool alsoGetTempMembers = true)
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance != null && CombatEngineTIO.Instance.IsCombatActive && !getAll)
        {
            if (alsoGetTempMembers)
            {
                return CombatEngineTIO.Instance.ActiveCharactersInCombat.Concat(mTempPartyMembers.FindAll(d => d.IsAlive)).ToList();
            }
            return CombatEngineTIO.Instance.ActiveCharactersInCombat;
        }
        else
        {
            if (alsoGetTempMembers)
            {
                return mCurrentParty.FindAll(b => b.IsAlive).AsReadOnly().Concat(mTempPartyMembers.FindAll(d => d.IsAlive)).ToList();
            }
            return mCurrentParty.FindAll(b => b.IsAlive).AsReadOnly();
        }
    }

    /// <summary>
    /// Insertion sort by ascending hate, so the least hated member comes first and the most hated
    /// last. Equal hate places the newer member after existing ones: hates [2, 5] plus a new 5
    /// gives [2, 5, 5new].
    /// </summary>
    public IList<BaseClass> GetCurrentAlivePartySortedByMostHated(BaseEnemy enemy)
    {
        //enemy in question wants sort by most hated
        IList<BaseClass> unsortedList = GetCurrentAliveParty();
        List<BaseClass> sortedList = new List<BaseClass>();

        for (int i = 0; i < unsortedList.Count; i++)
        {
            float hateValue = enemy.GetHateOfCharacter(unsortedList[i]);

            int sortedIndex = 0;
            for(int s = 0; s < sortedList.Count; s ++)
            {
                float tempHateValue = enemy.GetHateOfCharacter(sortedList[s]);
                if (hateValue < tempHateValue)
                {
                    break;
                }
                sortedIndex += 1;
            }
            sortedList.Insert(sortedIndex, unsortedList[i]);
        }

        return sortedList;
    }


    public void KillCharacter(BaseClass character)
    {
    }    

    #region OnQuit and/or On Map Switch


    public void OnApplicationQuit()
    {
        // Tells the state manager the game is shutting down when Unity quits the application.
        StateManager.Instance.ChangeGameState(GameState.ShuttingDown);
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// Members only run their dungeon-entry logic on a fresh entry; after loading a save, that step
    /// is skipped, and only the objective tracker is rebuilt.
    /// </summary>
    public void OnEnterDungeon(bool justFinishedLoadingAFile = false)
    {
        if (!justFinishedLoadingAFile)
        {
            for (int i = 0; i < mCurrentParty.Count; i++)
            {
                mCurrentParty[i].EnterDungeon();
            }
        }

        GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().InitObjectiveTracker();
    }

    public void PrepareForEndOfDungeon()
    {
        // One key is used up per dungeon; only a single count is removed from its stack.
        Item keyToRemove = GetItemFromInventory("tio_DungeonKey");
        if(keyToRemove != null)
        {
            RemoveItemFromInventory(keyToRemove);
        }

        for (int i = 0; i < mCurrentParty.Count; i++)
        {
            // takes a quite a bit of fatigue
            float fatigueGained = 15;

            // For each member, fatigue starts at 15, loses 7.5 times the spirit modifier, gains
            // 10, then gains the rounded negative of spirit/10 and 1.5 times the dungeon time.
            // Example: modifier 2, spirit 40 and time 6 give 15 - 15 + 10 - 4 + 9 = 15. An
            // unhealthy lifestyle adds 10 (25), and a harrowing time mod doubles it (50). The
            // total is never below 10.
            fatigueGained -= Utility.RoundToInt(7.5f * mCurrentParty[i].GetSpiritModifier());

            // and a bit for mentally just being in the dungeon
            fatigueGained += 10;

            // get alterations to fatigue from spirit level
            float spiritModifier = mCurrentParty[i].GetSpirit() * 0.1f;

            float loyaltyAdded = 0;

            // Spirit/10 at 6 or above adds the excess as loyalty, so spirit 70 gives +1. At 1 or
            // below it gives -2, at 2.5 or below -1, and anything in between gives no change.
            if (spiritModifier >= 6)
            {
                loyaltyAdded = spiritModifier - 6;
            }
            else if (spiritModifier <= 1)
            {
                loyaltyAdded = -2;
            }
            else if (spiritModifier <= 2.5f)
            {
                loyaltyAdded = -1;
            }

            mCurrentParty[i].AdjustLoyalty(LoyaltyEvents.FromSpiritAdjustment, Utility.RoundToInt(loyaltyAdded));

            int spiritFatigue = Utility.RoundToInt(spiritModifier) * -1;
            int fatigueFromTime = Utility.RoundToInt(TioDungeons.Instance.MapManager.CurrentTime * 1.5f);

            fatigueGained += spiritFatigue + fatigueFromTime;

            // add fatigue for certain scenarios
            if (mCurrentParty[i].HasTrait(CharacterTrait.UnhealthyLifestyle))
            {
                fatigueGained += 10;
            }
            if (TioDungeons.Instance.MapManager.DungeonTime.HasTimeMod(TimePartyModEnum.HARROWING_EXPERIENCE))
            {
                fatigueGained *= 2;
            }

            mCurrentParty[i].AddFatigue(Utility.RoundToInt(Mathf.Max(10, fatigueGained)));

            //repair whatever broke during the dungeon
            mCurrentParty[i].Gear.RemoveBrokenGear(mCurrentParty[i]);

            // A finished primary objective gives +3 loyalty and a success relationship event. A
            // failure only costs loyalty and relationship when still in a dungeon.
            if (PartyManager.Instance.IsPrimaryObjectiveComplete)
            {
                // gain relationship when mission successfully completed
                float amount = 3;

                mCurrentParty[i].AdjustLoyalty(LoyaltyEvents.QuestComplete, amount);

                AlterRelationshipForEntireParty(mCurrentParty[i], RelationshipAlteringEvent.MISSION_SUCCESS);
            }
            else if (!TioDungeons.Instance.NotInADungeon)
            {
                // lose relationship when quest fails
                float amount = -3;

                mCurrentParty[i].AdjustLoyalty( LoyaltyEvents.QuestFailed, amount );

                AlterRelationshipForEntireParty(mCurrentParty[i], RelationshipAlteringEvent.MISSION_FAIL);
            }
        }
    }

    ///
    ///FYI - THis is after anything dungeon related (for example ResourceConversionItems works before this point)
    ///
    public void OnExitDungeon()
    {
        // Meant to run after dungeon-specific steps such as the consumable conversion, since
        // consumables are dropped here rather than sent to the guild.
        EventToPlayOnLoad = "";
        if(mInventoryItems != null)
        {
            for (int i = 0; i < mInventoryItems.Count; i++)
            {
                Item libi = mInventoryItems[i];

                if (!(libi is ConsumableEquipment))
                {
                    // Only non-consumables are handed to the guild; consumables disappear with the
                    // inventory reset below.
                    GuildManager.Instance.AddItemToGuildInventory(libi, true, false);
                }           
            }
        }
      
        mInventoryItems = new List<Item>();
        mTempPartyMembers = new List<BaseClass>();
    }

    #endregion    

	/// <summary>
	/// Returns the member with the highest current value of the substat and passes that value out.
	/// For PER, each living member whose primary or secondary stat is WIS adds 1. For example, a
	/// best PER of 8 with two WIS members gives 10. For any other substat, the comparison is
	/// against NUM_STATS. With no living members, it returns null and 0.
	/// </summary>
	public BaseClass GetPartyStatValue( CharacterEnums.CharacterSubStats stats, out float highest )
	{
		highest = 0;
		// find the highest
		int found = 0;
		CharacterEnums.CharacterStats specialStatFound = CharacterEnums.CharacterStats.NUM_STATS;
		BaseClass currentFound = null;

		if (stats == CharacterEnums.CharacterSubStats.PER)
		{
			specialStatFound = CharacterEnums.CharacterStats.WIS;
		};

		foreach (var character in GetCurrentAliveParty())
		{           
            if (character.PrimaryStat == specialStatFound || character.SecondaryStat == specialStatFound)
			{
				found++;
			}
			float val = character.GetCurrentSubStat(stats); 

			if( val > highest )
			{
				currentFound = character;
				highest = val;
			}
		}

		highest = highest + found;
        return currentFound;
	}

	/// <summary>
	/// Average of the core stat across living members, or 0 when none are alive, so the division
	/// never sees zero.
	/// </summary>
	public float GetPartyStatValue( CharacterEnums.CharacterStats stats )
	{
		IList<BaseClass> characters = GetCurrentAliveParty();
		if(characters.Count > 0)
		{
			return characters.Sum(c => c.GetCurrentCoreStat(stats))/characters.Count;
		}
		return 0;
	}

    //NOTE Be careful when calling functions like RemoveItemFromInventory() because its modifying the list
    public void SaveData( ES2Writer writer)
    {
        // Writes the grid row by row as [column, row]; LoadData reads it in the same nested order,
        // and any change must be made to both.
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                writer.Write(mCombatPositions[c, r]);
            }
        }

        writer.Write(mCurrentlyActiveQuestBeingRun);

        //current party
        writer.Write(mCurrentParty.Count);
        foreach (var bc in mCurrentParty)
        {
            writer.Write(bc.UNIQUE_ID.ToString());
        }

        writer.Write(ForceExitAfterCombat);
        writer.Write(TurnInQuestOnExit);
        writer.Write(DynamicTravelDestNodeId);

        // loot - We use the reason to understand the item type
        writer.Write(mLootFromMission.Count);
        foreach (var item in mLootFromMission)
        {
            if(item is WeaponEquipment)
            {
                writer.Write("Weapon");
            } else if(item is ArmorEquipment)
            {
                writer.Write("Armor");
            } else if (item is ReadableItem) 
            {
                writer.Write("Readable");
            } else if (item is TradeGoodItem)
            {
                writer.Write("TradeGood");
            }
            else if (item is ConsumableEquipment)
            {
                writer.Write("Consumable");
            }
            else if (item is OffhandEquipment)
            {
                writer.Write("Offhand");
            }
            else
            {
                writer.Write("Item");
            }

            item.SaveData(writer);
        }

        // inventory - We use the reason to understand the item type
        writer.Write(mInventoryItems.Count);
        foreach (var item in mInventoryItems)
        {
            if (item is WeaponEquipment)
            {
                writer.Write("Weapon");
            }
            else if (item is ArmorEquipment)
            {
                writer.Write("Armor");
            }
            else if (item is ReadableItem)
            {
                writer.Write("Readable");
            }
            else if (item is TradeGoodItem)
            {
                writer.Write("TradeGood");
            }
            else if (item is ConsumableEquipment)
            {
                writer.Write("Consumable");
            }
            else if (item is OffhandEquipment)
            {
                writer.Write("Offhand");
            }
            else
            {
                writer.Write("Item");
            }

            item.SaveData(writer);
        }

    }

    /// <summary>
    /// Reads fields in exactly the order SaveData writes them. Loot and inventory are rebuilt as
    /// separate objects even when both saved lists held the same item. PostCharacterLoadCheck later
    /// swaps in equipped instances.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++)
            {
                mCombatPositions[c, r] = reader.Read<string>();
            }
        }

        mCurrentlyActiveQuestBeingRun = reader.Read<string>();

        //curret party
        int tmpCount = reader.Read<int>();
        // Loaded ids are appended to whatever the party list already holds.
        for (int i = 0; i < tmpCount; i++)
        {
            ShortGuid bcId = new ShortGuid(reader.Read<string>());
            BaseClass partyMember = GuildManager.Instance.GetCharacterById(bcId);

            mCurrentParty.Add(partyMember);
        }

        ForceExitAfterCombat = reader.Read<bool>();
        TurnInQuestOnExit = reader.Read<bool>();
        DynamicTravelDestNodeId = reader.Read<string>();
        InitCurrentDungeonBounties();

        // loot
        tmpCount = reader.Read<int>();
        mLootFromMission = new List<Item>();
        for (int i = 0; i < tmpCount; i++)
        {
            string typeOfItem = reader.Read<string>();

            switch (typeOfItem)
            {
                case "Weapon":
                    WeaponEquipment wEquipment = new WeaponEquipment();
                    wEquipment.LoadData(reader);

                    mLootFromMission.Add(wEquipment);

                    break;
                case "Armor":
                    ArmorEquipment aEquipment = new ArmorEquipment();
                    aEquipment.LoadData(reader);

                    mLootFromMission.Add(aEquipment);
                    break;
                case "Readable":
                    ReadableItem rItem = new ReadableItem();
                    rItem.LoadData(reader);

                    mLootFromMission.Add(rItem);
                    break;
                case "TradeGood":
                    TradeGoodItem tItem = new TradeGoodItem();
                    tItem.LoadData(reader);

                    mLootFromMission.Add(tItem);
                    break;
                case "Consumable":
                    ConsumableEquipment cEquipment = new ConsumableEquipment();
                    cEquipment.LoadData(reader);

                    mLootFromMission.Add(cEquipment);
                    break;
                case "Offhand":
                    OffhandEquipment oEquipment = new OffhandEquipment();
                    oEquipment.LoadData(reader);

                    mLootFromMission.Add(oEquipment);
                    break;
                // An unknown tag, or "Item", falls back to a plain Item.
                default:
                    Item overGdGuess = new Item();
                    overGdGuess.LoadData(reader);

                    mLootFromMission.Add(overGdGuess);
                    break;
            }
        }

        // inventory
        tmpCount = reader.Read<int>();
        mInventoryItems = new List<Item>();
        for (int i = 0; i < tmpCount; i++)
        {
            string typeOfItem = reader.Read<string>();

            switch (typeOfItem)
            {
                case "Weapon":
                    WeaponEquipment wEquipment = new WeaponEquipment();
                    wEquipment.LoadData(reader);

                    mInventoryItems.Add(wEquipment);

                    break;
                case "Armor":
                    ArmorEquipment aEquipment = new ArmorEquipment();
                    aEquipment.LoadData(reader);

                    mInventoryItems.Add(aEquipment);
                    break;
                case "Readable":
                    ReadableItem rItem = new ReadableItem();
                    rItem.LoadData(reader);

                    mInventoryItems.Add(rItem);
                    break;
                case "TradeGood":
                    TradeGoodItem tItem = new TradeGoodItem();
                    tItem.LoadData(reader);

                    mInventoryItems.Add(tItem);
                    break;
                case "Consumable":
                    ConsumableEquipment cEquipment = new ConsumableEquipment();
                    cEquipment.LoadData(reader);

                    mInventoryItems.Add(cEquipment);
                    break;
                case "Offhand":
                    OffhandEquipment oEquipment = new OffhandEquipment();
                    oEquipment.LoadData(reader);

                    mInventoryItems.Add(oEquipment);
                    break;
                default:
                    Item overGdGuess = new Item();
                    overGdGuess.LoadData(reader);

                    mInventoryItems.Add(overGdGuess);
                    break;
            }
        }

        // A member who is neither alive nor dead is forced to 0 HP and killed through the guild,
        // so their state is consistent.
        for (int i = 0; i < mCurrentParty.Count; i++)
        {
            if (!mCurrentParty[i].IsAlive && !mCurrentParty[i].IsDead)
            {
                Debug.LogError("We somehow loaded a turn with someone dead that we thought was alive.");
                mCurrentParty[i].GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 0;
                GuildManager.Instance.KillCharacter(mCurrentParty[i]);
            }
        }



    }

    /// <summary>
    /// Runs per character after load, for the armor, weapon, off-hand and accessory slots, so the
    /// lists hold the same instance the character has equipped.
    /// </summary>
    public void PostCharacterLoadCheck( BaseClass character )
    {
        Item check = character.GetEquippedItem(ItemType.Armor);

        UpdateItemsInListsAfterLoad(check);

        check = character.GetEquippedItem(ItemType.Weapon);

        UpdateItemsInListsAfterLoad(check);

        check = character.GetEquippedItem(ItemType.OffHand);

        UpdateItemsInListsAfterLoad(check);

        check = character.GetEquippedItem(ItemType.Accessory);

        UpdateItemsInListsAfterLoad(check);
    }

    public struct ShrineEffect
    {
        public ShrineEffectEnum effect;
        public string value;
    }

    /// <summary>
    /// Emptied whenever a new quest or event starts in SetCurretlyActiveQuestWeOnPlaying.
    /// </summary>
    public List<ShrineEffect> ActiveShrineEffects = new List<ShrineEffect>();

    /// <summary>
    /// Any entry in the inventory or loot list with the same generatedUniqueId is replaced by the
    /// given instance. The replacement moves that entry to the end of its list. A null item, or one
    /// not found in a list, leaves that list unchanged.
    /// </summary>
    void UpdateItemsInListsAfterLoad(Item item)
    {
        if (item != null)
        {
            if (mInventoryItems.Find( d => d.generatedUniqueId == item.generatedUniqueId)!= null)
            {
                mInventoryItems.Remove(mInventoryItems.Find(d => d.generatedUniqueId == item.generatedUniqueId));
                mInventoryItems.Add(item);
            }

            if (mLootFromMission.Find(d => d.generatedUniqueId == item.generatedUniqueId) != null)
            {
                mLootFromMission.Remove(mLootFromMission.Find(d => d.generatedUniqueId == item.generatedUniqueId));
                mLootFromMission.Add(item);
            }
        }      
    }
}
