/*
 * Fills an enemy hover panel with stats, a rested or fatigue note, and icon rows for resistances,
 * vulnerabilities and immunities. Awake sets the fixed localized headers for the three icon rows.
 * SetData only stores the character, and UpdateData rebuilds the contents from OnEnable, so
 * SetData must be called before the panel is enabled or re-enabled for a new character to show.
 * While no character is set, UpdateData leaves the panel as it is.
 */
using FMODUnity;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using CharacterEnums;

public class EnemyHoverDetailsUi : MonoBehaviour
{
    public TextWithTooltip HealthText;
    public TextWithTooltip AttackText;
    public TextWithTooltip DefenseText;
    public TextWithTooltip EvasionText;
    public TextWithTooltip MovementText;
    public TextWithTooltip SpeedText;

    public TextWithTooltip ResistancesText;
    public TextWithTooltip VulnerabilitiesText;
    public TextWithTooltip ImmunitiesText;

    public TMPro.TextMeshProUGUI RestedBonusText;

    public Transform Resists;
    public Transform Vulnerabilities;
    public Transform Immunities;

    public RectTransform Window;
    public GameObject Div;

    /// <summary>
    /// Null until SetData is called; UpdateData returns without changes while it is null.
    /// </summary>
    private BaseClass Character;

    public void Awake()
    {
        ResistancesText.SetText(ScriptLocalization.tio_tooltipResistances, ScriptLocalization.tio_tooltipResistancesDesc);
        VulnerabilitiesText.SetText(ScriptLocalization.tio_tooltipVulnerabilities, ScriptLocalization.tio_tooltipVulnerabilitiesDesc);
        ImmunitiesText.SetText(ScriptLocalization.tio_tooltipImmunities, ScriptLocalization.tio_tooltipImmunitiesDesc );
    }

    public void OnEnable()
    {
        UpdateData();
    }

    /// <summary>
    /// Stores the character without redrawing; the panel reads it on its next OnEnable.
    /// </summary>
    public void SetData(BaseClass character) {  
        Character = character;
    }

    private void UpdateData() {
        if (Character != null) {
            // Each value is wrapped in rich-text color tags with this hex color, e.g. HP 12 of 20
            // becomes "<color=#68574C>12/20</color>" after the label.
            string highlightHex = "#68574C";
            
            HealthText.SetText(ScriptLocalization.tio_AttributeHealth + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.HP) + "/" + Character.GetMaxSubStat(CharacterSubStats.HP) + "</color>", ScriptLocalization.tio_AttributeHealthDesc);
            // The "0" format rounds to a whole number, so an ATK of 12.6 shows as 13. DEF and EVA
            // use "0.#", which shows 7.5 as 7.5 and 7.0 as 7.
            AttackText.SetText(ScriptLocalization.tio_AttributeAtkPwr + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.ATK).ToString("0") + "</color>", ScriptLocalization.tio_AttributeAtkPwrDesc);
            DefenseText.SetText(ScriptLocalization.tio_AttributeDefense + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.DEF).ToString("0.#") + "%</color>", ScriptLocalization.tio_AttributeDefenseDesc);
            EvasionText.SetText(ScriptLocalization.tio_AttributeEvasion + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.EVA).ToString("0.#") + "%</color>", ScriptLocalization.tio_AttributeEvasionDesc);
            MovementText.SetText(ScriptLocalization.tio_AttributeMovement + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.MOV) + "</color>", ScriptLocalization.tio_AttributeMovementDesc);
            SpeedText.SetText(ScriptLocalization.tio_AttributeSpeed + " <color=" + highlightHex + ">" + Character.GetCurrentSubStat(CharacterSubStats.SPD) + "</color>", ScriptLocalization.tio_AttributeSpeedDesc);

            // The rested check comes first, so a character that is both rested and has fatigue
            // days shows only the rested bonus. If neither applies, the line is hidden.
            if (Character.AreWeRested(false))
            {
                RestedBonusText.gameObject.SetActive(true);
                RestedBonusText.SetText("Rested Bonus\n+25% XP and +5% PWR");
                RestedBonusText.GetComponent<UiElementWithTooltip>().SetTooltip("Well-rest bonus");
            } else if (Character.FatigueDays > 0)
            {
                RestedBonusText.gameObject.SetActive(true);
                RestedBonusText.SetText("Fatigued Debuff\n" + Character.GetFatiguedDebuffText());
                RestedBonusText.GetComponent<UiElementWithTooltip>().SetTooltip("Fatigued characters are a little less ready for combat");
            } else
            {
                RestedBonusText.gameObject.SetActive(false);
            }

            //Remove all existing resists
            foreach (Transform child in Resists.transform)
            {
                // Destroy takes effect at the end of the frame, so destroying children while
                // looping over the transform does not disturb the loop.
                Destroy(child.gameObject);
            }
            foreach (Transform child in Vulnerabilities.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in Immunities.transform)
            {
                Destroy(child.gameObject);
            }

            // A container is shown only when its list has at least one entry.
            Resists.gameObject.SetActive(Character.mResists.Count > 0);
            Vulnerabilities.gameObject.SetActive(Character.mVulnerabilities.Count > 0);
            Immunities.gameObject.SetActive(Character.mImmunities.Count > 0);

            // Counts the visible icon rows (0 to 3); it is used only to decide whether the divider
            // shows.
            int totalheight = 0;

            // Uses activeInHierarchy, so the header is also hidden if any ancestor of the
            // container is inactive, not just the container itself.
            if(Resists.gameObject.activeInHierarchy) 
            {
                totalheight += 1;

                ResistancesText.gameObject.SetActive(true);
            } else
            {
                ResistancesText.gameObject.SetActive(false);
            }

            if (Vulnerabilities.gameObject.activeInHierarchy)
            {
                totalheight += 1;

                VulnerabilitiesText.gameObject.SetActive(true);
            }
            else
            {
                VulnerabilitiesText.gameObject.SetActive(false);
            }

            if (Immunities.gameObject.activeInHierarchy)
            {
                totalheight += 1;

                ImmunitiesText.gameObject.SetActive(true);
            }
            else
            {
                ImmunitiesText.gameObject.SetActive(false);
            }

            // The divider appears when at least one icon row is visible.
            Div.SetActive(totalheight > 0);

            foreach (var resist in Character.mResists)
            {
                var icon = Utility.GetDebuffIconImage(resist);
                // Passing false keeps the icon's local position and scale, so the container's
                // layout decides where it sits.
                icon.transform.SetParent(Resists, false);

                // The tooltip is the resist type's display name from Resist.GetNameFromEnum.
                icon.SetTooltip(Resist.GetNameFromEnum(resist));
            }

            foreach (var resist in Character.mVulnerabilities)
            {
                var icon = Utility.GetDebuffIconImage(resist);
                icon.transform.SetParent(Vulnerabilities, false);

                icon.SetTooltip(Resist.GetNameFromEnum(resist));
            }

            foreach (var resist in Character.mImmunities)
            {
                var icon = Utility.GetDebuffIconImage(resist);
                icon.transform.SetParent(Immunities, false);

                icon.SetTooltip(Resist.GetNameFromEnum(resist));
            }

        }
    }
}
