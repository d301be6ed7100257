using System.Collections.Generic;

/// <summary>
/// What a character did on their last expedition (shown in the expedition summary) and in the last fight (shown after
/// combat): damage dealt and taken, healing done, who they killed; and their XP and loyalty when the expedition began.
/// </summary>
public class LastDungeonStats
{
    public int DayOfUsage;
    public int StartingXP;
    public float StartingGuildLoyalty;

    public float DamageDealt;
    public float DamageTaken;
    public float AmountHealed;
    public List<string> CharactersKilled = new List<string>();

    public float LastCombatDamageDealt;
    public float LastCombatDamageTaken;
    public float LastCombatAmountHealed;
    public List<string> LastCombatCharactersKilled = new List<string>();

    public LastDungeonStats()
    {
    }

    /// <summary>starts the record of a new expedition of this character</summary>
    public LastDungeonStats(BaseClass character)
    {
        DayOfUsage = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        StartingXP = character.XP;
        StartingGuildLoyalty = character.Loyalty;
    }

    public void OnCombatStart()
    {
        LastCombatDamageDealt = 0;
        LastCombatDamageTaken = 0;
        LastCombatAmountHealed = 0;
        LastCombatCharactersKilled = new List<string>();
    }

    /// <summary>this character dealt amount to target (who takes it into their own record)</summary>
    public void DealDamage(float amount, BaseClass target)
    {
        DamageDealt += amount;
        LastCombatDamageDealt += amount;

        if (target == null)
            return;

        if (target.LastDungeonStats != null && target.LastDungeonStats != this)
        {
            target.LastDungeonStats.DamageTaken += amount;
            target.LastDungeonStats.LastCombatDamageTaken += amount;
        }

        if (!target.IsAlive)
        {
            string name = target.CharacterInfo != null ? target.CharacterInfo.FirstName : target.ClassName;
            CharactersKilled.Add(name);
            LastCombatCharactersKilled.Add(name);
        }
    }

    public void HealedCharacter(int amount, BaseClass target)
    {
        AmountHealed += amount;
        LastCombatAmountHealed += amount;
    }

    public void SaveData(ES2Writer writer)
    {
        writer.Write(DayOfUsage);
        writer.Write(StartingXP);
        writer.Write(StartingGuildLoyalty);
        writer.Write(DamageDealt);
        writer.Write(DamageTaken);
        writer.Write(AmountHealed);
        writer.Write(CharactersKilled);
    }

    public void LoadData(ES2Reader reader)
    {
        DayOfUsage = reader.Read<int>();
        StartingXP = reader.Read<int>();
        StartingGuildLoyalty = reader.Read<float>();
        DamageDealt = reader.Read<float>();
        DamageTaken = reader.Read<float>();
        AmountHealed = reader.Read<float>();
        CharactersKilled = reader.ReadList<string>();
    }
}
