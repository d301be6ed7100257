/*
 * Shows one injury icon for a single body-location category. UpdateInjuries records the character
 * and category, then shows the icon only if the character has an injury in that category. It swaps
 * to the bandaged art when the character is bandaged. On hover the tooltip from the base class is
 * filled with the injury's name and description and moved up to its grandparent, in front of its
 * siblings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InjuryIconUI : ShowHideOnMouseOver
{
    private BaseClass Character;

    private InjuryLocationCategory Category;

    [SerializeField]
    private GameObject BandagedVersion;

    [SerializeField]
    private Image Image;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // Before UpdateInjuries has run, only the base hover behaviour happens.
        if (Character == null)
        {
            return;
        }

        string name;
        string description;

        Utility.GetInjuryTooltipText(Character, Category, false, out name, out description);

        mLoadedObject.GetComponent<InjuryTooltip>().SetText(name, description);
        // Moving the tooltip two levels up with its local layout kept, and making it the last
        // sibling, lets it draw over neighbouring UI.
        mLoadedObject.transform.SetParent(mLoadedObject.transform.parent.parent.transform, false);
        mLoadedObject.transform.SetAsLastSibling();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }

    public void UpdateInjuries(BaseClass bc, InjuryLocationCategory category)
    {
        Character = bc;
        Category = category;
        // The first injury in the matching category decides the icon, and the return skips the
        // rest.
        foreach (BodyPartInjuryTier injury in bc.GetInjuries())
        {
            if (injury.InjuryCategory == Category)
            {
                gameObject.SetActive(true);
                // The bandaged flag belongs to the whole character, so every shown category
                // switches art together.
                if (bc.IsBandaged)
                {
                    Image.enabled = false;
                    BandagedVersion.SetActive(true);
                }
                else
                {
                    Image.enabled = true;
                    BandagedVersion.SetActive(false);
                }
                return;
            }
        }
        // No injury in this category hides the icon.
        gameObject.SetActive(false);
    }
}
