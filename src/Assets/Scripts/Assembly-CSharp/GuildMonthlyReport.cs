/*
 * Builds and displays the guild's monthly council report. GenerateMonthlyReport is static and
 * fills GuildManager.Instance.CurrentMonthlyData in place. It first picks one status per council
 * role from guild, realm and house state, then turns each status into a random council suggestion
 * text that is not on cooldown. It substitutes house or city IDs into the text's placeholders, and
 * it is not tied to any screen instance. The MonoBehaviour side switches between the Overview and
 * Finances panels and writes battlemaster details into the Info text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMonthlyReport : MonoBehaviour
{
	/// <summary>
	/// Sets the header, clears the info box and opens on the overview panel, so the screen never
	/// starts with both panels visible.
	/// </summary>
	public void Awake()
	{
		this.HeaderText.SetText(ScriptLocalization.tio_MonthlyReport);
		this.Info.SetText("");
		this.OnOverviewPressed();
	}

	/// <summary>
	/// Overview and Finances are mutually exclusive: each button handler enables one panel and
	/// disables the other.
	/// </summary>
	public void OnOverviewPressed()
	{
		this.Overview.gameObject.SetActive(true);
		this.Finances.gameObject.SetActive(false);
	}

	public void OnFinancesPressed()
	{
		this.Finances.gameObject.SetActive(true);
		this.Overview.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds a multi-line description of the current battlemaster in Info, or shows the localized
	/// "none" text when no battlemaster is seated.
	/// </summary>
	public void ShowBattlemasterInfo()
	{
		GuildCouncilBattlemaster battlemaster = GuildManager.Instance.GuildCouncil.Battlemaster;
		if (battlemaster != null)
		{
			string text = "Battlemaster\nName : " + battlemaster.FirstLastName + "\n" + battlemaster.Description;
			// Age treats 120 days as one year, e.g. 2400 days since BirthDate gives "20 Years
			// Old".
			text = text + ((WorldInfo.Instance.CurrentDaySinceStartOfTime - battlemaster.BirthDate) / 120).ToString() + " Years Old\n";
			text += ((battlemaster.Sex == SexEnum.MALE) ? "Male" : "Female");
			// XpRate is stored as a fraction and shown as a percentage, e.g. 0.25 becomes "+25% XP
			// Rate".
			text = string.Concat(new object[]
			{
				text,
				"\n+",
				battlemaster.XpRate * 100f,
				"% XP Rate\n"
			});
			// Only chooses singular or plural wording for the same count; the same applies to the
			// recruits line below.
			if (battlemaster.ExtraTraitsToRevealFromRecruits == 1)
			{
				text = text + battlemaster.ExtraTraitsToRevealFromRecruits.ToString() + " hidden trait revealed from potential recruits\n";
			}
			else
			{
				text = text + battlemaster.ExtraTraitsToRevealFromRecruits.ToString() + " hidden traits revealed from potential recruits\n";
			}
			if (battlemaster.ExtraRecruitsInCities == 1)
			{
				text = string.Concat(new object[]
				{
					text,
					"Up to ",
					battlemaster.ExtraRecruitsInCities,
					" additional recruit found in cities\n"
				});
			}
			else
			{
				text = string.Concat(new object[]
				{
					text,
					"Up to ",
					battlemaster.ExtraRecruitsInCities,
					" additional recruits found in cities\n"
				});
			}
			text += "\nTraits To Teach Guild Members\n";
			// Lists every Development trait the battlemaster holds, then one line per character
			// currently learning a trait and one per character removing one.
			for (int i = 0; i < battlemaster.Traits[CharacterTraitCategory.Development].Count; i++)
			{
				text = text + battlemaster.Traits[CharacterTraitCategory.Development][i].ToString() + "\n";
			}
			for (int j = 0; j < battlemaster.CharactersLearningTraits.Count; j++)
			{
				text = text + "学习 " + battlemaster.CharactersLearningTraits[j].Trait.ToString() + " 特质 : " + battlemaster.CharactersLearningTraits[j].Character.CharacterInfo.FirstLastName + "\n";
			}
			for (int k = 0; k < battlemaster.CharactersRemovingTraits.Count; k++)
			{
				text = text + "移除 " + battlemaster.CharactersRemovingTraits[k].Trait.ToString() + " 特质 : " + battlemaster.CharactersRemovingTraits[k].Character.CharacterInfo.FirstLastName + "\n";
			}
			this.Info.SetText(text);
			return;
		}
		this.Info.SetText(ScriptLocalization.tio_BattleMasterNone);
	}

	/// <summary>
	/// Destroys the whole report GameObject, including both panels.
	/// </summary>
	public void CloseScreen()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Returns the same CurrentMonthlyData instance it mutates. Each role's suggestion is only
	/// chosen when that council seat is filled; otherwise its enum is left untouched, and TOTAL
	/// there skips text selection below. Also puts shown suggestions on cooldown by writing
	/// NextDayAvailable on shared CouncilSuggestion data.
	/// </summary>
	public static GuildMonthlyReportData GenerateMonthlyReport()
	{
		// Pre-creates an empty argument list for status values 0 through 29, so later Add calls
		// and index reads need no key check. Lists are only filled for the statuses that carry
		// house or city IDs.
		Dictionary<GuildReportStatus, List<string>> suggestionArgs = new Dictionary<GuildReportStatus, List<string>>();
		int statusCount = 30;
		for (int i = 0; i < statusCount; i++)
		{
			suggestionArgs[(GuildReportStatus)i] = new List<string>();
		}
		int currentDaySinceStartOfTime = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		GuildManager instance = GuildManager.Instance;
		IList<BaseClass> roster = instance.GetRoster();
		GuildMonthlyReportData currentMonthlyData = GuildManager.Instance.CurrentMonthlyData;
		currentMonthlyData.Day = currentDaySinceStartOfTime;
		currentMonthlyData.TotalGold = instance.Gold;
		// Average used by the two profit checks below; its meaning depends on
		// GuildManager.GetAverageProfits.
		float averageProfits = instance.GetAverageProfits(5);
		// Adviser status is a priority chain: the first true condition wins, so low gold outranks
		// every missing council seat, and so on down to the general tip.
		if (instance.Gold < GuildManager.Instance.GoldSpentThisMonth)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.LOW_GOLD;
		}
		else if (instance.GuildCouncil.Battlemaster == null)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_BATTLEMASTER;
		}
		else if (instance.GuildCouncil.Emissary == null)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_EMISSARY;
		}
		else if (instance.GuildCouncil.Spymaster == null)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.NEED_SPYMASTER;
		}
		else if (instance.GetAllActiveQuests().Count <= 2)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.FEW_QUESTS;
		}
		else if ((float)instance.GetUnitsLowOnLoyalty().Count >= (float)roster.Count * 0.2f)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.LOW_LOYALTY;
		}
		else if (instance.Upgrades.PerkPoints > 2)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.UNSPENT_RENOWN;
		}
		else if ((float)instance.GoldReceivedThisMonth < averageProfits)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.BELOW_AVG_PROFITS;
		}
		else if ((float)instance.GoldReceivedThisMonth > averageProfits * 1.5f)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ABOVE_AVG_PROFITS;
		}
		else
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ADVISER_GENERAL_TIP;
		}
		// Battlemaster analysis tallies archetypes, injured units and idle units over the roster,
		// then applies its own priority chain.
		if (instance.GuildCouncil.Battlemaster != null)
		{
			int offenseCount = 0;
			int tankCount = 0;
			int supportCount = 0;
			int injuredCount = 0;
			bool hasIdleUnit = false;
			foreach (BaseClass unit in instance.GetRoster())
			{
				// Archetypes other than OFFENSE, TANK and SUPPORT are not counted toward any of
				// the three minimums.
				switch (unit.Archetype)
				{
				case ClassArchetype.OFFENSE:
					offenseCount++;
					break;
				case ClassArchetype.TANK:
					tankCount++;
					break;
				case ClassArchetype.SUPPORT:
					supportCount++;
					break;
				}
				// A unit counts once as injured if any body part has tier above zero; the break
				// stops double-counting the same unit.
				foreach (BodyPartInjuryTier injury in unit.GetInjuries())
				{
					if (injury.InjuryTier > 0)
					{
						injuredCount++;
						break;
					}
				}
				// A unit is idle when more than 120 days have passed since its last mission; one
				// idle unit is enough.
				if (currentDaySinceStartOfTime - unit.LastDayOfMission > 120)
				{
					hasIdleUnit = true;
				}
			}
			// Roster size is checked first, so a roster of 5 or fewer always yields LOW_UNITS
			// regardless of composition.
			if (roster.Count <= 5)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_UNITS;
			}
			else if (supportCount < 3)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_SUPPORTS;
			}
			else if (tankCount < 3)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_TANKS;
			}
			else if (offenseCount < 3)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.LOW_DPS;
			}
			else if (injuredCount > 5)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.INJURIES;
			}
			else if (instance.GetAllActiveQuests().Count > 0 && UnityEngine.Random.Range(0, 100) >= 75)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.SUGGEST_MISSION;
			}
			else if (hasIdleUnit)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.SUGGEST_UNIT_FOR_MISSION;
			}
			else
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.BATTLEMASTER_GENERAL_TIP;
			}
		}
		if (instance.GuildCouncil.Emissary != null)
		{
			// Emissary analysis counts friendly cities and houses, and finds the
			// longest-unassisted city and house. It also picks a possible king house and enemy
			// house by chance and looks for a war between two allies.
			int friendlyCityCount = 0;
			int friendlyHouseCount = 0;
			SimRulingHouse houseToAssist = null;
			CityDetails cityToAssist = null;
			// Tracks the earliest DayOfLastAssistance seen. A candidate must also be more than 240
			// days old, e.g. on day 1000 cities last helped on day 500 and 700 both qualify, and
			// the one at 500 is kept.
			int oldestAssistanceDay = currentDaySinceStartOfTime;
			foreach (CityDetails city in RealmSimManager.Instance.GetCities())
			{
				if (city.CitizenReputationOfGuild.Status > RelationshipStatus.NEUTRAL)
				{
					friendlyCityCount++;
				}
				if (oldestAssistanceDay > city.CitizenReputationOfGuild.DayOfLastAssistance && currentDaySinceStartOfTime > city.CitizenReputationOfGuild.DayOfLastAssistance + 240)
				{
					oldestAssistanceDay = city.CitizenReputationOfGuild.DayOfLastAssistance;
					cityToAssist = city;
				}
			}
			// Reset so house selection starts fresh instead of needing to beat the oldest city.
			oldestAssistanceDay = currentDaySinceStartOfTime;
			SimRulingHouse powerfulHouse = null;
			SimRulingHouse enemyHouse = null;
			WarObject conflictingWar = null;
			List<SimRulingHouse> alliedHouses = new List<SimRulingHouse>();
			foreach (SimRulingHouse house in SimHouseDataManager.Instance.GetActiveHouses())
			{
				if (house.GuildReputation.Status > RelationshipStatus.NEUTRAL)
				{
					friendlyHouseCount++;
					alliedHouses.Add(house);
				}
				if (oldestAssistanceDay > house.GuildReputation.DayOfLastAssistance && currentDaySinceStartOfTime > house.GuildReputation.DayOfLastAssistance + 240)
				{
					oldestAssistanceDay = house.GuildReputation.DayOfLastAssistance;
					houseToAssist = house;
				}
				// Roll passes for values 76 to 99, a 24% chance per qualifying king house; later
				// houses that pass overwrite earlier ones, so the last passing house is kept.
				if (house.IsKing && house.GuildReputation.DayOfLastAssistance > 10000 && UnityEngine.Random.Range(0, 100) > 75)
				{
					powerfulHouse = house;
				}
				// Candidates are below NEUTRAL but with reputation above -20. The roll passes for
				// 61 to 99, a 39% chance each, and the last passing house wins.
				if (house.GuildReputation.Status < RelationshipStatus.NEUTRAL && house.GuildReputation.Reputation > -20f && UnityEngine.Random.Range(0, 100) > 60)
				{
					enemyHouse = house;
				}
			}
			// Finds the first active war with an allied house on both sides and records that
			// attacker and defender as arguments 0 and 1. The flag breaks out of all three loops
			// after the first match.
			for (int j = 0; j < RealmSimManager.Instance.ActiveWars.Count; j++)
			{
				WarObject war = RealmSimManager.Instance.ActiveWars[j];
				bool foundConflict = false;
				foreach (SimRulingHouse attacker in war.AttackerSide)
				{
					if (alliedHouses.Contains(attacker))
					{
						foreach (SimRulingHouse defender in war.DefenderSide)
						{
							if (alliedHouses.Contains(defender))
							{
								foundConflict = true;
								conflictingWar = war;
								suggestionArgs[GuildReportStatus.CONFLICTING_ALLIES_IN_WAR].Add(attacker.UniqueHouseId);
								suggestionArgs[GuildReportStatus.CONFLICTING_ALLIES_IN_WAR].Add(defender.UniqueHouseId);
								break;
							}
						}
					}
					if (foundConflict)
					{
						break;
					}
				}
				if (foundConflict)
				{
					break;
				}
			}
			// Emissary priority: under 5 combined friendly houses and cities wins first, then an
			// allied conflict, old allies, a powerful house, an enemy house, then the general tip.
			if (friendlyHouseCount + friendlyCityCount < 5)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.FEW_ALLIES;
			}
			else if (conflictingWar != null)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.CONFLICTING_ALLIES_IN_WAR;
			}
			else if (houseToAssist != null || cityToAssist != null)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.ASSIST_OLD_ALLIES;
				// Always adds exactly two entries, a house at index 0 and a city at index 1, with
				// a blank entry for whichever is missing, so the placeholder replacement below can
				// index both.
				if (houseToAssist != null)
				{
					suggestionArgs[GuildReportStatus.ASSIST_OLD_ALLIES].Add(houseToAssist.UniqueHouseId);
				}
				else
				{
					suggestionArgs[GuildReportStatus.ASSIST_OLD_ALLIES].Add("");
				}
				if (cityToAssist != null)
				{
					suggestionArgs[GuildReportStatus.ASSIST_OLD_ALLIES].Add(cityToAssist.UniqueId);
				}
				else
				{
					suggestionArgs[GuildReportStatus.ASSIST_OLD_ALLIES].Add("");
				}
			}
			else if (powerfulHouse != null)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.MAKE_POWERFUL_ALLIES;
				suggestionArgs[GuildReportStatus.MAKE_POWERFUL_ALLIES].Add(powerfulHouse.UniqueHouseId);
			}
			else if (enemyHouse != null)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES;
				suggestionArgs[GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES].Add(enemyHouse.UniqueHouseId);
			}
			else
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.EMISSARY_GENERAL_TIP;
			}
		}
		if (instance.GuildCouncil.Spymaster != null)
		{
			// Scans ordered faction pairs and stops at the first pair whose lieges are at
			// SEETHING_HATRED, storing exactly two houses.
			List<SimRulingHouse> warringHouses = new List<SimRulingHouse>();
			for (int k = 0; k < SimHouseDataManager.Instance.Factions.Count; k++)
			{
				SimFaction faction = SimHouseDataManager.Instance.Factions[k];
				for (int l = 0; l < SimHouseDataManager.Instance.Factions.Count; l++)
				{
					SimFaction otherFaction = SimHouseDataManager.Instance.Factions[l];
					if (otherFaction != faction && SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(faction.Liege, otherFaction.Liege).GetRelationshipStatus() == HouseRelationship.SEETHING_HATRED)
					{
						warringHouses.Add(faction.Liege);
						warringHouses.Add(otherFaction.Liege);
						break;
					}
				}
				if (warringHouses.Count > 0)
				{
					break;
				}
			}
			// Roll passes for 81 to 99, a 19% chance. warringHouses then holds the two lieges used
			// as arguments 0 and 1.
			if (warringHouses.Count > 0 && UnityEngine.Random.Range(0, 100) > 80)
			{
				currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES;
				suggestionArgs[GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES].Add(warringHouses[0].UniqueHouseId);
				suggestionArgs[GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES].Add(warringHouses[1].UniqueHouseId);
			}
			else
			{
				currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.SPYMASTER_GENERAL_TIP;
			}
		}
		// For each role, keeps the suggestions for its status whose NextDayAvailable is strictly
		// before today; if none remain, switches to that role's general tip. The general tip pool
		// needs at least one available entry, since ElementAt on an empty sequence throws.
		IEnumerable<CouncilSuggestion> enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.AdviserSuggestionEnum]
		where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
		select p;
		if (enumerable.Count<CouncilSuggestion>() == 0)
		{
			currentMonthlyData.AdviserSuggestionEnum = GuildReportStatus.ADVISER_GENERAL_TIP;
			enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.AdviserSuggestionEnum]
			where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
			select p;
		}
		// The query is lazy, so Count and ElementAt each re-run the filter. The chosen entry is
		// then put on cooldown until today plus DelayUntilRepeat.
		CouncilSuggestion councilSuggestion = enumerable.ElementAt(UnityEngine.Random.Range(0, enumerable.Count<CouncilSuggestion>()));
		councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
		currentMonthlyData.AdviserSuggestion = councilSuggestion.Text;
		// TOTAL means no battlemaster evaluation happened this run, so no suggestion text is
		// chosen.
		if (currentMonthlyData.BattlemasterSuggestionEnum != GuildReportStatus.TOTAL)
		{
			enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.BattlemasterSuggestionEnum]
			where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
			select p;
			if (enumerable.Count<CouncilSuggestion>() == 0)
			{
				currentMonthlyData.BattlemasterSuggestionEnum = GuildReportStatus.BATTLEMASTER_GENERAL_TIP;
				enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.BattlemasterSuggestionEnum]
				where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
				select p;
			}
			councilSuggestion = enumerable.ElementAt(UnityEngine.Random.Range(0, enumerable.Count<CouncilSuggestion>()));
			councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
			currentMonthlyData.BattlemasterSuggestion = councilSuggestion.Text;
		}
		if (currentMonthlyData.EmissarySuggestionEnum != GuildReportStatus.TOTAL)
		{
			enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.EmissarySuggestionEnum]
			where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
			select p;
			if (enumerable.Count<CouncilSuggestion>() == 0)
			{
				currentMonthlyData.EmissarySuggestionEnum = GuildReportStatus.EMISSARY_GENERAL_TIP;
				enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.EmissarySuggestionEnum]
				where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
				select p;
			}
			councilSuggestion = enumerable.ElementAt(UnityEngine.Random.Range(0, enumerable.Count<CouncilSuggestion>()));
			councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
			currentMonthlyData.EmissarySuggestion = councilSuggestion.Text;
			// Replaces placeholders only for statuses that stored arguments. If the status fell
			// back to the general tip, no case matches and the text is left as is.
			switch (currentMonthlyData.EmissarySuggestionEnum)
			{
			case GuildReportStatus.CONFLICTING_ALLIES_IN_WAR:
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][0]);
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName2]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][1]);
				break;
			case GuildReportStatus.MAKE_FRIENDS_FROM_ENEMIES:
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][0]);
				break;
			case GuildReportStatus.MAKE_POWERFUL_ALLIES:
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][0]);
				break;
			case GuildReportStatus.ASSIST_OLD_ALLIES:
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[houseName]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][0]);
				currentMonthlyData.EmissarySuggestion = currentMonthlyData.EmissarySuggestion.Replace("[cityName]", suggestionArgs[currentMonthlyData.EmissarySuggestionEnum][1]);
				break;
			}
		}
		if (currentMonthlyData.SpymasterSuggestionEnum != GuildReportStatus.TOTAL)
		{
			enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.SpymasterSuggestionEnum]
			where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
			select p;
			if (enumerable.Count<CouncilSuggestion>() == 0)
			{
				currentMonthlyData.SpymasterSuggestionEnum = GuildReportStatus.SPYMASTER_GENERAL_TIP;
				enumerable = from p in DynamicDataManager.Instance.CouncilSuggestions[currentMonthlyData.SpymasterSuggestionEnum]
				where WorldInfo.Instance.CurrentDaySinceStartOfTime > p.NextDayAvailable
				select p;
			}
			councilSuggestion = enumerable.ElementAt(UnityEngine.Random.Range(0, enumerable.Count<CouncilSuggestion>()));
			councilSuggestion.NextDayAvailable = WorldInfo.Instance.CurrentDaySinceStartOfTime + councilSuggestion.DelayUntilRepeat;
			currentMonthlyData.SpymasterSuggestion = councilSuggestion.Text;
			// Spymaster text takes the two lieges stored at indices 0 and 1 for
			// FORCE_WAR_BETWEEN_HOUSES.
			if (currentMonthlyData.SpymasterSuggestionEnum == GuildReportStatus.FORCE_WAR_BETWEEN_HOUSES)
			{
				currentMonthlyData.SpymasterSuggestion = currentMonthlyData.SpymasterSuggestion.Replace("[houseName]", suggestionArgs[currentMonthlyData.SpymasterSuggestionEnum][0]);
				currentMonthlyData.SpymasterSuggestion = currentMonthlyData.SpymasterSuggestion.Replace("[houseName2]", suggestionArgs[currentMonthlyData.SpymasterSuggestionEnum][1]);
			}
		}
		return currentMonthlyData;
	}

	/// <summary>
	/// Panel shown by OnOverviewPressed; it is disabled whenever Finances is shown.
	/// </summary>
	public GuildMonthlyReportOverview Overview;

	public GuildMonthlyReportFinances Finances;

	/// <summary>
	/// Target for ShowBattlemasterInfo; cleared in Awake.
	/// </summary>
	public TextMeshProUGUI Info;

	public TextMeshProUGUI HeaderText;

	public Button OverviewButton;

	public Button FinancesButton;
}
