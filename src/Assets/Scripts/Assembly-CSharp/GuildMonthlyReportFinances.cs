/*
 * Fills the finance panel from GuildManager's latest monthly report. Income, expense and total
 * figures are written as parallel newline-separated columns, labels in one text and numbers in the
 * other. It then instantiates one salary row per roster member under SalaryListTransform. When
 * there is no latest report, nothing is written.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildMonthlyReportFinances : MonoBehaviour
{
	/// <summary>
	/// Headers are localized; the figures themselves are filled once here, since nothing else in
	/// this class calls UpdateFinances.
	/// </summary>
	public void Awake()
	{
		this.SalariesHeader.SetText(ScriptLocalization.tio_Salaries);
		this.IncomeHeader.SetText(ScriptLocalization.tio_Income);
		this.ExpensesHeader.SetText(ScriptLocalization.tio_Expenses);
		this.UpdateFinances();
	}

	public void UpdateFinances()
	{
		GuildMonthlyReportData latestMonthlyReport = GuildManager.Instance.GetLatestMonthlyReport();
		if (latestMonthlyReport != null)
		{
			int baseIncome = latestMonthlyReport.BaseIncome;
			int missionIncome = latestMonthlyReport.MissionIncome;
			int goldLooted = latestMonthlyReport.GoldLooted;
			int goldStolen = latestMonthlyReport.GoldStolen;
			int soldItemsGold = latestMonthlyReport.SoldItemsGold;
			// Title lines and value lines must stay in the same order and count, since each label
			// is matched to its number only by line position.
			this.IncomeTitles.SetText("Base Income:\nMission Rewards:\nLooted:\nStolen:\nSold Items:\nMiscellaneous:");
			this.IncomeValues.SetText(string.Concat(new object[]
			{
				baseIncome,
				"\n",
				missionIncome,
				"\n",
				goldLooted,
				"\n",
				goldStolen,
				"\n",
				soldItemsGold,
				"\n",
				latestMonthlyReport.MiscIncome
			}));
			int salaryCosts = latestMonthlyReport.SalaryCosts;
			int salaryBonusCosts = latestMonthlyReport.SalaryBonusCosts;
			int councilCosts = latestMonthlyReport.CouncilCosts;
			int goldSpentOnItems = latestMonthlyReport.GoldSpentOnItems;
			int infirmaryCosts = latestMonthlyReport.InfirmaryCosts;
			int travelCosts = latestMonthlyReport.TravelCosts;
			int miscExpenses = latestMonthlyReport.MiscExpenses;
			this.ExpensesTitles.SetText("Salaries:\nSigning Bonuses:\nCouncil Salaries:\nItems Purchased:\nInfirmary Bills:\nTravel:\nMiscellaneous:");
			this.ExpensesValues.SetText(string.Concat(new object[]
			{
				salaryCosts,
				"\n",
				salaryBonusCosts,
				"\n",
				councilCosts,
				"\n",
				goldSpentOnItems,
				"\n",
				infirmaryCosts,
				"\n",
				travelCosts,
				"\n",
				miscExpenses
			}));
			this.TotalGold.SetText(latestMonthlyReport.TotalGold.ToString());
			this.ProfitGold.SetText(latestMonthlyReport.Profit.ToString());
			// Net shows Profit, which leaves out BoozeExpenses and DailyUpkeep just as the expense
			// total does.
			this.TotalsTitles.SetText("Monthly Income:\nMonthly Expenses:\nNet:");
			this.TotalsValues.SetText(string.Concat(new object[]
			{
				latestMonthlyReport.TotalGoldIncome,
				"\n",
				latestMonthlyReport.TotalGoldExpenses,
				"\n",
				latestMonthlyReport.Profit
			}));
			// Each call adds rows for the current roster to SalaryListTransform. The prefab needs
			// children named "Name" and "Salary" with TextMeshProUGUI components, or Find or
			// GetComponent returns null and SetText throws.
			foreach (BaseClass baseClass in GuildManager.Instance.GetRoster())
			{
				GameObject salaryItem = UnityEngine.Object.Instantiate<GameObject>(this.SalaryItemPrefab, Vector3.zero, Quaternion.identity);
				salaryItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().SetText(baseClass.CharacterInfo.FirstLastName);
				// Shows the contract's yearly salary display string, not the monthly SalaryCosts
				// total above.
				salaryItem.transform.Find("Salary").GetComponent<TextMeshProUGUI>().SetText(baseClass.Contract.YearlySalaryDisplay);
				salaryItem.transform.SetParent(this.SalaryListTransform);
			}
		}
	}

	public TextMeshProUGUI IncomeTitles;

	public TextMeshProUGUI IncomeValues;

	public TextMeshProUGUI ExpensesTitles;

	public TextMeshProUGUI ExpensesValues;

	public TextMeshProUGUI TotalsTitles;

	public TextMeshProUGUI TotalsValues;

	public TextMeshProUGUI TotalGold;

	public TextMeshProUGUI ProfitGold;

	public TextMeshProUGUI SalariesHeader;

	public TextMeshProUGUI IncomeHeader;

	public TextMeshProUGUI ExpensesHeader;

	public RectTransform SalaryListTransform;

	/// <summary>
	/// Template cloned once per roster member for the salary list.
	/// </summary>
	public GameObject SalaryItemPrefab;
}
