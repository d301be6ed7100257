/*
 * Counts down at the start of each combat turn. When the count reaches zero, it disables every
 * unit on or next to its cell, advances to the next turn if the acting character was hit, and
 * shuts the tile down. The tooltip is refreshed with the remaining count after each step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



internal class StunGrenadeTile : EffectedTile
{
	private int DestroyInTurns = 5;

	public override void Awake()
	{
		base.Awake();
		DestroyInTurns = 5;
		AlwaysUseCallbacks = true;
		OnStartCombatTurn = _OnCharacterTurn;

		UpdateTooltips();
	}

	void UpdateTooltips()
	{
		TooltipName = "Stun Grenade";
		if (DestroyInTurns == 1)
		{
			TooltipDesc = "The grenade will explode and all adjacent characters will be stunned in 1 turn.";
		}
		else
		{
			TooltipDesc = "The grenade will explode and all adjacent characters will be stunned in " + DestroyInTurns + " turns.";
		}
	}

	public void _OnCharacterTurn(BaseClass character)
	{
		// Because this is a pre-decrement, the fifth call detonates; e.g. the first call turns 5
		// into 4.
		if (--DestroyInTurns <= 0)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.BountyHunterSubdueBomb);
			List<BaseClass> charactersAffected = new List<BaseClass>();
			foreach (Cell cell in OurCell.GetValidCellNeighboursWithUnits())
			{
				cell.Unit.CharacterClass.AddDebuff(new DebuffDisabled(cell.Unit.CharacterClass, null));
				charactersAffected.Add(cell.Unit.CharacterClass);
			}

			if (OurCell.Unit != null)
			{
				OurCell.Unit.CharacterClass.AddDebuff(new DebuffDisabled(OurCell.Unit.CharacterClass, null));
				charactersAffected.Add(OurCell.Unit.CharacterClass);
			}

			if (charactersAffected.Contains(character))
			{
				CombatEngineTIO.Instance.GoToNextTurn(character);
			}

			Shutdown();

			
		}

		UpdateTooltips();
	}
}
