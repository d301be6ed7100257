/*
 * Holds a hired character's contract terms (length, remaining time, base salary, hire date,
 * sign-on bonus) and formats the remaining time for display. The salary shown to the player is the
 * stored base scaled by the guild's upgrade salary multiplier. The static methods price a new
 * contract: age, trait adjustments and a level table are summed, lifted to a floor based on level
 * and age, then scaled by the difficulty's contract cost multiplier. SaveData and LoadData stream
 * four fields in a fixed order.
 */
using UnityEngine;
public class CharacterContract
{
	/// <summary>
	/// Both lengths default to 30, and the full constructor sets them equal; RemainingContractTime
	/// is the value the display properties divide into years of four units.
	/// </summary>
	public int ContractLength = 30;

	public int RemainingContractTime = 30;

	private int mYearlySalary = 100;

	public int HireDate = -1;

	public int SignOnBonus;

	public int YearlySalaryAfterPerks
	{
		get
		{
			// Example: a base of 100 with a salary cost multiplier of 0.9 gives 90; the multiplier
			// is read on every access, so the result follows the current upgrades.
			return Utility.RoundToInt((float)YearlySalaryBase * GuildManager.Instance.Upgrades.GetSalaryCosts());
		}
	}

	public int YearlySalaryBase
	{
		get
		{
			return mYearlySalary;
		}
	}

	public void SetSalary(int amount)
	{
		mYearlySalary = amount;
	}

	public int RemainingDaysUntilPayment
	{
		get
		{
			// Example: with CurrentDay 10 and two units remaining this gives (30 - 10 + 30 + 1) %
			// 120 = 51 days.
			return (30 - WorldInfo.Instance.CurrentDay + (RemainingContractTime - 1) * 30 + 1) % 120;
		}
	}

	public string YearlySalaryDisplay
	{
		get
		{
			return YearlySalaryAfterPerks + Utility.CoinAbbrev;
		}
	}

	public string ContractMonthsRemainingDisplay
	{
		get
		{
			if (RemainingContractTime <= 4)
			{
				return RemainingContractTime + ((RemainingContractTime != 1) ? " months" : " month");
			}
			// RemainingContractTime / 4 is integer division, so FloorToInt only ever receives a
			// whole number; 6 gives one year with a remainder of 2, shown as "1 year 2 months",
			// while 8 gives "2 years".
			int num = Mathf.FloorToInt(RemainingContractTime / 4);
			int num2 = RemainingContractTime % 4;
			string text = num + ((num != 1) ? " years" : " year");
			if (num2 == 0)
			{
				return text;
			}
			if (num2 == 4)
			{
				return "1 year";
			}
			return text + " " + num2 + ((num2 != 1) ? " months" : " month");
		}
	}

	public string ContractMonthsRemainingDisplayShort
	{
		get
		{
			// Anything up to four units shows as zero years; above that the result is only the
			// whole-year count, so 7 shows "1y" and the leftover units are dropped.
			if (RemainingContractTime <= 4)
			{
				return "0y";
			}
			int num = Mathf.FloorToInt(RemainingContractTime / 4);
			int num2 = RemainingContractTime % 4;
			string result = num + ((num != 1) ? "y" : "y");
			if (num2 == 4)
			{
				return "1y";
			}
			return result;
		}
	}

	public CharacterContract()
	{
	}

	public CharacterContract(int length, int salary, int hireDate, int signOnBonus = 0)
	{
		ContractLength = (RemainingContractTime = length);
		mYearlySalary = salary;
		HireDate = hireDate;
		SignOnBonus = signOnBonus;
	}

