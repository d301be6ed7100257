/*
 * A scene singleton, found on demand, that holds shared prefab references, spawns common effects
 * (blood spurts, outlines, fills, UI blockers) and drives the loading-screen fade. Awake starts
 * two coroutines. One loads company sigil and flag background PNGs from StreamingAssets into
 * lookup collections; the other reads Options.json from persistent data, creating it first if
 * absent, and applies its settings. DoneLoading becomes true only after both have finished. The
 * art loader has no yield before its work, so it runs to completion inside its StartCoroutine
 * call, using WorkingDirectory as serialized, before the options loader can replace that value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;
using EasyFeedback;
using UnityEngine.Rendering.Universal;

public class GlobalPrefabs : MonoBehaviour
{
    public string WorkingDirectory = "Data";

    /// <summary>
    /// Example: with WorkingDirectory "Data", this gives streamingAssetsPath +
    /// "/Data/UI/CompanyFlag/Sigil".
    /// </summary>
    public string DATA_COMPANY_SIGIL_ART_FOLDER
    {
        get { return this.DATA_FOLDER + "UI/CompanyFlag/Sigil"; }
    }

    public string DATA_COMPANY_FLAG_BACKGROUND_FOLDER
    {
        get { return this.DATA_FOLDER + "UI/CompanyFlag/Background"; }
    }

    /// <summary>
    /// Sigils are kept three ways: by immediate parent folder name (latest inserted first), by file
    /// name without extension (a later duplicate name replaces the earlier one here, though both
    /// stay in the list), and in enumeration order in the list.
    /// </summary>
    public Dictionary<string, List<DynamicArt>> CompanySigilByFolder = new Dictionary<string, List<DynamicArt>>();
    public Dictionary<string, DynamicArt> CompanySigil = new Dictionary<string, DynamicArt>();
    public List<DynamicArt> CompanySigilList = new List<DynamicArt>();

    public Dictionary<string, List<DynamicArt>> CompanyFlagBGByFolder = new Dictionary<string, List<DynamicArt>>();
    public Dictionary<string, DynamicArt> CompanyFlagBG = new Dictionary<string, DynamicArt>();
    public List<DynamicArt> CompanyFlagBGList = new List<DynamicArt>();

    public string BASE_FOLDER
    {
        get { return this.DATA_FOLDER; }
    }

    /// <summary>
    /// WorkingDirectory is read through Instance rather than this, and the result changes once
    /// LoadOptionsFile sets it from the options file.
    /// </summary>
    public string DATA_FOLDER
    {
        get { return Application.streamingAssetsPath + "/" + Instance.WorkingDirectory + "/"; }
    }
    
    
    private static GlobalPrefabs _instance;
    
    public GameObject ObjectOutline;
    public GameObject ObjectFill;
    public GameObject UiBlocker;
    public GameObject PassiveHealingSpores;
    public GameObject ViolentDeathGibs;
    public GameObject ViolentDeathHeadshot;
    public GameObject ViolentDeathGibsAnguished;

    public GameObject[] FloorBlood;

    public GameObject[] BloodSpurt;
    public GameObject[] BloodSpurtSmall;
    public GameObject[] BloodSpurtBig;
    
    public GameObject BlockEffect;
    public GameObject Textfield;
    public GameObject Global;
    public GameObject BloodSplatterOnCharacterEffect;
    public GameObject HexWarningGraphic;
    public Material GrayscaleUiMaterial;
    
    /// <summary>
    /// Static round-robin positions into the three spurt arrays, shared by all instances and
    /// advanced on each CreateRandomBlood call.
    /// </summary>
    private static int BloodIndexSmall = 0;
    private static int BloodIndexMedium = 0;
    private static int BloodIndexLarge = 0;

    public GameOptionsJsonObject SystemOptions = new GameOptionsJsonObject();

    public FeedbackForm Feedback;
    public Texture2D MagicEffectSprite;

    public Texture2D MagicEffectSpriteAlt;
    //when level loads this is shown until it is able to tell scene loader that it is in a correct state
    public GameObject LoadingScreen;
    public CanvasGroup LoadingScreenAlpha;
    
    private bool DoneLoadingFlags = false;
    private bool DoneLoadingOptions = false;
    public bool DoneLoading
    {
        get { return DoneLoadingFlags && DoneLoadingOptions; }
    }
    public bool PlayLoadingAnim = false;
        
    private TiltShiftRenderFeature mTiltShift;
    
    [SerializeField]
    public UnityEngine.Experimental.Rendering.Universal.Renderer2DData RendererData;
    
    /// <summary>
    /// Lazily takes renderer 0 of the current URP asset, reads its non-public rendererFeatures
    /// property by reflection, and caches the first TiltShiftRenderFeature; if none is found the
    /// field stays null and the lookup repeats on the next access.
    /// </summary>
    public TiltShiftRenderFeature TiltshiftRenderFeature
    {
        get
        {
            if (mTiltShift == null)
            {
                var renderer = (UnityEngine.Rendering.GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset).GetRenderer(0);
                var rendererFeatures = typeof(ScriptableRenderer).GetProperty("rendererFeatures", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(renderer) as List<ScriptableRendererFeature>;
                mTiltShift = rendererFeatures.Find((d) => d is TiltShiftRenderFeature) as TiltShiftRenderFeature;
            }
            return mTiltShift;
        }
    }

    /// <summary>
    /// Caches the first FindObjectOfType result; while none exists it returns null and searches
    /// again on every access.
    /// </summary>
    public static GlobalPrefabs Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(GlobalPrefabs)) as GlobalPrefabs;
            return _instance;
        }
    }

    public void Awake()
    {
        // The null-conditional skips this when no tilt-shift feature exists.
        TiltshiftRenderFeature?.SetActive(false);
        StartCoroutine(LoadCompanyFlagArt());
        StartCoroutine(LoadOptionsFile());
    }

    /// <summary>
    /// COUNT means "pick any size". Each size cycles through its own array: the current slot is
    /// used, then the index advances and wraps to 0 at the array length. With 3 small prefabs,
    /// successive small calls use slots 0, 1, 2, 0. A layerId of -1 keeps the prefab's sorting
    /// layer.
    /// </summary>
    public GameObject CreateRandomBlood(BLOOD_EFFECT e, Vector3 pos, int layerId=-1)
    {
        if (e == BLOOD_EFFECT.COUNT)
        {
            // The int Range excludes its upper bound, so COUNT itself is never chosen.
            e = (BLOOD_EFFECT) UnityEngine.Random.Range(0, (int) BLOOD_EFFECT.COUNT);
        }
        GameObject go = null;
        switch (e)
        {
            case BLOOD_EFFECT.SMALL_AMOUNT:
                go = BloodSpurtSmall[BloodIndexSmall++];
                if (BloodIndexSmall >= BloodSpurtSmall.Length)
                    BloodIndexSmall = 0;
                break;
            case BLOOD_EFFECT.MEDIUM_AMOUNT:
                go = BloodSpurt[BloodIndexMedium++];
                if (BloodIndexMedium >= BloodSpurt.Length)
                    BloodIndexMedium = 0;
                
                break;
            case BLOOD_EFFECT.LARGE_AMOUNT:
                go = BloodSpurtBig[BloodIndexLarge++];
                if (BloodIndexLarge >= BloodSpurtBig.Length)
                    BloodIndexLarge = 0;
                break;
        }
        GameObject puff = Instantiate(go, pos + new Vector3(0,0, -30), Quaternion.identity);
        // Mirrors on x by the parity of the three indices after advancing. Example: the first
        // small call leaves the sum at 1, which is odd, so x = -1.
        puff.transform.localScale = new Vector3(((BloodIndexSmall + BloodIndexMedium + BloodIndexLarge)%2 == 0 ? 1 : -1),1,1);
        if (layerId != -1)
        {
            puff.GetComponentInChildren<SpriteRenderer>().sortingLayerID = layerId; 
        }
        return puff;
    }
    
    public Transform CreateUiBlocker(bool darkenScreen = false)
    {
        // The blocker is parented under the object named "Canvas"; darkening tints it black at
        // 0.15 alpha.
        GameObject go = GameObject.Instantiate(UiBlocker, GameObject.Find("Canvas").transform);
        if (darkenScreen)
        {
            go.GetComponent<UnityEngine.UI.Image>().color = new Color(0,0,0,0.15f);
        }
        return go.transform;
    }
    
    public GameObject CreateOutlineOnObject(Transform parent)
    {
        GameObject go = Instantiate(ObjectOutline, Vector3.zero, Quaternion.identity);
        // worldPositionStays is false, so the local z set next (+1 here, -1 for fills) places the
        // overlay behind or in front of the parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(0,0,1);
        return go;
    }
    public GameObject CreateFillOnObject(Transform parent)
    {
        GameObject go = Instantiate(ObjectFill, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(0,0,-1);
        return go;
    }

    public delegate void LoadingScreenVisibleCB();
    /// <summary>
    /// If animation is off or there is no screen, cb runs immediately. PlayLoadingAnim is set true
    /// afterwards in every case, so a call made while it is false skips the fade and later calls
    /// animate.
    /// </summary>
    public void ShowLoadingScreen(LoadingScreenVisibleCB cb = null)
    {
        if (PlayLoadingAnim == true && LoadingScreen != null)
        {
            LoadingScreen.SetActive(true);
            StartCoroutine(_showLoadingScreen(0, 1, 0, cb));
        }
        else
        {
            if (cb != null)
            {
                cb();
            }
        }
        PlayLoadingAnim = true;
    }

    public IEnumerator _showLoadingScreen(float start, float end, float delay, LoadingScreenVisibleCB cb)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // The 0.15 s tween runs only when the alpha already sits exactly at the start value;
        // otherwise it goes straight to the callback, leaving alpha as it was.
        if ((start == 0 && LoadingScreenAlpha.alpha == 0) || (start == 1 && LoadingScreenAlpha.alpha == 1))
        {
            TinyTween.FloatTween tween = new TinyTween.FloatTween();
            tween.Start(start, end, 0.15f, TinyTween.ScaleFuncs.Linear);
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);
                LoadingScreenAlpha.alpha = tween.CurrentValue;
                yield return null;
            }
        }
        if (cb != null)
        {
            cb();
        }
        // The screen is deactivated after any fade-out call, including one whose tween was
        // skipped.
        if (end == 0)
        {
            LoadingScreen.SetActive(false);
        }
    }
    public void SceneInit(string sceneLoaded)
    {
        if (LoadingScreen != null)
        {
            // Fades the loading screen out after a 0.35 s delay, with no callback.
            StartCoroutine(_showLoadingScreen(1,0, 0.35f, null));
        }
    }
    public void SaveGlobalOptionsFile()
    {
        // The text is built by hand: keys are unquoted and every value is written as a quoted
        // string, with ViolentDeaths and TutorialMessages lowercased.
        string json = "{\n";
        json += "    System: \""+SystemOptions.System+"\",\n";
        json += "    SFX: \"" + SystemOptions.SFX + "\",\n";
        json += "    MUSIC: \"" + SystemOptions.MUSIC + "\",\n";
        json += "    MASTER_VOLUME: \"" + SystemOptions.MASTER_VOLUME + "\",\n";
        json += "    ViolentDeaths: \"" + SystemOptions.ViolentDeaths.ToString().ToLowerInvariant() + "\",\n";
        json += "    TextSpeed: \"" + SystemOptions.TextSpeed + "\",\n";
        // CombatSpeed is stored scaled by 100 because LoadOptionsFile multiplies by 0.01; 0.75 is
        // saved as "75" and reloads as 0.75.
        json += "    CombatSpeed: \"" + Utility.RoundToInt(SystemOptions.CombatSpeed*100) + "\",\n";
        json += "    TutorialMessages: \"" + SystemOptions.TutorialMessages.ToString().ToLowerInvariant() + "\",\n";
        json += "    PanToOnTurn: \"" + SystemOptions.PanToOnTurn + "\",\n";
        json += "    CameraSpeedBattle: \"" + SystemOptions.CameraSpeedBattle + "\",\n";
        json += "    CameraSpeedWorld: \"" + SystemOptions.CameraSpeedWorld + "\",\n";
        json += "    Bloom: \"" + SystemOptions.Bloom + "\",\n";
        json += "    DEBUG_ShowEventId: \"" + SystemOptions.DEBUG_ShowEventId.ToString() + "\",\n";
        json += "    Directory: \"" + SystemOptions.Directory + "\",\n";
        json += "    VSync: \"" + SystemOptions.VSync + "\",\n";
        json += "    FPS: \"" + SystemOptions.FPS + "\",\n";
        json += "    PixelArt: \"" + SystemOptions.PixelArt + "\",\n";
        json += "    RequireWindowFocus: \"" + SystemOptions.RequireWindowFocus + "\",\n";
        json += "    DebugEnabled: \"" + SystemOptions.DebugEnabled.ToString() + "\",\n";
        json += "    UseLargeFonts: \"" + SystemOptions.UseLargeFonts + "\",\n";
        json += "    VFX: \"" + SystemOptions.VFX + "\",\n";
        json += "    ScreenShake: \"" + SystemOptions.ScreenShake.ToString() + "\",\n";
        json += "}";

        // Replaces the whole file each time.
        File.WriteAllText(Application.persistentDataPath + "/Options.json", json);
    }

    /// <summary>
    /// Waits 0.1 s, writes current defaults if the file is missing, then parses each string
    /// returned for the file. A parse failure logs an error and moves on, and DoneLoadingOptions is
    /// set either way.
    /// </summary>
    IEnumerator LoadOptionsFile()
    {
        yield return new WaitForSeconds(0.1f);
        if (File.Exists(Application.persistentDataPath + "/Options.json") == false)
        {
            // Dispose releases the handle from File.Create before SaveGlobalOptionsFile writes to
            // the same path.
            File.Create(Application.persistentDataPath + "/Options.json").Dispose();
            SaveGlobalOptionsFile();
        }
        List<string> files = DynamicDataManager.GetDataFromFiles(Application.persistentDataPath + "/Options.json");
        for (var i = 0; i < files.Count; i++)
        {
            try
            {
                GameOptionsJsonObject options = JsonConvert.DeserializeObject<GameOptionsJsonObject>(files[i]);
                if (options != null)
                {
                    // Any System value other than SWITCH, PS4 or PC selects XBOX.
                    switch (options.System)
                    {
                        case "SWITCH":
                            SystemsManager.Platform = PlatformEnum.SWITCH;
                            break;
                        case "PS4":
                            SystemsManager.Platform = PlatformEnum.PS4;
                            break;
                        case "PC":
                            SystemsManager.Platform = PlatformEnum.PC;
                            break;
                        case "XBOX":
                        default:
                            SystemsManager.Platform = PlatformEnum.XBOX;
                            break;
                    }
                }

                options.CombatSpeed *= 0.01f; //0 - 100 is the range for this option.
                SystemOptions = options;
                // Replaces WorkingDirectory, which changes DATA_FOLDER for every later read.
                WorkingDirectory = options.Directory;
                QualitySettings.vSyncCount = 0;
                // VSync is turned off so that the frame-rate target applies; an FPS of -1 means
                // 300.
                Application.targetFrameRate = options.FPS == -1 ? 300 : options.FPS;
                // The game keeps running in the background only when RequireWindowFocus is 0.
                Application.runInBackground = options.RequireWindowFocus == 0;
                var temp = SystemOptions.MASTER_VOLUME * 0.01f; //0 - 100 is the range for master vol.
                // Master volume scales both channels; for example MASTER_VOLUME 80 and MUSIC 50
                // give 0.5 × 0.8 = 0.4.
                FModSounds.Instance.SetMusicVolume(options.MUSIC * 0.01f * temp); //0 - 100 is the range for this option.
                FModSounds.Instance.SetSoundEffectVolume(options.SFX * 0.01f * temp); //0 - 100 is the range for this option.
                Boot.ALLOW_DEBUG = SystemOptions.DebugEnabled;
                if (Boot.ALLOW_DEBUG)
                {
                    FindObjectOfType<ConsoleInitializer>().OnEnableDebug(true); //Sets it up so that the console starts up next time.
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the Options.json file");
            }
        }
        DoneLoadingOptions = true;
        yield return null;
    }

    /// <summary>
    /// Both folders are searched recursively for PNGs and loaded the same way, then
    /// DoneLoadingFlags is set. The list and name dictionary are replaced on each run, while the
    /// by-folder dictionaries are only added to.
    /// </summary>
    IEnumerator LoadCompanyFlagArt()
    {
            // Read and convert to ImageData
            string path = DATA_COMPANY_SIGIL_ART_FOLDER;
            List<string> ext = new List<string> { ".png" };
            // Path.GetExtension keeps case and List.Contains compares exactly, so only lowercase
            // ".png" files are picked up.
            string[] txtFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories)
                .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

        CompanySigilList = new List<DynamicArt>();
        CompanySigil = new Dictionary<string, DynamicArt>();
        foreach (var file in txtFiles)
        {

            byte[] bytes = System.IO.File.ReadAllBytes(file);
            Texture2D tex = new Texture2D(2, 2);
            // LoadImage resizes the 2×2 placeholder texture to the decoded image's size.
            tex.LoadImage(bytes);
        
            DynamicArt da = new DynamicArt();
            // The pivot is centred, one pixel equals one unit, and point filtering keeps pixel art
            // sharp.
            da.Art = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 1f);
            da.Art.texture.filterMode = FilterMode.Point;
            da.Name = Path.GetFileNameWithoutExtension(file);
            CompanySigil[da.Name] = da;
            CompanySigilList.Add(da);
            
            // Add to _byFolder
            var currentFolder = Path.GetFileName(Path.GetDirectoryName(file));
            if (!CompanySigilByFolder.ContainsKey(currentFolder))
            {
                CompanySigilByFolder[currentFolder] = new List<DynamicArt>();
            }
            // Insert at 0 puts each folder's most recently loaded file first.
            CompanySigilByFolder[currentFolder].Insert(0, da);
        }
        
        
        // Read and convert to ImageData
        path = DATA_COMPANY_FLAG_BACKGROUND_FOLDER;
        ext = new List<string> { ".png" };
        txtFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories)
            .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();
        
        CompanyFlagBGList = new List<DynamicArt>();
        CompanyFlagBG = new Dictionary<string, DynamicArt>();
        foreach (var file in txtFiles)
        {
            
            byte[] bytes = File.ReadAllBytes(file);
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
        
            DynamicArt da = new DynamicArt();
            da.Art = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 1f);
            da.Art.texture.filterMode = FilterMode.Point;
            da.Name = Path.GetFileNameWithoutExtension(file);
            CompanyFlagBG[da.Name] = da;
            CompanyFlagBGList.Add(da);
            
            // Add to _byFolder
            var currentFolder = Path.GetFileName(Path.GetDirectoryName(file));
            if (!CompanyFlagBGByFolder.ContainsKey(currentFolder))
            {
                CompanyFlagBGByFolder[currentFolder] = new List<DynamicArt>();
            }
            CompanyFlagBGByFolder[currentFolder].Insert(0, da);
        }
        // Set only after both folders are fully loaded; DoneLoading also waits for the options
        // loader.
        this.DoneLoadingFlags = true;
        yield return null;
    }
}
