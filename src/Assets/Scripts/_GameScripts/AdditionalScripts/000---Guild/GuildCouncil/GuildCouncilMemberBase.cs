/*
 * Base for council members: it holds a member's identity and pay, and its monthly update takes
 * CostPerMonth from the guild's gold. When the gold is short, it posts a notice and returns false
 * instead. Subclasses supply Skill and the council screen text, and may override the daily work,
 * the task text and saving. SaveData and LoadData must read and write fields in the same order, so
 * an override that adds fields has to keep base and own fields in matching order on both sides.
 */
using UnityEngine;

// What every member of the guild council (battlemaster, emissary, spymaster) has: who they are,
// their monthly pay, and the day-by-day work each kind of member does.
public abstract class GuildCouncilMemberBase
{
    public BaseClass Character;
    public int Level;
    public string FirstName = "";
    public string LastName = "";
    public int BirthDate;
    public string Description = "";
    public SexEnum Sex;
    public int CostPerMonth;

    public string FirstLastName
    {
        get { return FirstName + " " + LastName; }
    }

    public abstract float Skill { get; }

    public int GetAge()
    {
        return WorldInfo.Instance.GetCurrentAgeFromBirthday(BirthDate);
    }

    // Pays the month's wage; false when the guild cannot pay and the member leaves.
    public virtual bool OnMonthlyUpdate()
    {
        // The gold check comes before the zero-cost test, so a cost of 0 fails only when Gold is
        // negative. With Gold 40 and a cost of 50, no gold is taken; the notice is posted and the
        // method returns false.
        if (GuildManager.Instance.Gold < CostPerMonth)
        {
            NotificationManager.Instance.AddNotification(new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime,
                FirstLastName + " has left the council, as the company could not pay " + CostPerMonth + Utility.CoinAbbrev + "."));
            return false;
        }
        if (CostPerMonth > 0)
        {
            GuildManager.Instance.ModifyGold(-CostPerMonth, GuildManager.GoldOriginType.GuildCouncil);
        }
        return true;
    }

    public virtual void AdvanceDay()
    {
    }

    public virtual string GetCurrentTaskInfo()
    {
        return "Ready for orders";
    }

    public abstract string GetStatsDescriptionTextForCouncilScreen();

    public virtual void SaveData(ES2Writer writer)
    {
        // A missing Character is saved as an empty string, which LoadData turns back into null.
        // Otherwise the id is looked up through RealmSimManager on load.
        writer.Write(Character == null ? "" : Character.UNIQUE_ID.ToString());
        writer.Write(Level);
        writer.Write(FirstName);
        writer.Write(LastName);
        writer.Write(BirthDate);
        writer.Write(Description);
        writer.Write(Sex);
        writer.Write(CostPerMonth);
    }

    public virtual void LoadData(ES2Reader reader)
    {
        string id = reader.Read<string>();
        Character = id == "" ? null : RealmSimManager.Instance.FindCharacter(new ShortGuid(id));
        Level = reader.Read<int>();
        FirstName = reader.Read<string>();
        LastName = reader.Read<string>();
        BirthDate = reader.Read<int>();
        Description = reader.Read<string>();
        Sex = reader.Read<SexEnum>();
        CostPerMonth = reader.Read<int>();
    }
}
