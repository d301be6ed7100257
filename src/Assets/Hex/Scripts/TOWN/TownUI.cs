/*
 * Holds the town screen's current destination city and a browsing state. Instance lazily finds the
 * scene's TownUI, and InitTown stores the given city and resets the state to NONE, which Start
 * also does.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

public class TownUI : MonoBehaviour
{
    private static TownUI _instance = null;
    public static TownUI Instance
    {
        get
        {
            // The scene is searched only while nothing is cached, so later reads reuse the first
            // TownUI found.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(TownUI)) as TownUI;
            }
            return _instance;
        }
    }
    


    private CurrentTownState mCurrentTownState;
    private Vector2 mScrollingPos = Vector2.zero;
    CityDetails mCurrentTravelDestinationObj;
    public CityDetails CurrentTravelDestinationObj
    {
        get => mCurrentTravelDestinationObj;
    }
    enum CurrentTownState
    {
        RECRUITING,
        STORE,
        HOSPITAL,
        GUILD,
        QUESTS,
        NONE
    }

    void Start()
    {
        mCurrentTownState = CurrentTownState.NONE;
    }

    void Update()
    {
    }

    public void InitTown(CityDetails city)
    {
        mCurrentTravelDestinationObj = city;
        mCurrentTownState = CurrentTownState.NONE;
    }
}
