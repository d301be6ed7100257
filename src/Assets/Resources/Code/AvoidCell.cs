/*
 * Marks a grid cell as one to avoid while this component is enabled, registering the cell with the
 * combat grid and subscribing to end-of-turn and enter-cell events, then undoing both on disable.
 * A unit entering the cell can receive a configured debuff. A non-negative AutoDispellInNumTurns
 * counts end-of-turn calls down until the object destroys itself.
 */
using System.Collections;
using UnityEngine;

public class AvoidCell : MonoBehaviour {
	public Cell OurCell;
	public int AutoDispellInNumTurns = -1;
	public bool CellEffectsEnemies = true;
	ResistType DebuffOnEnter = ResistType.NONE;
	int RoundsDebuffToLast = 3;
	
	public virtual void OnEnable() {
		if (transform.parent != null) {
			SetCell(transform.parent.GetComponent<Cell>());
		}
	}

	protected void FadeIn() {
		StartCoroutine(_fadeIn());
	}

	IEnumerator _fadeIn() {
		SpriteRenderer image = GetComponent<SpriteRenderer>();

		var val = 0.0f;

		image.color = new Color(1f,1f,1f,0);
		
		while (image.color.a < 1) {
			image.color = new Color(1f, 1f, 1f, val);
			val += 1 * Time.deltaTime;
			
			yield return null;
		}
	}
	
	public void SetCell(Cell c) {
		if (c != null) {
			OurCell = c;
			CombatEngineTIO.Instance.CellGrid.AddCellToAvoid(OurCell);
			EventManager.Instance.AddEndOfTurnCombatListener(OnEndOfTurn);
			EventManager.Instance.OnEnterCombatCellEvent += OnEnterCell;
		}
	}
	
	public virtual void OnDisable() {
		if (CombatEngineTIO.Instance != null && OurCell != null)
			CombatEngineTIO.Instance.CellGrid.RemoveCellToAvoid(OurCell);
			
		EventManager.Instance.RemoveEndOfTurnCombatListener(OnEndOfTurn);
		EventManager.Instance.OnEnterCombatCellEvent -= OnEnterCell;
	}

	public void AddDebuffOnEnter(ResistType type, int rounds) {
		DebuffOnEnter = type;
		RoundsDebuffToLast = rounds;
	}
	
	public void OnEnterCell(Cell cell, BaseClass obj) {
		if (cell == OurCell && DebuffOnEnter != ResistType.NONE) {
			if (obj.IsGoodGuy || CellEffectsEnemies)
				obj.AddDebuff(DebuffBase.GetNewDebuffByType(DebuffOnEnter, obj, null, RoundsDebuffToLast));
		}
	}

	/// <summary>
	/// Because the counter is post-decremented, the object is destroyed on the call after the
	/// counter reaches zero: a value of 2 survives two calls (2→1, then 1→0) and is destroyed on
	/// the third.
	/// </summary>
	public void OnEndOfTurn(BaseClass bc) {
		if (AutoDispellInNumTurns != -1) {
			if (AutoDispellInNumTurns-- == 0) {
				Destroy(gameObject);
			}
		}
	}
}
