/*
 * Holds one month of guild figures: income and expense fields, a gold snapshot, quest counts and
 * the four council suggestion statuses and texts. Totals and profit are derived on read from the
 * stored fields. SaveData and LoadData serialize every field through ES2 in one fixed order, which
 * must match exactly between the two.
 */
using UnityEngine;

public class GuildMonthlyReportData
{
	/// <summary>
	/// Sum of the six income fields, e.g. 500 base + 300 mission + 100 looted + 0 stolen + 200 sold
	/// + 100 misc = 1200.
	/// </summary>
	public int TotalGoldIncome
	{
		get
		{
			return this.BaseIncome + this.MissionIncome + this.GoldLooted + this.GoldStolen + this.SoldItemsGold + this.MiscIncome;
		}
	}

	/// <summary>
	/// Sum of seven expense fields. BoozeExpenses and DailyUpkeep are stored and saved but not
	/// included in this total.
	/// </summary>
	public int TotalGoldExpenses
	{
		get
		{
			return this.GoldSpentOnItems + this.InfirmaryCosts + this.TravelCosts + this.CouncilCosts + this.MiscExpenses + this.SalaryCosts + this.SalaryBonusCosts;
		}
	}

	/// <summary>
	/// Negative when expenses exceed income, e.g. 1200 income and 1500 expenses give -300.
	/// </summary>
	public int Profit
	{
		get
		{
			return this.TotalGoldIncome - this.TotalGoldExpenses;
		}
	}

	/// <summary>
	/// Field order here must mirror LoadData exactly. Inserting or reordering a field on one side
	/// misaligns every later read, and data written before the change is read with the wrong
	/// layout.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		writer.Write<int>(this.Day);
		writer.Write<int>(this.BaseIncome);
		writer.Write<int>(this.MissionIncome);
		writer.Write<int>(this.GoldLooted);
		writer.Write<int>(this.GoldStolen);
		writer.Write<int>(this.SoldItemsGold);
		writer.Write<int>(this.MiscIncome);
		writer.Write<int>(this.GoldSpentOnItems);
		writer.Write<int>(this.InfirmaryCosts);
		writer.Write<int>(this.TravelCosts);
		writer.Write<int>(this.CouncilCosts);
		writer.Write<int>(this.MiscExpenses);
		writer.Write<int>(this.SalaryCosts);
		writer.Write<int>(this.SalaryBonusCosts);
		writer.Write<int>(this.BoozeExpenses);
		writer.Write<int>(this.DailyUpkeep);
		writer.Write<int>(this.TotalGold);
		writer.Write<int>(this.TotalRenownEarned);
		writer.Write<int>(this.GuildPointsEarned);
		writer.Write<GuildReportStatus>(this.AdviserSuggestionEnum);
		writer.Write<GuildReportStatus>(this.BattlemasterSuggestionEnum);
		writer.Write<GuildReportStatus>(this.EmissarySuggestionEnum);
		writer.Write<GuildReportStatus>(this.SpymasterSuggestionEnum);
		writer.Write<string>(this.AdviserSuggestion);
		writer.Write<string>(this.BattlemasterSuggestion);
		writer.Write<string>(this.EmissarySuggestion);
		writer.Write<string>(this.SpymasterSuggestion);
		writer.Write<int>(this.QuestsCompleted);
		writer.Write<int>(this.TotalAttemptedQuests);
		writer.Write<int>(this.QuestsAborted);
		writer.Write<int>(this.QuestsFailed);
	}

	/// <summary>
	/// Reads fields in the same sequence SaveData wrote them and overwrites every field, including
	/// the TOTAL defaults on the suggestion enums.
	/// </summary>
	public void LoadData(ES2Reader reader)
	{
		this.Day = reader.Read<int>();
		this.BaseIncome = reader.Read<int>();
		this.MissionIncome = reader.Read<int>();
		this.GoldLooted = reader.Read<int>();
		this.GoldStolen = reader.Read<int>();
		this.SoldItemsGold = reader.Read<int>();
		this.MiscIncome = reader.Read<int>();
		this.GoldSpentOnItems = reader.Read<int>();
		this.InfirmaryCosts = reader.Read<int>();
		this.TravelCosts = reader.Read<int>();
		this.CouncilCosts = reader.Read<int>();
		this.MiscExpenses = reader.Read<int>();
		this.SalaryCosts = reader.Read<int>();
		this.SalaryBonusCosts = reader.Read<int>();
		this.BoozeExpenses = reader.Read<int>();
		this.DailyUpkeep = reader.Read<int>();
		this.TotalGold = reader.Read<int>();
		this.TotalRenownEarned = reader.Read<int>();
		this.GuildPointsEarned = reader.Read<int>();
		this.AdviserSuggestionEnum = reader.Read<GuildReportStatus>();
		this.BattlemasterSuggestionEnum = reader.Read<GuildReportStatus>();
		this.EmissarySuggestionEnum = reader.Read<GuildReportStatus>();
		this.SpymasterSuggestionEnum = reader.Read<GuildReportStatus>();
		this.AdviserSuggestion = reader.Read<string>();
		this.BattlemasterSuggestion = reader.Read<string>();
		this.EmissarySuggestion = reader.Read<string>();
		this.SpymasterSuggestion = reader.Read<string>();
		this.QuestsCompleted = reader.Read<int>();
		this.TotalAttemptedQuests = reader.Read<int>();
		this.QuestsAborted = reader.Read<int>();
		this.QuestsFailed = reader.Read<int>();
	}

	/// <summary>
	/// Day on which GenerateMonthlyReport last filled this report.
	/// </summary>
	public int Day;

	public int BaseIncome;

	public int MissionIncome;

	public int GoldLooted;

	public int GoldStolen;

	public int SoldItemsGold;

	public int MiscIncome;

	public int GoldSpentOnItems;

	public int InfirmaryCosts;

	public int TravelCosts;

	public int CouncilCosts;

	public int MiscExpenses;

	public int SalaryCosts;

	public int SalaryBonusCosts;

	public int BoozeExpenses;

	public int DailyUpkeep;

	/// <summary>
	/// Guild gold at report time, copied from GuildManager.Gold rather than derived from income and
	/// expenses.
	/// </summary>
	public int TotalGold;

	public int TotalRenownEarned;

	public int GuildPointsEarned;

	public GuildReportStatus AdviserSuggestionEnum;

	/// <summary>
	/// TOTAL marks a council role that was not evaluated, so GenerateMonthlyReport picks no text
	/// for it; AdviserSuggestionEnum has no such default and is always set.
	/// </summary>
	public GuildReportStatus BattlemasterSuggestionEnum = GuildReportStatus.TOTAL;

	public GuildReportStatus EmissarySuggestionEnum = GuildReportStatus.TOTAL;

	public GuildReportStatus SpymasterSuggestionEnum = GuildReportStatus.TOTAL;

	public string AdviserSuggestion = "";

	public string BattlemasterSuggestion = "";

	public string EmissarySuggestion = "";

	public string SpymasterSuggestion = "";

	public int QuestsCompleted;

	public int TotalAttemptedQuests;

	public int QuestsAborted;

	public int QuestsFailed;
}
