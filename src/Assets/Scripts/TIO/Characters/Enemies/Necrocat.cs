/// <summary>
/// A melee undead enemy that cannot bleed, with one crushing weapon attack, "Nasty Bite".
/// SelectAbility scans mSkills in order and returns the first skill whose display Name, not IdName,
/// equals the argument. It returns null when nothing matches, so callers must pass the display
/// text.
/// </summary>
public class NecrocatEnemy : BaseEnemy
{
	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	public NecrocatEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		WeaponAttack weaponAttack = new WeaponAttack(this);
		weaponAttack.InitWeaponAttack(ResistType.CRUSHING, "Nasty Bite", "I dunno", 1f, 1f);
		mSkills.Add(weaponAttack);
		ClassName = "Necrocat";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		PreferredCol = CombatPositionCol.FRONT;
	}

	public override BaseSkill SelectAbility(string abilityName)
	{
		foreach (BaseSkill mSkill in mSkills)
		{
			if (abilityName == mSkill.Name)
			{
				return mSkill;
			}
		}
		return null;
	}
}
