/*
 * Builds a two-page new-campaign setup screen. The first page collects company name, title, flag
 * art, iron-man mode, starting point and data folder, and the second page picks a difficulty
 * preset or custom values. Each numeric option is a TextSelector holding display strings, and
 * StartGame turns each chosen index back into a value through an array kept in the same order as
 * those strings, so a label list and its array must change together. Preset buttons go through
 * OnChangePreset, which writes indices into the selectors. Picking a sigil or background rebuilds
 * its color selector from the GlobalPrefabs art dictionaries, which are indexed by position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DifficultyOptionsScreen : InputHandlerBase
{
    [SerializeField]
    private TextMeshProUGUI Header;
    [SerializeField]
    private TextSelector StartingCoin;
    [SerializeField]
    private TextSelector XpGainRate;
    [SerializeField]
    private TextSelector InjuryRecoverySpeed;
    [SerializeField]
    private TextSelector SalaryRates;
    [SerializeField]
    private TextSelector ReputationGainRate;
    [SerializeField]
    private TextSelector RenownGainRates;
    [SerializeField]
    private TextSelector EnemyHealth;
    [SerializeField]
    private TextSelector EnemyAttackPower;
    [SerializeField]
    private TextSelector EncounterStrength;
    [SerializeField]
    private TextSelector TimeModFrequency;
    [SerializeField]
    private TextSelector SigilSelector;
    [SerializeField]
    private TextSelector SigilColorSelector;
    [SerializeField]
    private TextSelector BgSelector;
    [SerializeField]
    private TextSelector BgColorSelector;
    [SerializeField]
    private TextSelector SkipPrologueSelector;
    [SerializeField]
    private TextSelector IronmanSelector;
    [SerializeField]
    private TextSelector FileDirectorySelector;
    [SerializeField]
    private TextInput CompanyName;
    [SerializeField]
    private TextInput Title;
    [SerializeField]
    private TextMeshProUGUI CompanyNameHeader;
    [SerializeField]
    private TextMeshProUGUI DifficultyDescription;
    [SerializeField]
    private RectTransform CompanyListTransform;
    [SerializeField]
    private RectTransform DifficultyListTransform;
    [SerializeField]
    private Image CompanySigil;
    [SerializeField]
    private Image CompanyFlagBG;

    public DifficultyOptions DifficultyOptions;
    public MainMenu Menu;
    public GameObject EasyHoverElement;
    public GameObject MediumHoverElement;
    public GameObject HardHoverElement;
    public GameObject CustomHoverElement;
    public CanvasGroup EasyCanvasElement;
    public CanvasGroup MediumCanvasElement;
    public CanvasGroup HardCanvasElement;
    public CanvasGroup CustomCanvasElement;

    /// <summary>
    /// Starts as the medium preset, which Awake also applies. OnChangePreset overwrites it, and the
    /// hover-exit handlers read it so the selected preset's highlight stays lit.
    /// </summary>
    private DifficultyPresetEnum Preset = 
        DifficultyPresetEnum.BattleHardened;
    
    /// <summary>
    /// Fills every selector with its labels and a default index, then calls the same handlers the
    /// UI uses, so the preview flag, name header and preset all start out consistent.
    /// </summary>
    public void Awake()
    {
        this.Header.SetText(LocalizationManager.GetTranslation("tio_NewCampaign"));
        this.IronmanSelector.SetLabel(ScriptLocalization.tio_IronManMode);
        // Both callbacks go to OnChangeIronManMode, which does nothing; the chosen index is read
        // only later, in StartGame.
        this.IronmanSelector.SetTextList(new List<string>()
        {
            ScriptLocalization.tio_Off,
            ScriptLocalization.tio_On
        }, (TextSelector.OnPressCallback) (newIndex => this.OnChangeIronManMode(newIndex)), (TextSelector.OnPressCallback) (newIndex => this.OnChangeIronManMode(newIndex)));
        this.IronmanSelector.SetLabelTooltip(LocalizationManager.GetTranslation("tio_IronManTooltip"));
        // These ten labels line up one-to-one with the XpMultiplier array in StartGame; default
        // index 4 is "100%", which maps to 1.0.
        string[] strArray = new string[10]
        {
            "0%",
            "25%",
            "50%",
            "75%",
            "100%",
            "125%",
            "150%",
            "175%",
            "200%",
            "250%"
        };
        this.XpGainRate.SetLabel(I2.Loc.ScriptLocalization.tio_XpRate);
        this.XpGainRate.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.XpGainRate.SetIndex(4);
        // In demo mode the XP selector starts hidden; OnChangePreset later sets its visibility
        // together with the other per-setting selectors.
        if (Boot.DEMO_MODE)
            this.XpGainRate.gameObject.SetActive(false);
        // These coin labels mirror the float array in StartGame; default index 1 shows 500 and
        // maps to 500.
        strArray = new string[7]{ "300", "500", "800", "1000", "1500", "2500", "5000"};
        this.StartingCoin.SetLabel(LocalizationManager.GetTranslation("tio_StartingCoin"));
        this.StartingCoin.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.StartingCoin.SetIndex(1);
        // This nine-entry list is shared by six selectors and matches numArray in StartGame, so
        // index 3 ("100%") maps to 1.0 for each of them.
        strArray = new string[9]
        {
            "25%",
            "50%",
            "75%",
            "100%",
            "125%",
            "150%",
            "175%",
            "200%",
            "250%"
        };
        this.InjuryRecoverySpeed.SetLabel(I2.Loc.ScriptLocalization.tio_InjuryRecovery);
        this.InjuryRecoverySpeed.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.InjuryRecoverySpeed.SetIndex(3);
        this.SalaryRates.SetLabel(I2.Loc.ScriptLocalization.tio_ContractCostRate);
        this.SalaryRates.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.SalaryRates.SetIndex(3);
        this.ReputationGainRate.SetLabel(I2.Loc.ScriptLocalization.tio_ReputationRate);
        this.ReputationGainRate.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.ReputationGainRate.SetIndex(3);
        this.RenownGainRates.SetLabel(LocalizationManager.GetTranslation("tio_RenownGainRate"));
        this.RenownGainRates.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.RenownGainRates.SetIndex(3);
        this.EnemyHealth.SetLabel(LocalizationManager.GetTranslation("tio_EnemyHealth"));
        this.EnemyHealth.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.EnemyHealth.SetIndex(3);
        this.EnemyAttackPower.SetLabel(LocalizationManager.GetTranslation("tio_EnemyAttackPower"));
        this.EnemyAttackPower.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.EnemyAttackPower.SetIndex(3);
        // StartGame casts the index straight to EncounterDifficultyMode, so this order decides
        // which enum value each label yields: positions 0, 1 and 2 become values 0, 1 and 2.
        strArray = new string[3]{ "Easy", "Normal", "Hard" };
        this.EncounterStrength.SetLabel(LocalizationManager.GetTranslation("tio_EncounterStrength"));
        this.EncounterStrength.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.EncounterStrength.SetIndex(1);
        // Builds 10, 12, … 30 (eleven entries) with the same 10 + index * 2 formula that StartGame
        // uses; default index 5 shows 20.
        strArray = new string[11];
        for (int index = 0; index < strArray.Length; ++index)
            strArray[index] = (10 + index * 2).ToString();
        this.TimeModFrequency.SetLabel(LocalizationManager.GetTranslation("tio_timeModFrequency"));
        this.TimeModFrequency.SetTextList(new List<string>((IEnumerable<string>) strArray), (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.TimeModFrequency.SetIndex(5);
        this.CompanyName.SetLabel(LocalizationManager.GetTranslation("tio_CompanyName"), LocalizationManager.GetTranslation("tio_EnterCompanyName"), new TextInput.CallbackInputChanged(this.OnNameChange));
        this.Title.SetLabel(LocalizationManager.GetTranslation("tio_YourTitle"), LocalizationManager.GetTranslation("tio_EnterTitle"), new TextInput.CallbackInputChanged(this.OnTitleChange));
        // Starts with a non-empty title, so OnNext's blank-title check does not block the default
        // setup.
        this.Title.SetDisplayText("Sir");
        this.SigilSelector.SetLabel(LocalizationManager.GetTranslation("tio_FlagSigil"));
        List<string> stringList1 = new List<string>();
        // Labels read "position/count"; three folders give "1/3", "2/3" and "3/3". The selector
        // index is later used as a position into the dictionary.
        int count1 = GlobalPrefabs.Instance.CompanySigilByFolder.Count;
        for (int index = 0; index < count1; ++index)
            stringList1.Add(string.Format("{0}/{1}", (index + 1), count1));
        this.SigilSelector.SetTextList(stringList1, (TextSelector.OnPressCallback) (newIndex => this.UpdateSigil(newIndex)), (TextSelector.OnPressCallback) (newIndex => this.UpdateSigil(newIndex)));
        // The sigil index must be set before UpdateSigilColorList runs, because that method reads
        // it to choose the folder whose color variants it lists.
        this.SigilSelector.SetIndex(0);
        this.UpdateSigilColorList();
        this.BgSelector.SetLabel(LocalizationManager.GetTranslation("tio_FlagBackground"));
        List<string> stringList2 = new List<string>();
        int count2 = GlobalPrefabs.Instance.CompanyFlagBGByFolder.Count;
        for (int index = 0; index < count2; ++index)
            stringList2.Add(string.Format("{0}/{1}", (index + 1), count2));
        this.BgSelector.SetTextList(stringList2, (TextSelector.OnPressCallback) (newIndex => this.UpdateFlagBG(newIndex)), (TextSelector.OnPressCallback) (newIndex => this.UpdateFlagBG(newIndex)));
        this.BgSelector.SetIndex(0);
        this.UpdateFlagBgColorList();
        this.SkipPrologueSelector.SetLabel("Starting Point");
        this.SkipPrologueSelector.SetTextList(new List<string>()
        {
            "New Game",
            "Skip Tutorial Mission",
            "After Prologue"
        }, (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
        this.SkipPrologueSelector.SetLabelTooltip(LocalizationManager.GetTranslation("tio_SkipPrologueTooltip"));
        // Each subfolder of the streaming assets path becomes a choice, listed by folder name.
        // StartGame reads the folders again and indexes that second list with this selector's
        // index.
        string[] directories = Directory.GetDirectories(Application.streamingAssetsPath);
        List<string> stringList3 = new List<string>();
        foreach (string str in directories)
            stringList3.Add(Path.GetFileName(str));
        // With exactly one folder there is nothing to choose, so the selector is hidden instead of
        // filled.
        if (directories.Length == 1)
        {
            this.FileDirectorySelector.gameObject.SetActive(false);
        }
        else
        {
            this.FileDirectorySelector.SetLabel(LocalizationManager.GetTranslation("tio_DataDirectoryLabel"));
            this.FileDirectorySelector.SetTextList(stringList3, (TextSelector.OnPressCallback) null, (TextSelector.OnPressCallback) null);
            this.FileDirectorySelector.SetLabelTooltip(LocalizationManager.GetTranslation("tio_DataDirectoryTooltip"));
        }
        this.Hints = new List<HintObject>();
        // Shows the company page first and sets the name header and flag offset. It then applies
        // the medium preset and hides the description that preset turned on, because the
        // difficulty page is not visible yet. The flag is randomized last.
        this.UpdateSigil(0);
        this.UpdateFlagBG(0);
        this.OnBack();
        this.OnNameChange();
        this.OnChangePreset(1);
        this.DifficultyDescription.gameObject.SetActive(false);
        this.RandomFlag();
    }

    /// <summary>
    /// Picks a random folder for the sigil and the background, rebuilds both color lists for the
    /// new folders, then picks a random color in each. The rebuild must come first, because the
    /// color range comes from TextList.Count, which depends on the folder.
    /// </summary>
    public void RandomFlag()
    {
        this.SigilSelector.SetIndex(UnityEngine.Random.Range(0, this.SigilSelector.TextList.Count));
        this.BgSelector.SetIndex(UnityEngine.Random.Range(0, this.BgSelector.TextList.Count));
        this.UpdateSigil(this.SigilSelector.GetIndex());
        this.UpdateFlagBG(this.BgSelector.GetIndex());
        this.UpdateFlagBgColorList();
        this.UpdateSigilColorList();
        this.SigilColorSelector.SetIndex(UnityEngine.Random.Range(0, this.SigilColorSelector.TextList.Count));
        this.BgColorSelector.SetIndex(UnityEngine.Random.Range(0, this.BgColorSelector.TextList.Count));
        this.UpdateSigilColor(this.SigilColorSelector.GetIndex());
        this.UpdateFlagBGColor(this.BgColorSelector.GetIndex());
    }

    /// <summary>
    /// Rebuilds the color selector for the current sigil folder and resets it to the first variant,
    /// which matches UpdateSigil showing variant 0.
    /// </summary>
    private void UpdateSigilColorList()
    {
        this.SigilColorSelector.SetLabel(LocalizationManager.GetTranslation("tio_SigilColor"));
        List<string> stringList = new List<string>();
        // Values are taken in dictionary enumeration order, the same order the other methods get
        // from ToList on the pairs, so one index names the same folder everywhere.
        int count = GlobalPrefabs.Instance.CompanySigilByFolder.Values.ToList<List<DynamicArt>>()[this.SigilSelector.GetIndex()].Count;
        for (int index = 0; index < count; ++index)
            stringList.Add(string.Format("{0}/{1}", (index + 1), count));
        this.SigilColorSelector.SetTextList(stringList, (TextSelector.OnPressCallback) (newIndex => this.UpdateSigilColor(newIndex)), (TextSelector.OnPressCallback) (newIndex => this.UpdateSigilColor(newIndex)));
        this.SigilColorSelector.SetIndex(0);
    }

    /// <summary>
    /// Background counterpart of UpdateSigilColorList, keyed by BgSelector's index.
    /// </summary>
    private void UpdateFlagBgColorList()
    {
        this.BgColorSelector.SetLabel(LocalizationManager.GetTranslation("tio_BackgroundColor"));
        List<string> stringList = new List<string>();
        int count = GlobalPrefabs.Instance.CompanyFlagBGByFolder.Values.ToList<List<DynamicArt>>()[this.BgSelector.GetIndex()].Count;
        for (int index = 0; index < count; ++index)
            stringList.Add(string.Format("{0}/{1}", (index + 1), count));
        this.BgColorSelector.SetTextList(stringList, (TextSelector.OnPressCallback) (newIndex => this.UpdateFlagBGColor(newIndex)), (TextSelector.OnPressCallback) (newIndex => this.UpdateFlagBGColor(newIndex)));
        this.BgColorSelector.SetIndex(0);
    }

    /// <summary>
    /// Shows a placeholder in the header when the name is empty or only whitespace, then moves the
    /// flag so it sits left of the name.
    /// </summary>
    private void OnNameChange()
    {
        string str = this.CompanyName.GetDisplayText();
        if (str.Trim().Length <= 0)
            str = LocalizationManager.GetTranslation("tio_EnterCompanyName");
        this.CompanyNameHeader.SetText(str);
        // The flag's x is placed half the header width plus 30 left of center; a name 200 units
        // wide puts it at -130, and y is left unchanged.
        this.CompanyFlagBG.rectTransform.anchoredPosition = new Vector2((float) (-30.0 - (double) this.CompanyNameHeader.preferredWidth / 2.0), this.CompanyFlagBG.rectTransform.anchoredPosition.y);
    }

    private void OnTitleChange()
    {
    }

    public void OnEasyDifficulty()
    {
        this.OnChangePreset(0);
    }

    public void OnEasyButtonHover()
    {
        this.EasyHoverElement.SetActive(true);
    }

    /// <summary>
    /// Keeps the highlight on while Easy is the selected preset, so moving the pointer off the
    /// button does not hide the current choice.
    /// </summary>
    public void OnEasyButtonExit()
    {
        if (this.Preset == DifficultyPresetEnum.Adventurer)
            return;
        this.EasyHoverElement.SetActive(false);
    }

    public void OnMediumDifficulty()
    {
        this.OnChangePreset(1);
    }

    public void OnMediumButtonHover()
    {
        this.MediumHoverElement.SetActive(true);
    }

    public void OnMediumButtonExit()
    {
        // Same rule as OnEasyButtonExit, applied to the medium preset.
        if (this.Preset == DifficultyPresetEnum.BattleHardened)
            return;
        this.MediumHoverElement.SetActive(false);
    }

    public void OnHardDifficulty()
    {
        this.OnChangePreset(2);
    }

    public void OnHardButtonHover()
    {
        this.HardHoverElement.SetActive(true);
    }

    public void OnHardButtonExit()
    {
        // Same rule, applied to the Warlord preset.
        if (this.Preset == DifficultyPresetEnum.Warlord)
            return;
        this.HardHoverElement.SetActive(false);
    }

    public void OnCustomDifficulty()
    {
        this.OnChangePreset(3);
    }

    public void OnCustomButtonHover()
    {
        this.CustomHoverElement.SetActive(true);
    }

    public void OnCustomButtonExit()
    {
        // Same rule, applied to the custom preset.
        if (this.Preset == DifficultyPresetEnum.Custom)
            return;
        this.CustomHoverElement.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the company name or the title is blank after trimming. The first accepted
    /// press switches to the difficulty page; a press while that page is active starts the game.
    /// </summary>
    public void OnNext()
    {
        if (this.CompanyName.GetDisplayText().Trim().Length <= 0 || this.Title.GetDisplayText().Trim().Length <= 0)
            return;
        if (this.DifficultyListTransform.gameObject.activeInHierarchy)
        {
            this.StartGame();
            FModSounds.Instance.PlayOneShot(FModEvents.EnterDungeonClick);
        }
        else
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
            this.DifficultyListTransform.gameObject.SetActive(true);
            this.CompanyListTransform.gameObject.SetActive(false);
            // The custom preset has no description text, so the description stays hidden for it.
            this.DifficultyDescription.gameObject.SetActive(this.Preset != DifficultyPresetEnum.Custom);
        }
    }

    /// <summary>
    /// Returns to the company page and hides the description, which belongs to the difficulty page.
    /// </summary>
    public void OnBack()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
        this.DifficultyListTransform.gameObject.SetActive(false);
        this.CompanyListTransform.gameObject.SetActive(true);
        this.DifficultyDescription.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the first art variant of the chosen sigil folder, then rebuilds the color selector so
    /// its entries and index 0 match that folder.
    /// </summary>
    public void UpdateSigil(int newIndex)
    {
        List<DynamicArt> list = GlobalPrefabs.Instance.CompanySigilByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[newIndex].Value.ToList<DynamicArt>();
        this.CompanySigil.overrideSprite = list[0].Art;
        this.UpdateSigilColorList();
    }

    /// <summary>
    /// Uses the sigil selector's current folder, with newIndex as the variant within it. newIndex
    /// must be below that folder's count, which holds as long as the color list was built for the
    /// same folder.
    /// </summary>
    public void UpdateSigilColor(int newIndex)
    {
        this.CompanySigil.overrideSprite = GlobalPrefabs.Instance.CompanySigilByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[this.SigilSelector.GetIndex()].Value.ToList<DynamicArt>()[newIndex].Art;
    }

    /// <summary>
    /// Background version of UpdateSigil: shows variant 0 of the chosen folder and rebuilds the
    /// background color list.
    /// </summary>
    public void UpdateFlagBG(int newIndex)
    {
        this.CompanyFlagBG.overrideSprite = GlobalPrefabs.Instance.CompanyFlagBGByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[newIndex].Value.ToList<DynamicArt>()[0].Art;
        this.UpdateFlagBgColorList();
    }

    public void UpdateFlagBGColor(int newIndex)
    {
        // The folder comes from BgSelector's current index and newIndex picks the variant, as in
        // UpdateSigilColor.
        this.CompanyFlagBG.overrideSprite = GlobalPrefabs.Instance.CompanyFlagBGByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[this.BgSelector.GetIndex()].Value.ToList<DynamicArt>()[newIndex].Art;
    }

    public void OnChangeIronManMode(int newIndex)
    {
    }

    /// <summary>
    /// Clears all four highlights, lights the one for the chosen preset and writes that preset's
    /// index into every selector. 0 is Adventurer, 1 is BattleHardened and 2 is Warlord outside
    /// demo mode. Any other value, and 2 in demo mode, falls through to Custom, which uses the
    /// medium indices.
    /// </summary>
    public void OnChangePreset(int newIndex)
    {
        this.EasyHoverElement.SetActive(false);
        this.MediumHoverElement.SetActive(false);
        this.HardHoverElement.SetActive(false);
        this.CustomHoverElement.SetActive(false);
        if (newIndex == 0)
        {
            this.EasyHoverElement.SetActive(true);
            this.DifficultyDescription.gameObject.SetActive(true);
            // The numbers in this text repeat the preset's values: coin index 4 is 1500 and time
            // index 5 gives 10 + 5 * 2 = 20. Changing either index means changing the text too.
            this.DifficultyDescription.SetText("推荐刚接触钢铁誓言或回合制战术RPG的新手玩家使用。如果你是第一次玩，这是最好的选择。仍有挑战性，但也会有更多的机会让你战胜困难。<color=#A49684>\n\n- 开局1500" + Utility.CoinAbbrev + ".\n\n- 所有难度中敌人数量最少且生命值最低。\n\n- 在地牢里的新时间修正间隔为20" + Utility.TimeCostIcon + ".</color>");
            this.StartingCoin.SetIndex(4);
            this.XpGainRate.SetIndex(4);
            this.InjuryRecoverySpeed.SetIndex(1);
            this.SalaryRates.SetIndex(2);
            this.ReputationGainRate.SetIndex(5);
            this.RenownGainRates.SetIndex(5);
            this.EnemyHealth.SetIndex(2);
            this.EnemyAttackPower.SetIndex(2);
            this.EncounterStrength.SetIndex(0);
            this.TimeModFrequency.SetIndex(5);
            this.Preset = DifficultyPresetEnum.Adventurer;
        }
        else if (newIndex == 1)
        {
            this.MediumHoverElement.SetActive(true);
            this.DifficultyDescription.gameObject.SetActive(true);
            // Coin index 2 is 800 and time index 3 gives 16, matching the numbers in this text.
            this.DifficultyDescription.SetText("适合回合制战术RPG的资深玩家使用。如果你想要具有挑战性的游戏体验，那么就从这里开始吧。遭遇战更为残酷，惩罚更为严厉。<color=#A49684>\n\n- 开局800" + Utility.CoinAbbrev + ".\n\n- 敌人更为强大且数量更多。\n\n- 受伤后治疗的效果更慢。\n\n- 在地牢里的新时间修正间隔为16" + Utility.TimeCostIcon + ".</color>");
            this.StartingCoin.SetIndex(2);
            this.XpGainRate.SetIndex(4);
            this.InjuryRecoverySpeed.SetIndex(3);
            this.SalaryRates.SetIndex(3);
            this.ReputationGainRate.SetIndex(3);
            this.RenownGainRates.SetIndex(3);
            this.EnemyHealth.SetIndex(3);
            this.EnemyAttackPower.SetIndex(3);
            this.EncounterStrength.SetIndex(1);
            this.TimeModFrequency.SetIndex(3);
            this.Preset = DifficultyPresetEnum.BattleHardened;
        }
        else if (newIndex == 2 && !Boot.DEMO_MODE)
        {
            this.HardHoverElement.SetActive(true);
            this.DifficultyDescription.gameObject.SetActive(true);
            // Coin index 1 is 500 and time index 2 gives 14, matching the numbers in this text.
            this.DifficultyDescription.SetText("适合已经熟练掌握了钢铁誓言玩法的玩家。稍有不慎就会尸横遍野、万劫不复。前方的路上等待着你的将是巨大的挑战。<color=#A49684>\n\n- 开局500" + Utility.CoinAbbrev + ".\n\n- 将会面对最强的敌人。\n\n- 受伤后治疗的效果十分缓慢。\n\n- 高难度任务中会出现更多的精英型敌人。\n\n- 在地牢里的新时间修正间隔为14" + Utility.TimeCostIcon + ".</color>");
            this.StartingCoin.SetIndex(1);
            this.XpGainRate.SetIndex(4);
            this.InjuryRecoverySpeed.SetIndex(4);
            this.SalaryRates.SetIndex(3);
            this.ReputationGainRate.SetIndex(3);
            this.RenownGainRates.SetIndex(3);
            this.EnemyHealth.SetIndex(3);
            this.EnemyAttackPower.SetIndex(4);
            this.EncounterStrength.SetIndex(2);
            this.TimeModFrequency.SetIndex(2);
            this.Preset = DifficultyPresetEnum.Warlord;
        }
        else
        {
            this.CustomHoverElement.SetActive(true);
            this.DifficultyDescription.gameObject.SetActive(false);
            this.StartingCoin.SetIndex(2);
            this.XpGainRate.SetIndex(4);
            this.InjuryRecoverySpeed.SetIndex(3);
            this.SalaryRates.SetIndex(3);
            this.ReputationGainRate.SetIndex(3);
            this.RenownGainRates.SetIndex(3);
            this.EnemyHealth.SetIndex(3);
            this.EnemyAttackPower.SetIndex(3);
            this.EncounterStrength.SetIndex(1);
            this.TimeModFrequency.SetIndex(3);
            this.Preset = DifficultyPresetEnum.Custom;
        }
        // The individual selectors are visible only when newIndex equals the custom slot, which is
        // 3 normally and 2 in demo mode.
        int num = Boot.DEMO_MODE ? 2 : 3;
        this.StartingCoin.gameObject.SetActive(newIndex == num);
        this.EncounterStrength.gameObject.SetActive(newIndex == num);
        this.XpGainRate.gameObject.SetActive(newIndex == num);
        this.InjuryRecoverySpeed.gameObject.SetActive(newIndex == num);
        this.SalaryRates.gameObject.SetActive(newIndex == num);
        this.ReputationGainRate.gameObject.SetActive(newIndex == num);
        this.RenownGainRates.gameObject.SetActive(newIndex == num);
        this.EnemyHealth.gameObject.SetActive(newIndex == num);
        this.EnemyAttackPower.gameObject.SetActive(newIndex == num);
        this.TimeModFrequency.gameObject.SetActive(newIndex == num);
    }

    /// <summary>
    /// Registers cancel to close the screen, takes sole input focus and hides the reticle while the
    /// screen is enabled.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        this.AddCloseOnCancel();
        this.HasSoloFocus = true;
        TioInputManager.Instance.SetReticleVisible(false);
    }

    /// <summary>
    /// Turns each selector index back into a value through arrays ordered like the labels built in
    /// Awake, and stores the results in a new DifficultyOptions that replaces any earlier one.
    /// </summary>
    public void StartGame()
    {
        this.DifficultyOptions = new DifficultyOptions();
        if (this.IronmanSelector.GetIndex() == 0)
            this.DifficultyOptions.IronManMode = IronManMode.OFF;
        else if (this.IronmanSelector.GetIndex() == 1)
            this.DifficultyOptions.IronManMode = IronManMode.ENABLED;
        // Multiple save files are allowed only when iron-man mode is off.
        this.DifficultyOptions.AllowMultipleSaveFiles = this.DifficultyOptions.IronManMode == IronManMode.OFF;
        this.DifficultyOptions.XpMultiplier = new float[10]
        {
            0.0f,
            0.25f,
            0.5f,
            0.75f,
            1f,
            1.25f,
            1.5f,
            1.75f,
            2f,
            2.5f
        }[this.XpGainRate.GetIndex()];
        float[] numArray = new float[9]
        {
            0.25f,
            0.5f,
            0.75f,
            1f,
            1.25f,
            1.5f,
            1.75f,
            2f,
            2.5f
        };
        this.DifficultyOptions.InjuryRecoverySpeedMultiplier = numArray[this.InjuryRecoverySpeed.GetIndex()];
        this.DifficultyOptions.ContractCostMultiplier = numArray[this.SalaryRates.GetIndex()];
        this.DifficultyOptions.ReputationMultiplier = numArray[this.ReputationGainRate.GetIndex()];
        this.DifficultyOptions.RenownGainRates = numArray[this.RenownGainRates.GetIndex()];
        this.DifficultyOptions.EnemyHealth = numArray[this.EnemyHealth.GetIndex()];
        this.DifficultyOptions.EnemyAttackPower = numArray[this.EnemyAttackPower.GetIndex()];
        this.DifficultyOptions.EncounterDifficulty = (EncounterDifficultyMode) this.EncounterStrength.GetIndex();
        // Same formula as the labels: index 3 gives 10 + 3 * 2 = 16.
        this.DifficultyOptions.TimeModFrequency = 10 + this.TimeModFrequency.GetIndex() * 2;
        float[] source = new float[7]
        {
            300f,
            500f,
            800f,
            1000f,
            1500f,
            2500f,
            5000f
        };
        this.DifficultyOptions.StartingCoin = source[this.StartingCoin.GetIndex()];
        this.DifficultyOptions.CompanyName = this.CompanyName.GetDisplayText();
        this.DifficultyOptions.MyTitle = this.Title.GetDisplayText();
        // The sigil and background are stored by the Name of the chosen variant, found through the
        // same folder position and color index that the preview uses.
        this.DifficultyOptions.SigilId = GlobalPrefabs.Instance.CompanySigilByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[this.SigilSelector.GetIndex()].Value.ToList<DynamicArt>()[this.SigilColorSelector.GetIndex()].Name;
        this.DifficultyOptions.FlagBGId = GlobalPrefabs.Instance.CompanyFlagBGByFolder.ToList<KeyValuePair<string, List<DynamicArt>>>()[this.BgSelector.GetIndex()].Value.ToList<DynamicArt>()[this.BgColorSelector.GetIndex()].Name;
        // Starting point index 0 sets neither flag, 1 skips only the tutorial, and 2 skips the
        // prologue.
        this.DifficultyOptions.SkipTutorial = this.SkipPrologueSelector.GetIndex() == 1;
        this.DifficultyOptions.SkipPrologue = this.SkipPrologueSelector.GetIndex() == 2;
        this.DifficultyOptions.DifficultyPreset = this.Preset;
        // Reads the folder list again and picks from it by the selector index, so this relies on
        // the same folders in the same order as in Awake.
        string[] directories = Directory.GetDirectories(Application.streamingAssetsPath);
        List<string> stringList = new List<string>();
        foreach (string str in directories)
            stringList.Add(Path.GetFileName(str));
        this.DifficultyOptions.DataFolder = stringList[this.FileDirectorySelector.GetIndex()];
        // The working directory is set before MainMenu.StartGame runs.
        GlobalPrefabs.Instance.WorkingDirectory = this.DifficultyOptions.DataFolder;
        this.Menu.StartGame();
    }

    /// <summary>
    /// Lets the base class close first, then destroys the whole screen object.
    /// </summary>
    protected override void OnCloseButton()
    {
        base.OnCloseButton();
        UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
    }

    /// <summary>
    /// Public wrapper, so callers outside the class can run the protected close path.
    /// </summary>
    public void OnClose()
    {
        this.OnCloseButton();
    }
}
