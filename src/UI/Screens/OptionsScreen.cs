/*
 * Settings screen that mirrors the current options into TextSelector controls and writes them back
 * on Apply. On every enable, BuildLists fills each selector's labels and sets its index from
 * GlobalPrefabs.Instance.SystemOptions or from live engine state, then opens the Video tab. The
 * tab handlers switch which of the four content lists is visible. OnApply turns each selector
 * index back into a stored option, pushes resolution, frame rate, background running, volumes and
 * bloom to the runtime, saves the global options file and destroys the screen. OnReset only moves
 * selector indices for the visible tab, except Controls.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsScreen : InputHandlerBase
{
    [SerializeField]
    private GameObject ListItemPrefab;

    [SerializeField]
    private TextMeshProUGUI Header;

    [SerializeField]
    private TextSelector ResolutionSelector;

    [SerializeField]
    private TextSelector FullScreenSelector;

    [SerializeField]
    private TextSelector VsynkSelector;

    [SerializeField]
    private TextSelector BloomSelector;

    [SerializeField]
    private TextSelector PixelRatioSelector;

    [SerializeField]
    private TextSelector VfxSelector;

    [SerializeField]
    private TextSelector FpsSelector;

    [SerializeField]
    private TextSelector ScreenshakeSelector;

    [SerializeField]
    private TextSelector MasterVolumeSelector;

    [SerializeField]
    private TextSelector SfxVolume;

    [SerializeField]
    private TextSelector MusicVolume;

    [SerializeField]
    private TextSelector TextSizeSelector;

    [SerializeField]
    private TextSelector TextScrollSpeedSelector;

    [SerializeField]
    private TextSelector ViolentDeathsSelector;

    [SerializeField]
    private TextSelector TutorialSelector;

    [SerializeField]
    private TextSelector SpeedUpCombatSelector;

    [SerializeField]
    private TextSelector PanToOnTurnSelector;

    [SerializeField]
    private TextSelector CameraSpeedWorldSelector;

    [SerializeField]
    private TextSelector CameraSpeedBattleSelector;

    [SerializeField]
    private TextSelector RunInBackgroundSelector;

    [SerializeField]
    private Transform VideoContentList;

    [SerializeField]
    private Transform AudioContentList;

    [SerializeField]
    private Transform ControlsContentList;

    [SerializeField]
    private Transform OtherContentList;

    [SerializeField]
    public GameObject RebindPanel;

    /// <summary>
    /// Set once in Awake, true when the screen opened during WorldState.BOOTFLOW. OnApply reads it
    /// to skip the bloom refresh.
    /// </summary>
    private bool IsMainMenu;
    public static int[] FpsOptions = {30, 60, 120, 144, -1};

    public void Awake()
    {
        Header.SetText("Settings");
        Hints = new List<HintObject>();

        IsMainMenu = GameSceneManager.Instance.CurrentWorldState == WorldState.BOOTFLOW;
    }

    /// <summary>
    /// Leaves every tab list and the rebind panel hidden so that a tab handler can enable exactly
    /// one list. OnReset relies on this to tell which tab's group to reset.
    /// </summary>
    private void _hideContent()
    {
        VideoContentList.gameObject.SetActive(false);
        AudioContentList.gameObject.SetActive(false);
        ControlsContentList.gameObject.SetActive(false);
        OtherContentList.gameObject.SetActive(false);
        RebindPanel.gameObject.SetActive(false);
    }

    public void OnVideoTab()
    {
        // All four tab handlers follow this pattern: click sound, hide everything, show their own
        // list. The rebind panel therefore stays hidden after any tab switch.
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        _hideContent();
        VideoContentList.gameObject.SetActive(true);
    }

    public void OnAudioTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        _hideContent();
        AudioContentList.gameObject.SetActive(true);
    }

    public void OnControlsTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        _hideContent();
        ControlsContentList.gameObject.SetActive(true);
    }

    public void OnOtherTab()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        _hideContent();
        OtherContentList.gameObject.SetActive(true);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        AddCloseOnCancel();
        HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
        // Because the lists are rebuilt on every enable, the selectors show stored values each
        // time the screen appears.
        BuildLists();
    }

    protected override void OnCloseButton()
    {
        base.OnCloseButton();
        // Both OnClose and OnApply end here, so the whole screen object goes away after the base
        // close handling.
        Destroy(gameObject);
    }

    public void OnClose()
    {
        OnCloseButton();
    }

    public void OnApply()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
        // The resolution index is passed through unchanged, so it relies on BuildLists having
        // listed GetSupportedResolutions in the same order. FullScreen index 0 is the Fullscreen
        // entry.
        ResolutionManager.Instance.SetResolution(ResolutionSelector.GetIndex(), FullScreenSelector.GetIndex() == 0);
        // Volume selectors hold indices 0 to 10 over the labels "0" to "100", so index 7 is stored
        // as 70.
        GlobalPrefabs.Instance.SystemOptions.MUSIC = MusicVolume.GetIndex() * 10;
        GlobalPrefabs.Instance.SystemOptions.SFX = SfxVolume.GetIndex() * 10;
        GlobalPrefabs.Instance.SystemOptions.MASTER_VOLUME = MasterVolumeSelector.GetIndex() * 10;
        // TextSpeed, UseLargeFonts, PanToOnTurn, both camera speeds, Bloom, PixelArt and VFX store
        // the raw selector index.
        GlobalPrefabs.Instance.SystemOptions.TextSpeed = TextScrollSpeedSelector.GetIndex();
        GlobalPrefabs.Instance.SystemOptions.UseLargeFonts = TextSizeSelector.GetIndex();
        // Combat speed comes from the selected label rather than the index. Choosing "150" stores
        // 1.5.
        GlobalPrefabs.Instance.SystemOptions.CombatSpeed =
            float.Parse(SpeedUpCombatSelector.TextList[SpeedUpCombatSelector.GetIndex()]) * .01f;
        // In the Enabled/Disabled lists index 0 is Enabled, so ViolentDeaths and TutorialMessages
        // are true at index 0.
        GlobalPrefabs.Instance.SystemOptions.ViolentDeaths = ViolentDeathsSelector.GetIndex() == 0;
        GlobalPrefabs.Instance.SystemOptions.PanToOnTurn = PanToOnTurnSelector.GetIndex();
        GlobalPrefabs.Instance.SystemOptions.CameraSpeedWorld = CameraSpeedWorldSelector.GetIndex();
        GlobalPrefabs.Instance.SystemOptions.CameraSpeedBattle = CameraSpeedBattleSelector.GetIndex();
        GlobalPrefabs.Instance.SystemOptions.TutorialMessages = TutorialSelector.GetIndex() == 0;
        GlobalPrefabs.Instance.SystemOptions.Bloom = BloomSelector.GetIndex();
        GlobalPrefabs.Instance.SystemOptions.PixelArt = PixelRatioSelector.GetIndex();
        // The VSync list is Enabled, Disabled, so index 0 stores 1.
        GlobalPrefabs.Instance.SystemOptions.VSync = VsynkSelector.GetIndex() == 0 ? 1 : 0;
        // The run-in-background list is Off, On. Choosing On (index 1) stores RequireWindowFocus
        // 0, which becomes Application.runInBackground = true below.
        GlobalPrefabs.Instance.SystemOptions.RequireWindowFocus = RunInBackgroundSelector.GetIndex() == 1 ? 0 : 1;
        GlobalPrefabs.Instance.SystemOptions.VFX = VfxSelector.GetIndex();
        // The Screenshake list is ordered Off, On, so On is index 1, the reverse of the
        // Enabled/Disabled lists.
        GlobalPrefabs.Instance.SystemOptions.ScreenShake = ScreenshakeSelector.GetIndex() == 1;
        // FPS labels are numbers except "Uncapped". TryParse fails on that label and writes 0,
        // which this branch replaces with -1, the uncapped value BuildLists looks for. Passing it
        // as out requires FPS to be a field.
        if (!int.TryParse(FpsSelector.TextList[FpsSelector.GetIndex()],
            out GlobalPrefabs.Instance.SystemOptions.FPS))
        {
            GlobalPrefabs.Instance.SystemOptions.FPS = -1;
        }

        // This must come after RequireWindowFocus is assigned above, because it reads the newly
        // stored value.
        global::UnityEngine.Application.runInBackground =
            GlobalPrefabs.Instance.SystemOptions.RequireWindowFocus == 0;
        // Unity treats a target frame rate of -1 as the platform default.
        Application.targetFrameRate = GlobalPrefabs.Instance.SystemOptions.FPS;

        // Volumes are stored as 0 to 100 and master scales the other two. For example, master 80
        // and music 50 give 0.8 × 0.5 = 0.4.
        var masterVolume = GlobalPrefabs.Instance.SystemOptions.MASTER_VOLUME * .01f;
        FModSounds.Instance.SetMusicVolume(masterVolume * (GlobalPrefabs.Instance.SystemOptions.MUSIC * .01f));
        FModSounds.Instance.SetSoundEffectVolume(masterVolume * (GlobalPrefabs.Instance.SystemOptions.SFX * .01f));
        // Bloom is refreshed only outside the boot flow, but the stored Bloom value is saved in
        // either case.
        if (!IsMainMenu)
        {
            CameraAnimManager.Instance.Effects.UpdateBloom();
        }

        // Persists every option assigned above, then leaves through the shared close path.
        GlobalPrefabs.Instance.SaveGlobalOptionsFile();
        OnCloseButton();
    }

    /// <summary>
    /// Fill all the selectors for the options screen
    /// </summary>
    private void BuildLists()
    {
        //Let's populate the resolution
        var resolutions = ResolutionManager.Instance.GetSupportedResolutions();
        // Each label is width "x" height, such as "1920x1080".
        var resolutionList = new List<string>();

        var i = 0;
        var index = 0;
        foreach (var next in resolutions)
        {
            // Picks the entry equal to CurrentRes. If none matches, index stays 0; if several
            // match, the last one wins.
            if (ResolutionManager.Instance.CurrentRes.x == next.x &&
                ResolutionManager.Instance.CurrentRes.y == next.y)
            {
                index = i;
            }

            resolutionList.Add(next.x + "x" + next.y);
            i += 1;
        }

        ResolutionSelector.SetLabel(LocalizationManager.GetTranslation("tio_Resolution"));
        ResolutionSelector.SetTextList(resolutionList);
        ResolutionSelector.SetIndex(index);
        //--Resolution

        //--FullScreen/Windowed
        FullScreenSelector.SetLabel(LocalizationManager.GetTranslation("tio_DisplayMode"));
        FullScreenSelector.SetTextList(new List<string>
        {
            LocalizationManager.GetTranslation("tio_Fullscreen"),
            LocalizationManager.GetTranslation("tio_Windowed")
        });
        // Reads the live Screen.fullScreen value rather than a stored option.
        FullScreenSelector.SetIndex(Screen.fullScreen ? 0 : 1);
        //--FullScreen/Windowed

        //--Vsync
        VsynkSelector.SetLabel(LocalizationManager.GetTranslation("tio_VSync"));
        VsynkSelector.SetTextList(new List<string>
        {
            LocalizationManager.GetTranslation("tio_Enabled"),
            LocalizationManager.GetTranslation("tio_Disabled")
        });
        // Reads QualitySettings.vSyncCount directly. Only a count of exactly 1 shows Enabled; any
        // other count shows Disabled.
        VsynkSelector.SetIndex(UnityEngine.QualitySettings.vSyncCount == 1 ? 0 : 1);

        // These eleven labels are shared by the three volume selectors. The stored value times 0.1
        // gives the index, so 70 becomes 7 and shows "70".
        var valueOptions = new List<string>
        {
            "0", "10", "20", "30", "40",
            "50", "60", "70", "80", "90", "100"
        };
        //--Vsync

        //--MasterVolume
        MasterVolumeSelector.SetLabel(LocalizationManager.GetTranslation("tio_MasterVolume"));
        MasterVolumeSelector.SetTextList(valueOptions);
        MasterVolumeSelector.SetIndex(
            Utility.RoundToInt(GlobalPrefabs.Instance.SystemOptions.MASTER_VOLUME * .1f));
        //--MasterVolume

        //--Sfx Volume
        SfxVolume.SetLabel(LocalizationManager.GetTranslation("tio_SoundFX"));
        SfxVolume.SetTextList(valueOptions);
        SfxVolume.SetIndex(Utility.RoundToInt(GlobalPrefabs.Instance.SystemOptions.SFX * .1f));
        //--Sfx Volume

        //--Music Volume
        MusicVolume.SetLabel(LocalizationManager.GetTranslation("tio_MusicVolume"));
        MusicVolume.SetTextList(valueOptions);
        MusicVolume.SetIndex(Utility.RoundToInt(GlobalPrefabs.Instance.SystemOptions.MUSIC * .1f));
        //--Music Volume

        //--Text Scroll Speed
        var textSpeedOptions = new List<string>
        {
            "25% Speed", "50% Speed", "80% Speed", "100% Speed",
            "125% Speed", "150% Speed", "200% Speed", "300% Speed"
        };
        // TextSpeed is stored as this list's index, so 3 means "100% Speed".
        var textSpeed = GlobalPrefabs.Instance.SystemOptions.TextSpeed;
        TextScrollSpeedSelector.SetLabel(LocalizationManager.GetTranslation("tio_TextScrollSpeed"));
        TextScrollSpeedSelector.SetTextList(textSpeedOptions);
        TextScrollSpeedSelector.SetIndex(textSpeed);
        //--Text Scroll Speed

        //--Text Size
        TextSizeSelector.SetLabel(LocalizationManager.GetTranslation("tio_TextSizeLabel"));
        TextSizeSelector.SetTextList(new List<string>() { "Default", "Large" });
        // Any nonzero UseLargeFonts shows Large. OnApply then writes back the index, 0 or 1.
        TextSizeSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.UseLargeFonts == 0 ? 0 : 1);
        //--Text Size

        //--Violent deaths
        ViolentDeathsSelector.SetLabel(LocalizationManager.GetTranslation("tio_ViolentDeaths"));
        ViolentDeathsSelector.SetTextList(new List<string>
        {
            LocalizationManager.GetTranslation("tio_Enabled"),
            LocalizationManager.GetTranslation("tio_Disabled")
        });
        ViolentDeathsSelector.SetIndex(Utility.RoundToInt(GlobalPrefabs.Instance.SystemOptions.ViolentDeaths ? 0 : 1));
        //--Violent deaths

        //--Pan to pawn on turn
        PanToOnTurnSelector.SetLabel(LocalizationManager.GetTranslation("tio_PanToOnTurn"));
        PanToOnTurnSelector.SetTextList(new List<string>()
        {
            LocalizationManager.GetTranslation("tio_Enabled"),
            LocalizationManager.GetTranslation("tio_AllyTurnOnly"),
            LocalizationManager.GetTranslation("tio_EnemyTurnOnly"),
            LocalizationManager.GetTranslation("tio_Disabled")
        });
        // Stored as this list's index: 0 Enabled, 1 ally turn only, 2 enemy turn only, 3 Disabled.
        PanToOnTurnSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.PanToOnTurn);
        //--Pan to pawn on turn

        //--TutorialMessages
        TutorialSelector.SetLabel(LocalizationManager.GetTranslation("tio_TutorialTips"));
        TutorialSelector.SetTextList(new List<string>
        {
            LocalizationManager.GetTranslation("tio_Enabled"),
            LocalizationManager.GetTranslation("tio_Disabled")
        });
        TutorialSelector.SetIndex(Utility.RoundToInt(GlobalPrefabs.Instance.SystemOptions.TutorialMessages ? 0 : 1));
        //--TutorialMessages

        //--Speed Up Combat
        valueOptions = new List<string>
        {
            "50", "75", "100", "125", "150",
            "175", "200", "225", "250"
        };
        // CombatSpeed is a multiplier, such as 1.5 for "150", and is scaled back to a percentage
        // here. A value matching no label falls back to index 2, the "100" entry.
        var combatSpeedOption = GlobalPrefabs.Instance.SystemOptions.CombatSpeed * 100f;
        var combatSpeedIndex = 2;
        for (var iii = 0; iii < valueOptions.Count; iii++)
        {
            if (float.Parse(valueOptions[iii]) == combatSpeedOption)
            {
                combatSpeedIndex = iii;
                break;
            }
        }

        SpeedUpCombatSelector.SetLabel(LocalizationManager.GetTranslation("tio_SpeedUpCombat"));
        SpeedUpCombatSelector.SetTextList(valueOptions);
        SpeedUpCombatSelector.SetIndex(combatSpeedIndex);
        //--Speed Up Combat

        //--CameraSpeed Battle
        valueOptions = new List<string>
        {
            "75%", "100%", "125%", "150%", "175%", "200%"
        };

        CameraSpeedBattleSelector.SetLabel(LocalizationManager.GetTranslation("tio_CameraSpeedBattle"));
        CameraSpeedBattleSelector.SetTextList(valueOptions);
        // Both camera speeds are stored as indices into this list, where 0 is "75%" and 2 is
        // "125%".
        CameraSpeedBattleSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.CameraSpeedBattle);
        //--CameraSpeed Battle

        //--CameraSpeed World
        valueOptions = new List<string>
        {
            "75%", "100%", "125%", "150%", "175%", "200%"
        };


        CameraSpeedWorldSelector.SetLabel(LocalizationManager.GetTranslation("tio_CameraSpeedWorld"));
        CameraSpeedWorldSelector.SetTextList(valueOptions);
        CameraSpeedWorldSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.CameraSpeedWorld);
        //--CameraSpeed World

        //--Vfx
        valueOptions = new List<string>
        {
            "Off", "On"
        };
        VfxSelector.SetLabel(LocalizationManager.GetTranslation("tio_VfxLabel"));
        // One tooltip per option; both carry the same text.
        VfxSelector.ToolTipTextList = new List<string>()
        {
            "(Experimental) Won't update until loading a save or entering a new dungeon",
            "(Experimental) Won't update until loading a save or entering a new dungeon"
        };
        VfxSelector.SetTextList(valueOptions);
        VfxSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.VFX);
        //--Vfx

        //--FPS
        valueOptions = new List<string>();
        var fpsIndex = 0;
        var j = 0;
        // Labels follow GetFrameRates order, with -1 shown as "Uncapped". If the stored FPS is not
        // in that list, index stays 0.
        foreach (var fps in ResolutionManager.Instance.GetFrameRates())
        {
            if (fps == -1)
            {
                valueOptions.Add("Uncapped");
            }
            else
            {
                valueOptions.Add(fps.ToString());
            }

            if (GlobalPrefabs.Instance.SystemOptions.FPS == fps)
            {
                fpsIndex = j;
            }

            j += 1;
        }

        FpsSelector.SetLabel(LocalizationManager.GetTranslation("tio_FpsLabel"));
        FpsSelector.SetTextList(valueOptions);
        FpsSelector.SetIndex(fpsIndex);
        //--FPS

        //--Screenshake
        valueOptions = new List<string>
        {
            "Off", "On"
        };
        ScreenshakeSelector.SetLabel(LocalizationManager.GetTranslation("tio_ScreenshakeLabel"));
        ScreenshakeSelector.SetTextList(valueOptions);
        // Off comes first here, so true maps to index 1.
        ScreenshakeSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.ScreenShake ? 1 : 0);
        //--Screenshake

        //--Bloom
        valueOptions = new List<string>
        {
            "Low", "High", "Off"
        };
        BloomSelector.SetLabel(LocalizationManager.GetTranslation("tio_BloomOptionLabel"));
        BloomSelector.SetTextList(valueOptions);
        // Bloom index: 0 Low, 1 High, 2 Off.
        BloomSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.Bloom);
        //--Bloom

        //--Graphics Mode
        valueOptions = new List<string>
        {
            "Pixel Perfect", "2:1"
        };
        // This selector is filled but hidden at the end of BuildLists. OnApply still writes its
        // index to PixelArt, and OnReset still sets it.
        PixelRatioSelector.SetLabel(LocalizationManager.GetTranslation("tio_PixelOptionLabel"));
        PixelRatioSelector.SetTextList(valueOptions);
        PixelRatioSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.PixelArt);
        //--Graphics Mode

        //--Run in background
        valueOptions = new List<string>
        {
            "Off", "On"
        };
        RunInBackgroundSelector.SetLabel(LocalizationManager.GetTranslation("tio_RunInbackgroundLabel"));
        RunInBackgroundSelector.SetTextList(valueOptions);
        // RequireWindowFocus 0 shows On, the inverse of the mapping in OnApply.
        RunInBackgroundSelector.SetIndex(GlobalPrefabs.Instance.SystemOptions.RequireWindowFocus == 0 ? 1 : 0);
        //--Run in background

        PixelRatioSelector.gameObject.SetActive(false);

        Hints = new List<HintObject>();
        // Every build ends on the Video tab, which also plays the button click sound.
        OnVideoTab();
    }

    public void OnReset()
    {
        // The yes handler checks the active lists in order: Video, Audio, Other, then Controls.
        // Controls resets bindings at once; the other branches only move selector indices, so
        // nothing is stored until OnApply.
        var pop = PopupManager.Instance.SpawnGenPop("Reset Key Bindings?",
            "Are you sure you want to reset these key bindings to their default settings?");
        pop.AddYesButton(delegate
        {
            if (VideoContentList.gameObject.activeInHierarchy)
            {
                // Video defaults: VSync Enabled, Bloom Low, Pixel Perfect, VFX On, Screenshake On.
                VsynkSelector.SetIndex(0);
                BloomSelector.SetIndex(0);
                PixelRatioSelector.SetIndex(0);
                VfxSelector.SetIndex(1);
                ScreenshakeSelector.SetIndex(1);
            }
            else if (AudioContentList.gameObject.activeInHierarchy)
            {
                // Audio defaults: master 100, SFX 50, music 50.
                MasterVolumeSelector.SetIndex(10);
                SfxVolume.SetIndex(5);
                MusicVolume.SetIndex(5);
            }
            else if (OtherContentList.gameObject.activeInHierarchy)
            {
                // Other defaults: Default text at "100% Speed", violent deaths and tutorials
                // Enabled, combat "100", pan Enabled, both camera speeds "125%", run in background
                // Off.
                TextSizeSelector.SetIndex(0);
                TextScrollSpeedSelector.SetIndex(3);
                ViolentDeathsSelector.SetIndex(0);
                TutorialSelector.SetIndex(0);
                SpeedUpCombatSelector.SetIndex(2);
                PanToOnTurnSelector.SetIndex(0);
                CameraSpeedWorldSelector.SetIndex(2);
                CameraSpeedBattleSelector.SetIndex(2);
                RunInBackgroundSelector.SetIndex(0);
            }
            else if (ControlsContentList.gameObject.activeInHierarchy)
            {
                TioInputManager.Instance.ResetAllBindings();
            }
            // The popup closes after any branch, including when no list is active.
            pop.Shutdown();
        });
        pop.AddCancelButton();
        pop.Show();
    }
}
