/*
 * Shows a skill button for use outside combat, inside a UseItemUi two levels up. Start puts its
 * tooltip on the "UiTooltip" layer and clears the highlight, selected and inactive markers.
 * Hovering shows the tooltip at (-50, 50). While the caster is alive and the skill has uses left,
 * hovering also highlights the button and the caster's stats panel, and leaving clears both.
 * UseAbility reports the selection and marks it when uses remain, SetInactiveState marks a used-up
 * skill, and UnSelect clears the selection mark.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OutOfCombatSkillUI : SkillUI
{
    [SerializeField]
    protected Image Highlight;

    [SerializeField]
    protected Image Selected;

    [SerializeField]
    protected GameObject Inactive;

    public void Start()
    {
        UiLayer = "UiTooltip";
        Highlight.gameObject.SetActive(false);
        Selected.gameObject.SetActive(false);
        Inactive.SetActive(false);
    }

    public override void OnMouseOverEvent()
    {
        // Calls the base enter with null event data to load the tooltip, then shifts it to the
        // fixed offset.
        base.OnPointerEnter(null);
        mLoadedObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-50, 50);
    }

    /// <summary>
    /// Does not call the base enter; it sets IsMouseOver and calls DoPointerEnter and
    /// OnMouseOverEvent itself.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        IsMouseOver = true;
        DoPointerEnter();
        OnMouseOverEvent();

        // The skill is expected to be a PlayerSkill; with no uses left the tooltip still shows but
        // nothing is highlighted.
        if (Skill != null && Skill.Caster != null && Skill.Caster.IsAlive && (Skill as PlayerSkill).UpgradeData.CurrentUsesRemaining > 0)
        {
            Highlight.gameObject.SetActive(true);
            PlayerStatsUI ui = CombatEngineTIO.Instance.GetPlayerStatsUI(Skill.Caster);
            if (ui != null)
            {
                ui.ShowHighlight();
            }
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        Highlight.gameObject.SetActive(false);

        // The panel highlight is cleared whenever the caster is alive, whether or not uses remain.
        if (Skill != null && Skill.Caster != null && Skill.Caster.IsAlive)
        {
            PlayerStatsUI ui = CombatEngineTIO.Instance.GetPlayerStatsUI(Skill.Caster);
            if (ui != null)
            {
                ui.HideHighlight();
            }
        }
    }

    public override void UseAbility()
    {
        if ((Skill as PlayerSkill).UpgradeData.CurrentUsesRemaining > 0)
        {
            // The UseItemUi must sit on the grandparent, which receives this button as the chosen
            // ability.
            transform.parent.parent.GetComponent<UseItemUi>().AbilitySelected(this);
            FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
            Selected.gameObject.SetActive(true);
        }
    }

    public void SetInactiveState()
    {
        // Zero or fewer remaining uses show the inactive overlay.
        Inactive.SetActive((Skill as PlayerSkill).UpgradeData.CurrentUsesRemaining <= 0);
    }

    public void UnSelect()
    {
        Selected.gameObject.SetActive(false);
    }
}
