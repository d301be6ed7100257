/*
 * Fills one row of a character's attribute list: the label, the shown value, and a breakdown
 * tooltip. The tooltip lists the base value, each nonzero injury, age, gear and trait modifier,
 * and the final value, and the label and icon share a second tooltip with the description text.
 * The core-stat overload of SetText reads the Character field, so that field must be assigned
 * first; the sub-stat overload assigns it from its argument. SetBonusAmount shows a pending
 * increase beside the value, and its float overload passes through the string overload so both
 * share one zero test.
 */
using TMPro;
using UnityEngine;

public class AttributeListItem : SimpleListItem
{
    [SerializeField]
    private TextMeshProUGUI Value;
    [SerializeField]
    private TextMeshProUGUI Bonus;
    [SerializeField]
    private UiElementWithTooltip Tooltip;
    [SerializeField]
    private UiElementWithTooltip LabelTooltip;
    [SerializeField]
    private UiElementWithTooltip IconTooltip;
    
    /// <summary>
    /// Source of every stat read in this row; the core-stat SetText needs it set beforehand, while
    /// the sub-stat SetText overwrites it.
    /// </summary>
    public BaseClass Character;

    public void SetText(string text, string value, CharacterEnums.CharacterStats stat)
    {
	    Text.SetText(text);
		Value.SetText(value);
	    var baseValue = Character.GetCoreStat(stat).BaseValue;
	    // The tooltip is built top-down: base value, then only the nonzero modifiers, then the
	    // final value. For base 10, injury -2 and gear 3 it reads Base Value = 10, Injury Modifier
	    // = -2, Gear Modifier = 3, then Final Value = the stat's CalculatedValue, one per line.
	    var tooltip = "Base Value = "+baseValue;
	    var mod = Character.GetCoreStat(stat).InjuryModifierValue;
	    if (mod != 0f)
	    {
		    
		    tooltip+="\nInjury Modifier = "+mod;
	    }
	    mod = Character.GetCoreStat(stat).AgeModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nAge Modifier = "+mod;
	    }
	    mod = Character.GetCoreStat(stat).GearModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nGear Modifier = "+mod;
	    }
	    mod = Character.GetCoreStat(stat).TraitModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nTrait Modifier = "+mod;
	    }
	    tooltip+="\nFinal Value = "+Character.GetCoreStat(stat).CalculatedValue;

	    Tooltip.SetTooltip(tooltip);
	    
	    var attributeDescription = Character.GetAttributeDescriptionText(stat);
	    
	    // Label and icon get the same description text, while the value-side tooltip keeps the
	    // numeric breakdown.
	    LabelTooltip.SetTooltip(attributeDescription);
	    IconTooltip.SetTooltip(attributeDescription);
    }

	public void SetText(string text, string value, CharacterEnums.CharacterSubStats subStat, BaseClass character, bool showArrows = true)
    {
	    Character = character;
	    // A percent sign in the passed display value is carried onto every number in the tooltip,
	    // so the breakdown matches the visible format.
	    var valAdd = value.Contains("%") ? "%" : "";
	    var baseValue = (Character.GetSubStat(subStat) as SubStatObject).GetValueFromCoreStats(false);
	    var calculatedValue = Character.GetSubStat(subStat).CalculatedValue;
	    // Crit damage and accuracy have fixed offsets of 25 and 50 added to both base and
	    // calculated values. The tooltip shows the offset totals, and the up/down arrow comparison
	    // is not changed by them.
	    if (subStat == CharacterEnums.CharacterSubStats.CRIT_DAMAGE)
	    {
		    baseValue = (Character.GetSubStat(subStat) as SubStatObject).GetValueFromCoreStats(false) + 25f;
		    calculatedValue = Character.GetSubStat(subStat).CalculatedValue + 25f;
	    }else if (subStat == CharacterEnums.CharacterSubStats.ACCURACY)
	    {
		    baseValue = (Character.GetSubStat(subStat) as SubStatObject).GetValueFromCoreStats(false) + 50f;
		    calculatedValue = Character.GetSubStat(subStat).CalculatedValue + 50f;
	    }
	    var hasBuff = "";
	    // Rested takes precedence over fatigue for ATK, and each note widens the tooltip so the
	    // longer first line fits; other sub-stats get no note.
	    if (subStat == CharacterEnums.CharacterSubStats.ATK && Character.AreWeRested(false) )
	    {
		    hasBuff += " (Rested +5%)";
		    Tooltip.overrideWidth = 300f;
	    }else if (subStat == CharacterEnums.CharacterSubStats.ATK && Character.FatigueDays > 0)
	    {
		    hasBuff += " (Fatigued -10%)";
		    Tooltip.overrideWidth = 320;
	    }
	    var attributeDescription = Character.GetAttributeDescriptionText(subStat);
	    
	    LabelTooltip.SetTooltip(attributeDescription);
	    IconTooltip.SetTooltip(attributeDescription);

	    var tooltip = "Base Value = "+baseValue.ToString("0.#")+valAdd+hasBuff;
	    var mod = Character.GetSubStat(subStat).InjuryModifierValue;
	    if (mod != 0f)
	    {
		    
		    tooltip+="\nInjury Modifier = "+mod.ToString("0.#")+valAdd;
	    }
	    mod = Character.GetSubStat(subStat).AgeModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nAge Modifier = "+mod.ToString("0.#")+valAdd;
	    }
	    mod = Character.GetSubStat(subStat).GearModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nGear Modifier = "+mod+valAdd;
	    }
	    mod = Character.GetSubStat(subStat).TraitModifierValue;
	    if (mod != 0f)
	    {
		    tooltip+="\nTrait Modifier = "+mod.ToString("0.#")+valAdd;
	    }
	    tooltip+="\nFinal Value = "+calculatedValue.ToString("0.#")+valAdd;
	    
	    Tooltip.SetTooltip(tooltip);

	    var arrow = "";
	    // The arrow marks whether the final value ended above or below the base; equal values, or
	    // showArrows false, leave the value without an icon.
	    if (showArrows)
	    {
		    if (calculatedValue > baseValue)
		    {
			    arrow = Utility.UpIcon;
		    }
		    else if (calculatedValue < baseValue)
		    {
			    arrow = Utility.DownIcon;
		    }
	    }

	    Text.SetText(text);
	    Value.SetText(arrow + value);
    }


    /// <summary>
    /// Sets the amount that this score may go up. Displays a '+'
    /// sign before it.
    /// </summary>
    /// <param name="val">The amount of increase</param>
    public void SetBonusAmount(float val)
    {
	    // A zero float clears the bonus through the string overload. Values that round to zero
	    // under 0.# are cleared there too, e.g. 0.04 formats as 0.
	    if (val == 0f)
	    {
		    SetBonusAmount("");
		    return;
	    }
	    SetBonusAmount(val.ToString("0.#"));
    }

    public void SetBonusAmount(string val)
    {
	    // Zero in plain or percent form, or an empty string, hides the bonus; anything else gets
	    // the up icon in front, e.g. 1.5 shows as the icon followed by 1.5.
	    if (val == "0" || val == "0%" || val == "")
	    {
		    Bonus.SetText("");
		    return;
	    }

	    Bonus.SetText(Utility.UpIcon+val);
    }

}
