/*
 * Displays one PlayerSkill as a selectable grid item and passes the player's input on it to the
 * AbilityIconHelper in Screen. SetSkill fills the art, lock badges, charge pips and equipped
 * marker; the input handlers act only once a skill is set. OnPointerClick records whether the
 * right button was used before handing the click to the base item, and OnSelect reads that flag: a
 * right click toggles combat use, any other click reports the skill as selected. Hovering reports
 * the skill to Screen and shows a video preview that is kept until the skill changes or the icon
 * is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

public class AbilityIcon : GridListItem, IPointerEnterHandler
{
    public AbilityIconHelper Screen = null;
    private PlayerSkill Skill = null;
    public UnityEngine.UI.Image Art;
    public UnityEngine.UI.Image Locked;
    public UnityEngine.UI.Image UnLockedable;
    [SerializeField]
    private Transform NumChargesRemaining = null;
    public GameObject IsEquippedObject;
    public GameObject OffensiveImage;
    public GameObject SupportImage;

    [SerializeField]
    private GameObject PreviewPrefab;

    private bool ShowUpgradesOnClick = false;
    public bool ToggleAbilityAllowed;

    /// <summary>
    /// Set on every click that reaches the base item; OnSelect uses it to choose between toggling
    /// and selecting.
    /// </summary>
    private bool WasRightClick;
    public PlayerSkill CurSkill
    {
        get
        {
            return Skill;
        }
    }

    private GameObject Preview;

    public override void OnSelect()
    {
        if (Skill != null)
        {
            if (WasRightClick)
            {
                if (ToggleAbilityAllowed && Skill.IsUnlocked)
                {
                    //We are going to toggle!
                    if (Skill.IsBeingUsedForCombat)
                    {
                        FModSounds.Instance.PlayOneShot(FModEvents.Toggle);
                        Skill.IsBeingUsedForCombat = false;
                    }
                    else if (Screen.GetCurrentCharacter().GetPlayerSkillsCurrentlyActivated().Count < Screen.GetCurrentCharacter().NumActiveAbilitiesRequired)
                    {
                        FModSounds.Instance.PlayOneShot(FModEvents.Toggle);
                        Skill.IsBeingUsedForCombat = true;
                    }

                    Screen.RefreshScreen();
                    UpdateActiveIcons();
                }
            }
            else
            {
                Screen.OnAbilitySelected(Skill);
            }
        }
        base.OnSelect();
    }

    public void SetSkill(PlayerSkill skill, bool toggleAbilityAllowed = false, bool showAsUnlockable = false)
    {
        // The preview's clip is assigned only when the preview is created, so the old one is
        // destroyed here to keep a previous skill's video from showing for the new skill.
        if( Preview != null )
        {
            Destroy(Preview);
        }
            
        Skill = skill;
        Art.overrideSprite = skill.GetIconSprite();

        if(OffensiveImage != null)
        {
            OffensiveImage.SetActive(!skill.ForUseOnAlly);
            SupportImage.SetActive(skill.ForUseOnAlly);
        }

        //art image
        if (Skill.IsUnlocked == false)
        {
            Art.material = GlobalPrefabs.Instance.GrayscaleUiMaterial;

            if (showAsUnlockable)
            {
                UnLockedable.gameObject.SetActive(true);
                Locked.gameObject.SetActive(false);
            }
            else
            {
                UnLockedable.gameObject.SetActive(false);
                Locked.gameObject.SetActive(true);
            }
        }
        else
        {
            Art.material = null;
            Locked.gameObject.SetActive(false);
            UnLockedable.gameObject.SetActive(false);
        }

        //Uses icon
        if (NumChargesRemaining != null && skill != null)
        {
            if (skill.IsUnlocked)
            {
                NumChargesRemaining.gameObject.SetActive(true);
                for (int i = 0; i < NumChargesRemaining.childCount; i++)
                {
                    if (i < skill.UpgradeData.MaxUses)
                    {
                        NumChargesRemaining.GetChild(i).gameObject.SetActive(true);
                        if (i < skill.UpgradeData.CurrentUsesRemaining)
                        {
                            NumChargesRemaining.GetChild(i).GetChild(1).gameObject.SetActive(false);
                        }
                        else
                        {
                            NumChargesRemaining.GetChild(i).GetChild(1).gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        NumChargesRemaining.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                NumChargesRemaining.gameObject.SetActive(false);
            }
        }

        UpdateActiveIcons();

        ToggleAbilityAllowed = toggleAbilityAllowed;
    }

    private void UpdateActiveIcons()
    {
        if(IsEquippedObject != null)
        {
            IsEquippedObject.SetActive(Skill.IsBeingUsedForCombat);
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        WasRightClick = eventData.button == PointerEventData.InputButton.Right;
        // On the world map outside a city a right click is dropped before reaching the base item,
        // and the flag is cleared so no stale value remains.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP && WasRightClick && !CityViewerController.Instance.IsInCity)
        {
            WasRightClick = false;
            return;
        }
        base.OnPointerClick(eventData);
    }

    public override void SetHighlight(bool visible)
    {
        if(OffensiveImage != null)
        {
            base.SetHighlight(visible);
            if (Skill != null)
            {
                if (visible)
                {
                    Screen.MouseOver(Skill);
                }
                else
                {
                    Screen.MouseExit(Skill);
                }
            }
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (Skill != null)
        {
            Screen.MouseOver(Skill);
        }

        // A preview appears only for a non-empty PreviewLocation; it is parented to the object
        // named "Canvas" and moved 180 units above the icon on every hover.
        if (Skill != null && Skill.PreviewLocation != "")
        {
            if (Preview == null)
            {
                Preview = Instantiate(PreviewPrefab, GameObject.Find("Canvas").transform);
                Preview.GetComponentInChildren<VideoPlayer>().clip = Loader.Instance.LoadVideo(Skill.PreviewLocation);
            }
            Preview.transform.position = transform.position + new Vector3(0, 180f, 0);
            Preview.gameObject.SetActive(true);
        }

        SetHighlight(true);
    }

    /// <summary>
    /// The preview lives under the Canvas, not under this icon, so it has to be destroyed here or
    /// it would outlive the icon.
    /// </summary>
    private void OnDisable()
    {
        if ( Preview != null)
        {
            Destroy(Preview);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        // Leaving hides the preview instead of destroying it, so the next hover reuses it without
        // loading the video again.
        if (Skill != null && Skill.PreviewLocation != "")
        {
            if(Preview != null)
            {
                Preview?.gameObject?.SetActive(false);
            }
        }
        SetHighlight(false);
    }
}
