/*
 * Builds a randomized backstory, birth details, name and trait set for a new character from
 * backstory entries read out of JSON data files. StoryBuilderEngine loads each file into a
 * BackstoryObject, files it under its category, and later draws one entry per category using
 * weighted ranges that slowly favour entries passed over. Each drawn entry is turned into a
 * BackstoryForPerson snapshot that holds one text variant, which is what the character keeps and
 * what is written to and read from save data. Trait picking shares a single budget across
 * backstory traits, type-derived traits and the power/weakness template, then always ends by
 * adding two personality traits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The object we serialize
/// </summary>
public class BackstoryForPerson
{
    /// <summary>
    /// Identifier copied from the source BackstoryObject, so a saved snapshot can still be matched
    /// to its data entry.
    /// </summary>
    public string Id;
    public BackstoryCategoryEnum Category;
    public string Text;
    public List<string> LoyaltyQuestIds = new List<string>();
    public CharacterGoalEnum Goal = CharacterGoalEnum.None;
    public List<CharacterTrait> Traits = new List<CharacterTrait>();
    public List<CharacterTraitTypeDescriptor> TraitByType = new List<CharacterTraitTypeDescriptor>();

    /// <summary>
    /// Building a snapshot consumes one text variant from the source object, because
    /// GetTextForPerson moves the chosen line into its used list; the list fields are copied so
    /// later edits to the snapshot do not touch the shared data entry.
    /// </summary>
    public BackstoryForPerson(BackstoryObject obj)
    {
        Id = obj.Id;
        Category = obj.Category;
        Text = obj.GetTextForPerson();
        LoyaltyQuestIds = new List<string>(obj.LoyaltyQuestIds);
        Goal = obj.Goal;
        Traits = new List<CharacterTrait>(obj.Traits);
        TraitByType = new List<CharacterTraitTypeDescriptor>(obj.TraitsByType);
    }

    public BackstoryForPerson()
    {
    }

    /// <summary>
    /// Fills the person-specific placeholders and then repairs grammar the substitution can create;
    /// the pronoun replacements must come before the fixes, e.g. "[pronounSingular] was" with a
    /// pronoun of "they" becomes "they was" and then "they were".
    /// </summary>
    public static string GetDisplayText(StoryPerson person, string Text)
    {
        Text = Text.Replace("[pronounSingular]", person.pronounSingular);
        Text = Text.Replace("[pronounObjective]", person.pronounObjective);
        Text = Text.Replace("[pronounPossessive]", person.pronounPossessive);
        Text = Text.Replace("[PronounSingular]", person.PronounSingular);
        Text = Text.Replace("[PronounObjective]", person.PronounObjective);
        Text = Text.Replace("[PronounPossessive]", person.PronounPossessive);
        Text = Text.Replace("[fullName]", person.FirstLastName);
        Text = Text.Replace("[firstName]", person.FirstName);
        Text = Text.Replace("[lastName]", person.LastName);
        // Turns a possessive on a name ending in s into the plain apostrophe form, e.g. "James's"
        // becomes "James'"; it matches anywhere in the text, not only after names.
        Text = Text.Replace("s's", "s'");
        Text = Text.Replace("they is", "they are");
        Text = Text.Replace("They is", "They are");
        Text = Text.Replace("they was", "they were");
        Text = Text.Replace("They was", "They were");

        return Text;
    }


    /// <summary>
    /// Write order must match LoadData exactly, since the reader has no field names and reads
    /// values back by position.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Id);
        writer.Write(Category);
        writer.Write(Text);
        // The quest list is written as a count followed by that many strings so LoadData knows how
        // many entries to read.
        writer.Write(LoyaltyQuestIds.Count);
        foreach (var l in LoyaltyQuestIds)
        {
            writer.Write(l);
        }
        writer.Write(Goal);
        writer.Write(Traits);
        writer.Write(TraitByType);
    }

    /// <summary>
    /// Reads fields in the same order SaveData wrote them and replaces the quest list rather than
    /// appending to the one made by the field initializer.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        Id = reader.Read<string>();
        Category = reader.Read<BackstoryCategoryEnum>();
        Text = reader.Read<string>();
        int countQuests = reader.Read<int>();
        LoyaltyQuestIds = new List<string>();
        for (int i = 0; i < countQuests; i++)
        {
            LoyaltyQuestIds.Add(reader.Read<string>());
        }
        Goal = reader.Read<CharacterGoalEnum>();
        Traits = reader.ReadList<CharacterTrait>();
        TraitByType = reader.ReadList<CharacterTraitTypeDescriptor>();
    }
}

/// <summary>
/// One backstory entry from the data files, shared by every character that draws it; besides its
/// loaded data it carries selection state that GetBackstoryElement changes on each draw.
/// </summary>
public class BackstoryObject
{
    public string Id;
    public BackstoryCategoryEnum Category;
    // Any dependent story elements needed have to be already used by character for this to apply
    public List<string> StoryPrereq = new List<string>();
    public List<BackstoryPrerequisiteEnum> OtherPreReq = new List<BackstoryPrerequisiteEnum>();
    // when selecting one of the options pick one at random after eliminating the StoryPrereq/OtherPrereq out of the eneralable objects
    public List<string> DialogueText = new List<string>();
    /// <summary>
    /// Base share of the draw; the effective width of this entry's range is this weight plus
    /// ProbabilityOffset.
    /// </summary>
    public float ProbabilityWeight;
    // Once this is picked, this amount of days will occur before this element is usable again
    public int DaysUntilRepeatable;
    // We don't swap in the used one because it will have a different probabilityOffset.
    public int NextDayUsable;
    /// <summary>
    /// Scratch values recomputed on every GetBackstoryElement call for this entry's slice of the
    /// cumulative range, e.g. from 10 to 40 for the second of two entries weighted 10 and 30.
    /// </summary>
    public float probabilityRangeFrom;
    public float probabilityRangeTo;
    /// <summary>
    /// Grows by 1% of the weight each time the entry is considered but not picked, and drops back
    /// to zero when picked.
    /// </summary>
    public float ProbabilityOffset;
    public List<string> LoyaltyQuestIds = new List<string>();

    public CharacterGoalEnum Goal = CharacterGoalEnum.None;
    public List<CharacterTrait> Traits = new List<CharacterTrait>();
    public List<CharacterTraitTypeDescriptor> TraitsByType = new List<CharacterTraitTypeDescriptor>();

    /// <summary>
    /// Variants already handed out; they return to DialogueText only after every variant has been
    /// used once.
    /// </summary>
    public List<string> UsedDialogueText = new List<string>();
    /// <summary>
    /// House id of the opposing side found for the most recent childhood war check; it lives on the
    /// shared entry and is read back in CreateNewCharacter right after the draw.
    /// </summary>
    public string TempWarOppositionSide = "";

    public bool IsUsable
    {
        get
        {
            // Strictly greater, so the entry becomes usable again on the day after NextDayUsable,
            // not on that day itself.
            return WorldInfo.Instance.CurrentDaySinceStartOfTime > NextDayUsable;
        }
    }

    /// <summary>
    /// Converts the string fields of the JSON entry into enum values and prepares the text variants
    /// for display.
    /// </summary>
    public BackstoryObject(BackstoryJsonObject o)
    {
        Id = o.Id;
        Category = Utility.GetEnumFromString<BackstoryCategoryEnum>(o.Category);
        StoryPrereq = new List<string>(o.StoryPrereq);
        for (int i = 0; i < o.OtherPrereq.Length; i++)
        {
            OtherPreReq.Add(Utility.GetEnumFromString<BackstoryPrerequisiteEnum>(o.OtherPrereq[i]));
        }
        for (int i = 0; i < o.Traits.Length; i++)
        {
            Traits.Add(Utility.GetEnumFromString<CharacterTrait>(o.Traits[i]));
        }
        for (int i = 0; i < o.TraitType.Length; i++)
        {
            TraitsByType.Add(Utility.GetEnumFromString<CharacterTraitTypeDescriptor>(o.TraitType[i]));
        }
        DialogueText = new List<string>(o.Text);
        for (int i = 0; i < DialogueText.Count; i++)
        {
            // Capitalizes a pronoun placeholder that opens a new sentence, e.g. ".
            // [pronounSingular] left" becomes ". [PronounSingular] left", so GetDisplayText swaps
            // in the capitalized pronoun.
            DialogueText[i] = DialogueText[i].Replace(". [pronoun", ". [Pronoun");
            // Handles a placeholder at the very start of a line, where no ". " precedes it;
            // Substring(0, 8) needs each text to be at least eight characters long.
            if (DialogueText[i].Substring(0, 8) == "[pronoun")
            {
                // Removes the lowercase "p" at index 1 and inserts "P" in its place, turning
                // "[pronoun..." into "[Pronoun...".
                DialogueText[i] = DialogueText[i].Remove(1, 1);
                DialogueText[i] = DialogueText[i].Insert(1, "P");
            }
        }
        ProbabilityWeight = o.ProbabilityWeight;
        DaysUntilRepeatable = o.DaysUntilRepeatable;
        LoyaltyQuestIds = new List<string>(o.LoyaltyQuest);
        // Goal stays at CharacterGoalEnum.None unless the JSON names a goal.
        if (o.Goal != "")
            Goal = Utility.GetEnumFromString<CharacterGoalEnum>(o.Goal);
    }

    /// <summary>
    /// Draws text variants like cards from a deck: a random variant is moved to the used list, so
    /// no variant repeats until all have been shown.
    /// </summary>
    public string GetTextForPerson()
    {
        // Once every variant is used, the used list becomes the new pool and a fresh empty used
        // list is started.
        if (DialogueText.Count == 0)
        {
            DialogueText = UsedDialogueText;
            UsedDialogueText = new List<string>();
        }
        int selectedIndex = UnityEngine.Random.Range(0, DialogueText.Count);
        string dialogue = DialogueText[selectedIndex];
        DialogueText.RemoveAt(selectedIndex);
        UsedDialogueText.Add(dialogue);
        return dialogue;
    }
}
/// <summary>
/// Loads every backstory entry once and then serves weighted random draws per category for new
/// characters.
/// </summary>
public class StoryBuilderEngine
{
    private List<BackstoryObject> BackstoryElements = new List<BackstoryObject>();
    /// <summary>
    /// Per-category pools that GetBackstoryElement draws from; each entry also sits in
    /// BackstoryElements.
    /// </summary>
    private Dictionary<BackstoryCategoryEnum, List<BackstoryObject>> Elements = new Dictionary<BackstoryCategoryEnum, List<BackstoryObject>>();

    /// <summary>
    /// Each string returned for the data path is parsed as one backstory entry, and a file that
    /// fails to parse is logged and skipped so the rest still load.
    /// </summary>
    public StoryBuilderEngine()
    {
        Debug.Log("GlobalPrefabs.Instance.BASE_FOLDER = " + GlobalPrefabs.Instance.BASE_FOLDER);
        List<string> files = DynamicDataManager.GetDataFromFiles(GlobalPrefabs.Instance.BASE_FOLDER + "WorldSim/Characters/backstories.json");
        // Creates lists for the first five category values, cast from 0 to 4; an entry whose
        // category falls outside them makes the lookup below throw, and the catch then skips that
        // entry.
        for (int i = 0; i < 5; i++)
        {
            Elements[(BackstoryCategoryEnum)i] = new List<BackstoryObject>();
        }
        for (int i = 0; i < files.Count; ++i)
        {
            try
            {
                BackstoryJsonObject o = Newtonsoft.Json.JsonConvert.DeserializeObject<BackstoryJsonObject>(files[i]);
                if (o != null)
                {
                    BackstoryObject newBackstory = new BackstoryObject(o);
                    BackstoryElements.Add(newBackstory);
                    Elements[newBackstory.Category].Add(newBackstory);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Couldn't parse the backstories.json file");
            }
        }
    }

    /// <summary>
    /// Create a new character and assign them a name, both sexes their trait count might change so keep that in mind when setting those values
    /// </summary>
    /// <param name="character"></param>
    /// <param name="firstName"></param>
    /// <param name="lastName"></param>
    /// <param name="age"></param>
    /// <returns></returns>
    public StoryPerson CreateNewCharacter(BaseClass character,string firstName="",string lastName="", int age=-1)
    {
        // Only characters with IsGoodGuy get a birth day, birthplace, name, backstory and traits;
        // for any other character the returned person is left as its constructor made it.
        StoryPerson person = new StoryPerson();
        if (character.IsGoodGuy)
        {
            // Covers the default of -1 as well; UnityEngine.Random.Range with integers excludes
            // its upper bound, so the age becomes 18 to 27.
            if (age <= 15)
                age =UnityEngine.Random.Range(18, 28);
            // Counts 120 days per year and adds a jitter of -120 to 119 days, e.g. day 5000 at age
            // 20 gives 2600 plus the jitter.
            person.DayBorn = WorldInfo.Instance.CurrentDaySinceStartOfTime - age * 120 + UnityEngine.Random.Range(-120, 120);
            List<BackstoryObject> characterBackstory = new List<BackstoryObject>();
            // Origin is drawn first because the birth city is chosen from its Id and the later
            // categories may name it as a story prerequisite.
            characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.Origin, characterBackstory, person));
            person.PlaceOfBirth = RealmSimManager.Instance.GetRandomOriginCity(characterBackstory[0].Id);
            person.Sex = character.PreferredSex;
            if (person.Sex == SexEnum.MALE)
            {
                person.FirstName = firstName!="" ?firstName:IronOathNameGenerator.Instance.GetHumanMaleFirstName();
                person.LastName = lastName != "" ? lastName : IronOathNameGenerator.Instance.GetHumanLastName();
            }
            else
            {
                person.FirstName = firstName != "" ? firstName : IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
                person.LastName = lastName != "" ? lastName : IronOathNameGenerator.Instance.GetHumanLastName();
            }

            // Family, childhood and young-adult entries are drawn in order, each seeing the
            // entries drawn before it; DayBorn and PlaceOfBirth are already set, which the
            // childhood war check needs.
            characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.Family, characterBackstory, person));
            characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.ChildhoodEvent, characterBackstory, person));
            characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.YoungAdultEvent, characterBackstory, person));
            List<BackstoryForPerson> newBackstory = new List<BackstoryForPerson>();            
            CityDetails tempCity = RealmSimManager.Instance.CitiesDictionary[person.PlaceOfBirth];

            // Shared trait budget of 3 or 4 for this whole method, spent in turn by backstory
            // traits, type-derived traits and the template.
            int traitsToAssign = UnityEngine.Random.Range(3, 5);
            List<CharacterTraitTypeDescriptorObject> foundTraits = new List<CharacterTraitTypeDescriptorObject>();
            for (int i = 0; i < characterBackstory.Count; i++)
            {
                BackstoryForPerson loopBackstory = new BackstoryForPerson(characterBackstory[i]);
                loopBackstory.Text = loopBackstory.Text.Replace("[className]", character.ClassNameDisplay);
                loopBackstory.Text = loopBackstory.Text.Replace("[houseNameOfOppositionArmy]", characterBackstory[i].TempWarOppositionSide);
                // Birth town, kingdom and year are filled in now, while [fullName] and pronoun
                // placeholders stay in the stored text for GetDisplayText.
                loopBackstory.Text = loopBackstory.Text.Replace("[birthTown]", RealmSimManager.Instance.GetCityDetails(person.PlaceOfBirth).CityNameDisplay);
                loopBackstory.Text = loopBackstory.Text.Replace("[birthKingdom]", RealmSimManager.Instance.GetCityDetails(person.PlaceOfBirth).kingdom.Name);
                loopBackstory.Text = loopBackstory.Text.Replace("[birthYear]", person.YearBorn.ToString());
                newBackstory.Add(loopBackstory);
                if (character != null)
                {
                    for (int j = 0; j < loopBackstory.Traits.Count; j++)
                    {
                        // Backstory traits are added while the budget lasts; the rest of the list
                        // is walked through but ignored.
                        if (traitsToAssign > 0)
                        {
                            traitsToAssign -= 1;
                            character.AddTrait(loopBackstory.Traits[j]);
                        }
                    }
                    // Caps how many trait-type descriptors each backstory entry contributes:
                    // Range(0, 100) above 50 holds for 49 of the 100 values, giving 2, otherwise
                    // 3.
                    int selectRandomTrait = UnityEngine.Random.Range(0, 100) > 50 ? 2 : 3;
                    for (int j = 0; j < loopBackstory.TraitByType.Count; j++)
                    {
                        foundTraits.Add(PopulationManager.Instance.CharacterTraitByTypeDescriptor[loopBackstory.TraitByType[j]]);
                        selectRandomTrait -= 1;
                        if (selectRandomTrait <= 0)
                            break;
                    }
                }
            }
            person.BackstoryElements = newBackstory;
            List<CharacterTraitTypeDescriptor> conflictingTraitTypes = new List<CharacterTraitTypeDescriptor>();
            List<CharacterTraitTypeDescriptor> traitTypes = new List<CharacterTraitTypeDescriptor>();
            List<CharacterTrait> potentialPersonalityTraits = new List<CharacterTrait>();
            // A descriptor is skipped if its type is the inverse of an already accepted type, so
            // opposite types never both contribute; each accepted type adds its inverse to the
            // blocked list.
            for (int i = 0; i < foundTraits.Count; ++i)
            {
                if (!conflictingTraitTypes.Contains(foundTraits[i].Type))
                {
                    List<CharacterTrait> chosenTraits = foundTraits[i].Traits.ToList();
                    Utility.Shuffle(chosenTraits);
                    traitTypes.Add(foundTraits[i].Type);
                    CharacterTraitTypeDescriptorObject traitByType = foundTraits[i];
                    conflictingTraitTypes.Add(traitByType.InverseType);
                    // Caps each accepted type at 3 or 4 non-personality traits examined; traits
                    // examined after the budget runs out still count toward this cap.
                    int traitsFromFoundType = UnityEngine.Random.Range(0, 100) > 50 ? 3 : 4;
                    foreach(CharacterTrait t in chosenTraits)
                    {
                        // Personality traits are never added here, only gathered into the pool
                        // that the final two picks come from.
                        if(CharacterTraitObject.PersonalityTraits.Contains(t))
                        {
                            potentialPersonalityTraits.Add(t);
                            continue;
                        }
                        if (traitsToAssign > 0)
                        {
                            traitsToAssign -= 1;
                            character.AddTrait(t);
                        }

                        traitsFromFoundType -= 1;
                        if (traitsFromFoundType <= 0)
                            break;

                    }
                }
            }
            {
                // selecting using the template
                List<CharacterTraitTypeDescriptor> power = new List<CharacterTraitTypeDescriptor>
                {
                    CharacterTraitTypeDescriptor.Power,
                    CharacterTraitTypeDescriptor.Ninja,
                    CharacterTraitTypeDescriptor.Student,
                    CharacterTraitTypeDescriptor.Tactical,
                    CharacterTraitTypeDescriptor.Reliable,
                    CharacterTraitTypeDescriptor.NeverGiveUp
                };
                List<CharacterTraitTypeDescriptor> weakness = new List<CharacterTraitTypeDescriptor>
                {
                    CharacterTraitTypeDescriptor.Weak,
                    CharacterTraitTypeDescriptor.NotStealthy,
                    CharacterTraitTypeDescriptor.TerribleLearner,
                    CharacterTraitTypeDescriptor.TacticallyInept,
                    CharacterTraitTypeDescriptor.Unreliable,
                    CharacterTraitTypeDescriptor.QuickToGiveUp
                };
                // Drops template types already taken from the backstory and those blocked as
                // inverses, so the template only adds new kinds of traits.
                power.RemoveAll(d => conflictingTraitTypes.Contains(d) || traitTypes.Contains(d));
                weakness.RemoveAll(d => conflictingTraitTypes.Contains(d) || traitTypes.Contains(d));
                Utility.Shuffle(power);
                Utility.Shuffle(weakness);
                int totalTypes = UnityEngine.Random.Range(3, 5);
                List<CharacterTrait> powerTemplate = new List<CharacterTrait>();
                List<CharacterTrait> weaknessTemplate = new List<CharacterTrait>();

                // Takes up to 3 or 4 types and gets one non-personality trait from each shuffled
                // type; personality traits met along the way join the pool, and a type holding
                // only personality traits adds nothing.
                for (int i = 0; i < totalTypes; i++)
                {
                    if (i >= power.Count)
                        break;
                    List<CharacterTrait> traits = PopulationManager.Instance.CharacterTraitByTypeDescriptor[power[i]].Traits.ToList();
                    Utility.Shuffle(traits);
                    foreach (CharacterTrait trait in traits)
                    {
                        if (CharacterTraitObject.PersonalityTraits.Contains(trait))
                        {
                            potentialPersonalityTraits.Add(trait);
                            continue;
                        }
                        powerTemplate.Add(trait);
                        break;
                    }
                    
                }
                totalTypes = UnityEngine.Random.Range(3, 5);
                for (int i = 0; i < totalTypes; i++)
                {
                    if (i >= weakness.Count)
                        break;
                    List<CharacterTrait> traits = PopulationManager.Instance.CharacterTraitByTypeDescriptor[weakness[i]].Traits.ToList();
                    Utility.Shuffle(traits);
                    foreach (CharacterTrait trait in traits)
                    {
                        if (CharacterTraitObject.PersonalityTraits.Contains(trait))
                        {
                            potentialPersonalityTraits.Add(trait);
                            continue;
                        }
                        weaknessTemplate.Add(trait);
                        break;
                    }
                }
                // Let's 5 percent add a "pure random" trait
                if (UnityEngine.Random.Range(0, 100) <= 5)
                {
                    // This extra trait is added outside the budget; Range(0, 100) yields 0 to 99,
                    // so the check above holds for six of the hundred values.
                    List<CharacterTrait> traits = PopulationManager.Instance.CharacterTraitByTypeDescriptor[CharacterTraitTypeDescriptor.PureRandom].Traits.ToList();
                    character.AddTrait(traits[UnityEngine.Random.Range(0, traits.Count)]);
                }
                
                int switchTemplate = 0;
                int powerIter = 0;
                int weakIter = 0;
                int sentinel = 0;
                // When the budget is already spent, the first trait is removed and the budget set
                // to one, so the template always places at least one trait.
                if (traitsToAssign <= 0)
                {
                    character.RemoveTrait(character.GetTraits()[0]);
                    traitsToAssign = 1;
                }
                // The target is fixed before the loop, and the loop stops early as soon as either
                // template runs out, even if the other still has traits.
                int targetTraitCount = character.GetTraits().Count + traitsToAssign;
                while (character.GetTraits().Count < targetTraitCount)
                {
                    // The counter starts at 0, so picks run weakness, power, power, weakness and
                    // so on, e.g. a budget of 2 adds one weakness and then one power trait.
                    if (powerIter >= powerTemplate.Count || weakIter >= weaknessTemplate.Count)
                        break;
                    // Lets have the power traits be twice as common as the weakness traits
                    if (switchTemplate++ % 3 == 0)
                    {
                        character.AddTrait(weaknessTemplate[weakIter++]);
                    }
                    else
                    {
                        character.AddTrait(powerTemplate[powerIter++]);
                    }
                }
                // If PotentialPersonality traits are too small add some of trait types that didn't select from to get some personality
                if (potentialPersonalityTraits.Count<2 )
                {
                    // Tops the pool up to two with shuffled personality traits not already in it.
                    List<CharacterTrait> th = CharacterTraitObject.PersonalityTraits.ToList();
                    th.RemoveAll(d => potentialPersonalityTraits.Contains(d));
                    Utility.Shuffle(th);
                    int idx = 0;
                    while(potentialPersonalityTraits.Count<2)
                    {
                        potentialPersonalityTraits.Add(th[idx++]);
                    }
                }
                // Exactly two personality traits from the shuffled pool are added on top of the
                // budgeted traits.
                Utility.Shuffle(potentialPersonalityTraits);
                character.AddTrait(potentialPersonalityTraits[0]);
                character.AddTrait(potentialPersonalityTraits[1]);
            }
            
        }
        return person;
    }
    /// <summary>
    /// Draws one entry from a category: it filters the usable entries by prerequisites, lays the
    /// survivors out on a cumulative weighted range, picks a random point and returns the entry
    /// whose slice contains it.
    /// </summary>
    private BackstoryObject GetBackstoryElement(BackstoryCategoryEnum category, List<BackstoryObject> characterBackstory, StoryPerson person)
    {
        // FindAll returns a new list, so the removals below do not touch the category pool itself.
        List<BackstoryObject> usable = Elements[category].FindAll(f => f.IsUsable);
        float probabilityTotal = 0;
        float lowerRange = 0;
        for (int i = 0; i < usable.Count; ++i)
        {

            BackstoryObject obj = usable[i];
            // Story prerequisites are alternatives: one matching Id among the entries already
            // drawn is enough to keep the candidate.
            if(obj.StoryPrereq.Count>0)
            {
                bool foundPrereq = false;
                foreach(string storyReq in obj.StoryPrereq)
                {
                    if (characterBackstory.Find(e => e.Id == storyReq) != null)
                    {
                        foundPrereq = true;
                        break;
                    }
                }
                if(!foundPrereq)
                {
                    // Decrementing i after RemoveAt keeps the next candidate from being skipped
                    // now that it has moved into slot i.
                    usable.RemoveAt(i--);
                    continue;
                }
            }
            if(obj.OtherPreReq.Count>0)
            {
                bool okay = false;
                // Any one satisfied prerequisite keeps the candidate; prerequisites other than
                // DuringWar, and DuringWar outside the childhood category, are always satisfied.
                for (int j = 0; j < obj.OtherPreReq.Count; j++)
                {
                    BackstoryPrerequisiteEnum pr = obj.OtherPreReq[j];
                    // Need to watch out for this because if the category isn't put in the if statement and "okay" is set to true you will have no issue
                    if (pr == BackstoryPrerequisiteEnum.DuringWar)
                    {
                        if (category == BackstoryCategoryEnum.ChildhoodEvent)
                        {
                            int characterDateBornInt = person.DayBorn;
                            // 1440 days is twelve years at 120 days a year; the war must have
                            // started before birth and end after that point.
                            int characterDateTeenInt = person.DayBorn + 1440;
                            for (int k = 0; k < RealmSimManager.Instance.PreviousWars.Count; ++k)
                            {
                                WarObject warObj = RealmSimManager.Instance.PreviousWars[k];
                                if (characterDateBornInt > warObj.StartDayOfWar && characterDateTeenInt < warObj.EndDayOfWar)
                                {
                                    // The opposing house is the defender if the birth city fought
                                    // with the attackers, and the attacker if it fought with the
                                    // defenders; a war the city had no part in does not count.
                                    if (warObj.AttackerSideCities.Find(c => c.UniqueId == person.PlaceOfBirth)!= null)
                                    {
                                        obj.TempWarOppositionSide = warObj.Defender.UniqueHouseId;
                                        okay = true;
                                        break;
                                    }
                                    else if (warObj.DefenderSideCities.Find(c => c.UniqueId == person.PlaceOfBirth) != null)
                                    {

                                        obj.TempWarOppositionSide = warObj.Attacker.UniqueHouseId;
                                        okay = true;
                                        break;
                                    }
                                    
                                }
                            }
                        }
                        else
                        {
                            okay = true;
                        }
                    }
                    else
                        okay = true;
                }
                // Candidates that fail are removed before their slice is laid out, so they take no
                // share of the range and their offset does not grow.
                if (!okay)
                {
                    usable.RemoveAt(i--);
                    continue;
                }
            }
            // Example with weights 10 and 30 and zero offsets: slices run 0 to 10 and 10 to 40,
            // and each offset then grows by 0.1 and 0.3 for later draws.
            obj.probabilityRangeFrom = lowerRange;
            lowerRange += (obj.ProbabilityWeight + obj.ProbabilityOffset);
            obj.probabilityRangeTo = lowerRange;
            obj.ProbabilityOffset += obj.ProbabilityWeight * 0.01f; // increase the probabilityRange by an increasing amount to pimp out older unused backstories
        }
        probabilityTotal = lowerRange;
        // The float overload of Range may return either end of the range.
        float pickedValue = UnityEngine.Random.Range(0, probabilityTotal);
        foreach (BackstoryObject ins in usable)
        {
            // Bounds are strict, so a point landing exactly on a slice edge, including 0 and the
            // total, matches no entry.
            if (pickedValue > ins.probabilityRangeFrom && pickedValue < ins.probabilityRangeTo)
            {
                // Resetting the offset puts the chosen entry back to its base weight for later
                // draws.
                ins.ProbabilityOffset = 0;
                return ins;
            }
        }
        // Reached when the picked point falls on an edge; the first filtered candidate is returned
        // and its offset is left as it is.
        Debug.LogError("Couldn't find a backstory element so returning the first one in the list");
        return usable[0];
    }
}