	public static int CalculateBaseSalary(BaseClass character)
	{
		// Age contributes a quarter of its value, rounded, so a 24-year-old starts at 6.
		int num2 = Utility.RoundToInt((float)character.CharacterInfo.GetAge() * 0.25f);
		int num3 = 0;
		// Each listed trait adds a fixed amount, positive or negative; traits not named in the
		// switch add nothing.
		foreach (CharacterTraitObject trait in character.GetTraits())
		{
			CharacterTrait traitEnum = trait.TraitEnum;
			switch (traitEnum)
			{
			case CharacterTrait.Vigilant:
				num3 += 6;
				break;
			case CharacterTrait.FitnessFreak:
				num3 += 10;
				break;
			case CharacterTrait.Giant:
				num3 += 2;
				break;
			case CharacterTrait.Swift:
				num3 += 3;
				break;
			case CharacterTrait.Miracle:
				num3 += 10;
				break;
			case CharacterTrait.SharpMinded:
				num3 += 10;
				break;
			case CharacterTrait.Lifer:
				num3 += 6;
				break;
			case CharacterTrait.MidasTouch:
				num3 += 3;
				break;
			case CharacterTrait.WorkHorse:
				num3 += 3;
				break;
			case CharacterTrait.Dutiful:
				num3 += 3;
				break;
			case CharacterTrait.EagleEyes:
				num3 += 3;
				break;
			case CharacterTrait.ProblemSolver:
				num3 += 3;
				break;
			case CharacterTrait.Tactician:
				num3 += 6;
				break;
			case CharacterTrait.Coordinated:
				num3 += 6;
				break;
			case CharacterTrait.Nimble:
				num3 += 6;
				break;
			case CharacterTrait.Headstrong:
				num3 += 6;
				break;
			case CharacterTrait.ReadyForAction:
				num3 += 6;
				break;
			case CharacterTrait.FortifiedGuard:
				num3 += 10;
				break;
			case CharacterTrait.KeenEye:
				num3 += 3;
				break;
			case CharacterTrait.InspirationalLeader:
				num3 += 10;
				break;
			case CharacterTrait.CorneredBeast:
				num3 += 3;
				break;
			case CharacterTrait.SurvivalInstinct:
				num3 += 10;
				break;
			case CharacterTrait.Fortitude:
				num3 += 10;
				break;
			case CharacterTrait.IronWill:
				num3 += 10;
				break;
			case CharacterTrait.DamageControl:
				num3 += 3;
				break;
			case CharacterTrait.CalculatedApproach:
				num3 += 3;
				break;
			case CharacterTrait.Impatient:
				num3 += -3;
				break;
			case CharacterTrait.Narcolepsy:
				num3 += -3;
				break;
			case CharacterTrait.HardOfHearing:
				num3 += -6;
				break;
			case CharacterTrait.Antisocial:
				num3 += -3;
				break;
			case CharacterTrait.Disloyal:
				num3 += -3;
				break;
			case CharacterTrait.Hemopheliac:
				num3 += -6;
				break;
			case CharacterTrait.Frail:
				num3 += -10;
				break;
			case CharacterTrait.Hesitant:
				num3 += -3;
				break;
			case CharacterTrait.Sluggish:
				num3 += -6;
				break;
			case CharacterTrait.EyeLoss:
				num3 += -10;
				break;
			case CharacterTrait.EarLoss:
				num3 += -3;
				break;
			case CharacterTrait.Blind:
				// Blind is the only case that looks at another trait: with HeightenedSenses it
				// adds 10 instead of subtracting 25.
				if (character.HasTrait(CharacterTrait.HeightenedSenses))
				{
					num3 += 10;
				}
				else
				{
					num3 += -25;
				}
				break;
			case CharacterTrait.Deaf:
				num3 += 6;
				break;
			case CharacterTrait.Sickly:
				num3 += -10;
				break;
			case CharacterTrait.Clausterphobic:
				num3 += -6;
				break;
			case CharacterTrait.Anemic:
				num3 += -6;
				break;
			case CharacterTrait.Clumsy:
				num3 += -6;
				break;
			case CharacterTrait.UnhealthyLifestyle:
				num3 += -10;
				break;
			case CharacterTrait.Dullard:
				num3 += -6;
				break;
			case CharacterTrait.Asthmatic:
				num3 += -3;
				break;
			case CharacterTrait.FearOfOutlaws:
				num3 += -3;
				break;
			case CharacterTrait.FearOfMages:
				num3 += -3;
				break;
			case CharacterTrait.FearOfNecromancers:
				num3 += -3;
				break;
			case CharacterTrait.FearOfUndead:
				num3 += -3;
				break;
			case CharacterTrait.FearOfWraiths:
				num3 += -3;
				break;
			case CharacterTrait.FearOfDemons:
				num3 += -3;
				break;
			case CharacterTrait.FearOfBlighted:
				num3 += -3;
				break;
			case CharacterTrait.FearOfCreatures:
				num3 += -3;
				break;
			case CharacterTrait.FearOfAuthority:
				num3 += -3;
				break;
			case CharacterTrait.Blighted:
				num3 += -30;
				break;
			case CharacterTrait.Sick:
				num3 += -3;
				break;
			case CharacterTrait.Plague:
				num3 += -6;
				break;
			case CharacterTrait.HeavyHanded:
				num3 += 4;
				break;
			case CharacterTrait.Reckless:
				num3 += 20;
				break;
			case CharacterTrait.Evasive:
				num3 += 2;
				break;
			case CharacterTrait.ShortStature:
				num3 += 2;
				break;
			case CharacterTrait.LoneWolf:
				num3 += 4;
				break;
			case CharacterTrait.TunnelVision:
				num3 += 2;
				break;
			case CharacterTrait.Overconfidence:
				num3 += 2;
				break;
			case CharacterTrait.FlashInThePan:
				num3 += 6;
				break;
			case CharacterTrait.Hasty:
				num3 += 2;
				break;
			case CharacterTrait.Faithless:
				num3 += -6;
				break;
			}
		}
		num2 += num3;
		num2 += GetSalaryBonusBasedOnLevel(character.CurrentCharacterLevel);
		// Worked example: age 24 (6), plus Vigilant and Frail (6 - 10 = -4), plus level 2 (135),
		// totals 137; the floor is (6 + 20) * 4 = 104, so 137 stands and is then multiplied by the
		// difficulty's multiplier, staying 137 at 1.0.
		return Utility.RoundToInt((float)GetMinSalarForCharacterBasedOnLevel(character, num2) * SystemsManager.Instance.DifficultyOptions.ContractCostMultiplier);
	}

