/*
 * A roster card that renders one character's full summary: name, class line, XP meter, portrait,
 * availability, injuries and either contract cut or salary together with loyalty. SetCharacter
 * does all of the rendering in one pass and records the owning screen, which OnSelect then
 * notifies. While enabled, the card listens for level-up completion and hides its level-up icon
 * when its own character finishes. If the owning screen is a BaseGuildManagementScreen in minimal
 * mode, the cost tooltips are not set.
 */
using I2.Loc;
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;

public class GuildMemberRosterCard : GridListItem
{
    public BaseClass Character { get; private set; }
    [SerializeField] private GameObject FrameHighlight;

    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] protected TextMeshProUGUI ExtraInfo;
    [SerializeField] private TextMeshProUGUI Available;
    [SerializeField] private TextMeshProUGUI Injuries;
    [SerializeField] private LinkText InjuriesLinkText;
    [SerializeField] private TextMeshProUGUI CostAndLoyalty;
    [SerializeField] private TextMeshProUGUI ClassIcon;
    [SerializeField] private TioMeter XpMeter;
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private UnityEngine.UI.Button EditButton;
    [SerializeField] private PlayerStatsUiLevelUpIcon LevelUpIcon;
    private InputHandlerBase BaseScreen;

    public override void SetHighlight(bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);

        if (FrameHighlight != null)
        {
            FrameHighlight.SetActive(visible);
            FrameHighlight.SetActive(visible);
        }
    }

    public void OnEditButton()
    {
        GuildManager.Instance.ShowCharacterCustomizer(Character);
    }

    /// <summary>
    /// The subscription here is paired with the unsubscription in OnDisable, so only enabled cards
    /// receive level-up events.
    /// </summary>
    private void OnEnable()
    {
        EventManager.Instance.OnCharacterFinishedLevelingUp += Instance_OnCharacterFinishedLevelingUp;
    }

    /// <summary>
    /// The global event fires for any character, so the reference check limits the icon change to
    /// this card's character.
    /// </summary>
    private void Instance_OnCharacterFinishedLevelingUp(BaseClass character)
    {
        if(character == Character)
        {
            LevelUpIcon?.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        EventManager.Instance.OnCharacterFinishedLevelingUp -= Instance_OnCharacterFinishedLevelingUp;
    }

    public void SetEditButtonVisibility(bool vis)
    {
        EditButton.gameObject.SetActive(vis);
    }

    /// <summary>
    /// Screens that are not BaseGuildManagementScreen never use minimal mode.
    /// </summary>
    public virtual void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        bool minimalMode = false;

        if(screen is BaseGuildManagementScreen)
        {
            minimalMode = (screen as BaseGuildManagementScreen).MinimalMode;
        }


        if (LevelUpIcon != null)
        {
            // The level-up icon shows only for living characters with points to spend, and it is
            // told which character it belongs to.
            if (character.IsAlive && character.HasLevelUpPointsToSpend)
            {
                LevelUpIcon.gameObject.SetActive(true);
                LevelUpIcon.Character = character;
            }
            else
            {
                LevelUpIcon.gameObject.SetActive(false);
            }
        }
        

        BaseScreen = screen;
        Character = character;
        Name.SetText(character.CharacterInfo.FirstLastName);
        Name.UpdateVertexData();

        if(EditButton!=null)
        {
            // Places the edit button just after the rendered name: x = name x + preferredWidth +
            // 10, y = -5. A name at x 20 that is 150 wide puts the button at x 180. In the dungeon
            // world state the button is hidden.
            EditButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(Name.GetComponent<RectTransform>().anchoredPosition.x + Name.preferredWidth + 10f, -5f);
            if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
            {
                EditButton.gameObject.SetActive(false);
            }
        }

        ExtraInfo.SetText( Character.ClassNameDisplay + " " + Character.RankLabel +" - Age " + Character.CharacterInfo.GetAge());
        // A tooltip with the class description is attached only when the ExtraInfo object carries
        // a UiElementWithTooltip.
        if (ExtraInfo.TryGetComponent<UiElementWithTooltip>(out UiElementWithTooltip tip))
        {
            tip.SetTooltip(Character.ClassDescription);
        }
        ClassIcon.SetText(Character.ClassIcon);
        XpMeter.SetFillPercent(Character.CurrentCharacterLevel.ToString() , Character.GetXpToLevelPercent());
        Portrait.SetCharacter(character);

        if (Available != null)
        {
            // The availability text starts with the calendar icon, and each branch below appends
            // its state.
            string appendToText = Utility.CalendarIcon;

            // Counts only the recovery time of injuries that are being treated. An untreated
            // injury that needs treatment therefore leaves this at 0 and triggers CRITICAL.
            int recoveryTime = character.GetTotalInjuryRecoveryTime(InjuryStatus.IS_BEING_TREATED);

            if(Character.HasInjuryThatRequiresTreatment() && recoveryTime <= 0)
            {
                appendToText += "<color=red>CRITICAL</color> ";
                Available.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Requires immediate treatment at an infirmary in town");
            }
            else if (recoveryTime <= 0 && character.FatigueDays <= 0)
            {
                if (character.AreWeRested())
                {
                    appendToText += LocalizationManager.GetTranslation("tio_RestedState");
                    Available.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Ready for Duty. Well-Rested buff +25% XP and +5% Power");
                }
                else
                {
                    appendToText += "Available ";
                    if( Character.GetInjuries().Count > 0)
                    {
                        Available.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Needs to heal from " + Character.CharacterInfo.pronounPossessive + " injuries at an infirmary");
                    }
                    else
                    {
                        Available.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip("Ready for duty. " + LocalizationManager.GetTranslation("tio_DaysX", Character.DaysUntilRested.ToString()) + " until " + Character.CharacterInfo.pronounSingular + " is Well-Rested");
                    }
                }
            }
            else
            {
                // Reached when recovery time or fatigue is positive. Recovery wins, so 3 treatment
                // days and 2 fatigue days read "Infirmary 3 days" in red. Fatigue alone reads as
                // fatigued days in yellow with a debuff tooltip.
                if (recoveryTime > 0)
                {
                    appendToText += "Infirmary " + Globals.GlobalStyles.ColoredTextWithTags(recoveryTime + " days", Color.red);
                }
                else if (Character.FatigueDays > 0)
                {
                    appendToText += "Fatigued " + Globals.GlobalStyles.ColoredTextWithTags(LocalizationManager.GetTranslation("tio_DaysX", Character.FatigueDays.ToString()), Color.yellow);
                    Available.gameObject.AddComponent<UiElementWithTooltip>().SetTooltip(Character.GetFatiguedDebuffText());
                }
            }

            // Resetting the Injuries text and the Available position on every call clears layout
            // left over from a previous character.
            int categoryCount = Character.GetInjuryCategories().Count;
            Injuries?.SetText("");
            Available.rectTransform.anchoredPosition = new Vector2(116, -100);

            if (categoryCount > 0)
            {
                
                // One or two injury categories put their icons inline in the Available text. Three
                // or more put them on the separate Injuries line, sized 180x25, and lift Available
                // to y -86.5 to make room.
                if (categoryCount <= 2)
                {
                    appendToText += Character.GetInjuryIconString(Available.GetComponent<LinkText>());
                }
                else if(Injuries!=null)
                {
                    Injuries.SetText(Character.GetInjuryIconString(InjuriesLinkText));
                    Injuries.rectTransform.sizeDelta = new Vector2(180, 25);
                   Available.rectTransform.anchoredPosition = new Vector2(116, -86.5f);
                }
            }

            Available.SetText(appendToText);

        }
        if (CostAndLoyalty != null)
        {
            // Contract details appear only for characters on the current roster. Anyone else gets
            // an empty cost line.
            bool isHired = GuildManager.Instance.GetRoster().Contains(Character);
            if (isHired)
            {
                OwnershipContract contract = GuildManager.Instance.OwnershipContracts.Find(c => c.Character == Character);

                if (contract != null) //is an OC
                {
                    // The cut is a fraction shown as a percentage. A CutOfProfits of 0.25 gives
                    // "25% " followed by the coin abbreviation, the loyalty value and the loyalty
                    // icon.
                    CostAndLoyalty.SetText((contract.CutOfProfits) * 100 +"% " + Utility.CoinAbbrev+ "  " + Character.Loyalty + " "+ Utility.LoyaltyIcon);

                    if (!minimalMode)
                        CostAndLoyalty.GetComponent<UiElementWithTooltip>().SetTooltip("Cut of profits and loyalty for " + character.CharacterInfo.FirstLastName + ".\nJoined " + LocalizationManager.GetTranslation("tio_DaysX", (WorldInfo.Instance.CurrentDaySinceStartOfTime - Character.Contract.HireDate).ToString()).ToLowerInvariant() + " ago.");
                }
                else
                {
                    // Characters without an ownership contract show their yearly salary instead of
                    // a profit cut.
                    CostAndLoyalty.SetText(Character.Contract.YearlySalaryDisplay + "  " + Character.Loyalty + " " + Utility.LoyaltyIcon);

                    if (!minimalMode)
                    CostAndLoyalty.GetComponent<UiElementWithTooltip>().SetTooltip("Yearly salary and loyalty for " + character.CharacterInfo.FirstLastName + ".\nJoined " + LocalizationManager.GetTranslation("tio_DaysX", (WorldInfo.Instance.CurrentDaySinceStartOfTime - Character.Contract.HireDate).ToString()).ToLowerInvariant() + " ago.");
                }
            }
            else
            {
                CostAndLoyalty.SetText("");
            }
        }
    }

    /// <summary>
    /// Unlike the party-select card, this forwards selection without checking whether the owning
    /// screen is active.
    /// </summary>
    public override void OnSelect()
    {
            base.OnSelect();
            BaseScreen.SelectItem(this);
    }
}
