/*
 * Shows a character's stats panel on the camping screen. SetCharacter fills each ability slot with
 * the icon and charge pips of the character's combat-active skills, then runs the base setup and
 * refreshes health, spirit, bleed-out pips and the effects text. OnWatchSelected passes the choice
 * to the CampingScreen, which tracks two lookouts, and shows the watch marker when this character
 * is one of them. The effects text shows one icon on watch and two otherwise. The hover overrides
 * are empty, so these panels have no hover behaviour.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsCampingUI : PlayerStatsUI
{
    [SerializeField]
    Image[] Abilities;

    [SerializeField]
    Transform[] NumChargesRemaining;

    [SerializeField]
    Image OnWatchSelectedImage;

    [SerializeField]
    CampingScreen Screen;

    [SerializeField]
    UiElementWithTooltip LookoutTooltip;

    [SerializeField]
    TextMeshProUGUI EffectesReceived;

    public override void Awake()
    {
        base.Awake();
        // The watch marker starts hidden until this character is chosen as a lookout.
        OnWatchSelectedImage.enabled = false;
        LookoutTooltip.SetTooltip(LocalizationManager.GetTranslation("tio_CampingLookoutBtnTooltip"));
    }

    public void OnWatchSelected()
    {
        Screen.OnWatchSelected(mCharacter);
        // Reads back the screen's choice instead of toggling locally, so the marker matches
        // whichever two lookouts the screen holds.
        OnWatchSelectedImage.enabled = Screen.Lookout0 == mCharacter || Screen.Lookout1 == mCharacter;
        UpdateEffectsReceived(OnWatchSelectedImage.enabled);
    }

    public override void SetCharacter(BaseClass character)
    {
        // The character is expected to be a PlayerBaseClass.
        PlayerBaseClass pc = character as PlayerBaseClass;

        int counter = 0;
        var skills = pc.GetCombatActiveSkills(true);
        foreach (Image faceTokenImages in Abilities)
        {
            // Slots map to skills by index, so the skill list needs at least as many entries as
            // Abilities, and NumChargesRemaining runs in parallel.
            PlayerSkill skill = skills[counter] as PlayerSkill;
            DynamicArt art;
            // Without matching art the slot keeps whatever sprite it already had.
            if (DynamicDataManager.Instance.AbilityArt.TryGetValue(skill.ResourceSkillIcon, out art))
                faceTokenImages.overrideSprite = art.Art;

            Transform numChargesHolder = NumChargesRemaining[counter];
            // A locked skill hides its whole pip row.
            if (skill.IsUnlocked)
            {
                numChargesHolder.gameObject.SetActive(true);
                for (int i = 0; i<numChargesHolder.childCount;i++)
                {
                    // Each child is one pip. Pips past MaxUses are hidden, and child 1 of a pip is
                    // shown once that use is spent. For example, MaxUses 3 and 1 use left with
                    // four pips shows pip 0 full, pips 1 and 2 spent, and pip 3 hidden.
                    if (i < skill.UpgradeData.MaxUses)
                    {
                        numChargesHolder.GetChild(i).gameObject.SetActive(true);
                        if (i<skill.UpgradeData.CurrentUsesRemaining)
                            numChargesHolder.GetChild(i).GetChild(1).gameObject.SetActive(false);
                        else
                            numChargesHolder.GetChild(i).GetChild(1).gameObject.SetActive(true);

                    }
                    else
                    {
                        numChargesHolder.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                numChargesHolder.gameObject.SetActive(false);
            }

            counter++;
        }
        // The stat refreshes after this call read mCharacter rather than the parameter.
        base.SetCharacter(character);
        SetHealthPercent(character.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP));
        SetSpiritPercent(character.GetCurStatPercent(CharacterEnums.CharacterSubStats.SPIRIT));
        UpdateBleedOutPips();
        UpdateEffectsReceived(false);
    }

    private void UpdateEffectsReceived(bool isOnWatch)
    {
        // Missing bleed-out pips move the text 26 units further than full pips do: 138 instead of
        // 112 when top-left aligned, and -36 instead of -10 otherwise.
        if ((mCharacter.CurrentBleedOutPips < mCharacter.TotalBleedOutPips))
        {
            if (EffectesReceived.alignment == TextAlignmentOptions.TopLeft)
            {
                EffectesReceived.rectTransform.anchoredPosition = new Vector2(138, -36);
            }
            else
            {
                EffectesReceived.rectTransform.anchoredPosition = new Vector2(-36, -36);
            }
        }
        else
        {
            if (EffectesReceived.alignment == TextAlignmentOptions.TopLeft)
            {
                EffectesReceived.rectTransform.anchoredPosition = new Vector2(112, -36);
            }
            else
            {

                EffectesReceived.rectTransform.anchoredPosition = new Vector2(-10, -36);
            }
        }

        if (isOnWatch)
        {
            // A lookout shows only the primary icon, while everyone else shows both.
            EffectesReceived.SetText("<sprite name=PrimaryIcon>");
        } else
        {

            EffectesReceived.SetText("<sprite name=PrimaryIcon>\n<sprite name=SecondaryIcon>");
        }
    }

    /// <summary>
    /// Empty overrides, so hovering and leaving a camping panel do nothing.
    /// </summary>
    public override void OnOver(bool delayHide = true)
    {
    }

    public override void OnOff(bool delayHide = true)
    {
    }
}
