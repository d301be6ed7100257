using UnityEngine;

/// <summary>
/// A Spectral Reaper's blade left on a cell: at the end of the round it strikes the party members next to it.
/// Its obstacle is what the player can destroy.
/// </summary>
public class CullingBlades : EffectedTile
{
	public CombatGridObstacle Obstacle;
	public float Damage = 75f;

	public override void Awake()
	{
		base.Awake();
		TooltipName = "Culling Blade";
		TooltipDesc = "At the end of the round it attacks every member of your team next to it.";
		if (Obstacle == null)
		{
			Obstacle = GetComponentInChildren<CombatGridObstacle>();
		}
	}

	public void AttackNeighbors()
	{
		if (OurCell == null)
		{
			return;
		}
		if (Anim != null)
		{
			Anim.SetTrigger("Attack");
		}
		foreach (Cell cell in OurCell.GetValidCellNeighboursWithUnits())
		{
			BaseClass target = cell.Unit.CharacterClass;
			if (target != null && target.IsGoodGuy && target.IsAlive)
			{
				target.TakeDamage((BaseSkill)null, ResistType.DARK, Damage * Mathf.Max(1, TioDungeons.Instance.DungeonDifficulty), null, false);
			}
		}
	}
}
