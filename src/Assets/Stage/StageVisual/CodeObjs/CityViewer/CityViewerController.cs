/*
 * Controls the player's stay in a city. InitCity records the city, and FinishedLoading then builds
 * the hub screen under the UiTop object and starts music; InitCity must come first because
 * FinishedLoading reads the stored city. ExitCity either shows an advisor warning when the roster
 * is below four or runs a coroutine. That coroutine waits for paused scripts, fades out, moves the
 * world-map camera to the city, destroys the hub screen, fades back in and fires the
 * world-map-load scripted scenes. While enabled, it also refreshes notifications whenever a quest
 * is removed.
 */
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;

public class CityViewerController : MonoBehaviour
{
    static CityViewerController _instance;
    public static CityViewerController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CityViewerController)) as CityViewerController;
            }
            return _instance;
        }
    }

    [SerializeField]
    GameObject InsideTownHubScreenPrefab;

    private InTownHubScreen mInsideTownHubScreen;
    public InTownHubScreen InsideTownHubScreen
    {
        get
        {
            return mInsideTownHubScreen;
        }
    }


    private CityDetails City;
    public bool IsInCity;
    public void InitCity(CityDetails city)
    {
        // Cursor locking stays disabled while in town; ExitCity turns it back on.
        TioInputManager.Instance.CursorLockAllowedOverride = false;

        City = city;
        IsInCity = true;
    }

    public void OnEnable()
    {
        // This subscription is paired with the removal in OnDisable, so a disabled controller gets
        // no quest events.
        EventManager.Instance.OnRemoveQuest += Instance_OnRemoveQuest;
    }

    private void Instance_OnRemoveQuest(CachedQuest q)
    {
        // Hub notifications are updated only while in a city, but the world UI is refreshed in
        // every case.
        if (IsInCity)
        {
            InsideTownHubScreen.UpdateNotifications();
        }

        WorldInfo.Instance.RefreshUiInfo();
    }

    public void OnDisable()
    {
        EventManager.Instance.OnRemoveQuest -= Instance_OnRemoveQuest;
    }

    public void FinishedLoading()
    {
        // Destroys any earlier hub screen, so only one exists after loading.
        if (mInsideTownHubScreen != null)
        {
            Destroy(mInsideTownHubScreen.gameObject);
        }

        mInsideTownHubScreen = Instantiate(InsideTownHubScreenPrefab, GameObject.FindGameObjectWithTag("UiTop").transform).GetComponent<InTownHubScreen>();

        mInsideTownHubScreen.EnterCity(City.UniqueId);

        FModSounds.Instance.PlayRegionalSpecificMusic();
    }

    public void ExitCity(bool forceExit = false)
    {     
        TioInputManager.Instance.CursorLockAllowedOverride = true;

        // For example, a roster of 3 shows the advisor prompt, while forceExit true skips the
        // check and leaves at once.
        if (GuildManager.Instance.GetRoster().Count < 4 && !forceExit)
        {
            QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Suggestion", "Low On Troops", "We don't, currently, have enough people ready to fill out an entire 4 man squad. Perhaps, before leaving town we should recruit a few more to our company.", "Let's head to the Inn and look for potential hires.", "headToInn", "Exit town.", "exitCity");
        }
        else
        {
            StartCoroutine(_exitCity());
        }
    }

    IEnumerator _exitCity()
    {
        // The city is captured here because the hub screen is destroyed later in this coroutine.
        CityDetails city = InsideTownHubScreen.City;

        while (QuestAndDialogueLoader.Instance.ForceScriptToPause)
        {
            yield return null;
        }

        FModSounds.Instance.StopAmbience();

        InsideTownHubScreen.CityAnimator.SetTrigger("Exit");

        bool canContinue = false;
        // The fade-out callback sets the flag, and the loop below waits for it.
        Loader.Instance.FadeOut(() => { canContinue = true; }, 0.4f, new Color(190, 190, 205));

        while (!canContinue)
        {
            yield return null;
        }

        WorldInfo.Instance.WorldMap.SetCameraPos(city.stageObject.transform.position);

        CameraAnimManager.Instance.Effects.ZoomIn(0, TinyTween.ScaleFuncs.SineEaseIn, city.stageObject.transform.position, false, 0.5f);

        // Waits one frame after starting the zoom-in and before destroying the hub screen.
        yield return null;

        if (InsideTownHubScreen != null)
        {
            Destroy(InsideTownHubScreen.gameObject);
        }

        CameraAnimManager.Instance.Effects.ZoomOut();

        Loader.Instance.FadeIn(null, 0.5f, 0f, new Color(190, 190, 205));

        // IsInCity is cleared only at the end of the exit, so quest removals during the exit still
        // update the hub notifications.
        IsInCity = false;

        FModSounds.Instance.PlayRegionalSpecificMusic();
        ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ON_WORLD_MAP_LOAD);
    }

    public void ExitCombat()
    {
        // Clears the combat team stats and the current party, then refreshes the hub screen and
        // tells it that combat has finished.
        CombatEngineTIO.Instance.HidePlayerEnemyTeamStats();

        PartyManager.Instance.ClearCurrentParty();
        InsideTownHubScreen.UpdateNotifications();

        InsideTownHubScreen.CombatFinished();
    }

}
