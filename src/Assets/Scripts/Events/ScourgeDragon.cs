/*
 * Runs a recurring scourge cycle on the world's day counter. Init schedules the first scourge 1000
 * days ahead. AdvanceDay then starts it when that day arrives, fires queued attacks while it is
 * active, and on each change of the derived WorldState swaps regional events on every city and
 * repopulates hub quests. Starting runs as a coroutine that shows a UI screen, schedules the next
 * scourge, builds the attack-day queue and waits out any scripted scene before the first attack.
 * The active phase ends only when DoCheckIfScourgeIsOver finds the queue empty, and SaveData and
 * LoadData must keep the same field order.
 */
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;

public class ScourgeDragonManager
{
    /// <summary>
    /// Day the next scourge starts; 0 means unscheduled, which disables the PreScourge window in
    /// WorldState.
    /// </summary>
    private int NextScourgeDate;
    /// <summary>
    /// Day the last scourge ended; 0 means none has ended, so PostScourge cannot apply.
    /// </summary>
    private int LastScourgeDate;
    /// <summary>
    /// Days on which attacks fire, with index 0 the next one due; DoDragonAttack pops the head
    /// after each attack.
    /// </summary>
    private List<int> ScourgeAttackDays = new List<int>();
    private bool ScourgeActive = false;
    /// <summary>
    /// Cities hit during the current scourge, in order; the last entry is the origin for choosing
    /// the next target, and the list is reset when a scourge starts.
    /// </summary>
    private List<CityDetails> LastCityAttacked = new List<CityDetails>();
    /// <summary>
    /// City id for the first attack of a forced scourge; empty means a random city.
    /// </summary>
    private string forcedCityAttack = "";
    /// <summary>
    /// State seen at the end of the previous AdvanceDay, compared to detect transitions; it is
    /// saved so a load does not replay a transition.
    /// </summary>
    public ScourgeWorldState PrevWorldState;

    /// <summary>
    /// Checked in priority order: active, then post, then pre. Example: a scourge ended on day 500,
    /// so PostScourge holds through day 620; with the next one due on day 2000, PreScourge holds
    /// from day 1880. Where both windows overlap, PostScourge wins.
    /// </summary>
    public ScourgeWorldState WorldState
    {
        get
        {
            int date = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            if(ScourgeActive)
            {
                return ScourgeWorldState.ScourgeActive;
            }
            if (LastScourgeDate != 0 && LastScourgeDate + 120 >= date)
            {
                return ScourgeWorldState.PostScourge;
            }
            if (NextScourgeDate != 0 && date + 120 >= NextScourgeDate )
            {
                return ScourgeWorldState.PreScourge;
            }
            return ScourgeWorldState.None;
        }
    }
   

    public void SaveData(ES2Writer writer)
    {
        writer.Write(PrevWorldState);
        writer.Write(NextScourgeDate);
        writer.Write(LastScourgeDate);
        writer.Write(ScourgeActive);
        writer.Write(ScourgeAttackDays);
        // The count lets LoadData know how many city ids follow.
        writer.Write(LastCityAttacked.Count);
        for (int i = 0; i < LastCityAttacked.Count; i++)
        {
            writer.Write(LastCityAttacked[i].UniqueId);
        }
    }

