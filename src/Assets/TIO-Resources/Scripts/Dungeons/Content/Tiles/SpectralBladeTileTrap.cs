/*
 * Runs a one-shot trap after the last turn of a round. It takes an end-of-round block, waits until
 * no other spectral blade is attacking, plays its exit animation and damages and disables the unit
 * on its cell. It then releases the block and destroys itself. The static SpectralBladesAttacking
 * flag makes attacks from all instances run one after another. The instance that set the flag
 * clears it on disable.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpectralBladeTileTrap : EffectedTile
{
	private TurnOrderUI TurnorderUi;
	public static bool SpectralBladesAttacking = false;

	public void Awake()
	{
		DestroyInNumRounds = -1;
		AlwaysUseCallbacks = true;
		TooltipName = "Spectral Blade";
		TooltipDesc = "At the end of every round they will attack every member of your team adjacent to it.";

		TurnorderUi = GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>();

		IsKnockbackIntoCandidate = true;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		EventManager.Instance.AddEndOfTurnCombatListener(_endOfTurn);
	}

	private void _endOfTurn(BaseClass bc)
	{

		if (TurnorderUi.AreWeOnTheLastPersonForThisRound())
		{
			// The guid is kept in sg so that the block can be released after the attack or on
			// disable.
			sg = CombatEngineTIO.Instance.AddEndOfRoundBlock("SpectralBladeAttacking");
			StartCoroutine(_doAttack());
		}
	}

	private IEnumerator _doAttack()
	{
		// Waits one frame at a time while another instance is attacking.
		while (SpectralBladesAttacking)
			yield return null;

		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			SpectralBladesAttacking = true;
			_weSetAttacking = true;
			FModSounds.Instance.PlayOneShot(FModEvents.LargeRocksFallingQuick);

			Anim.SetTrigger("Exit");

			CameraAnimManager.Instance.AddCameraFocus(transform.position, .15f, 1);


			yield return new WaitForSeconds(.65f);


			if (OurCell != null && OurCell.Unit != null)
			{
				// Damage is 75 times the dungeon difficulty, never less than 75; e.g. difficulty 3
				// gives 225.
				OurCell.Unit.CharacterClass.TakeDamage(null, null, ResistType.CRUSHING, 75 * Mathf.Max(1, TioDungeons.Instance.DungeonDifficulty), null, false, false, true, false);
				if (OurCell.Unit != null)
				{
					OurCell.Unit.CharacterClass.AddDebuff(new DebuffDisabled(OurCell.Unit.CharacterClass, null));
				}
			}

			yield return new WaitForSeconds(1.15f);

			CombatEngineTIO.Instance.RemoveEndOfRoundBlock(sg);
		}

		SpectralBladesAttacking = false;
		_weSetAttacking = false;
		FallingRocksTrapTile.BigRocksFalling = false;
		Destroy(this.gameObject);
	}

	public override void OnDisable()
	{
		base.OnDisable();

		EventManager.Instance.RemoveEndOfTurnCombatListener(_endOfTurn);

		if (_weSetAttacking)
		{
			SpectralBladesAttacking = false;
			_weSetAttacking = false;
		}

		if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
		{
			CombatEngineTIO.Instance.RemoveEndOfRoundBlock(sg);
		}
	}

	ShortGuid sg = ShortGuid.Empty;
	private bool _weSetAttacking = false;

}
