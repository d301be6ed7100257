using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yarn;
using Yarn.Unity;


namespace TIO.Quests
{
    /// <summary>
    /// As a DialogueUIBehaviour, the runner drives RunLine, RunOptions, RunCommand, DialogueStarted
    /// and DialogueComplete, while script commands land on the attributed methods below. Every
    /// command parameter arrives as a string, so each method parses its own numbers and flags.
    /// Several methods share one command name and differ only in parameter count, so the number of
    /// arguments written in the script decides which overload runs.
    /// </summary>
    public class QuestAndDialogueLoader : DialogueUIBehaviour
    {
        /// <summary>
        /// Cache behind Instance. Awake does not fill it, so the first Instance read performs a
        /// scene search.
        /// </summary>
        private static QuestAndDialogueLoader _instance;

        /// <summary>
        /// Root object of the panel for the event now playing. It is null whenever no scripted
        /// event or dynamic dialogue is running. PlayScriptedEvent sets it, and DialogueComplete or
        /// the next PlayScriptedEvent destroys it. Commands that call GetComponent on it directly,
        /// rather than going through GetCurrentScriptedSceneUiPanel, need an event to be open.
        /// </summary>
        public GameObject dialogueContainer;
        public Text lineText;
        public GameObject continuePrompt;
        /// <summary>
        /// Yarn's chooser callback, held while options are on screen. RunOptions keeps yielding
        /// until FadeOutPanelAndSelectButton invokes it and sets it back to null, so clearing it is
        /// what releases the script.
        /// </summary>
        Yarn.OptionChooser SetSelectedOption;
        [Tooltip("How quickly to show the text, in seconds per character")]
        public float textSpeed;

        /// <summary>
        /// Buttons that are deactivated once a choice has been made.
        /// </summary>
        public List<Button> optionButtons;
        /// <summary>
        /// Runner fetched from the same GameObject in Awake. Its compiled program is read during
        /// initialisation, and StartDialogue is called on it for each event.
        /// </summary>
        public DialogueRunner Dialogue;
        /// <summary>
        /// Yarn variable store on the same GameObject. Scripts and commands exchange $-variables
        /// through it, and InitWhenReady resets it to defaults before each node it harvests, so no
        /// values leak from one node to the next.
        /// </summary>
        private TIOQuestAndDialogueVariableStorage VariableStorage;
        /// <summary>
        /// Set together with TilesetToLoadInto by the ShowPartyOnRegion*Tileset commands, so the
        /// dungeon flow they start is a single-tile layout on the chosen tileset.
        /// </summary>
        public bool ForceTo1x1Dungeon = false;
        /// <summary>
        /// Result of CacheInjuredCharacter. It is null when no roster member met the requested
        /// tier.
        /// </summary>
        public BaseClass CachedInjuredCharacter = null;
        public TilesetToChoose TilesetToLoadInto;

        /// <summary>
        /// Selects which branch RunLine takes. PlayScriptedEvent sets it to EVENT, and
        /// DialogueComplete returns it to NONE.
        /// </summary>
        public YarnNodeType currentYarnNodeType = YarnNodeType.NONE;
        /// <summary>
        /// Awake creates only the ExitCity entry. SetFeatureEnabled, SaveData and LoadData index
        /// this dictionary directly, so any other feature name has no entry and the indexer throws.
        /// </summary>
        public Dictionary<FeatureNameEnum, FeatureBlocker> FeatureEnabled = new Dictionary<FeatureNameEnum, FeatureBlocker>();
        public TrapManager TrapManager = new TrapManager();
        public SecretManager SecretManager = new SecretManager();
        /// <summary>
        /// Reset to none in Awake. A "Tileset:" token in ShowPartyOnRegionTileset's extra data
        /// overrides it.
        /// </summary>
        public TileSetType ForceTilesetType = TileSetType.none;
        /// <summary>
        /// Duration handed from AddPause to DoWaitTimer, and zeroed again when the timer ends.
        /// </summary>
        private float mWaitTime = 0.0f;
        /// <summary>
        /// Last council candidate made by a CreateAndShowRandom* command. The Employ* commands cast
        /// it with as, so a candidate of a different role arrives as null.
        /// </summary>
        private GuildCouncilMemberBase tempGuildCouncilMember = null;
        /// <summary>
        /// Raised by ShowParty while the city's enter-dungeon flow plays. Unlike the flags checked
        /// in DialogueComplete, this one is not waited on here.
        /// </summary>
        public bool WaitOnAnimToFinish = false;
        /// <summary>
        /// Raised from a script's waitUntilFinished argument by MoveNpc, PlayEffect and
        /// SetAnimTrigger. DialogueComplete will not close the panel while it is true.
        /// </summary>
        public bool WaitOnCharacterAnimToFinish = false;
        /// <summary>
        /// True while an AddPause timer or a screen fade is running. DialogueComplete waits for it
        /// to clear.
        /// </summary>
        public bool WaitOnPauseToFinish = false;
        /// <summary>
        /// Raised by the attack-animation and arrow commands and again by ShootTarget.
        /// DialogueComplete does not wait on it.
        /// </summary>
        public bool WaitOnCharacterAttackAnimToFinish = false;
        /// <summary>
        /// Shooter and target stored by FireArrowFromNpcToNpc for a later ShootTarget call.
        /// </summary>
        BaseUnitStageObject arrowTarget0 = null;
        BaseUnitStageObject arrowTarget1 = null;
        /// <summary>
        /// Quest used by AddBounty for its [quest...] placeholders. CacheQuest,
        /// ShowPartyOnRegionTileset and AddBounty's own fallback to the panel's quest all set it.
        /// </summary>
        public CachedQuest CurrentQuestCached = null;
        /// <summary>
        /// Raised by CameraFocus when the script asks to wait. DialogueComplete will not close the
        /// panel while it is true.
        /// </summary>
        public bool WaitOnCameraFocusToFinish = false;
        /// <summary>
        /// Static, so it is shared by every instance. It becomes true only after all nodes have
        /// been harvested and the input manager reports it is loaded.
        /// </summary>
        public static bool IS_FULLY_LOADED = false;
        /// <summary>
        /// Display name of the council candidate last shown. The Employ* commands reset it to
        /// empty.
        /// </summary>
        public static string TempName = "";

        /// <summary>
        /// State kept for AddWorldEventsBetweenCities while pathfinding runs: the parents the
        /// pathfinder records, the events still to place, the placement metadata, the source quest
        /// and the id prefix. FoundOurPath reads them in its callback, so a second call made before
        /// the first path completes overwrites them.
        /// </summary>
        List<Transform> oldParentListForCommand = new List<Transform>();
        List<string> cachedEventsForCommand = new List<string>();
        string metaDataForCommand = "";
        public CachedQuest cachedQuestForCommand = null;
        string idForCommand = "";

        /// <summary>
        /// Lazy singleton accessor. It returns null when no loader exists in the loaded scenes.
        /// </summary>
        public static QuestAndDialogueLoader Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed loader as null, so after a
                // scene change the accessor searches again instead of handing out the destroyed
                // one.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(QuestAndDialogueLoader)) as QuestAndDialogueLoader;
                }

