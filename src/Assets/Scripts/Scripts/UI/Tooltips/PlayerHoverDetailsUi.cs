/*
 * Fills a player-character hover panel with name and class, main stats with a rested or fatigue
 * note, secondary stats and resist icon rows, then sizes and places it. Start finds the character
 * through the PlayerStatsUI on the mouse-over object's parent when none is set. It then caches the
 * RectTransform and calls SetText, which runs SetNameInfo, SetMainStats, SetSecondaryStats and
 * SetIcons in that order. SetPosition runs last. The virtual steps let subclasses replace single
 * parts.
 */
using FMODUnity;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHoverDetailsUi : ShowHideOnMouseOverObjBase
{
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI ClassText;
    public TextMeshProUGUI HealthText;
    public TextMeshProUGUI SpiritText;
    public TextMeshProUGUI AttackPowerText;
    public TextMeshProUGUI DefenseText;
    public TextMeshProUGUI SpeedText;
    public TextMeshProUGUI BaseAccuracy;
    public TextMeshProUGUI CritChance;
    public TextMeshProUGUI CritDamage;
    public TextMeshProUGUI Evasion;
    public TextMeshProUGUI Movement;
    public TextMeshProUGUI Resistances;
    public TextMeshProUGUI Vulnerabilities;
    public TextMeshProUGUI Immunities;
    public TextMeshProUGUI RestedBonusText;
    public Image Divider;

    protected RectTransform mRectTransform;
    protected BaseClass Character;
    /// <summary>
    /// Downward offset of the first icon-row header from the panel's anchor; each later row is
    /// placed 50 units lower.
    /// </summary>
    protected float DefaultHeight = 285;

    protected virtual void Start()
    {
        // If a subclass has already set Character, the lookup is skipped. Otherwise the mouse-over
        // object's parent must carry a PlayerStatsUI.
        if (Character == null)
        {
            Character = MouseOverObject.transform.parent.GetComponent<PlayerStatsUI>().mCharacter;
        }
        // Must be cached before SetText, because SetIcons and SetRectHeight write its size.
        mRectTransform = GetComponent<RectTransform>();

        SetText();
        SetPosition();
    }

    protected virtual void SetNameInfo()
    {
        string name = Character.CharacterInfo.FirstLastName;
        NameText.SetText(name);

        //merc name with class
        ClassText.color = Resist.GetResistColor(Character.MainDamageType);
        
        ClassText.SetText(Character.ClassNameDisplay);
    }

    protected void SetMainStats()
    {
        // HP and Spirit show current over max, e.g. "12/20", colored with the global secondary
        // color.
        HealthText.SetText(ScriptLocalization.tio_AttributeHealth + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) + "/" + Character.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP), Globals.GlobalStyles.SecondaryColor));
        SpiritText.SetText(ScriptLocalization.tio_AttributeSpirit + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPIRIT) + "/" + Character.GetMaxSubStat(CharacterEnums.CharacterSubStats.SPIRIT), Globals.GlobalStyles.SecondaryColor));
        AttackPowerText.SetText(ScriptLocalization.tio_AttributeAtkPwr + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK).ToString("0"), Globals.GlobalStyles.SecondaryColor));
        DefenseText.SetText(ScriptLocalization.tio_AttributeDefense + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF).ToString("0.#") + "%", Globals.GlobalStyles.SecondaryColor));

        // Rested wins over fatigue; if neither applies, the note is hidden. The fatigue tooltip
        // repeats the debuff text.
        if (Character.AreWeRested(false))
        {
            RestedBonusText.gameObject.SetActive(true);
            RestedBonusText.SetText("Rested Bonus\n+25% XP and +5% Power");
            RestedBonusText.GetComponent<UiElementWithTooltip>().SetTooltip("+25% XP and +5% Power");
        } else if (Character.FatigueDays > 0)
        {
            RestedBonusText.gameObject.SetActive(true);
            RestedBonusText.SetText("Fatigued Debuff\n" + Character.GetFatiguedDebuffText());
            RestedBonusText.GetComponent<UiElementWithTooltip>().SetTooltip(Character.GetFatiguedDebuffText());
        } else
        {
            RestedBonusText.gameObject.SetActive(false);
        }
    }
    protected void SetSecondaryStats()
    {
        SpeedText.SetText(ScriptLocalization.tio_AttributeSpeed + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD).ToString("0.#"), Globals.GlobalStyles.SecondaryColor));
        BaseAccuracy.SetText(ScriptLocalization.tio_AttributeAccuracy + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY).ToString("0.#") + "%", Globals.GlobalStyles.SecondaryColor));
        // Crit chance, crit damage and evasion come from dedicated character methods rather than
        // sub stats.
        CritChance.SetText(ScriptLocalization.tio_AttributeCritChance + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.ChanceToCrit().ToString("0.#") + "%", Globals.GlobalStyles.SecondaryColor));
        CritDamage.SetText(ScriptLocalization.tio_AttributeCritDmg + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetBonusCritDamage().ToString("0.#") + "%", Globals.GlobalStyles.SecondaryColor));
        Evasion.SetText(ScriptLocalization.tio_AttributeEvasion + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.GetBlockOrDodgeValue().ToString("0.#") + "%", Globals.GlobalStyles.SecondaryColor));
        // Shows base movement and, in brackets, base plus SPRINT. For example, 4 points with
        // sprint 2 shows "4(6)".
        Movement.SetText(ScriptLocalization.tio_AttributeMovement + " " + Globals.GlobalStyles.ColoredTextWithTags(Character.MovementPoints + "(" + (Character.MovementPoints + Character.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPRINT)) +")", Globals.GlobalStyles.SecondaryColor));
    }
    protected virtual void SetText()
    {
        SetNameInfo();
        SetMainStats();
        SetSecondaryStats();
        SetIcons();
    }

    protected virtual void SetIcons()
    {
        List<ResistType> resists = new List<ResistType>();
        List<ResistType> vulnerabilities = new List<ResistType>();
        List<ResistType> immunities = new List<ResistType>();

        //Set active if any of the 3 lists has items
        if (resists.Count == 0 && vulnerabilities.Count == 0 && immunities.Count == 0)
        {
            Divider.gameObject.SetActive(false);
        } else
        {
            Divider.gameObject.SetActive(true);
        }

        // Tracks the downward offset of the next row header, so positions use -startHeight.
        float startHeight = DefaultHeight;
        int iconRows = 0;

        if (resists.Count > 0)
        {
            iconRows++;
            Resistances.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, -startHeight);
            for(int i = 0; i < resists.Count; i++)
            {
                // Icons are centered on x = 0 with 35 units between them. For 3 icons, i = 0, 1, 2
                // gives x = -35, 0 and 35, each placed 34 units below the header.
                AddIcon(resists[i], new Vector2((35 * i) - ((resists.Count - 1) * 35 * 0.5f), -startHeight - 34));
            }

            // The next row's header moves 50 units down.
            startHeight += 50;

            // The base SetRectHeight later replaces the height with a fixed value for 0 to 3 rows,
            // so this growth is kept only by an override that works from the current height.
            mRectTransform.sizeDelta += new Vector2(0, 66);
        }
        else
        {
            // An empty category clears its header text and does not advance startHeight, so the
            // next row moves up into its place.
            Resistances.SetText("");
        }

        if (vulnerabilities.Count > 0)
        {
            iconRows++;
            Vulnerabilities.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, -startHeight);
            for (int i = 0; i < vulnerabilities.Count; i++)
            {
                AddIcon(vulnerabilities[i], new Vector2((35 * i) - ((vulnerabilities.Count - 1) * 35 * 0.5f), -startHeight - 34));
            }

            mRectTransform.sizeDelta += new Vector2(0, 56);

            startHeight += 50;
        }
        else
        {
            Vulnerabilities.SetText("");
        }

        // Immunities are the last row, so startHeight is not advanced after them.
        if (immunities.Count > 0)
        {
            iconRows++;
            Immunities.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, -startHeight);
            for (int i = 0; i < immunities.Count; i++)
            {
                AddIcon(immunities[i], new Vector2((35 * i) - ((immunities.Count - 1) * 35 * 0.5f), -startHeight - 34));
            }

            mRectTransform.sizeDelta += new Vector2(0, 56);
        }
        else
        {
            Immunities.SetText("");
        }

        SetRectHeight(iconRows);
    }

    /// <summary>
    /// Sets a fixed height for each row count: 268, 338, 388 or 438. The first row adds 70 and each
    /// further row adds 50. Any other count leaves the size unchanged.
    /// </summary>
    protected virtual void SetRectHeight(int numIconRows)
    {
        switch (numIconRows)
        {
            case 0:
                mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, 268);
                break;
            case 1:
                mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, 338);
                break;
            case 2:
                mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, 388);
                break;
            case 3:
                mRectTransform.sizeDelta = new Vector2(mRectTransform.sizeDelta.x, 438);
                break;
        }
    }

    private void AddIcon(ResistType resistType, Vector2 pos)
    {
        Debug.LogError("AddIcon failed");
    }

    private void SetPosition()
    {
        // Placed once at a fixed offset from its anchors; unlike ResistHoverUi, it does not follow
        // the cursor.
        mRectTransform.anchoredPosition = new Vector2(-150, -40);
    }
}
