/*
 * Runs the startup sequence. Awake fixes the frame rate, hides the video UI and starts a
 * coroutine; if a splash video loads from streaming assets, the coroutine plays it and fades the
 * loading screen in, then switches to a logo and calls Loader.Instance.LoadAllAssets. Any error
 * during video preparation or playback clears canContinue, whether it is thrown or reported
 * through errorReceived. That skips the remaining video wait and the Stop call, while the rest of
 * the sequence still runs.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Boot : MonoBehaviour {
    public static bool DEMO_MODE = false;
    public static bool ALLOW_DEBUG = false;
    public static float AddedDifficultyToSavesBuildVerNumber = 0.5111f;
    public static float AddedResourceManagerToSavesBuildNumber = 0.5116f;
    public static float AddedCachedQuestToCitiesBuildNumber = 0.5141f;
    public static float AddedRepairItemsBuildNumber = 0.5146f;
    public static bool HideInProgressFeatures = false;

    [SerializeField]
    public VideoPlayer VideoPlayer;
    [SerializeField]
    public GameObject VideoUI;
    [SerializeField]
    public CanvasGroup LoadingScreen;
    [SerializeField]
    public GameObject Humble;
    [SerializeField]
    public GameObject QUATAVELLogo;
    [SerializeField]
    public Image BG;

    bool canContinue = true;

    void Awake() {
        if (DEMO_MODE) {
            SaveLoadManager.FILE_LOCATION = "demo_saves";
        }

        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        VideoPlayer.targetTexture.Release();
        VideoUI.transform.gameObject.SetActive(false);
        LoadingScreen.alpha = 0f;

        StartCoroutine(ShowSplashScreen());
    }

    IEnumerator ShowSplashScreen() {
        // With ALLOW_DEBUG set the coroutine ends at once, so neither the logo switch nor
        // LoadAllAssets happens here.
        if (ALLOW_DEBUG) {
            yield break;
        }

        WWW videoRequest = null;
        bool videoFound = true;

        try {
            string videoPath = Path.Combine(Application.streamingAssetsPath, "RentaNia.mp4");
            videoRequest = new WWW(videoPath);
        } catch (Exception) {
            videoFound = false;
        }

        // If building the request throws, the whole video and fade block is skipped and the
        // sequence goes straight to the logo.
        if (videoFound) {
            yield return videoRequest;

            if (videoRequest.error == null) {
                try {
                    VideoPlayer.playOnAwake = false;
                    VideoPlayer.errorReceived += VideoPlayer_errorReceived;
                    VideoUI.transform.gameObject.SetActive(true);
                    VideoPlayer.url = videoRequest.url;
                    VideoPlayer.Prepare();
                } catch (Exception) {
                    canContinue = false;
                }

                if (canContinue) {
                    try {
                        VideoPlayer.Play();
                    } catch (Exception e) {
                        canContinue = false;
                        Debug.Log(e.Message);
                    }

                    // An error reported during this short wait clears canContinue and skips the
                    // 3.65-second wait, so a clean run shows the video for about 3.75 seconds.
                    yield return new WaitForSeconds(0.1f);

                    if (canContinue) {
                        yield return new WaitForSeconds(3.65f);
                    }
                }
            }

            try {
                if (canContinue) {
                    VideoPlayer.Stop();
                }
            } catch (Exception) {
            }

            // Fades the loading screen from transparent to opaque over 0.5 seconds, stepping the
            // tween by frame time, before the video UI is hidden.
            TinyTween.FloatTween fade = new TinyTween.FloatTween();
            fade.Start(0f, 1f, 0.5f, TinyTween.ScaleFuncs.Linear);

            while (fade.State == TinyTween.TweenState.Running) {
                fade.Update(Time.deltaTime);
                LoadingScreen.alpha = fade.CurrentValue;
                yield return null;
            }

            VideoUI.transform.gameObject.SetActive(false);

            yield return null;

            try {
                VideoPlayer.targetTexture.Release();
            } catch (Exception) {
            }

            yield return new WaitForSeconds(0.1f);
        }

        BG.color = Color.black;
        Humble.SetActive(false);
        QUATAVELLogo.SetActive(true);

        yield return new WaitForSeconds(1.75f);

        Debug.Log("Loading Main Assets");
        Loader.Instance.LoadAllAssets();

        // Removing the handler does no harm even when it was never added, as on the paths that
        // skip the video.
        VideoPlayer.errorReceived -= VideoPlayer_errorReceived;
    }

    void VideoPlayer_errorReceived(VideoPlayer source, string message) {
        canContinue = false;
    }
}