                return _instance;
            }
        }

        /// <summary>
        /// Wires up components, creates the ExitCity blocker and resets the static flag. The heavy
        /// loading is deferred to Initialize.
        /// </summary>
        private void Awake()
        {
            // Starts with no panel, so commands issued before the first PlayScriptedEvent see no
            // current event.
            dialogueContainer = null;
            Dialogue = GetComponent<DialogueRunner>();
            VariableStorage = GetComponent<TIOQuestAndDialogueVariableStorage>();
            // SaveData and LoadData index this entry unconditionally, so it has to exist before
            // any save or load.
            FeatureEnabled[FeatureNameEnum.ExitCity] = new FeatureBlocker(FeatureNameEnum.ExitCity);
            ForceTilesetType = TileSetType.none;
            IS_FULLY_LOADED = false; // until this campaign's loader has read the scripts, not a destroyed one's
            // Invoke finds the method by its string name after 0.1 seconds. Renaming Initialize
            // would silently stop all quest and event loading.
            Invoke("Initialize",0.1f);
        }

        /// <summary>
        /// Passes the value through to the Yarn storage, so scripts can read it like any other
        /// $-variable.
        /// </summary>
        public void SetVariable(string variable, Yarn.Value value)
        {
            VariableStorage.SetValue(variable, value);
        }

        /// <summary>
        /// Returns the stored value converted with AsString, so numbers and booleans come back as
        /// text, as GivePillageRewards and AdjustCharacterLoyalty expect.
        /// </summary>
        public string GetVariable(string variable)
        {
            return VariableStorage.GetValue(variable).AsString;
        }

        /// <summary>
        /// Finds the first roster member who has any injury at or above the given tier. Example:
        /// with tier "2", a member whose injuries are tiers 1 and 3 is picked when the loop reaches
        /// the tier 3 injury, and the method returns.
        /// </summary>
        [YarnCommand("CacheInjuredCharacter")]
        public void CacheInjuredCharacter(string injuryTier)
        {
            // Cleared first, so a tier that fails to parse, or a roster with no matching injury,
            // leaves null rather than a stale character.
            CachedInjuredCharacter = null;
            int i = 0;
            if(int.TryParse(injuryTier, out i))
            {
                foreach(BaseClass bc in GuildManager.Instance.GetRoster())
                {
                    foreach(BodyPartInjuryTier bpiyt in bc.GetInjuries())
                    {
                        if (bpiyt.InjuryTier >= i)
                        {
                            CachedInjuredCharacter = bc;
                            return;
                        }
                    }
                }
            }
        }

        //You can set this by using something similar to the following line
        // <<UpdateDungeonLocation [type] [artMarkerType]>>
        //[type] = tavern,bountyBoard,citizen,merchant,cityExit,chapelExit,taxman, or cityGate
        //[artMarkerType] = the art used for the dungeon marker
        [YarnCommand("UpdateDungeonLocation")]
        public void UpdateDungeonLocation(string type, string dungeonArtMarkerType)
        {
            //Step 1, get the quest that we're updating
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            // Does nothing unless an event panel is open and carries a quest.
            if(ui != null && ui.AssociatedQuest != null)
            {
                // The art type and the find-location qualifiers are written before the marker is
                // raised again, so the new marker is built from the updated values.
                ui.AssociatedQuest.DungeonLocationArtType = Utility.GetEnumFromString<MissionLocationEnum>(dungeonArtMarkerType);
                ui.AssociatedQuest.FindDungeonQualifiers = Quest.SetWhereToFindDungeon(type);
                // The old marker is taken down by node name and the location flag is cleared, and
                // only then is the marker raised again from the quest.
                WorldInfo.Instance.WorldMap.SetDungeonInactive(ui.AssociatedQuest.Quest.NodeName);
                ui.AssociatedQuest.HasLocation = false;
                WorldInfo.Instance.WorldMap.SetDungeonActive(ui.AssociatedQuest);
            }
        }

        /// <summary>
        /// Stores the disarm result in $TrapDisarmed so the script can branch on it afterwards.
        /// InitTrap must run first to fill the target list that a success copies into the avoided
        /// list.
        /// </summary>
        [YarnCommand("DisarmTrap")]
        public void DisarmTrap()
        {
           bool didWeSucceed = TrapManager.AttemptDisarmTrap();
            VariableStorage.SetValue("$TrapDisarmed", didWeSucceed);

            if (didWeSucceed)
            {
                //If we succeded, then add each character to our avoided trap list
                IList<BaseClass> charactersInCurrentDungeon = TrapManager.TargetOfCurrentTrap;
                for (int idx = 0; idx < charactersInCurrentDungeon.Count; idx++)
                {
                    TrapManager.AddAvoidedCurrentTrap(charactersInCurrentDungeon[idx]);
                }
            }
        }

        /// <summary>
        /// Same pattern as DisarmTrap, with the result written to $TrapDodged. No target list is
        /// touched here.
        /// </summary>
        [YarnCommand("DodgeTrap")]
        public void DodgeTrap()
        {
            bool didWeSucceed = TrapManager.AttemptDodgeTrap();
            VariableStorage.SetValue("$TrapDodged", didWeSucceed);
        }
        
        [YarnCommand("TriggerTrap")]
        public void TriggerTrap()
        {
            TrapManager.TriggerCurrentTrap();
        }
        
        [YarnCommand("DisarmSuccess")]
        public void DisarmSuccess()
        {
            //so this doesnt really do anything because the TrapManager.AttemptDisarm() assumes you succeeded
        }
        
        /// <summary>
        /// A failed disarm is treated the same as a triggered trap.
        /// </summary>
        [YarnCommand("DisarmFailed")]
        public void DisarmFailed()
        {
            TriggerTrap();
        }

        /// <summary>
        /// Fills the trap's target list and the event's involved characters from the current alive
        /// party. Index-based commands such as AssignSpecialId and KillCharacter then address the
        /// party in that order.
        /// </summary>
        [YarnCommand("InitTrap")]
        public void InitTrap()
        {
            //sets the party in the dungeon as the possible targets
            TrapManager.TargetOfCurrentTrap = new List<BaseClass>();
            // The first two arguments are false in both places the alive party is fetched here, so
            // the trap targets and the involved characters come from the same query.
            IList<BaseClass> charactersInCurrentDungeon = PartyManager.Instance.GetCurrentAliveParty(false, false);
            for (int idx = 0; idx < charactersInCurrentDungeon.Count; idx++)
            {
                TrapManager.AddTargetOfCurrentTrap(charactersInCurrentDungeon[idx]);
            }

            //Add these two lines to sets the characters invovled in this event in case we need to fetch them later.
            GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty(false, false));
        }

        /// <summary>
        /// Forwards the image name to the open event panel. When no panel exists it only logs a
        /// warning.
        /// </summary>
        [YarnCommand("SetImage")]
        public void SetImage(string image)
        {
            if(dialogueContainer != null)
            {
                ScriptedSceneUiPanel uiPanel = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
                if (uiPanel != null)
                {
                    uiPanel.SetImage(image);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Tried setting an image (" + image + ") but we have no scripted event container in use");
            }
        }

        //Adds a random city quest to the current city
        [YarnCommand("ForcePopulateCurrentTownWithQuests")]
        public void ForcePopulateCurrentTownWithQuests()
        {
            // Retries population up to 10 times and stops as soon as the Citizen location holds at
            // least one quest. If all ten tries leave it empty, the city simply gets no citizen
            // quest.
            CityDetails cityDetails = GuildManager.Instance.GetCurrentCity();
            for(int i = 0; i < 10; i++)
            {
                cityDetails.PopulateWithRepeatableQuests(QuestGiverLoc.Citizen);

                if (cityDetails.QuestByLoc[QuestGiverLoc.Citizen].Count > 0){break;}
            }
        }

        /// <summary>
        /// Looks up the quest template by node name and adds it under the location its own giver
        /// location names. The node name has to resolve, because the result is dereferenced without
        /// a check.
        /// </summary>
        [YarnCommand("AddQuestToTown")]
        public void AddQuestToTown(string questName)
        {
            Quest quest = QuestEngine.Instance.GetQuestByNodeName(questName);
            CityDetails cityDetails = GuildManager.Instance.GetCurrentCity();
            cityDetails.QuestByLoc[quest.QuestGiverLocation].Add(quest);
        }

        //Assigns a quest to the party in TioInfo
        [YarnCommand("AssignQuest")]
        public void AssignQuestToParty(string questNodeName)
        {
            //check to see if were adding a tempquest
            if (dialogueContainer != null && dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest != null && questNodeName == dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest.Quest.NodeName)
            {
                CachedQuest cached = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                GuildManager.Instance.AddActiveQuest(cached);
                return;
            }
            else
            {
                // Otherwise the template quest is looked up and activated by ID, and that ID is
                // also recorded in QuestEngine.DEBUG_QUEST_ID.
                Quest questInQuestion = QuestEngine.Instance.GetQuestByNodeName(questNodeName);
                GuildManager.Instance.AddActiveQuest(questInQuestion.ID);
                QuestEngine.DEBUG_QUEST_ID = questInQuestion.ID;
            }
        }

        //Allows you to modify a quest's variable.  commonly used for updating quests that have vars for the # of events the player has completed
        [YarnCommand("ModifyQuestVar")]
        public void ModifyQuestVar(string questNodeName, string varName, string val)
        {
            // Searches active and finished quests first. It falls back to the open panel's quest
            // only when that quest's node name matches, and nothing is stored if neither source
            // matches.
            CachedQuest quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questNodeName);
            if (quest == null)
            {
                CachedQuest tempQuest = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel().AssociatedQuest;
                if (tempQuest.Quest.NodeName == questNodeName)
                {
                    quest = tempQuest;
                }
            }

            // A value of the form "Random:a-b" becomes a random integer. UnityEngine.Random.Range
            // with int arguments excludes the upper bound, so "Random:3-7" yields 3 to 6. A part
            // that fails to parse counts as 0.
            if (val.Contains("Random:"))
            {
                var v = val.Split(':');
                string[] nums = v[1].Split('-');

                int num0;
                int.TryParse(nums[0], out num0);
                int num1;
                int.TryParse(nums[1], out num1);

                val = UnityEngine.Random.Range(num0, num1).ToString();
            }

            if (quest != null)
            {
                // Vars holds strings, so random results are stored in their text form.
                quest.Vars[varName] = val;
            }
        }

        /// <summary>
        /// Reads a city id out of one variable and writes that city's display name into another, so
        /// dialogue can show a readable name for an id chosen by ModifyGlobalVar.
        /// </summary>
        [YarnCommand("SetCityNameFromVar")]
        public void SetCityNameFromVar(string varName, string newVarName)
        {
            string place = VariableStorage.GetValue(varName).AsString;
            CityDetails city = RealmSimManager.Instance.GetCityDetails(place);
            VariableStorage.SetValue(newVarName, city.CityNameDisplay);
        }

        //Allows you to modify a global variable for use with branches or other manipulations
        [YarnCommand("ModifyGlobalVar")]
        public void ModifyGlobalVar(string varName, string val)
        {
            // The "Random:a-b" form behaves as in ModifyQuestVar. Because the colon is part of
            // that test, the region tokens below, such as "RandomWestmireCity", fall through to
            // their own branches.
            if (val.Contains("Random:"))
            {
                var v = val.Split(':');
                string[] nums = v[1].Split('-');

                int num0;
                int.TryParse(nums[0], out num0);
                int num1;
                int.TryParse(nums[1], out num1);

                val = UnityEngine.Random.Range(num0, num1).ToString();
            }
            else if (val.Contains("RandomNorthernHoldCity"))
            {
                // Picks a random city from the kingdom's counties whose status is NORMAL. If none
                // qualifies, the choice is made from every county, so a city id is produced
                // whenever the kingdom has at least one county.
                List<CityDetails> cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("NorthernHold").counties);
                cityDetails.RemoveAll(c => c.Status != CityStatus.NORMAL);
                if(cityDetails.Count == 0) { cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("NorthernHold").counties); };
                val = cityDetails[UnityEngine.Random.Range(0, cityDetails.Count)].UniqueId;
            }
            else if (val.Contains("RandomRedlandsCity"))
            {
                List<CityDetails> cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Redlands").counties);
                cityDetails.RemoveAll(c => c.Status != CityStatus.NORMAL);
                if (cityDetails.Count == 0) { cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Redlands").counties); };
                val = cityDetails[UnityEngine.Random.Range(0, cityDetails.Count)].UniqueId;
            }
            else if (val.Contains("RandomWestmireCity"))
            {
                List<CityDetails> cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Westmire").counties);
                cityDetails.RemoveAll(c => c.Status != CityStatus.NORMAL);
                if (cityDetails.Count == 0) { cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Westmire").counties); };
                val = cityDetails[UnityEngine.Random.Range(0, cityDetails.Count)].UniqueId;
            }
            else if (val.Contains("RandomMidlandCity"))
            {
                List<CityDetails> cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Midland").counties);
                cityDetails.RemoveAll(c => c.Status != CityStatus.NORMAL);
                if (cityDetails.Count == 0) { cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Midland").counties); };
                val = cityDetails[UnityEngine.Random.Range(0, cityDetails.Count)].UniqueId;
            }
            else if (val.Contains("RandomDragateCity"))
            {
                List<CityDetails> cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Dragate").counties);
                cityDetails.RemoveAll(c => c.Status != CityStatus.NORMAL);
                if (cityDetails.Count == 0) { cityDetails = new List<CityDetails>(RealmSimManager.Instance.GetKingdom("Dragate").counties); };
                val = cityDetails[UnityEngine.Random.Range(0, cityDetails.Count)].UniqueId;
            }

            // Every branch ends here, so the variable receives either the raw text, a random
            // number as text, or a city UniqueId.
            VariableStorage.SetValue(varName, val);
        }

        [YarnCommand("AddCombatReward")]
        public void AddCombatReward(string item, string amount)
        {
            //So this needs to loop through the party, see if they have any of the item and then give it to them
            int b;
            // Rewards are added only inside a dungeon and only when the amount parses. The item id
            // is queued once per unit, so amount "3" adds three entries to the next encounter's
            // loot.
            if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && int.TryParse(amount, out b))
            {
                for (int a = 0; a < b; a++) {
                    PartyManager.Instance.AddToNextEncounterLoot(item);
                }
            }
        }

        //Allows you to add a custom quest note to the quest in question (uses a standard string)
        [YarnCommand("AddQuestNote")]
        public void AddQuestNote(string questNodeName, string note)
        {
            // Unlike ModifyQuestVar, there is no fallback to the panel's quest, so a quest that is
            // not active or finished gets no note.
            CachedQuest quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questNodeName);
            if (quest != null) { quest.QuestNotes.Add(note); }
        }

        
        /// <summary>
        /// Five-argument form: the item does not sell only at its cost.
        /// </summary>
        [YarnCommand("CreateItem")]
        public void CreateItem(string uniqueId, string displayName, string description, string cost, string image)
        {
            CreateItem(uniqueId, displayName, description, cost,  image,  "false");
        }

        /// <summary>
        /// Four-argument form: it uses the "generic" image and no sell-at-cost flag.
        /// </summary>
        [YarnCommand("CreateItem")]
        public void CreateItem(string uniqueId, string displayName, string description, string cost)
        {
            //Temporary Hack to fix issues
            if (description == "tools")
            {
                UnityEngine.Debug.LogWarning("Used a hack to fix a CreateItem call for older yarn nodes. Need to fix this node!");
                description = cost;
                cost = "250";
            }

            CreateItem(uniqueId, displayName, description, cost, "generic", "false");
        }

        /// <summary>
        /// Six-argument form: it adds no tags.
        /// </summary>
        [YarnCommand("CreateItem")]
        public void CreateItem(string uniqueId, string displayName, string description, string cost, string image, string sellsAtCost)
        {
            CreateItem(uniqueId, displayName, description, cost, image, sellsAtCost, "");
        }

        //This creates an item out of whole cloth and puts it in your list of current items
        [YarnCommand("CreateItem")]
        public void CreateItem(string uniqueId, string displayName, string description, string cost, string image, string sellsAtCost, string tags)
        {
            int theCost = 0;
            // "itemCost:N" sets the cost to N, with 100 used when N does not parse.
            if (cost.Contains("itemCost:"))
            {
                if (!int.TryParse(cost.Split(':')[1], out theCost))
                {
                    theCost = 100;
                }
            }
            else if (cost.Contains("questRewardMult:"))
            {
                // "questRewardMult:f" prices the item as f times the open quest's gold reward.
                // Example: goldReward 400 with "questRewardMult:0.25" gives 100. When no quest is
                // attached or f does not parse, the cost is 100. This branch needs an event panel.
                CachedQuest curQuest = GetCurrentScriptedSceneUiPanel().AssociatedQuest;
                if (curQuest != null)
                {
                    float mult;
                    if (float.TryParse(cost.Split(':')[1], out mult))
                    {
                        theCost = Utility.RoundToInt(curQuest.Rewards.goldReward * mult);
                    }
                    else
                    {
                        theCost = 100;
                    }
                }
                else
                {
                    theCost = 100;
                }
            }
            else
            {
                // Any other text must be a plain integer, because int.Parse throws on anything
                // else.
                theCost = int.Parse(cost);
            }


            // An empty tags string still splits into one empty element, so the item always
            // receives a tag array.
            Item itemToAdd = new Item(displayName, description, image, 1, ItemType.Resource, new List<ItemAttribute>(), uniqueId, RarityTier.Common, tags.Split(','), 1f, false);

            if (sellsAtCost == "true")
            {
                itemToAdd.onlySellsAtCost = true;
            }
            itemToAdd.SetCost(theCost);
            itemToAdd.CanDiscard = false;
            DynamicDataManager.Instance.LootManager.AddItem(itemToAdd);
        }

        /// <summary>
        /// The multiplier is 0 when it does not parse, because float.TryParse sets its out value to
        /// 0 on failure.
        /// </summary>
        [YarnCommand("SellItem")]
        public void SellItem(string uniqueName, string costMultiplier)
        {
            float mult;
            float.TryParse(costMultiplier, out mult);
            Item item = GuildManager.Instance.GetItemFromGuildInventory(uniqueName);
            GuildManager.Instance.SellItem(item, mult);
        }

        //Removes an item from the party inventory (only removes one)
        [YarnCommand("RemoveItem")]
        public void RemoveItem(string uniqueName)
        {
            // Both flags are passed as false, so exactly one unit is removed and none of the
            // selling behaviour applies.
            GuildManager.Instance.RemoveItemFromGuildInventory(uniqueName, false, false);
        }

        //Removes all of a specific item from the party inventory
        [YarnCommand("RemoveAllOfItem")]
        public void RemoveAllOfItem(string uniqueName)
        {
            // Defaults to removing everything without selling, with the percent given as "1".
            RemoveAllOfItem(uniqueName, "false", "1");
        }

        [YarnCommand("RemoveAllOfItem")]
        public void RemoveAllOfItem(string uniqueName, string isSelling, string sellPercent)
        {
            // Selling is on only for the exact string "true". The percent is parsed with the
            // invariant culture, so "0.5" reads the same in every locale, and malformed text
            // throws.
            GuildManager.Instance.RemoveAllOfItemFromGuildInventory(uniqueName, (isSelling == "true"), float.Parse(sellPercent, System.Globalization.CultureInfo.InvariantCulture));
        }

        //Removes a random item from the current inventory (this is so we can lose stuff like in the empyrion event)
        [YarnCommand("RemoveItem")]
        public void RemoveItem()
        {
            // LoseRandomItem can return null. In that case no message is added to the event.
            Item a = GuildManager.Instance.LoseRandomItem();
            if (a != null)
            {
                InsertTextIntoScriptedEvent(I2.Loc.LocalizationManager.GetTranslation("tio_LoseItemX", a.DisplayName, true, 0, true, false, null, null));
            }
        }

        /// <summary>
        /// Tags the involved character at the given index with an extra special id. Both int.Parse
        /// and the list index throw on bad input, and the command requires an open event panel.
        /// </summary>
        [YarnCommand("AssignSpecialId")]
        public void AssignSpecialId(string index, string newId)
        {
            GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved[int.Parse(index)].SpecialId.Add(newId);
        }

        [YarnCommand("RemoveFromNextDungeon")]
        public void RemoveFromNextDungeon(string index)
        {
            // Takes the involved character at the given index out of the active roster
            // temporarily. It needs an open panel and a valid index.
            GuildManager.Instance.RemoveFromActiveRosterTemporarily(GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved[int.Parse(index)]);
        }

        [YarnCommand("AddBenchedCharactersToEvent")]
        public void AddBenchedCharactersToEvent()
        {
            // The event's involved characters become the guild's temporarily benched characters,
            // so later index-based commands address that list.
            GetCurrentScriptedSceneUiPanel().ScriptedEventObject.CharactersInvolved = GuildManager.Instance.TempBenchedCharacters;
        }



        [YarnCommand("GiveWeaponOrArmor")]
        public void GiveWeaponOrArmor()
        {
            // A roll of 0 to 99 that is 50 or more gives a weapon, otherwise armour: an even
            // split.
            int a = UnityEngine.Random.Range(0, 100);

            if (a >= 50)
            {
                GiveWeaponByType("random");
            }
            else
            {
                GiveArmorByType("random");
            }
        }

        /// <summary>
        /// Quotes are stripped so the script may write the type quoted. "random" in any case picks
        /// enum values 0, 1 or 2, since Range excludes 3.
        /// </summary>
        [YarnCommand("GiveArmorByType")]
        public void GiveArmorByType(string itemType)
        {
            itemType = itemType.Replace("\"", "");

            ArmorTypeEnum type = ArmorTypeEnum.TOTAL;

            if (itemType.ToLowerInvariant() == "random")
            {
                //if it is random then we need to select one
                type = (ArmorTypeEnum)UnityEngine.Random.Range(0, 3);
            }
            else
            {
                type = Utility.GetEnumFromString<ArmorTypeEnum>(itemType);
            }

            // The reward message goes straight to the panel through SetText without waiting for
            // its animation, unlike the GiveItem family, which uses InsertTextIntoScriptedEvent.
            ArmorEquipment itemToGive = DynamicDataManager.Instance.LootManager.GetArmorByType(type);
            if (itemToGive != null)
            {
                GuildManager.Instance.AddNewItemToGuildInventory(itemToGive);
                ScriptedSceneUiPanel uiPanel = GetCurrentScriptedSceneUiPanel();
                if (uiPanel != null)
                {
                    uiPanel.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_ReceivedItemX", itemToGive.DisplayName, true, 0, true, false, null, null));
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to give an item to the player but it couldnt be found in the database.");
            }
        }

        /// <summary>
        /// Without a tier argument, the tier-less lookup below is used.
        /// </summary>
        [YarnCommand("GiveWeaponByType")]
        public void GiveWeaponByType(string itemType)
        {
            GiveWeaponByType(itemType, "");
        }

        /// <summary>
        /// Also accepts "random", which draws from the six weapon types listed. A forced tier that
        /// is blank or non-numeric becomes -1 before the loot manager lookup.
        /// </summary>
        [YarnCommand("GiveWeaponByType")]
        public void GiveWeaponByType(string itemType, string forcedTier)
        {
            itemType = itemType.Replace("\"", "");
            forcedTier = forcedTier.Replace("\"", "");

            WeaponTypeEnum type = WeaponTypeEnum.TOTAL;

            if (itemType.ToLowerInvariant() == "random")
            {
                //if it is random then we need to select one
                WeaponTypeEnum[] values = new WeaponTypeEnum[6] { WeaponTypeEnum.bow, WeaponTypeEnum.fistWeapon, WeaponTypeEnum.polearm, WeaponTypeEnum.staff, WeaponTypeEnum.sword, WeaponTypeEnum.wand };
                type = values[UnityEngine.Random.Range(0, values.Length)];
            }
            else
            {
                type = Utility.GetEnumFromString<WeaponTypeEnum>(itemType);
            }

            int tier = 0;
            if (!int.TryParse(forcedTier, out tier))
            {
                tier = -1;
            }

            WeaponEquipment itemToGive = DynamicDataManager.Instance.LootManager.GetWeaponByType(type, tier);
            if (itemToGive != null)
            {
                GuildManager.Instance.AddNewItemToGuildInventory(itemToGive);
                ScriptedSceneUiPanel uiPanel = GetCurrentScriptedSceneUiPanel();
                if (uiPanel != null)
                {
                    uiPanel.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_ReceivedItemX", itemToGive.DisplayName, true, 0, true, false, null, null));
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to give an item to the player but it couldnt be found in the database.");
            }
        }

        /// <summary>
        /// Picks a random resource for the current city's region and hands it out through
        /// GiveItem(string), which copies it and posts the message. An empty region list gives
        /// nothing.
        /// </summary>
        [YarnCommand("GiveResourceMaterial")]
        public void GiveResourceMaterials()
        {
            List<Item> items = new List<Item>(DynamicDataManager.Instance.LootManager.GetRegionalResources(GuildManager.Instance.GetCurrentCity()));
            if (items.Count > 0)
            {
                GiveItem(items[UnityEngine.Random.Range(0, items.Count)].uniqueID);
            }
        }

        /// <summary>
        /// In a dungeon, a random short-dungeon provision is given; elsewhere, a random regional
        /// resource.
        /// </summary>
        [YarnCommand("GiveProvision")]
        public void GiveProvision()
        {
            if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                //We're in a dungeon, so lets give them wilderness provisions (they shouldve bought them if they werent in a city)
                List<Item> items = new List<Item>(DynamicDataManager.Instance.LootManager.GetPurchasableProvisions(DungeonLength.Short));
                if (items.Count > 0)
                {
                    GiveItem(items[UnityEngine.Random.Range(0, items.Count)].uniqueID);
                }
            }
            else
            {
                List<Item> items = new List<Item>(DynamicDataManager.Instance.LootManager.GetRegionalResources(GuildManager.Instance.GetCurrentCity()));
                if (items.Count > 0)
                {
                    GiveItem(items[UnityEngine.Random.Range(0, items.Count)].uniqueID);
                }
            }
        }

        /// <summary>
        /// Gives one item chosen exactly as GiveProvision chooses it. An extra scrap roll follows,
        /// and the scrap count from Random.Range(1, 4) is 1 to 3.
        /// </summary>
        [YarnCommand("GiveItem")]
        public void GiveItem()
        {
            if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                //We're in a dungeon, so lets give them wilderness provisions (they shouldve bought them if they werent in a city)
                List<Item> items = new List<Item>(DynamicDataManager.Instance.LootManager.GetPurchasableProvisions(DungeonLength.Short));
                if (items.Count > 0)
                {
                    GiveItem(items[UnityEngine.Random.Range(0, items.Count)].uniqueID);
                }
            }
            else
            {
                List<Item> items = new List<Item>(DynamicDataManager.Instance.LootManager.GetRegionalResources(GuildManager.Instance.GetCurrentCity()));
                if (items.Count > 0)
                {
                    GiveItem(items[UnityEngine.Random.Range(0, items.Count)].uniqueID);
                }
            }

            if(UnityEngine.Random.Range(0,100) <= 20)
            {
                //Special case, it now also has a 20% chance to give scrap metal, but not a full bag.
                GiveItem("tioScrap", UnityEngine.Random.Range(1, 4).ToString());
            }
        }

        /// <summary>
        /// Calls GiveItem() a random number of times drawn from Random.Range(low, high), which
        /// excludes high. Example: "1","4" gives 1 to 3 rolls, and equal bounds give exactly low.
        /// </summary>
        [YarnCommand("GiveRandomItems")]
        public void GiveRandomItems(string num, string num2)
        {
            if (int.TryParse(num, out int low) && int.TryParse(num2, out int high))
            {
                int randomRewardsToGive = UnityEngine.Random.Range(low, high);

                for (int idx = 0; idx < randomRewardsToGive; idx++)
                {
                    GiveItem();
                }
            }
        }

        /// <summary>
        /// Builds a coin pouch item priced at the amount, shown as a coin pouch and selling only at
        /// its cost. Its tag "turnToCoinOnQuestEnd:&lt;node&gt;" ties it to the panel's quest.
        /// GiveQuestItem then puts a copy in the inventory and protects it from sale.
        /// </summary>
        [YarnCommand("GiveQuestCoins")]
        public void GiveQuestCoins(string itemUniqueName, string amount)
        {
            if(GetCurrentScriptedSceneUiPanel().AssociatedQuest != null)
            {
                //First, create it, then give it to them, then set it so it gets removed when the quest is turned in
                CreateItem(itemUniqueName, "Coin Pouch", "Coins to be used for the contract '" + ScriptedSceneUiPanel.ParseText(GetCurrentScriptedSceneUiPanel().AssociatedQuest.Name, GetCurrentScriptedSceneUiPanel().AssociatedQuest) + "'.", amount, "coinPouch", "true", "turnToCoinOnQuestEnd:"+ GetCurrentScriptedSceneUiPanel().AssociatedQuest.Quest.NodeName);
                GiveQuestItem(itemUniqueName);
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to create some quest coins but this event we're on doesnt have a quest assocaited with it!");
            }
        }

        /// <summary>
        /// Needs an open panel with a quest attached. The copy's generated unique id is recorded in
        /// the quest's must-not-sell list, so the item is tied to this one copy rather than to the
        /// item id in general.
        /// </summary>
        [YarnCommand("GiveQuestItem")]
        public void GiveQuestItem(string uniqueName)
        {
            if(GetCurrentScriptedSceneUiPanel().AssociatedQuest != null)
            {
                uniqueName = uniqueName.Replace("\"", "");

                Item itemToGive = DynamicDataManager.Instance.LootManager.GetCopyOfItem(uniqueName);
                if (itemToGive != null)
                {
                    GuildManager.Instance.AddNewItemToGuildInventory(itemToGive);
                    InsertTextIntoScriptedEvent(I2.Loc.LocalizationManager.GetTranslation("tio_ReceivedItemX", itemToGive.DisplayName, true, 0, true, false, null, null));

                    //add it to our list of things we dont want to sell
                    GetCurrentScriptedSceneUiPanel().AssociatedQuest.MustNotSellitems.Add(itemToGive.generatedUniqueId.Value);
                }
                else
                {
                    UnityEngine.Debug.LogError("Tried to give an item to the player but it couldnt be found in the database.");
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to give a quest item but the quest couldnt be found to attach it to.");
            }
        }

        /// <summary>
        /// Copies the item by id into the guild inventory and posts the localized "received" line
        /// into the event once the panel stops animating.
        /// </summary>
        [YarnCommand("GiveItem")]
        public void GiveItem(string uniqueName)
        {
            uniqueName = uniqueName.Replace("\"", "");
            Item itemToGive = DynamicDataManager.Instance.LootManager.GetCopyOfItem(uniqueName);
            if (itemToGive != null)
            {
                GuildManager.Instance.AddNewItemToGuildInventory(itemToGive);
                InsertTextIntoScriptedEvent(I2.Loc.LocalizationManager.GetTranslation("tio_ReceivedItemX", itemToGive.DisplayName, true, 0, true, false, null, null));
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to give an item to the player but it couldnt be found in the database. item id = " + uniqueName);
            }
        }

        /// <summary>
        /// Copies the item one at a time, amount times, and posts a single message using the first
        /// copy's display name and the raw amount text. Example: amount "3" adds three copies and
        /// shows "&lt;name&gt; (3x)". An unparsable amount gives nothing.
        /// </summary>
        [YarnCommand("GiveItem")]
        public void GiveItem(string uniqueName, string amount)
        {
            int am;
            if(int.TryParse(amount, out am))
            {
                uniqueName = uniqueName.Replace("\"", "");

                string itemName = "";
                //Do it like this for now...until we set it up where we can add multiple items ...or until this is working right.
                for (int i = 0; i < am; i++)
                {
                    Item itemToGive = DynamicDataManager.Instance.LootManager.GetCopyOfItem(uniqueName);
                    if (itemToGive != null)
                    {
                        if (itemName == "")
                        {
                            itemName = itemToGive.DisplayName;
                        }
                        GuildManager.Instance.AddNewItemToGuildInventory(itemToGive);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError("Tried to give an item to the player but it couldnt be found in the database.");
                    }
                }

                if (itemName != "")
                {
                    InsertTextIntoScriptedEvent(I2.Loc.LocalizationManager.GetTranslation("tio_ReceivedItemX", itemName + " (" + amount + "x)", true, 0, true, false, null, null));
                }
            }
        }

        /// <summary>
        /// Marks the primary objective FAILED through UpdateQuestObjective, which also raises the
        /// quest update event, and then turns the quest in. The quest must be active, because its
        /// result is dereferenced without a check.
        /// </summary>
        [YarnCommand("FailQuest")]
        public void FailQuest(string questName)
        {
            CachedQuest realQuest = GuildManager.Instance.GetActiveQuestByNodeName(questName);
            
            //Turn in the quest right now, which should mark success and turn it in, also show us in the overlay screen to review it
            UpdateQuestObjective(realQuest.Quest.NodeName, "primary", QuestObjectiveStatus.FAILED.ToString(), "");
            GuildManager.Instance.TurnInQuest(realQuest);
        }

        /// <summary>
        /// Reads comma-separated key:value pairs with case-insensitive keys, for example
        /// "xp:100,gold:250". Unknown keys are skipped. The rewards are replaced, not added to.
        /// </summary>
        [YarnCommand("ModifyQuestRewards")]
        public void ModifyQuestRewards(string questNodeName, string rewards)
        {
            CachedQuest quest = GuildManager.Instance.GetActiveQuestByNodeName(questNodeName);
            try
            {
                string[] stuff = rewards.Split(',');
                foreach(string s in stuff)
                {
                    string[] vals = s.Split(':');
                    switch(vals[0].ToLowerInvariant())
                    {
                        case "xp":
                            int xP = int.Parse(vals[1]);
                            quest.Rewards.xpReward = xP;
                            break;
                        case "gold":
                            int gold = int.Parse(vals[1]);
                            quest.Rewards.goldReward = gold;
                            break;
                        default:
                            continue;
                    }
                }

            }catch(Exception)
            {
                // A missing quest or a bad number lands here. Pairs already applied before the
                // failure remain in effect.
                UnityEngine.Debug.LogWarning("Failed to parse rewards in ModifyQuestRewards for "+questNodeName);
            }
        }

        [YarnCommand("SetFeatureEnabled")]
        public void SetFeatureEnabled(string feature, string enabled, string whenToEnable, string message)
        {
            bool isEnabled;
            // bool.TryParse accepts "true" or "false" in any case. Anything else leaves the
            // blocker untouched.
            if (bool.TryParse(enabled, out isEnabled))
            {
                FeatureBlocker fblocker = FeatureEnabled[Utility.GetEnumFromString<FeatureNameEnum>(feature)];
                fblocker.Enabled = isEnabled;
                fblocker.ReasonForBeingDisabled = message;
                fblocker.WhenToEnable = whenToEnable;
            }
        }

        /// <summary>
        /// Turns in the active quest found by node name, with default options.
        /// </summary>
        [YarnCommand("CompleteQuest")]
        public void CompleteQuest(string questNodeName)
        {
            CachedQuest realQuest = GuildManager.Instance.GetActiveQuestByNodeName(questNodeName);
            GuildManager.Instance.TurnInQuest(realQuest);
        }

        [YarnCommand("CompleteQuest")]
        public void CompleteQuest(string questNodeName, string extra)
        {
            CachedQuest realQuest = GuildManager.Instance.GetActiveQuestByNodeName(questNodeName);
            // The extra text is scanned for the substrings "skipResults" and "skipTurnInEvent", so
            // both can be given in one argument, such as "skipResults,skipTurnInEvent".
            GuildManager.Instance.TurnInQuest(realQuest, null, extra.Contains("skipResults"), extra.Contains("skipTurnInEvent"));
        }

        [YarnCommand("HideWindow")]
        public void HideWindow()
        {
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            if (ui != null)
            {
                ui.HidePanel();
            }
        }

        /// <summary>
        /// Bound to the "ShowWindow" command despite its method name. It clears the panel's
        /// previous text before showing it again.
        /// </summary>
        [YarnCommand("ShowWindow")]
        public void CompleteQuest()
        {
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            if (ui != null)
            {
                ui.ClearTextElements();
                ui.ShowPanel();
            }
        }

        [YarnCommand("ForceCombatSide")]
        public void ForceCombatSide(string side)
        {
            CombatEngineTIO.Instance.ForcedCombatSide = side;
        }

        [YarnCommand("ShowParty")]
        public void ShowParty()
        {
            // Does nothing when no dungeon system exists. In a city, it starts the enter-dungeon
            // flow and raises WaitOnAnimToFinish instead of showing the party in place.
            if (TioDungeons.Instance != null)
            {
                ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();

                if (CityViewerController.Instance.IsInCity)
                {
                    SystemsManager.Instance.StartEnterDungeonScreenFlow("", "", false, false);
                    WaitOnAnimToFinish = true;
                }
                else
                {
                    TioDungeons.Instance.ShowParty();
                }
            }
        }

        [YarnCommand("ShowParty")]
        public void ShowParty(string tileName)
        {
            // Zooms the event panel out, when one exists, before the party is shown on the named
            // tile.
            if (TioDungeons.Instance != null)
            {
                ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
                if (ui != null)
                {
                    ui.DoZoomOut();
                }
                TioDungeons.Instance.ShowParty(tileName);
            }
        }

        [YarnCommand("SetTheme")]
        public void SetTheme(string theme)
        {
            // Themes are applied only while in a dungeon. The command is ignored elsewhere.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                TioDungeons.Instance.SetTheme(theme);
            }
        }

        [YarnCommand("ShowPartyOnRegionTileset")]
        public void ShowPartyOnRegionTileset(string scriptedEventNode)
        {
            //This tells us what tileset to load into, and that we want to force it to be a simple 1x1 dungeon
            ShowPartyOnRegionTileset(scriptedEventNode,"");
        }

        /// <summary>
        /// Reads extraData as comma tokens. A token containing "quest." (in any case) becomes the
        /// quest node and is looked up as an active quest. The exact token "skipToDungeon" skips
        /// ahead. "Tileset:&lt;type&gt;" forces the tileset. An empty extraData still splits into
        /// one empty token, so the loop body runs once.
        /// </summary>
        [YarnCommand("ShowPartyOnRegionTileset")]
        public void ShowPartyOnRegionTileset(string scriptedEventNode, string extraData)
        {
            //This tells us what tileset to load into, and that we want to force it to be a simple 1x1 dungeon
            TilesetToLoadInto = TilesetToChoose.RegionalOutdoors;
            ForceTo1x1Dungeon = true;

            ScriptedSceneUiPanel uiPanel = GetCurrentScriptedSceneUiPanel();
            bool skipToDungeon = false;
            PrepareForDungeonScreen.QuestNodeName = "";
            string[] stuff = extraData.Split(',');
            for (int idx = 0; idx < stuff.Length; idx++)
            {
                if (stuff[idx].ToLowerInvariant().Contains("quest."))
                {
                    PrepareForDungeonScreen.QuestNodeName = stuff[idx];

                    //Do the same thing for uiPanels associated quest
                    uiPanel.AssociatedQuest = GuildManager.Instance.GetActiveQuestByNodeName(PrepareForDungeonScreen.QuestNodeName);
                }

                // This runs for every token, so after each token the quest's node name replaces
                // PrepareForDungeonScreen.QuestNodeName and is registered as the quest being
                // played.
                if (uiPanel != null)
                {
                    uiPanel.UnBlurOnExit = false;
                    if (uiPanel.AssociatedQuest != null)
                    {
                        PrepareForDungeonScreen.QuestNodeName = uiPanel.AssociatedQuest.Quest.NodeName;
                        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(uiPanel.AssociatedQuest.Quest.NodeName, "");
                    }
                }

                // Once set, skipToDungeon stays true, whatever the order of the tokens.
                skipToDungeon = stuff[idx] == "skipToDungeon" ? true : skipToDungeon;

                if (stuff[idx].Contains("Tileset:"))
                {
                    ForceTilesetType = Utility.GetEnumFromString<TileSetType>(stuff[idx].Split(':')[1]);
                }
            }

            SystemsManager.Instance.StartEnterDungeonScreenFlow(PrepareForDungeonScreen.QuestNodeName, scriptedEventNode, false, skipToDungeon);
            if(uiPanel != null && uiPanel.AssociatedQuest != null)
            {
                CurrentQuestCached = uiPanel.AssociatedQuest;
            }

            // Set after the flow starts, so the short outdoor dungeon ends once its combat is
            // over.
            PartyManager.Instance.ForceExitAfterCombat = true;
        }

        [YarnCommand("EnterQuestDungeon")]
        public void EnterQuestDungeon(string quest)
        {
            SystemsManager.Instance.StartEnterDungeonScreenFlow(quest,"");
        }

        /// <summary>
        /// Town counterpart of ShowPartyOnRegionTileset. It takes no extra data, never skips ahead,
        /// and takes its quest only from the open panel.
        /// </summary>
        [YarnCommand("ShowPartyOnRegionTownTileset")]
        public void ShowPartyOnRegionTownTileset(string scriptedEventNode)
        {
            //This tells us what tileset to load into, and that we want to force it to be a simple 1x1 dungeon
            TilesetToLoadInto = TilesetToChoose.RegionalTown;
            ForceTo1x1Dungeon = true;

            ScriptedSceneUiPanel uiPanel = GetCurrentScriptedSceneUiPanel();
            string questName = "";
            if (uiPanel != null)
            {
                uiPanel.UnBlurOnExit = false;
                if(uiPanel.AssociatedQuest != null)
                {
                    questName = uiPanel.AssociatedQuest.Quest.NodeName;
                    PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(uiPanel.AssociatedQuest.Quest.NodeName, "");
                }
            }

            SystemsManager.Instance.StartEnterDungeonScreenFlow(questName, scriptedEventNode, false, false);
            PartyManager.Instance.ForceExitAfterCombat = true;
        }

        [YarnCommand("ShowVanguardFactionUI")]
        public void ShowVanguardFactionUI()
        {
            // The dictionary indexer requires a "vanguard" entry. The null-conditional call simply
            // skips showing the UI when the faction has no stage object.
            DynamicDataManager.Instance.WorldFactions["vanguard"].StageObject?.ShowFactionUI();
        }

        //This one allows you to increase/decrease  party spirit by a specific amount
        [YarnCommand("AdjustPartySpirit")]
        public void AdjustPartySpirit(string value)
        {
            // Applies the change to every alive party member. Zero changes nothing and posts no
            // text. Positive and negative values use different localized lines.
            int realVal = 0;
            if(int.TryParse(value, out realVal))
            {
                if(realVal != 0)
                {
                    foreach (BaseClass player in PartyManager.Instance.GetCurrentAliveParty())
                    {
                        player.ModifySpirit(realVal, true);
                    }//end of foringach loop

                    //Show text in the window telling us about the event and the changes
                    ScriptedSceneUiPanel panel = GetCurrentScriptedSceneUiPanel();
                    if (panel != null)
                    {
                        if (realVal > 0)
                        {
                            panel.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_GainedSpirit", realVal.ToString(), true, 0, true, false, null, null));
                        }
                        else
                        {
                            panel.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SpiritChange", realVal.ToString(), true, 0, true, false, null, null));
                        }

                    }//end of if scripted event object panel not null
                }//end of if real val isnt zero
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to AdjustPartySpirit but couldn't parse the value "+value);
            }
        }

        /// <summary>
        /// Worsens relationships between every ordered pair of distinct living characters in the
        /// event, so each pair is changed from both sides. Example: three living characters give
        /// six AlterRelationship calls.
        /// </summary>
        [YarnCommand("AddHateAmongThoseInCurrentEvent")]
        public void AddHateAmongThoseInCurrentEvent()
        {
            ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
            if (currentEvent != null)
            {
                foreach (BaseClass bc in currentEvent.ScriptedEventObject.CharactersInvolved)
                {
                    foreach (BaseClass bc2 in currentEvent.ScriptedEventObject.CharactersInvolved)
                    {
                        if (bc != bc2 && bc.IsAlive && bc2.IsAlive)
                        {
                            bc.AlterRelationship(bc2.UNIQUE_ID, RelationshipAlteringEvent.DISAGREE_WITH);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks n random active roster members and improves every ordered pair between them. The
        /// text lines are printed only for the first member's pairs. Example: n = 3 with members A,
        /// B and C prints "A…B" and "A…C" but makes six changes.
        /// </summary>
        [YarnCommand("AddFondnessBetween")]
        public void AddFondnessBetween(string num)
        {
            int la;
            if(int.TryParse(num,out la))
            {
                var test = GuildManager.Instance.GetRandomActiveRoster(la);
                bool showIt = true;
                foreach (BaseClass bc in test)
                {
                    foreach (BaseClass bc2 in test)
                    {
                        if (bc2 != bc)
                        {
                            if (showIt)
                            {
                                InsertTextIntoScriptedEvent(bc.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + bc2.CharacterInfo.FirstName);
                            }
                            bc.AlterRelationship(bc2.UNIQUE_ID, RelationshipAlteringEvent.AGREE_WITH);
                        }
                    }
                    showIt = false;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to AddFondnessBetween but couldn't parse the value " + num);
            }

        }

        /// <summary>
        /// Members who have the trait gain the value. Members who lack it but hold a conflicting
        /// trait lose it. Everyone else is untouched. Example: value "5" gives +5 to holders and -5
        /// to conflicting holders, each announced with arrows.
        /// </summary>
        [YarnCommand("AdjustGuildLoyaltyBasedOnTraitAction")]
        public void AdjustGuildLoyaltyBasedOnTraitAction(string traitString, string value)
        {
            int realVal = 0;
            if (int.TryParse(value, out realVal))
            {
                CharacterTrait test = Utility.GetEnumFromString<CharacterTrait>(traitString);
                List<CharacterTrait> conflictingTraits = CharacterTraitObject.GetConflictingTraits(test);
                foreach (BaseClass player in GuildManager.Instance.GetRoster())
                {
                    if (player.HasTrait(test))
                    {
                        InsertTextIntoScriptedEvent(player.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(realVal));
                        player.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent,realVal);
                    }
                    else if (player.HasTraits(conflictingTraits))
                    {
                        InsertTextIntoScriptedEvent(player.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(-realVal));
                        player.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, -realVal);
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to AdjustGuildLoyaltyBasedOnTraitAction but couldn't parse the value " + value);
            }
        }

        [YarnCommand("MoveToPrevTile")]
        public void MoveToPrevTile()
        {
        }

        /// <summary>
        /// Adjusts the loyalty of num randomly chosen active roster members by value. A bad value
        /// logs an error, while a bad num does nothing silently.
        /// </summary>
        [YarnCommand("AdjustGuildLoyalty")]
        public void AdjustGuildLoyalty(string num, string value)
        {
            int realVal = 0;
            if (int.TryParse(value, out realVal))
            {
                int idx;
                if (int.TryParse(num, out idx))
                {
                    foreach (BaseClass player in GuildManager.Instance.GetRandomActiveRoster(idx))
                    {
                        InsertTextIntoScriptedEvent(player.CharacterInfo.FirstName + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(realVal));
                        player.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent,realVal);
                    }//end of forloop
                }//end of if int tryparse
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to AdjustGuildLoyalty but couldn't parse the value " + value);
            }
        }

        /// <summary>
        /// In a dungeon only the alive party is affected; elsewhere the whole roster is. No text is
        /// posted.
        /// </summary>
        [YarnCommand("AdjustPartyLoyalty")]
        public void AdjustPartyLoyalty(string value)
        {
            int realVal = 0;
            if (int.TryParse(value, out realVal))
            {
                if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
                {
                    foreach (BaseClass player in PartyManager.Instance.GetCurrentAliveParty())
                    {
                        player.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, realVal);
                    }//end of forloop
                }
                else
                {
                    foreach (BaseClass player in GuildManager.Instance.GetRoster())
                    {
                        player.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, realVal);
                    }//end of forloop
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to AdjustPartyLoyalty but couldn't parse the value " + value);
            }
        }

        //Allows us to decline a quest.  So far we are using it to decline a mentor or investigation quest.
        [YarnCommand("DeclineQuest")]
        public void DeclineQuest(string questNodeName)
        {
            Quest q = QuestEngine.Instance.GetQuestByNodeName(questNodeName);
            if (q != null)
            {
                q.NumTimesUsed++;
                q.LastDateFinished = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            }
        }

        //Moves an NPC to a place on the stage
        [YarnCommand("MoveNpc")]
        public void MoveNpc(string index, string X, string Y, string waitUntilFinished)
        {
            // Four-argument form: it moves at speed "1".
            MoveNpc(index, X, Y, waitUntilFinished, "1");
        }
        [YarnCommand("MoveNpcNumHex")]
        public void MoveNpcNumHex(string index, string cellX, string cellY, string waitUntilFinished)
        {
            // Converts hex cell counts into world units before delegating. Example: cellX "2"
            // becomes 2 × WIDTH_OF_CELL. The delegate parses X and Y as integers, so the move only
            // happens when those products print as whole numbers.
            if(float.TryParse(cellX, out float x) && float.TryParse(cellY, out float y))
            {
                string xPos = (CellGrid.WIDTH_OF_CELL * x).ToString();
                string yPos = (CellGrid.HEIGHT_OF_CELL * y).ToString();
                MoveNpc(index, xPos, yPos, waitUntilFinished, "1");
            }
        }
        [YarnCommand("MovePlayerToNpcHex")]
        public void MovePlayerToNpcHex(string playerIndex, string npcIndex, string celloffsetX, string celloffsetY)
        {
            //First, find the player. or try to get close to where the player is
            if (int.TryParse(playerIndex, out int pIdx) && int.TryParse(npcIndex, out int nIdx) && int.TryParse(celloffsetX, out int cellOffX) && int.TryParse(celloffsetY, out int cellOffY))
            {
                // Both indexes are checked only against the upper bound: the NPC index against the
                // event's NPCs and the player index against the alive party.
                if (nIdx < ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
                {
                    IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
                    if (pIdx < party.Count)
                    {
                        BaseUnitStageObject finalTarget = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[nIdx].GetComponent<BaseUnitStageObject>();
                        // The goal is the NPC's position plus the cell offsets. The player's own
                        // position is subtracted, so MoveNpc receives the distance still to travel
                        // rather than a world position.
                        float baseNewX = finalTarget.transform.position.x + (CellGrid.WIDTH_OF_CELL * cellOffX);
                        float baseNewY = finalTarget.transform.position.y + (CellGrid.HEIGHT_OF_CELL * cellOffY);
                        BaseUnitStageObject player = party[pIdx].StageObject;
                        float newXPos = baseNewX - player.transform.position.x;
                        float newYPos = baseNewY - player.transform.position.y;
                        ScriptedDialogueSceneManager.Instance.MoveNpc(player, new Vector2(newXPos, newYPos));
                    }
                }
            }
        }

        /// <summary>
        /// All four numbers must parse, and X and Y must be integers. An NPC index past the end of
        /// the list is ignored.
        /// </summary>
        [YarnCommand("MoveNpc")]
        public void MoveNpc(string index, string X, string Y, string waitUntilFinished, string speed)
        {
            int idx = 0;
            int finalX = 0;
            int finalY = 0;
            float realSpeed = 0f;
            if (float.TryParse(speed, out realSpeed))
            {
                if (int.TryParse(index, out idx))
                {
                    if (int.TryParse(X, out finalX))
                    {
                        if (int.TryParse(Y, out finalY))
                        {
                            if (idx < ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
                            {
                                BaseUnitStageObject character = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[idx].GetComponent<BaseUnitStageObject>();
                                // The wait flag is taken from the script argument ("true" in any
                                // case, or "1") before the move starts, so DialogueComplete sees
                                // it for the whole move.
                                WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
                                ScriptedDialogueSceneManager.Instance.MoveNpc(character, new Vector2(finalX, finalY), realSpeed);
                            }
                        }
                    }
                }
            }
        }

        [YarnCommand("RemoveNpc")]
        public void RemoveNpc(string index)
        {
            int idx = 0;
            if (int.TryParse(index, out idx))
            {
                ScriptedDialogueSceneManager.Instance.RemoveNpcFromCurrentEvent(idx);
            }
        }

        //Sets the music to play during the battle of the current event
        [YarnCommand("SetBattleMusic")]
        public void SetBattleMusic(string music)
        {
            // Enum.Parse is case-sensitive and throws on an unknown name. The command also needs a
            // current NPC event.
            FModEvents flags = (FModEvents)System.Enum.Parse(typeof(FModEvents), music);
            NpcEventManager.Instance.CurrentEvent.SetMusicForBattle(flags);
        }

        //Sets the worldmap to immediately transition into regional map and zoom into closest quest....assuming theres one close enough and no bounty enxt to it.
        [YarnCommand("EnterClosestFactionOnWorldMapLoad")]
        public void EnterClosestFactionOnWorldMapLoad()
        {
            GuildManager.Instance.EnterClosestFactionOnWorldMapLoad = true;
        }
        
        //If you name your file correctly, then this should be picked up to trigger a new event to play after dialogue if WON
        //This is also a way now to play an actual scripted event...instead of play effect
        [YarnCommand("SetPostBattleEvent")]
        public void SetPostBattleEvent(string eventToPlay)
        {
            NpcEventManager.Instance.CurrentEvent.SetPostBattleEvent(eventToPlay);
        }

        //If you name your file correctly, then this should be picked up to trigger a new event to play after dialogue if LOST
        [YarnCommand("SetPostBattleLostEvent")]
        public void SetPostBattleLostEvent(string eventName)
        {
            NpcEventManager.Instance.CurrentEvent.SetPostBattleLossEvent(eventName);
        }

        //We added this so that we could remove ambush events in Empyreon and the Fae'dyn
        [YarnCommand("RemoveEventFromFutureUse")]
        public void RemoveEventFromFutureUse(string eventName)
        {
            ScriptedDialogueSceneManager.Instance.RemoveEventFromFutureUse(eventName);
        }

        //Plays an animation at the specified location of the currently scripted event
        [YarnCommand("PlayEffect")]
        public void PlayEffect(string effect, string person, string waitUntilFinished)
        {
            WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";

            Transform toAttachTo = null;

            if (person.Contains("[player"))
            {
                // Removing the first seven characters, "[player", leaves "N]", and stripping the
                // bracket leaves N. The same trick with four characters handles "[npc".
                string temp = person.Remove(0, 7).Replace("]", "");

                int portraitNum = 0;
                if (!int.TryParse(temp, out portraitNum))
                {
                    UnityEngine.Debug.LogWarning("Tried to play an anim but couldnt find the player requested");
                    return;
                }

                IList<BaseClass> currentParty = PartyManager.Instance.GetCurrentAliveParty();
                // Indexes past the end are clamped to the last member. Example: "[player5]" with
                // three alive members plays on index 2.
                if (portraitNum >= currentParty.Count)
                {
                    portraitNum = currentParty.Count - 1;
                }

                toAttachTo = currentParty[portraitNum].StageObject.transform;
            }
            else if (person.Contains("[npc"))
            {
                string temp = person.Remove(0, 4).Replace("]", "");

                int portraitNum = 0;
                // An unparsable NPC index falls back to 0, whereas an unparsable player index
                // aborts the command.
                if (!int.TryParse(temp, out portraitNum))
                {
                    UnityEngine.Debug.LogWarning("Tried getting someone to talk but the portrait set was in the wrong format");
                    portraitNum = 0;
                }

                if (portraitNum >= ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count)
                {
                    portraitNum = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Count - 1;
                }

                toAttachTo = ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent[portraitNum].transform;
            }

            if (toAttachTo != null)
            {
                ScriptedDialogueSceneManager.Instance.PlayAnimationEffect(effect, toAttachTo.GetComponent<BaseUnitStageObject>().StageObjectFeet.transform.position);
            }
        }

        //Adds a pause
        [YarnCommand("AddPause")]
        public void AddPause(string seconds)
        {
            // Raises WaitOnPauseToFinish and starts a timer that clears it, so DialogueComplete
            // holds the panel open until the pause ends. Overlapping pauses share the one flag,
            // and the first timer to end clears it.
            float t = 0.0f;
            if (float.TryParse(seconds, out t))
            {
                mWaitTime = t;
                WaitOnPauseToFinish = true;
                StartCoroutine(DoWaitTimer());
            }
            else
            {
                UnityEngine.Debug.Log("Tried to pause but couldn't determine how long to wait for.  param0=" + seconds);
            }
        }

        private IEnumerator DoWaitTimer()
        {
            // WaitForSeconds is created on the coroutine's first step, which StartCoroutine runs
            // at once, so the duration is read before any later AddPause can change mWaitTime.
            yield return new WaitForSeconds(mWaitTime);
            WaitOnPauseToFinish = false;
            mWaitTime = 0.0f;

            yield break;
        }

        [YarnCommand("SetPortrait")]
        public void SetPortrait(string portraitName)
        {
            UnityEngine.Debug.LogError("Tried calling SetPortrait but we don't set the portrait like this anymore!");
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName, string speaker)
        {
            SetSpeaker(portraitName, speaker, "");
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName)
        {
            SetSpeaker(portraitName, "", "");
        }

        [YarnCommand("SetSpeaker")]
        public void SetSpeaker(string portraitName, string speaker, string side)
        {
        }


        /// <summary>
        /// int.Parse throws when the round is not an integer. The event fires on that combat round.
        /// </summary>
        [YarnCommand("SetCombatEventForRound")]
        public void SetCombatEventForRound(string rounds, string eventName)
        {
            MidCombatEvent me = new MidCombatEvent();
            me.round = int.Parse(rounds);
            me.eventName = eventName;
            CombatEngineTIO.Instance.AddMidCombatEvent(me);
        }

        [YarnCommand("AddNpcDuringCombat")]
        public void AddNpcDuringCombat(string prefabName, string side)
        {
            // Spawns the enemy about 3000 units to one side of the current tile's centre and snaps
            // it to the closest combat cell. The side is chosen at random from a comma list such
            // as "left,up". Trim applies to the whole list, so tokens after the first keep any
            // leading space, and a token that matches no case leaves the point at the centre.
            string[] directions = side.Trim().Split(',');
            string selected = directions[UnityEngine.Random.Range(0, directions.Length)];
            // The centre is the tile's position plus half its width in x and minus half its height
            // in y.
            Vector3 s = new Vector3(TioDungeons.Instance.CurrentTile.transform.position.x + (TioDungeons.Instance.CurrentTile.TileWidth / 2), TioDungeons.Instance.CurrentTile.transform.position.y - (TioDungeons.Instance.CurrentTile.TileHeight / 2), 0);

            switch (selected.ToLowerInvariant())
            {
                case "left":
                    s += new Vector3(-3000, 0);
                    break;
                case "up":
                    s += new Vector3(0, 3000);
                    break;
                case "down":
                    s += new Vector3(0, -3000);
                    break;
                case "right":
                    s += new Vector3(3000, 0);
                    break;
            }
            Cell c = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(s);
            CombatEngineTIO.Instance.AddEnemyToCurrentEncounterInNumRounds(Utility.GetEnumFromString<EnemyIds>(prefabName), c, 1);
            // The two-second pause holds DialogueComplete back while the spawn plays.
            AddPause("2");
        }

        //Adds an NPC to the current stage
        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled)
        {
            // Shortest form: placed at hex position 0 with offset 0, and not registered as a
            // global NPC.
            AddNPC(prefabName, combatEnabled, "0", "0", "");
        }

        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled, string globalNpcId)
        {
            AddNPC(prefabName, combatEnabled, "0", "0", globalNpcId);
        }

        [YarnCommand("CreateNpc")]
        public void CreateNpc(string text)
        {
            string id = "";
            string nName = "";
            string last = "";
            string portrait = "";

            text = text.Replace("\"", "");

            string[] args = text.Split(',');

            for (int idx = 0; idx < args.Length; idx++)
            {
                if (args[idx].Contains("id"))
                {
                    id = args[idx].Split(':')[1];
                }
                else if (args[idx].Contains("name"))
                {
                    nName = args[idx].Split(':')[1];
                }
                else if (args[idx].Contains("lastName"))
                {
                    last = args[idx].Split(':')[1];
                }
                else if (args[idx].Contains("img"))
                {
                    portrait = args[idx].Split(':')[1];
                }
            }

            if (id != "")
            {
                EventNpcData evtNpcData = new EventNpcData(id, nName, last, portrait);

                ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(evtNpcData);
            }
        }

        //Calls AddNPC on the currenteventmanager
        [YarnCommand("AddNpc")]
        public void AddNPC(string prefabName, string combatEnabled, string posAroundHex, string posRemovedFromCenter, string globalNpcId)
        {
            int hexPos;
            int offset = 0;
            int.TryParse(posAroundHex, out hexPos);
            int.TryParse(posRemovedFromCenter, out offset);

            // Needs an open event. Without one, nothing is spawned and only a warning is logged.
            if (dialogueContainer != null)
            {
                BaseUnitStageObject stgObj = NpcEventManager.Instance.CurrentEvent.AddNPC(prefabName, (combatEnabled == "1" || combatEnabled.ToLowerInvariant() == "true"), hexPos, offset);
                if (globalNpcId != "")
                {
                    EventNpcData evtNpcData = new EventNpcData(globalNpcId, "", "", "");
                    if (stgObj != null)
                    {
                        evtNpcData.Character = stgObj.CharacterClass;
                    }
                    ScriptedDialogueSceneManager.Instance.AddGlobalEventNpc(evtNpcData);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("Couldn't find any dialogue container for an event");
            }
        }

        /// <summary>
        /// No-argument form: it uses the open panel's quest and does nothing without one.
        /// </summary>
        [YarnCommand("RemoveTempAlliesFromThisQuest")]
        public void RemoveTempAlliesFromThisQuest()
        {
            ScriptedSceneUiPanel element = GetCurrentScriptedSceneUiPanel();
            if (element != null && element.AssociatedQuest != null)
            {
                RemoveTempAlliesFromThisQuest(element.AssociatedQuest.Quest.NodeName);
            }
        }

        [YarnCommand("RemoveTempAlliesFromThisQuest")]
        public void RemoveTempAlliesFromThisQuest(string questNode)
        {
            GuildManager.Instance.RemoveTempNpcsForQuest(questNode);
        }

        //Adds a temporary party member for the current quest
        [YarnCommand("AddTempPartyMember")]
        public void AddTempPartyMember(string characterClass, string uniqueId)
        {
            TempPartyMember tempPartyMember = new TempPartyMember();
            tempPartyMember.UniqueId = uniqueId;

            ScriptedSceneUiPanel element = GetCurrentScriptedSceneUiPanel();
            if (element != null)
            {
                // When a panel exists, its AssociatedQuest is dereferenced, so the event needs a
                // quest attached.
                tempPartyMember.QuestNodeId = element.AssociatedQuest.Quest.NodeName;
            }

            //create an npc information in the game
            BaseClass temp = (BaseClass)Activator.CreateInstance(Type.GetType(characterClass));
            temp.Init(true, "","",-1);

            tempPartyMember.CharacterClass = temp;
            GuildManager.Instance.AddTempPartyMember(tempPartyMember);
        }

        [YarnCommand("TurnInCurrentQuestOnExit")]
        public void TurnInCurrentQuestOnExit()
        {
            PartyManager.Instance.TurnInQuestOnExit = true;
        }

        [YarnCommand("TriggerDungeonComplete")]
        public void TriggerDungeonComplete(string exitNow)
        {
            // Completes the dungeon at once. The expedition summary is deferred to the end of the
            // dialogue through a handler that removes itself after it runs once.
            bool exitDungeonNow = exitNow == "true" || exitNow == "1";

            EventManager.Instance.TriggerDungeonComplete(false);

            if (exitDungeonNow && dialogueContainer != null)
            {
                if(dialogueContainer != null)
                {
                    EventManager.Instance.OnDialogueFinished += ExitDungeonAfterDialogueClosed;
                }
                else
                {
                    TioDungeons.Instance.ExitDungeonUi.SpawnExpeditionSummary();
                }
            }
        }

        private void ExitDungeonAfterDialogueClosed(DynamicDialogueObjectPrepared obj)
        {
            // Unsubscribing before acting keeps the handler from firing again on a later dialogue.
            EventManager.Instance.OnDialogueFinished -= ExitDungeonAfterDialogueClosed;
            TioDungeons.Instance.ExitDungeonUi.SpawnExpeditionSummary();
        }

        [YarnCommand("TriggerDungeonComplete")]
        public void TriggerDungeonComplete()
        {
            EventManager.Instance.TriggerDungeonComplete(false);
        }

        [YarnCommand("TriggerEndOfDemo")]
        public void TriggerEndOfDemo()
        {
            // In demo mode it shows a splash screen centred on the canvas. Otherwise it completes
            // the dungeon as usual.
            if (Boot.DEMO_MODE)
            {
                GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Debug/DemoSplash.prefab"), Vector3.zero, Quaternion.identity);
                go.transform.SetParent(GameObject.Find("Canvas").transform, false);
                go.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
            else
            {
                TriggerDungeonComplete();
            }
        }

        [YarnCommand("CreateAndShowRandomBattlemasterInfo")]
        public void CreateAndShowRandomBattlemasterInfo()
        {
            // Only available with the debug console enabled. It rolls a level from 0 to 4, shows
            // the candidate on the open panel (which must exist) and remembers the candidate for
            // EmployLastCreatedBattlemaster.
            if(ConsoleInitializer.mDebugEnabled)
            {
                int level = UnityEngine.Random.Range(0, 5);
                GuildCouncilBattlemaster tempBattlemaster = GuildCouncil.CreatePotentialBattlemaster(null, level);

                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowBattlemasterDetails(tempBattlemaster);

                TempName = tempBattlemaster.FirstLastName;
                tempGuildCouncilMember = tempBattlemaster;
            }
        }

        [YarnCommand("EmployLastCreatedBattlemaster")]
        public void EmployLastCreatedBattlemaster()
        {
            // Appoints the candidate saved by the matching CreateAndShowRandom* command and then
            // clears the displayed name.
            if(ConsoleInitializer.mDebugEnabled)
            {
                GuildManager.Instance.ReplaceBattlemaster(tempGuildCouncilMember as GuildCouncilBattlemaster);
                TempName = "";
            }
        }

        /// <summary>
        /// Same flow as the battlemaster version, but for the emissary seat.
        /// </summary>
        [YarnCommand("CreateAndShowRandomEmissaryInfo")]
        public void CreateAndShowRandomEmissaryInfo()
        {
            if (ConsoleInitializer.mDebugEnabled)
            {
                int level = UnityEngine.Random.Range(0, 5);
                GuildCouncilEmissary tempBattlemaster = GuildCouncil.CreatePotentialEmissary(null, level);

                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowEmissaryDetails(tempBattlemaster);

                TempName = tempBattlemaster.FirstLastName;
                tempGuildCouncilMember = tempBattlemaster;
            }
        }

        /// <summary>
        /// Appoints the stored emissary candidate. It relies on the last debug candidate created
        /// being an emissary.
        /// </summary>
        [YarnCommand("EmployLastCreatedEmissary")]
        public void EmployLastCreatedEmissary()
        {
            if(ConsoleInitializer.mDebugEnabled)
            {
                GuildManager.Instance.ReplaceEmissary(tempGuildCouncilMember as GuildCouncilEmissary);
                TempName = "";
            }
        }

        /// <summary>
        /// Same flow as the battlemaster version, but for the spymaster seat.
        /// </summary>
        [YarnCommand("CreateAndShowRandomSpymasterInfo")]
        public void CreateAndShowRandomSpymasterInfo()
        {
            if (ConsoleInitializer.mDebugEnabled)
            {
                int level = UnityEngine.Random.Range(0, 5);
                GuildCouncilSpymaster tempSpymaster = GuildCouncil.CreatePotentialSpymaster(null, level);
                dialogueContainer.GetComponent<ScriptedSceneUiPanel>().ShowSpymasterDetails(tempSpymaster);
                TempName = tempSpymaster.FirstLastName;
                tempGuildCouncilMember = tempSpymaster;
            }
        }

        /// <summary>
        /// Appoints the stored spymaster candidate. It relies on the last debug candidate created
        /// being a spymaster.
        /// </summary>
        [YarnCommand("EmployLastCreatedSpymaster")]
        public void EmployLastCreatedSpymaster()
        {
            if(ConsoleInitializer.mDebugEnabled)
            {
                GuildManager.Instance.ReplaceSpymaster(tempGuildCouncilMember as GuildCouncilSpymaster);
                TempName = "";
            }
        }

        [YarnCommand("AddLootToNextBattle")]
        public void AddLootToNextBattle(string itemName)
        {
            // The "[bounty]" placeholder is ignored here and queues no loot.
            if (itemName == "[bounty]")
            {
                return;
            }
            PartyManager.Instance.AddToNextEncounterLoot(itemName);
        }

        [YarnCommand("SetAnimTrigger")]
        public void SetAnimTrigger(string character, string trigger, string waitUntilFinished)
        {
            // The wait flag follows the script argument ("true" in any case, or "1") so that
            // DialogueComplete waits for the animation.
            WaitOnCharacterAnimToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, trigger);
        }

        [YarnCommand("SetWeather")]
        public void SetWeather(string weather)
        {
            // Each comma token is trimmed and parsed. A bad token throws, which ends the loop, but
            // the conditions parsed before it are still applied.
            string[] weathers = weather.Split(',');
            List<WeatherConditions> cons = new List<WeatherConditions>();
            try
            {
                for (int i = 0; i < weathers.Length; i++)
                {
                    cons.Add(Utility.GetEnumFromString<WeatherConditions>(weathers[i].Trim()));
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            TioDungeons.Instance.Weather.SetWeather(cons);
        }

        /// <summary>
        /// Raises the attack wait flag and fires the "Attack0" trigger. The two commands that
        /// follow do the same for "Attack1" and "Attack2".
        /// </summary>
        [YarnCommand("PlayAttackAnim0")]
        public void PlayAttackAnim0(string character)
        {
            WaitOnCharacterAttackAnimToFinish = true;
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, "Attack0");
        }

        [YarnCommand("PlayAttackAnim1")]
        public void PlayAttackAnim1(string character)
        {
            WaitOnCharacterAttackAnimToFinish = true;
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, "Attack1");
        }

        [YarnCommand("PlayAttackAnim2")]
        public void PlayAttackAnim2(string character)
        {
            WaitOnCharacterAttackAnimToFinish = true;
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, "Attack2");
        }

        [YarnCommand("FireArrowFromNpcToNpc")]
        public void FireArrowFromNpcToNpc(string character, string character2)
        {
            // Plays the shooter's attack and stores both units, so ShootTarget can fire the arrow
            // between their centres later.
            WaitOnCharacterAttackAnimToFinish = true;
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, "Attack0");
            arrowTarget0 = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            arrowTarget1 = ScriptedDialogueSceneManager.Instance.GetCharacter(character2);
        }

        /// <summary>
        /// Does nothing until FireArrowFromNpcToNpc has stored both units. It raises the attack
        /// wait flag again for the arrow's flight.
        /// </summary>
        public void ShootTarget()
        {
            if(arrowTarget0 != null && arrowTarget1 != null)
            {
                Instance.WaitOnCharacterAttackAnimToFinish = true;
                Utility.ShootArrowAtTargetAnimForCutscenes(arrowTarget0.GetCenterOfCharacterWorldPos(), arrowTarget1.GetCenterOfCharacterWorldPos());
            }
        }

        [YarnCommand("AddCharacterTrait")]
        public void AddCharacterTrait(string character, string trait, string length)
        {
            try
            {
                // Only the "[playerN]" form is handled. N is an alive party index, clamped to the
                // last member. A length that does not parse becomes -1. Any exception, for example
                // from an unknown trait name, is caught and logged.
                if (character.Contains("[player"))
                {
                    string temp = character.Substring(7).Replace("]", "");

                    int portraitNum = 0;
                    if (!int.TryParse(temp, out portraitNum))
                    {
                        UnityEngine.Debug.LogWarning("Tried to add a trait but something is wrong in yarn.");
                        return;
                    }

                    CharacterTrait ct = Utility.GetEnumFromString<CharacterTrait>(trait);
                    int len = -1;
                    if (!int.TryParse(length, out len))
                    {
                        len = -1;
                    }

                    IList<BaseClass> currentParty = PartyManager.Instance.GetCurrentAliveParty();
                    if (portraitNum >= currentParty.Count)
                    {
                        portraitNum = currentParty.Count - 1;
                    }

                    currentParty[portraitNum].AddTrait(ct, len);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Tried to add a trait but something is wrong in yarn. " + e.Message);
            }
        }

        [YarnCommand("KillCharacter")]
        public void KillCharacter(string character)
        {
            // Without showMsg, a death message is always posted.
            KillCharacter(character, "true");
        }

        [YarnCommand("KillCharacter")]
        public void KillCharacter(string character, string showMsg)
        {
            try
            {
                int selected;
                if (int.TryParse(character, out selected))
                {
                    ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
                    // The index refers to the event's involved characters when there are any, and
                    // to the alive party otherwise. With no open panel, the null dereference is
                    // caught below and logged.
                    IList<BaseClass> chars = ui.ScriptedEventObject.CharactersInvolved.Count > 0 ? ui.ScriptedEventObject.CharactersInvolved : (IList<BaseClass>)PartyManager.Instance.GetCurrentAliveParty();
                    if (selected < chars.Count)
                    {
                        BaseClass bc = chars[selected];

                        //Kill them, completely
                        bc.ForceDeath();

                        if (showMsg.ToLowerInvariant() == "true")
                        {
                            //Insert a text telling us they just died
                            InsertTextIntoScriptedEvent(bc.CharacterInfo.FirstLastName + " has died.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Tried to kill a character but couldnt parse out which one, " + e.Message);
            }
        }

        [YarnCommand("UpdateCodexEntry")]
        public void UpdateCodexEntry(string entryName, string newText)
        {
            // A null text is skipped. An empty string is still passed on.
            if (newText != null)
            {
                CodexDatabase.Instance.UpdateCodexEntry(entryName, newText);
            }
        }

        //Used to change which panel youre on in the city
        [YarnCommand("ChangeCityLoc")]
        public void ChangeCityLocation(string location)
        {
            // Matching is case-insensitive. "townhub" is accepted but changes nothing, and unknown
            // names only log a warning.
            if (location.ToLowerInvariant() == "tavern")
            {
                CityViewerController.Instance.InsideTownHubScreen.OnTavernButtonClicked();
            }
            else if (location.ToLowerInvariant() == "bountyboard")
            {
                CityViewerController.Instance.InsideTownHubScreen.OnBountyButtonClicked();
            }
            else if (location.ToLowerInvariant() == "merchant")
            {
                CityViewerController.Instance.InsideTownHubScreen.OnMerchantButtonClicked();
            }
            else if (location.ToLowerInvariant() == "townhub")
            {
            }
            else
            {
                UnityEngine.Debug.LogWarning("Tried to change locations through a script to a location we don't know about. Check out QuestLoader.cs");
            }
        }

        [YarnCommand("QueueScriptedEvent")]
        public void QueueScriptedEvent(string eventName, string whenToPlay)
        {
            int priority = 0;
            // The event is queued only when the priority parses as an integer.
            if(int.TryParse(whenToPlay, out priority))
            {
                ScriptedDialogueSceneManager.Instance.QueueEvent(eventName, priority);
            }
        }

        [YarnCommand("ModifyCitySize")]
        public void ModifyCitySize(string townName, string sizeChange)
        {
            // "[questTown]" is replaced by the open quest's turn-in location. This needs an open
            // panel, and when the event has no quest the literal text is looked up instead. The
            // size changes only when the city is found and the delta is an integer.
            if(townName == "[questTown]")
            {
                //then look up the quest this event is attached to
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if(quest != null)
                {
                    townName = quest.TurnInLocation;
                }
            }
            CityDetails cityDeets = RealmSimManager.Instance.GetCityDetails(townName);
            if (cityDeets != null)
            {
                int change = 0;
                if(int.TryParse(sizeChange, out change))
                {
                    cityDeets.ModifySize(change);
                }
            }
        }

        //Attaches any quest with this bounty kingdom and severity to this bounty 
        [YarnCommand("AddBounty")]
        public void AddBounty(string sourceLoc, string kingdoms, string description, string sourceName, string severity)
        {
            // Short form: the bounty has no follow-up event when it expires.
            AddBounty(sourceLoc,kingdoms,description,sourceName,severity,"");
        }

        [YarnCommand("AddBounty")]
        public void AddBounty(string sourceLoc, string kingdoms, string description, string sourceName, string severity, string eventAfterExpiring)
        {
            // The panel's quest is used only when nothing has been cached already, so an earlier
            // CacheQuest takes precedence.
            if (CurrentQuestCached == null)
            {
                CurrentQuestCached = GetCurrentScriptedSceneUiPanel().AssociatedQuest;
            }

            BountySource source = BountySource.OTHER;
            // Unrecognised source names stay OTHER.
            switch (sourceLoc.ToLowerInvariant())
            {
                case "individual":
                    source = BountySource.INDIVIDUAL;
                    break;
                case "realm":
                    source = BountySource.REALM;
                    break;
                case "religion":
                    source = BountySource.RELIGION;
                    break;
                case "merchant":
                    source = BountySource.MERCHANT;
                    break;
            }

            //Get one to three random members on your roster
            List<BaseClass> tempPartyList = new List<BaseClass>();
            IList<BaseClass> guildRoster = GuildManager.Instance.GetRoster();
            if(guildRoster.Count > 0)
            {
                // Random.Range(1, 4) gives 1 to 3 names. Each pick is removed from the list before
                // the next draw, so no member is chosen twice.
                int numOfEnemies = UnityEngine.Random.Range(1, 4);

                for (int i = 0; i < numOfEnemies; i++)
                {
                    if (guildRoster.Count == 0) { break; }
                    int randVal = UnityEngine.Random.Range(0, guildRoster.Count);
                    tempPartyList.Add(guildRoster[randVal]);
                    guildRoster.RemoveAt(randVal);
                }
            }

            BountySeverity severityType = BountySeverity.LIGHT;
            // Unrecognised severities stay LIGHT.
            switch (severity.ToLowerInvariant())
            {
                case "low":
                    severityType = BountySeverity.LIGHT;
                    break;
                case "medium":
                    severityType = BountySeverity.MEDIUM;
                    break;
                case "high":
                    severityType = BountySeverity.HIGH;
                    break;
                case "severe":
                    severityType = BountySeverity.SEVERE;
                    break;
            }

            List<Kingdom> listOfKingdoms = new List<Kingdom>();
            // The list is lowercased before splitting, so "[questKingdom]" matches the
            // "[questkingdom]" case. Tokens are not trimmed individually, and repeated or
            // overlapping tokens such as "this,local" add the same kingdom more than once.
            string[] kingoms = kingdoms.Trim().ToLowerInvariant().Split(',');
            foreach (string kStr in kingoms)
            {
                switch (kStr)
                {
                    case "this":
                        listOfKingdoms.Add(GuildManager.Instance.GetCurrentKingdom());
                        break;
                    case "neighbors":
                        foreach (Kingdom kd in GuildManager.Instance.GetCurrentKingdom().Neighbors)
                        {
                            listOfKingdoms.Add(kd);
                        }
                        break;
                    case "[questkingdom]":
                        if (CurrentQuestCached == null)
                        {
                            UnityEngine.Debug.LogError("Tried to make a bounty based on a quest but we dont have one cached. maybe called CacheQuest first in script");
                        }
                        else
                        {
                            listOfKingdoms.Add(CurrentQuestCached.KingdomAssociatedWithQuest);
                        }
                        break;
                    case "[questkingdomneighbors]":
                        if (CurrentQuestCached == null)
                        {
                            UnityEngine.Debug.LogError("Tried to make a bounty based on a quest but we dont have one cached. maybe called CacheQuest first in script");
                        }
                        else
                        {
                            foreach (Kingdom kd in CurrentQuestCached.KingdomAssociatedWithQuest.Neighbors)
                            {
                                listOfKingdoms.Add(kd);
                            }
                        }
                        break;

                    // "local", and any token not listed above, adds the current kingdom.
                    case "local":
                    default:
                        listOfKingdoms.Add(GuildManager.Instance.GetCurrentKingdom());
                        break;

                }
            }

            // The "[questGiverName]" placeholder is replaced by the cached quest giver's full
            // name. Without a cached quest, the literal text is kept and an error is logged.
            if(sourceName == "[questGiverName]")
            {
                if (CurrentQuestCached == null)
                {
                    UnityEngine.Debug.LogError("Tried to make a bounty based on a quest but we dont have one cached. maybe called CacheQuest first in script");
                }
                else
                {
                    sourceName = CurrentQuestCached.QuestGiverFirstLastName;
                }
            }
            RealmSimManager.Instance.BountiesManager.AddBounty(tempPartyList, source, severityType, listOfKingdoms, description, sourceName, eventAfterExpiring);
        }

        [YarnCommand("CacheQuest")]
        public void CacheQuest(string nameOfQuest)
        {
            // Only quests that are active or finished can be cached. A miss leaves the previous
            // cached quest in place.
            CachedQuest quest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(nameOfQuest);
            if (quest != null)
            {
                CurrentQuestCached = quest;
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to cache quest data but we couldnt find any active or finished quests by the name of " + nameOfQuest);
            }
        }

        [YarnCommand("SetCombatEnabled")]
        public void SetCombatEnabled(string npcIndex, string isEnabled)
        {
            // Enabled for "1" or "true" in any case. The index must parse.
            int idx = -1;
            if(int.TryParse(npcIndex, out idx))
            {
                NpcEventManager.Instance.AllowNpcInCombatInCurrentEvent(idx, (isEnabled == "1" || isEnabled.ToLowerInvariant() == "true"));
            }
        }

        [YarnCommand("ModifyGold")]
        public void ModifyGold(string amount)
        {
            // Quotes are stripped. A plain integer adds or removes gold and posts text, with a
            // coin sound only on gains. Zero changes nothing visible but is still passed to
            // ModifyGold.
            amount = amount.Replace("\"", "");
            int am = -1;
            if (int.TryParse(amount, out am))
            {
                if (am > 0)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.Coins);
                    InsertTextIntoScriptedEvent("Received " + am + Utility.CoinAbbrev);
                }
                else if (am < 0)
                {
                    InsertTextIntoScriptedEvent("Lost " + ((-1) * am) + Utility.CoinAbbrev);
                }
                GuildManager.Instance.ModifyGold(am, GuildManager.GoldOriginType.MiscExpenses);
            }
            else if (amount == "[bribeAmount]")
            {
                //special case...you pay a bribe to foil a bounty if you have one
                BountyTile tile = TioDungeons.Instance.MapManager.BountyEvent;
                if (tile != null)
                {
                    int val = tile.Event.Bounty.GetBribeAmount();
                    InsertTextIntoScriptedEvent("Lost " + val + Utility.CoinAbbrev);
                    GuildManager.Instance.ModifyGold(-val, GuildManager.GoldOriginType.PayBountyBribe);
                }
            }
            else if(amount.Contains("questRewardMult:"))
            {
                // "questRewardMult:f" pays f times the open quest's gold reward, or 100 when no
                // quest is attached or f does not parse. Example: goldReward 600 with
                // "questRewardMult:-0.5" gives -300 and "Lost 300". This needs an open panel.
                CachedQuest curQuest = GetCurrentScriptedSceneUiPanel().AssociatedQuest;
                if (curQuest != null)
                {
                    float mult;
                    if (float.TryParse(amount.Split(':')[1], out mult))
                    {
                        am = Utility.RoundToInt(curQuest.Rewards.goldReward * mult);
                    }
                    else
                    {
                        am = 100;
                    }
                }
                else
                {
                    am = 100;
                }

                if (am > 0)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.Coins);
                    InsertTextIntoScriptedEvent("Received " + am + Utility.CoinAbbrev);
                }
                else if (am < 0)
                {
                    InsertTextIntoScriptedEvent("Lost " + ((-1) * am) + Utility.CoinAbbrev);
                }
                GuildManager.Instance.ModifyGold(am, GuildManager.GoldOriginType.MiscExpenses);
            }
        }

        [YarnCommand("AddCitizenToRulerOpinion")]
        public void AddCitizenToRulerOpinion(string town, string opinionChangeStr, string lengthStr)
        {
            // Short form: no custom notification text.
            AddCitizenToRulerOpinion(town, opinionChangeStr, lengthStr, "");
        }


        [YarnCommand("AddCitizenToRulerOpinion")]
        public void AddCitizenToRulerOpinion(string town, string opinionChangeStr, string lengthStr, string notificationText)
        {
            int opinionChange = -1;
            int length = -1;

            if (!int.TryParse(opinionChangeStr, out opinionChange))
            {
                UnityEngine.Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the opinion modifer amount");
                return;
            }

            if (!int.TryParse(lengthStr, out length))
            {
                UnityEngine.Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the length amount, defaulting to 2 years.");
                length = 240;
            }

            // "[questTown]" resolves to the quest's turn-in location. The lookup reads the
            // container directly, so it needs an open event.
            if (town == "[questTown]")
            {
                //then look up the quest this event is attached to
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if (quest != null)
                {
                    town = quest.TurnInLocation;
                }
            }
            CityDetails cityDeets = RealmSimManager.Instance.GetCityDetails(town);
            if (cityDeets != null)
            {
                OpinionModifier modifier = cityDeets.ReputationWithRulers.AddOpinionMod(OpinionModifierEnum.GeneralCivilianOpinion);
                modifier.CurrentValue = opinionChange;
                modifier.LastDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + length;
                modifier.SpecialNotificationMessage = notificationText;
            }
        }

        [YarnCommand("PlaySound")]
        public void PlaySound(string soundToPlay)
        {
            // Unknown sound names throw inside the try block and are silently ignored.
            try
            {
                FModEvents flags = Utility.GetEnumFromString<FModEvents>(soundToPlay);
                StartCoroutine(_playSoundWhenReady(flags));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the panel reveals text in chunks, the sound waits until the panel says it may
        /// proceed, so it lines up with the text it belongs to.
        /// </summary>
        private IEnumerator _playSoundWhenReady(FModEvents sound)
        {
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            if(ui != null)
            {
                while(ui.DisplayChunksAtATime && !ui.CanProceed)
                {
                    yield return null;
                }
            }

            FModSounds.Instance.PlayOneShot(sound);
        }

        /// <summary>
        /// Checks only the paths next to the current tile. Those that are Blocked become
        /// Unpassable, and other paths stay as they are.
        /// </summary>
        [YarnCommand("MarkBlockedTilesAsUnpassable")]
        public void MarkBlockedTilesAsUnpassable()
        {
            //Prevents us from going backwards by marking all blocked paths as unpassable
            IList<TilePathObject> blockedPaths = TioDungeons.Instance.MapManager.GetNeighborPaths(TioDungeons.Instance.MapManager.CurrentTile);
            foreach (TilePathObject tp in blockedPaths)
            {
                if (tp.Blocked == true)
                {
                    tp.Unpassable = true;
                }
            }
        }

        [YarnCommand("ClearPath")]
        public void ClearPath()
        {
            // Acts on the path the party last accessed. The lock sound plays only if the path was
            // locked, and then it is unlocked, unblocked and animated open.
            TilePathObject tile = TioDungeons.Instance.MapManager.LastTilePathAccessed;
            if (tile != null)
            {
                if (tile.Locked)
                {
                    FModSounds.Instance.PlayOneShot(FModEvents.PickLockOpenDoor);
                }
                tile.Locked = false;
                tile.Blocked = false;
                tile.TilePathAnimator.SetTrigger("Open");
            }
        }

        [YarnCommand("AddCitizenToGuildOpinion")]
        public void AddCitizenToGuildOpinion(string town, string opinionChangeStr)
        {
            int opinionChange = -1;
            if (!int.TryParse(opinionChangeStr, out opinionChange))
            {
                UnityEngine.Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the opinion modifer amount");
                return;
            }
            if (town.ToLowerInvariant() == "closest")
            {
                town = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation, new List<CityStatus>()).UniqueId;
            }
            else if (town.ToLowerInvariant() == "current")
            {
                town = GuildManager.Instance.GetCurrentCity().UniqueId;
            }
            else if (town == "[questTown]")
            {
                //then look up the quest this event is attached to
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>()?.AssociatedQuest;
                if (quest != null)
                {
                    town = quest.TurnInLocation;
                }
            }
            else if (town.Contains("$"))
            {
                town = VariableStorage.GetValue(town).AsString;
            }

            CityDetails cityDeets = RealmSimManager.Instance.GetCityDetails(town);
            if (cityDeets != null)
            {
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>()?.AssociatedQuest;
                if (quest != null)
                {
                    quest.ReputationGainedOnQuest += opinionChange;
                }
                cityDeets.CitizenReputationOfGuild.ModifyReputation(opinionChange);
                EventManager.Instance.TriggerCityRepModiedEvent(cityDeets);

                // Only gains update the day of last assistance. A zero change takes the else
                // branch and prints "0".
                if (opinionChange > 0)
                {
                    InsertTextIntoScriptedEvent("Gained " + opinionChange + " " + Utility.ReputationIcon + " with the citizens of " + cityDeets.CityNameDisplay);
                    cityDeets.CitizenReputationOfGuild.DayOfLastAssistance = WorldInfo.Instance.CurrentDaySinceStartOfTime;
                }
                else
                {
                    InsertTextIntoScriptedEvent(opinionChange + " " + Utility.ReputationIcon + " with the citizens of " + cityDeets.CityNameDisplay);
                }
            }
        }

        [YarnCommand("AddHouseToGuildOpinion")]
        public void AddHouseToGuildOpinion(string house, string opinionChangeStr)
        {
            int opinionChange = -1;
            if (!int.TryParse(opinionChangeStr, out opinionChange))
            {
                UnityEngine.Debug.LogWarning("Tried to call AddCitizenToRulerOpinion but couldn't parse the opinion modifer amount");
                return;
            }
            // The house is resolved from a placeholder or an id. Only non-zero changes post text,
            // and only gains set the day of last assistance.
            SimRulingHouse rh = null;
            
            // Looks for the battle equal to the guild's destination node in any active war. For
            // "[BattleWinner]", an away-team win means the attacker won and any other result means
            // the area's ruler did. "[BattleLoser]" mirrors this with HOME_TEAM_WIN.
            if(house == "[BattleWinner]" || house == "[BattleLoser]")
            {
                for (int idx = 0; idx < RealmSimManager.Instance.ActiveWars.Count; idx++)
                {
                    foreach (BattleObject b in RealmSimManager.Instance.ActiveWars[idx].Battles)
                    {
                        if (b == GuildManager.Instance.DestinationNode)
                        {
                            if (house == "[BattleWinner]") 
                            {
                                rh = b.Result == BattleResult.AWAY_TEAM_WIN ? b.AttackingHouseLeader : b.BattleArea.Data.Ruler;
                            }
                            else
                            {
                                rh = b.Result == BattleResult.HOME_TEAM_WIN ? b.AttackingHouseLeader : b.BattleArea.Data.Ruler;
                            }
                            break;
                        }
                    }
                }
            }
            else if (house == "[questHouse]" || house == "[thisHouse]")
            {
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if (quest != null)
                {
                    rh = quest.HouseAssociatedWithQuest;
                }
            }
            else if (house == "[otherHouse]" || house == "[atWarWithLocalHouse]")
            {
                CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                if (quest != null)
                {
                    rh = quest.HouseNegativelyAssociatedWithQuest;
                }
            }
            else if(house == "[closestHouse]")
            {
                // "[closestHouse]" is the ruler of the current city. The null-conditional gives
                // null when there is no current city.
                rh = GuildManager.Instance.GetCurrentCity()?.Ruler;
            }
            else
            {
                rh = RealmSimManager.Instance.GetHouse(house);
            }

            if (rh != null)
            {
                rh.GuildReputation.ModifyReputation(opinionChange);
                if (opinionChange > 0)
                {
                    InsertTextIntoScriptedEvent("Gained " + opinionChange + Utility.ReputationIcon + " with the nobles of " + rh.HouseNameDisplay);
                    rh.GuildReputation.DayOfLastAssistance = WorldInfo.Instance.CurrentDaySinceStartOfTime;
                }
                else if (opinionChange < 0)
                {
                    InsertTextIntoScriptedEvent(opinionChange + " " + Utility.ReputationIcon + " with the nobles of " + rh.HouseNameDisplay);
                }
            }
        }

        [YarnCommand("ModifyWarEffort")]
        public void ModifyWarEffort(string house, string effortVal)
        {
            // Resolves the house in the same way as AddHouseToGuildOpinion, without the battle
            // placeholders. It changes the war score only when that house is in an active war,
            // crediting whichever side of the war the house is on.
            int val;
            if(int.TryParse(effortVal, out val))
            {
                SimRulingHouse rh = null;
                if (house == "[questHouse]" || house == "[thisHouse]")
                {
                    CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                    if (quest != null)
                    {
                        rh = quest.HouseAssociatedWithQuest;
                    }
                }
                else if (house == "[otherHouse]" || house == "[atWarWithLocalHouse]")
                {
                    CachedQuest quest = dialogueContainer.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest;
                    if (quest != null)
                    {
                        rh = quest.HouseNegativelyAssociatedWithQuest;
                    }
                }
                else if (house == "[closestHouse]")
                {
                    rh = GuildManager.Instance.GetCurrentCity()?.Ruler;
                }
                else
                {
                    rh = RealmSimManager.Instance.GetHouse(house);
                }

                //Now that we have the right ruling house, run the modifyWarscore against them
                if(rh != null && rh.AreWeInAWar())
                {
                    WarObject war = RealmSimManager.Instance.GetActiveWar(rh);
                    if(war != null)
                    {
                        bool isAttacker = war.AttackerSide.Contains(rh);
                        war.ModifyWarscore(isAttacker, val);
                        InsertTextIntoScriptedEvent("You have significantly aided the war effort for House "+ rh.HouseNameDisplay +".");
                    }
                }
            }
        }

        [YarnCommand("ModifyFactionRep")]
        public void ModifyFactionRep(string faction, string opinionChangeStr)
        {
            // Positive changes are boosted by the emissary's bonus before rounding; negative ones
            // are applied unscaled. Example: +10 with a 0.2 bonus becomes 12. Unknown faction keys
            // are ignored.
            int opinionChange = -1;
            if (int.TryParse(opinionChangeStr, out opinionChange))
            {
                if (DynamicDataManager.Instance.WorldFactions.ContainsKey(faction))
                {
                    float val = (float)opinionChange;
                    if (val > 0)
                    {
                        val *= 1f + GuildManager.Instance.GuildCouncil.Emissary.FactionRepGainBonus;
                    }
                    val = Utility.RoundToInt(val);
                    DynamicDataManager.Instance.WorldFactions[faction].ReputationWithGuild.ModifyReputation(val);
                    InsertTextIntoScriptedEvent("Gained " + val + Utility.ReputationIcon + " with " + DynamicDataManager.Instance.WorldFactions[faction].DisplayName);
                }
            }
        }

        [YarnCommand("AddOptionalQuest")]
        public void AddOptionalQuest(string tempQuestName, string description)
        {
            TioDungeons.Instance.AddOptionalQuest(tempQuestName, description);
        }

        [YarnCommand("EndOptionalQuest")]
        public void EndOptionalQuest(string tempQuestName, string successString)
        {
            // Success is true for "true" in any case, or "1".
            bool success = successString.ToLowerInvariant() == "true" || successString == "1";

            TioDungeons.Instance.EndOptionalQuest(tempQuestName, success);
        }

        [YarnCommand("AllowOnlyEventsFromQuest")]
        public void AllowOnlyEventsFromQuest(string questName)
        {
            // Names of four characters or fewer are passed on as an empty string, so short
            // placeholders such as "none" all pass the same empty filter.
            if(questName.Length <= 4) { questName = ""; }
            ScriptedDialogueSceneManager.Instance.SetAllowOnlyEventsFromThisQuest(questName);
        }

        [YarnCommand("SetDaysRemainingForTrigger")]
        public void SetDaysRemainingForTrigger(string trigger, string days)
        {
            int daysNum = 0;
            // Applied only when the day count parses. The trigger name goes through the enum
            // parser.
            if(int.TryParse(days, out daysNum))
            {
                ScriptedDialogueSceneManager.Instance.SetDaysRemainingForTrigger(Utility.GetEnumFromString<ScriptedEventTriggers>(trigger), daysNum);
            }
        }

        [YarnCommand("StopMusic")]
        public void StopMusic()
        {
            FModSounds.Instance.StopMusic();
        }

        [YarnCommand("PlayBattleMusic")]
        public void PlayBattleMusic()
        {
            FModSounds.Instance.PlayRegionalSpecificBattleMusic();
        }

        [YarnCommand("PlayRegionalTownMusic")]
        public void PlayRegionalTownMusic()
        {
            FModSounds.Instance.PlayRegionalSpecificMusic(true);
        }

        [YarnCommand("PlayRegionalMusic")]
        public void PlayRegionalMusic()
        {
            FModSounds.Instance.PlayRegionalSpecificMusic();
        }

        /// <summary>
        /// "Battle" plays the region's battle music. Other names are parsed as sound events, and
        /// unknown names are silently ignored.
        /// </summary>
        [YarnCommand("PlayMusic")]
        public void PlayMusic(string name)
        {
            try
            {
                if (name == "Battle")
                {
                    FModSounds.Instance.PlayRegionalSpecificBattleMusic();
                }
                else
                {
                    FModEvents flags = Utility.GetEnumFromString<FModEvents>(name);
                    FModSounds.Instance.PlayMusic(flags);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Adds recruits until the roster reaches num. Each one is the first class still missing
        /// among Guardian, Pugilist and Stormcaller, and Pyrolancer once all three are present.
        /// Example: a roster with only a Guardian and num "4" gains a Pugilist, then a Stormcaller,
        /// then a Pyrolancer. The loop ends only because each AddNewRecruit increases the roster
        /// count.
        /// </summary>
        [YarnCommand("FillMinimumRosterSize")]
        public void FillMinimumRosterSize(string numString)
        {
            int num;
            if(int.TryParse(numString, out num))
            {
                while(GuildManager.Instance.GetRoster().Count < num)
                {
                    List<string> names = new List<string>();
                    foreach(BaseClass toon in GuildManager.Instance.GetRoster())
                    {
                        names.Add(toon.ClassName);
                    }

                    if (!names.Contains("Guardian"))
                    {
                        PlayerBaseClass newToon = new Guardian();
                        newToon.Init(false, "", "", -1);
                        // The contract is backdated by 15 to 79 days, since Range excludes 80.
                        CharacterContract cnt = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newToon), WorldInfo.Instance.CurrentDaySinceStartOfTime - UnityEngine.Random.Range(15, 80), 0);
                        GuildManager.Instance.AddNewRecruit(newToon, cnt);
                    }
                    else if (!names.Contains("Pugilist"))
                    {
                        PlayerBaseClass newToon = new Pugilist();
                        newToon.Init(false, "", "", -1);
                        CharacterContract cnt = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newToon), WorldInfo.Instance.CurrentDaySinceStartOfTime - UnityEngine.Random.Range(15, 80), 0);
                        GuildManager.Instance.AddNewRecruit(newToon, cnt);
                    }
                    else if (!names.Contains("Stormcaller"))
                    {
                        PlayerBaseClass newToon = new Stormcaller();
                        newToon.Init(false, "", "", -1);
                        CharacterContract cnt = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newToon), WorldInfo.Instance.CurrentDaySinceStartOfTime - UnityEngine.Random.Range(15, 80), 0);
                        GuildManager.Instance.AddNewRecruit(newToon, cnt);
                    }
                    else
                    {
                        PlayerBaseClass newToon = new Pyrolancer();
                        newToon.Init(false, "", "", -1);
                        CharacterContract cnt = new CharacterContract(4, CharacterContract.CalculateBaseSalary(newToon), WorldInfo.Instance.CurrentDaySinceStartOfTime - UnityEngine.Random.Range(15, 80), 0);
                        GuildManager.Instance.AddNewRecruit(newToon, cnt);
                    }
                }
            }
        }

        [YarnCommand("RecruitNpc")]
        public void RecruitNpc(string npc)
        {
            // A global NPC registered without a character is given a fresh Guardian named after
            // its data, so any registered NPC can be offered for recruitment.
            EventNpcData npcData = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(npc);
            if(npcData != null && npcData.Character == null)
            {
                npcData.Character = new Guardian();
                npcData.Character.Init(false, npcData.Name, npcData.LastName, -1);
            }

            if (npcData != null && npcData.Character != null)
            {
                GuildManager.Instance.ShowNewRecruitNegotiationsScreen(npcData.Character);
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to recruit an npc but couldn't find any by that name");
            }
        }

        [YarnCommand("RecruitCharacter")]
        public void RecruitCharacter(string index)
        {
            // The index must parse and be inside the involved list. Otherwise the command does
            // nothing.
            int idx = 0;
            if (int.TryParse(index, out idx))
            {
                ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
                if (currentEvent != null)
                {
                    if (idx >= currentEvent.ScriptedEventObject.CharactersInvolved.Count) { return; }
                    GuildManager.Instance.ShowNewRecruitNegotiationsScreen(currentEvent.ScriptedEventObject.CharactersInvolved[idx]);
                }
            }
        }

        [YarnCommand("SkipDeployment")]
        public void SkipDeployment()
        {
            CombatEngineTIO.Instance.DeploymentEnabled = false;
        }

        [YarnCommand("CameraFocus")]
        public void CameraFocus(string character, string waitUntilFinished)
        {
            // The wait flag follows the script argument ("true" in any case, or "1") so that
            // DialogueComplete waits for the camera.
            WaitOnCameraFocusToFinish = waitUntilFinished.ToLowerInvariant() == "true" || waitUntilFinished == "1";
            ScriptedDialogueSceneManager.Instance.FocusCameraOnCharacter(character);
        }

        [YarnCommand("SetFacingRight")]
        public void SetFacingRight(string character)
        {
            BaseUnitStageObject unit = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            unit.SetFacing(true);
        }

        [YarnCommand("SetFacingLeft")]
        public void SetFacingLeft(string character)
        {
            BaseUnitStageObject unit = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            unit.SetFacing(false);
        }

        /// <summary>
        /// Plays the Tempest effect at the unit's feet with both of its sounds, fires the unit's
        /// trigger, then pauses 0.3 seconds so DialogueComplete waits a moment.
        /// </summary>
        [YarnCommand("PlayEffectTempestStrike")]
        public void PlayEffectTempestStrike(string character, string trigger)
        {
            BaseUnitStageObject unit = ScriptedDialogueSceneManager.Instance.GetCharacter(character);

            ScriptedDialogueSceneManager.Instance.PlayAnimationEffect("Tempest", unit.StageObjectFeet.transform.position);
            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestStrike);
            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestHitLanded);
            ScriptedDialogueSceneManager.Instance.SetAnimTrigger(character, trigger);
            AddPause("0.3");
        }

        [YarnCommand("PlayEffectInfernalPillar")]
        public void PlayEffectInfernalPillar(string character, string hexDirection)
        {
            // A right or left direction moves one full cell width. Diagonals move half a cell
            // width and half a cell height. An unmatched direction leaves a zero offset, so both
            // blasts land at the unit's feet.
            BaseUnitStageObject unit = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            HexDirection dir = Utility.GetEnumFromString<HexDirection>(hexDirection);
            Vector3 offset = Vector3.zero;
            switch (dir)
            {
                case HexDirection.RIGHT:
                    offset = new Vector3(CellGrid.WIDTH_OF_CELL, 0);
                    break;
                case HexDirection.DOWN_RIGHT:
                    offset = new Vector3(CellGrid.WIDTH_OF_CELL * 0.5f, -CellGrid.HEIGHT_OF_CELL * 0.5f);
                    break;
                case HexDirection.UP_RIGHT:
                    offset = new Vector3(CellGrid.WIDTH_OF_CELL * 0.5f, CellGrid.HEIGHT_OF_CELL * 0.5f);
                    break;
                case HexDirection.LEFT:
                    offset = new Vector3(-CellGrid.WIDTH_OF_CELL, 0);
                    break;
                case HexDirection.DOWN_LEFT:
                    offset = new Vector3(-CellGrid.WIDTH_OF_CELL * 0.5f, -CellGrid.HEIGHT_OF_CELL * 0.5f);
                    break;
                case HexDirection.UP_LEFT:
                    offset = new Vector3(-CellGrid.WIDTH_OF_CELL * 0.5f, CellGrid.HEIGHT_OF_CELL * 0.5f);
                    break;
            }

            StartCoroutine(_doFloorExplosionAnim(unit.StageObjectFeet.transform.position, offset));
            
        }

        /// <summary>
        /// Two floor explosions, half a second apart: the first one offset away from the unit and
        /// the second two offsets away, so the pillar appears to travel along the direction.
        /// </summary>
        private IEnumerator _doFloorExplosionAnim(Vector3 pos, Vector3 offset)
        {
            ScriptedDialogueSceneManager.Instance.PlayAnimationEffect("FloorExplosion", pos + offset);
            FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillarExplosion);
            yield return new WaitForSeconds(0.5f);
            ScriptedDialogueSceneManager.Instance.PlayAnimationEffect("FloorExplosion", pos + (offset*2.0f));
            FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillarExplosion);
        }

        [YarnCommand("Talk")]
        public void Talk(string character, string text)
        {
            // Wraps the text in a one-line catalyst with no triggers and hands it to the
            // conversation manager above the named unit. An unknown unit shows nothing.
            DynamicDialogueObjectCatalyst cat = new DynamicDialogueObjectCatalyst(new string[] { text }, -1, -1, DialogueTriggerEnum.NONE, DialogueTriggerEnum.NONE, 0, false, "", true, -1, new List<string>(), false, "", new List<RandomDialogueRequirementTags>(), new List<RandomDialogueRequirementTags>(), PartyMakeupEnum.ANY, 0, 1000, null, false, "");
            DynamicDialogueObjectPrepared prep = new DynamicDialogueObjectPrepared(cat);
            BaseUnitStageObject unit = ScriptedDialogueSceneManager.Instance.GetCharacter(character);
            if (unit != null)
            {
                ConversationManager.Instance.StartDynamicDialogue(prep, unit);
            }
        }

        [YarnCommand("NewGameIntroFinishedLoading")]
        public void NewGameIntroFinishedLoading()
        {
            Loader.Instance.DoingIntroLoadingFlow = false;
            Loader.Instance.FadeIn();
        }

        [YarnCommand("StartTutorial")]
        public void StartTutorial(string uniqueId, string tooltip)
        {
            // Short form: it takes the default branch, a plain tutorial tooltip.
            StartTutorial(uniqueId,"","", tooltip);
        }

        [YarnCommand("StartCampingFlow")]
        public void StartCampingFlow()
        {
            // The camping popup appears only when the party still has camps left.
            if (PartyManager.Instance.GetNumTimesWeCanCamp() > 0)
            {
                RestingManager.Instance.ShowPreCampingPopup();
            }
        }

        [YarnCommand("ResetCompanyCharges")]
        public void ResetCompanyCharges()
        {
            foreach(BaseClass a in GuildManager.Instance.GetRoster())
            {
                a.OnFatigueEnded();
            }
        }

        [YarnCommand("StartTutorial")]
        public void StartTutorial(string uniqueId, string tutorialType, string data, string tooltip)
        {
            if (!GuildManager.Instance.TutorialsCompleted.Contains(uniqueId))
            {
                switch (tutorialType)
                {
                    case "RequireTravelTo":
                        string specificCity = data;
                        DynamicDialogueManager.Instance.ForcePlayDialogue(tooltip, 0);
                        WorldMap wMap = WorldInfo.Instance.WorldMap;
                        wMap.DestinationsAllowedTravel = new List<string>();
                        wMap.DestinationsAllowedTravel.Add(specificCity);
                        break;
                    case "EndPrologue":
                        //Step 1 make sure we FORCE a certain town to have quests available 
                        GuildManager.Instance.GetCurrentCity().PrepareToPopulateWithNewQuests();
                        //Step 2 unleash them as we dont want just Goldmoor available for selection anymore...
                        WorldInfo.Instance.WorldMap.DestinationsAllowedTravel = new List<string>();
                        break;
                    default:
                        TutorialTooltip.CreateTutorialTooltip(tooltip, "Tutorial", null, false, uniqueId);
                        break;
                }
                GuildManager.Instance.MarkTutorialDone(uniqueId);
            }
        }


        [YarnCommand("ShowAdvisorMessage")]
        public void ShowAdvisorMessage(string title, string subTitle, string message, string button0Text)
        {
            // Each shorter overload fills the missing buttons with empty text. The single-button
            // form defaults its action to "close".
            ShowAdvisorMessage(title,subTitle,message, button0Text,"close", "", "", "", "");
        }

        [YarnCommand("ShowAdvisorMessage")]
        public void ShowAdvisorMessage(string title, string subTitle, string message, string button0Text, string button0Action)
        {
            ShowAdvisorMessage(title, subTitle, message, button0Text, button0Action, "", "", "", "");
        }

        [YarnCommand("ShowAdvisorMessage")]
        public void ShowAdvisorMessage(string title, string subTitle, string message, string button0Text, string button0Action, string button1Text, string button1Action)
        {
            ShowAdvisorMessage(title, subTitle, message, button0Text, button0Action, button1Text, button1Action, "", "");
        }

        [YarnCommand("ShowAdvisorMessage")]
        public void ShowAdvisorMessage(string title, string subTitle, string message, string button0Text, string button0Action, string button1Text, string button1Action, string button2Text, string button2Action)
        {
            AdvisorMessage.CreateAdvisorMessage(title, subTitle, message, button0Text, button0Action, button1Text, button1Action, button2Text, button2Action);
        }

        [YarnCommand("ShowTutorialMessage")]
        public void ShowTutorialMessage(string title, string message)
        {
            TutorialTooltip.CreateTutorialTooltip(message, title);
        }

        /// <summary>
        /// The shorthand objective commands all target the "primary" objective of whichever quest
        /// the full overload resolves.
        /// </summary>
        [YarnCommand("SetPrimaryQuestObjectiveComplete")]
        public void SetPrimaryQuestObjectiveComplete()
        {
            UpdateQuestObjective("", "primary", "success", "");
        }

        [YarnCommand("SetPrimaryQuestObjectiveComplete")]
        public void SetPrimaryQuestObjectiveComplete(string description)
        {
            UpdateQuestObjective("", "primary", "success", description);
        }

        [YarnCommand("UpdateQuestObjectiveText")]
        public void UpdateQuestObjectiveText(string text)
        {
            UpdateQuestObjective("", "primary", "active", text);
        }

        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string status)
        {
            UpdateQuestObjective("", "primary", status, "");
        }

        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string idName, string status)
        {
            UpdateQuestObjective("", idName, status, "");
        }

        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string idName, string status, string description)
        {
            UpdateQuestObjective("", idName, status, description);
        }

        /// <summary>
        /// With no quest name, the quest being run in a dungeon is used first, then the open
        /// panel's quest. Statuses are matched case-insensitively against the enum names, and
        /// unknown statuses count as ACTIVE.
        /// </summary>
        [YarnCommand("UpdateQuestObjective")]
        public void UpdateQuestObjective(string questName, string idName, string status, string description)
        {
            status = status.ToLowerInvariant();


            if (questName == "")
            {
                if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
                {
                    questName = PartyManager.Instance.CurrentlActiveQuestBeingRun;
                }
                if (questName == "" && GetCurrentScriptedSceneUiPanel() != null && GetCurrentScriptedSceneUiPanel().AssociatedQuest != null)
                {
                    questName = GetCurrentScriptedSceneUiPanel().AssociatedQuest.Quest.NodeName;
                }
            }
            CachedQuest realQuest = GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(questName);
            if (realQuest != null)
            {
                bool objectiveAlreadyExists = false;

                QuestObjectiveStatus qstatus = QuestObjectiveStatus.ACTIVE;
                if (status == QuestObjectiveStatus.ACTIVE.ToString().ToLowerInvariant())
                {
                    qstatus = QuestObjectiveStatus.ACTIVE;
                }
                else if (status == QuestObjectiveStatus.FAILED.ToString().ToLowerInvariant())
                {
                    qstatus = QuestObjectiveStatus.FAILED;
                }
                else if (status == QuestObjectiveStatus.SUCCESS.ToString().ToLowerInvariant())
                {
                    qstatus = QuestObjectiveStatus.SUCCESS;
                }

                foreach (QuestObjective qObj in realQuest.Objectives)
                {
                    if (qObj.UniqueId == idName)
                    {
                        objectiveAlreadyExists = true;
                        // A manual turn-in quest switches to COMPLETE_BUT_STILL_ACTIVE when its
                        // primary objective changes to a new non-active status, so the player
                        // still has to hand it in.
                        if (idName == "primary" && qstatus != QuestObjectiveStatus.ACTIVE && qObj.Status != qstatus && realQuest.Quest.TurnInType == QuestTurnInType.REQUIRES_MANUAL_TURN_IN)
                        {
                            realQuest.CurrentQuestState = QuestState.COMPLETE_BUT_STILL_ACTIVE;
                        }
                        qObj.Status = qstatus;
                        // With no description, a SUCCESS status adds the "[Complete]" prefix and
                        // any other status adds "[Failed]". The Contains check keeps either prefix
                        // from being added twice.
                        if (description == "")
                        {
                            if (qstatus == QuestObjectiveStatus.SUCCESS)
                            {
                                if (!qObj.ShortDescription.Contains("[Complete]"))
                                {
                                    qObj.ShortDescription = "[Complete] " + qObj.ShortDescription;
                                }
                            }
                            else
                            {
                                if (!qObj.ShortDescription.Contains("[Failed]"))
                                {
                                    qObj.ShortDescription = "[Failed] " + qObj.ShortDescription;
                                }
                            }
                        }
                        else
                        {
                            qObj.ShortDescription = description;
                        }
                        break;
                    }
                }

                // Objectives are created only when both an id and a description are given, so a
                // status update for an unknown id without text is dropped.
                if (!objectiveAlreadyExists && description != "" && idName != "")
                {
                    QuestObjective qObj = new QuestObjective();
                    qObj.ShortDescription = description;
                    qObj.Status = qstatus;
                    qObj.UniqueId = idName;
                    realQuest.AddObjective(qObj);
                }


                // Raised whenever the quest was found, even if no objective changed, so quest UIs
                // refresh.
                EventManager.Instance.TriggerUpdateQuest(realQuest);
            }
        }

        [YarnCommand("ExitCity")]
        public void ExitCity()
        {
            CityViewerController.Instance.ExitCity();
        }

        [YarnCommand("GivePillageRewards")]
        public void GivePillageRewards()
        {
            // The amount depends on $PillagedFrom, as set by PillageCity. Upper bounds are
            // exclusive, so civilians yield 750 to 999, nobles 1000 to 1499, and any other value
            // 1500 to 1999.
            string pillagedFrom = GetVariable("$PillagedFrom");
            int amt = 0;
            if (pillagedFrom == "civilians")
            {
                amt = UnityEngine.Random.Range(750, 1000);
            }
            else if (pillagedFrom == "nobles")
            {
                amt = UnityEngine.Random.Range(1000, 1500);
            }
            else
            {
                amt = UnityEngine.Random.Range(1500, 2000);
            }

            GuildManager.Instance.ModifyGold(amt,GuildManager.GoldOriginType.Stolen);
            InsertTextIntoScriptedEvent("Stole " + amt + Utility.CoinAbbrev);
        }

        [YarnCommand("PillageCity")]
        public void PillageCity(string args)
        {
            //Check first specifically for "none" as that means the bounty expired and we want no neg consequences for the party
            if (args.ToLowerInvariant() == "none")
            {
                VariableStorage.SetValue("$PillagedFrom", "none");
            }
            else
            {
                float perceptionCheck = 70f;

                //Possibly give an edge if players have trained in Scouting/scout perception or some such...Maybe some gear/upgrade too..
                perceptionCheck -= (GuildManager.Instance.Upgrades.GetScoutingPerceptionBonus() + GuildManager.Instance.Upgrades.GetDetectAmbushBonus()) * 0.5f;

                // Civilians cost 30 citizen reputation and scale the chance by 0.75. Nobles cost
                // 30 with the ruling house. Any other target costs both and scales the chance by
                // 1.2. Example: combined bonuses of 20 give 60, and robbing civilians then gives
                // 45.
                if (args.ToLowerInvariant() == "civilians")
                {
                    AddCitizenToGuildOpinion(GuildManager.Instance.GetCurrentCity().UniqueId, "-30");
                    VariableStorage.SetValue("$PillagedFrom", "civilians");
                    perceptionCheck *= 0.75f;
                }
                else if (args.ToLowerInvariant() == "nobles")
                {
                    AddHouseToGuildOpinion(GuildManager.Instance.GetCurrentCity().Ruler.UNIQUE_ID, "-30");
                    VariableStorage.SetValue("$PillagedFrom", "nobles");
                }
                else
                {
                    AddCitizenToGuildOpinion(GuildManager.Instance.GetCurrentCity().UniqueId, "-30");
                    AddHouseToGuildOpinion(GuildManager.Instance.GetCurrentCity().Ruler.UNIQUE_ID, "-30");
                    perceptionCheck *= 1.2f;
                    VariableStorage.SetValue("$PillagedFrom", "all");
                }

                // The roll is 0 to 99 inclusive compared with <=, so a 45 chance is met by 46
                // rolls. The result is stored as the text "true" or "false".
                if (UnityEngine.Random.Range(0, 100) <= perceptionCheck)
                {
                    VariableStorage.SetValue("$WasFound", "true");
                }
                else
                {
                    VariableStorage.SetValue("$WasFound", "false");
                }
            }
        }

        [YarnCommand("ForceAmbushed")]
        public void ForceAmbushed()
        {
            CombatEngineTIO.Instance.ForcingAmbush = "WasAmbushed";
        }

        [YarnCommand("StartCombat")]
        public void StartCombat(string whoAmbushed)
        {
            // Only the two recognised values force an ambush. Anything else starts combat without
            // forcing one.
            if (whoAmbushed == "WasAmbushed" || whoAmbushed == "WeAmbushed")
            {
                CombatEngineTIO.Instance.ForcingAmbush = whoAmbushed;
            }
            StartCombat();
        }

        [YarnCommand("StartDebugCombatEncounter")]
        public void StartDebugCombatEncounter()
        {
            CreateBattleEncounter(ConsoleInitializer.DebugBattleEncounter);
        }

        [YarnCommand("StartCombat")]
        public void StartCombat()
        {
            // Closes any open camp first and records whether one was open, then builds the
            // encounter from the active quest's enemy group.
            RestingManager.Instance.WereWeCamping = RestingManager.Instance.CloseCampIfUp();
            CreateBattleEncounter(QuestEngine.Instance.CurrentlyActiveQuest.EnemyCategoryGroup);
        }

        /// <summary>
        /// Handles the command name spelled without the second "e", so scripts using either
        /// spelling reach the same encounter builder.
        /// </summary>
        [YarnCommand("CreateBattlEncounter")]
        public void CreateBattlEncounter(string combatGrouping)
        {
            CreateBattleEncounter(combatGrouping);
        }

        [YarnCommand("CreateBattleEncounter")]
        public void CreateBattleEncounter(string combatGrouping)
        {
            // Each enemy of the chosen group is spawned through AddNPC with combat on, so an event
            // panel must be open.
            CombatEncounter.AllowDifficultyAdjusting = true;
            CombatGroupEnemyData groupData = CombatEncounterManager.Instance.GetEncounter(combatGrouping, false);
            foreach (EnemyIds id in CombatEncounterManager.Instance.GetEnemyIdsFromDataForBattle(groupData))
            {
                AddNPC(id.ToString(), "true");
            }
        }

        [YarnCommand("AddNumToEncounter")]
        public void AddNumToEncounter(string extra)
        {
            // An unparsable count resets ExtraUnits to 0 rather than leaving the previous value.
            int num = 0;
            if(!int.TryParse(extra, out num))
            {
                num = 0;
            }

            CombatEncounter.ExtraUnits = num;
        }

        /// <summary>
        /// Same as CreateBattleEncounter but with the boss flag set, and it switches the event's
        /// battle music to the boss theme.
        /// </summary>
        [YarnCommand("CreateBossEncounter")]
        public void CreateBossEncounter(string combatGrouping)
        {
            CombatEncounter.AllowDifficultyAdjusting = true;
            CombatGroupEnemyData groupData = CombatEncounterManager.Instance.GetEncounter(combatGrouping, true);
            foreach (EnemyIds id in CombatEncounterManager.Instance.GetEnemyIdsFromDataForBattle(groupData))
            {
                AddNPC(id.ToString(), "true");
            }
            NpcEventManager.Instance.CurrentEvent.SetMusicForBattle(FModEvents.BossTheme);
        }

        [YarnCommand("CreateBossEncounter")]
        public void CreateBossEncounter()
        {
            // Without an active quest there is no group to use, so only an error is logged.
            if(QuestEngine.Instance.CurrentlyActiveQuest != null)
            {
                CreateBossEncounter(QuestEngine.Instance.CurrentlyActiveQuest.EnemyCategoryGroup);
            }
            else
            {
                UnityEngine.Debug.LogError("Tried to start a boss encounter but couldn't find a group");
            }
        }

        //goes to the next event
        [YarnCommand("GoToNextEvent")]
        public void GoToNextEvent(string eventToPlay)
        {
            // Runs as a coroutine because it has to wait for the dungeon map to go idle before it
            // can move.
            StartCoroutine(_gotoNextTile(eventToPlay));
        }

        private IEnumerator _gotoNextTile(string eventToPlay)
        {
            // Game time runs ten times faster until the map is idle, and is then restored. The
            // forced exit after combat is off during the move and on again afterwards.
            PartyManager.Instance.ForceExitAfterCombat = false;
            Time.timeScale = 10;
            while (!TioDungeons.Instance.MapManager.IsIdle)
            {
                yield return null;
            }

            Time.timeScale = 1;
            var currentTile = TioDungeons.Instance.MapManager.CurrentTile;
            TioDungeonTile selectedTile = null;
            // Only the first neighbouring tile the party has not visited is used. It is flagged to
            // play the named event and then moved to. If every neighbour has been visited, nothing
            // happens.
            foreach (TioDungeonTile tile in TioDungeons.Instance.MapManager.GetNeighborTiles(currentTile))
            {
                if (tile != null && !tile.TileObject.hasPartyVisitedHere)
                {
                    selectedTile = tile;
                    selectedTile.TileObject.showScriptedEvents = true;
                    selectedTile.TileObject.scriptedEventName = eventToPlay;
                    TioDungeons.Instance.CurHighlightedTile = selectedTile;
                    TioDungeons.Instance.IfCanMoveToTileThenDo();
                    break;
                }
            }
            PartyManager.Instance.ForceExitAfterCombat = true;
        }

        [YarnCommand("UpdateTurnInLocation")]
        public void UpdateTurnInLocation(string location)
        {
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            if (ui != null && ui.AssociatedQuest != null)
            {
                // "origin" means the quest's own city. Any other value is stored as given.
                if (location == "origin")
                {
                    location = ui.AssociatedQuest.CityAssociatedWithQuest.UniqueId;
                }
                ui.AssociatedQuest.TurnInLocation = location;
            }
        }

        [YarnCommand("ForceScourge")]
        public void ForceScourge(string place)
        {
            RealmSimManager.Instance.ScourgeDragonManager.ForceScourge(place);
        }

        [YarnCommand("ForceScourge")]
        public void ForceScourge()
        {
            RealmSimManager.Instance.ScourgeDragonManager.ForceScourge();
        }

        [YarnCommand("LockoutTownQuests")]
        public void LockoutTownQuests(string val)
        {
            // Only the exact string "true" locks the quests. Any other value unlocks them.
            QuestEngine.Instance.LockoutTownQuests = val == "true";
        }

        [YarnCommand("IncreaseGoldReward")]
        public void IncreaseGoldReward(string amount)
        {
            float amntFloat = 0;
            // The factor multiplies the open quest's gold reward, then the result is rounded.
            // Example: "1.5" on 200 gives 300, and a factor below 1 lowers the reward.
            if (float.TryParse(amount, out amntFloat))
            {
                ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
                if (ui != null && ui.AssociatedQuest != null)
                {
                    ui.AssociatedQuest.Rewards.goldReward = Utility.RoundToInt(ui.AssociatedQuest.Rewards.goldReward * amntFloat);
                }
            }
        }

        [YarnCommand("LeaveCompanyBadTerms")]
        public void LeaveCompanyBadTerms(string index)
        {
            int idx = 0;
            // Posts the departure line and then removes the involved character at the index.
            // Out-of-range indexes are ignored.
            if (int.TryParse(index, out idx))
            {
                ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
                if (currentEvent != null)
                {
                    if (idx >= currentEvent.ScriptedEventObject.CharactersInvolved.Count) { return; }
                    InsertTextIntoScriptedEvent(currentEvent.ScriptedEventObject.CharactersInvolved[idx].CharacterInfo.FirstName + " has left " + GuildManager.Instance.GuildName);
                    currentEvent.ScriptedEventObject.CharactersInvolved[idx].LeaveGuild(RetiredState.LEFT_GUILD_BAD_TERMS);
                }
            }
        }

        [YarnCommand("SetTimeOfDayNoon")]
        public void SetTimeOfDayNoon()
        {
            // The no-argument forms reset the lighting after the event. The string forms reset
            // only for the exact text "true".
            SetTimeOfDayNoon("true");
        }

        [YarnCommand("SetTimeOfDayNoon")]
        public void SetTimeOfDayNoon(string resetAfterEvent)
        {
            bool resetIt = resetAfterEvent == "true";

            // Noon tweens the world light intensity to 1, evening to 0.6 and night to 0.25.
            StartCoroutine(_animateGlobalLights(1f, resetIt));
        }

        [YarnCommand("SetTimeOfDayEvening")]
        public void SetTimeOfDayEvening()
        {
            SetTimeOfDayEvening("true");
        }

        [YarnCommand("SetTimeOfDayEvening")]
        public void SetTimeOfDayEvening(string resetAfterEvent)
        {
            bool resetIt = resetAfterEvent == "true";
            StartCoroutine(_animateGlobalLights(0.6f,resetIt));
        }

        [YarnCommand("SetTimeOfDayNight")]
        public void SetTimeOfDayNight()
        {
            SetTimeOfDayNight("true");
        }

        [YarnCommand("SetTimeOfDayNight")]
        public void SetTimeOfDayNight(string resetAfterEvent)
        {
            bool resetIt = resetAfterEvent == "true";
            StartCoroutine(_animateGlobalLights(0.25f, resetIt));
        }

        [YarnCommand("TriggerGameOver")]
        public void TriggerGameOver()
        {
            // The default message names the guild.
            TriggerGameOver("Your oath has been severed, and with it the end to your time as the leader of " + GuildManager.Instance.GuildName + ".");
        }

        [YarnCommand("TriggerGameOver")]
        public void TriggerGameOver(string message)
        {
            GameSceneManager.Instance.LoadGameOverScene(message);
        }

        [YarnCommand("AddWorldEventsBetweenCities")]
        public void AddWorldEventsBetweenCities(string startCity, string endCity, string events, string id, string metaData)
        {
            // The quest and the other inputs are cached in fields because the pathfinding callback
            // receives no arguments.
            cachedQuestForCommand = GetCurrentScriptedSceneUiPanel().AssociatedQuest;
            idForCommand = id;
            metaDataForCommand = metaData;

            if (startCity == "origin" || startCity == "here" || startCity == "closest")
            {
                startCity = GuildManager.Instance.GetCurrentCity().UniqueId;
            }
            else if (startCity == "nearby" || startCity == "shortDistance")
            {
                startCity = CityDetails.GetCityWithinDistanceOfX(GuildManager.Instance.GetCurrentCity(), 1).UniqueId;
            }
            else if (startCity == "questTown" || startCity == "questCity")
            {
                startCity = cachedQuestForCommand.CityAssociatedWithQuest.UniqueId;
            }

            if (endCity == "origin" || endCity == "here" || endCity == "closest")
            {
                endCity = GuildManager.Instance.GetCurrentCity().UniqueId;
            }
            else if (endCity == "nearby" || endCity == "shortDistance")
            {
                endCity = CityDetails.GetCityWithinDistanceOfX(GuildManager.Instance.GetCurrentCity(), 1).UniqueId;
            }
            else if (endCity == "questTown" || endCity == "questCity")
            {
                endCity = cachedQuestForCommand.CityAssociatedWithQuest.UniqueId;
            }
            else if (endCity == "destinationCity")
            {
                endCity = RealmSimManager.Instance.GetCityDetails(cachedQuestForCommand.TurnInLocation).UniqueId;
            }

            CityStageObject startObj = RealmSimManager.Instance.GetCityDetails(startCity).stageObject;
            CityStageObject endObj = RealmSimManager.Instance.GetCityDetails(endCity).stageObject;
            cachedEventsForCommand = new List<string>(events.Trim().Split(','));
            // Inside a dungeon the world map is switched on and recentred, with its light off, so
            // pathfinding has a map to run on. FoundOurPath switches it back afterwards.
            if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                WorldInfo.Instance.WorldMap.GlobalLight.gameObject.SetActive(false);
                WorldInfo.Instance.WorldMap.transform.parent.gameObject.SetActive(true);
                WorldInfo.Instance.WorldMap.transform.position = new Vector3(0, 0, 0);
            }

            CityStageObject.FindPathBetweenTwoCities(startObj, endObj, new EventManager.PathfindingComplete(FoundOurPath), oldParentListForCommand);
        }

        private void FoundOurPath()
        {
            // Restores the parents recorded by the pathfinder, pairing each object found with the
            // recorded parent at the same index. It then unsubscribes from the completion event.
            TravelDestinationObj[] oldDestinations = FindObjectsOfType(typeof(TravelDestinationObj)) as TravelDestinationObj[];
            for (int idx = 0; idx < oldDestinations.Length; idx++)
            {
                if(oldDestinations[idx] != this)
                {
                    oldDestinations[idx].transform.SetParent(oldParentListForCommand[idx], true);
                }
            }
            //This is obviously a hardset name...naming convention should be universal
            GameObject.Find("_SEA").transform.SetParent(WorldInfo.Instance.WorldMap.PathNodesParent, true);
            EventManager.Instance.OnPathfindingComplete -= new EventManager.PathfindingComplete(FoundOurPath);

            // Keeps only path nodes whose TravelPathNode cannot be clicked to travel to, so
            // markers are placed on the path itself rather than on destinations.
            List<Pathfinding.GraphNode> pathNodeList = RealmSimManager.Instance.InvisibleDistanceMarker.CurrentNodePath;

            List<TravelPathNode> travelPathNodes = new List<TravelPathNode>();
            for (int i = 0; i < pathNodeList.Count; i++)
            {
                Pathfinding.PointNode cur = pathNodeList[i] as Pathfinding.PointNode;
                if (cur.gameObject != null)
                {
                    TravelPathNode tNode = cur.gameObject.GetComponent<TravelPathNode>();
                    if (tNode != null && tNode.CanClickToTravelTo == false)
                    {
                        travelPathNodes.Add(tNode);
                    }
                }
            }

            if (travelPathNodes.Count > 0)
            {
                TravelDestinationObj newObject;

                //Setup metaData of this event to see if we want it destroyed upon arrival at destination or not
                bool didntFinddontDestroy = !metaDataForCommand.Contains("dontDestroyOnArrival");

                //Determine how we will put it in the world...either just randomly at any tile or tiles, or proportionally to the path traveled (wither at middle or closer to end or closer to start).
                if (metaDataForCommand.Contains("middle") || metaDataForCommand.Contains("closeToEnd"))
                {
                    // The divisor sets how far along the remaining path each marker goes: 2 for
                    // "middle", 1.35 for "closeToEnd" and 3.5 for "closeToStart".
                    float middleDiv = 2f;
                    if (metaDataForCommand.Contains("closeToEnd"))
                    {
                        middleDiv = 1.35f;
                    }
                    else if (metaDataForCommand.Contains("closeToStart"))
                    {
                        middleDiv = 3.5f;
                    }

                    for (int idx = 0; idx < cachedEventsForCommand.Count; idx++)
                    {
                        // After each marker, the nodes before it are removed, so the next marker
                        // is measured along what is left. Example: 12 nodes in middle mode put the
                        // first marker at index 6, leave 6 nodes, and put the next at index 3.
                        int half = Mathf.Min(Utility.RoundToInt(travelPathNodes.Count / middleDiv), travelPathNodes.Count - 1);
                        if (half == 0)
                        {
                            UnityEngine.Debug.LogError("Trying to populate the world with events but we dont have anywhere to put this one!");
                            if (travelPathNodes.Count > 2)
                            {
                                newObject = WorldInfo.Instance.WorldMap.CreateDestination(travelPathNodes[2].transform.position, cachedEventsForCommand[idx], idForCommand + idx, didntFinddontDestroy, metaDataForCommand);
                                travelPathNodes.RemoveRange(2, half);
                            }
                            else
                            {
                                newObject = WorldInfo.Instance.WorldMap.CreateDestination(travelPathNodes[0].transform.position + new Vector3(150, 150, 0), cachedEventsForCommand[idx], idForCommand + idx, didntFinddontDestroy, metaDataForCommand);
                                travelPathNodes.RemoveRange(0, half);
                            }
                        }
                        else
                        {
                            newObject = WorldInfo.Instance.WorldMap.CreateDestination(travelPathNodes[half].transform.position, cachedEventsForCommand[idx], idForCommand + idx, didntFinddontDestroy, metaDataForCommand);
                            travelPathNodes.RemoveRange(0, half);
                        }
                    }
                }
                else
                {
                    // Without a placement keyword, the nodes are shuffled and each takes the next
                    // event in order until the events run out. Extra events are left unplaced when
                    // the path is shorter.
                    Utility.Shuffle(travelPathNodes);
                    for (int idx = 0; idx < travelPathNodes.Count; idx++)
                    {
                        if (cachedEventsForCommand.Count == 0) { break; }

                        newObject = WorldInfo.Instance.WorldMap.CreateDestination(travelPathNodes[idx].transform.position, cachedEventsForCommand[0], idForCommand + idx, didntFinddontDestroy, metaDataForCommand);
                        cachedEventsForCommand.RemoveAt(0);
                    }
                }
            }
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                WorldInfo.Instance.WorldMap.transform.parent.gameObject.SetActive(false);
                WorldInfo.Instance.WorldMap.transform.position = new Vector3(0, 0, 0);
                WorldInfo.Instance.WorldMap.GlobalLight.gameObject.SetActive(true);
            }
        }

        private IEnumerator _animateGlobalLights(float newVal, bool resetBackAfterEvent)
        {
            // Saves the starting intensity for the optional reset, and waits a frame before
            // changing anything.
            float val = WorldInfo.Instance.WorldMap.GlobalLight.intensity;
            yield return null;
            // City lights come on for any target below full brightness.
            WorldInfo.Instance.WorldMap.SetCityLights(newVal < 1f);
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            // The change is a linear two-second tween, with the light updated every frame.
            tween.Start(val, newVal, 2f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                WorldInfo.Instance.WorldMap.GlobalLight.intensity = tween.CurrentValue;
                yield return null;
            }

            if (resetBackAfterEvent)
            {
                
                // The reset checks every half second and starts only once the game has left the
                // ScriptedEvent state, then tweens back to the saved intensity.
                while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                tween = new TinyTween.FloatTween();
                tween.Start(WorldInfo.Instance.WorldMap.GlobalLight.intensity, val, 2f, TinyTween.ScaleFuncs.Linear);
                while (tween.State == TinyTween.TweenState.Running)
                {
                    tween.Update(Time.deltaTime);
                    WorldInfo.Instance.WorldMap.GlobalLight.intensity = tween.CurrentValue;
                    yield return null;
                }
                WorldInfo.Instance.WorldMap.SetCityLights(val < 1f);
            }
        }

        [YarnCommand("LeaveCompanyGoodTerms")]
        public void LeaveCompanyGoodTerms(string index)
        {
            int idx = 0;
            // Same flow as LeaveCompanyBadTerms, but the character leaves on good terms.
            if (int.TryParse(index, out idx))
            {
                ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
                if (currentEvent != null)
                {
                    if (idx >= currentEvent.ScriptedEventObject.CharactersInvolved.Count) { return; }
                    InsertTextIntoScriptedEvent(currentEvent.ScriptedEventObject.CharactersInvolved[idx].CharacterInfo.FirstName + " has left " + GuildManager.Instance.GuildName);
                    currentEvent.ScriptedEventObject.CharactersInvolved[idx].LeaveGuild(RetiredState.LEFT_GUILD_GOOD_TERMS);
                }
            }
        }

        [YarnCommand("AdjustCharacterLoyalty")]
        public void AdjustCharacterLoyalty(string index, string value)
        {
            int realVal = 0;
            int idx = 0;
            if (int.TryParse(value, out realVal))
            {
                // An index containing "CharacterWithTrait" is read from the $CharacterWithTrait
                // variable, so a script can target a character it found earlier. Otherwise the
                // text must be an index.
                if(index.Contains("CharacterWithTrait"))
                {
                    if(!int.TryParse(GetVariable("$CharacterWithTrait"), out idx)) { return; }
                }
                else if (!int.TryParse(index, out idx)) { return; }
                
                ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
                if (currentEvent != null)
                {
                    if (idx >= currentEvent.ScriptedEventObject.CharactersInvolved.Count) { return; }
                    if (realVal > 0)
                    {
                        InsertTextIntoScriptedEvent("Gained " + Utility.LoyaltyIcon + " with " + currentEvent.ScriptedEventObject.CharactersInvolved[idx].CharacterInfo.FirstName);
                    }
                    else if (realVal < 0)
                    {
                        InsertTextIntoScriptedEvent("Lost " + Utility.LoyaltyIcon + " with " + currentEvent.ScriptedEventObject.CharactersInvolved[idx].CharacterInfo.FirstName);
                    }
                    currentEvent.ScriptedEventObject.CharactersInvolved[idx].AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, realVal);
                }
            }
        }

        [YarnCommand("AdjustCompanyLoyalty")]
        public void AdjustCompanyLoyalty(string value)
        {
            float realVal = 0;
            // Applies the change to every roster member and then posts one summary line with the
            // absolute amount.
            if (float.TryParse(value, out realVal))
            {
                foreach(BaseClass bc in GuildManager.Instance.GetRoster())
                {
                    bc.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, realVal);
                }

                if (realVal > 0)
                {
                    InsertTextIntoScriptedEvent("Everyones loyalty increased by " + Utility.LoyaltyIcon + realVal);
                }
                else
                {
                    InsertTextIntoScriptedEvent("Everyones loyalty decreased by " + Utility.LoyaltyIcon + (realVal*-1));
                }
            }
        }

        [YarnCommand("SimulateDays")]
        public void SimulateDays(string days)
        {
            // The two-argument form pauses the script, posts the message and runs the simulation
            // without a loading screen. The three-argument form enables one only for the exact
            // text "true".
            SimulateDays(days, "");
        }

        [YarnCommand("SimulateDays")]
        public void SimulateDays(string days, string message)
        {
            int theDays;
            if(int.TryParse(days, out theDays))
            {
                ForceScriptToPause = true;
                InsertTextIntoScriptedEvent(message);
                StartCoroutine(_runSimForDays(theDays, false));
            }
        }

        [YarnCommand("SimulateDays")]
        public void SimulateDays(string days, string message, string showLoadingScreen)
        {
            int theDays;
            if (int.TryParse(days, out theDays))
            {
                ForceScriptToPause = true;
                InsertTextIntoScriptedEvent(message);
                StartCoroutine(_runSimForDays(theDays, showLoadingScreen == "true"));
            }
        }

        /// <summary>
        /// Waits for the event panel to stop animating, spawns the days-passing animation on the
        /// canvas, and resumes the script only once that object has destroyed itself.
        /// </summary>
        private IEnumerator _runSimForDays(int days, bool showLoadingscreen)
        {
            int startDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

            //close the current event if its still open
            if(GetCurrentScriptedSceneUiPanel() != null)
            {
                while(GetCurrentScriptedSceneUiPanel().IsAnimating())
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/DaysPassAnim/DaysPassAnim.prefab", BundleEnum.Prefabs), Vector3.zero, Quaternion.identity);
            go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
            go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

            go.GetComponent<DaysPassAnim>().ShowAnimAndSimDays(days);
            go.GetComponent<DaysPassAnim>().FadeOutToLoadingScreen = showLoadingscreen;

            // Unity's null check turns true once the animation object is destroyed, which is what
            // ends this wait.
            while (go != null)
            {
                yield return null;
            }

            ForceScriptToPause = false;
        }

        [YarnCommand("AdjustLoyaltyBasedOnFondnessFor")]
        public void AdjustLoyaltyBasedOnFondnessFor(string index, string value)
        {
            int realVal = 0;
            int idx = 0;
            if (int.TryParse(value, out realVal))
            {
                if (int.TryParse(index, out idx))
                {
                    ScriptedSceneUiPanel currentEvent = GetCurrentScriptedSceneUiPanel();
                    if (currentEvent != null)
                    {
                        if (idx >= currentEvent.ScriptedEventObject.CharactersInvolved.Count) { return; }
                        BaseClass theGuy = currentEvent.ScriptedEventObject.CharactersInvolved[idx];
                        foreach (BaseClass bc in GuildManager.Instance.GetRoster())
                        {
                            if (bc != theGuy)
                            {
                                if (bc.GetRelationShip(theGuy.UNIQUE_ID).Status >= RelationshipStatus.FRIENDS)
                                {
                                    bc.AdjustLoyalty(LoyaltyEvents.UniqueScriptedEvent, realVal);
                                }
                            }
                        }
                    }
                }
            }
        }

        [YarnCommand("AllowDungeonEventToTriggerAgain")]
        public void AllowDungeonEventToTriggerAgain()
        {
            ScriptedSceneUiPanel ui = GetCurrentScriptedSceneUiPanel();
            if (ui != null)
            {
                string idForEvent = ui.ScriptedEventObject.EventNameId;
                // Re-enables scripted events on the current dungeon tile, so events can fire there
                // again.
                TioDungeons.Instance.CurrentTile.mTileObject.showScriptedEvents = true;
            }
        }

        [YarnCommand("SetVariableRandomNumber")]
        public void SetVariableRandomNumber(string variableName, string low, string high)
        {
            int lowNum = 0;
            if(!int.TryParse(low, out lowNum))
            {
                return;
            }
            int highNum = 0;
            if (!int.TryParse(high, out highNum))
            {
                return;
            }
            // The variable name is given without the "$" and gets the prefix here. The high bound
            // is exclusive. Example: "Roll","1","7" stores a value from 1 to 6 in $Roll.
            VariableStorage.SetValue("$"+variableName, UnityEngine.Random.Range(lowNum,highNum));
        }

        [YarnCommand("HealParty")]
        public void HealParty(string amount)
        {
            int healVal = 0;
            if(int.TryParse(amount, out healVal))
            {
                foreach(BaseClass toon in PartyManager.Instance.GetCurrentAliveParty())
                {
                    toon.HealSelf(healVal);
                }
            }
        }

        [YarnCommand("DamageParty")]
        public void DamageParty(string amount)
        {
            int damageVal = 0;
            if (int.TryParse(amount, out damageVal))
            {
                foreach (BaseClass toon in PartyManager.Instance.GetCurrentAliveParty())
                {
                    toon.ModifyHP(-damageVal,false);
                }
            }
        }

        [YarnCommand("ShakeScreen")]
        public void ShakeScreen(string length, string intensity)
        {
            float l, i;
            // Needs a current NPC event, because the shake writes that event's camera position.
            if(NpcEventManager.Instance.CurrentEvent != null && float.TryParse(length, out l) && float.TryParse(intensity, out i))
            {
                StartCoroutine(_shakeScreen(l,i));
            }
        }

        [YarnCommand("FadeOutScreen")]
        public void FadeOutScreen()
        {
            // Both flags stay raised until the fade's completion callback clears them. This holds
            // RunLine and RunOptions (through ForceScriptToPause) and DialogueComplete (through
            // WaitOnPauseToFinish).
            WaitOnPauseToFinish = true;
            ForceScriptToPause = true;
            Loader.Instance.FadeOut(DoneDoingFade);
        }

        [YarnCommand("FadeInScreen")]
        public void FadeInScreen()
        {
            WaitOnPauseToFinish = true;
            ForceScriptToPause = true;
            Loader.Instance.FadeIn(DoneDoingFade);
        }

        private void DoneDoingFade()
        {
            WaitOnPauseToFinish = false;
            ForceScriptToPause = false;
        }

        [YarnCommand("ReInitializeStage")]
        public void ReInitializeStage()
        {
            ForceScriptToPause = true;
            StartCoroutine(_reinitstage());
        }

        private IEnumerator _reinitstage()
        {
            // Every obstacle that has a collider gets it enabled and is shifted 0.1 units along x.
            foreach(CombatGridObstacle gObj in FindObjectsOfType<CombatGridObstacle>())
            {
                if(gObj.collider2D != null)
                {
                    gObj.collider2D.enabled = true;
                    gObj.transform.position += new Vector3(0.1f, 0);
                }
            }
            yield return null;
            ForceScriptToPause = false;
        }

        /// <summary>
        /// Makes repeated short moves to random points within ±intensity of the starting camera
        /// position, until length seconds pass or the event panel closes.
        /// </summary>
        private IEnumerator _shakeScreen(float length, float intensity)
        {
            float timeBegan = Time.time;
            Vector2 camPos = CameraAnimManager.Instance.CameraPosition;

            //continue to shake for our length timer
            while (Time.time - timeBegan < length && GetCurrentScriptedSceneUiPanel() != null)
            {
                //shake in a random direciton for a bit
                Vector2 shakeTarget = camPos - new Vector2(UnityEngine.Random.Range(-intensity, intensity), UnityEngine.Random.Range(-intensity, intensity));
                TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
                // Each move's duration is 0.005 times its distance. Example: a 20-unit jump takes
                // 0.1 seconds.
                tween.Start(CameraAnimManager.Instance.CameraPosition, shakeTarget, Vector2.Distance(shakeTarget, camPos) * 0.005f);
                while (tween.State == TinyTween.TweenState.Running)
                {
                    tween.Update(Time.deltaTime);
                    NpcEventManager.Instance.CurrentEvent.CameraPosition = new Vector3(tween.CurrentValue.x, tween.CurrentValue.y, CameraAnimManager.Instance.CameraPosition.z);
                    yield return null;
                }

                CameraAnimManager.Instance.CameraPosition = tween.EndValue;
                yield return new WaitForSeconds(0.0075f);
            }
        }

        //Note, we want to initialize the database for all dynamic dialogue, as well as loads our Yarn nodes
        private void Initialize()
        {
            // Loading runs as a coroutine because it must wait on other systems.
            StartCoroutine(InitWhenReady());
        }

        private IEnumerator InitWhenReady()
        {
            IS_FULLY_LOADED = false;
            // Waits until the runner holds a compiled program and the dynamic data is loaded,
            // since quest objects need both.
            while (Dialogue.dialogue.program == null || !DynamicDataManager.Instance.FinishedLoading)
            {
                yield return null;
            }

            List<string> idsToSimulate = new List<string>();
            List<string> questNodes = new List<string>();
            List<string> invstigations = new List<string>();
            List<string> dynamicDialogue = new List<string>();
            // Sorts the enabled nodes by tag. ScriptedEvent, Cutscene and Secrets nodes are
            // simulated as events. Quest nodes become quests, and those also tagged Investigation
            // are listed as investigations. DynamicDialogue nodes become catalysts. The else-if
            // chain puts a node with several of these tags only in the first matching group.
            foreach (string node in Dialogue.dialogue.program.nodes.Keys)
            {
                if (Dialogue.dialogue.program.nodes[node].isEnabled)
                {
                    //Scripted events, cutscenes and secrets get simulated so they can be added to our event manager
                    if (Dialogue.dialogue.program.nodes[node].tags.Contains("ScriptedEvent") 
                        || Dialogue.dialogue.program.nodes[node].tags.Contains("Cutscene")
                        || Dialogue.dialogue.program.nodes[node].tags.Contains("Secrets"))
                    {
                        idsToSimulate.Add(Dialogue.dialogue.program.nodes[node].name);
                    }
                    else if (Dialogue.dialogue.program.nodes[node].tags.Contains("Quest"))
                    {
                        questNodes.Add(Dialogue.dialogue.program.nodes[node].name);
                        if (Dialogue.dialogue.program.nodes[node].tags.Contains("Investigation"))
                        {
                            invstigations.Add(Dialogue.dialogue.program.nodes[node].name );
                        }
                    }
                    else if (Dialogue.dialogue.program.nodes[node].tags.Contains("DynamicDialogue"))
                    {
                        dynamicDialogue.Add(Dialogue.dialogue.program.nodes[node].name);
                    }
                }
            }

            for (int idx = 0; idx < questNodes.Count; idx++)
            {
                // Variables are reset before every node, so any variable a node does not set reads
                // as its default, not as the previous node's value.
                VariableStorage.ResetToDefaults();
                // Run returns a lazy sequence. The empty foreach below is what actually executes
                // the node's assignments and commands.
                IEnumerable<Yarn.Dialogue.RunnerResult> qData = Dialogue.dialogue.Run(Dialogue.dialogue.program.AllNodes[questNodes[idx]].name);

                Quest quest;
                if(Dialogue.dialogue.program.AllNodes[questNodes[idx]].tags.Contains("Bounty"))
                {
                    quest = new BountyQuest();
                }
                else
                {
                    quest = new Quest();
                }
                quest.NodeName = questNodes[idx];
                foreach (Yarn.Dialogue.RunnerResult content in qData)
                {
                }
                
                QuestRewards rewards = new QuestRewards();
                rewards.xpReward = (int)VariableStorage.GetValue("$XpReward").AsNumber;
                rewards.goldReward = (int)VariableStorage.GetValue("$GoldReward").AsNumber;
                quest.Name = VariableStorage.GetValue("$QuestName").AsString;
                quest.Description = VariableStorage.GetValue("$QuestDescription").AsString;
                quest.ShortDescription = VariableStorage.GetValue("$ShortDescription").AsString;
                quest.Tileset = TilesetDetails.GetTilesetFromString(VariableStorage.GetValue("$Tileset").AsString.Split(','));
                quest.SetQuestItem(VariableStorage.GetValue("$QuestItem").AsString);
                quest.EnemyCategoryGroup = VariableStorage.GetValue("$EnemyCategoryGroup").AsString;
                quest.MetaData = VariableStorage.GetValue("$MetaData").AsString;
                quest.SetTurnInSpot(VariableStorage.GetValue("$TurnInSpot").AsString, VariableStorage.GetValue("$QuestCity").AsString);
                quest.SetExpiration((int)VariableStorage.GetValue("$Expiration").AsNumber);
                quest.MinDaysBeforeRepeat = (int)VariableStorage.GetValue("$MinDaysBeforeRepeat").AsNumber;
                quest.SetRequiredRegionalEvents(VariableStorage.GetValue("$RequiredEvents").stringValue);
                quest.SetRewards(rewards);
                quest.SetQuestGiverLocation(VariableStorage.GetValue("$QuestGiverLocation").AsString);
                quest.GoalMetEvent = VariableStorage.GetValue("$GoalMetEvent").AsString;
                quest.ForcedDifficulty = (int)VariableStorage.GetValue("$Difficulty").AsNumber;
                quest.RequiredMinDifficulty = (int)VariableStorage.GetValue("$RequiredMinDifficulty").AsNumber;

                // Empty tags are skipped, and "generic" is always added, so every quest has at
                // least one tag.
                string[] tags = VariableStorage.GetValue("$DungeonTags").AsString.Trim().Split(',');
                foreach (string tag in tags)
                {
                    if (tag != "") quest.DungeonTags.Add(tag);
                }
                quest.DungeonTags.Add("generic");

                // Bounty nodes fill only their bounty fields and go to the bounty list. Every
                // other quest fills the dungeon fields below.
                if (quest is BountyQuest)
                {
                    BountyQuest bounty = quest as BountyQuest;
                    bounty.SetDespawnTime((int)VariableStorage.GetValue("$DespawnTimer").AsNumber);
                    bounty.SetBountyItem(VariableStorage.GetValue("$BountyItem").AsString);
                    bounty.BountyCompletionText = VariableStorage.GetValue("$CompletionText").AsString;
                    QuestEngine.Instance.AddBounty(bounty);
                }
                else
                {
                    quest.FindDungeonQualifiers = Quest.SetWhereToFindDungeon(VariableStorage.GetValue("$DungeonLocation").AsString);
                    quest.StartDungeonAutomatically = VariableStorage.GetValue("$StartDungeonImmediately").AsBool;
                    quest.SetDungeonStartScenario(VariableStorage.GetValue("$DungeonStart").AsString);
                    quest.TurnInEventNode = VariableStorage.GetValue("$QuestTurnInEventNode").AsString;
                    quest.TurnInEventNodeOnFail = VariableStorage.GetValue("$QuestTurnInEventNodeOnFail").AsString;
                    quest.DungeonLocationNameDescriptor = VariableStorage.GetValue("$DungeonLocName").AsString;
                    quest.BossEncounter = VariableStorage.GetValue("$BossEncounter").AsString;
                    quest.BossEvent = VariableStorage.GetValue("$BossScriptedEvent").AsString;
                    quest.SetRequirements(VariableStorage.GetValue("$Requirements").AsString);
                    quest.SetPartyRequirements(VariableStorage.GetValue("$PartyRequirements").AsString);
                    quest.QuestIntro = VariableStorage.GetValue("$QuestIntro").AsString;
                    quest.IntroEvent = VariableStorage.GetValue("$IntroEvent").AsString;
                    quest.ExpirationEvent = VariableStorage.GetValue("$ExpirationEvent").AsString;
                    quest.DungeonMarkerCustomArt = VariableStorage.GetValue("$DungeonMarkerCustomArt").AsString;
                    string wipe = VariableStorage.GetValue("$OnPartyWipe").AsString;
                    quest.OnPartyWipe = Utility.GetEnumFromString<OnPartyWipeType>(wipe);

                    string dungeonLength = VariableStorage.GetValue("$DungeonLength").AsString;
                    string markerType = VariableStorage.GetValue("$DungeonMarkerType").AsString;
                    quest.Theme = VariableStorage.GetValue("$Theme").AsString;

                    // An empty length keeps the quest's default. An empty marker type means the
                    // marker art follows the tileset.
                    if (dungeonLength != "")
                    {
                        quest.Length = Utility.GetEnumFromString<DungeonLength>(dungeonLength);
                    }

                    if (markerType != "")
                    {
                        quest.DungeonLocationArtType = Utility.GetEnumFromString<MissionLocationEnum>(markerType);
                    }
                    else
                    {
                        quest.DungeonLocationArtType = MissionLocationEnum.BasedOnTileset;
                    }

                    string campEvents = VariableStorage.GetValue("$CampingEvents").AsString;
                    if (campEvents != null && campEvents != "")
                    {
                        quest.CampingEvents = new List<string>(campEvents.Trim().Split(','));
                    }

                    //Setup Questgiver details
                    string questGiverDetails = VariableStorage.GetValue("$QuestGiverDetails").AsString;
                    // The format is "<gender> <first> <last>". Only the exact word "female" marks
                    // the giver as female, and the names are optional. Example: "female" alone
                    // sets the gender only.
                    if (questGiverDetails.Length > 0)
                    {
                        string[] split = questGiverDetails.Split(' ');
                        quest.questGiverIsMale = split[0] != "female";
                        if (split.Length > 1)
                        {
                            quest.questGiverFirstName = split[1];
                        }
                        if (split.Length > 2)
                        {
                            quest.questGiverLastName = split[2];
                        }
                    }

                    string events = VariableStorage.GetValue("$DungeonEvents").AsString;
                    if (events != null && events != "")
                    {
                        quest.DungeonEvents = new List<string>(events.Trim().Split(','));
                        quest.DungeonEvents.Reverse();
                    }
                    string optionalEvents = VariableStorage.GetValue("$OptionalDungeonEvents").AsString;
                    if (optionalEvents != null && optionalEvents != "")
                    {
                        quest.OptionalDungeonEvents = new List<string>(optionalEvents.Trim().Split(','));
                        quest.OptionalDungeonEvents.Reverse();
                    }

                    quest.Shrine = VariableStorage.GetValue("$Shrine").AsString;

                    string repeatableDetails = VariableStorage.GetValue("$RepeatableDetails").AsString;
                    if (repeatableDetails != "")
                    {
                        // The format is "a|b|…,<text>[,<min events>]". The first part splits on
                        // "|", the second is taken whole, and the third is optional. At least two
                        // comma parts are required.
                        string[] splitRepeatableDetails = repeatableDetails.Split(',');
                        string[] posQuestsSplit = splitRepeatableDetails[0].Split('|');
                        string posQuests = splitRepeatableDetails[1];
                        string minEventDetails = splitRepeatableDetails.Length > 2 ? splitRepeatableDetails[2] : "";
                        quest.RepeatableDetails = new RepeatableQuestDetails(posQuestsSplit, posQuests, minEventDetails);
                    }

                    quest.SetQuestGoal(VariableStorage.GetValue("$QuestGoal").AsString);
                    QuestEngine.Instance.AddQuest(quest);
                }

            }
            // Investigations are registered once every quest has been added, and then the
            // repeatable quests are shuffled.
            QuestEngine.Instance.AddInvestigations(invstigations);
            QuestEngine.Instance.ShuffleRepeatableQuests();

            for (int idx = 0; idx < idsToSimulate.Count; idx++)
            {
                VariableStorage.ResetToDefaults();
                Yarn.Node node = Dialogue.dialogue.program.AllNodes[idsToSimulate[idx]];
                
                IEnumerable<Yarn.Dialogue.RunnerResult> op = Dialogue.dialogue.Run(node.name);
                foreach (Yarn.Dialogue.RunnerResult content in op)
                {
                }
                string nodeName = idsToSimulate[idx];
                string eventTrigger = VariableStorage.GetValue("$EventTrigger").AsString;
                int priority = (int)VariableStorage.GetValue("$Priority").AsNumber;
                int daysUntilRepeat = (int)VariableStorage.GetValue("$DaysUntilRepeat").AsNumber;
                string tags = VariableStorage.GetValue("$TriggerTags").AsString;
                string title = VariableStorage.GetValue("$EventTitle").AsString;
                string lookForActiveQuest = VariableStorage.GetValue("$CheckForActiveQuest").AsString;
                string lookForCompletedQuest = VariableStorage.GetValue("$CheckForCompletedQuest").AsString;
                string triggerMetaData = VariableStorage.GetValue("$EventTriggerMetaData").AsString;
                bool reactionsEnabled = VariableStorage.GetValue("$ReactionsEnabled").AsBool;
                string prevNode = VariableStorage.GetValue("$PrevNode").AsString;
                string disqualifyingNodes = VariableStorage.GetValue("$DisqualifyingNodes").AsString;
                string lastDungeonRequirements = VariableStorage.GetValue("$LastDungeonRequiredActions").AsString;
                string requirements = VariableStorage.GetValue("$Requirements").AsString;
                int ogRandChance = (int)VariableStorage.GetValue("$RandomChanceToTrigger").AsNumber;
                bool isEnabled = VariableStorage.GetValue("$IsEnabled").AsBool;
                string questName = VariableStorage.GetValue("$QuestName").AsString;
                string requiredLocation = VariableStorage.GetValue("$RequiredLocation").AsString;
                string tileset = VariableStorage.GetValue("$Tileset").AsString;
                string icon = VariableStorage.GetValue("$Icon").AsString;
                int reqMinDiff = (int)VariableStorage.GetValue("$RequiredMinDifficulty").AsNumber;
                WorldMapTerrainType reqTerrainType = Utility.GetEnumFromString<WorldMapTerrainType>(VariableStorage.GetValue("$RequiredTerrain").AsString);
                EventClassificationEnum eventClassification = Utility.GetEnumFromString<EventClassificationEnum>(VariableStorage.GetValue("$EventClassification").AsString);

                // Event nodes are also registered by name: names containing "BountyDungeon" as
                // bounty events, and names containing "CampingEvents." as camping events with
                // their trigger tags.
                if (nodeName.Contains("BountyDungeon"))
                {
                    RealmSimManager.Instance.BountiesManager.AddBountyEvent(nodeName);
                }

                if (nodeName.Contains("CampingEvents."))
                {
                    RestingManager.Instance.AddCampingEvent(nodeName, tags);
                }

                bool isCutScene = false;
                if (Dialogue.dialogue.program.AllNodes[idsToSimulate[idx]].tags.Contains("Cutscene"))
                {
                    isCutScene = true;
                }
                ScriptedEventObject evt = new ScriptedEventObject(nodeName, Utility.GetEnumFromString<ScriptedEventTriggers>(eventTrigger), priority, daysUntilRepeat, tags, title, isCutScene, lookForActiveQuest, triggerMetaData, reactionsEnabled, prevNode, lastDungeonRequirements, ogRandChance, disqualifyingNodes, requirements, isEnabled, questName, requiredLocation, lookForCompletedQuest, tileset, icon);
                evt.SetRequiredRegionalEvents(VariableStorage.GetValue("$RequiredEvents").stringValue);
                evt.GroupName = node.GroupName;
                evt.EventClassification = eventClassification;
                evt.RequiredMinDifficulty = reqMinDiff;
                evt.TerrainType = reqTerrainType;

                ScriptedDialogueSceneManager.Instance.AddEvent(evt);
            }

            //Dynamic dialogue nodes become the dynamic dialogue manager's catalysts: their lines are the barks, their
            //variables (named as in DynamicDialogueJsonObject) say when they fire
            foreach (string nodeName in dynamicDialogue)
            {
                // Lines are captured from the run as it executes, so the node's text becomes the
                // catalyst's lines while its variables supply the settings.
                VariableStorage.ResetToDefaults();
                List<string> lines = new List<string>();
                foreach (Yarn.Dialogue.RunnerResult content in Dialogue.dialogue.Run(nodeName))
                {
                    if (content is Yarn.Dialogue.LineResult line) lines.Add(line.line.text);
                }
                // Empty trigger and catalyst fall back to "NONE". FireImmediately is true unless
                // the variable is exactly "false". An unset DaysUntilRepeat gives -1, and an unset
                // AutoAdvanceTime gives 4.
                string catalyst = VariableStorage.GetValue("$Catalyst").AsString, trigger = VariableStorage.GetValue("$Trigger").AsString;
                DynamicDialogueManager.Instance.AddDynamicDialogue(new DynamicDialogueObjectCatalyst(lines.ToArray(), -1, -1,
                    DynamicDialogueManager.GetEnumFromTriggerString(trigger != "" ? trigger : "NONE"), DynamicDialogueManager.GetEnumFromTriggerString(catalyst != "" ? catalyst : "NONE"),
                    (int)VariableStorage.GetValue("$Priority").AsNumber, true, VariableStorage.GetValue("$QuestName").AsString, VariableStorage.GetValue("$FireImmediately").AsString != "false",
                    VariableStorage.GetValue("$DaysUntilRepeat").AsString != "" ? (int)VariableStorage.GetValue("$DaysUntilRepeat").AsNumber : -1, new List<string>(), false, "",
                    new List<RandomDialogueRequirementTags>(), new List<RandomDialogueRequirementTags>(), PartyMakeupEnum.ANY, 1,
                    VariableStorage.GetValue("$AutoAdvanceTime").AsString != "" ? (int)VariableStorage.GetValue("$AutoAdvanceTime").AsNumber : 4, new string[0], false, nodeName));
            }

            // Event order is randomised once, after every event has been added.
            ScriptedDialogueSceneManager.Instance.RandomizeEventOrder();
            // The cursor is initialised again each frame until the input manager reports it is
            // loaded. Only then does the static loaded flag become true.
            while (!TioInputManager.Instance.IsFullyLoaded)
            {
                TioInputManager.Instance.InitCursor();
                yield return null;
            }

            IS_FULLY_LOADED = true;

            // The engines' FinishedLoading steps and the hub quest repopulation wait until the
            // world simulation has loaded as well.
            while (!RealmSimManager.Instance.WorldFinishedLoading)
            {
                yield return null;
            }
            ScriptedDialogueSceneManager.Instance.FinishedLoading();
            QuestEngine.Instance.FinishedLoading();
            RealmSimManager.Instance.RepopulateRepeatableQuestInHubs(true);
            CameraAnimManager.Instance.Effects.UpdateBloom();
            RealmPopulatedWithDefaultData = true;
        }

        public bool ForceScriptToPause = false;
        public bool RealmPopulatedWithDefaultData = false;

        /// <summary>
        /// Removes anything after "//" so scripts can carry inline notes, then displays the line in
        /// the way the current node type requires.
        /// </summary>
        public override IEnumerator RunLine(Yarn.Line line)
        {
            UnityEngine.Debug.Log("RunLine " + line.text);
            int commentPos = line.text.IndexOf("//");
            if (commentPos != -1)
            {
                line.text = line.text.Substring(0, commentPos);
            }

            switch (currentYarnNodeType)
            {
                case YarnNodeType.EVENT:
                    //First wait for panel to be ready
                    var panel = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
                    // An event line waits while the panel is animating or while a command has
                    // paused the script.
                    while (panel.IsAnimating() || ForceScriptToPause)
                    {
                        yield return null;
                    }

                    bool showText = true;
                    //Check the intro text for a certain trait and hide the text?
                    if (line.text.StartsWith("["))
                    {
                        int pos = line.text.IndexOf("]");
                        string val = line.text.Substring(1, pos - 1);
                        line.text = line.text.Remove(0, pos + 1);
                        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
                        {
                            if (!PartyManager.Instance.ParseTraitsAndFindCharacter(val))
                            {
                                showText = false;
                            }
                        }
                        else if(GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
                        {
                            if(!GuildManager.Instance.ParseTraitsAndFindCharacter(val))
                            {
                                showText = false;
                            }
                        }
                        else
                        {
                            showText = false;
                        }
                    }
                    bool doWeNeedToMakeSureWereVisible = false;

                    if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
                    {
                        // In a dungeon, the panel is kept fully transparent until it has focus and
                        // is shown, and then faded in over half a second.
                        while (!panel.HasFullFocusAndShown)
                        {
                            doWeNeedToMakeSureWereVisible = true;
                            panel.canvasGroup.alpha = 0;
                            yield return null;
                        }
                    }

                    if (doWeNeedToMakeSureWereVisible && panel.canvasGroup.alpha < 1.0f)
                    {
                        TinyTween.FloatTween fTween = new TinyTween.FloatTween();
                        fTween.Start(panel.canvasGroup.alpha, 1f, 0.5f);
                        while (fTween.State == TinyTween.TweenState.Running)
                        {
                            fTween.Update(Time.deltaTime);
                            panel.canvasGroup.alpha = fTween.CurrentValue;
                            yield return null;
                        }
                        panel.canvasGroup.alpha = 1.0f;
                    }

                    //If were visible, lets make sure we wait for our uber coroutine to tell us its okay to proceed
                    if (panel.IsVisible)
                    {
                        // Chunked panels must signal CanProceed before the next text arrives.
                        while (panel.DisplayChunksAtATime && !panel.CanProceed)
                        {
                            yield return null;
                        }
                    }
                    //Then set the text
                    if (((line.text != null && line.text != "") & showText))
                    {
                        panel.SetText(line.text);
                    }
                    break;
                case YarnNodeType.DYNAMIC_DIALOGUE:
                    // Dynamic dialogue shows the line with the $DialogueAutoAdvance time, plays a
                    // cue, and checks every 0.1 seconds until its panel allows moving on.
                    float autoAdvanceTimer = VariableStorage.GetValue("$DialogueAutoAdvance").AsNumber;
                    FModSounds.Instance.PlayOneShot(FModEvents.OnDynamicDialogue);
                    dialogueContainer.GetComponent<DynamicDialogueUiPanel>().SetText(line.text, autoAdvanceTimer);
                    while (!dialogueContainer.GetComponent<DynamicDialogueUiPanel>().CanProceed)
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    break;
                case YarnNodeType.QUEST:
                    UnityEngine.Debug.LogWarning("Trying to display quest type from Yarn which shouldn't happen from here.");
                    break;
                case YarnNodeType.NONE:
                    UnityEngine.Debug.LogWarning("Trying to display some text but not sure what type of Yarn Node we're on");
                    break;
            }

            yield return null;
        }

        public override IEnumerator RunOptions(Yarn.Options optionsCollection, Yarn.OptionChooser optionChooser)
        {
            //First wait for panel to be ready
            var panel = dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
            // Choices wait for the panel to finish animating, for any command pause to end, and
            // for the panel to be visible.
            while (panel.IsAnimating() || ForceScriptToPause || !panel.IsVisible)
            {
                yield return null;
            }

            if (panel.IsVisible)
            {
                while (panel.DisplayChunksAtATime && !panel.CanProceed)
                {
                    yield return null;
                }
            }

            // The panel builds the choices. The chooser is then held until SetOption uses it, and
            // the loop below waits for that.
            dialogueContainer.GetComponent<ScriptedSceneUiPanel>().SetChoices(optionsCollection);

            SetSelectedOption = optionChooser;

            while (SetSelectedOption != null)
            {
                yield return null;
            }

            foreach (Button btn in optionButtons)
            {
                btn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Tells the panel which option was picked, then passes it to Yarn. StartCoroutine runs the
        /// coroutine up to its first yield immediately, so the chooser is called before SetOption
        /// returns.
        /// </summary>
        public void SetOption(int selectedOption)
        {
            dialogueContainer.GetComponent<ScriptedSceneUiPanel>().OnOptionSelected(selectedOption);
            //Wait for the fadeout animation to finish
            StartCoroutine(FadeOutPanelAndSelectButton(selectedOption));
        }

        private IEnumerator FadeOutPanelAndSelectButton(int index)
        {
            // Clearing the field right after the call is what ends RunOptions' wait loop.
            SetSelectedOption(index);
            SetSelectedOption = null;
            yield return null;
        }

        /// <summary>
        /// Only logs. Commands with a matching attributed method run through those methods.
        /// </summary>
        public override IEnumerator RunCommand(Yarn.Command command)
        {
            UnityEngine.Debug.Log("Command: " + command.text);
            yield break;
        }

        public override IEnumerator DialogueStarted()
        {
            UnityEngine.Debug.Log("Dialogue starting!");
            // Activates the panel when there is one. A dialogue started without a panel shows
            // nothing here.
            if (dialogueContainer != null)
            {
                dialogueContainer.SetActive(true);
            }

            yield break;
        }

        public override IEnumerator DialogueComplete()
        {
            // Holds the panel open while a character animation, a pause or a fade, or a camera
            // focus is still running, so the script's last visuals finish before it is destroyed.
            while(WaitOnCharacterAnimToFinish || WaitOnPauseToFinish || WaitOnCameraFocusToFinish)
            {
                yield return null;
            }
            if (dialogueContainer != null)
            {
                Destroy(dialogueContainer);
                dialogueContainer = null;
            }

            currentYarnNodeType = YarnNodeType.NONE;
        }


        /// <summary>
        /// Builds a fresh event panel and attaches the quest. The quest passed in wins. Otherwise
        /// the event's active-quest check, then its completed-quest check, then the quest running
        /// in a dungeon outside a city is looked up by name. The panel is set up before the old one
        /// is destroyed and before the node starts.
        /// </summary>
        public void PlayScriptedEvent(ScriptedEventObject obj, CachedQuest questAssociated)
        {
            UnityEngine.Debug.Log("PlayScriptedEvent " + obj.EventNameId);
            currentYarnNodeType = YarnNodeType.EVENT;

            GameObject panelGo = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventUi.prefab"), GameObject.FindGameObjectWithTag("Canvas").transform);
            UnityEngine.Debug.Log("dialogue panel created");
            //Setup our quest first
            string checkForQuest = obj.QuestToCheckFor != "" ? obj.QuestToCheckFor : obj.CompletedQuestToCheckFor;
            if(checkForQuest == "" && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CityViewerController.Instance.IsInCity == false)
            {
                checkForQuest = PartyManager.Instance.CurrentlActiveQuestBeingRun;
            }
            panelGo.GetComponent<ScriptedSceneUiPanel>().AssociatedQuest = questAssociated != null?  questAssociated : GuildManager.Instance.GetActiveOrFinishedQuestByNodeName(checkForQuest != "" ? checkForQuest : obj.QuestToCheckFor);
            panelGo.GetComponent<ScriptedSceneUiPanel>().SetHeader(obj.EventTitle);
            panelGo.GetComponent<ScriptedSceneUiPanel>().ShowReactions = obj.ReactionsEnabled;
            panelGo.GetComponent<ScriptedSceneUiPanel>().ScriptedEventObject = obj;

            //Destroy the old one before we run it
            if (dialogueContainer != null)
            {
                // Any previous panel is destroyed, and dynamic dialogue is ended, before the new
                // panel becomes the container. That way, commands run by the new node see only
                // this event.
                Destroy(dialogueContainer);
                dialogueContainer = null;
            }

            //Find and disable any dynamic dialgoue that might be going on
            ConversationManager.Instance.EndDialogue();


            //Start it up
            dialogueContainer = panelGo;
            Dialogue.StartDialogue(obj.EventNameId);
            // Usage is counted when the event starts, not when it ends.
            obj.IncrementUsage();
        }

        //Allows us to insert a text line into the currently scripted event without messing up the flow of the event really
        public void InsertTextIntoScriptedEvent(string text)
        {
            StartCoroutine(_insertTextIntoScriptedEvent(text));
        }

        private IEnumerator _insertTextIntoScriptedEvent(string text)
        {
            ScriptedSceneUiPanel uiPanel = GetCurrentScriptedSceneUiPanel();
            if (uiPanel != null)
            {
                while (uiPanel.IsAnimating())
                {
                    yield return null;
                }
                if (text != null && text != "")
                {
                    uiPanel.SetText(text);
                }
            }
        }

        /// <summary>
        /// Null whenever no event is open. Most commands check this before using the panel, but
        /// some dereference it directly.
        /// </summary>
        public ScriptedSceneUiPanel GetCurrentScriptedSceneUiPanel()
        {
            if (dialogueContainer != null)
            {
                return dialogueContainer.GetComponent<ScriptedSceneUiPanel>();
            }

            return null;
        }

        public void ContinueDialogue()
        {
        }

        /// <summary>
        /// True only while the game state is ScriptedEvent and the panel exists and is visible.
        /// </summary>
        public bool IsScriptedEventVisible()
        {
            ScriptedSceneUiPanel panel = GetCurrentScriptedSceneUiPanel();
            return StateManager.Instance.CurrentGameState == GameState.ScriptedEvent && panel != null && panel.IsVisible;
        }

        /// <summary>
        /// Writes the ExitCity blocker and then the variables. LoadData must read them in the same
        /// order.
        /// </summary>
        public void SaveData(ES2Writer writer)
        {
            FeatureEnabled[FeatureNameEnum.ExitCity].SaveData(writer);

            VariableStorage.SaveData(writer);
        }

        /// <summary>
        /// Mirrors SaveData's order. The ExitCity entry created in Awake must exist before this
        /// runs.
        /// </summary>
        public void LoadData(ES2Reader reader)
        {
            FeatureEnabled[FeatureNameEnum.ExitCity].LoadData(reader);

            VariableStorage.LoadData(reader);
        }
    }
}
