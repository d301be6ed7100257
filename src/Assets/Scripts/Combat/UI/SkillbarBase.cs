using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SkillbarBase : InputHandlerBase
{
    protected Transform mAbilityHighlight;

    protected Transform mAbilitySelect;

    // Array of abilities the user can select from
    [SerializeField]
    private SkillUI[] Skills;

    // Used to reference which character's ability list is being displayed. Is set from SetCurrentlySelectedCharacter.
    protected PlayerBaseClass CurrentlySelectedCharacter;

    // Total skills that a player can have. This is a constant value that represents the 7 common and 4 potentially-unlockable Skills in the game.
    protected int TOTAL_SKILLS = 11;

    public virtual void Awake()
    {
        mAbilityHighlight = transform.Find("AbilityHighlight");
        mAbilitySelect = transform.Find("AbilitySelect");

        HideHighlight();
        HideSelection();

#if UNITY_WEBGL
				Cursor.lockState = CursorLockMode.Confined;
#endif

    }

    /// <summary>
    /// Sets the currently selected character to use displayed skills in the hotbar. Is called after the mouse hovers over a character that is on the player's
    /// team or end the current combat state.
    /// </summary>
    /// <param name="character">The BaseClass character that is being used to initialize and display the skills from</param>
    public virtual void SetCurrentlySelectedCharacter(BaseClass character)
    {
        // If the hovered character is from the player's faction, it will parse and display their skills at the specific indexes in the array.
        if (character.IsGoodGuy)
        {
            CurrentlySelectedCharacter = (PlayerBaseClass)character;

            List<BaseSkill> skills = CurrentlySelectedCharacter.GetCombatActiveSkills();

            // Assigns the skills from the character to each skill index. 
            for (int i = 0; i < TOTAL_SKILLS; i++)
            {
                SkillUI skillUI = Skills[i];

                // If more skills are assigned to the player character than skill indexes, it will stop setting the hotbar skills
                // after all skills are assigned to the available indexes.
                if (i < skills.Count)
                {
                    Image abilityimg = skillUI.GetComponent<Image>();
                    bool skillIsLocked = false;
                    bool skillCanTargetSomething;
                    bool skillIsUsable;
                    bool isDeadZoned = false;

                    if (skills[i] is PlayerSkill)
                    {
                        if (!((PlayerSkill)skills[i]).IsUnlocked)
                        {
                            skillIsLocked = true;
                        }
                    }

                    // Give the SkillUI a default sprite, if the abilities does not have a ResourceSkillIcon, the default Skill Icon will be used
                    abilityimg.overrideSprite = null;
                    if (skills[i].ResourceSkillIcon != "")
                    {
                        DynamicArt skillArt = null;
                        if (DynamicDataManager.Instance.AbilityArt.TryGetValue(skills[i].ResourceSkillIcon, out skillArt))
                        {
                            abilityimg.overrideSprite = skillArt.Art;
                        }
                    }
                    // Assigns local variables from skill that assist in identifying whether the skill can be used by the current player. 
                    // If the skills can be used, the local variable will be used to change the image sprite for the skill at the appropriate index.
                    skillCanTargetSomething = (skills[i].CanTargetEmptyCell || CurrentlySelectedCharacter.IsTargettable) &&
                                        skills[i].CheckForValidTargets(CurrentlySelectedCharacter);
                    skillIsUsable = skills[i].GetIsUsable();

                    if (i > 0 && i < 6)
                    {
                        if (CurrentlySelectedCharacter.StageObject.Cell.transform.Find("deadzone") != null)
                        {
                            skillCanTargetSomething = false;
                            isDeadZoned = true;
                        }
                    }

                    // If skills are disabled by other skill effects or because there are no valid targets for a skill, the skill image will be 
                    // disabled to indicate to the player that they cannot use the skill.
                    if (isDeadZoned)
                    {
                        skills[i].ExtraToolTipInfo = "Disabled by deadzone";
                        abilityimg.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                    }
                    else
                    {
                        if (!skillIsLocked && ((skillIsUsable && skillCanTargetSomething) || !skills[i].CanBeDisabled))
                        {
                            skills[i].ExtraToolTipInfo = "";
                            abilityimg.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                        }
                        else if (!skillCanTargetSomething)
                        {
                            skills[i].ExtraToolTipInfo = "No targets in range";
                            abilityimg.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                        }
                        else if (!skillIsUsable)
                        {
                            abilityimg.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                        }
                    }

                    if (skills[i] is PlayerSkill && !((PlayerSkill)skills[i]).CanUseSkill)
                    {
                        skills[i].ExtraToolTipInfo = "No uses remaining";
                        abilityimg.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
                    }

                    // Sets the skill at the specific index on the hotbar to by usable if they can target something and are currently usable
                    skillUI.SetToolTipItemInfo(skills[i]);

                    // Made because skillUI.SetActive(false) did not work somehow.
                    if (skillUI.Skill != null && skillUI.Skill.IdName == "Wait")
                    {
                        PassTurn passTurn = (PassTurn)skillUI.Skill;
                        if (!passTurn.CanDelayTurn)
                        {
                            DisableAbility(skillUI);
                            continue;
                        }
                        else
                        {
                            skillUI.SetActive(true);
                            skillUI.SetUsable(true);
                        }
                    }

                    skillUI.SetUsable((skillCanTargetSomething || !skills[i].CanBeDisabled) &&
                                       skills[i].GetIsUsable() &&
                        !skillIsLocked);
                }
                else
                {
                    Image abilityimg = transform.Find("Ability" + i).gameObject.GetComponent<Image>();
                    skillUI.SetToolTipItemInfo(null);
                    skillUI.SetUsable(false);
                }
            
                // Disables all skills while forced tutorial is active for tutorial.
                if (CombatEngineTIO.Instance.IsForcedTutorialActive || character.HasDebuff(ResistType.TAUNT))
                {
					DisableAllAbilities();
				}
            }
        }
        else
        {
            CurrentlySelectedCharacter = null;
        }
    }

    // Disable all abilities on the skillbar
    public void DisableAllAbilities()
    {
        for (int i = 0; i < TOTAL_SKILLS; i++)
        {
            DisableAbility(Skills[i]);
        }
    }

    /// <summary>
    /// Disable Pass Turn/ Wait ability. Used in Tutorial Combat 1.
    /// </summary>
    public void DisablePassTurn()
    {
        for (int i = 0; i < TOTAL_SKILLS; i++)
        {
            SkillUI skillUI = Skills[i];
            if (skillUI.Skill != null && skillUI.Skill.IdName == "Wait")
            {
                DisableAbility(skillUI);
            }
        }
    }

    private void DisableAbility(SkillUI ability)
    {
        Image abilityImg = ability.GetComponent<Image>();
        if (abilityImg.overrideSprite != null && abilityImg.color == Color.white)
        {
            abilityImg.color = new Color(1.0f, 1.0f, 1.0f, 0.3f); ;
        }
        ability.SetUsable(false);
        ability.SetActive(false);


    }

    public virtual void HideHighlight()
    {
        mAbilityHighlight.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0f);
    }

    public virtual void HideSelection()
    {
        // Check for Nulls
        if (mAbilitySelect != null)
        {
            mAbilitySelect.GetComponentInChildren<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0f);
        }
    }

    public virtual void ShowSelection(BaseSkill skill)
    {
        Debug.LogWarning("Need to update ShowSelection to show which ability is clicked!");
    }

    public virtual void HighlightAbility(SkillUI t)
    {
        mAbilityHighlight.GetComponentInChildren<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        mAbilityHighlight.transform.position = t.transform.position + new Vector3(16f, 16f, 0f);
    }
}
