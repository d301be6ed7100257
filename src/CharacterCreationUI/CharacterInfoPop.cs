/*
 * Shows a popup listing the guild roster, where hovering over a name shows that character's
 * portrait and name. Init must be called after creation. Styling picks the panel:
 * SelectTraitCategory shows the teach panel, while RemoveTrait lists the character's personality
 * traits to hover over. The select and remove buttons send the category or the hovered trait, cast
 * to int, through EventManager's character-info confirmation, and then destroy the popup.
 */
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterInfoPop :MonoBehaviour
{
    public Image Portrait;
    public TextMeshProUGUI CharacterName;
    public TextMeshProUGUI TraitHeader;
    public TextMeshProUGUI RosterHeader;
    public TextMeshProUGUI CurrentTraits;
    public TextMeshProUGUI CategoryHeader;
    public TextMeshProUGUI TraitsInCategory;
    public TextMeshProUGUI TraitSelectedName;
    public TextMeshProUGUI TraitSelectedDescription;
    public RectTransform RosterListContent;
    public RectTransform TraitListContent;
    public Transform TeachTraitsTransform;
    public Transform RemoveTraitsTransform;
    public GameObject CharacterListNamePrefab;

    private BaseClass CurrentCharacter;
    /// <summary>
    /// Set only in Init, to Development, and sent by OnSelectButton.
    /// </summary>
    private CharacterTraitCategory CurrentCategory;
    /// <summary>
    /// The trait most recently hovered in the RemoveTrait list, used by OnRemoveTraitButton.
    /// </summary>
    private CharacterTrait CurrentTrait;

    public CharacterInfoPopStyle Styling;

    public void OnSelectButton()
    {
        EventManager.Instance.TriggerCharacterInfoConfirmation(CurrentCharacter, (int)CurrentCategory);
        Destroy(gameObject);
    }
    public void OnRemoveTraitButton()
    {
        // A trait the character no longer has leaves the popup open and sends no confirmation.
        if (!CurrentCharacter.GetPersonalityTraits().Contains(CurrentTrait))
            return;
        EventManager.Instance.TriggerCharacterInfoConfirmation(CurrentCharacter, (int)CurrentTrait);
        Destroy(gameObject);
    }
    public void OnExit()
    {
        Destroy(gameObject);
    }
    public void OnPrevButton()
    {

    }
    public void OnNextButton()
    {

    }

    public void Init()
    {
        CurrentCategory = CharacterTraitCategory.Development;
        var charaList = GuildManager.Instance.GetRoster();
        foreach (var item in charaList)
        {
            // The row prefab must carry both a TextMeshProUGUI and an EventTrigger, since both are
            // fetched without null checks.
            GameObject o = Instantiate(CharacterListNamePrefab, RosterListContent);
            var comp = o.GetComponent<TextMeshProUGUI>();
            comp.SetText(item.CharacterInfo.FirstLastName);

            // Each lambda captures its own loop item, so hovering a row always shows that row's
            // character.
            System.Action<BaseEventData> action = (data) =>
            {
                PointerEventData pointEvent = (PointerEventData)data;
                UpdateInfo(item);
            };

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerEnter;
            entry.callback.AddListener((data) => action(data));

            comp.GetComponent<EventTrigger>().triggers.Add(entry);
        }

        // The first roster member is shown by default; an empty roster leaves the fields as they
        // are in the prefab.
        if (charaList.Count > 0)
        {
            UpdateInfo(charaList[0]);
        }
    }

    /// <summary>
    /// Runs on every hover, so each styling branch must fully rebuild its panel rather than add to
    /// it.
    /// </summary>
    private void UpdateInfo(BaseClass currentCharacter)
    {
        CurrentCharacter = currentCharacter;
        if (CurrentCharacter != null)
        {
            Portrait.overrideSprite = currentCharacter.PortraitImage;
            CharacterName.SetText(currentCharacter.CharacterInfo.FirstLastName);
        }
        else
        {
            CharacterName.SetText("");
            CurrentTraits.SetText("");
            TraitSelectedName.SetText("");
            TraitSelectedDescription.SetText("");
            Portrait.overrideSprite = null;
        }

        switch (Styling)
        {
            case CharacterInfoPopStyle.SelectTraitCategory:
                TeachTraitsTransform.gameObject.SetActive(true);
                RemoveTraitsTransform.gameObject.SetActive(false);
                if (CurrentCharacter != null)
                {
                    CurrentTraits.SetText("[list of traits here]");
                    return;
                }
                break;
            case CharacterInfoPopStyle.RemoveTrait:
                TeachTraitsTransform.gameObject.SetActive(false);
                RemoveTraitsTransform.gameObject.SetActive(true);
                if (CurrentCharacter != null)
                {
                    var listoftraits = CurrentCharacter.GetPersonalityTraits();
                    //clear
                    foreach (Transform child in TraitListContent.transform)
                    {
                        Destroy(child.gameObject);
                    }
                    foreach (var item in listoftraits)
                    {
                        GameObject o = Instantiate(CharacterListNamePrefab, TraitListContent);
                        var comp = o.GetComponent<TextMeshProUGUI>();
                        comp.SetText(item.ToString());

                        System.Action<BaseEventData> action = (data) =>
                        {
                            UpdateTraitToRemove(item);
                        };

                        EventTrigger.Entry entry = new EventTrigger.Entry();
                        entry.eventID = EventTriggerType.PointerEnter;
                        entry.callback.AddListener((data) => action(data));

                        comp.GetComponent<EventTrigger>().triggers.Add(entry);
                    }

                    // The first trait is preselected. With no traits, the localised "None" text is
                    // shown and CurrentTrait keeps its earlier value.
                    if (listoftraits.Count > 0)
                    {
                        UpdateTraitToRemove(listoftraits[0]);
                        return;
                    }
                    else
                    {
                        TraitSelectedName.SetText(ScriptLocalization.tio_None);
                        TraitSelectedDescription.SetText("");
                    }
                }
                else
                {
                    // In RemoveTrait mode there is nothing to show without a character, so the
                    // popup destroys itself.
                    Destroy(this.gameObject);
                }
                break;
        }
    }

    private void UpdateTraitToRemove(CharacterTrait c)
    {
        CurrentTrait = c;
        TraitSelectedName.SetText(c.ToString());
        TraitSelectedDescription.SetText("Description of the trait we want to remove and how long it will take to remove it.");
    }
}
