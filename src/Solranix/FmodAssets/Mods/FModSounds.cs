/*
 * Caches FMOD event paths keyed by the FModEvents enum and plays music, ambience and one-shot
 * sounds through them. It also provides voice-pack lookup, bus volumes and a time-control
 * snapshot. Awake registers the voice packs, fills the cache with null for every enum value, gets
 * the buses, starts the snapshot and launches LoadSoundEvents. That coroutine waits for FMOD's
 * banks, then matches each event's last path segment to an enum name. Music and ambience requests
 * wait in coroutines until SoundsLoaded is set, while one-shots do not wait and are skipped with a
 * warning until their path is cached. FModEvents.Count serves throughout as the "no event" value.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using FMOD;
using FMOD.Studio;
using FMODUnity;
using STOP_MODE = FMOD.Studio.STOP_MODE;
using System.Linq;
public class FModSounds : MonoBehaviour
{
    /// <summary>
    /// A static instance of this component
    /// </summary>
    private static FModSounds _Instance;

    /// <summary>
    /// A cache of the sound event -> the corresponding FMOD event path
    /// </summary>
    [EventRef]
    Dictionary<FModEvents, string> SoundEvents = new Dictionary<FModEvents, string>();
    /// <summary>
    /// Voice packs by name, filled in Awake. GetVoicePack hands out copies, so callers can't change
    /// these entries.
    /// </summary>
    Dictionary<VoicePackName, CharacterVoicePack> VoicePacks = new Dictionary<VoicePackName, CharacterVoicePack>();

    /// <summary>
    /// Bus handles taken in Awake. SetSoundEffectVolume sets the SFX, Solo, UI and Ambience buses
    /// together, and the music bus has its own setter.
    /// </summary>
    private Bus SfxBus;
    private Bus SoloBus;
    private Bus UiBus;
    private Bus MusicBus;
    private Bus AmbienceBus;

    /// <summary>
    /// Snapshot instance started in Awake. SetPitch writes its TimeValue parameter.
    /// </summary>
    private EventInstance TimeControl;
    private ParameterInstance TimeValueParam;

    /// <summary>
    /// Whether or not the sounds have gotten cached
    /// </summary>
    public bool SoundsLoaded = false;

    private EventInstance CurMusic;
    /// <summary>
    /// Count means nothing is playing, and StopMusic resets it to that. PrevMusicEvent is set to
    /// the same new event as CurMusicEvent but is never cleared by StopMusic, so it keeps the last
    /// requested track.
    /// </summary>
    private FModEvents CurMusicEvent;
    public FModEvents PrevMusicEvent;

    private EventInstance CurAmbience;
    /// <summary>
    /// Follows the same rules as the music pair above, with StopAmbience doing the reset.
    /// </summary>
    private FModEvents CurAmbienceEvent;
    public FModEvents PrevAmbienceEvent;

    /// <summary>
    /// Used to find the object that this component is attached to
    /// </summary>
    public static FModSounds Instance
    {
        get
        {
            //Lazy loads in the instance if needed
            if (_Instance == null)
            {
                // Found in the scene lazily on first access, then cached. It stays null if no
                // FModSounds exists.
                _Instance = FindObjectOfType(typeof(FModSounds)) as FModSounds;
            }
            return _Instance;
        }
    }

    /// <summary>
    /// One entry per played one-shot, used to drop repeats of the same event within 0.085 s.
    /// </summary>
    class RecentSoundPlayed
    {
        public FModEvents sound;
        public float time;

        public RecentSoundPlayed(FModEvents s, float t)
        {
            sound = s;
            time = t;
        }
    }

    List<RecentSoundPlayed> RecentSounds = new List<RecentSoundPlayed>();

    public CharacterVoicePack GetVoicePack(VoicePackName name)
    {
        // Returns a copy, so the caller's edits don't reach the registered pack. An unregistered
        // name throws KeyNotFoundException.
        return VoicePacks[name].Copy();
    }

    public void Awake()
    {
        VoicePacks = new Dictionary<VoicePackName, CharacterVoicePack>();

        CharacterVoicePack female = new CharacterVoicePack();
        female.Id = VoicePackName.FEMALE0;
        female.Name = "Female 0";
        female.OnTakeDamage = FModEvents.FemaleTakeDamage0;
        female.OnDealDamage0 = FModEvents.FemaleAttack0;
        female.OnDealDamage1 = FModEvents.FemaleAttack1;
        VoicePacks[female.Id] = female;

        CharacterVoicePack male = new CharacterVoicePack();
        male.Id = VoicePackName.MALE0;
        male.Name = "Male 0";
        male.OnTakeDamage = FModEvents.MaleVoice0TakeDamage;
        male.OnDealDamage0 = FModEvents.Male0DealDamage0;
        male.OnDealDamage1 = FModEvents.Male0DealDamage1;
        VoicePacks[male.Id] = male;

        CharacterVoicePack male1 = new CharacterVoicePack();
        male1.Id = VoicePackName.MALE1;
        male1.Name = "Male 1";
        male1.OnTakeDamage = FModEvents.MaleVoice1TakeDamage;
        // Count marks no attack voice for this pack. DEMON0 below gets the same default by not
        // setting these fields.
        male1.OnDealDamage0 = FModEvents.Count;
        male1.OnDealDamage1 = FModEvents.Count;
        VoicePacks[male1.Id] = male1;

        CharacterVoicePack demon0 = new CharacterVoicePack();
        demon0.Id = VoicePackName.DEMON0;
        demon0.Name = "Demon 0";
        demon0.OnTakeDamage = FModEvents.AnguishedTakeDamage;
        VoicePacks[demon0.Id] = demon0;

        // Blocks until FMOD's pending loads finish, before the buses and snapshot are requested.
        RuntimeManager.WaitForAllLoads();

        //Loads in all the sound events and hashes them for quick lookup
        int max = (int)FModEvents.Count;
        // Seeds a null path for every enum value. Lookups therefore find the key and treat null as
        // not loaded yet or not found in any bank.
        for (int i = 0; i < max; ++i)
        {
            SoundEvents[(FModEvents)i] = null;
        }

        SfxBus = RuntimeManager.GetBus("bus:/SFX");
        SoloBus = RuntimeManager.GetBus("bus:/Solo");
        UiBus = RuntimeManager.GetBus("bus:/UI");
        MusicBus = RuntimeManager.GetBus("bus:/Music");
        AmbienceBus = RuntimeManager.GetBus("bus:/Ambience");

        TimeControl = RuntimeManager.CreateInstance("snapshot:/TimeControl");
        TimeControl.getParameter("TimeValue", out TimeValueParam);
        TimeControl.start();
        
        StartCoroutine(LoadSoundEvents());
    }

    public void OnDisable()
    {
        CurMusic.release();
    }

    public void SetSoundEffectVolume(float volume)
    {
        // Example: volume 1 sets each bus to 0.5, and 0.4 sets them to 0.2. SetMusicVolume applies
        // the same halving to the music bus.
        volume *= 0.5f; //max volume is multiplier of 0.5
        SfxBus.setVolume(volume);
        SoloBus.setVolume(volume);
        UiBus.setVolume(volume);
        AmbienceBus.setVolume(volume);
    }

    IEnumerator LoadSoundEvents()
    {
        // Waits frame by frame until FMOD is initialized and its banks are loaded.
        while (!RuntimeManager.IsInitialized || !RuntimeManager.HasBanksLoaded)
            yield return null;

        Debug.Log("FMOD Banks loaded, caching events...");

        Bank[] banks;
        RuntimeManager.StudioSystem.getBankList(out banks);
        for (var i = 0; i < banks.Length; ++i)
        {
            var bank = banks[i];

            EventDescription[] events;
            bank.getEventList(out events);

            for (var j = 0; j < events.Length; ++j)
            {
                var @event = events[j];

                string path;
                var resultCode = @event.getPath(out path);

                if (resultCode == FMOD.RESULT.OK)
                {
                    // Keeps the text after the last slash, e.g. event:/Music/MidlandBattle1 gives
                    // MidlandBattle1. This must equal an enum name exactly to match.
                    var last = path.Substring(path.LastIndexOf('/') + 1);

                    var soundEvent = FModEvents.Count;
                    // Linear scan over every enum value for each event in each bank.
                    for (var k = 0; k < (int)FModEvents.Count; ++k)
                    {
                        if (((FModEvents)k).ToString() == last)
                        {
                            soundEvent = (FModEvents)k;
                            break;
                        }
                    }
                    // An unmatched event is logged and its path stored under the Count key, which
                    // PlayOneShot refuses to play.
                    if (soundEvent == FModEvents.Count)
                    {
                        Debug.LogError($"Couldn't find sound event for {path}");
                    }

                    SoundEvents[soundEvent] = path;
                }
            }
        }

        // Set once, after every bank's events have been processed. The music and ambience
        // coroutines wait on it.
        SoundsLoaded = true;
        Debug.Log("FMOD events cached " + SoundEvents.Count);
        yield return null;
    }

    public void PlayMusic(FModEvents musicEvent)
    {
        // Requesting the event that is already current does nothing, so the track isn't restarted.
        if (CurMusicEvent != musicEvent)
        {
            StopMusic();
            PrevMusicEvent = musicEvent;
            CurMusicEvent = musicEvent;
            // CurMusicEvent is updated even when playback is skipped here. Another call with the
            // same event therefore stays a no-op until StopMusic resets it.
            if (ConsoleInitializer.mMusicEnabled && !Loader.Instance.DoingIntroLoadingFlow)
            {
                StartCoroutine(AsyncPlayMusic(musicEvent));
            }
        }
    }

    public void PlayAmbience(FModEvents ambianceEvent)
    {
        if (CurAmbienceEvent != ambianceEvent)
        {
            StopAmbience();
            PrevAmbienceEvent = ambianceEvent;
            CurAmbienceEvent = ambianceEvent;
            if (!Loader.Instance.DoingIntroLoadingFlow)
            {
                StartCoroutine(AsyncPlayAmbience(ambianceEvent));
            }
        }
    }

    private IEnumerator AsyncPlayAmbience(FModEvents ambientEvent)
    {
        while (!SoundsLoaded)
            yield return null;

        // A missing or null path logs a warning and plays nothing.
        if (!SoundEvents.ContainsKey(ambientEvent) || SoundEvents[ambientEvent] == null)
        {
            Debug.LogWarning("Couldn't find music for event " + ambientEvent);
            yield break;
        }

        // Fades out the previous instance, then creates and starts a fresh one from the cached
        // path.
        CurAmbience.stop(STOP_MODE.ALLOWFADEOUT);
        CurAmbience = RuntimeManager.CreateInstance(SoundEvents[ambientEvent]);
        CurAmbience.start();
    }

    public void StopAmbience()
    {
        // Stops every event on the ambience bus, not only the current one, and marks no ambience
        // as current.
        AmbienceBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
        CurAmbienceEvent = FModEvents.Count;
    }

    private IEnumerator AsyncPlayMusic(FModEvents musicEvent)
    {
        while (!SoundsLoaded)
            yield return null;

        if (!SoundEvents.ContainsKey(musicEvent) || SoundEvents[musicEvent] == null)
        {
            Debug.LogWarning("Couldn't find music for event " + musicEvent);
            yield break;
        }

        // Same sequence as for ambience: fade out the old instance, then create and start the new
        // one.
        CurMusic.stop(STOP_MODE.ALLOWFADEOUT);
        CurMusic = RuntimeManager.CreateInstance(SoundEvents[musicEvent]);
        CurMusic.start();
    }

    public void StopMusic()
    {
        // Stops every event on the music bus and marks no music as current.
        MusicBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
        CurMusicEvent = FModEvents.Count;
    }

    public void SetMusicVolume(float volume)
    {
        MusicBus.setVolume(volume * 0.5f);
    }

    public void PlayRegionalSpecificBattleMusic()
    {
        FModEvents music = GetRegionalSpecificBattleMusic();
        PlayMusic(music);
    }

    /// <summary>
    /// Outside a dungeon, or on the world map, it picks one of the current kingdom's two battle
    /// tracks. If one of that pair is already playing, that one is kept so the music doesn't
    /// restart. Random.Range(0, 2) returns 0 or 1, a coin flip. Unlisted kingdoms and dungeons fall
    /// through to DungeonBattle.
    /// </summary>
    public FModEvents GetRegionalSpecificBattleMusic()
    {
        //in overworld
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP || TioDungeons.Instance.NotInADungeon)
        {
            //region
            Kingdom kingdom = GuildManager.Instance.GetCurrentKingdom();
            if (kingdom.IdName == "NorthernHold")
            {
                if (Instance.CurMusicEvent == FModEvents.NorthernHoldBattle1 || Instance.CurMusicEvent == FModEvents.NorthernHoldBattle2)
                {
                    return Instance.CurMusicEvent;
                }
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    return FModEvents.NorthernHoldBattle1;
                }
                return FModEvents.NorthernHoldBattle2;
            }
            if (kingdom.IdName == "Midland")
            {
                if (Instance.CurMusicEvent == FModEvents.MidlandBattle1 || Instance.CurMusicEvent == FModEvents.MidlandBattle2)
                {
                    return Instance.CurMusicEvent;
                }
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    return FModEvents.MidlandBattle1;
                }
                return FModEvents.MidlandBattle2;
            }
            if (kingdom.IdName == "Redlands")
            {
                if (Instance.CurMusicEvent == FModEvents.RedlandsBattle1 || Instance.CurMusicEvent == FModEvents.RedlandsBattle2)
                {
                    return Instance.CurMusicEvent;
                }
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    return FModEvents.RedlandsBattle1;
                }
                return FModEvents.RedlandsBattle2;
            }
            if (kingdom.IdName == "Westmire")
            {
                if (Instance.CurMusicEvent == FModEvents.WestmireBattle1 || Instance.CurMusicEvent == FModEvents.WestmireBattle2)
                {
                    return Instance.CurMusicEvent;
                }
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    return FModEvents.WestmireBattle1;
                }
                return FModEvents.WestmireBattle2;
            }
        }

        return FModEvents.DungeonBattle;
    }

    /// <summary>
    /// Chooses and plays the track for where the player is. That is the current city when in a city
    /// or when isInCityOverride is set, the kingdom's region tracks on the world map, or the
    /// dungeon's tile set otherwise.
    /// </summary>
    public void PlayRegionalSpecificMusic(bool isInCityOverride = false)
    {
        //in citygrounds
        if ((CityViewerController.Instance.IsInCity) || isInCityOverride)
        {
            // A city id not listed below plays nothing and leaves the current music on.
            CityDetails city = GuildManager.Instance.GetCurrentCity();
            #region Northern Hold
            if (city.UniqueId == "jorhurst") //Jorhurst
            {
                Instance.PlayMusic(FModEvents.NorthernHoldJorhurst);
                return;
            }
            if (city.UniqueId == "haestenhold") //Haestenhold
            {
                Instance.PlayMusic(FModEvents.NorthernHoldHaestenhold);
                return;
            }
            if (city.UniqueId == "raynelheim") //Raynelheim
            {
                Instance.PlayMusic(FModEvents.NorthernHoldRaynelheim);
                return;
            }
            if (city.UniqueId == "raynelheim") //Raynelheim
            {
                Instance.PlayMusic(FModEvents.NorthernHoldRaynelheim);
                return;
            }
            #endregion
            #region Midland
            if (city.UniqueId == "terham") //Terham
            {
                Instance.PlayMusic(FModEvents.MidlandTerham);
                return;
            }
            if (city.UniqueId == "andilon") //Andilon
            {
                Instance.PlayMusic(FModEvents.MidlandAndilon);
                return;
            }
            if (city.UniqueId == "turrenhold") //Turrenhold
            {
                Instance.PlayMusic(FModEvents.MidlandTurrenhold);
                return;
            }
            if (city.UniqueId == "solace") //Solace
            {
                Instance.PlayMusic(FModEvents.MidlandSolace);
                return;
            }
            #endregion
            #region Redlands
            if (city.UniqueId == "tyr") //Tyr
            {
                Instance.PlayMusic(FModEvents.RedlandsTyr);
                return;
            }
            if (city.UniqueId == "eyros") //Eyros
            {
                Instance.PlayMusic(FModEvents.RedlandsEyros);
                return;
            }
            if (city.UniqueId == "kashaat") //Kashaat
            {
                Instance.PlayMusic(FModEvents.RedlandsKashaat);
                return;
            }
            if (city.UniqueId == "talayse") //Talayse
            {
                Instance.PlayMusic(FModEvents.RedlandsTalayse);
                return;
            }
            #endregion
            #region Westmire
            if (city.UniqueId == "graveswood") //Graveswood
            {
                Instance.PlayMusic(FModEvents.WestmireGraveswood);
                return;
            }
            if (city.UniqueId == "shepfeld") //Shepfeld
            {
                Instance.PlayMusic(FModEvents.WestmireShepfeld);
                return;
            }
            if (city.UniqueId == "athirton") //Athirton
            {
                Instance.PlayMusic(FModEvents.WestmireAthirton);
                return;
            }
        #endregion
        }
        //overworld
        else if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
        {
            Kingdom kingdom = GuildManager.Instance.GetCurrentKingdom();
            // A null kingdom plays nothing. An unlisted kingdom falls back to WestmireRegion1.
            if(kingdom != null)
            {
                if (kingdom.IdName == "NorthernHold")
                {
                    // Each call flips a coin, so a repeat call may switch to the region's other
                    // track. PlayMusic only ignores a request for the event already playing.
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        Instance.PlayMusic(FModEvents.NorthernHoldRegion1);
                        return;
                    }
                    Instance.PlayMusic(FModEvents.NorthernHoldRegion2);
                    return;
                }
                if (kingdom.IdName == "Midland")
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        Instance.PlayMusic(FModEvents.MidlandRegion1);
                        return;
                    }
                    Instance.PlayMusic(FModEvents.MidlandRegion2);
                    return;
                }
                if (kingdom.IdName == "Redlands")
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        Instance.PlayMusic(FModEvents.RedlandsRegion1);
                        return;
                    }
                    Instance.PlayMusic(FModEvents.RedlandsRegion2);
                    return;
                }
                if (kingdom.IdName == "Westmire")
                {
                    if (UnityEngine.Random.Range(0, 2) == 0)
                    {
                        Instance.PlayMusic(FModEvents.WestmireRegion1);
                        return;
                    }
                    Instance.PlayMusic(FModEvents.WestmireRegion2);
                    return;
                }
                Instance.PlayMusic(FModEvents.WestmireRegion1);
                return;   
            }
        }
        //in dungeon
        else
        {
            // Not being in a dungeon also ends on CavesExploration, as do tile set types not
            // listed below.
            if(!TioDungeons.Instance.NotInADungeon)
            {
                switch(TioDungeons.Instance.GetCurrentTileSettingsDetails().Type)
                {
                    case TileSetType.crypt:
                        {
                            Instance.PlayMusic(FModEvents.CryptExploration);
                            return;
                        }
                    case TileSetType.fort:
                        {
                            Instance.PlayMusic(FModEvents.FortExploration);
                            return;
                        }
                    case TileSetType.sand:
                        {
                            Instance.PlayMusic(FModEvents.DunesExploration);
                            return;
                        }
                    // Plains, snow and marsh share the forest track.
                    case TileSetType.plains:
                    case TileSetType.snow:
                    case TileSetType.marsh:
                        {
                            Instance.PlayMusic(FModEvents.ForestExploration);
                            return;
                        }
                    default:
                        {
                            Instance.PlayMusic(FModEvents.CavesExploration);
                            return;
                        }
                }
            }
            Instance.PlayMusic(FModEvents.CavesExploration);
        }
    }

    /// <summary>
    /// Prunes one-shot records older than 0.085 s. RemoveAt(i--) steps the index back so the entry
    /// that slides into slot i is still checked.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < RecentSounds.Count; ++i)
        {
            if (Time.time - RecentSounds[i].time > 0.085f)
            {
                RecentSounds.RemoveAt(i--);
            }
        }
    }

    public void StopSound()
    {
        SfxBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// The position is not used; the one-shot plays the same as the overload below, at the origin.
    /// </summary>
    public void PlayOneShot(FModEvents fmodEvent, Vector3 p)
    {
        PlayOneShot(fmodEvent);
    }

    public void PlayOneShot(FModEvents fmodEvent)
    {
        // Count and the intro loading flow both suppress the sound.
        if (fmodEvent != FModEvents.Count && !Loader.Instance.DoingIntroLoadingFlow)
        {
            // Throttle: if the same event played within the last 0.085 s, as pruned by Update,
            // this call is dropped. Example: after a play at t=1.00, a call at 1.05 is dropped. A
            // call after 1.085 plays once a later Update has removed the record.
            if (RecentSounds.Find((f) => { return f.sound == fmodEvent; }) == null)
            {
                if (!SoundEvents.ContainsKey(fmodEvent) || SoundEvents[fmodEvent] == null)
                {
                    Debug.LogWarning("Couldn't find sound for event " + fmodEvent);
                    return;
                }
                RuntimeManager.PlayOneShot(SoundEvents[fmodEvent], Vector3.zero);
                RecentSounds.Add(new RecentSoundPlayed(fmodEvent, Time.time));
            }
        }
    }

    public void SetPitch(float pitch)
    {
        float tmp;
        TimeValueParam.getValue(out tmp);

        // TimeValue is the inverse of pitch: pitch 1 gives 0, and pitch 0.25 gives 0.75.
        TimeValueParam.setValue(1 - pitch);
    }
}
