/*
 * Runs the battlemaster seat: it offers Battlemaster quests on a recurring random schedule and
 * trains characters by adding or removing traits after a countdown. AddCharacterLearningTrait and
 * AddCharacterRemovingTrait queue jobs, limited by the per-level slot counts and to one entry per
 * character per list. AdvanceDay applies each job once the current day reaches its LastDay;
 * learning jobs draw their trait from the pool in Traits. SaveData and LoadData persist the stats,
 * the trait pool and both job queues, storing characters by unique ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildCouncilBattlemaster : GuildCouncilMemberBase
{

    /// <summary>
    /// Trait pool per category. A finished learning job picks a random trait from the list for its
    /// category, so that category must be a key here with a non-empty list.
    /// </summary>
    public Dictionary<CharacterTraitCategory, List<CharacterTrait>> Traits = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();

    /// <summary>
    /// Limits on how many learning and removal jobs can be queued at once; checked only when a job
    /// is added.
    /// </summary>
    public int TotalCharactersToTrainAtATime = 1;
    public int TotalTraitsToRemoveAtATime = 1;
    /// <summary>
    /// TeachingSpeed shortens both learning and removal jobs; here RemovingSpeed only affects the
    /// Skill rating.
    /// </summary>
    public int TeachingSpeed = 1;
    public int RemovingSpeed = 1;
    public int ExtraTraitsToRevealFromRecruits = 0;
    public int ExtraRecruitsInCities = 0;

    /// <summary>
    /// -1 means no quest check has been scheduled yet. The first AdvanceDay treats the check as
    /// due, skips offering a quest and schedules a real check day.
    /// </summary>
    public int NextDayToCheckForQuest = -1;

    float mXpRate;

    public List<CharacterLearningTraitObject> CharactersLearningTraits = new List<CharacterLearningTraitObject>();
    public List<CharacterRemovingTraitObject> CharactersRemovingTraits = new List<CharacterRemovingTraitObject>();

    public float XpRate
    {
        get { return mXpRate; }

        set
        {
            mXpRate = (float)Math.Round(value, 2);
        }
    }

    public override float Skill
    {
        get
        {
            // For example, TeachingSpeed 4 and RemovingSpeed 1 give (4 + 1) / 20 = 0.25.
            return (float)Math.Round((TeachingSpeed + RemovingSpeed) / 20f, 2);
        }
    }

    public override bool OnMonthlyUpdate()
    {
        return base.OnMonthlyUpdate();
    }

    public void SetNextQuestCheckDay()
    {
        // Int Random.Range excludes 70, so the next check is 20 + (45..69 - 4 * Level) days ahead:
        // 65 to 89 days at level 0 and 25 to 49 days at level 10.
        NextDayToCheckForQuest = WorldInfo.Instance.CurrentDaySinceStartOfTime + 20 + (UnityEngine.Random.Range(45, 70) - (Level * 4));
    }

    public override void AdvanceDay()
    {
        base.AdvanceDay();

        int currentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        // Once due, the check is rescheduled whether or not a quest was offered.
        if (currentDay >= NextDayToCheckForQuest)
        {
            if (NextDayToCheckForQuest != -1)
            {
                // A quest is offered only while the guild holds no quest from the Battlemaster
                // location, and each check adds at most one.
                if (GuildManager.Instance.GetQuestsByLoc(QuestGiverLoc.Battlemaster).Count == 0)
                {

                    List<Quest> list = new List<Quest>(QuestEngine.Instance.GetQuestByLoc(QuestGiverLoc.Battlemaster, new List<Quest>(), true, ""));

                    if (list.Count > 0)
                    {
                        GuildManager.Instance.AddPendingQuest(list[UnityEngine.Random.Range(0, list.Count)].ID);

                        NotificationEvent nEvent = new NotificationEvent(NotificationType.GuildEvent, currentDay, "Battlemaster \"I have details on a mission I wanted to bring to your attention.\"");

                        NotificationManager.Instance.AddNotification(nEvent);
                    }
                }
            }

            SetNextQuestCheckDay();
        }


        // A finished learning job gives its character a random trait from the pool for the job's
        // category. The entry is then removed, and i is stepped back so the element that shifted
        // into slot i is not skipped.
        for (int i = 0; i < CharactersLearningTraits.Count; i++)
        {
            if (currentDay >= CharactersLearningTraits[i].LastDay)
            {
                CharacterTrait trait = Traits[CharactersLearningTraits[i].Trait][UnityEngine.Random.Range(0, Traits[CharactersLearningTraits[i].Trait].Count)];

                CharactersLearningTraits[i].Character.AddTrait(trait);

                CharactersLearningTraits.RemoveAt(i);

                i--;
            }
        }

        for (int i = 0; i < CharactersRemovingTraits.Count; i++)
        {
            if (currentDay >= CharactersRemovingTraits[i].LastDay)
            {
                CharacterTrait trait = CharactersRemovingTraits[i].Trait;

                // Finds the character's own trait whose TraitEnum equals the stored value and
                // passes that object to RemoveTrait.
                CharactersRemovingTraits[i].Character.RemoveTrait(CharactersRemovingTraits[i].Character.GetTraits().Find(t => t.TraitEnum == trait));

                CharactersRemovingTraits.RemoveAt(i);

                i--;
            }
        }
    }

    /// <summary>
    /// Queues a job only when the character has no learning job yet and a training slot is free;
    /// otherwise the call does nothing and reports nothing.
    /// </summary>
    public void AddCharacterLearningTrait(BaseClass character, CharacterTraitCategory trait)
    {
        if (!IsLearningTrait(character) && (CharactersLearningTraits.Count < TotalCharactersToTrainAtATime))
        {
            CharacterLearningTraitObject obj = new CharacterLearningTraitObject();

            obj.Character = character;
            obj.Trait = trait;
            obj.StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            // Duration is the configured default minus a rounded random value from TeachingSpeed
            // to 2 * TeachingSpeed. For example, a default of 30 with TeachingSpeed 4 gives 22 to
            // 26 days.
            obj.LastDay = obj.StartDay + (RealmSimManager.Instance.Variables.Data.DefaultDaysToTeachTraits - Utility.RoundToInt(UnityEngine.Random.Range(TeachingSpeed, TeachingSpeed * 2f)));

            CharactersLearningTraits.Add(obj);
        }
    }

    /// <summary>
    /// Follows the same rules as learning, using the removal list and TotalTraitsToRemoveAtATime.
    /// The duration starts from DefaultDaysToRemoveTraits and is also shortened by TeachingSpeed.
    /// </summary>
    public void AddCharacterRemovingTrait(BaseClass character, CharacterTrait trait)
    {
        if (!IsRemovingTrait(character) && (CharactersRemovingTraits.Count < TotalTraitsToRemoveAtATime))
        {
            CharacterRemovingTraitObject obj = new CharacterRemovingTraitObject();

            obj.Character = character;
            obj.Trait = trait;
            obj.StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            obj.LastDay = obj.StartDay + (RealmSimManager.Instance.Variables.Data.DefaultDaysToRemoveTraits - Utility.RoundToInt(UnityEngine.Random.Range(TeachingSpeed, TeachingSpeed * 2f)));

            CharactersRemovingTraits.Add(obj);


        }
    }

    public bool IsLearningTrait(BaseClass character)
    {
        return CharactersLearningTraits.Find(b => b.Character == character) != null;
    }

    public bool IsRemovingTrait(BaseClass character)
    {
        return CharactersRemovingTraits.Find(b => b.Character == character) != null;
    }

    /// <summary>
    /// Removal jobs take priority over learning jobs. Days left are counted to the latest LastDay
    /// in the list, while the name shown is the first entry's. A count of exactly 1 uses the
    /// singular "day".
    /// </summary>
    public override string GetCurrentTaskInfo()
    {
        if (CharactersRemovingTraits.Count > 0)
        {
            int biggestNumber = 0;

            for (int i = 0; i < CharactersRemovingTraits.Count; i++)
            {
                if (CharactersRemovingTraits[i].LastDay > biggestNumber)
                {
                    biggestNumber = CharactersRemovingTraits[i].LastDay;
                }
            }

            int days = biggestNumber - WorldInfo.Instance.CurrentDaySinceStartOfTime;

            string msg = days == 1 ? (days + " day") : days + " days";

            return "Teaching " + CharactersRemovingTraits[0].Character.CharacterInfo.FirstLastName + " for another " + msg;
        }
        else if (CharactersLearningTraits.Count > 0)
        {
            int biggestNumber = 0;

            for (int i = 0; i < CharactersLearningTraits.Count; i++)
            {
                if (CharactersLearningTraits[i].LastDay > biggestNumber)
                {
                    biggestNumber = CharactersLearningTraits[i].LastDay;
                }
            }

            int days = biggestNumber - WorldInfo.Instance.CurrentDaySinceStartOfTime;

            string msg = days == 1 ? (days + " day") : days + " days";

            return "Working with " + CharactersLearningTraits[0].Character.CharacterInfo.FirstLastName + " for another " + msg;
        }
        else
        {
            return "Ready for orders";
        }
    }

    public override string GetStatsDescriptionTextForCouncilScreen()
    {
        return "• Characters Earn Bonus XP\n• Find More Recruits In Towns\n• Learn More Info On Recruits";
    }

    /// <summary>
    /// After the base data this writes the XP rate, then the trait pool as a count followed by
    /// category and list pairs, then the seven int settings. Each job list follows as a count plus
    /// character ID, LastDay, StartDay and trait for every entry. LoadData must read in the same
    /// order.
    /// </summary>
    public override void SaveData(ES2Writer writer)
    {
        base.SaveData(writer);

        writer.Write(mXpRate);

        writer.Write(Traits.Keys.Count);

        foreach (KeyValuePair<CharacterTraitCategory, List<CharacterTrait>> pair in Traits)
        {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

        writer.Write(TotalCharactersToTrainAtATime);
        writer.Write(TotalTraitsToRemoveAtATime);
        writer.Write(TeachingSpeed);
        writer.Write(RemovingSpeed);
        writer.Write(ExtraTraitsToRevealFromRecruits);
        writer.Write(ExtraRecruitsInCities);
        writer.Write(NextDayToCheckForQuest);

        writer.Write(CharactersLearningTraits.Count);

        for (int i = 0; i < CharactersLearningTraits.Count; i++)
        {
            writer.Write(CharactersLearningTraits[i].Character.UNIQUE_ID.ToString());
            writer.Write(CharactersLearningTraits[i].LastDay);
            writer.Write(CharactersLearningTraits[i].StartDay);
            writer.Write(CharactersLearningTraits[i].Trait);
        }

        writer.Write(CharactersRemovingTraits.Count);

        for (int i = 0; i < CharactersRemovingTraits.Count; i++)
        {
            writer.Write(CharactersRemovingTraits[i].Character.UNIQUE_ID.ToString());
            writer.Write(CharactersRemovingTraits[i].LastDay);
            writer.Write(CharactersRemovingTraits[i].StartDay);
            writer.Write(CharactersRemovingTraits[i].Trait);
        }
    }

    public override void LoadData(ES2Reader reader)
    {
        base.LoadData(reader);

        // Read straight into the field; the value was already rounded when it was saved.
        mXpRate = reader.Read<float>();

        int traitCount = reader.Read<int>();

        Traits = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();

        for (int i = 0; i < traitCount; i++)
        {
            CharacterTraitCategory cat = reader.Read<CharacterTraitCategory>();
            List<CharacterTrait> traits = reader.ReadList<CharacterTrait>();

            Traits[cat] = traits;
        }

        TotalCharactersToTrainAtATime = reader.Read<int>();
        TotalTraitsToRemoveAtATime = reader.Read<int>();
        TeachingSpeed = reader.Read<int>();
        RemovingSpeed = reader.Read<int>();
        ExtraTraitsToRevealFromRecruits = reader.Read<int>();
        ExtraRecruitsInCities = reader.Read<int>();
        NextDayToCheckForQuest = reader.Read<int>();

        traitCount = reader.Read<int>();

        CharactersLearningTraits = new List<CharacterLearningTraitObject>();

        for (int i = 0; i < traitCount; i++)
        {
            CharacterLearningTraitObject obj = new CharacterLearningTraitObject();

            // Characters are resolved from their saved IDs through RealmSimManager, so they must
            // be findable there when this load runs.
            obj.Character = RealmSimManager.Instance.FindCharacter(new ShortGuid(reader.Read<string>()));
            obj.LastDay = reader.Read<int>();
            obj.StartDay = reader.Read<int>();
            obj.Trait = reader.Read<CharacterTraitCategory>();

            CharactersLearningTraits.Add(obj);
        }

        traitCount = reader.Read<int>();

        CharactersRemovingTraits = new List<CharacterRemovingTraitObject>();

        for (int i = 0; i < traitCount; i++)
        {
            CharacterRemovingTraitObject obj = new CharacterRemovingTraitObject();

            obj.Character = RealmSimManager.Instance.FindCharacter(new ShortGuid(reader.Read<string>()));
            obj.LastDay = reader.Read<int>();
            obj.StartDay = reader.Read<int>();
            // Removal jobs store a specific CharacterTrait, while learning jobs store a category.
            // Each list must be read with the same type SaveData wrote for it.
            obj.Trait = reader.Read<CharacterTrait>();

            CharactersRemovingTraits.Add(obj);
        }
    }
}
