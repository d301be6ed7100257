/*
 * Runs the screen shown before a mission. The player picks a party, may buy provisions from the
 * merchant, then enters. QuestNodeName, EventToLoadName and AllowExit are static and must be set
 * before the screen opens. OnEnterDungeonPressed charges for provisions, moves gear into the party
 * inventory, applies mission and fatigue effects and loads the scene. SetVisibility(false) returns
 * control to the player and destroys the object, so OnDisable clears the list and the blur.
 */
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;
using UnityEngine.UI;

public class PrepareForDungeonScreen : MonoBehaviour
{
    public static string QuestNodeName;
    public static string EventToLoadName;
    public Button StartButton;
    public NewMissionPartySelectScreen SelectPartyScreen;
    public WanderingMerchantScreen MerchantScreen;
    public List<GuildMemberPartySelectCard> mPartyCards = new List<GuildMemberPartySelectCard>();
    public GameObject CloseButton;
    /// <summary>
    /// Static and shared: when false, Awake hides the close button and OnClosePressed will not
    /// leave.
    /// </summary>
    public static bool AllowExit = true;
    [SerializeField]
    public TioScrollRect PartyScrollRectList;

    public void Awake()
    {
        // Starts from an empty party so earlier selections do not carry into this mission.
        PartyManager.Instance.RemoveAllPartyMembers();
        mPartyCards = new List<GuildMemberPartySelectCard>();
        SetVisibility(true);
        CameraAnimManager.Instance.Effects.DoBlur();

        if (!AllowExit)
        {
            CloseButton.SetActive(false);
        }
    }

    public void OnDisable()
    {
        // Inside a city, closing the screen turns the dungeon map and party display back on.
        if (CityViewerController.Instance.IsInCity)
        {
            TioDungeons.Instance.MapManager.ShowingMap = true;
            TioDungeons.Instance.ShowParty();
        }

        // Removes the party cards built for the list so the next screen starts empty.
        foreach(Transform child in PartyScrollRectList.content.transform)
        {
            Destroy(child.gameObject);
        }

        CameraAnimManager.Instance.Effects.UnDoBlur();
    }

    private void InitScreenForShow()
    {
    }

    public void SkipScreen()
    {
        var roster = GuildManager.Instance.GetRoster();
        int attemptsToAdd = 0;
        for (int i = 0; i < roster.Count; ++i)
        {
            // Stops once four people have been handed to the formation.
            if (attemptsToAdd >= 4)
            {
                break;
            }

            // Only roster entries with no SpecialId are picked. The counter rises before
            // AddPersonToFormation, so it counts attempts, not confirmed additions.
            if (roster[i].SpecialId.Count == 0)
            {
                attemptsToAdd++;
                SelectPartyScreen.AddPersonToFormation(roster[i]);
            }
        }

        OnEnterDungeonPressed();
    }

    public void SetVisibility(bool show)
    {
        if (show == false)
        {
            SelectPartyScreen.gameObject.SetActive(false);
            StateManager.Instance.ChangeGameState(GameState.PlayerControl);
            // Destroying the object also disables it, so OnDisable's cleanup runs on this path.
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(show);
            MerchantScreen.gameObject.SetActive(false);
            SelectPartyScreen.gameObject.SetActive(true);
            PartyManager.Instance.ClearCurrentParty();
            StateManager.Instance.ChangeGameState(GameState.PreparingForDungeon);
            InitScreenForShow();
        }

    }

    public void OnPartySelectedContinue()
    {
        if (PartyManager.Instance.GetCurrentParty().Count < 1)
        {
            var popup = PopupManager.Instance.SpawnSimpleGenPop("Alert",
                "You need at least 1 person in your party to continue.",
                true);
            popup.AddOkButton();
            popup.Show(true);
            return;
        }

        var q = QuestAndDialogueLoader.Instance;
        // With ForceTo1x1Dungeon the merchant step is skipped and the mission starts at once.
        if (q.ForceTo1x1Dungeon)
        {
            OnEnterDungeonPressed();
        }
        else
        {
            SelectPartyScreen.OnAdvance();
            MerchantScreen.gameObject.SetActive(true);
            SelectPartyScreen.gameObject.SetActive(false);
        }
    }

    public void OnReturnToPartySelect()
    {
        SelectPartyScreen.ReturnToScreen();
        // Going back refunds every provision picked so far, then hides the merchant.
        MerchantScreen.RefundAllItems();
        MerchantScreen.gameObject.SetActive(false);
        SelectPartyScreen.gameObject.SetActive(true);
    }

    public void OnEnterDungeonPressed()
    {
        var party = PartyManager.Instance.GetCurrentParty();

        // With an empty party nothing happens and the screen stays open.
        if (party.Count > 0)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.EnterDungeonClick);
            //Deduct gold for items
            foreach(Item item in MerchantScreen.ProvisionsForMission)
            {
                int cost = item.GetCost(false);
                // The discount is applied as a multiplier: a cost of 100 with a multiplier of 0.9
                // charges 90 gold after rounding.
                cost = Utility.RoundToInt(cost * GuildManager.Instance.Upgrades.GetMerchantProvisionDiscount());
                GuildManager.Instance.ModifyGold(-cost, GuildManager.GoldOriginType.ItemsPurchased);
                PartyManager.Instance.AddItemToInventory(item, false);
            }

            //Add all worn party items to inventory
            for (int i = 0; i < party.Count; ++i)
            {
                foreach (var item in party[i].GetEquippedItems())
                {
                    // Each equipped item goes into the party inventory, except the character's
                    // default weapon.
                    if (party[i].DefaultWeapon != item.uniqueID)
                    {
                        PartyManager.Instance.AddItemToInventory(item, false);
                    }
                }
            }

            // Mission counts, loyalty and scene loading happen only when one of the two static
            // names differs from the empty string; otherwise the screen just closes.
            if (QuestNodeName != "" || EventToLoadName != "")
            {
                foreach(var char_ in party)
                {
                    char_.NumMissions++;
                    int ir = char_.GetTotalInjuryRecoveryTime(InjuryStatus.IS_BEING_TREATED);
                    int ia = char_.GetTotalInjuryRecoveryTime(InjuryStatus.ACTIVE);

                    // Each member counts one more mission. A member who is still fatigued, or has
                    // injury recovery time (treated or active), also loses 5 loyalty.
                    if (char_.FatigueDays > 0 || ir > 0 || ia > 0)
                    {
                        char_.AdjustLoyalty(LoyaltyEvents.Fatigued, -5);
                    }
                }

                if (EventToLoadName != "")
                {
                    GameSceneManager.Instance.LoadDungeon(QuestNodeName, EventToLoadName);
                }
                else
                {
                    GameSceneManager.Instance.LoadRegionalSpecificOutdoorTileset(EventToLoadName);
                }
            }

            SetVisibility(false);
        }
    }

    public void OnClosePressed()
    {
        if (AllowExit)
        {
            SetVisibility(false);
        }
        else
        {
            Debug.LogWarning("For this quest we can't leave this screen until it's done. TODO, add popup here or remove X or something");
        }

    }

}
