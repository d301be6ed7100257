/*
 * Holds the guild's three council seats (battlemaster, emissary, spymaster), keeps a history list
 * for each seat, and builds candidate members for them. Setup fills any empty seat with a
 * generated level-1 member. The Set methods replace a seat and move the outgoing member into that
 * seat's history. AdvanceDay passes each day to the seated members, and OnMonthlyUpdate unseats
 * any member whose own monthly update returns false. SaveData and LoadData write and read the
 * seats and histories in one fixed order that must match on both sides.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class GuildCouncil
{

    /// <summary>
    /// The members currently seated; null means the seat is empty, and the setup, daily, monthly
    /// and save code all skip null seats.
    /// </summary>
    public GuildCouncilBattlemaster Battlemaster;
    public GuildCouncilEmissary Emissary;
    public GuildCouncilSpymaster Spymaster;

    /// <summary>
    /// Former holders of each seat, in the order they were replaced. The Set methods and LoadData
    /// fill these lists, SaveData writes them after the seats, and nothing here removes entries.
    /// </summary>
    List<GuildCouncilBattlemaster> PreviousBattlemaster = new List<GuildCouncilBattlemaster>();
    List<GuildCouncilEmissary> PreviousEmissary = new List<GuildCouncilEmissary>();
    List<GuildCouncilSpymaster> PreviousSpymaster = new List<GuildCouncilSpymaster>();

    public GuildCouncil()
    {

    }

    /// <summary>
    /// Only fills seats that are still null, so calling it after a load, or after a member was
    /// seated, leaves existing members in place. Each generated member is level 1 and has no linked
    /// character, so it gets placeholder names plus a description and sex from DynamicDataManager.
    /// </summary>
    public void Setup()
    {
        if (Battlemaster == null)
        {
            SetBattlemaster(CreatePotentialBattlemaster(null, 1));
        }

        if (Emissary == null)
        {
            SetMasterEmissary(CreatePotentialEmissary(null, 1));
        }

        if (Spymaster == null)
        {
            SetSpymaster(CreatePotentialSpymaster(null, 1));
        }
    }

    /// <summary>
    /// Moves the current battlemaster, if there is one, into PreviousBattlemaster before replacing
    /// it. Passing null empties the seat. OnMonthlyUpdate dismisses members this way, so a
    /// dismissed member still ends up in the history.
    /// </summary>
    public void SetBattlemaster(GuildCouncilBattlemaster maa)
    {
        if (Battlemaster != null)
        {
            PreviousBattlemaster.Add(Battlemaster);
        }

        Battlemaster = maa;
    }

    /// <summary>
    /// Same archive-then-replace rule as SetBattlemaster, applied to the emissary seat.
    /// </summary>
    public void SetMasterEmissary(GuildCouncilEmissary emissary)
    {
        if (Emissary != null)
        {
            PreviousEmissary.Add(Emissary);
        }

        Emissary = emissary;
    }

    /// <summary>
    /// Same archive-then-replace rule as SetBattlemaster, applied to the spymaster seat.
    /// </summary>
    public void SetSpymaster(GuildCouncilSpymaster moi)
    {
        if (Spymaster != null)
        {
            PreviousSpymaster.Add(Spymaster);
        }

        Spymaster = moi;
    }

    /// <summary>
    /// Builds an unseated emissary candidate. It copies the name and birth day from an existing
    /// character, or generates the member when character is null. FactionRepGainBonus,
    /// GoldQuestBonusRate, CostPerMonth and DiplomaticSkills are all set to 0 here, which overrides
    /// the field default of 1 for DiplomaticSkills.
    /// </summary>
    public static GuildCouncilEmissary CreatePotentialEmissary(BaseClass character, int level)
    {
        // The level argument is overwritten, so every emissary built here is level 1 and gets
        // level-1 template data whatever the caller passed.
        level = 1;

        GuildCouncilEmissary emissary = new GuildCouncilEmissary();

        emissary.Character = character;
        emissary.Level = level;

        if (character == null)
        {
            emissary.FirstName = "FName";
            emissary.LastName = "LName";
            // Birth date is the current day minus a random multiple of 120. Int Random.Range
            // excludes its upper bound, so the multiplier is 35 to 49 and the offset is 4200 to
            // 5880 days.
            emissary.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (UnityEngine.Random.Range(35, 50) * 120);

            // The random template supplies only the description and sex; the names stay as the
            // placeholder strings set above.
            GuildCouncilEmissaryJson json = DynamicDataManager.Instance.GetRandomEmissary(level);

            emissary.Description = json.Description;
            // Sex is compared case-insensitively against "M"; any other value becomes FEMALE.
            emissary.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            emissary.FirstName = character.CharacterInfo.FirstName;
            emissary.LastName = character.CharacterInfo.LastName;
            emissary.BirthDate = character.CharacterInfo.DayBorn;
            emissary.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        emissary.FactionRepGainBonus = 0;
        emissary.GoldQuestBonusRate = 0;

        emissary.CostPerMonth = 0;

        emissary.DiplomaticSkills = 0;

        return emissary;
    }

    /// <summary>
    /// Builds a spymaster candidate the same way as CreatePotentialEmissary: character data when a
    /// character is given, otherwise placeholder names, a random birth date and a level-1 template
    /// from DynamicDataManager.
    /// </summary>
    public static GuildCouncilSpymaster CreatePotentialSpymaster(BaseClass character, int level)
    {
        // As with emissaries, the level argument is forced to 1. Stealth, CostPerMonth and
        // SpymasterSkill below all start at 0.
        level = 1;

        GuildCouncilSpymaster spymaster = new GuildCouncilSpymaster();

        spymaster.Character = character;
        spymaster.Level = level;

        if (character == null)
        {
            spymaster.FirstName = "FName";
            spymaster.LastName = "LName";
            spymaster.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (UnityEngine.Random.Range(35, 50) * 120);

            GuildCouncilSpymasterJson json = DynamicDataManager.Instance.GetRandomSpymaster(level);

            spymaster.Description = json.Description;
            spymaster.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            spymaster.FirstName = character.CharacterInfo.FirstName;
            spymaster.LastName = character.CharacterInfo.LastName;
            spymaster.BirthDate = character.CharacterInfo.DayBorn;
            spymaster.Description = "TODO, need some form a description for guild council members that come from retired players";
        }

        spymaster.Stealth = 0; ;

        spymaster.CostPerMonth = 0;

        spymaster.SpymasterSkill = 0;

        return spymaster;
    }



    /// <summary>
    /// Builds a battlemaster candidate whose stats come from a fixed table keyed by level, with
    /// small random spreads on XP rate and monthly cost. It also gets a random set of up to four
    /// Development traits to teach.
    /// </summary>
    public static GuildCouncilBattlemaster CreatePotentialBattlemaster(BaseClass character, int level)
    {
        // Clamps level to 0..10, so every value reaches one of the switch cases below; for
        // example, -3 becomes 0 and 15 becomes 10. The clamped level is what gets stored and used
        // to fetch the template.
        level = Mathf.Min(Mathf.Max(0, level), 10);

        GuildCouncilBattlemaster battlemaster = new GuildCouncilBattlemaster();

        battlemaster.Character = character;
        battlemaster.Level = level;

        if (character == null)
        {
            battlemaster.FirstName = "FName";
            battlemaster.LastName = "LName";
            battlemaster.BirthDate = WorldInfo.Instance.CurrentDaySinceStartOfTime - (UnityEngine.Random.Range(35, 50) * 120);

            GuildCouncilBattlemasterJson json = DynamicDataManager.Instance.GetRandomBattlemaster(level);

            battlemaster.Description = json.Description;
            battlemaster.Sex = json.Sex.ToUpperInvariant() == "M" ? SexEnum.MALE : SexEnum.FEMALE;
        }
        else
        {
            battlemaster.FirstName = character.CharacterInfo.FirstName;
            battlemaster.LastName = character.CharacterInfo.LastName;
            battlemaster.BirthDate = character.CharacterInfo.DayBorn;

            string mainDescription = "TODO, need some form a description for guild council members that come from retired players";

            battlemaster.Description = mainDescription;
        }

        // TeachingSpeed is always level + 1, and the base XP rate rises by roughly 0.02 per level.
        // Training slots, removal slots, extra reveals and extra recruits step up only at certain
        // levels. RemovingSpeed is not set here and keeps its field default of 1.
        switch (level)
        {
            case 0:
                // Float Random.Range includes both ends, so the rate falls in [base, base + 0.02].
                // For example, level 0 with a roll of 0.013 gives 0.063, which the XpRate setter
                // rounds to 0.06.
                battlemaster.XpRate = 0.05f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 1;
                battlemaster.TeachingSpeed = 1;
                // Int Random.Range excludes its maximum, so level 0 costs 8 to 11 per month and
                // level 10 costs 400 to 499.
                battlemaster.CostPerMonth = UnityEngine.Random.Range(8, 12);
                break;
            case 1:
                battlemaster.XpRate = 0.07f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 1;
                battlemaster.TeachingSpeed = 2;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(14, 18);
                break;
            case 2:
                battlemaster.XpRate = 0.09f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 1;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 1;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 3;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(20, 25);
                break;
            case 3:
                battlemaster.XpRate = 0.11f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 4;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(30, 40);
                break;
            case 4:
                battlemaster.XpRate = 0.13f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 1;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 5;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(55, 65);
                break;
            case 5:
                battlemaster.XpRate = 0.15f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 2;
                battlemaster.TeachingSpeed = 6;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(75, 90);
                break;
            case 6:
                battlemaster.XpRate = 0.17f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 7;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(120, 150);
                break;
            case 7:
                battlemaster.XpRate = 0.19f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 2;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 2;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 8;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(150, 180);
                break;
            case 8:
                battlemaster.XpRate = 0.2f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 2;
                battlemaster.ExtraTraitsToRevealFromRecruits = 3;
                battlemaster.ExtraRecruitsInCities = 3;
                battlemaster.TeachingSpeed = 9;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(200, 230);
                break;
            case 9:
                battlemaster.XpRate = 0.22f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 3;
                battlemaster.ExtraTraitsToRevealFromRecruits = 4;
                battlemaster.ExtraRecruitsInCities = 4;
                battlemaster.TeachingSpeed = 10;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(300, 350);
                break;
            case 10:
                battlemaster.XpRate = 0.23f + UnityEngine.Random.Range(0f, 0.02f);
                battlemaster.TotalCharactersToTrainAtATime = 3;
                battlemaster.TotalTraitsToRemoveAtATime = 3;
                battlemaster.ExtraTraitsToRevealFromRecruits = 5;
                battlemaster.ExtraRecruitsInCities = 5;
                battlemaster.TeachingSpeed = 11;
                battlemaster.CostPerMonth = UnityEngine.Random.Range(400, 500);
                break;
        }

        battlemaster.XpRate = (float)Math.Round(battlemaster.XpRate, 2);

        // Copies the global Development list into a new list, so the random trimming below leaves
        // PopulationManager's list untouched. Only the Development category is filled, and
        // learning jobs can only use categories present in Traits.
        battlemaster.Traits[CharacterTraitCategory.Development] = new List<CharacterTrait>(PopulationManager.Instance.CharacterTraitByCategory[CharacterTraitCategory.Development]);

        // Removes random entries until four remain; a source list of four or fewer is kept whole.
        // For example, 7 source traits lead to three removals, leaving a random 4.
        while (battlemaster.Traits[CharacterTraitCategory.Development].Count > 4)
        {
            battlemaster.Traits[CharacterTraitCategory.Development].RemoveAt(UnityEngine.Random.Range(0, battlemaster.Traits[CharacterTraitCategory.Development].Count));
        }

        return battlemaster;
    }

    /// <summary>
    /// Passes the day tick to each seated member and skips empty seats.
    /// </summary>
    public void AdvanceDay()
    {
        if (Battlemaster != null)
        {
            Battlemaster.AdvanceDay();
        }

        if (Emissary != null)
        {
            Emissary.AdvanceDay();
        }

        if (Spymaster != null)
        {
            Spymaster.AdvanceDay();
        }
    }

    /// <summary>
    /// Each seat is handled on its own. A member whose update returns false is unseated through its
    /// Set method, which also adds that member to the seat's history list.
    /// </summary>
    public void OnMonthlyUpdate()
    {
        if (Battlemaster != null)
        {
            if (!Battlemaster.OnMonthlyUpdate())
            {
                SetBattlemaster(null);
            }
        }

        if (Emissary != null)
        {
            if (!Emissary.OnMonthlyUpdate())
            {
                SetMasterEmissary(null);
            }
        }

        if (Spymaster != null)
        {
            if (!Spymaster.OnMonthlyUpdate())
            {
                SetSpymaster(null);
            }
        }
    }

    /// <summary>
    /// Writes, in order: for each seat, a bool presence flag followed by the member's data when
    /// present; then, for each history list, its count followed by every entry. LoadData reads this
    /// same sequence, so any change must be made on both sides.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Battlemaster != null);

        if (Battlemaster != null)
        {
            Battlemaster.SaveData(writer);
        }

        writer.Write(Emissary != null);

        if (Emissary != null)
        {
            Emissary.SaveData(writer);
        }

        writer.Write(Spymaster != null);

        if (Spymaster != null)
        {
            Spymaster.SaveData(writer);
        }

        writer.Write(PreviousBattlemaster.Count);

        for (int i = 0; i < PreviousBattlemaster.Count; i++)
        {
            PreviousBattlemaster[i].SaveData(writer);
        }

        writer.Write(PreviousEmissary.Count);

        for (int i = 0; i < PreviousEmissary.Count; i++)
        {
            PreviousEmissary[i].SaveData(writer);
        }

        writer.Write(PreviousSpymaster.Count);

        for (int i = 0; i < PreviousSpymaster.Count; i++)
        {
            PreviousSpymaster[i].SaveData(writer);
        }
    }

    /// <summary>
    /// Reads the layout written by SaveData in the same order. Each presence flag decides whether a
    /// new member object is created and filled, so a seat that was empty at save time comes back as
    /// null.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        // Seats are reset first, so a seat that was empty in the save does not keep a member from
        // before the load. The history lists are not reset, so loaded entries are appended to
        // whatever they already hold.
        Battlemaster = null;
        Emissary = null;
        Spymaster = null;

        if (reader.Read<bool>())
        {
            Battlemaster = new GuildCouncilBattlemaster();
            Battlemaster.LoadData(reader);
        }

        if (reader.Read<bool>())
        {
            Emissary = new GuildCouncilEmissary();
            Emissary.LoadData(reader);
        }

        if (reader.Read<bool>())
        {
            Spymaster = new GuildCouncilSpymaster();
            Spymaster.LoadData(reader);
        }

        // Each history list is stored as a count followed by that many entries, in the same
        // battlemaster, emissary, spymaster order that SaveData writes.
        int count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            GuildCouncilBattlemaster battlemaster = new GuildCouncilBattlemaster();

            battlemaster.LoadData(reader);

            PreviousBattlemaster.Add(battlemaster);
        }

        count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            GuildCouncilEmissary emissary = new GuildCouncilEmissary();

            emissary.LoadData(reader);

            PreviousEmissary.Add(emissary);
        }

        count = reader.Read<int>();

        for (int i = 0; i < count; i++)
        {
            GuildCouncilSpymaster spymaster = new GuildCouncilSpymaster();

            spymaster.LoadData(reader);

            PreviousSpymaster.Add(spymaster);
        }
    }
}
