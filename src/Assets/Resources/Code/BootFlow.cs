/*
 * Drives the start menu. It removes any leftover object tagged Global, starts music and fades the
 * screen in; on Start it dims the scene light, fades to opaque and loads level data and the
 * current quest's dungeon, and Quit closes the application.
 */
using System.Collections;
using UnityEngine;

public class BootFlow : MonoBehaviour {
    public PopupButtonObject StartButton;
    public PopupButtonObject QuitButton;
    public CanvasGroup Fader;
    public Light SceneLight;

    bool earlyExitInitFader;

    void Awake() {
        StartButton.SetCallback(ClickStart);
        QuitButton.SetCallback(ClickQuit);

        StartButton.MouseOverSound = FModEvents.MainMenuMouseOver;
        StartButton.MouseClickSound = FModEvents.MainMenuStartGame;
        QuitButton.MouseOverSound = FModEvents.MainMenuMouseOver;

        GameObject global = GameObject.FindGameObjectWithTag("Global");
        if (global != null) {
            TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED = false;
            DestroyImmediate(global);
        }

        Invoke("InitFlow", 0.1f);
    }

    void InitFlow() {
        GlobalPrefabs.Instance.SceneInit("BootFlow");
        FModSounds.Instance.PlayMusic(FModEvents.CampaignMusic);
        StartCoroutine(LoadingInFlow());
    }

    void ClickStart() {
        // Both callbacks are cleared before the coroutine starts, so the buttons no longer route
        // clicks to these handlers.
        StartButton.SetCallback(null);
        QuitButton.SetCallback(null);
        StartCoroutine(StartGameFlow());
    }

    IEnumerator LoadingInFlow() {
        while (Fader.alpha > 0f && !earlyExitInitFader) {
            Fader.alpha -= 1f * Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator StartGameFlow() {
        FModSounds.Instance.StopMusic();
        // Stops the fade-in loop so it and the fade-out below do not both write Fader.alpha.
        earlyExitInitFader = true;

        // The light drops 0.5 per second, so an intensity of 1 takes about two seconds before the
        // fader starts.
        while (SceneLight.intensity > 0f) {
            SceneLight.intensity -= 0.5f * Time.deltaTime;
            yield return null;
        }

        while (Fader.alpha < 1f) {
            Fader.alpha += 2f * Time.deltaTime;
            yield return null;
        }

        LevelManager.Instance.ClearData();
        LevelManager.Instance.LoadData();
        GameSceneManager.Instance.LoadDungeon(PartyManager.Instance.CurrentlActiveQuestBeingRun, "");
    }

    void ClickQuit() {
        Application.Quit();
    }
}
