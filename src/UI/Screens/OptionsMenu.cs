/*
 * Options menu that shows a version label, opens the settings, load, bug-report and quit flows,
 * and closes itself on Cancel. Cancel input and OnReportBug both close it through OnResume, which
 * destroys its GameObject. Enabling it also takes solo input focus.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class OptionsMenu : InputHandlerBase
{
    [SerializeField]
    private GameObject SaveButton;

    [SerializeField]
    private TextMeshProUGUI VersionNumber;

    public void Awake()
    {
        Hints = new List<HintObject>();
        // Demo builds show a fixed chapter label; other builds show the loader's version followed
        // by its extra suffix.
        if (Boot.DEMO_MODE)
        {
            VersionNumber.SetText("Prologue Chapter");
        }
        else
        {
            VersionNumber.SetText("Early Access " + Loader.Instance.Version + Loader.Instance.VersionExtra);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        AddCloseOnCancel();
        Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
        // The city and combat checks apply only in the WORLD_MAP state. An open scripted scene
        // panel hides the save button in any state.
        if ((GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && (CityViewerController.Instance.IsInCity || CombatEngineTIO.Instance.IsCombatActive))
        || TIO.Quests.QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel() != null)
        {
            SaveButton.SetActive(false);
        }
        HasSoloFocus = true;
    }

    public void OnResume()
    {
        Destroy(gameObject);
    }

    private bool HandleInput(string action, HandledInputObject inputValue)
    {
        var handled = false;
        if (!handled)
        {
            // Only a pressed Cancel (AsBool true) closes the menu, and only then does the handler
            // report the input as handled.
            if (action == "Cancel" && inputValue.AsBool)
            {
                handled = true;
                OnResume();
            }
        }
        return handled;
    }

    public void OnSave()
    {
        SaveLoadManager.Instance.SaveData();
    }

    public void OnLoad()
    {
        SaveLoadManager.Instance.StartLoadDataFlow();
    }

    public void OnCredits()
    {
    }

    public void OnReportBug()
    {
        GlobalPrefabs.Instance.Feedback.Show();
        OnResume();
    }

    public void OnSettings()
    {
        // The settings screen is parented to the object named Canvas and centred by zeroing its
        // anchored position. This menu is not destroyed here.
        var settings = Instantiate(SystemsManager.Instance.SettingsScreenPrefab,
            Vector3.zero, Quaternion.identity,
            GameObject.Find("Canvas").transform);
        settings.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void OnQuit()
    {
        // The popup offers Cancel and two exits. The first loads the main menu and closes the
        // popup; the second quits the game.
        GenPop pop = PopupManager.Instance.SpawnGenPopWithHeader("Exit", "", 550);
        pop.AddCancelButton();
        pop.AddButton("退出至主菜单", delegate { GameSceneManager.Instance.LoadMainMenu(); pop.Shutdown(); });
        pop.AddButton("退出至桌面", delegate { GameSceneManager.Instance.QuitGame(); });
        pop.Show();
    }
}
