/*
 * Slows any character that starts a combat turn on the tile. Fire cast on its cell spawns a fire
 * effect and burns the occupant. Water cast while the tile burns plays the fire's exit animation
 * and clears the effect. A character entering while the tile burns is burned.
 */
using UnityEngine;


internal class TarPitTile : EffectedTile
{
	public void Awake()
	{
		DestroyInNumRounds = -1;

		OnStartCombatTurn = _startCombatTurn;
		OnEnterCell = _onEnterCell;
		TooltipName = "Tar Pit";
		TooltipDesc = "Inflicts Slow on occupants, lowering their Speed. Any flame based attacks will light the tar pit on fire.";
	}

	private FireOnTile FireEffect = null;

	private void _onEnterCell(BaseClass bc)
	{


		if (FireEffect != null)
		{
			bc.ApplyBurnToTarget(2, 1, null);

		}
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.GetComponent<MyHexagon>() != null)
		{
			OurCell = collision.gameObject.GetComponent<MyHexagon>();
			
			GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	protected override void Instance_OnCastElementTypeOnCell(Cell cell, ElementType element)
	{
		base.Instance_OnCastElementTypeOnCell(cell, element);

		if (!ShuttingDown)
		{
			// A null FireEffect marks the pit as unlit, so repeated fire casts add no second
			// effect and water only acts while the pit is lit.
			if (element == ElementType.FIRE && OurCell == cell && FireEffect == null)
			{
				FireEffect = cell.ApplyFireToCell();
				if (cell.Unit != null)
				{
					cell.Unit.CharacterClass.ApplyBurnToTarget(2, 1, null);
				}
			}
			else if (element == ElementType.WATER && OurCell == cell && FireEffect != null)
			{
				FireEffect.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Exit");
				FireEffect = null;
			}
		}
	}

	private void _startCombatTurn(BaseClass character)
	{
		DebuffSlow slow = new DebuffSlow(character, null);
		character.AddDebuff(slow);
	}
}
