/*
 * A guild market building screen that shows four three-step upgrade tracks (Connections, Haggling,
 * Profiteering, Merchants) and three merchant and three trader hire slots. Awake caches child Text
 * and Button components by fixed hierarchy paths and writes the track labels and descriptions. It
 * disables every hire button and then calls SetUpgrades. All levels live in a MarketDetails owned
 * by this screen. The building level decides which columns of steps and hire slots can become
 * clickable. Each track's own level decides which single step in its row is clickable and which
 * steps show their Unlocked image. The upgrade handlers change a level and then call SetUpgrades
 * to redraw.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarketScreen : BaseGuildHallUiScreen
{
	public override void Awake()
	{
		base.Awake();
		// Find paths are relative to this screen's transform. A renamed or moved child makes Find
		// return null, and the chained GetComponent then throws, so these paths must match the
		// prefab hierarchy.
		this.mLevelText = base.transform.Find("Level").GetComponent<Text>();
		this.mEfficiencyText = base.transform.Find("Efficiency").GetComponent<Text>();
		this.mNameText = base.transform.Find("Name").GetComponent<Text>();
		this.mDurabilityText = base.transform.Find("Durability").GetComponent<Text>();
		// Slots 0 to 2 map to children Merchant0..2 and Trader0..2. The names are cleared so empty
		// slots show no text.
		for (int i = 0; i < 3; i++)
		{
			this.mMerchantNames[i] = base.transform.Find("Employees/Merchant" + i).GetComponent<Text>();
			this.mTraderNames[i] = base.transform.Find("Employees/Trader" + i).GetComponent<Text>();
			this.mMerchantNames[i].text = "";
			this.mTraderNames[i].text = "";
		}
		this.mHireMerchantButton0 = base.transform.Find("Employees/HireMerchantButton0").GetComponent<Button>();
		this.mHireMerchantButton1 = base.transform.Find("Employees/HireMerchantButton1").GetComponent<Button>();
		this.mHireMerchantButton2 = base.transform.Find("Employees/HireMerchantButton2").GetComponent<Button>();
		this.mTraderButton0 = base.transform.Find("Employees/HireTraderButton0").GetComponent<Button>();
		this.mTraderButton1 = base.transform.Find("Employees/HireTraderButton1").GetComponent<Button>();
		this.mTraderButton2 = base.transform.Find("Employees/HireTraderButton2").GetComponent<Button>();
		// All six hire buttons start non-interactable, and SetUpgrades enables them one column per
		// building level.
		this.mHireMerchantButton0.interactable = false;
		this.mHireMerchantButton1.interactable = false;
		this.mHireMerchantButton2.interactable = false;
		this.mTraderButton0.interactable = false;
		this.mTraderButton1.interactable = false;
		this.mTraderButton2.interactable = false;
		this.mConnectionsBtn0 = base.transform.Find("TechTree/Connections/Connections0").GetComponent<Button>();
		this.mConnectionsBtn1 = base.transform.Find("TechTree/Connections/Connections1").GetComponent<Button>();
		this.mConnectionsBtn2 = base.transform.Find("TechTree/Connections/Connections2").GetComponent<Button>();
		// The labels and descriptions are set in code at runtime, so text typed into the prefab
		// for these children is overwritten.
		base.transform.Find("TechTree/Connections/Connections0/Text").GetComponent<Text>().text = "Connections I";
		base.transform.Find("TechTree/Connections/Connections1/Text").GetComponent<Text>().text = "Connections II";
		base.transform.Find("TechTree/Connections/Connections2/Text").GetComponent<Text>().text = "Connections III";
		base.transform.Find("TechTree/Connections/ConnectionsDesc0").GetComponent<Text>().text = "Enable trading within your region";
		base.transform.Find("TechTree/Connections/ConnectionsDesc1").GetComponent<Text>().text = "Enable trading within neighbouring regions";
		base.transform.Find("TechTree/Connections/ConnectionsDesc2").GetComponent<Text>().text = "Enable trading with all regions";
		this.mHagglingBtn0 = base.transform.Find("TechTree/Haggling/Haggling0").GetComponent<Button>();
		this.mHagglingBtn1 = base.transform.Find("TechTree/Haggling/Haggling1").GetComponent<Button>();
		this.mHagglingBtn2 = base.transform.Find("TechTree/Haggling/Haggling2").GetComponent<Button>();
		base.transform.Find("TechTree/Haggling/Haggling0/Text").GetComponent<Text>().text = "Haggling I";
		base.transform.Find("TechTree/Haggling/Haggling1/Text").GetComponent<Text>().text = "Haggling II";
		base.transform.Find("TechTree/Haggling/Haggling2/Text").GetComponent<Text>().text = "Haggling III";
		base.transform.Find("TechTree/Haggling/HagglingDesc0").GetComponent<Text>().text = "Importing Cost -5%";
		base.transform.Find("TechTree/Haggling/HagglingDesc1").GetComponent<Text>().text = "Importing Cost -10%";
		base.transform.Find("TechTree/Haggling/HagglingDesc2").GetComponent<Text>().text = "Importing Cost -15%";
		this.mProfiteeringBtn0 = base.transform.Find("TechTree/Profiteering/Profiteering0").GetComponent<Button>();
		this.mProfiteeringBtn1 = base.transform.Find("TechTree/Profiteering/Profiteering1").GetComponent<Button>();
		this.mProfiteeringBtn2 = base.transform.Find("TechTree/Profiteering/Profiteering2").GetComponent<Button>();
		base.transform.Find("TechTree/Profiteering/Profiteering0/Text").GetComponent<Text>().text = "Profiteering I";
		base.transform.Find("TechTree/Profiteering/Profiteering1/Text").GetComponent<Text>().text = "Profiteering II";
		base.transform.Find("TechTree/Profiteering/Profiteering2/Text").GetComponent<Text>().text = "Profiteering III";
		// The Profiteering and Merchants descriptions use child names like "Profiteering0Desc",
		// unlike "ConnectionsDesc0" in the other two rows, and each path must match its child
		// exactly.
		base.transform.Find("TechTree/Profiteering/Profiteering0Desc").GetComponent<Text>().text = "Export Profit +5%";
		base.transform.Find("TechTree/Profiteering/Profiteering1Desc").GetComponent<Text>().text = "Export Profit +10%";
		base.transform.Find("TechTree/Profiteering/Profiteering2Desc").GetComponent<Text>().text = "Export Profit +15%";
		this.mMerchantsBtn0 = base.transform.Find("TechTree/Merchants/Merchants0").GetComponent<Button>();
		this.mMerchantsBtn1 = base.transform.Find("TechTree/Merchants/Merchants1").GetComponent<Button>();
		this.mMerchantsBtn2 = base.transform.Find("TechTree/Merchants/Merchants2").GetComponent<Button>();
		base.transform.Find("TechTree/Merchants/Merchants0/Text").GetComponent<Text>().text = "Merchants I";
		base.transform.Find("TechTree/Merchants/Merchants1/Text").GetComponent<Text>().text = "Merchants II";
		base.transform.Find("TechTree/Merchants/Merchants2/Text").GetComponent<Text>().text = "Merchants III";
		base.transform.Find("TechTree/Merchants/Merchants0Desc").GetComponent<Text>().text = "Allow a merchant to sell their wares, giving you a cut of their profit from taxes every month";
		base.transform.Find("TechTree/Merchants/Merchants1Desc").GetComponent<Text>().text = "Allow two merchants to sell their wares, giving you a cut of their profit from taxes every month";
		base.transform.Find("TechTree/Merchants/Merchants2Desc").GetComponent<Text>().text = "Allow three merchants to sell their wares, giving you a cut of their profit from taxes every month";
		// Running SetUpgrades here makes the first shown frame reflect mBuildingDetails.
		this.SetUpgrades();
	}

	/// <summary>
	/// On first activation OnEnable runs after Awake, so SetUpgrades runs twice. That is harmless
	/// because it only reads levels and sets flags. On later reshows it picks up level changes made
	/// while the screen was hidden.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		this.SetUpgrades();
	}

	public override void OnChangeVisibility(bool visible)
	{
		// Visibility is the GameObject's active state, so showing the screen triggers OnEnable and
		// a refresh.
		base.gameObject.SetActive(visible);
	}

	public void UpdateText()
	{
	}

	/// <summary>
	/// Each hire handler passes the fixed slot index that matches its button's suffix, for example
	/// HireMerchantButton1 leads to slot 1.
	/// </summary>
	public void OnHireMerchantButtonClicked()
	{
		this.ShowHireList(JobEnum.Merchant, 0);
	}

	public void OnHireMerchantButton1Clicked()
	{
		this.ShowHireList(JobEnum.Merchant, 1);
	}

	public void OnHireMerchantButton2Clicked()
	{
		this.ShowHireList(JobEnum.Merchant, 2);
	}

	public void OnHireTraderButtonClicked()
	{
		this.ShowHireList(JobEnum.Trader, 0);
	}

	public void OnHireTraderButton1Clicked()
	{
		this.ShowHireList(JobEnum.Trader, 1);
	}

	public void OnHireTraderButton2Clicked()
	{
		this.ShowHireList(JobEnum.Trader, 2);
	}

	private void ShowHireList(JobEnum job, int index)
	{
	}

	/// <summary>
	/// The worker and job arguments are ignored; a hire only refreshes the text.
	/// </summary>
	public override void NewEmployeeHired(ref Worker worker, JobEnum job)
	{
		this.UpdateText();
	}

	public void UpgradeBuilding()
	{
		// The level is capped at mMaxLevel. At the cap the call does nothing and no refresh
		// happens.
		if (this.mBuildingDetails.mCurLevel < this.mBuildingDetails.mMaxLevel)
		{
			this.mBuildingDetails.mCurLevel++;
			this.SetUpgrades();
		}
	}

	public void SetUpgrades()
	{
		// The blocks are cumulative: building level 2 runs the first two blocks. Example:
		// mCurLevel 2 with HagglingLevel 1 makes Haggling0 not clickable (level is not 0) and
		// Haggling1 clickable. Haggling2 is left untouched. A column above the building level
		// keeps whatever interactable state it already had, since nothing sets it back to false.
		if (this.mBuildingDetails.mCurLevel >= 1)
		{
			this.mConnectionsBtn0.interactable = (this.mBuildingDetails.ConnectionsLevel == 0);
			this.mHagglingBtn0.interactable = (this.mBuildingDetails.HagglingLevel == 0);
			this.mProfiteeringBtn0.interactable = (this.mBuildingDetails.ProfiteeringLevel == 0);
			this.mMerchantsBtn0.interactable = (this.mBuildingDetails.MerchantsLevel == 0);
			// Hire slot n becomes clickable once the building level reaches n+1 and stays so,
			// because nothing here disables it again.
			this.mHireMerchantButton0.interactable = true;
			this.mTraderButton0.interactable = true;
		}
		if (this.mBuildingDetails.mCurLevel >= 2)
		{
			this.mConnectionsBtn1.interactable = (this.mBuildingDetails.ConnectionsLevel == 1);
			this.mHagglingBtn1.interactable = (this.mBuildingDetails.HagglingLevel == 1);
			this.mProfiteeringBtn1.interactable = (this.mBuildingDetails.ProfiteeringLevel == 1);
			this.mMerchantsBtn1.interactable = (this.mBuildingDetails.MerchantsLevel == 1);
			this.mHireMerchantButton1.interactable = true;
			this.mTraderButton1.interactable = true;
		}
		if (this.mBuildingDetails.mCurLevel >= 3)
		{
			this.mConnectionsBtn2.interactable = (this.mBuildingDetails.ConnectionsLevel == 2);
			this.mHagglingBtn2.interactable = (this.mBuildingDetails.HagglingLevel == 2);
			this.mProfiteeringBtn2.interactable = (this.mBuildingDetails.ProfiteeringLevel == 2);
			this.mMerchantsBtn2.interactable = (this.mBuildingDetails.MerchantsLevel == 2);
			this.mHireMerchantButton2.interactable = true;
			this.mTraderButton2.interactable = true;
		}
		// Unlocked images are updated whatever the building level is. Step n shows its image when
		// the track level is at least n+1, for example ConnectionsLevel 2 lights steps 0 and 1.
		this.mConnectionsBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ConnectionsLevel >= 1);
		this.mConnectionsBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ConnectionsLevel >= 2);
		this.mConnectionsBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ConnectionsLevel >= 3);
		this.mHagglingBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.HagglingLevel >= 1);
		this.mHagglingBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.HagglingLevel >= 2);
		this.mHagglingBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.HagglingLevel >= 3);
		this.mProfiteeringBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ProfiteeringLevel >= 1);
		this.mProfiteeringBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ProfiteeringLevel >= 2);
		this.mProfiteeringBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.ProfiteeringLevel >= 3);
		this.mMerchantsBtn0.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.MerchantsLevel >= 1);
		this.mMerchantsBtn1.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.MerchantsLevel >= 2);
		this.mMerchantsBtn2.transform.Find("Unlocked").GetComponent<Image>().enabled = (this.mBuildingDetails.MerchantsLevel >= 3);
		// Text is refreshed last so it reflects the levels just applied.
		this.UpdateText();
	}

	/// <summary>
	/// Nothing here caps the level. Afterwards SetUpgrades makes clickable only the step whose
	/// index equals the new level, and only if the building level reaches that step's column.
	/// </summary>
	public void ConnectionsUpgradeButton()
	{
		this.mBuildingDetails.ConnectionsLevel++;
		this.SetUpgrades();
	}

	public void HagglingUpgradeButton()
	{
		this.mBuildingDetails.HagglingLevel++;
		this.SetUpgrades();
	}

	public void ProfiteeringUpgradeButton()
	{
		this.mBuildingDetails.ProfiteeringLevel++;
		this.SetUpgrades();
	}

	public void MerchantsUpgradeButton()
	{
		this.mBuildingDetails.MerchantsLevel++;
		this.SetUpgrades();
	}

	/// <summary>
	/// WorkerToReplace is cleared before hiding. The screen is then hidden through the guild UI
	/// manager with GUILD_MARKET and false, not by deactivating itself directly.
	/// </summary>
	public void OnCloseButtonClicked()
	{
		this.mBuildingDetails.WorkerToReplace = null;
		this.mGuildUiManager.ShowUiScreen(GuildBuildingsType.GUILD_MARKET, false);
	}

	/// <summary>
	/// Each screen instance creates its own MarketDetails. Every level read or changed here lives
	/// in this object.
	/// </summary>
	private MarketDetails mBuildingDetails = new MarketDetails();

	private Text mLevelText;

	private Text mEfficiencyText;

	private Text mNameText;

	private Text mDurabilityText;

	/// <summary>
	/// Both arrays hold exactly three entries, which matches the 0..2 loop in Awake and the three
	/// hire slots per job.
	/// </summary>
	private Text[] mMerchantNames = new Text[3];

	private Text[] mTraderNames = new Text[3];

	private Text mMerchantText0;

	private Text mMerchantText1;

	private Text mMerchantText2;

	private Text mTraderText0;

	private Text mTraderText1;

	private Text mTraderText2;

	private Button mConnectionsBtn0;

	private Button mConnectionsBtn1;

	private Button mConnectionsBtn2;

	private Button mHagglingBtn0;

	private Button mHagglingBtn1;

	private Button mHagglingBtn2;

	private Button mProfiteeringBtn0;

	private Button mProfiteeringBtn1;

	private Button mProfiteeringBtn2;

	private Button mMerchantsBtn0;

	private Button mMerchantsBtn1;

	private Button mMerchantsBtn2;

	/// <summary>
	/// Hire buttons by slot, enabled per building level in SetUpgrades.
	/// </summary>
	private Button mHireMerchantButton0;

	private Button mHireMerchantButton1;

	private Button mHireMerchantButton2;

	private Button mTraderButton0;

	private Button mTraderButton1;

	private Button mTraderButton2;
}
