/*
 * Fills one party member's card on the expedition summary. SetCharacter first gathers that
 * character's entries from PartyManager.BrokenItems into a tooltip, hiding the icon when there are
 * none. It then shows the name, XP, loyalty, recovery time, combat stats and injury icons. A dead
 * character gets a DECEASED tag, no XP delta, no loyalty delta and no recovery time, and the
 * injury icons are hidden. The stats string wraps each figure in link tags, and the tooltip text
 * for each figure is added to OverrideLinkedText in the same order.
 */
using UnityEngine;

using TMPro;
using System.Collections.Generic;

public class ExpeditionSummaryRosterCard : GridListItem
{
    public BaseClass Character {get;private set;}
    [SerializeField] private GameObject FrameHighlight;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI ExtraInfo;
    [SerializeField] private TextMeshProUGUI FatigueLength;
    [SerializeField] private TextMeshProUGUI LoyaltyChange;
    [SerializeField] private TioMeter XpMeter;
    [SerializeField] private TioPortraits Portrait;
    [SerializeField] private TextMeshProUGUI StatsText;
    [SerializeField] private LinkText StatusTextLink;
    [SerializeField] protected InjuryIconUI HeadInjury;
    [SerializeField] protected InjuryIconUI TorsoInjury;
    [SerializeField] protected InjuryIconUI LegInjury;
    [SerializeField] protected InjuryIconUI ArmInjury;
    [SerializeField] protected UiElementWithTooltip BrokenGear;
    InputHandlerBase BaseScreen;
    public override void SetHighlight (bool visible, bool updateFocusPos)
    {
        base.SetHighlight(visible, updateFocusPos);

    }
    public void SetCharacter (BaseClass character, InputHandlerBase screen)
    {
        string brokenGearText = "";
        // Scans the whole shared list. The newline is added whenever any entry follows in that
        // list, even one belonging to another character.
        for(int i =0;i<PartyManager.Instance.BrokenItems.Count;i++)
        {
            if(PartyManager.Instance.BrokenItems[i].BC == character)
            {
                var gear = PartyManager.Instance.BrokenItems[i].Gear;
                
                brokenGearText += gear.DisplayName + " broke";
                if(i+1 < PartyManager.Instance.BrokenItems.Count)
                {
                    brokenGearText += "\n";
                }
            }
        }
        // An empty result hides the broken-gear icon instead of setting a tooltip.
        if(brokenGearText != "")
        {
            BrokenGear.SetTooltip(brokenGearText);
        }
        else
        {
            BrokenGear.gameObject.SetActive(false);
        }
        if (character.IsAlive)
        {
            BaseScreen = screen;
            Character = character;
            Name.SetText(character.CharacterInfo.FirstLastName);
            Name.UpdateVertexData();
            // The XP delta covers this dungeon: 340 XP with a starting 300 shows +40.
            ExtraInfo.SetText(Utility.PositiveOrNegativeArrowsWithText(Character.XP - Character.LastDungeonStats.StartingXP)+" XP");
            XpMeter.SetFillPercent(Character.CurrentCharacterLevel.ToString(),Character.GetXpToLevelPercent());
            Portrait.SetCharacter(character);
            FatigueLength.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_RecoveryTime",Character.FatigueDays.ToString(),true,0,true,false,null,null));
            // Shows current loyalty with the change since the dungeon's starting guild loyalty.
            LoyaltyChange.SetText(Character.Loyalty + " " + Utility.LoyaltyIcon + " " + Utility.PositiveOrNegativeArrowsWithText(Character.Loyalty - Character.LastDungeonStats.StartingGuildLoyalty));

            // A fresh list on each call keeps the four tooltips aligned one-to-one with the four
            // linked segments built below.
            StatusTextLink.OverrideLinkedText = new List<string>();
            string stats = "";
            // Kills are counted as the number of characters in CharactersKilled.
            stats += Utility.AddLinkTextTagsToText("<sprite name=\"heroKills\">" + character.LastDungeonStats.CharactersKilled.Count);
            StatusTextLink.OverrideLinkedText.Add("Number of killing blows");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgDone\">" + Character.LastDungeonStats.DamageDealt);
            StatusTextLink.OverrideLinkedText.Add("Total damage dealt");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgTaken\">" + Character.LastDungeonStats.DamageTaken);
            StatusTextLink.OverrideLinkedText.Add("Total damage taken");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgHealed\">" + Character.LastDungeonStats.AmountHealed);
            StatusTextLink.OverrideLinkedText.Add("Total healing dispensed to allies");
            StatusTextLink.SetTooltipWidth(300);
            StatsText.SetText(stats);
            HeadInjury.UpdateInjuries(character,InjuryLocationCategory.head);
            TorsoInjury.UpdateInjuries(character,InjuryLocationCategory.torso);
            ArmInjury.UpdateInjuries(character,InjuryLocationCategory.arm);
            LegInjury.UpdateInjuries(character,InjuryLocationCategory.leg);
        }
        else
            //dead
        {
            BaseScreen = screen;
            Character = character;
            Name.SetText(character.CharacterInfo.FirstLastName + " <color=red>DECEASED</color>");
            Name.UpdateVertexData();
            ExtraInfo.SetText("");
            XpMeter.SetFillPercent(Character.CurrentCharacterLevel.ToString(),Character.GetXpToLevelPercent());
            Portrait.SetCharacter(character);
            HeadInjury.gameObject.SetActive(false);
            TorsoInjury.gameObject.SetActive(false);
            ArmInjury.gameObject.SetActive(false);
            LegInjury.gameObject.SetActive(false);
            FatigueLength.SetText("");
            LoyaltyChange.SetText(Character.Loyalty + " " + Utility.LoyaltyIcon);

            StatusTextLink.OverrideLinkedText = new List<string>();
            string stats = "";
            stats += Utility.AddLinkTextTagsToText("<sprite name=\"heroKills\">" + character.LastDungeonStats.CharactersKilled.Count);
            StatusTextLink.OverrideLinkedText.Add("Number of killing blows");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgDone\">" + Character.LastDungeonStats.DamageDealt);
            StatusTextLink.OverrideLinkedText.Add("Total damage dealt");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgTaken\">" + Character.LastDungeonStats.DamageTaken);
            StatusTextLink.OverrideLinkedText.Add("Total damage taken");
            stats += Utility.AddLinkTextTagsToText("  <sprite name=\"heroDmgHealed\">" + Character.LastDungeonStats.AmountHealed);
            StatusTextLink.OverrideLinkedText.Add("Total healing dispensed to allies");
            StatusTextLink.SetTooltipWidth(300);
            StatsText.SetText(stats);
        }
    }
}