    /// <summary>
    /// Reads in exactly the order SaveData writes. City ids are resolved through CitiesDictionary,
    /// so cities must already be loaded, and a missing id makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        PrevWorldState = reader.Read< ScourgeWorldState>();
        NextScourgeDate = reader.Read<int>();
        LastScourgeDate = reader.Read<int>();
        ScourgeActive = reader.Read<bool>();
        ScourgeAttackDays = reader.ReadList<int>();
        int count = reader.Read<int>();
        LastCityAttacked = new List<CityDetails>();
        for (int i = 0; i < count; i++)
        {
            string cityId = reader.Read<string>();
            LastCityAttacked.Add(RealmSimManager.Instance.CitiesDictionary[cityId]);
        }
    }

    public void Init()
    {
        NextScourgeDate = WorldInfo.Instance.CurrentDaySinceStartOfTime +1000;
    }
    public void AdvanceDay()
    {
        // While any blocking condition holds, the whole day is skipped, including transition
        // handling; PrevWorldState is not updated, so the transition is handled on the next
        // unblocked day.
        if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent ||
            QuestAndDialogueLoader.Instance.ForceScriptToPause || CityViewerController.Instance.IsInCity ||
            GameSceneManager.Instance.IsChangingScenes
            )
        {
            return;
        }
        // Once the coroutine has moved NextScourgeDate forward, this branch stops firing.
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextScourgeDate)
        {
            StartScourgeActive();
        }
        else
        {
            switch (WorldState)
            {
                case ScourgeWorldState.None:
                    break;
                case ScourgeWorldState.PreScourge:
                    break;
                case ScourgeWorldState.ScourgeActive:
                    // Fires when the head of the queue is due; after the 0 placeholder is used,
                    // the head is the day planned 25 to 29 days after the start.
                    if (ScourgeAttackDays.Count > 0  && WorldInfo.Instance.CurrentDaySinceStartOfTime >= ScourgeAttackDays[0])
                    {
                        DoDragonAttack();
                    }
                    break;
                case ScourgeWorldState.PostScourge:
                    break;
                default:
                    break;
            }
        }
        // Each branch adds the new state's regional event and removes the one it replaces. Hub
        // quests are repopulated on any transition.
        if(PrevWorldState != WorldState)
        {
            switch (WorldState)
            {
                case ScourgeWorldState.PostScourge:
                    {
                        foreach (var c in RealmSimManager.Instance.GetCities())
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.PostScourge, c);
                            WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.Scourge, c);
                        }
                    }
                    break;
                case ScourgeWorldState.PreScourge:
                    {
                        foreach (var c in RealmSimManager.Instance.GetCities())
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.PreScourge, c);
                        }
                    }
                    break;
                case ScourgeWorldState.None:
                    {
                        foreach (var c in RealmSimManager.Instance.GetCities())
                        {
                            WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.PostScourge, c);
                        }
                    }
                    break;
                case ScourgeWorldState.ScourgeActive:
                    {
                        foreach (var c in RealmSimManager.Instance.GetCities())
                        {
                            WorldInfo.Instance.AddRegionalEvent(RegionalWorldEventEnum.Scourge, c);
                            WorldInfo.Instance.RemoveRegionalEvent(RegionalWorldEventEnum.PreScourge, c);
                        }
                    }
                    break;
            }
            RealmSimManager.Instance.RepopulateRepeatableQuestInHubs(true);
        }
        // Stored after transition handling so the next call compares against today's state.
        PrevWorldState = WorldState;
    }

    /// <summary>
    /// Requires a non-empty queue, because RemoveAt(0) on an empty list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void DoDragonAttack()
    {
        WorldInfo.Instance.StopSim();
        DoScourgeAttackOnCity();
        ScourgeAttackDays.RemoveAt(0);
    }

    /// <summary>
    /// Records today as LastScourgeDate, which opens the 120-day PostScourge window.
    /// </summary>
    public void DoCheckIfScourgeIsOver()
    {
        if (ScourgeAttackDays.Count == 0)
        {            
            ScourgeActive = false;
            LastScourgeDate = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            WorldInfo.Instance.WorldMap.EndScourge();
        }
    }

    private void StartScourgeActive()
    {
        SystemsManager.Instance.StartChildCoroutine(_startScourgeActive());
    }

    public void ForceScourge()
    {
        ForceScourge("");
    }

    /// <summary>
    /// Skips the date check; place is a city id for the first attack, or "" for a random city.
    /// </summary>
    public void ForceScourge(string place)
    {
        forcedCityAttack = place;
        StartScourgeActive();
    }

    private IEnumerator _startScourgeActive()
    {
        // The screen is placed under the object named "Canvas" and centred there.
        var canvas = UnityEngine.GameObject.Find("Canvas");
        var obj = UnityEngine.GameObject.Instantiate(SystemsManager.Instance.ScourgeUiScreenPrefab, UnityEngine.Vector3.zero,UnityEngine.Quaternion.identity, canvas.transform);
        obj.GetComponent<UnityEngine.RectTransform>().anchoredPosition = UnityEngine.Vector2.zero;
        WorldInfo.Instance.StopSim();
        // Unity's integer Random.Range excludes its maximum, so the next scourge falls 960 to 1199
        // days after today.
        NextScourgeDate = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(120 * 8, 120 * 10);
        ScourgeActive = true;
        ScourgeAttackDays = new List<int>();
        // The 0 placeholder is due at once and is used by the DoDragonAttack at the end of this
        // coroutine, leaving only the planned days.
        ScourgeAttackDays.Add(0);
        // With one attack, today = 3000 and a roll of 27 give the queue [0, 3027].
        int attacks = 1;
        int num = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        for (int i = 0; i < attacks; i++)
        {
            int day = num + UnityEngine.Random.Range(25, 30);
            ScourgeAttackDays.Add(day);
            num = day;
        }
        LastCityAttacked = new List<CityDetails>();
        WorldInfo.Instance.RefreshUiInfo();
        // If a scripted scene starts, the coroutine waits frame by frame until the game leaves the
        // ScriptedEvent state before the first attack.
        if (ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_SCOURGE_START))
        {
            while (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
            {
                yield return null;
            }
        }
        DoDragonAttack();
        yield return null;
    }

    /// <summary>
    /// The first attack takes the forced city or a random one. Later attacks copy the last target's
    /// neighbours, drop any already hit, and pick one at random. Example: history [A, B] and B's
    /// neighbours [A, C] leave [C], so C is appended. If no neighbour remains, nothing is appended
    /// and the last city is attacked again.
    /// </summary>
    private void DoScourgeAttackOnCity()
    {
        if (LastCityAttacked.Count ==0)
        {
            if (forcedCityAttack == "")
            {
                LastCityAttacked.Add(RealmSimManager.Instance.GetRandomCity(true));
            }
            else
            {
                LastCityAttacked.Add(RealmSimManager.Instance.GetCityDetails( forcedCityAttack));
            }
        }
        else
        {
            var cities = new List<CityDetails>(LastCityAttacked[LastCityAttacked.Count - 1].NeighborCities);
            for (int i = 0; i < cities.Count; i++)
            {
                if (LastCityAttacked.Contains(cities[i]))
                {
                    // The decrement rechecks slot i, which now holds the element that shifted
                    // down.
                    cities.RemoveAt(i--);
                }
            }
            if (cities != null && cities.Count>0)
            {
                LastCityAttacked.Add(cities[UnityEngine.Random.Range(0, cities.Count)]);
            }
        }
        // In demo mode the attack always targets a fixed city id, although the history is still
        // updated.
        if (Boot.DEMO_MODE)
        {
            WorldInfo.Instance.WorldMap.DoScourgeAttackonCity(RealmSimManager.Instance.GetCityDetails("graveswood"));
        }
        else
        {
            WorldInfo.Instance.WorldMap.DoScourgeAttackonCity(LastCityAttacked[LastCityAttacked.Count - 1]);
        }
    }
}
