/*
 * Fills one recruit row with name, rank, class, age, level, portrait and hire fee, and routes
 * selection to the InputHandlerBase passed to SetCharacter. When the roster is full it refuses the
 * hire with a popup instead. SetCharacter must run first, since the other methods use the stored
 * screen and character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class RecruitCompactListItem : GridListItem
{
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI ExtraInfo;
    [SerializeField] private TextWithTooltip Cost;
    [SerializeField] private CharacterLevelObject Level;
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private UiElementWithTooltip Details;

    private InputHandlerBase BaseScreen;

    public BaseClass Character { get; private set; }

    public void SetCharacter(BaseClass character, InputHandlerBase screen)
    {
        Details.SetTooltip("View stats and abilities");
        BaseScreen = screen;
        Character = character;

        Name.SetText(character.CharacterInfo.FirstLastName);
        ExtraInfo.SetText(Character.RankLabel + " " + Character.ClassNameDisplay + " - Age " + Character.CharacterInfo.GetAge());
        if (ExtraInfo.TryGetComponent(out UiElementWithTooltip uiDescription))
        {
            uiDescription.SetTooltip(Character.ClassDescription);
        }
        Level.SetLevel(Character.CurrentCharacterLevel);
        Portrait.SetCharacter(character);
        // The fee is the base salary scaled by the guild's salary cost multiplier, then rounded: a
        // salary of 100 at 1.2 gives 120, shown as the price with a per-year tooltip.
        int hireFee = Utility.RoundToInt(CharacterContract.CalculateBaseSalary(Character) * GuildManager.Instance.Upgrades.GetSalaryCosts());
        Cost.SetText(hireFee + Utility.CoinAbbrev, hireFee + Utility.CoinAbbrev + " per year");
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        //This makes sure that the highlight doesn't show when we're just hovering directly over the details button
        if (eventData.pointerEnter.name != "RosterDetailsButton")
        {
            base.OnPointerEnter(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        //This makes sure that the highlight doesn't show when we're just hovering directly over the details button
        if (eventData.pointerEnter.name != "RosterDetailsButton")
        {
            base.OnPointerExit(eventData);
        }
    }

    /// <summary>
    /// Selects the row on the screen through the two-argument SelectItem call, skipping the
    /// capacity check that OnSelect makes.
    /// </summary>
    public void GetAdditionalInfo()
    {
        base.OnSelect();
        BaseScreen.SelectItem(this, null);
    }

    public override void OnSelect()
    {
        base.OnSelect();
        // Hiring is passed on only while the roster count is strictly below capacity; when they
        // are equal the popup is shown instead.
        if (GuildManager.Instance.GetRoster().Count < GuildManager.Instance.Upgrades.GetRosterCapacity())
        {
            BaseScreen.SelectItem(this);
        }
        else
        {
            GenPop popup = PopupManager.Instance.SpawnSimpleGenPop("At Capacity", "You are at the limit of troops your company can sustain currently.", true);
            popup.AddOkButton();
            popup.Show();
        }
    }
}
