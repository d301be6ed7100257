/*
 * Defines time-bounded world events and their static data. BaseWorldEvent holds a start and end
 * day plus three string slots and serialises them. RegionalWorldEvent ties that window to a city
 * and to a WorldEventData entry looked up by enum id, and takes the end day from the data's
 * LengthOfEvent. The city is stored by id and resolved on first access, so loading only needs the
 * id. Each SaveData must match its LoadData in order.
 */
using System;
using System.Collections.Generic;

public class BaseWorldEvent
{
    public int DateOccured { get; protected set; }
    public int DateEnded { get; protected set; }

    /// <summary>
    /// Half-open window: with DateOccured 100 and DateEnded 130, the event is active on days 100 to
    /// 129. At the default 0 and 0 it is never active.
    /// </summary>
    public bool IsActive {
        get { return WorldInfo.Instance.CurrentDaySinceStartOfTime >= DateOccured && WorldInfo.Instance.CurrentDaySinceStartOfTime < DateEnded;  }

    }

    public void AdvanceDay()
    {
    }

    public string VarA = "";
    public string VarB = "";
    public string VarC = "";

    public virtual void SaveData(ES2Writer writer)
    {
        writer.Write(DateOccured);
        writer.Write(DateEnded);
        writer.Write<object>(VarA);
        writer.Write<object>(VarB);
        writer.Write<object>(VarC);
    }
    public virtual void LoadData(ES2Reader reader)
    {
        DateOccured = reader.Read<int>();
        DateEnded = reader.Read<int>();
        VarA = reader.Read<string>();
        VarB = reader.Read<string>();
        VarC = reader.Read<string>();
    }
}

public class WorldEventEffectOnTradeGoods
{
    public WorldEventEffectOnTradeGoodsEnum EffectId;
    public float Value;
}

public class WorldEventEffects
{
    public WorldEventEffectsEnum EffectId;
    public float Value;
}

public class WorldEventData
{
    public RegionalWorldEventEnum EventId { get; set; }
    public List<WorldEventEffects> Effects = new List< WorldEventEffects> ();
    public float ChanceOfNextEvent = 1;
    public string Description = "";
    public string Name = "";
    public string EventIcon = "";
    public RegionalWorldEventEnum NextEvent;
    public List<WorldEventEffectOnTradeGoods> TradeGoodsEffects= new List <WorldEventEffectOnTradeGoods> ();
    public List<WorldEventsMissionsGeneratedEnum> GeneratedMissionTypes = new List < WorldEventsMissionsGeneratedEnum> ();
    public List<WorldEventEffectsOnEncountersGeneratedEnum> EncountersGenerated = new List <WorldEventEffectsOnEncountersGeneratedEnum> ();
    /// <summary>
    /// Duration in days, added to the start day to give DateEnded.
    /// </summary>
    public int LengthOfEvent;
    public float ChanceToSpawnDungeon = 0;
    public string DynamicDungeonLocationType = null;
    public string DynamicDungeonLocationUniqueId = null;
    public bool AllowDuringDestroyedRegion = true;
}


public class RegionalWorldEvent : BaseWorldEvent
{
    private CityDetails mLocation;
    public  WorldEventData EventData;
    public string LocationId;
    /// <summary>
    /// A null cached city triggers a lookup by LocationId on each access until one is found.
    /// Setting null leaves LocationId unchanged, so the next read resolves the old id again.
    /// </summary>
    public CityDetails Location
    {
        get
        {
            if (mLocation == null)
            {
                mLocation = RealmSimManager.Instance.GetCityDetails(LocationId);

            }
            return mLocation;
        }
        set
        {
            mLocation = value;
            if (value != null)
            {
                LocationId = mLocation.UniqueId;
            }          
        }
    }

    /// <summary>
    /// Passing Count skips the data lookup, leaving EventData null and both days at 0. Otherwise a
    /// missing id makes the dictionary indexer throw. A non-null city has its overhead display
    /// refreshed.
    /// </summary>
    public RegionalWorldEvent(RegionalWorldEventEnum id,CityDetails location)
    {        
        Location = location;
        if (location !=null) { 
            LocationId = location.UniqueId;
            location.stageObject.RefreshOverheadTextAndGraphics();
        }
        if (id != RegionalWorldEventEnum.Count)
        {
            EventData = DynamicDataManager.Instance.RegionalWorldEventData[id];
            DateOccured = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            DateEnded = DateOccured  + EventData.LengthOfEvent;
        }

    }

    /// <summary>
    /// The dates are written here and again by the base class. LoadData reads both copies in the
    /// same order, and the base values overwrite with identical numbers. Location must resolve to a
    /// city, or UniqueId is read from null.
    /// </summary>
    public override void SaveData(ES2Writer writer)
    {       
        writer.Write(EventData.EventId);
        writer.Write(Location.UniqueId);
        writer.Write(DateOccured);
        writer.Write(DateEnded);
        base.SaveData(writer);
    }

    public override void LoadData(ES2Reader reader)
    {
        RegionalWorldEventEnum id = reader.Read<RegionalWorldEventEnum>();        
        EventData =  DynamicDataManager.Instance.RegionalWorldEventData[id];
        // Only the id is restored; Location resolves it on next access.
        LocationId = reader.Read<string>();
        DateOccured = reader.Read<int>();
        DateEnded = reader.Read<int>();
        base.LoadData(reader);
    }
}
