/*
 * Collects dialogue lines that fire in response to game events, turns eligible ones into prepared
 * copies bound to specific party members, and plays them one at a time. An event enters through
 * OnDynamicDialogueEvent. That method rate-limits it per trigger, filters registered catalysts by
 * availability, requirement tags and quest, and passes the survivors to
 * FindDialogueToSendToPreparedList, which binds them to characters and stores them in a
 * per-trigger prepared list or, for fire-instantly ones, in the play queue. The same event then
 * re-checks the prepared dialogues keyed to that trigger and queues those whose party and tag
 * requirements now hold. PlayDialogue pops the queue head and chains through OnDialogueFinished
 * until the queue is empty. Initialize must run before any events, adds or loads, because it
 * creates the per-trigger collections that every other method indexes into.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DynamicDialogueManager : MonoBehaviour
{
    /// <summary>
    /// Gates both the event subscription in Initialize and its removal in OnDisable.
    /// </summary>
    public static bool DEBUG_IS_ENABLED = true;

    private static DynamicDialogueManager _instance = null;

    /// <summary>
    /// Only the Instance getter assigns _instance, so isActive stays false until Instance has been
    /// read and has found a manager in the scene.
    /// </summary>
    public static bool isActive { get { return _instance != null; } }

    public static DynamicDialogueManager Instance
    {
        get
        {
            // Searches the loaded scene lazily and caches the first match; if none exists it
            // returns null and searches again on the next read.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DynamicDialogueManager)) as DynamicDialogueManager;
            }

            return _instance;
        }
    }

    /// <summary>
    /// True from the moment PlayDialogue starts a line until the queue is found empty, either in
    /// PlayDialogue or in OnDialogueFinished.
    /// </summary>
    public bool DialogueIsActive
    {
        get;
        private set;
    }

    /// <summary>
    /// Per-trigger rate limiter, consulted before any other handling of an event.
    /// </summary>
    private Dictionary<DialogueTriggerEnum, TriggerFrequencyObject> mTriggerFrequencies = new Dictionary<DialogueTriggerEnum, TriggerFrequencyObject>();
    /// <summary>
    /// Registered catalyst definitions, grouped by the trigger that can create them and keyed by
    /// UniqueName.
    /// </summary>
    private Dictionary<DialogueTriggerEnum, Dictionary<string, DynamicDialogueObjectCatalyst>> mCatalystDialogues = new Dictionary<DialogueTriggerEnum, Dictionary<string, DynamicDialogueObjectCatalyst>>();

    /// <summary>
    /// Prepared dialogues waiting for their firing trigger, kept highest priority first by
    /// AddToPreparedList; they are written by SaveData and dropped by AdvanceDay once expired.
    /// </summary>
    private Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectPrepared>> mDialoguesPrepared = new Dictionary<DialogueTriggerEnum, List<DynamicDialogueObjectPrepared>>();
    /// <summary>
    /// First in, first out queue drained by PlayDialogue; index 0 is the next line played.
    /// </summary>
    private List<DynamicDialogueObjectPrepared> mDialoguesToPlayQueue = new List<DynamicDialogueObjectPrepared>();

    /// <summary>
    /// Counts uses of one trigger and decides which uses may proceed.
    /// </summary>
    public class TriggerFrequencyObject
    {
        public int Counter = 0;
        /// <summary>
        /// A value of -1 lets every use pass; a positive value is a threshold the counter must
        /// exceed.
        /// </summary>
        public int NextAllowed = -1;    //doubles the next allowed each time it is fired

        /// <summary>
        /// Counts every call, including rejected ones. With NextAllowed 10, calls 1 to 10 return
        /// false, call 11 passes and moves the threshold to 20, call 21 passes and moves it to 40,
        /// then calls 41, 81 and so on pass. A threshold of 0 stays 0 after doubling, so every call
        /// passes.
        /// </summary>
        public bool OnTriggerUsed()
        {
            ++Counter;
            if (NextAllowed == -1)
                return true;

            if (Counter > NextAllowed)
            {
                NextAllowed += NextAllowed;
                return true;
            }

            return false;
        }
    };

    /// <summary>
    /// Fills one entry per enum value from 0 up to COUNT, so every trigger lookup elsewhere finds a
    /// key. Calling it again discards registered catalysts and prepared dialogues.
    /// </summary>
    public void Initialize()
    {
        //initialize our lists
        DialogueIsActive = false;
        for (int ii = 0; ii < (int)DialogueTriggerEnum.COUNT; ++ii)
        {
            mTriggerFrequencies[(DialogueTriggerEnum)ii] = new TriggerFrequencyObject();
            mCatalystDialogues[(DialogueTriggerEnum)ii] = new Dictionary<string, DynamicDialogueObjectCatalyst>();
            mDialoguesPrepared[(DialogueTriggerEnum)ii] = new List<DynamicDialogueObjectPrepared>();
        }

        //store our "take less priority" triggers
        mTriggerFrequencies[DialogueTriggerEnum.LOW_HEALTH].NextAllowed = 10;

        //register for global events
        if (DEBUG_IS_ENABLED)
        {
            // Subscribed only under the debug flag; OnDisable removes it under the same flag.
            EventManager.Instance.OnDynamicDialogueEvent += OnDynamicDialogueEvent;
        }
    }

    public void AddDynamicDialogue(DynamicDialogueObjectCatalyst dialogue)
    {
        // A second catalyst with the same trigger and UniqueName replaces the first rather than
        // being added beside it.
        mCatalystDialogues[dialogue.CatalystTrigger][dialogue.UniqueName] = dialogue;
    }

    /// <summary>
    /// Unity calls this when the component is disabled or destroyed.
    /// </summary>
    public void OnDisable()
    {
        if (DEBUG_IS_ENABLED)
        {
            EventManager.Instance.OnDynamicDialogueEvent -= OnDynamicDialogueEvent;
        }
    }

    public DynamicDialogueObjectCatalyst GetDynamicDialogues(DialogueTriggerEnum trigger, string id)
    {
        // Uses the dictionary indexer, so an id not registered for the trigger throws
        // KeyNotFoundException instead of returning null.
        return mCatalystDialogues[trigger][id];
    }

    /// <summary>
    /// Only fills the prepared lists and the play queue; starting playback is PlayDialogue's job.
    /// </summary>
    public void OnDynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character)
    {
        if (character != null)
        {
            // The frequency counter advances before the enemy filter below, so events from enemies
            // that are then ignored still count toward the limit.
            if (mTriggerFrequencies[trigger].OnTriggerUsed())
            {
                // Events raised for non-good-guy characters are handled only for the three enemy
                // triggers.
                if (!character.IsGoodGuy 
                    && trigger != DialogueTriggerEnum.ENEMY_DEATH_SAVED
                    && trigger != DialogueTriggerEnum.ENEMY_DIES
                    && trigger != DialogueTriggerEnum.ENEMY_TURN)
                    return;

                //create our two lists of dialogue to handle
                List<DynamicDialogueObjectCatalyst> catalysts;
                List<DynamicDialogueObjectPrepared> triggers;
                // The out list is a fresh list, so the removals below leave mCatalystDialogues
                // untouched.
                GetCatalystDialoguesThatAreValidForOurScenario(mCatalystDialogues[trigger], character, out catalysts);
                // Copy of the prepared list, highest priority first. OrderByDescending is stable,
                // so equal priorities keep their stored order, and HandleTrigger queues in this
                // order.
                triggers = mDialoguesPrepared[trigger].OrderByDescending(d => d.Priority).ToList();
                var curQuest = QuestEngine.Instance.CurrentlyActiveQuest;
                // With no quest active, only quest-free dialogues remain; with a quest active,
                // quest-free ones and those naming the current quest's NodeName remain.
                if (curQuest == null)
                {
                    catalysts.RemoveAll(d => d.QuestName != "");
                    triggers.RemoveAll(d => d.QuestName != "");
                }
                else
                {
                    catalysts.RemoveAll(d => d.QuestName != "" && d.QuestName != curQuest.Quest.NodeName);
                    triggers.RemoveAll(d => d.QuestName != "" && d.QuestName != curQuest.Quest.NodeName);
                }

                // On an ally's turn, a tutorial on the current tile may force one dialogue
                // registered under NONE. It replaces every catalyst, and the trigger switches to
                // NONE so GetDialogues checks the NONE prepared list for duplicates; the prepared
                // list passed to HandleTrigger is still the ALLY_TURN one.
                if (trigger == DialogueTriggerEnum.ALLY_TURN)
                {
                    string tutorialId = TioDungeons.Instance.CurrentTile.Tutorial?.GetForcedDialogueOnTurn();
                    if (tutorialId != "" && tutorialId != null)
                    {
                        DynamicDialogueObjectCatalyst d = GetDynamicDialogues(DialogueTriggerEnum.NONE, tutorialId);
                        if (d != null)
                        {
                            trigger = DialogueTriggerEnum.NONE;
                            catalysts = new List<DynamicDialogueObjectCatalyst>();
                            catalysts.Add(d);
                            // Tells the tutorial which dialogue it forced.
                            TioDungeons.Instance.CurrentTile.Tutorial?.ForcedDialogueUsedOnThisTileCallback(d);
                        }
                    }
                }

                //handle our persistent dialogues first
                HandleCatalyst(catalysts, character, trigger);

                //next handle our triggering dialogue
                HandleTrigger(triggers, character);
            }
        }
    }

    /// <summary>
    /// Keeps available catalysts that either have no quest or match PartyManager's running quest
    /// name, and whose every requirement tag passes for this character. Tags without a case here
    /// pass. The out list is also the return value, so both refer to the same list.
    /// </summary>
    private List<DynamicDialogueObjectCatalyst> GetCatalystDialoguesThatAreValidForOurScenario(Dictionary<string, DynamicDialogueObjectCatalyst> dialogues, BaseClass character, out List<DynamicDialogueObjectCatalyst> potentialDialogues)
    {
        potentialDialogues = dialogues.Values.ToList().FindAll(d => d.IsAvailable);

        for (int ii = 0; ii < potentialDialogues.Count; ++ii)
        {
            bool valid = true;
            // This quest check compares against PartyManager's running quest, separately from the
            // QuestEngine filter the caller applies afterwards.
            if (potentialDialogues[ii].QuestName != "" && PartyManager.Instance.CurrentlActiveQuestBeingRun != potentialDialogues[ii].QuestName)
                valid = false;
            if(valid)
                for (int jj = 0; jj < potentialDialogues[ii].CatalystReqTags.Count; ++jj)
            {
                switch(potentialDialogues[ii].CatalystReqTags[jj])
                {
                    case RandomDialogueRequirementTags.REQUIRES_LOW_HEALTH:
                        // Low health here means HP at or below 25 percent: 0.25 passes, 0.26
                        // fails.
                        if (character.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) > 0.25f)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_1_PERCENT:
                        // Range(0, 100) yields 0 to 99. A roll survives when it is no greater than
                        // the tag's number, and each tagged chance rolls on its own.
                        if (UnityEngine.Random.Range(0, 100) > 1)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_5_PERCENT:
                        if (UnityEngine.Random.Range(0, 100) > 5)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_10_PERCENT:
                        if (UnityEngine.Random.Range(0, 100) > 10)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_25_PERCENT:
                        if (UnityEngine.Random.Range(0, 100) > 25)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_50_PERCENT:
                        if (UnityEngine.Random.Range(0, 100) > 50)
                            valid = false;
                        break;
                    case RandomDialogueRequirementTags.RANDOM_CHANCE_75_PERCENT:
                        if (UnityEngine.Random.Range(0, 100) > 75)
                            valid = false;
                        break;
                }

                // RemoveAt with ii-- keeps the outer index on the entry that slid into this slot,
                // and the break stops checking tags for the removed one.
                if(!valid)
                {
                    potentialDialogues.RemoveAt(ii--);
                    break;
                }
            }
        }

        return potentialDialogues;
    }

    /// <summary>
    /// Walks every trigger by casting 0 to Count-1 to the enum, which relies on Initialize having
    /// created those keys. A prepared dialogue is dropped once the day reaches its expiry: one
    /// expiring on day 12 is removed when the current day is 12 or later.
    /// </summary>
    public void AdvanceDay()
    {
        //we need to update all of our current advice objects and throw our old advice out, but give any others
        for (int ii = 0; ii < mDialoguesPrepared.Count; ++ii)
        {
            for (int jj = 0; jj < mDialoguesPrepared[(DialogueTriggerEnum)ii].Count; ++jj)
            {
                if(WorldInfo.Instance.CurrentDaySinceStartOfTime >= mDialoguesPrepared[(DialogueTriggerEnum)ii][jj].DateSinceStartOfTimeToExpire)
                {
                    // jj-- keeps the loop on the element that shifts into the removed slot.
                    mDialoguesPrepared[(DialogueTriggerEnum)ii].RemoveAt(jj--);
                }
            }
        }
    }    

    /// <summary>
    /// Binds characters to catalysts and stores the chosen ones; an empty list does nothing.
    /// </summary>
    private void HandleCatalyst(List<DynamicDialogueObjectCatalyst> dialogues, BaseClass character, DialogueTriggerEnum trigger)
    {
        if (dialogues.Count > 0)
        {
            //get dialogues to send off to prepared list
            FindDialogueToSendToPreparedList(dialogues, character, trigger);
        }
    }

    /// <summary>
    /// Queues every prepared dialogue whose party and tag requirements hold now, in list order, so
    /// one event may queue several. Each stays in mDialoguesPrepared until PlayDialogue plays it.
    /// </summary>
    private void HandleTrigger(List<DynamicDialogueObjectPrepared> dialogues, BaseClass character)
    {
        for (int ii = 0; ii < dialogues.Count; ++ii)
        {
            // The && short-circuits, so tag checks run only when the party check passes.
            if(CheckRequiredPartyMembers(dialogues[ii], character) && CheckFiringTagRequirements(dialogues[ii], character))
                QueueDialogueToPlay(dialogues[ii]);
        }
    }

    private void QueueDialogueToPlay(DynamicDialogueObjectPrepared dialogue)
    {
        mDialoguesToPlayQueue.Add(dialogue);
    }

    //plays the first available dialogue that was setup to be fired
    //when this is finished it fires off a final end fired
    //then once the final is fired, just check dialogue prepared for more that can be fired
    public void PlayDialogue()
    {
        // An empty queue only clears DialogueIsActive.
        if (mDialoguesToPlayQueue.Count > 0)
        {
            // The finish handler is attached for each play and detaches itself in
            // OnDialogueFinished, so each started line gets one callback.
            EventManager.Instance.OnDialogueFinished += OnDialogueFinished;
            DialogueIsActive = true;
            DynamicDialogueObjectPrepared dialogue = mDialoguesToPlayQueue[0];
            mDialoguesToPlayQueue.RemoveAt(0);
            ConversationManager.Instance.StartDynamicDialogue(dialogue);
            dialogue.OnDialoguePlayed();

            // A clearing dialogue sends the rest of the queue back to the prepared lists.
            // Fire-instantly entries are skipped because AddToPreparedList would put them straight
            // back on the queue that is about to be cleared, so they are dropped.
            if(dialogue.ClearQueueOnFinish)
            {
                for(int ii = 0; ii < mDialoguesToPlayQueue.Count; ++ii)
                {
                    if(!mDialoguesToPlayQueue[ii].FireInstantly)
                        AddToPreparedList(mDialoguesToPlayQueue[ii]);
                }

                mDialoguesToPlayQueue.Clear();
            }
            else
            {
                // Otherwise any further queued references to the same object are removed, so it
                // cannot play twice.
                for (int ii = 0; ii < mDialoguesToPlayQueue.Count; ++ii)
                {
                    if (mDialoguesToPlayQueue[ii] == dialogue)
                        mDialoguesToPlayQueue.RemoveAt(ii--);
                }
            }

            // COUNT has no key in mDialoguesPrepared, so it must be skipped. For any other
            // trigger, every reference to this object is removed from that trigger's list,
            // including one just returned there by the clearing branch above.
            if (dialogue.FiringTrigger != DialogueTriggerEnum.COUNT)
            {
                for (int ii = 0; ii < mDialoguesPrepared[dialogue.FiringTrigger].Count; ++ii)
                {
                    if (mDialoguesPrepared[dialogue.FiringTrigger][ii] == dialogue)
                        mDialoguesPrepared[dialogue.FiringTrigger].RemoveAt(ii--);
                }
            }
        }
        else
        {
            DialogueIsActive = false;
        }
    }

    //when the dialogue is finished check to see if we should play more dialogue, and if so, go through the process once more
    public void OnDialogueFinished(DynamicDialogueObjectPrepared obj)
    {
        // Detaches the handler that PlayDialogue attached.
        EventManager.Instance.OnDialogueFinished -= OnDialogueFinished;

        if (mDialoguesToPlayQueue.Count > 0)
        {
            // Keeps the conversation flagged active during the 0.4 second gap before the next
            // line.
            ConversationManager.Instance.DialogueActive = true;
            // Invoke finds PlayDialogue by its name string, so renaming that method breaks this
            // chain.
            Invoke("PlayDialogue", 0.4f);
        }
        else
            DialogueIsActive = false;
    }

    /// <summary>
    /// Every tag in TriggeringTagReqs must pass, and the loop stops at the first failure. Tags
    /// without a case here pass.
    /// </summary>
    bool CheckFiringTagRequirements(DynamicDialogueObjectPrepared dialogue, BaseClass character)
    {
        bool validDialoguePlayRequirements = true;
        for (int ii = 0; ii < dialogue.TriggeringTagReqs.Count; ++ii)
        {
            if (!validDialoguePlayRequirements)
                break;

            switch (dialogue.TriggeringTagReqs[ii])
            {
                case RandomDialogueRequirementTags.REQUIRES_LOW_HEALTH:
                    // Applies only when the dialogue has no bound members or its first bound
                    // member is this character; otherwise the tag fails. It passes when HP
                    // BaseValue is under half of MaxStat: 49 of 100 passes, 50 fails.
                    if (dialogue.RequiredPartyMembers.Count == 0 || dialogue.RequiredPartyMembers[0].playerId == character.UNIQUE_ID)
                    {
                        CharacterStatObject currentHealth = character.GetSubStat(CharacterEnums.CharacterSubStats.HP);
                        if (currentHealth.BaseValue >= currentHealth.MaxStat * .50f)
                            validDialoguePlayRequirements = false;
                    }
                    else
                    {
                        validDialoguePlayRequirements = false;
                    }
                    break;
                case RandomDialogueRequirementTags.IS_RESTING:
                    {
                        // Passes only for a character found in the resting list who is not on
                        // lookout; a character absent from the list fails.
                        RestObject restChar = RestingManager.Instance.mRestingCharacters.Find(r => r.Character == character);
                        validDialoguePlayRequirements = false;
                        if (restChar != null)
                        {
                            validDialoguePlayRequirements = !restChar.IsLookout;
                        }
                    }
                    break;
                case RandomDialogueRequirementTags.IS_NOT_RESTING:
                    {
                        // Passes only for a character found in the resting list who is on lookout;
                        // a character absent from the list fails.
                        RestObject restChar = RestingManager.Instance.mRestingCharacters.Find(r => r.Character == character);
                        validDialoguePlayRequirements = false;
                        if (restChar != null)
                        {
                            validDialoguePlayRequirements = restChar.IsLookout;
                        }
                    }
                    break;
            }
        }

        return validDialoguePlayRequirements;
    }

    //needs to go and check to see if the presence of characters is required for this dialogue or not
    bool CheckRequiredPartyMembers(DynamicDialogueObjectPrepared dialogue, BaseClass character)
    {
        // When bound members exist and the makeup is not ANY, the first of them must be the
        // character that raised the event. After that, every bound member must be found in
        // GetCurrentParty. With no bound members, the list from GetCurrentAliveParty(false) must
        // hold at least NumPartyMembersRequired characters.
        bool validPartyMakeup = true;
        List<BaseClass> members = PartyManager.Instance.GetCurrentParty().ToList();
        if (dialogue.PartyMakeupReq != PartyMakeupEnum.ANY && dialogue.RequiredPartyMembers.Count > 0 && dialogue.RequiredPartyMembers[0].playerId != character.UNIQUE_ID)
        {
            validPartyMakeup = false;
        }

        if (validPartyMakeup)
        {
            for (int ii = 0; ii < dialogue.RequiredPartyMembers.Count; ++ii)
            {
                //trying to associate class to our required list
                BaseClass missingMember = members.Find(c => c.UNIQUE_ID == dialogue.RequiredPartyMembers[ii].playerId);
                if (missingMember == null)
                {
                    validPartyMakeup = false;
                    break;
                }
            }

            if (validPartyMakeup &&
                dialogue.RequiredPartyMembers.Count == 0 &&
                PartyManager.Instance.GetCurrentAliveParty(false).Count < dialogue.NumPartyMembersRequired)
            {
                validPartyMakeup = false;
            }
        }

        return validPartyMakeup;
    }

    bool CheckCharacterForClassOrTrait(BaseClass character, string classReq)
    {
        // A "T:" prefix checks a trait: "T:Name" requires the trait, and "T:!Name" requires its
        // absence. Any exception thrown while parsing or checking the trait yields false.
        if (classReq.StartsWith("T:"))
        {
            //it's a trait
            try
            {
                string specTrait = classReq.Split(':')[1];
                if (specTrait.StartsWith("!"))
                {
                    if (character.HasTrait(Utility.GetEnumFromString<CharacterTrait>(specTrait.Substring(1))))
                        return false;
                }
                else if (!character.HasTrait(Utility.GetEnumFromString<CharacterTrait>(specTrait)))
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        else if (classReq != "None" && character.ClassName.ToLowerInvariant() != classReq.ToLowerInvariant())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Binds the triggering character first and one random alive party member second.
    /// CharacterClassReq entry 0 filters the trigger character and entry 1 filters the partner. A
    /// one-entry list returns false, and an empty list throws inside the try and also returns
    /// false. After a false return that follows the first Add, the first binding stays on the
    /// object, and FindDialogueToSendToPreparedList does not keep such objects.
    /// </summary>
    bool BuildListBasedOnRelationship(DynamicDialogueObjectPrepared dialogueObj, BaseClass character, List<RelationshipStatus> relationShip)
    {
        try
        {
            if (dialogueObj == null || dialogueObj.CharacterClassReq.Count == 1)
                return false;

            List<string> validClasses = new List<string>(dialogueObj.CharacterClassReq);

            if (!CheckCharacterForClassOrTrait(character, validClasses[0]))
                return false;

            DialogueRequirementCharacterObject newObj = new DialogueRequirementCharacterObject();
            newObj.playerId = character.UNIQUE_ID;

            dialogueObj.RequiredPartyMembers.Add(newObj);

            List<BaseClass> characters = PartyManager.Instance.GetCurrentAliveParty(false, false).ToList();
            for (int ii = 0; ii < characters.Count; ++ii)
            {
                if (!CheckCharacterForClassOrTrait(characters[ii], validClasses[1]))
                {
                    characters.Remove(characters[ii--]);
                }
            }

            for (int ii = 0; ii < characters.Count; ++ii)
            {
                // A candidate survives only if its relationship toward the trigger character has
                // one of the listed statuses and, when RequireNewRelationship is set, the two have
                // shared at most one mission.
                if (!relationShip.Contains(characters[ii].GetRelationShip(character.UNIQUE_ID).Status) ||
                    (dialogueObj.RequireNewRelationship && characters[ii].GetRelationShip(newObj.playerId).NumMissionsTogether > 1))
                {
                    characters.Remove(characters[ii--]);
                }
            }

            // Fails when no candidate is left or the only one left is the trigger character.
            if (characters.Count == 0 ||
               (characters.Count == 1 && characters[0] == character))
                return false;

            BaseClass temp = null;
            // Redraws until it lands on someone other than the trigger character.
            do
            {
                temp = characters[UnityEngine.Random.Range(0, characters.Count)];

            } while (temp.UNIQUE_ID == character.UNIQUE_ID);

            newObj = new DialogueRequirementCharacterObject();
            newObj.playerId = temp.UNIQUE_ID;
            dialogueObj.RequiredPartyMembers.Add(newObj);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    //gets a default list of players that hit this trigger, which includes our initiator first followed by our acquisition of the req number of members
    bool HandleStoringRequiredPartyMakeup(DynamicDialogueObjectPrepared dialogueObj, BaseClass character)
    {
        bool success = true;
        // Enemy characters are swapped for the first member of the alive party, so the bindings
        // start from a party member.
        character = character.IsGoodGuy ? character : PartyManager.Instance.GetCurrentAliveParty(false)[0];
        switch (dialogueObj.PartyMakeupReq)
        {
            case PartyMakeupEnum.SAME_PARTY:
            case PartyMakeupEnum.ENTIRE_PARTY:
                {
                    IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty(false);

                    // Both whole-party makeups need a full party of MAX_PARTY_MEMBERS, all alive.
                    // The trigger character is inserted at index 0 and the rest follow in party
                    // order. A dead member found partway stops the loop, with earlier members
                    // already bound.
                    if (party.Count != PartyManager.MAX_PARTY_MEMBERS)
                        success = false;
                    else
                    {
                        for (int ii = 0; ii < party.Count; ++ii)
                        {
                            if (!party[ii].IsAlive)
                            {
                                success = false;
                                break;
                            }

                            DialogueRequirementCharacterObject newObj = new DialogueRequirementCharacterObject();
                            newObj.playerId = party[ii].UNIQUE_ID;
                            if (party[ii].UNIQUE_ID == character.UNIQUE_ID)
                                dialogueObj.RequiredPartyMembers.Insert(0, newObj);
                            else
                                dialogueObj.RequiredPartyMembers.Add(newObj);
                        }
                    }
                }
                break;
            case PartyMakeupEnum.TARGET:
                {
                    List<string> validClasses = new List<string>(dialogueObj.CharacterClassReq);
                    // TARGET binds only the trigger character, after checking it against
                    // CharacterClassReq entry 0.
                    if (!CheckCharacterForClassOrTrait(character, validClasses[0]))
                        return false;

                    DialogueRequirementCharacterObject newObj = new DialogueRequirementCharacterObject();
                    newObj.playerId = character.UNIQUE_ID;
                    dialogueObj.RequiredPartyMembers.Add(newObj);
                }
                break;
            // The relationship makeups differ only in which statuses the partner may have;
            // TARGET_AND_RAND_ALLY accepts all four listed.
            case PartyMakeupEnum.TARGET_AND_RAND_HATED_ALLY:
                success = BuildListBasedOnRelationship(dialogueObj, character, new List<RelationshipStatus> { RelationshipStatus.ENEMIES });
                break;
            case PartyMakeupEnum.TARGET_AND_RAND_FRIENDLY_ALLY:
                success = BuildListBasedOnRelationship(dialogueObj, character, new List<RelationshipStatus> { RelationshipStatus.FRIENDS});
                break;
            case PartyMakeupEnum.TARGET_AND_RAND_GREAT_FRIENDS_ALLY:
                success = BuildListBasedOnRelationship(dialogueObj, character, new List<RelationshipStatus> { RelationshipStatus.GREAT_FRIENDS });
                break;
            case PartyMakeupEnum.TARGET_AND_RAND_ALLY:
                success = BuildListBasedOnRelationship(dialogueObj, character, new List<RelationshipStatus> { RelationshipStatus.ENEMIES, RelationshipStatus.FRIENDS, RelationshipStatus.GREAT_FRIENDS, RelationshipStatus.NEUTRAL });
                break;
            // These two makeups bind two other party members and not the trigger character. Entry
            // 0 of CharacterClassReq tests the trigger character by plain class name, without
            // trait syntax, and entries 1 and 2 name the classes of the two picks, compared
            // case-sensitively. Example: ["None", "A", "B"] accepts any trigger character, binds a
            // random non-trigger member of class A, then one of class B.
            case PartyMakeupEnum.TWO_NON_TARGET_RAND_FRIENDLY_ALLY:
            case PartyMakeupEnum.TWO_NON_TARGET_RAND_ALLY:
                {
                    //get our possible classes
                    List<string> validClasses = new List<string>(dialogueObj.CharacterClassReq);

                    //first one is the original character
                    if (validClasses[0] != "None" && character.ClassName.ToLowerInvariant() != validClasses[0].ToLowerInvariant())
                        success = false;
                    else
                    {
                        // Draws from GetCurrentParty, whereas the relationship makeups draw from
                        // the alive party.
                        IList<BaseClass> party = new List<BaseClass>(PartyManager.Instance.GetCurrentParty());

                        int curNumPartyMembersFound = 1;
                        BaseClass target = null;
                        for (int ii = 1; ii < 3; ++ii)
                        {
                            IList<BaseClass> possCandidates = new List<BaseClass>(party);

                            //now build a list of possible members
                            for (int jj = 0; jj < possCandidates.Count; ++jj)
                            {
                                BaseClass candidate = possCandidates[jj];
                                // Drops candidates of the wrong class, the trigger character, and
                                // anyone already bound by an earlier pass.
                                if (candidate.ClassName != validClasses[ii] || candidate.UNIQUE_ID == character.UNIQUE_ID)
                                {
                                    possCandidates.Remove(candidate);
                                    jj--;
                                }
                                else
                                {//and make sure that candidate isn't already in our list
                                    foreach (var missingMember in dialogueObj.RequiredPartyMembers)
                                    {
                                        if (missingMember.playerId == candidate.UNIQUE_ID)
                                        {
                                            possCandidates.Remove(candidate);
                                            jj--;
                                        }
                                    }
                                }
                            }

                            //store our final target, if we have one
                            if (possCandidates.Count == 0)
                            {
                                // No match for this slot ends the search early, and the count
                                // check below then fails the makeup.
                                break;
                            }

                            //our list is finalized, so pull a random element off of it
                            target = possCandidates[UnityEngine.Random.Range(0, possCandidates.Count)];

                            //setup our second node
                            DialogueRequirementCharacterObject newObj = new DialogueRequirementCharacterObject();
                            newObj.playerId = target.UNIQUE_ID;
                            dialogueObj.RequiredPartyMembers.Add(newObj);

                            ++curNumPartyMembersFound;
                            if (dialogueObj.RequiredPartyMembers.Count == 2)
                                break;
                        }

                        // Success needs exactly two bound members, so a missing class at either
                        // slot fails.
                        if (dialogueObj.RequiredPartyMembers.Count != 2)
                            success = false;
                    }
                    break;
                }
            // ANY binds nobody and succeeds, as does any makeup value without a case here.
            case PartyMakeupEnum.ANY:
                break;
        }

        return success;
    }

    public void ForcePlayDialogue(string id, float delay = 0.0f)
    {
        // Runs as a coroutine on this component, so the lookup happens after the delay;
        // deactivating or destroying the object stops it.
        StartCoroutine(_delayForcedPlay(id, delay));
    }

    IEnumerator _delayForcedPlay(string id, float delay)
    {
        // A zero or negative delay skips waiting, so the dialogue queues in the same frame.
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }

        // Looks only among catalysts registered under NONE; an unregistered id throws from the
        // dictionary indexer once the delay has passed.
        DynamicDialogueObjectCatalyst dialogue = Instance.GetDynamicDialogues(DialogueTriggerEnum.NONE, id);
        if (dialogue != null)
        {
            ForceDialogueToPlayNow(new DynamicDialogueObjectPrepared(dialogue));
        }
    }

    public void ForceDialogueToPlayNow(DynamicDialogueObjectPrepared dialogueObj)
    {
        // The dialogue joins the back of the queue and PlayDialogue plays the head, so a line
        // already queued plays first and this one waits its turn.
        QueueDialogueToPlay(dialogueObj);
        PlayDialogue();
    }

    void AddToPreparedList(DynamicDialogueObjectPrepared dialogueObj)
    {
        // Fire-instantly dialogues skip the prepared lists and go straight to the play queue.
        if(dialogueObj.FireInstantly)
        {
            QueueDialogueToPlay(dialogueObj);
            return;
        }

        mDialoguesPrepared[dialogueObj.FiringTrigger].Add(dialogueObj);

        //sort our lists now with the new dialogues
        mDialoguesPrepared[dialogueObj.FiringTrigger].Sort(delegate(DynamicDialogueObjectPrepared a, DynamicDialogueObjectPrepared b)
        {
            // Negating CompareTo sorts highest Priority first, for example 5, 3, 1. List.Sort is
            // not stable, so equal priorities may change order on each insert.
            return -1 * (a.Priority.CompareTo(b.Priority));
        });
    }

    /// <summary>
    /// Makes two passes, first over fire-instantly catalysts and then over the rest, and stores at
    /// most one random winner from each, so one event adds zero to two dialogues. A winner must
    /// have its party makeup bound successfully; for ENEMY_DIES catalysts the enemy type check
    /// decides instead.
    /// </summary>
    void FindDialogueToSendToPreparedList(List<DynamicDialogueObjectCatalyst> dialogues, BaseClass character, DialogueTriggerEnum trigger)
    {
        for (int jj = 0; jj < 2; ++jj)
        {
            List<DynamicDialogueObjectCatalyst> potentialDialogues = GetDialogues(dialogues, trigger, jj == 0);
            // Shuffling randomizes the order in which bindings are attempted; the final pick below
            // is random as well.
            Utility.Shuffle(potentialDialogues);

            List<DynamicDialogueObjectPrepared> dialoguesToChooseFrom = new List<DynamicDialogueObjectPrepared>();
            for (int ii = 0; ii < potentialDialogues.Count; ++ii)
            {
                DynamicDialogueObjectCatalyst dialogue = potentialDialogues[ii];
                if (dialogue != null)
                {
                    // Each attempt gets its own prepared object, and failed ones are simply not
                    // kept.
                    DynamicDialogueObjectPrepared dialogueObj = new DynamicDialogueObjectPrepared(dialogue);

                    bool success = HandleStoringRequiredPartyMakeup(dialogueObj, character);

                    //checks for enemy types
                    switch (dialogue.CatalystTrigger)
                    {
                        case DialogueTriggerEnum.ENEMY_DIES:
                            {
                                // For AdditionalData containing type=X', the slice runs from
                                // "type=" up to the next single quote, giving type=X, and the part
                                // after "=" is parsed as an enemy group. If "type=" or the closing
                                // quote is missing, the makeup outcome stands.
                                int start = dialogueObj.AdditionalData.IndexOf("type=");
                                if (start != -1)
                                {
                                    int end = dialogueObj.AdditionalData.IndexOf('\'', start);
                                    if (end != -1)
                                    {
                                        EnemyGroupClassification type = Utility.GetEnumFromString<EnemyGroupClassification>(dialogueObj.AdditionalData.Substring(start, end - start).Split('=')[1]);
                                        // The character is cast to BaseEnemy here, and this result
                                        // overrides the success from the makeup binding.
                                        success = (character as BaseEnemy).GroupClassifications.Contains(type);
                                    }
                                }
                            }
                            break;
                    }

                    if (success)
                    {
                        dialoguesToChooseFrom.Add(dialogueObj);
                    }
                }
            }

            if (dialoguesToChooseFrom.Count > 0)
            {
                AddToPreparedList(dialoguesToChooseFrom[UnityEngine.Random.Range(0, dialoguesToChooseFrom.Count)]);
            }
        }
    }

    /// <summary>
    /// Keeps catalysts whose FireInstantly flag equals the requested one and whose ID is not
    /// already waiting in this trigger's prepared list, so a dialogue is not prepared twice for the
    /// same trigger.
    /// </summary>
    private List<DynamicDialogueObjectCatalyst> GetDialogues(List<DynamicDialogueObjectCatalyst> dialogues, DialogueTriggerEnum trigger, bool onlyFireInstantlyDialogues)
    {
        List<DynamicDialogueObjectCatalyst> newList = new List<DynamicDialogueObjectCatalyst>();

        for (int ii = 0; ii < dialogues.Count; ++ii)
        {
            //ignore any dialogues that are already on our queue to fire
            if (mDialoguesPrepared[trigger].Find(d => d.ID == dialogues[ii].ID) == null
                && dialogues[ii].FireInstantly == onlyFireInstantlyDialogues)
            {
                newList.Add(dialogues[ii]);
            }
        }

        return newList;
    }

    public static DialogueTriggerEnum GetEnumFromTriggerString(string text)
    {
        // The parse ignores case, so "ally_turn" and "ALLY_TURN" give the same value; Enum.Parse
        // throws ArgumentException on an unknown name.
        return (DialogueTriggerEnum)Enum.Parse(typeof(DialogueTriggerEnum), text, true);
    }

    public static RandomDialogueRequirementTags GetEnumFromDialogueTagString(string text)
    {
        // Same parse rules, applied to requirement tags.
        return (RandomDialogueRequirementTags)Enum.Parse(typeof(RandomDialogueRequirementTags), text, true);
    }

    public void IncrementDialogueObjectUsage(DynamicDialogueObject dialogue)
    {
        // Finds the registered catalyst by trigger and UniqueName and bumps its usage; an
        // unregistered name throws from the indexer.
        mCatalystDialogues[dialogue.CatalystTrigger][dialogue.UniqueName].IncrementUsage();
    }

    #region Save and Load Methods
    public void SaveData(ES2Writer writer)
    {
        // For each trigger from DANGER_DETECTED up to COUNT, writes the catalyst count followed by
        // a name and data per catalyst. It then walks the same range again for prepared dialogues,
        // writing a count and each one's data. LoadData reads in exactly this order, so both
        // methods must stay in step.
        for(DialogueTriggerEnum jj = DialogueTriggerEnum.DANGER_DETECTED; jj < DialogueTriggerEnum.COUNT; ++jj)
        {
            Dictionary<string, DynamicDialogueObjectCatalyst> objs = mCatalystDialogues[jj];

            writer.Write(objs.Keys.Count);

            foreach (DynamicDialogueObjectCatalyst obj in objs.Values)
            {
                writer.Write(obj.UniqueName);
                obj.SaveData(writer);
            }
        }
        for (DialogueTriggerEnum jj = DialogueTriggerEnum.DANGER_DETECTED; jj < DialogueTriggerEnum.COUNT; ++jj)
        {
            List<DynamicDialogueObjectPrepared> objs = mDialoguesPrepared[jj];

            writer.Write(objs.Count);

            foreach (DynamicDialogueObjectPrepared obj in objs)
            {
                obj.SaveData(writer);
            }
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // Mirrors SaveData's order: catalyst sections for every trigger first, then prepared
        // sections for every trigger.
        for (DialogueTriggerEnum jj = DialogueTriggerEnum.DANGER_DETECTED; jj < DialogueTriggerEnum.COUNT; ++jj)
        {
            int count = reader.Read<int>();
            DynamicDialogueObjectCatalyst obj;
            string key;
            for (int ii = 0; ii < count; ++ii)
            {
                key = reader.Read<string>();
                // A saved name with no registered catalyst still has its data in the stream, so
                // FakeLoadDataForMissingId is handed the reader in place of a real object before
                // the next key is read.
                if (mCatalystDialogues[jj].TryGetValue(key, out obj))
                    obj.LoadData(reader);
                else
                    DynamicDialogueObjectCatalyst.FakeLoadDataForMissingId(reader);
            }
        }

        for (DialogueTriggerEnum jj = DialogueTriggerEnum.DANGER_DETECTED; jj < DialogueTriggerEnum.COUNT; ++jj)
        {
            // Each prepared list is replaced rather than appended to; the saved order, already
            // highest priority first, is kept without re-sorting.
            mDialoguesPrepared[jj] = new List<DynamicDialogueObjectPrepared>();
            int count = reader.Read<int>();
            DynamicDialogueObjectPrepared obj;
            for (int ii = 0; ii < count; ++ii)
            {
                // Built with no catalyst; LoadData supplies its state.
                obj = new DynamicDialogueObjectPrepared(null);
                obj.LoadData(reader);
                mDialoguesPrepared[jj].Add(obj);
            }
        }
    }
    #endregion
}

/// <summary>
/// Binds a dialogue role to one character by its UNIQUE_ID; the checks above treat entry 0 of
/// RequiredPartyMembers as the character that raised the event.
/// </summary>
public class DialogueRequirementCharacterObject
{
    public ShortGuid playerId;
};
