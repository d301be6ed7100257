/*
 * Drives the title screen. Awake sets up the buttons, version label and patch notes, then starts
 * the intro coroutine, which waits for global loading before playing the theme, fading in and
 * zooming the front layer. Update fades the disclaimer, moves four image layers with the mouse for
 * parallax and keeps the camera size in sync. A new game goes StartNewGameFlow, then StartGame,
 * then a fade-out into StartingNewGameDoneFadingOut and the intro text, whose end calls
 * Loader.FinishedLoading. The other buttons open panels, web pages or save flows.
 */
using I2.Loc;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class MainMenu : InputHandlerBase
{
    /// <summary>
    /// Stays true until space or enter is seen during the disclaimer, so Update starts the hide
    /// fade only once.
    /// </summary>
    bool ShowingDisclaimer = true;

    [SerializeField] public TextMeshProUGUI Text;
    [SerializeField] public UnityEngine.UI.Text Text2;
    [SerializeField] public TextMeshProUGUI PressAnyKeyText;
    [SerializeField] public TextMeshProUGUI VersionNumber;
    [SerializeField] public AudioSource Music;
    [SerializeField] public Button SkipPrologueBtn;
    [SerializeField] public Button ContinueBtn;
    [SerializeField] public Button NewBtn;
    [SerializeField] public Button LoadBtn;
    [SerializeField] public Button SettingsBtn;
    [SerializeField] public Button CreditsBtn;
    [SerializeField] public Button QuitBtn;
    [SerializeField] public Button RoadmapBtn;
    [SerializeField] public CanvasGroup DisclaimerBackground;
    [SerializeField] public CanvasGroup DisclaimerText;
    [SerializeField] public RectTransform BackgroundImageTransform;
    [SerializeField] public RectTransform ForegroundImageTransform1;
    [SerializeField] public RectTransform ForegroundImageTransform2;
    [SerializeField] public RectTransform ForegroundImageTransform3;
    [SerializeField] public RectTransform LogoTransform;
    [SerializeField] public RectTransform Menu;
    [SerializeField] public StoryTextAnimation IntroScrollingText;
    [SerializeField] public GameObject CreditsContainer;
    [SerializeField] public GameObject PatchNotesContainer;
    [SerializeField] public TextMeshProUGUI PatchNotesText;
    [SerializeField] public GameObject RoadmapContainer;
    public GameObject OptionsScreenPrefab;

    public bool IsEarlyAccessBuild = true;
    public static bool FORCE_SKIP_DIALOGUE = false;

    /// <summary>
    /// Null until StartNewGameFlow opens the difficulty screen; StartGame branches on it to choose
    /// the fade callback.
    /// </summary>
    GameObject DifficultyScreen;

    /// <summary>
    /// Hidden and made click-through once the new-game fade-out ends.
    /// </summary>
    public CanvasGroup[] CanvasGroupsToHideOnNewGame;

    public GameObject IntroParticles = null;

    public void Awake()
    {
        GlobalPrefabs.Instance.SceneInit("MainMenu");

        // Only the first object tagged Global is destroyed, if one exists.
        GameObject global = GameObject.FindGameObjectWithTag("Global");
        if (global != null)
        {
            Destroy(global);
        }

        // Both disclaimer groups start invisible, and the disclaimer logic in Update runs only
        // while the background alpha is above zero.
        DisclaimerBackground.alpha = 0.0f;
        DisclaimerText.alpha = 0.0f;
        SkipPrologueBtn.gameObject.SetActive(false);
        Menu.gameObject.SetActive(true);

        PressAnyKeyText.gameObject.SetActive(false);
        
        // Makes sure the save folder exists under the persistent data path before the save manager
        // is asked for the newest save.
        if (!ES2.Exists(SaveLoadManager.FILE_LOCATION + "/"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + SaveLoadManager.FILE_LOCATION);
        }

        // With no save at all, Continue and Load are hidden; OnCloseLoadPopup repeats this check.
        if (SaveLoadManager.Instance.GetNewestSave() == null)
        {
            ContinueBtn.gameObject.SetActive(false);
            LoadBtn.gameObject.SetActive(false);
        }

        if (Boot.DEMO_MODE)
        {
            VersionNumber.SetText("Prologue Chapter");
        }
        else
        {
            VersionNumber.SetText("Early Access " + Loader.Instance.Version + Loader.Instance.VersionExtra);
        }

        CreditsContainer.SetActive(false);
        // File.ReadAllText throws if the notes file is missing, which ends Awake before the intro
        // coroutine starts.
        string patchtext = File.ReadAllText(GlobalPrefabs.Instance.DATA_FOLDER+"PatchNotes.txt");
        PatchNotesText.SetText(patchtext);


        StartCoroutine(_doIntroAnim());

        TMPro.FontContainer.Instance.ForceUpdateFontAssets();

    }

    /// <summary>
    /// Waits one frame at a time until global loading is done. It then plays the theme, starts a
    /// 2.25 s fade-in and, after 0.2 s, eases the front layer from 1.2x back to 1x over 2 s. Only
    /// scale is tweened here, while Update moves the same layer's position, so the two never
    /// overwrite each other.
    /// </summary>
    private IEnumerator _doIntroAnim()
    {
        while (!GlobalPrefabs.Instance.DoneLoading) {
            yield return null;
        }

        FModSounds.Instance.PlayMusic(FModEvents.TheIronOathTheme);

        Loader.Instance.FadeIn(null, 2.25f, 0f);


        // Set before the wait so the layer is already zoomed when the fade-in begins.
        ForegroundImageTransform1.localScale = new Vector3(1.2f, 1.2f, 1f);

        yield return new WaitForSeconds(0.2f);

        TinyTween.Vector3Tween t = new TinyTween.Vector3Tween();
        t.Start(new Vector3(1.2f, 1.2f, 1f), new Vector3(1, 1, 1), 2, TinyTween.ScaleFuncs.SineEaseOut);

        while (t.State == TinyTween.TweenState.Running)
        {
            t.Update(Time.deltaTime);
            ForegroundImageTransform1.localScale = t.CurrentValue;
            yield return null;
        }

    }
    /// <summary>
    /// Fades background and text together, from the background's current alpha to zero over one
    /// second.
    /// </summary>
    private IEnumerator HideDisclaimer()
    {
        TinyTween.FloatTween tween = new TinyTween.FloatTween();

        tween.Start(DisclaimerBackground.alpha, 0.0f, 1.0f, TinyTween.ScaleFuncs.Linear);

        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            DisclaimerBackground.alpha = tween.CurrentValue;
            DisclaimerText.alpha = tween.CurrentValue;
            yield return null;
        }
    }

    void Update()
    {

        // The key check starts the hide fade once. Meanwhile the text alpha rises by 0.5 per
        // second and is clamped at 1, so it is fully shown after 2 s.
        if (DisclaimerBackground != null && DisclaimerBackground.alpha > 0.0f && ShowingDisclaimer)
        {
            if (Keyboard.current.spaceKey.isPressed || Keyboard.current.enterKey.isPressed)
            {
                ShowingDisclaimer = false;
                StartCoroutine(HideDisclaimer());
            }

            DisclaimerText.alpha += Time.deltaTime * 0.5f;
            DisclaimerText.alpha = Mathf.Min(1.0f, DisclaimerText.alpha);
        }

        // Parallax: the mouse offset from screen centre is divided by the screen size, giving -0.5
        // to 0.5 per axis. It is then scaled per layer (4, 12, 35, 80) as the target position, and
        // each layer moves toward it at 40, 80, 250 or 1000 units per second. With the mouse at
        // the right edge, the front layer aims for x = 0.5 * 80 = 40.
        if (Mouse.current != null)
        {
            Vector2 mousePosition1 = new Vector2((Mouse.current.position.x.ReadValue() - Screen.width * 0.5f)/ Screen.width, (Mouse.current.position.y.ReadValue() - Screen.height * 0.5f)/Screen.height) *4.0f;
            BackgroundImageTransform.anchoredPosition = Vector2.MoveTowards(BackgroundImageTransform.anchoredPosition,
                mousePosition1, 10.0f * Time.deltaTime * 4.0f);

            Vector2 mousePosition3 = new Vector2((Mouse.current.position.x.ReadValue() - Screen.width * 0.5f) / Screen.width, (Mouse.current.position.y.ReadValue() - Screen.height * 0.5f) / Screen.height) * 12.0f; 
            ForegroundImageTransform3.anchoredPosition = Vector2.MoveTowards(ForegroundImageTransform3.anchoredPosition,
                mousePosition3, 10.0f * Time.deltaTime * 8.0f);

            Vector2 mousePosition2 = new Vector2((Mouse.current.position.x.ReadValue() - Screen.width * 0.5f) / Screen.width, (Mouse.current.position.y.ReadValue() - Screen.height * 0.5f) / Screen.height) * 35.0f;
            ForegroundImageTransform2.anchoredPosition = Vector2.MoveTowards(ForegroundImageTransform2.anchoredPosition,
                mousePosition2, 10.0f * Time.deltaTime * 25.0f);

            Vector2 mousePosition4 = new Vector2((Mouse.current.position.x.ReadValue() - Screen.width * 0.5f) / Screen.width, (Mouse.current.position.y.ReadValue() - Screen.height * 0.5f) / Screen.height) * 80.0f;
            ForegroundImageTransform1.anchoredPosition = Vector2.MoveTowards(ForegroundImageTransform1.anchoredPosition,
                mousePosition4, 10.0f * Time.deltaTime * 100.0f);


        }

        if (GlobalPrefabs.Instance != null)
        {
            // Refreshed every frame so the camera follows the full-screen size reported by the
            // loader.
            Camera.main.orthographicSize = Loader.Instance.GetFullScreenOrthoSize();
        }
    }

    /// <summary>
    /// Takes solo input focus, shows the reticle and registers the OpenMenu action; HandleInput
    /// returns true for every action and does nothing else.
    /// </summary>
    public override void OnEnable() {

        base.OnEnable();
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(true);

        Inputs.Add(TioInputManager.Instance.RegisterInput("OpenMenu", HandleInput, this));
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        return true;
    }

    public void StartNewGameFlow()
    {
        // Parented with worldPositionStays false so the prefab keeps its own layout under the
        // canvas, then centred. The Menu reference lets the screen reach back to this menu.
        DifficultyScreen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Screens/DifficultyOptionsScreen.prefab", BundleEnum.Prefabs),
            Vector3.zero, Quaternion.identity);
        DifficultyScreen.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        DifficultyScreen.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        DifficultyScreen.GetComponent<DifficultyOptionsScreen>().Menu = this;
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
    }

    /// <summary>
    /// With a difficulty screen open, its options are stored on the loader and the fade-out leads
    /// into the intro sequence. Without one, as on the skip-prologue path, the fade-out goes
    /// straight to Loader.FinishedLoading. IsFinishedLoading is cleared before the fade starts.
    /// </summary>
    public void StartGame()
    {
        Loader.Instance.IsNewGame = true;
        Loader.OnFadeComplete fadeComplete = null;

        if (DifficultyScreen != null)
        {
            Loader.Instance.DifficultyOptionsSelected = DifficultyScreen.GetComponent<DifficultyOptionsScreen>().DifficultyOptions;
            fadeComplete = new Loader.OnFadeComplete(StartingNewGameDoneFadingOut);
        }
        else
        {
            fadeComplete = new Loader.OnFadeComplete(Loader.Instance.FinishedLoading);
        }

        PressAnyKeyText.gameObject.SetActive(false);
        Loader.Instance.IsFinishedLoading = false;
        Loader.Instance.FadeOut(fadeComplete);

    }


    /// <summary>
    /// Runs once the screen is black. It hides the title UI groups and disables their raycasts so
    /// hidden buttons cannot take clicks, starts the particles, passes the skip-prologue choice to
    /// the intro text, then fades back in.
    /// </summary>
    private void StartingNewGameDoneFadingOut()
    {
        foreach (CanvasGroup group in CanvasGroupsToHideOnNewGame)
        {
            group.alpha = 0.0f;
            group.blocksRaycasts = false;
        }

        IntroParticles.SetActive(true);
        if (DifficultyScreen.GetComponent<DifficultyOptionsScreen>().DifficultyOptions.SkipPrologue)
        {
            IntroScrollingText.SkippingPrologue = true;
        }
        DifficultyScreen.gameObject.SetActive(false);
        IntroScrollingText.gameObject.SetActive(true);


        Loader.Instance.FadeIn(new Loader.OnFadeComplete(ShowIntroAnimation));



    }

    /// <summary>
    /// The intro text calls Loader.FinishedLoading when it ends, which completes the new-game flow
    /// begun in StartGame.
    /// </summary>
    private void ShowIntroAnimation()
    {
        IntroScrollingText.SetFinishedCallback(Loader.Instance.FinishedLoading);

    }

    public void OnCloseLoadPopup()
    {
        if (SaveLoadManager.Instance.GetNewestSave() == null)
        {
            ContinueBtn.gameObject.SetActive(false);
            LoadBtn.gameObject.SetActive(false);
        }
    }

    public void OnWishlist()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        Application.OpenURL("https://store.example/app/game/");
    }
    public void OnPatchNotes()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        // Toggles the panel based on whether it is currently active in the hierarchy.
        PatchNotesContainer.SetActive(!PatchNotesContainer.activeInHierarchy);
    }
    public void OnRoadmap()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        RoadmapContainer.SetActive(!RoadmapContainer.activeInHierarchy);
    }

    public void OnDiscord()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        Application.OpenURL("https://chat.example/invite");
    }

    public void OnFeatureRequest()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        Application.OpenURL("https://feedback.example/");
    }

    /// <summary>
    /// Latches after the first press so repeated clicks cannot start a second game; the click sound
    /// still plays each time.
    /// </summary>
    bool StopButtonPresses = false;
    public void SkipPrologueButton()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        if (StopButtonPresses) return;
        StopButtonPresses = true;

        Loader.Instance.DebugSkipPrologue = true;

        // IsNewGame is cleared after StartGame returns, because StartGame sets it to true.
        StartGame();
        Loader.Instance.IsNewGame = false;
    }


    public void LoadFile()
    {
        // Cleared before the load flow so a load is not treated as a new game; OnCloseLoadPopup is
        // passed as the close callback.
        Loader.Instance.IsNewGame = false;
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        SaveLoadManager.Instance.StartLoadDataFlow(OnCloseLoadPopup);
    }
    public void OnContinue()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StartGame);

        SaveLoadManager.Instance.StartContinueFlow();
    }

    public void OnSettings()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        // The canvas is found by name here, while StartNewGameFlow finds it by tag.
        GameObject go = Instantiate(OptionsScreenPrefab, Vector3.zero, 
            Quaternion.identity, GameObject.Find("Canvas").transform);
        go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

    }
    public void OnCredits()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        CreditsContainer.SetActive(true);
    }

    public void OnQuit()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);

        Application.Quit();
    }
}
