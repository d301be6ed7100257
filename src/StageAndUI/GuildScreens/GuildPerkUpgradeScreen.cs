/*
 * Shows one guild perk as a selectable grid entry. SetPerk fills the label, the lock icon and a
 * row of progress notches, and the item reports selection and hover back to its owning
 * GuildPerkUpgradeScreen. Screen and Perk must be assigned before the item is selected or
 * highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class PerkScreenItem : GridListItem
{
    [SerializeField] private GameObject PerkNotchPrefab;
    [SerializeField] private Transform NotchParent;

    public GuildPerkUpgradeScreen Screen;
    public GuildPerkData Perk;
    public TextMeshProUGUI Label;
    public GameObject Lock;
    public List<GameObject> Notches = new List<GameObject>();

    public override void OnSelect()
    {
        Screen.AttemptPurchaseUpgrade(Perk);

        base.OnSelect();
    }

    public void SetPerk(GuildPerkData perk)
    {
        Perk = perk;
        Label.SetText(perk.CurUpgradeMin0.Label);

        // The perk is locked when renown is below the first upgrade's required level or that
        // upgrade's prerequisite perk is not owned; only Upgrades[0] is checked.
        if (GuildManager.Instance.Upgrades.RenownLevel < perk.Upgrades[0].RequiredRenownLevel || 
            !GuildManager.Instance.Upgrades.HasPerkById(perk.Upgrades[0].PrerequisiteId))
        {
            Lock.SetActive(true);
        }
        else
        {
            Lock.SetActive(false);
        }

        foreach (Transform child in NotchParent)
        {
            Destroy(child.gameObject);
        }

        Notches = new List<GameObject>();
        int index = 0;
        // One notch is made for each Active upgrade. Here index counts the notches created while i
        // counts upgrades, so the Activated check uses the upgrade position: with CurUpgradeNum 1,
        // the upgrades at positions 0 and 1 light up.
        for (int i = 0; i < perk.Upgrades.Count; i++)
        {
            if (perk.Upgrades[i].Active)
            {
                Notches.Add(Instantiate(PerkNotchPrefab, NotchParent));
                Notches[index].SetActive(true);
                Notches[index].transform.Find("Activated").gameObject.SetActive(perk.CurUpgradeNum >= i);
                index++;
            }
        }
    }

    public override void SetHighlight(bool visible)
    {
        base.SetHighlight(visible);
        if (Perk != null)
        {
            if (visible)
            {
                Screen.OnHoverPerk(Perk);
            }
        }
        
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlight(true);

        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
    }


}
