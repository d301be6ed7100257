/*
 * Draws a floating label for a map destination, either a city or a world faction, and keeps it
 * over that spot on screen. SetText is the entry point: it stores the destination and a world
 * position, then fills the name, flags, meters and contract count. It sizes the background to the
 * text and rebuilds the quest turn-in indicators and event icons. LateUpdate projects the stored
 * position into the parent canvas every frame. While enabled, the label rebuilds its indicators
 * when a quest for its location is removed or updated.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OverheadText : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI Text;

    [SerializeField]
    protected TextMeshProUGUI CityName;

    [SerializeField]
    protected TextMeshProUGUI Kingdom;

    [SerializeField]
    protected RectTransform Rect;

    /// <summary>
    /// World-space anchor that LateUpdate projects each frame; SetText stores it raised by 50 units
    /// so the label sits above the destination.
    /// </summary>
    protected Vector3 WorldPos;

    [SerializeField]
    public CanvasGroup Group;

    [SerializeField]
    protected RectTransform BG;

    [SerializeField]
    private Transform IndicatorsParent;

    [SerializeField]
    private GameObject MissionsTurnInPrefab;

    [SerializeField]
    protected Image HouseFlag;

    [SerializeField]
    protected Image HouseFlagBig;

    [SerializeField]
    protected Image HouseFlagSmall;

    [SerializeField]
    protected Image Frame;

    [SerializeField]
    protected TextMeshProUGUI EventIcons;

    [SerializeField]
    protected LinkText EventIconsLinkText;

    [SerializeField]
    private GameObject EnterButton;

    [SerializeField]
    private GameObject ExtraDetails;

    [SerializeField]
    protected TioMeter HouseMeter;

    [SerializeField]
    private TioMeter CitizenMeter;

    [SerializeField]
    protected TextMeshProUGUI Contracts;

    /// <summary>
    /// Static, so every label shares one value; the blur handlers flip it together with this
    /// instance's group alpha.
    /// </summary>
    public static bool Show = true;
    private UnityEngine.UI.CanvasScaler Scaler;

    protected TravelDestinationObj travelDest;

    /// <summary>
    /// Id of the location whose turn-in indicators are shown; UpdateMissionTurnInIcons writes it
    /// and the quest handler compares each changed quest's TurnInLocation against it.
    /// </summary>
    private string LocationName = "";
    private RectTransform CanvasRT;

    public void OnEnable()
    {
        // Quest removal and quest update both go to the same handler; OnDisable removes both, so a
        // disabled or destroyed label is not called back.
        EventManager.Instance.OnRemoveQuest += Instance_OnRemoveQuest;
        EventManager.Instance.OnUpdateQuest += Instance_OnRemoveQuest;
    }

    private void Instance_OnRemoveQuest(CachedQuest q)
    {
        // Only quests turned in here change this label's indicators, so other quests cause no
        // rebuild.
        if (q.TurnInLocation == LocationName)
        {
            UpdateMissionTurnInIcons(this.LocationName);
        }
    }

    public void Awake()
    {
        Scaler = GetComponentInParent<CanvasScaler>();
    }

    public void OnDisable()
    {
        EventManager.Instance.OnRemoveQuest -= Instance_OnRemoveQuest;
        EventManager.Instance.OnUpdateQuest -= Instance_OnRemoveQuest;
    }

    private void Instance_OnScreenBlur()
    {
        Show = false;
        Group.alpha = 0f;
    }

    private void Instance_OnScreenUnBlur()
    {
        Show = true;
        Group.alpha = 1f;
    }

    public virtual void ShowFrame(bool vis)
    {
        // The icon text stays enabled either way; the frame and the extra details panel follow the
        // flag, and icons refresh only when the label is expanded and has a destination.
        Frame.enabled = vis;
        EventIcons.enabled = true;
        ExtraDetails.SetActive(vis);

        if (vis && travelDest != null)
        {
            UpdateEventIcons();
        }
    }

    public void UpdateEventIcons()
    {
        // Only cities carry regional events; for factions the icon text and the link list keep
        // whatever they held.
        if (travelDest != null && travelDest is CityStageObject)
        {
            var city = travelDest as CityStageObject;
            List<RegionalWorldEvent> eventsFromCity = new List<RegionalWorldEvent>();
            string icons = "";

            // A fresh list on each call; descriptions are added in the same order as the icon
            // lines, so the n-th icon links to the n-th description.
            EventIconsLinkText.OverrideLinkedText = new List<string>();

            // When the city has no entry, TryGetValue sets the out list to null, which the raycast
            // check below allows for.
            if (WorldInfo.Instance.ActiveRegionalWorldEvents.TryGetValue(city.Data.UniqueId, out eventsFromCity))
            {
                foreach (var ev in eventsFromCity)
                {
                    // An event with no icon adds neither a line nor a description, which keeps
                    // icons and descriptions aligned.
                    if (ev.EventData.EventIcon != "")
                    {
                        icons += Utility.AddLinkTextTagsToText("<sprite name=\"" + ev.EventData.EventIcon + "\">");
                        icons += "\n";
                        EventIconsLinkText.OverrideLinkedText.Add(ev.EventData.Description);
                    }
                }
            }

            if (EventIcons != null)
            {
                // Clicks are caught whenever the city has any event, even if none of them produced
                // an icon.
                EventIcons.raycastTarget = eventsFromCity != null && eventsFromCity.Count > 0;
                EventIcons.SetText(icons);
            }
        }

    }

    public void FadeOut()
    {
        StartCoroutine(fade(0.0f));
    }

    private System.Collections.IEnumerator fade(float end)
    {
        TinyTween.FloatTween tween = new TinyTween.FloatTween();
        // Linear 0.35 second tween that starts from the current alpha, so a fade begun mid-way
        // continues from where the group is.
        tween.Start(Group.alpha, end, 0.35f, TinyTween.ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Group.alpha = tween.CurrentValue;
            yield return null;
        }
        // Sets the exact end value, since the last per-frame value can stop short of it.
        Group.alpha = tween.EndValue;
    }

    public void ShowEnterButton(bool vis)
    {
    }

    public void OnEnterButtonPress()
    {
        travelDest?.AttemptToEnter();
    }

    public void FadeIn()
    {
        StartCoroutine(fade(1.0f));
    }

    public virtual void SetText(TravelDestinationObj td, Vector3 worldPos)
    {
        travelDest = td;
        string n = travelDest.Name;
        string status = "";
        // A city name gets a status sprite after it and, for a capital, a capital sprite before
        // it. A NORMAL capital reads: capital icon, name, green icon. Statuses outside the three
        // cases add nothing.
        if (travelDest is CityStageObject)
        {
            var city = travelDest as CityStageObject;

            switch (city.Data.Status)
            {
                case CityStatus.NORMAL:
                    status = "<sprite name=\"cityStatusGreen\">";
                    break;
                case CityStatus.REVOLTING:
                    status = "<sprite name=\"cityStatusYellow\">";
                    break;
                case CityStatus.DESTROYED:
                    status = "<sprite name=\"cityStatusRed\">";
                    break;
                default:
                    break;
            }

            n = (city.Data.kingdom.Capital == city.Data? "<sprite name=\"cityCapitalIcon\">" : "") + n;

            HouseFlag.overrideSprite = city.Data.GetHouseFlagImage();
            HouseFlagBig.overrideSprite = city.Data.GetHouseFlagImage();
            HouseFlagSmall.overrideSprite = city.Data.GetHouseFlagImage();
            // Each meter takes its status string and fill percent from one reputation record: the
            // ruler's for the house meter, the citizens' for the other.
            HouseMeter.SetFillPercent(city.Data.Ruler.GuildReputation.GetStatusString(), city.Data.Ruler.GuildReputation.ReputationPercent);
            CitizenMeter.SetFillPercent(city.Data.CitizenReputationOfGuild.GetStatusString(), city.Data.CitizenReputationOfGuild.ReputationPercent);
            Contracts.SetText("Contracts Available: " + city.Data.NumQuestsAvailable);
            Kingdom.SetText(city.Data.kingdom.Name);
            CityName.SetText("House " + city.Data.Ruler.HouseNameDisplay);
        }
        else if (travelDest is WorldFactionStageObject)
        {
            var faction = travelDest as WorldFactionStageObject;
            n = faction.Data.DisplayName;
            HouseFlag.overrideSprite = faction.GetFactionFlagImage();
            HouseFlagSmall.overrideSprite = faction.GetFactionFlagImage();
            Kingdom.SetText(""); //need for WF but not cities for locations spacing
        }

        WorldPos = worldPos + new Vector3(0, 50);
        Text.SetText(n + status);
        // Makes TextMeshPro rebuild now, so preferredWidth reflects the new text before the widths
        // below use it.
        Text.ForceMeshUpdate();
        // The background is 14 units wider than the text and keeps its height; the whole label is
        // 40 wider and fixed at 42 high.
        BG.sizeDelta = new Vector2(Text.preferredWidth + 14, BG.sizeDelta.y);
        Rect.sizeDelta = new Vector2(Text.preferredWidth + 40, 42);

        // The destination's UniqueId becomes LocationName, which later quest events are matched
        // against.
        UpdateMissionTurnInIcons(travelDest.UniqueId);
        UpdateEventIcons();
    }

    protected virtual void UpdateMissionTurnInIcons(string location)
    {
        LocationName = location;
        //Get rid of old icons
        foreach (Transform t in IndicatorsParent.transform)
        {
            Destroy(t.gameObject);
        }

        //Get new icons
        foreach (CachedQuest q in GuildManager.Instance.GetAllActiveQuests())
        {
            // Spawns one indicator per quest that is complete but still active and turned in here;
            // two such quests give two icons.
            if (q.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE && q.TurnInLocation == location)
            {
                GameObject.Instantiate(MissionsTurnInPrefab, IndicatorsParent);
            }
        }
    }

    public bool HasMissionTurnInIcon()
    {
        // Reports whether an indicator prefab is assigned, not whether any indicator is currently
        // spawned.
        return MissionsTurnInPrefab != null;
    }

    public virtual void LateUpdate()
    {
        // Finds the canvas RectTransform on the first LateUpdate and caches it.
        if (CanvasRT == null)
        {
            CanvasRT = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        }
        // LateUpdate runs after every Update of the frame, so the label uses positions already
        // moved this frame.
        Rect.localPosition = Utility.GetScreenPosFromWorldPosWithCanvas(WorldPos, CanvasRT);
    }
}
