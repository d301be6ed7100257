/*
 * Tracks bounties placed on the player and picks dungeon events that carry them. BountiesManager
 * keeps every bounty in one list and also indexes it by kingdom id; AddBounty, RemoveBounty and
 * LoadData keep both in step. Dungeon events are drawn without replacement from a pool that is
 * refilled from the used list once empty. DoWorldEventCheck can pin a drawn event so
 * DoDungeonEventCheck returns it until AdvanceDay clears the pin and expires old bounties.
 * Amounts, durations and bribe multipliers come from severity-specific ranges in the realm
 * variables, and characters and kingdoms are saved by id and resolved on load.
 */
using TIO.Quests;
using UnityEngine;

using System.Collections.Generic;
using TIO;

public class BountyDungeonEvent
{ 
    public string EventName = "";
    public BountyAgainstPlayer Bounty;
    /// <summary>
    /// Stays -1 until the event is first drawn; it is set to the draw day.
    /// </summary>
    public int LastDayPlayed = -1;

    public void SaveData(ES2Writer writer)
    {     
        // The presence flag tells LoadData whether a bounty follows.
        writer.Write(Bounty != null);
        if (Bounty != null)
        {
            Bounty.SaveData(writer);
        }
        writer.Write(EventName);
        writer.Write(LastDayPlayed);
    }

    public void LoadData(ES2Reader reader)
    {
       if( reader.Read<bool>()){
            Bounty = new BountyAgainstPlayer();
            Bounty.LoadData(reader);
        }
        EventName = reader.Read<string>();
        LastDayPlayed = reader.Read<int>();
    }
}



public class BountiesManager {

    /// <summary>
    /// Set by DoWorldEventCheck and cleared by every AdvanceDay; while set, DoDungeonEventCheck
    /// returns it without rolling. It is not saved.
    /// </summary>
    private BountyDungeonEvent ForcedNextBountyEvent;
    public List<BountyAgainstPlayer> Bounties = new List<BountyAgainstPlayer>();
    /// <summary>
    /// Day of the last successful world-event pick; DoWorldEventCheck needs more than 600 days
    /// since then.
    /// </summary>
    public int LastWorldEventDay = 0;
    /// <summary>
    /// Keyed by Kingdom.IdName. Keys are never removed, so a kingdom can map to an empty list.
    /// </summary>
    public Dictionary<string, List<BountyAgainstPlayer>> BountiesByKingdom = new Dictionary< string, List< BountyAgainstPlayer>> ();
    /// <summary>
    /// Pool of events still to be drawn; a drawn event moves to UsedDungeonEvents.
    /// </summary>
    private List<BountyDungeonEvent> DungeonEvents = new List<BountyDungeonEvent>();
    private List<BountyDungeonEvent> UsedDungeonEvents = new List<BountyDungeonEvent>();


    public BountyDungeonEvent DoDungeonEventCheck()
    {
        if (ForcedNextBountyEvent != null)
        {
            return ForcedNextBountyEvent;
        }
        return DoDungeonEventCheck(Bounties);
    }

