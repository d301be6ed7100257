/*
 * Runs the recruiting screen: lists candidates as cards, shows one candidate's details, and builds
 * a contract offer from sliders. The salary, duration and bonus sliders index the RecruitmentLogic
 * arrays. Each change updates its text and calls DetermineOffer, which sets the loyalty range, the
 * reaction line and the offer button from the candidate's level. RecruitToGuild turns the sliders
 * into a contract and loyalty. On the world map hiring closes the screen; in a city the recruit
 * list rebuilds after each hire.
 */
using System.Collections.Generic;
using TMPro;
using TIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RecruitPartyMemberScreen : MonoBehaviour
{
    public TextMeshProUGUI NumPartyMembers;
    public TextMeshProUGUI HeaderTxt;
    public TextMeshProUGUI AvailableCharsTxt;
    public TextMeshProUGUI BioText;
    public TextMeshProUGUI InfoLabelsText;
    public TextMeshProUGUI InfoDetailsText;
    public TextMeshProUGUI StatsLabelsText;
    public TextMeshProUGUI StatsValuesText;
    public TextMeshProUGUI TraitHeaderText;
    public TextMeshProUGUI TraitDetailsText;
    public TextMeshProUGUI ContractHeaderText;
    public TextMeshProUGUI OpinionOfGuildText;
    public TextMeshProUGUI ReactionText;
    public TextMeshProUGUI SalaryLabelText;
    public TextMeshProUGUI SalaryValueText;
    public TextMeshProUGUI DurationLabelText;
    public TextMeshProUGUI DurationValueText;
    public TextMeshProUGUI BonusLabelText;
    public TextMeshProUGUI BonusValueText;
    public TextMeshProUGUI LoyaltyLabelText;
    public TextMeshProUGUI LoyaltyValueText;
    public TextMeshProUGUI ExplanationText;
    public Slider SalarySlider;
    public Slider DurationSlider;
    public Slider BonusSlider;
    public Slider LoyaltySlider;
    public Button DoneButton;
    public Button RecruitButton;

    /// <summary>
    /// Candidate whose details and offer are shown; set by ShowRecruitDetails or by the bypass
    /// path, then read by DetermineOffer and RecruitToGuild.
    /// </summary>
    PlayerBaseClass           CurrentCharacter;

    public void Awake()
    {
        HeaderTxt.SetText("RECRUIT TO GUILD");
        AvailableCharsTxt.SetText("AVAILABLE CHARACTERS");
        DoneButton.GetComponentInChildren<TextMeshProUGUI>().SetText("EXIT");
        RecruitButton.GetComponentInChildren<TextMeshProUGUI>().SetText("OFFER CONTRACT");
        ContractHeaderText.SetText("CONTRACT DETAILS");
        SalaryLabelText.SetText("Yearly Salary");
        DurationLabelText.SetText("Contract Duration");
        BonusLabelText.SetText("Signing Bonus");
        LoyaltyLabelText.SetText("Starting Loyalty");
        // The maximum is the last array index, so each slider position maps to one entry; the
        // handlers cast the value to int before indexing.
        SalarySlider.maxValue = DynamicDataManager.Instance.RecruitmentLogic.Salary.Length - 1;
        DurationSlider.maxValue = DynamicDataManager.Instance.RecruitmentLogic.Duration.Length - 1;
        BonusSlider.maxValue = DynamicDataManager.Instance.RecruitmentLogic.Bonus.Length - 1;
        ClearTexts();
    }

    void ClearTexts()
    {
        TraitHeaderText.SetText("");
        InfoLabelsText.SetText("");
        StatsLabelsText.SetText("");
        BioText.SetText("");
        InfoDetailsText.SetText("");
        StatsValuesText.SetText("");
        TraitDetailsText.SetText("");
        OpinionOfGuildText.SetText("");
        ReactionText.SetText("");
        SalaryValueText.SetText("");
        DurationValueText.SetText("");
        BonusValueText.SetText("");
        ExplanationText.SetText("");
        LoyaltyValueText.SetText("");
        // Resets each slider to position 0, the first entry of its RecruitmentLogic array.
        SalarySlider.value = 0;
        DurationSlider.value = 0;
        BonusSlider.value = 0;
        LoyaltySlider.value = 0;
    }

    public void InitScreenForShow(BaseClass character, bool bypassScreenAndTempRecruit)
    {
        // The bypass hires the given character at once as a temporary recruit, using the current
        // slider positions and building no cards.
        if (bypassScreenAndTempRecruit && character != null)
        {
            CurrentCharacter = character as PlayerBaseClass;
            RecruitToGuild(true);
            return;
        }

        // This local hides the component's own transform; cards are parented to the list content
        // found under this path.
        RectTransform transform = this.transform.Find("PlayerList/Viewport/Content").GetComponent<RectTransform>();

        var whichMap = GameSceneManager.Instance.CurrentWorldState;
        if (whichMap == WorldState.WORLD_MAP)
        {
            // On the world map only the guild's current recruitable NPC is listed, as one card at
            // the origin. Details are not opened here, so CurrentCharacter keeps its earlier
            // value.
            var newRecruit = GuildManager.Instance.RecruitableNpc;

            //Spawn their card
            GameObject memberInfoItem = GameObject.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/GuildMemberInfo.prefab"), Vector3.zero, Quaternion.identity);
            memberInfoItem.GetComponent<GuildMemberInfoTxt>().SetCharacter(newRecruit, false);
            memberInfoItem.transform.SetParent(transform, false);
            memberInfoItem.transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            var city = (GuildManager.Instance.DestinationNode as CityStageObject).Data;

            for (int i = 0; i < city.PotentialRecruits.Count; ++i)
            {
                var newRecruit = city.PotentialRecruits[i];
                newRecruit.InitImages();

                //Spawn their card
                GameObject memberInfoItem = GameObject.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/GuildMemberInfo.prefab"), Vector3.zero, Quaternion.identity);
                memberInfoItem.GetComponent<GuildMemberInfoTxt>().SetCharacter(newRecruit, false);
                memberInfoItem.transform.SetParent(transform, false);
                // Cards stack downward 58 units apart: the third recruit (i = 2) sits at y = -116.
                memberInfoItem.transform.localPosition = new Vector3(0, -58 * i, 0);
            }

            // The first recruit is shown by default; with no recruits the offer button is
            // disabled.
            if (city.PotentialRecruits.Count > 0)
            {
                ShowRecruitDetails(city.PotentialRecruits[0]);
            }
            else
            {
                RecruitButton.interactable = false;
            }
        }

        NumPartyMembers.SetText("");

    }

    public void SalarySliderChanged()
    {
        int val = (int)SalarySlider.value;
        // The value text is the salary entry at the slider's index plus the coin abbreviation.
        string salaryStr = DynamicDataManager.Instance.RecruitmentLogic.Salary[val] + Utility.CoinAbbrev;
        SalaryValueText.SetText(salaryStr);
        DetermineOffer();
    }

    public void DurationSliderChanged()
    {
        int val = (int)DurationSlider.value;
        int numYears = DynamicDataManager.Instance.RecruitmentLogic.Duration[val];
        // Singular wording for exactly one year, plural otherwise.
        if (numYears == 1)
        {
            DurationValueText.SetText("1 year");
        }
        else
        {
            DurationValueText.SetText(numYears + " years");
        }
        DetermineOffer();
    }

    public void BonusSliderChanged()
    {
        int val = (int)BonusSlider.value;
        string bonusStr = DynamicDataManager.Instance.RecruitmentLogic.Bonus[val] + Utility.CoinAbbrev;
        BonusValueText.SetText(bonusStr);
        DetermineOffer();
    }

    public void OnSalarySliderSelected()
    {
        ExplanationText.SetText("Annual salary. Payments made monthly. First month is is prorated.");
    }
    public void OnDurationSliderSelected()
    {
        ExplanationText.SetText("Length of contract. Renegotiate at the end.");
    }
    public void OnBonusSliderSelected()
    {
        ExplanationText.SetText("A way to sweeten the deal for prospective hires.");
    }
    public void OnLoyaltySliderSelected()
    {
        ExplanationText.SetText("How happy they are with the contract.");
    }

    void DetermineOffer()
    {
        if (CurrentCharacter != null)
        {
            // Expected salary grows with the square of the level: level 3 gives 3 * 3 * 10 = 90.
            float avgSalaryPerLevel = CurrentCharacter.CurrentCharacterLevel * CurrentCharacter.CurrentCharacterLevel * 10;
            float offeredSalary = DynamicDataManager.Instance.RecruitmentLogic.Salary[(int)SalarySlider.value];
            float offeredBonus = DynamicDataManager.Instance.RecruitmentLogic.Bonus[(int)BonusSlider.value];
            float offeredContractLength = DynamicDataManager.Instance.RecruitmentLogic.Duration[(int)DurationSlider.value];

            // Example with level 3, a 2 year term, a bonus of 40 and a salary of 100: 90 * 2 * 2 *
            // 0.9 - 40 = 284.
            float forLoyaltyCalculations = avgSalaryPerLevel * offeredContractLength * offeredContractLength * 0.9f - offeredBonus;

            float loyaltyCap = forLoyaltyCalculations * 0.75f;
            float loyaltyTooHigh = forLoyaltyCalculations * 1.25f;

            // The minimum is 75% of that figure, never below 0 (284 gives 213); the maximum is
            // 125% and is not rounded (355).
            LoyaltySlider.minValue = Mathf.Round(Mathf.Max(0, loyaltyCap));
            LoyaltySlider.maxValue = loyaltyTooHigh;
            // The offer value is salary times years plus bonus, 100 * 2 + 40 = 240 in the example.
            // Slider clamps it into the range, so an offer at or below the minimum disables the
            // offer button.
            LoyaltySlider.value = Mathf.Round((offeredSalary * offeredContractLength) + offeredBonus);
            RecruitButton.interactable = LoyaltySlider.value > LoyaltySlider.minValue;

            var bonusProcessed = LoyaltySlider.value - LoyaltySlider.minValue;
            var bonusRange = LoyaltySlider.maxValue - LoyaltySlider.minValue;
            // Where the offer sits in the range, from 0 at the minimum to 1 at the maximum; the
            // example gives (240 - 213) / (355 - 213), about 0.19.
            var sliderPercent = bonusProcessed / bonusRange;

            if (sliderPercent <= 0.01f)
            {
                ReactionText.SetText("Hmmm. I think I'm worth more than that.");
            }
            else if (sliderPercent <= 0.2f)
            {
                ReactionText.SetText("I'd prefer more but we can make it work.");
            }
            else if (sliderPercent <= 0.45f)
            {
                ReactionText.SetText("I'll accept that offer gladly.");
            }
            else if (sliderPercent <= 0.725f)
            {
                ReactionText.SetText("Looks good. Can't wait to join the team.");
            }
            else
            {
                ReactionText.SetText("Wow, that's a generous offer. I'll take it!");
            }
        }

        else
        {
            // With no PlayerBaseClass candidate no offer can be made.
            RecruitButton.interactable = false;
        }
    }

    public void ShowRecruitDetails(BaseClass character)
    {
        TraitHeaderText.SetText("TRAITS");
        InfoLabelsText.SetText( "Name:\n" +
                                "Age:\n" +
                                "Class:\n" +
                                "Level:\n" +
                                "Culture:\n" +
                                "Religion:");
        StatsLabelsText.SetText("STR\n" +
                                "DEX\n" +
                                "CON\n" +
                                "CHA\n" +
                                "WIS\n" +
                                "INT");
        // A character that is not a PlayerBaseClass gives null here, so it gets only the labels,
        // with the detail and reaction texts cleared.
        CurrentCharacter = character as PlayerBaseClass;

        if (CurrentCharacter != null)
        {
            BioText.SetText(CurrentCharacter.CharacterInfo.PlainTextOriginDescription);

            InfoDetailsText.SetText(CurrentCharacter.CharacterInfo.FirstLastName + "\n" +
                                    CurrentCharacter.CharacterInfo.GetAge() + "\n" +
                                    CurrentCharacter.ClassName + "\n" +
                                    CurrentCharacter.CurrentCharacterLevel + "\n" +
                                    "TODO" + "\n" +
                                    "TODO");

            //The stats in the game MaxCore correspond to STR, DEX, CON, INT, WIS, CHA
            //This dictates the UI order here, rather than the data order.
            StatsValuesText.SetText(CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.STR)+"\n" +
                                    CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.DEX)+"\n" +
                                    CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.CON)+"\n" +
                                    CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.CHA)+"\n" +
                                    CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.WIS)+"\n" +
                                    CurrentCharacter.GetMaxCoreStat(CharacterEnums.CharacterStats.INT)+"\n");
            TraitDetailsText.SetText("");
            OpinionOfGuildText.SetText("Opinion of guild : Neutral");
            // Running the three handlers fills the value texts and calls DetermineOffer for the
            // current slider positions.
            SalarySliderChanged();
            DurationSliderChanged();
            BonusSliderChanged();
        }
        else
        {
            ExplanationText.SetText("");
            OpinionOfGuildText.SetText("");
            ReactionText.SetText("");
        }
    }

    public void RecruitToGuild(bool isTemp)
    {
        if (!isTemp)
        {
            // Only a full hire pays the signing bonus, the entry at the bonus slider's index;
            // temporary recruits cost no gold.
            GuildManager.Instance.ModifyGold(-DynamicDataManager.Instance.RecruitmentLogic.Bonus[(int)BonusSlider.value], GuildManager.GoldOriginType.SalaryBonusCosts);
        }
        // Initialises the character, then adds it to the guild with a contract built from the
        // duration and salary entries that starts on the current day.
        CurrentCharacter.Init(false);
        // the sign-on bonus was paid above, so the contract carries none
        GuildManager.Instance.AddNewRecruit(CurrentCharacter, new CharacterContract(DynamicDataManager.Instance.RecruitmentLogic.Duration[(int)DurationSlider.value],
            DynamicDataManager.Instance.RecruitmentLogic.Salary[(int)SalarySlider.value], WorldInfo.Instance.CurrentDaySinceStartOfTime));
        // Starting loyalty is the loyalty slider value times 50: an offer value of 240 gives
        // 12000.
        CurrentCharacter.SetLoyalty(LoyaltyEvents.Recruited, LoyaltySlider.value * 50);

        var whichMap = GameSceneManager.Instance.CurrentWorldState;

        //In the city and town maps, you buy new characters and it leaves you on the screen.
        //In the wild you just get them for free and it has to kick you to the guild map.
        if (whichMap == WorldState.WORLD_MAP)
        {
            // The hire joins the active party and is spawned on the current tile only when fewer
            // than 4 party members are alive; otherwise it is only added to the guild.
            if (PartyManager.Instance.GetCurrentAliveParty(false, true).Count < 4)
            {
                PartyManager.Instance.AddPartyMember(CurrentCharacter);
                CombatEngineTIO.Instance.AddCharacterToTeamStats(CurrentCharacter);
                TioDungeons.Instance.SpawnPartyOnField(TioDungeons.Instance.CurrentTile);
            }

            ExitButton();
        }
        else
        {
            // In a city, every card is cleared and the hire is removed from the city's recruit
            // list. The list is then rebuilt without the bypass, which shows the next recruit's
            // details.
            RectTransform transform = this.transform.Find("PlayerList/Viewport/Content").GetComponent<RectTransform>();
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            var ss = GuildManager.Instance.DestinationNode;
            if (ss is CityStageObject)
            {
                var city = (ss as CityStageObject);
                city.Data.PotentialRecruits.Remove(CurrentCharacter);
            }

            InitScreenForShow(null, false);
        }

        // Refreshes the world UI info after either path.
        WorldInfo.Instance.RefreshUiInfo();
    }

    public void ExitButton()
    {
        Destroy(this.gameObject);
    }

}
