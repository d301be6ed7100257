/*
 * Adds two lines to the roster card: the character's personality traits, and the relationship of
 * CharacterFriend toward that character, coloured by status.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildMemberAffinityCard : GuildMemberRosterCard
{
  [SerializeField]
  private TextMeshProUGUI PersonalityTraitText;
  [SerializeField]
  private TextMeshProUGUI RelationshipText;
  /// <summary>
  /// Must be set before SetCharacter is called, because SetCharacter reads this character's
  /// relationship with the shown character.
  /// </summary>
  public BaseClass CharacterFriend;

  public override void SetCharacter(BaseClass character, InputHandlerBase screen)
  {
    base.SetCharacter(character, screen);
    string text = "Personality " + Utility.TraitsIcon + " ";
    List<CharacterTrait> personalityTraits = character.GetPersonalityTraits();
    int num = 0;
    // Keeps only traits listed as personality traits, joined with commas, for example "Personality
    // <icon> Brave, Greedy".
    foreach (CharacterTraitObject trait in character.GetTraits())
    {
      if (personalityTraits.Contains(trait.TraitEnum))
      {
        if (num > 0)
          text += ", ";
        text += trait.DisplayName;
        ++num;
      }
    }
    this.PersonalityTraitText.SetText(text);
    string str1 = "";
    string str2 = "</color>";
    PlayerRelationship relationShip = this.CharacterFriend.GetRelationShip(character.UNIQUE_ID);
    // Statuses not listed get no opening colour tag, but the closing tag is still added.
    switch (relationShip.Status)
    {
      case RelationshipStatus.ENEMIES:
        str1 = "<color=red>";
        break;
      case RelationshipStatus.NEUTRAL:
        str1 = "<color=yellow>";
        break;
      case RelationshipStatus.FRIENDS:
        str1 = "<color=green>";
        break;
      case RelationshipStatus.GREAT_FRIENDS:
        str1 = "<color=#0fffff>";
        break;
    }
    this.RelationshipText.SetText(str1 + relationShip.StatusText + " (" + (object) relationShip.Affection + ")" + Utility.LoyaltyIcon + str2);
  }
}
