/*
 * A guild stable building screen with two three-step upgrade tracks, Endurance and Strength, and
 * one stable master hire button. Awake caches child components by fixed hierarchy paths, writes
 * the track labels and descriptions, and calls SetUpgrades. SetUpgrades gates each step by
 * building level and track level, then refreshes the header text. All levels live in a
 * StableDetails owned by this screen. The upgrade and building-level handlers change it and redraw
 * through SetUpgrades. UpdateText builds the name, level, durability and efficiency lines from it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StableScreen : BaseGuildHallUiScreen
{
	public override void Awake()
	{
		base.Awake();
		// A missing child makes Find return null and the chained GetComponent throw, so these
		// paths must match the prefab.
		this.mLevelText = base.transform.Find("Level").GetComponent<Text>();
		this.mEfficiencyText = base.transform.Find("Efficiency").GetComponent<Text>();
		this.mNameText = base.transform.Find("Name").GetComponent<Text>();
		this.mDurabilityText = base.transform.Find("Durability").GetComponent<Text>();
		this.mStableMasterText = base.transform.Find("Employees/StableMaster").GetComponent<Text>();
		this.mHireStableMasterButton = base.transform.Find("Employees/HireStableMasterButton").GetComponent<Button>();
		// The hire button stays disabled until SetUpgrades sees building level 1 or higher.
		this.mHireStableMasterButton.interactable = false;
		this.mEnduranceBtn0 = base.transform.Find("TechTree/Endurance/Endurance0").GetComponent<Button>();
		this.mEnduranceBtn1 = base.transform.Find("TechTree/Endurance/Endurance1").GetComponent<Button>();
		this.mEnduranceBtn2 = base.transform.Find("TechTree/Endurance/Endurance2").GetComponent<Button>();
		base.transform.Find("TechTree/Endurance/Endurance0/Text").GetComponent<Text>().text = "Endurance I";
		base.transform.Find("TechTree/Endurance/Endurance1/Text").GetComponent<Text>().text = "Endurance II";
		base.transform.Find("TechTree/Endurance/Endurance2/Text").GetComponent<Text>().text = "Endurance III";
		base.transform.Find("TechTree/Endurance/EnduranceDesc0").GetComponent<Text>().text = "Tradecart Speed increase by 10%";
		base.transform.Find("TechTree/Endurance/EnduranceDesc1").GetComponent<Text>().text = "Tradecart Speed increase by 20%";
		base.transform.Find("TechTree/Endurance/EnduranceDesc2").GetComponent<Text>().text = "Tradecart Speed increase by 30%";
		this.mStrengthBtn0 = base.transform.Find("TechTree/Strength/Strength0").GetComponent<Button>();
		this.mStrengthBtn1 = base.transform.Find("TechTree/Strength/Strength1").GetComponent<Button>();
		this.mStrengthBtn2 = base.transform.Find("TechTree/Strength/Strength2").GetComponent<Button>();
		base.transform.Find("TechTree/Strength/Strength0/Text").GetComponent<Text>().text = "Strength I";
		base.transform.Find("TechTree/Strength/Strength1/Text").GetComponent<Text>().text = "Strength II";
		base.transform.Find("TechTree/Strength/Strength2/Text").GetComponent<Text>().text = "Strength III";
		base.transform.Find("TechTree/Strength/StrengthDesc0").GetComponent<Text>().text = "Tradecart capacity increased by 10%";
		base.transform.Find("TechTree/Strength/StrengthDesc1").GetComponent<Text>().text = "Tradecart capacity increased by 20%";
		base.transform.Find("TechTree/Strength/StrengthDesc2").GetComponent<Text>().text = "Tradecart capacity increased by 30%";
		// Redraws right after setup so the first frame matches mBuildingDetails.
		this.SetUpgrades();
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// After Awake this runs again on first activation, which is harmless. On later reshows it
		// picks up changes made while hidden.
		this.SetUpgrades();
	}

	public override void OnChangeVisibility(bool visible)
	{
		// Visibility toggles the GameObject, so showing the screen goes through OnEnable and
		// refreshes it.
		base.gameObject.SetActive(visible);
	}

	public void UpdateText()
	{
		// The name is the enum value's text with its first six characters dropped. An enum name
		// shorter than six characters would make Substring throw.
		this.mNameText.text = this.mBuildingDetails.mType.ToString().Substring(6);
		// Concat over objects formats the numbers with ToString, so level 2 of max 3 reads "Level
		// : 2 / 3".
		this.mLevelText.text = string.Concat(new object[]
		{
			"Level : ",
			this.mBuildingDetails.mCurLevel,
			" / ",
			this.mBuildingDetails.mMaxLevel
		});
		this.mDurabilityText.text = string.Concat(new object[]
		{
			"Durability : ",
			this.mBuildingDetails.mCurDurability,
			" / ",
			this.mBuildingDetails.mMaxDurability
		});
		// The efficiency value comes from StableDetails and is recomputed on every refresh.
		this.mEfficiencyText.text = "Efficiency : " + this.mBuildingDetails.GetCurrentEfficiency().ToString();
	}

	public void OnHireStableMasterButtonClicked()
	{
		// Opens the guild civilian list filtered to the Stablemaster job for the STABLE building.
		this.mGuildUiManager.ShowCivilianList(true, JobEnum.Stablemaster, GuildBuildingsEnum.STABLE);
	}

	/// <summary>
	/// The worker and job arguments are unused; a hire only refreshes the header text.
	/// </summary>
	public override void NewEmployeeHired(ref Worker worker, JobEnum job)
	{
		this.UpdateText();
	}

	public void UpgradeBuilding()
	{
		// The level cannot pass mMaxLevel. At the cap nothing changes and no redraw happens.
		if (this.mBuildingDetails.mCurLevel < this.mBuildingDetails.mMaxLevel)
		{
			this.mBuildingDetails.mCurLevel++;
			this.SetUpgrades();
		}
	}

	public void SetUpgrades()
	{
		// Example: mCurLevel 1 with EnduranceLevel 0 makes Endurance0 and the hire button
		// clickable. The step 1 and 2 columns are untouched, so they keep their prior interactable
		// state, because no branch sets them back to false.
		if (this.mBuildingDetails.mCurLevel >= 1)
		{
			this.mEnduranceBtn0.interactable = (this.mBuildingDetails.EnduranceLevel == 0);
			this.mStrengthBtn0.interactable = (this.mBuildingDetails.StrengthLevel == 0);
			this.mHireStableMasterButton.interactable = true;
		}
		if (this.mBuildingDetails.mCurLevel >= 2)
		{
			this.mEnduranceBtn1.interactable = (this.mBuildingDetails.EnduranceLevel == 1);
			this.mStrengthBtn1.interactable = (this.mBuildingDetails.StrengthLevel == 1);
		}
		if (this.mBuildingDetails.mCurLevel >= 3)
		{
			this.mEnduranceBtn2.interactable = (this.mBuildingDetails.EnduranceLevel == 2);
			this.mStrengthBtn2.interactable = (this.mBuildingDetails.StrengthLevel == 2);
		}
		// Unlocked images ignore the building level. Step n shows its image once the track level
		// is at least n+1, for example StrengthLevel 3 lights all three.
		this.mEnduranceBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.EnduranceLevel >= 1);
		this.mEnduranceBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.EnduranceLevel >= 2);
		this.mEnduranceBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.EnduranceLevel >= 3);
		this.mStrengthBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.StrengthLevel >= 1);
		this.mStrengthBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.StrengthLevel >= 2);
		this.mStrengthBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.StrengthLevel >= 3);
		// Header text is refreshed after the buttons so it reflects the current details.
		this.UpdateText();
	}

	/// <summary>
	/// There is no cap here. SetUpgrades then makes clickable only the step whose index equals the
	/// new level, within the building level's columns.
	/// </summary>
	public void EnduranceUpgradeButton()
	{
		this.mBuildingDetails.EnduranceLevel++;
		this.SetUpgrades();
	}

	public void StrengthUpgradeButton()
	{
		this.mBuildingDetails.StrengthLevel++;
		this.SetUpgrades();
	}

	public void OnCloseButtonClicked()
	{
		// Hides through the guild UI manager with GUILD_STABLES and false, rather than
		// deactivating directly.
		this.mGuildUiManager.ShowUiScreen(GuildBuildingsType.GUILD_STABLES, false);
	}

	/// <summary>
	/// Each screen instance creates its own StableDetails, and all levels and header values come
	/// from it.
	/// </summary>
	private StableDetails mBuildingDetails = new StableDetails();

	private Text mLevelText;

	private Text mEfficiencyText;

	private Text mNameText;

	private Text mDurabilityText;

	private Text mStableMasterText;

	private Button mHireStableMasterButton;

	private Button mEnduranceBtn0;

	private Button mEnduranceBtn1;

	private Button mEnduranceBtn2;

	private Button mStrengthBtn0;

	private Button mStrengthBtn1;

	private Button mStrengthBtn2;
}
