/*
 * Springs once when a character enters. It deals piercing damage, restrains the character, ends
 * that character's turn and moves it onto the trap cell if it is the one acting, then shuts the
 * tile down.
 */
using UnityEngine;

/// <summary>
/// Will damage any character for entering the tile
/// </summary>
internal class TrapTile : EffectedTile
{
	public float DamageDealt = 50;
	private bool CanTrigger = true;

	
	public override void Awake()
	{
        base.Awake();

        IsKnockbackIntoCandidate = true;
        OnEnterCell = TriggerTrap;
        UpdateTooltips();
	}

    private void TriggerTrap(BaseClass character)
	{
		if (CanTrigger)
		{
			// This is cleared first, so that any entry after the trap has sprung does nothing.
			CanTrigger = false;
			FModSounds.Instance.PlayOneShot(FModEvents.TrapClose);
			character.TakeDamage(null, ResistType.PIERCING, DamageDealt, null, false);
			character.AddDebuff(new DebuffRestrain(character, null));

			if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == character)
			{
				character.EndCurrentTurnAsap = true;
				character.StageObject.MoveToNewLocationGradually(OurCell);
			}

			Shutdown();
		}
	}

    private void UpdateTooltips()
    {
        TooltipName = "Trap";
        TooltipDesc = "Entering this tile will trigger the trap; dealing damage and rooting the target for 1 round.";
    }
}