    /// <summary>
    /// Gathers the bounties in Bounties that name the current kingdom, then rolls a 10% chance per
    /// bounty. Example: 3 bounties give a 30% chance, since a roll of 0 to 99 succeeds below 30.
    /// With 10 or more bounties the roll always succeeds.
    /// </summary>
    public BountyDungeonEvent DoDungeonEventCheck(List<BountyAgainstPlayer> list)
    {
        List<BountyAgainstPlayer> effectedBounties = new List<BountyAgainstPlayer>();

        Kingdom cur = GuildManager.Instance.GetCurrentKingdom();
        
        for (int i = 0; i < Bounties.Count; i++)
        {
            foreach(var a in Bounties[i].EffectedKingdoms)
            {
                if(cur.IdName == a.IdName)
                {
                    effectedBounties.Add(Bounties[i]);
                    break;
                }
            }            
        }

        if (effectedBounties.Count > 0 && UnityEngine.Random.Range(0, 100) <  effectedBounties.Count * 10)
        {
            BountyAgainstPlayer bounty = effectedBounties[UnityEngine.Random.Range(0, effectedBounties.Count)];
            // An empty pool is refilled from the used events. If both are empty, Range(0, 0)
            // returns 0 and indexing throws ArgumentOutOfRangeException, so at least one event
            // must be added through AddBountyEvent first.
            if (DungeonEvents.Count == 0)
            {
                DungeonEvents = new List<BountyDungeonEvent>(UsedDungeonEvents);
                UsedDungeonEvents = new List<BountyDungeonEvent>();
            }

            
            int index = UnityEngine.Random.Range(0, DungeonEvents.Count);
            var evt = DungeonEvents[index];
            DungeonEvents.RemoveAt(index);
            UsedDungeonEvents.Add(evt);
            evt.LastDayPlayed = WorldInfo.Instance.CurrentDaySinceStartOfTime;

            // The event object is shared and reused, so this replaces any bounty attached by an
            // earlier draw.
            evt.Bounty = bounty;
            
            return evt;
        }
        return null;
    }

    /// <summary>
    /// Uses the most recent draw, which is always last in UsedDungeonEvents. Calling it before any
    /// draw indexes -1 and throws.
    /// </summary>
    public ReadableItem GetBountyPage()
    {
        return GetBountyPage(UsedDungeonEvents[UsedDungeonEvents.Count - 1].Bounty);
    }
    /// <summary>
    /// Each call creates and registers a new Common readable item with a fresh ShortGuid id, so
    /// repeated calls produce separate items.
    /// </summary>
    public ReadableItem GetBountyPage(BountyAgainstPlayer bounty)
    {
        ReadableItem readableItem = new ReadableItem(
            "Bounty Notice",
            "A bounty placed on your head by " + bounty.BountyCreator,
            "equipmentScraps",
            new string[] { bounty.BountyDescription },
            ShortGuid.NewGuid().ToString(),
            RarityTier.Common,
            new string[] { "bounty" },
            1f,
            false);
        DynamicDataManager.Instance.LootManager.AddReadableItem(readableItem);
        return readableItem;
    }

    /// <summary>
    /// Example: with LastWorldEventDay 1000 it returns null through day 1600 and is eligible from
    /// day 1601. Any key for the current kingdom passes, even one with an empty list. On success
    /// the event is pinned and the day stamped; on failure nothing is stamped, so a later call can
    /// retry.
    /// </summary>
    public BountyDungeonEvent DoWorldEventCheck()
    {
        if(WorldInfo.Instance.CurrentDaySinceStartOfTime - LastWorldEventDay <= 600)
        {
            return null;
        }
        Kingdom kingdom = GuildManager.Instance.GetCurrentKingdom();
        if (BountiesByKingdom.ContainsKey(kingdom.IdName))
        {
            BountyDungeonEvent value = DoDungeonEventCheck(BountiesByKingdom[kingdom.IdName]);
            if (value != null)
            {
                ForcedNextBountyEvent = value;
                LastWorldEventDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            }
            return value;
        }
        return null;
    }

