/*
 * Adds player-only skill bookkeeping on top of BaseClass: how many abilities a rank allows, which
 * are unlocked, and which are flagged for combat. Skills live in the inherited mSkills list, and
 * unlocking and combat selection are flags on each PlayerSkill. Unless told AllLocked, Init
 * unlocks at least two starting skills, seeded by names stored through
 * ForceRequiredSkillsAtCreation, so that call must come before Init. ForceLevelUp grants one
 * level's XP and can then spend ability unlocks, attribute points and upgrade points at random.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Linq;
using Newtonsoft.Json;
using I2.Loc;

public class PlayerBaseClass : BaseClass
{
	/// <summary>
	/// Names of skills Init must unlock; the entry AllLocked makes Init skip unlocking altogether.
	/// </summary>
	protected List<string> RequiredSkillsAtCreation = new List<string>();

	/// <summary>
	/// Maps rank to allowed abilities, Novice 2 up to Master 6; any other rank gives 0.
	/// </summary>
	public int NumPotentialCombatAbilities
	{
		get
		{
			switch (Rank)
			{
				case CharacterRankEnum.Novice: return 2;
				case CharacterRankEnum.Journeyman: return 3;
				case CharacterRankEnum.Veteran: return 4;
				case CharacterRankEnum.Adept: return 5;
				case CharacterRankEnum.Master: return 6;
			}
			return 0;
		}
	}

	/// <summary>
	/// Also true while the rank allows more abilities than are unlocked, e.g. a Veteran with 3
	/// unlocked has 4 - 3 = 1 left.
	/// </summary>
	public override bool HasLevelUpPointsToSpend
	{
		get
		{
			return (base.HasLevelUpPointsToSpend || (NumPotentialCombatAbilities - NumAbilitiesUnlocked) > 0);
		}
	}


	public int NumAbilitiesUnlocked
	{
		get
		{
			int numUnlocked = 0;
			foreach (var skill in mSkills)
			{
				if (skill.IsPlayerSkill)
				{
					if ((skill as PlayerSkill).IsUnlocked)
					{
						numUnlocked += 1;
					}
				}
			}
			return numUnlocked;
		}
	}

	/// <summary>
	/// Same count as NumAbilitiesUnlocked but capped at MAX_ACTIVE_SKILLS, so 6 unlocked gives 4
	/// and 2 gives 2.
	/// </summary>
	public int NumActiveAbilitiesRequired
	{
		get
		{
			int numUnlocked = 0;
			foreach (var skill in mSkills)
			{
				if (skill.IsPlayerSkill)
				{
					if ((skill as PlayerSkill).IsUnlocked)
					{
						numUnlocked += 1;
					}
				}
			}
			return Mathf.Min(MAX_ACTIVE_SKILLS, numUnlocked);
		}
	}



	/// <summary>
	/// Only the cap above reads this field; GetCombatActiveSkills pads to a literal 4.
	/// </summary>
	public static int MAX_ACTIVE_SKILLS = 4;

	public List<BaseSkill> GetCombatActiveSkills()
	{
		return GetCombatActiveSkills( false );
	}

	/// <summary>
	/// Lists unlocked, combat-flagged player skills plus every non-player skill unless
	/// onlyPlayerSkills is set, in mSkills order. It also changes state by flagging skills and
	/// padding to four player entries, so callers such as RecoverRandomAbilityCharge can flag
	/// skills too.
	/// </summary>
	public List<BaseSkill> GetCombatActiveSkills(bool onlyPlayerSkills)
	{
		int numSelected = 0;
		List<BaseSkill> usedSkills = new List<BaseSkill>();
		int numSkillsUnlocked = 0;

		foreach (var skill in mSkills)
		{
			if (skill.IsPlayerSkill)
			{
				var ps = skill as PlayerSkill;
				if (ps.IsUnlocked)
				{
					numSkillsUnlocked += 1;
				}
				if (ps.IsBeingUsedForCombat && ps.IsUnlocked)
				{
					numSelected += 1;
					usedSkills.Add(skill);
				}
			}
			else if( !onlyPlayerSkills )
			{
				usedSkills.Add(skill);
			}
		}

		// Runs only when all 6 are unlocked yet fewer than 4 are flagged; each pass flags the
		// first unflagged player skill not yet listed. The +1 offset keeps inserted entries after
		// one leading entry when non-player skills are included.
		while (numSelected < 4 && numSkillsUnlocked == 6)
		{
			UnityEngine.Debug.LogWarning("WOHH! Somehow we dont have enough abilities equipped. Lets force them to have enough");
			for (int i = 0; i < mSkills.Count; i++)
			{
				if (!usedSkills.Contains(mSkills[i]))
				{
					if (mSkills[i].IsPlayerSkill)
					{
						if ((mSkills[i] as PlayerSkill).IsBeingUsedForCombat == false)
						{
							(mSkills[i] as PlayerSkill).IsBeingUsedForCombat = true;
							usedSkills.Insert(numSelected + (onlyPlayerSkills ? 0 : 1), mSkills[i]);
							numSelected++;
							break;
						}
					}
				}
			}
		}

		// Pads to four entries with locked player skills, each pass inserting the first locked one
		// in mSkills order without unlocking or flagging it.
		while (numSelected < 4)
		{
			for (int i = 0; i < mSkills.Count; i++)
			{
				if (mSkills[i].IsPlayerSkill)
				{
					if ((mSkills[i] as PlayerSkill).IsUnlocked == false)
					{
						usedSkills.Insert(numSelected + (onlyPlayerSkills ? 0 : 1), mSkills[i]);
						numSelected++;
						break;
					}
				}
			}
		}

		return usedSkills;
	}

	/// <summary>
	/// Checks only the combat flag, not IsUnlocked.
	/// </summary>
	public List<PlayerSkill> GetPlayerSkillsCurrentlyActivated()
	{
		List<PlayerSkill> list = new List<PlayerSkill>();
		foreach (var skill in mSkills)
		{
			if (skill is PlayerSkill)
			{
				if ((skill as PlayerSkill).IsBeingUsedForCombat)
				{
					list.Add(skill as PlayerSkill);
				}
			}
		}
		return list;
	}


	/// <summary>
	/// Adds exactly the XP the next level needs, so one call raises one level.
	/// </summary>
	public void ForceLevelUp( bool autoSpendPoints = true)
	{
		UnityEngine.Debug.Log("--------------------------------");
		UnityEngine.Debug.Log(ClassName + " ForceLevelUp " + CurrentCharacterLevel);
		int xpRequiredForLevelUp = GetXpNeededToLevel();
		UnityEngine.Debug.Log("CurXp = " + mXP);
		mXP += xpRequiredForLevelUp;
		UnityEngine.Debug.Log("New xp = " + mXP);
		TriggerLevelUp(false);
		UnityEngine.Debug.Log("AttributePointsAvailable = " + AttributePointsAvailable);
		UnityEngine.Debug.Log("AbilityUpgradePoints = " + AbilityUpgradePoints);


		if (autoSpendPoints)
		{
			// Unlocks random locked skills up to the rank's allowance, flagging each while fewer
			// are flagged than NumActiveAbilitiesRequired; it stops early once none are locked.
			while ((NumPotentialCombatAbilities - NumAbilitiesUnlocked) > 0)
			{
				var skillsToUnlock = GetPlayerSkills();
				skillsToUnlock.RemoveAll((PlayerSkill p) => p.IsUnlocked);
				if (skillsToUnlock.Count > 0)
				{
					//Unlock random locked skill
					Utility.Shuffle(skillsToUnlock);
					skillsToUnlock[0].IsUnlocked = true;
					if( GetPlayerSkillsCurrentlyActivated().Count < NumActiveAbilitiesRequired )
					{
						SetAsActiveForCombatSkill(skillsToUnlock[0]);
					}
				}
				else
				{
					break;
				}
			}

			while (AttributePointsAvailable > 0)
			{
				AttributePointsAvailable -= 1;
				CharacterEnums.CharacterStats stat = CharacterEnums.CharacterStats.NUM_STATS;
				// Rolls 70 to 99 (30%) go to a core stat, split 70/30 by the next roll, so primary
				// gets about 21% and secondary 9% overall.
				if (UnityEngine.Random.Range(0, 100) >= 70) //Dont put in all core stats, random chance it'll put it into a non-core chance
				{
					//Put point into a core stat
					if (UnityEngine.Random.Range(0, 100) < 70)
					{
						//70% to prime, 30% to secondary
						stat = PrimaryStat;
					}
					else
					{
						stat = SecondaryStat;
					}
				}
				else
				{
					//70 % chance to put a point into random stat
					stat = (CharacterEnums.CharacterStats)UnityEngine.Random.Range(0, 6); //0-5
				}

				// Each point raises the base value by 1, and max HP is recalculated after every
				// point.
				GetCoreStat(stat).SetStartingValue(GetCoreStat(stat).BaseValue + 1);
				RecalculateMaxHP();
			}

			// The candidates are fixed once here. Skills above rank 6 are dropped, and once 4 or
			// more are past rank 1, rank-1 skills are dropped too.
			var skillsToChoseFrom = GetPlayerSkills();
			skillsToChoseFrom.RemoveAll((PlayerSkill p) => p.UpgradeData.RankNumber > 6);
			//don't want more than 4 potential level 2 upgrades
			if (skillsToChoseFrom.FindAll((PlayerSkill p) => p.UpgradeData.RankNumber > 1).Count >= 4)
			{
				skillsToChoseFrom.RemoveAll((PlayerSkill p) => p.UpgradeData.RankNumber == 1);
			}

			while (AbilityUpgradePoints > 0)
			{
				List<PlayerSkill> temp = new List<PlayerSkill>(skillsToChoseFrom);
				temp.RemoveAll((PlayerSkill p) => p.IsUnlocked == false);		//Remove all non-unlocked skills

				var skillToUpgrade = temp[UnityEngine.Random.Range(0, temp.Count)];
				// On 30% of rolls the pick switches to a random unlocked candidate past rank 1, if
				// one exists.
				if (UnityEngine.Random.Range(0, 100) >= 70)
				{
					List<PlayerSkill> temp2 = new List<PlayerSkill>();
					foreach (var skill in temp)
					{
						if (skill.UpgradeData.RankNumber > 1)
						{
							temp2.Add(skill);
						}
					}

					//If we actually found one we put it in
					if (temp2.Count > 0)
					{
						skillToUpgrade = temp2[UnityEngine.Random.Range(0, temp2.Count)];
					}
				}
				List<AbilityUpgradeTierObject> upgrades = new List<AbilityUpgradeTierObject>();


				upgrades = skillToUpgrade.UpgradeData.AllUpgrades.Values.Where(d => skillToUpgrade.CanWeUpgrade(this, d)).ToList();
				// Only tier 0 and 1 upgrades that CanWeUpgrade accepts remain after this.
				upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier >= 2);
				// Range(0, 100) <= 90 holds on 91 rolls in 100. If upgrade (0,0) is unlocked, tier
				// 0 index 1 and tier 1 indices 2 and 3 are dropped. Otherwise (0,0) and tier 1
				// indices 0 and 1 are dropped.
				if (skillToUpgrade.UpgradeData.RankNumber > 1 && UnityEngine.Random.Range(0, 100) <= 90)
				{
					if (skillToUpgrade.UpgradeData.GetUpgrade(0,0).IsUnlocked)
					{
						//First - UNLOCKED! Put into second of a path
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 0 && d.Index == 1);
						//now 3rd tier need their 2nd tier first
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 1 && d.Index == 2);
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 1 && d.Index == 3);

						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 2 && d.Index == 2);
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 2 && d.Index == 3);

						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 3 && d.Index == 1);
					}
					else
					{
						//First isnt unlocked yet, put into the first we get
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 0 && d.Index == 0);
						//now 3rd tier need their 2nd tier first
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 1 && d.Index == 0);
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 1 && d.Index == 1);

						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 2 && d.Index == 0);
						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 2 && d.Index == 1);

						upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.Tier == 3 && d.Index == 0);
					}
				}

				upgrades.RemoveAll((AbilityUpgradeTierObject d) => d.IsUnlocked); //They can only unlock once :D

				if (upgrades.Count > 0)
				{
					upgrades[UnityEngine.Random.Range(0, upgrades.Count)].IsUnlocked = true;
				}

				// A point is spent even when no upgrade was unlocked, so the loop always ends.
				AbilityUpgradePoints -= 1;
			}


		}
	}

	/// <summary>
	/// Builds a new list on each call, so callers can remove entries without touching mSkills.
	/// </summary>
	public List<PlayerSkill> GetPlayerSkills()
	{
		List<PlayerSkill> skills = new List<PlayerSkill>();
		foreach (var skill in mSkills)
		{
			if (skill is PlayerSkill)
			{
				skills.Add(skill as PlayerSkill);
			}
		}
		return skills;
	}

	public void SetAsActiveForCombatSkill(PlayerSkill skill)
	{
		skill.IsBeingUsedForCombat = true;
	}

	/// <summary>
	/// Each of num passes shuffles the player combat skills and adds one use to the first below its
	/// maximum; a pass where all are full restores nothing.
	/// </summary>
	public void RecoverRandomAbilityCharge(int num)
	{
		for( int i = 0; i < num; i++ )
		{
			List<BaseSkill> availableSkills = GetCombatActiveSkills( true );
			if (availableSkills.Count > 0)
			{
				Utility.Shuffle(availableSkills);

				for( int j = 0; j < availableSkills.Count; j++ )
				{
					var pSkill = availableSkills[j] as PlayerSkill;
					if( pSkill.UpgradeData.CurrentUsesRemaining < pSkill.UpgradeData.MaxUses )
					{
						pSkill.UpgradeData.CurrentUsesRemaining += 1;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the caller's list itself; it only takes effect if called before Init, as the
	/// Pyrolancer constructor does.
	/// </summary>
	public void ForceRequiredSkillsAtCreation(List<string> s)
	{
		RequiredSkillsAtCreation = s;
	}

	public override void Init( bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1 )
	{
		base.Init( isLoadedFromFile, firstName, lastName, age );
		if(RequiredSkillsAtCreation.Contains("AllLocked") == false)
		{
			var availableSkills = GetPlayerSkills();
			List<PlayerSkill> unlocked = new List<PlayerSkill>();
			int numLocked = 0;
			for (int i = 0; i < availableSkills.Count; i++)
			{
				// Required skills are unlocked and taken out of the pool, with i-- so the shifted
				// next element is not skipped; numLocked counts these unlocks.
				if(RequiredSkillsAtCreation.Contains(availableSkills[i].IdName) == true)
				{
					unlocked.Add(availableSkills[i]);
					availableSkills[i].IsUnlocked = true;
					numLocked += 1;
					availableSkills.RemoveAt(i);
					i--;
				}
			}

			// Random unlocks fill up to two: one required match leaves one random unlock, and
			// three matches add none.
			while (numLocked < 2) //unlock 2 random new skills
			{
				var skill = UnityEngine.Random.Range(0, availableSkills.Count);
				availableSkills[skill].IsUnlocked = true;
				unlocked.Add(availableSkills[skill]);
				availableSkills.RemoveAt(skill);
				numLocked += 1;
			}

			// Shuffling first decides which four get flagged when more than four are unlocked.
			Utility.Shuffle(unlocked);
			for(int i = 0; i < unlocked.Count && i < 4; i++)
			{
				SetAsActiveForCombatSkill( unlocked[i] );
			}
		}
	}
}
