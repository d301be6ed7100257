/*
 * Extends the base skill with upgrade data that adds range, a damage percent, tooltip text and a
 * limited charge count. It also adds an unlock flag that picks the icon and is saved. PostInit
 * reads the charges from the ability config. Charges are spent in DoSkill, on out-of-combat use
 * and at the end of channeling. SaveData and LoadData persist the state in a fixed order.
 */
using System;
using System.Linq;

public class PlayerSkill : BaseSkill
{
	public SkillUpgradeData UpgradeData;
	public bool IsBeingUsedForCombat;
	public bool Requires2Cells;
	public MyHexagon FirstCell;

	public bool ShowGhostOnHexHighlight;
	public MyHexagon SpecialGhostHex;
	public bool IsUnlocked = false;

	public virtual int LengthOfChannel => 0;

	/// <summary>
	/// Range is the base range plus the bought range upgrades plus the user's bonus for this skill;
	/// e.g. 2 + 1 + 0 gives 3.
	/// </summary>
	public override int Range => mRange + UpgradeData.RangeUpgrades + mLastUser.GetBonusRange(this);
	public string PreviewLocation = "";

	public override string ResourceSkillIcon { get { return IsUnlocked ? mResourceSkillIcon : LOCKED_RESOURCE_ICON; } }
	public override string Description
	{
		get
		{
			return base.Description + UpgradeData.GetTooltipString();
		}
		set
		{
			base.Description = value;
		}
	}

	public PlayerSkill(BaseClass bc) : base(bc)
	{
		UpgradeData = new SkillUpgradeData();
		IsPlayerSkill = true;
	}

	public override bool StartOfTurn(BaseClass caster)
	{
		FirstCell = null;
		return base.StartOfTurn(caster);
	}

	public override bool OnSelectedOnTaskBar(BaseClass user)
	{
		FirstCell = null;
		return base.OnSelectedOnTaskBar(user);
	}

	protected override bool FinishChanneling()
	{
		UpgradeData.CurrentUsesRemaining--;
		return base.FinishChanneling();
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		// If the user's flag is set, a charge is spent through the upgrade data. Otherwise this
		// use is free, and a skill with a use limit (MaxUses not -1) sets the flag again so that
		// the next use costs a charge.
		if (user.NextAbilityCostsCharge)
		{
			UpgradeData.UseSkill(user, this);
		}
		else if (UpgradeData.MaxUses != -1)
		{
			user.NextAbilityCostsCharge = true;
		}

		base.DoSkill(user, cell, costsFocus, attackStrength);
	}

	public virtual void OutOfCombatUse(BaseClass bc)
	{
		UpgradeData.CurrentUsesRemaining--;
		OnPlayAudio();
	}

	public override void PostInit()
	{
		base.PostInit();
		if (DynamicDataManager.Instance.CharacterAbilityConfig.ContainsKey(IdName))
		{
			UpgradeData = new SkillUpgradeData(mLastUser, this);

			CharacterAbilityConfig abilityConfig = DynamicDataManager.Instance.CharacterAbilityConfig[IdName];

			UpgradeData.SetMaxUses(abilityConfig.Charges);
		}
		else
		{
			UnityEngine.Debug.LogError("Couldn't find AbilityConfig for " + IdName);
		}
	}

	/// <summary>
	/// Called after an ability is successfully used on a target
	/// </summary>
	public virtual void OnAbilityUsed_HandleCustomUpgradeEffect(string data)
	{
	}
	/// <summary>
	/// Called after an ability hits a target
	/// </summary>
	public virtual void OnAbilitySuccess_HandleCustomUpgradeEffect(string data)
	{
	}

	public int UsesRemaining
	{
		get
		{
			if (UpgradeData != null)
			{
				return UpgradeData.CurrentUsesRemaining;
			}
			return -1;
		}
	}

	public bool CanUseSkill
	{
		// The skill is usable while charges remain, or when the user's next ability costs no
		// charge; with 0 charges left, only the second case allows use.
		get { return UpgradeData.CurrentUsesRemaining != 0 || !mLastUser.NextAbilityCostsCharge; }
	}

	public bool CheckForUpgrade(int tier, int index)
	{
		return UpgradeData.GetUpgrade(tier, index).IsUnlocked;
	}

	public bool CanWeUpgrade(PlayerBaseClass character, AbilityUpgradeTierObject upgrade)
	{
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
		{
			return false;
		}

		// Upgrading is refused at 6 or more unlocked upgrades, with no upgrade points left, or
		// when the node has prerequisites and none of them is unlocked; one unlocked prerequisite
		// is enough.
		if (UpgradeData.AllUpgrades.Values.Sum(d => d.IsUnlocked ? 1 : 0) >= 6 || character.AbilityUpgradePoints <= 0 ||
			(upgrade.PrevNodes.Count != 0 && upgrade.PrevNodes.FirstOrDefault(d => d.IsUnlocked) == null)
			)
		{
			return false;
		}
		return true;
	}

	public override float GetDamageAmount(BaseClass user, float dmg)
	{
		// The upgrade bonus scales the input before the base calculation; e.g. a bonus of 0.2
		// turns 100 into 120.
		float mult = 1 + UpgradeData.GetAdditionalDamagePercent();
		return base.GetDamageAmount(user, dmg * mult);
	}

	public override float GetHealAmount(BaseClass user, float dmg)
	{
		return base.GetDamageAmount(user, dmg);
	}

	public void SaveData(ES2Writer writer)
	{
		// The order of writes must match LoadData exactly: combat flag, unlocked flag, then
		// upgrade data.
		writer.Write(IsBeingUsedForCombat);
		writer.Write(IsUnlocked);

		UpgradeData.SaveData(writer);
	}

	public void LoadData(ES2Reader reader)
	{
		IsBeingUsedForCombat = reader.Read<bool>();
		IsUnlocked = reader.Read<bool>();
		UpgradeData.LoadData(reader);
	}
}
