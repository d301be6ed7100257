/*
 * Saves and loads whole campaigns as single files, each read and written in one sequential pass. A
 * save writes a header, then every manager's data in a fixed order, then the dungeon's data if the
 * header says the party was in one. Loading runs as a coroutine in several stages: it fades out,
 * tears down the running game and reloads the world map scene, then waits until the loaders report
 * ready. Only then does it read the header and the parts in the same order, and it switches to the
 * dungeon scene when needed. While loading, IsCurrentlyLoadingFile and ARE_WE_LOADING are set, and
 * CurSaveFileHeader holds the file's header, so CUR_SAVE_FILE_LOADING_FILE_VERSION_INT reports
 * that file's version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TIO.Quests;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Saves and loads campaigns through Easy Save 2. Each save is one file in persistentDataPath/FILE_LOCATION, named
/// "campaignId_n.txt" (or "campaignId_auto.txt" for the autosave). A file holds a SaveHeaderObject, then the data of
/// every part of the game in a fixed order (see WriteParts/ReadParts), then the dungeon when the party was in one.
/// The save and load screens are a popup listing SaveLoadListItems (prefab SAVE_LIST_ITEM_PREFAB).
/// Lives on MainSystems, which is kept for the whole run.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{
    /// <summary>
    /// A static field rather than a const, combined with Application.persistentDataPath in
    /// SaveFolder to give the folder that every save is listed from and written to.
    /// </summary>
    public static string FILE_LOCATION = "saves";
    /// <summary>
    /// Set at the start of _loadFile and cleared both when loading finishes and when it fails.
    /// </summary>
    public static bool ARE_WE_LOADING = false;
    public const string SAVE_LIST_ITEM_PREFAB = "Prefabs/UI/SaveLoad/SaveLoadListItem.prefab";

    // The format written by this build: the newest fields gated by Boot.Added*BuildNumber and by the version int are written.
    public const float SAVE_VERSION_NUM = 0.5146f;
    /// <summary>
    /// A fresh SaveHeaderObject starts with these two numbers, so outside a load the version
    /// reported by CUR_SAVE_FILE_LOADING_FILE_VERSION_INT is this build's.
    /// </summary>
    public const int SAVE_VERSION_INT = 50000561;

    private static SaveLoadManager _instance;
    public static SaveLoadManager Instance
    {
        get
        {
            // Lazy lookup: an existing component in the scene is reused, and only when there is
            // none is one created on its own GameObject that survives scene loads.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SaveLoadManager)) as SaveLoadManager;
                if (_instance == null)
                {
                    _instance = new GameObject("SaveLoadManager").AddComponent<SaveLoadManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// fileName is never written to the file; it comes from the path the header was read from
    /// (GetAllSaves, _loadFile) or is set by CreateHeader.
    /// </summary>
    public class SaveHeaderObject
    {
        public string saveId;
        public string fileName;
        public string guildName;
        public string flagBG;
        public string flagSigil;
        public DifficultyPresetEnum difficulty;
        public IronManMode ironManMode;
        public float playTime;
        public string DateDisplay;
        public long saveTimeTicks;
        public int daysSinceStartOfTime;
        public int firstDayOfAdventure;
        public float VersionNum = SAVE_VERSION_NUM;
        public int VersionInt = SAVE_VERSION_INT;
        public bool inDungeon;

        public void SaveData(ES2Writer writer)
        {
            // LoadData reads these fields back in exactly this order and with the same types, so
            // any field added here must go in at the same place there, or every later value in the
            // file is misread.
            writer.Write(VersionNum);
            writer.Write(VersionInt);
            writer.Write(saveId);
            writer.Write(guildName);
            writer.Write(flagBG);
            writer.Write(flagSigil);
            writer.Write(difficulty);
            writer.Write(ironManMode);
            writer.Write(playTime);
            writer.Write(DateDisplay);
            // Stored as an invariant-culture string and parsed back with long.Parse; a value that
            // doesn't parse throws, which GetAllSaves catches by skipping that file.
            writer.Write(saveTimeTicks.ToString(CultureInfo.InvariantCulture));
            writer.Write(daysSinceStartOfTime);
            writer.Write(firstDayOfAdventure);
            writer.Write(inDungeon);
        }

        public void LoadData(ES2Reader reader)
        {
            VersionNum = reader.Read<float>();
            VersionInt = reader.Read<int>();
            saveId = reader.Read<string>();
            guildName = reader.Read<string>();
            flagBG = reader.Read<string>();
            flagSigil = reader.Read<string>();
            difficulty = reader.Read<DifficultyPresetEnum>();
            ironManMode = reader.Read<IronManMode>();
            playTime = reader.Read<float>();
            DateDisplay = reader.Read<string>();
            saveTimeTicks = long.Parse(reader.Read<string>(), CultureInfo.InvariantCulture);
            daysSinceStartOfTime = reader.Read<int>();
            firstDayOfAdventure = reader.Read<int>();
            inDungeon = reader.Read<bool>();
        }
    }

    /// <summary>
    /// Stays ShortGuid.Empty until a campaign id is set or a file loads; DoAutoSave does nothing
    /// while it is empty.
    /// </summary>
    private ShortGuid mSaveId = ShortGuid.Empty;
    /// <summary>
    /// The campaign being played; a new id (set when a new game starts) also marks the first day of the adventure.
    /// </summary>
    public ShortGuid SaveId
    {
        get { return mSaveId; }
        set
        {
            // Assigning an id also resets FirstDayOfAdventure to the current world day, or to 0
            // when there is no WorldInfo. _loadFile writes mSaveId directly, so loading does not
            // trigger this reset and takes the day from the file.
            mSaveId = value;
            FirstDayOfAdventure = WorldInfo.Instance != null ? WorldInfo.Instance.CurrentDaySinceStartOfTime : 0;
        }
    }
    public int FirstDayOfAdventure;

    /// <summary>Header of the file being loaded, or of this build's format when nothing is loading.</summary>
    public SaveHeaderObject CurSaveFileHeader = new SaveHeaderObject();
    /// <summary>
    /// During a load this is the version of the file being read; afterwards, and after a failed
    /// load, CurSaveFileHeader is replaced by a fresh header, so it falls back to SAVE_VERSION_INT.
    /// </summary>
    public int CUR_SAVE_FILE_LOADING_FILE_VERSION_INT { get { return CurSaveFileHeader.VersionInt; } }
    public bool IsCurrentlyLoadingFile { get; private set; }

    /// <summary>
    /// Consumed by the next DoAutoSave call, which then skips exactly one autosave.
    /// </summary>
    private bool mSkipNextAutoSave;

    private void Awake()
    {
        // A second SaveLoadManager removes only itself (the component, not its GameObject), so the
        // first instance stays the singleton.
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private string SaveFolder
    {
        get { return Path.Combine(Application.persistentDataPath, FILE_LOCATION); }
    }

    private string GetPath(string fileName)
    {
        // For example, "abc_auto" becomes persistentDataPath/saves/abc_auto.txt.
        return Path.Combine(SaveFolder, fileName + ".txt");
    }

    // ------------------- headers -------------------
    public List<SaveHeaderObject> GetAllSaves()
    {
        List<SaveHeaderObject> headers = new List<SaveHeaderObject>();
        // With no saves folder there are no saves, and an empty list is returned.
        if (!Directory.Exists(SaveFolder))
        {
            return headers;
        }
        // Only the header at the start of each file is read. A file whose header can't be read is
        // logged and left out, so one bad file doesn't hide the others.
        foreach (string file in Directory.GetFiles(SaveFolder, "*.txt"))
        {
            try
            {
                using (ES2Reader reader = ES2Reader.Create(file))
                {
                    SaveHeaderObject header = new SaveHeaderObject();
                    header.LoadData(reader);
                    header.fileName = Path.GetFileNameWithoutExtension(file);
                    headers.Add(header);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Unreadable save file " + file + ": " + e.Message);
            }
        }
        // Sorted newest first by save ticks. GetNewestSave relies on this order, and the load
        // screen does too, so it shows each campaign by its newest file.
        headers.Sort((a, b) => b.saveTimeTicks.CompareTo(a.saveTimeTicks));
        return headers;
    }

    public SaveHeaderObject GetNewestSave()
    {
        List<SaveHeaderObject> saves = GetAllSaves();
        return saves.Count > 0 ? saves[0] : null;
    }

    private SaveHeaderObject CreateHeader(string fileName)
    {
        // Playtime is refreshed before PlayTime is copied into the header below.
        SystemsManager.Instance.UpdatePlaytime();
        DifficultyOptions options = SystemsManager.Instance.DifficultyOptions;
        SaveHeaderObject header = new SaveHeaderObject();
        header.saveId = mSaveId.Value;
        header.fileName = fileName;
        header.guildName = GuildManager.Instance.GuildName;
        header.flagBG = options.FlagBGId;
        header.flagSigil = options.SigilId;
        header.difficulty = options.DifficultyPreset;
        header.ironManMode = options.IronManMode;
        header.playTime = SystemsManager.Instance.PlayTime;
        DateTime now = DateTime.Now;
        header.saveTimeTicks = now.Ticks;
        // Only for display; ordering uses saveTimeTicks.
        header.DateDisplay = now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        header.daysSinceStartOfTime = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        header.firstDayOfAdventure = FirstDayOfAdventure;
        // This one flag decides both whether WriteSaveFile appends the dungeon data and whether
        // _loadFile loads the dungeon scene and reads that data.
        header.inDungeon = GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && TioDungeons.Instance != null;
        return header;
    }

    // ------------------- saving -------------------
    /// <summary>
    /// Opens the save screen: a new save, or overwrite one of this campaign's files. Ironman campaigns keep one file.
    /// </summary>
    public void SaveData()
    {
        // When multiple save files aren't allowed, saving skips the screen and overwrites the
        // campaign's single autosave file.
        if (!SystemsManager.Instance.DifficultyOptions.AllowMultipleSaveFiles)
        {
            WriteSaveFile(mSaveId.Value + "_auto");
            GenPop done = PopupManager.Instance.SpawnSimpleGenPop("Saved", "The campaign has been saved.");
            done.AddOkButton();
            done.Show();
            return;
        }

        GenPop pop = PopupManager.Instance.SpawnGenPop("Save Game", "", PopupManager.DEFAULT_POP_SIZE);
        pop.AddButton("New Save", delegate
        {
            // The tick count makes each new save's file name distinct from the others within the
            // campaign.
            WriteSaveFile(mSaveId.Value + "_" + DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
            pop.Shutdown();
        });
        // Only files of the current campaign are offered for overwriting, newest first; the lambda
        // captures the per-file local fileHeader.
        foreach (SaveHeaderObject header in GetAllSaves().FindAll(h => h.saveId == mSaveId.Value))
        {
            SaveHeaderObject fileHeader = header;
            AddListItem(pop, fileHeader, -1, true, element =>
            {
                WriteSaveFile(fileHeader.fileName);
                pop.Shutdown();
            });
        }
        pop.AddCancelButton();
        pop.Show();
    }

    public void DoAutoSave()
    {
        // The skip request is checked before anything else, so it is used up by the next call even
        // if that call would have saved nothing.
        if (mSkipNextAutoSave)
        {
            mSkipNextAutoSave = false;
            return;
        }
        // No autosave while a file is loading or before any campaign id exists.
        if (IsCurrentlyLoadingFile || mSaveId == ShortGuid.Empty)
        {
            return;
        }
        WriteSaveFile(mSaveId.Value + "_auto");
    }

    public void DontDoNextAutoSave()
    {
        mSkipNextAutoSave = true;
    }

    private void WriteSaveFile(string fileName)
    {
        // Has no effect when the folder already exists.
        Directory.CreateDirectory(SaveFolder);
        SaveHeaderObject header = CreateHeader(fileName);
        // Write order is header, parts, then optional dungeon data, matching the read order in
        // _loadFile; nothing is committed until writer.Save().
        using (ES2Writer writer = ES2Writer.Create(GetPath(fileName)))
        {
            header.SaveData(writer);
            WriteParts(writer);
            if (header.inDungeon)
            {
                TioDungeons.Instance.SaveData(writer);
            }
            writer.Save();
        }
        Debug.Log("Saved " + GetPath(fileName));
    }

    // The parts in the order their LoadData look each other up: the people of the realm before the houses
    // (SimRulingHouse.LoadData finds its rulers), the roster before the cities (a city's infirmary finds its patients
    // by id) and before the bounties on the company (each names members of the roster), the roster before the
    // party. The houses a quest or the council names before the realm's own data are made while the file is read
    // (SimHouseDataManager.HouseTable); the cities and kingdoms stand from the world map's start.
    private void WriteParts(ES2Writer writer)
    {
        SystemsManager.Instance.SaveData(writer);
        WorldInfo.Instance.SaveData(writer);
        PopulationManager.Instance.SaveData(writer);
        GuildManager.Instance.SaveData(writer);
        RealmSimManager.Instance.SaveData(writer);
        RealmSimManager.Instance.BountiesManager.SaveData(writer);
        PartyManager.Instance.SaveData(writer);
        QuestAndDialogueLoader.Instance.SaveData(writer);
        ScriptedDialogueSceneManager.Instance.SaveData(writer);
        DynamicDialogueManager.Instance.SaveData(writer);
        DynamicDataManager.Instance.LootManager.SaveData(writer);
    }

    /// <summary>
    /// Each LoadData reads in sequence what its SaveData wrote, so this list must name the same
    /// parts in the same order as WriteParts.
    /// </summary>
    private void ReadParts(ES2Reader reader)
    {
        SystemsManager.Instance.LoadData(reader);
        WorldInfo.Instance.LoadData(reader);
        PopulationManager.Instance.LoadData(reader);
        GuildManager.Instance.LoadData(reader);
        RealmSimManager.Instance.LoadData(reader);
        RealmSimManager.Instance.BountiesManager.LoadData(reader);
        PartyManager.Instance.LoadData(reader);
        QuestAndDialogueLoader.Instance.LoadData(reader);
        ScriptedDialogueSceneManager.Instance.LoadData(reader);
        DynamicDialogueManager.Instance.LoadData(reader);
        DynamicDataManager.Instance.LootManager.LoadData(reader);
    }

    // ------------------- deleting -------------------
    public void DeleteSaveFile(SaveHeaderObject header)
    {
        // A file that is already gone is ignored.
        string path = GetPath(header.fileName);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void DeleteCampaign(SaveHeaderObject header)
    {
        // Removes every file that shares the campaign id, autosave included.
        foreach (SaveHeaderObject file in GetAllSaves().FindAll(h => h.saveId == header.saveId))
        {
            DeleteSaveFile(file);
        }
    }

    // ------------------- loading -------------------
    /// <summary>
    /// Opens the load screen: one entry per campaign, then the files of the chosen campaign.
    /// onClose runs when the screen is closed without loading.
    /// </summary>
    public void StartLoadDataFlow(GlobalPrefabs.LoadingScreenVisibleCB onClose = null)
    {
        List<SaveHeaderObject> saves = GetAllSaves();
        // Campaigns are listed once per distinct saveId; because saves are sorted newest first,
        // each campaign is shown by its newest header along with its file count.
        GenPop pop = PopupManager.Instance.SpawnGenPop("Load Game", saves.Count == 0 ? "No saved games." : "", PopupManager.DEFAULT_POP_SIZE);
        List<string> campaigns = new List<string>();
        foreach (SaveHeaderObject header in saves)
        {
            if (campaigns.Contains(header.saveId))
            {
                continue;
            }
            campaigns.Add(header.saveId);
            // Each campaign entry captures its own file list, newest first, for the file screen.
            List<SaveHeaderObject> files = saves.FindAll(h => h.saveId == header.saveId);
            AddListItem(pop, header, files.Count, false, element =>
            {
                pop.Shutdown();
                ShowCampaignFiles(files, onClose);
            });
        }
        // Closing without choosing anything runs onClose.
        pop.AddCancelButton(delegate { pop.Shutdown(); if (onClose != null) onClose(); });
        pop.Show();
    }

    private void ShowCampaignFiles(List<SaveHeaderObject> files, GlobalPrefabs.LoadingScreenVisibleCB onClose)
    {
        // The list is never empty, since it was built from at least the header that was clicked;
        // its first (newest) file supplies the title.
        GenPop pop = PopupManager.Instance.SpawnGenPop(files[0].guildName, "", PopupManager.DEFAULT_POP_SIZE);
        foreach (SaveHeaderObject header in files)
        {
            SaveHeaderObject fileHeader = header;
            AddListItem(pop, fileHeader, -1, false, element =>
            {
                pop.Shutdown();
                LoadFile(fileHeader);
            });
        }
        // Cancel goes back to the campaign list and passes on the same onClose.
        pop.AddCancelButton(delegate { StartLoadDataFlow(onClose); });
        pop.Show();
    }

    private void AddListItem(GenPop pop, SaveHeaderObject header, int numFiles, bool isSave, GridListItem.OnItemSelected onSelected)
    {
        // numFiles is the file count for campaign entries and -1 for single files; isSave marks
        // entries of the save screen.
        GameObject go = Instantiate(Loader.Instance.LoadAsset(SAVE_LIST_ITEM_PREFAB));
        SaveLoadListItem item = go.GetComponent<SaveLoadListItem>();
        item.SetSaveFile(header, numFiles, isSave, delegate { pop.Shutdown(); });
        item.SelectedCallback = onSelected;
        pop.AddCustomButton(go);
    }

    /// <summary>
    /// Continue loads the newest file across all campaigns, and does nothing when there are none.
    /// </summary>
    public void StartContinueFlow()
    {
        SaveHeaderObject newest = GetNewestSave();
        if (newest != null)
        {
            LoadFile(newest);
        }
    }

    public void LoadFile(SaveHeaderObject header)
    {
        // A second request while a load is running is ignored.
        if (!IsCurrentlyLoadingFile)
        {
            StartCoroutine(_loadFile(header));
        }
    }

    private IEnumerator _loadFile(SaveHeaderObject header)
    {
        IsCurrentlyLoadingFile = true;
        ARE_WE_LOADING = true;
        GameSceneManager.Instance.IsChangingScenes = true;
        Loader.Instance.IsNewGame = false;

        bool faded = false;
        // The old game is only torn down once the fade-out callback has run.
        Loader.Instance.FadeOut(() => { faded = true; });
        while (!faded)
        {
            yield return null;
        }

        // tear down the running campaign, the world is rebuilt by the world map scene and then filled from the file
        GameObject global = GameObject.FindGameObjectWithTag("Global");
        if (global != null)
        {
            // The game state is set to ShuttingDown before the Global object is destroyed. Destroy
            // takes effect later in the frame, so the loop waits until the object is actually
            // gone.
            StateManager.Instance.ChangeGameState(GameState.ShuttingDown);
            Destroy(global);
            while (GameObject.FindGameObjectWithTag("Global") != null)
            {
                yield return null;
            }
        }
        StateManager.Instance.InitializeState();

        // After the world map scene loads, one frame passes, then the coroutine waits for quests,
        // dynamic data, the realm and the player's map icon before any saved data is applied over
        // them.
        SceneManager.LoadScene(GameSceneManager.WORLD_MAP_SCENE);
        yield return null;
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED || !DynamicDataManager.Instance.FinishedLoading
            || RealmSimManager.Instance == null || !RealmSimManager.Instance.WorldFinishedLoading
            || WorldInfo.Instance.PlayerMapIconTransform == null)
        {
            yield return null;
        }

        ES2Reader reader = ES2Reader.Create(GetPath(header.fileName));
        try
        {
            CurSaveFileHeader = new SaveHeaderObject();
            CurSaveFileHeader.LoadData(reader);
            CurSaveFileHeader.fileName = header.fileName;
            // mSaveId is set directly, bypassing the SaveId setter, so FirstDayOfAdventure comes
            // from the file on the next line.
            mSaveId = new ShortGuid(CurSaveFileHeader.saveId);
            FirstDayOfAdventure = CurSaveFileHeader.firstDayOfAdventure;
            // Each part reads while CurSaveFileHeader still holds this file's version.
            ReadParts(reader);
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to load " + header.fileName + ": " + e);
            reader.Dispose();
            // On failure the header, campaign id and loading flags are all reset, the screen fades
            // back in, and the only way on offered is back to the main menu.
            CurSaveFileHeader = new SaveHeaderObject();
            mSaveId = ShortGuid.Empty;
            GameSceneManager.Instance.IsChangingScenes = false;
            ARE_WE_LOADING = false;
            IsCurrentlyLoadingFile = false;
            Loader.Instance.FadeIn(null);
            GenPop failed = PopupManager.Instance.SpawnSimpleGenPop("Load Failed", "The save file could not be loaded.");
            failed.AddButton("Return to main menu", delegate
            {
                failed.Shutdown();
                GameSceneManager.Instance.LoadMainMenu();
            });
            failed.Show();
            yield break;
        }

        // The reader stays open across the scene load, so the dungeon data is read from where
        // ReadParts stopped.
        if (CurSaveFileHeader.inDungeon)
        {
            SceneManager.LoadScene(GameSceneManager.DUNGEON_SCENE);
            yield return null;
            while (TioDungeons.Instance == null)
            {
                yield return null;
            }
            yield return null;
            GameSceneManager.Instance.CurrentWorldState = WorldState.DUNGEON;
            TioDungeons.Instance.LoadData(reader);
        }
        else
        {
            GameSceneManager.Instance.CurrentWorldState = WorldState.WORLD_MAP;
            // Only the world map branch fades in here.
            Loader.Instance.FadeIn(null);
        }
        reader.Dispose();

        // Resetting the header makes the reported version revert to this build's.
        CurSaveFileHeader = new SaveHeaderObject();
        GameSceneManager.Instance.IsChangingScenes = false;
        ARE_WE_LOADING = false;
        IsCurrentlyLoadingFile = false;
        Debug.Log("Loaded " + header.fileName);
    }
}