    /// <summary>
    /// Creator names are stored after InsertNpcNames, so this exact match is against the
    /// substituted text.
    /// </summary>
    public bool CheckIfBountyExists(string creator)
    {
        foreach(var b in Bounties)
        {
            if(b.BountyCreator == creator)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The new event has no bounty and LastDayPlayed -1 until drawn.
    /// </summary>
    public void AddBountyEvent(string dungeonEvent)
    {
        BountyDungeonEvent eventB = new BountyDungeonEvent();
        eventB.EventName = dungeonEvent;
        DungeonEvents.Add(eventB);
    }

    /// <summary>
    /// The pin is cleared first, so a pinned event lasts only until the next day advance. A bounty
    /// expires once today reaches ExpirationDate; its expiry event is shown before removal, and the
    /// decrement keeps the next bounty, now shifted into slot i, from being skipped.
    /// </summary>
    public void AdvanceDay()
    {
        ForcedNextBountyEvent = null;
        for (int i=0;i < Bounties.Count;i++)
        {
            if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= Bounties[i].ExpirationDate)
            {
                if(Bounties[i].EventToSpawnAfterExpiration != "")
                {
                    ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(Bounties[i].EventToSpawnAfterExpiration);
                }
                RemoveBounty(Bounties[i--]);
            }
        }
    }

    /// <summary>
    /// AddBounty and LoadData create a key for every affected kingdom, so these lookups find a list
    /// for any bounty they registered. A kingdom listed twice had the bounty added twice and has it
    /// removed twice here.
    /// </summary>
    public void RemoveBounty(BountyAgainstPlayer bounty)
    {
        foreach(var k in bounty.EffectedKingdoms)
        {
            BountiesByKingdom[k.IdName].Remove(bounty);
        }
        Bounties.Remove(bounty);
    }


    /// <summary>
    /// Charges twice the bribe and removes the bounty only if the guild can afford it; otherwise
    /// nothing changes.
    /// </summary>
    public void PayOffBounty(BountyAgainstPlayer bounty)
    {
        int anount = bounty.GetPayoffAmount();
        if (GuildManager.Instance.Gold >= anount)
        {
            GuildManager.Instance.ModifyGold(-anount, GuildManager.GoldOriginType.PayBountyBribe);
            RemoveBounty(bounty);
        }
    }

    /// <summary>
    /// Severity selects the bribe multiplier, a duration and one amount applied to every person.
    /// Durations multiply the configured bounds by 120 and exclude the maximum, so bounds [1, 3]
    /// give 120 to 359 days. A severity outside these cases leaves days, amount and multiplier at
    /// 0, so the bounty expires on the next AdvanceDay.
    /// </summary>
    public void AddBounty(List<BaseClass> persons,BountySource source, BountySeverity severity, List<Kingdom> kingdomsInvolved,string description,string nameOfCreator,string eventAfterExpiring = "")
    {
        description = Utility.InsertNpcNames(description);
        nameOfCreator = Utility.InsertNpcNames(nameOfCreator);

        BountyAgainstPlayer bounty = new BountyAgainstPlayer();
        bounty.BountyCreator = nameOfCreator;
        bounty.BountyDescription = description;
        bounty.Severity = severity;
        bounty.CreationDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        int value =0;
        var consts = RealmSimManager.Instance.Variables.Data;
        int days = 0;
        switch (severity)
        {
            case BountySeverity.LIGHT:
                {
                    bounty.BribeMultiplier = consts.BountyLightBribeMultiplier;                   
                    days = UnityEngine.Random.Range(120 * consts.BountyLightMonthsLength[0], 120 * consts.BountyLightMonthsLength[1]);
                    value = UnityEngine.Random.Range(consts.BountyLight[0], consts.BountyLight[1]);
                }
                break;
            case BountySeverity.MEDIUM:
                {
                    bounty.BribeMultiplier = consts.BountyMediumBribeMultiplier;
                    days = UnityEngine.Random.Range(120 * consts.BountyMediumYearsLength[0], 120 * consts.BountyMediumYearsLength[1]);
                    value = UnityEngine.Random.Range(consts.BountyMedium[0], consts.BountyMedium[1]);
                }
                break;
            case BountySeverity.HIGH:
                {
                    bounty.BribeMultiplier = consts.BountyHighBribeMultiplier;
                    days = UnityEngine.Random.Range(120 * consts.BountyHighYearsLength[0], 120 * consts.BountyHighYearsLength[1]);
                    value = UnityEngine.Random.Range(consts.BountyHigh[0], consts.BountyHigh[1]);
                }
                break;
            case BountySeverity.SEVERE:
                {
                    bounty.BribeMultiplier = consts.BountySevereBribeMultiplier;
                    days = UnityEngine.Random.Range(120 * consts.BountySevereYearsLength[0], 120 * consts.BountySevereYearsLength[1]);
                    value = UnityEngine.Random.Range(consts.BountySevere[0], consts.BountySevere[1]);
                }
                break;
        }
        bounty.ExpirationDate = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
        

        // The list is copied, so later edits to the caller's list do not affect the bounty.
        bounty.EffectedKingdoms = new List<Kingdom>(kingdomsInvolved);
        bounty.EventToSpawnAfterExpiration = eventAfterExpiring;
        foreach(var person in persons)
        {
            BountyOnPerson p = new BountyOnPerson();
            p.Character = person;
            p.Amount = value;
            bounty.Characters.Add(p);
        }
        

        // The bounty is registered in the main list and in each kingdom's list, which is created
        // on first use.
        Bounties.Add(bounty);
        foreach (var k in kingdomsInvolved)
        {
            if (!BountiesByKingdom.ContainsKey(k.IdName))
            {
                BountiesByKingdom[k.IdName] = new List<BountyAgainstPlayer>();
            }
            BountiesByKingdom[k.IdName].Add(bounty);
        }
    }


    /// <summary>
    /// Each list is written with its count first. BountiesByKingdom and the pinned event are not
    /// written; LoadData rebuilds the index.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Bounties.Count);
        foreach(var a in Bounties)
        {
            a.SaveData(writer);
        }

        writer.Write(DungeonEvents.Count);
        foreach (var a in DungeonEvents)
        {
            a.SaveData(writer);
        }

        writer.Write(UsedDungeonEvents.Count);
        foreach (var a in UsedDungeonEvents)
        {
            a.SaveData(writer);
        }

        writer.Write(LastWorldEventDay);
    }