	/// <summary>
	/// Looks up a per-level amount and triples it, so level 5 yields 300; level 0 yields 0, and any
	/// other level outside 1 to 20, negatives included, takes the level-20 value, giving 1650.
	/// </summary>
	public static int GetSalaryBonusBasedOnLevel(int level)
	{
		int num = 0;
		switch (level)
		{
		case 1:
			num = 35;
			break;
		case 2:
			num = 45;
			break;
		case 3:
			num = 65;
			break;
		case 4:
			num = 80;
			break;
		case 5:
			num = 100;
			break;
		case 6:
			num = 120;
			break;
		case 7:
			num = 150;
			break;
		case 8:
			num = 180;
			break;
		case 9:
			num = 200;
			break;
		case 10:
			num = 215;
			break;
		case 11:
			num = 235;
			break;
		case 12:
			num = 260;
			break;
		case 13:
			num = 290;
			break;
		case 14:
			num = 305;
			break;
		case 15:
			num = 325;
			break;
		case 16:
			num = 350;
			break;
		case 17:
			num = 400;
			break;
		case 18:
			num = 450;
			break;
		case 19:
			num = 500;
			break;
		case 20:
			num = 550;
			break;
		case 0:
			break;
		default:
			num = 550;
			break;
		}
		return num * 3;
	}

	public static int GetMinSalarForCharacterBasedOnLevel(BaseClass bc, int salary)
	{
		// The floor is four times the sum of the rounded quarter age and ten per level; the larger
		// of that floor and the given salary is returned.
		return Utility.RoundToInt(Mathf.Max((float)(Utility.RoundToInt((float)bc.CharacterInfo.GetAge() * 0.25f) + (float)bc.CurrentCharacterLevel * 10f) * 4f, salary));
	}

	public void SaveData(ES2Writer writer)
	{
		// Only these four fields are written, and LoadData must read them back in the same order;
		// SignOnBonus is not part of the stream.
		writer.Write(ContractLength);
		writer.Write(RemainingContractTime);
		writer.Write(mYearlySalary);
		writer.Write(HireDate);
	}

	public void LoadData(ES2Reader reader)
	{
		ContractLength = reader.Read<int>();
		RemainingContractTime = reader.Read<int>();
		mYearlySalary = reader.Read<int>();
		HireDate = reader.Read<int>();
	}

	public static void ContractExpired(BaseClass bc)
	{
	}
}
