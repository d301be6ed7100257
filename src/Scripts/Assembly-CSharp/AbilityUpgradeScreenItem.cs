/*
 * A grid entry that shows one ability upgrade tier on a guild character's upgrade screen, lets the
 * player spend or take back a point on it, and shows a localized hover tooltip. SetAbilityUpgrade
 * has to run before anything else, because selection, lock display and hover all read
 * UpgradeObject. On select, the entry asks the owning Screen whether the tier may be upgraded. If
 * so, it unlocks the tier through the Screen, or shows a popup when the ability itself is still
 * locked. Hovering spawns a tooltip under the scene's Canvas, and leaving destroys it.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AbilityUpgradeScreenItem : GridListItem
{
	public override void OnSelect()
	{
		// The revert branch is reached only when CanWeUpgrade returns false and the tier is in the
		// screen's JustUpgraded collection. An already-unlocked tier that can still be upgraded
		// does nothing here.
		if (this.Screen.Ability.CanWeUpgrade(this.Screen.Character as PlayerBaseClass, this.UpgradeObject))
		{
			if (!this.UpgradeObject.IsUnlocked)
			{
				if (this.Screen.Ability.IsUnlocked)
				{
					this.Screen.UnlockedAbility(this.UpgradeObject);
					// Refresh at once so the Unlock marker shows the new state without rebuilding
					// the grid.
					this.UpdateLockedStatus();
				}
				else
				{
					GenPop genPop = PopupManager.Instance.SpawnGenPop("Ability Locked", "Before spending upgrade points, you must first level up and unlock this ability.");
					genPop.AddOkButton();
					genPop.Show(true);
				}
			}
		}
		else if (this.Screen.JustUpgraded.Contains(this.UpgradeObject))
		{
			this.Screen.RevertUnlockAbility(this.UpgradeObject);
		}
		base.OnSelect();
	}

	public void SetAbilityUpgrade(AbilityUpgradeTierObject upgrade)
	{
		this.UpgradeObject = upgrade;
		this.Label.SetText(LocalizationManager.GetTranslation(upgrade.DisplayName, true, 0, true, false, null, null));
		this.UpdateLockedStatus();
	}

	public void UpdateLockedStatus()
	{
		this.Unlock.SetActive(this.UpgradeObject.IsUnlocked);
		// The lock icon depends only on the tier number, so any tier of 2 or more shows it even
		// when unlocked. OnPointerEnter uses this icon to decide on the extra tooltip line.
		this.LockedIcon.gameObject.SetActive(this.UpgradeObject.Tier >= 2);
	}

	public override void SetHighlight(bool visible)
	{
		base.SetHighlight(visible);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		this.SetHighlight(true);
		string text = LocalizationManager.GetTranslation(this.UpgradeObject.Description, true, 0, true, false, null, null);
		// activeInHierarchy is also false while any parent is inactive, and then no lock note is
		// added.
		if (this.LockedIcon.activeInHierarchy)
		{
			if (Boot.DEMO_MODE)
			{
				text += "\n\nLocked in this Demo build.";
			}
			else
			{
				text += "\n\nLocked in this Early Access build.";
			}
		}
		// The new instance is kept in HoverText so OnPointerExit can destroy it.
		this.HoverText = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"), new Vector3(0f, 0f), Quaternion.identity);
		this.HoverText.GetComponent<HoverText>().SetText(text, base.gameObject, 250);
		// Passing false keeps the tooltip's local transform values instead of its world position
		// when it moves under Canvas.
		this.HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);
		base.OnPointerEnter(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		UnityEngine.Object.Destroy(this.HoverText);
	}

	public TextMeshProUGUI Label;

	public GameObject Unlock;

	private GameObject HoverText;

	public GameObject LockedIcon;

	public AbilityUpgradeTierObject UpgradeObject;

	public GuildCharacterAbilityUpgradesScreen Screen;
}