    /// <summary>
    /// The index is rebuilt from each bounty's EffectedKingdoms. A dungeon event's Bounty is loaded
    /// as its own object, separate from the matching entry in Bounties.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        BountiesByKingdom = new Dictionary<string, List<BountyAgainstPlayer>> ();
        Bounties = new List<BountyAgainstPlayer>();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            BountyAgainstPlayer a = new BountyAgainstPlayer();
            a.LoadData(reader);
            Bounties.Add(a);
            foreach (var k in a.EffectedKingdoms)
            {
                if (!BountiesByKingdom.ContainsKey(k.IdName))
                {
                    BountiesByKingdom[k.IdName] = new List<BountyAgainstPlayer>();
                }
                BountiesByKingdom[k.IdName].Add(a);
            }
        }

        DungeonEvents = new List<BountyDungeonEvent>();

        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            BountyDungeonEvent a = new BountyDungeonEvent();
            a.LoadData(reader);
            DungeonEvents.Add(a);
        }

        UsedDungeonEvents = new List<BountyDungeonEvent>();

        count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            BountyDungeonEvent a = new BountyDungeonEvent();
            a.LoadData(reader);
            UsedDungeonEvents.Add(a);
        }

        LastWorldEventDay = reader.Read<int>();
    }
}
public class BountyOnPerson
{
    public BaseClass Character;
    public int Amount;
    /// <summary>
    /// The character is stored by its UNIQUE_ID string and resolved back through FindCharacter on
    /// load.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(Character.UNIQUE_ID.ToString());
        writer.Write(Amount);
    }

    public void LoadData(ES2Reader reader)
    {
        string u = reader.Read<string>();
        Character = RealmSimManager.Instance.FindCharacter(new ShortGuid(u));
        Amount = reader.Read<int>();
    }
}
public class BountyAgainstPlayer
{
    public List<BountyOnPerson> Characters = new List<BountyOnPerson>();
    public List<BountyOnPerson> HadBountyRemoved = new List<BountyOnPerson>();
    public int BribeMultiplier;
    public bool CanBeBribed = true;
    public int ExpirationDate = -1;
    public int CreationDate = -1;
    public List<Kingdom> EffectedKingdoms = new List<Kingdom>();
    public string BountyDescription = "";
    public string BountyCreator = "";
    public string EventToSpawnAfterBribing = "";
    public string EventToSpawnAfterExpiration = "";
    public BountySource Source;
    public BountySeverity Severity;
    public bool IsBountyInfoKnown;

    /// <summary>
    /// The first character's amount times the multiplier and the upgrade reduction, rounded.
    /// Example: 100 × 2 × 0.9 = 180. An empty Characters list makes the index throw.
    /// </summary>
    public int GetBribeAmount()
    {
        return Utility.RoundToInt( Characters[0].Amount * BribeMultiplier * GuildManager.Instance.Upgrades.GetBribeReduction());
    }

    /// <summary>
    /// Matches the character by reference and returns 0 when it is absent.
    /// </summary>
    public int GetBribeAmount(BaseClass character)
    {
       for(int i =0; i < Characters.Count; i++)
        {
            if (Characters[i].Character == character)
            {
                return Utility.RoundToInt(Characters[i].Amount * BribeMultiplier * GuildManager.Instance.Upgrades.GetBribeReduction());
            }
        }
        return 0;
    }

    /// <summary>
    /// The rounded bribe is doubled, so a bribe of 180 gives a payoff of 360.
    /// </summary>
    public int GetPayoffAmount()
    {
        return Utility.RoundToInt(Characters[0].Amount * BribeMultiplier * GuildManager.Instance.Upgrades.GetBribeReduction()) * 2; ; 
    }

    /// <summary>
    /// LoadData reads in this exact order; kingdoms are written by IdName and resolved through
    /// GetKingdom on load.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(BribeMultiplier);

        writer.Write(Characters.Count);
        foreach(var a in Characters)
        {
            a.SaveData(writer);
        }

        writer.Write(HadBountyRemoved.Count);
        foreach (var a in HadBountyRemoved)
        {
            a.SaveData(writer);
        }

        writer.Write(CanBeBribed);
        writer.Write(ExpirationDate);
        writer.Write(CreationDate);

        writer.Write(EffectedKingdoms.Count);
        foreach(var k in EffectedKingdoms)
        {
            writer.Write(k.IdName);
        }
        writer.Write(BountyDescription);
        writer.Write(BountyCreator);
        writer.Write(Source);
        writer.Write(Severity);
        writer.Write(EventToSpawnAfterBribing);
        writer.Write(EventToSpawnAfterExpiration);
        writer.Write(IsBountyInfoKnown);
    }

    public void LoadData(ES2Reader reader)
    {
        BribeMultiplier = reader.Read<int>();
        int count = reader.Read<int>();
        Characters = new List<BountyOnPerson>();
        for (int i = 0; i < count; i++)
        {
            var a = new BountyOnPerson();
            a.LoadData(reader);
            Characters.Add(a);
        }
        count = reader.Read<int>();
        HadBountyRemoved = new List<BountyOnPerson>();
        for (int i = 0; i < count; i++)
        {
            var a = new BountyOnPerson();
            a.LoadData(reader);
            HadBountyRemoved.Add(a);
        }


        CanBeBribed = reader.Read<bool>(); ;
        ExpirationDate = reader.Read<int>();
        CreationDate = reader.Read<int>();
        count = reader.Read<int>();
        EffectedKingdoms = new List<Kingdom>();
        for (int i = 0; i < count; i++)
        {
            var s = reader.Read<string>();
            
            EffectedKingdoms.Add( RealmSimManager.Instance.GetKingdom(s));
        }
        BountyDescription = reader.Read<string>();
        BountyCreator = reader.Read<string>();
        Source = reader.Read<BountySource>();
        Severity = reader.Read<BountySeverity>();
        EventToSpawnAfterBribing = reader.Read<string>();
        EventToSpawnAfterExpiration = reader.Read<string>();
        IsBountyInfoKnown = reader.Read<bool>();
    }
}
