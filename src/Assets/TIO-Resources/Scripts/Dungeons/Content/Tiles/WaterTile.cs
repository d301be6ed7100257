/*
 * Applies Wet to a character that enters the tile or starts a combat turn on it. It also spawns a
 * ripple prefab under the tile when a living character enters or leaves. CharacterOnTile is set on
 * entry and cleared on exit, and the exit ripple only plays while it is set.
 */
using System;
using UnityEngine;

internal class WaterTile : EffectedTile
{
	BaseClass CharacterOnTile = null;

	public void Awake()
	{
		DestroyInNumRounds = -1;
		OnEnterCell = _enterCell;
		OnExitCell = _exitCell;
		OnStartCombatTurn = _startCombatTurn;
		TooltipName = "Water";
		TooltipDesc = "Applies the Wet condition";
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.GetComponent<MyHexagon>() != null)
		{
			OurCell = collision.gameObject.GetComponent<MyHexagon>();
            // Snapping to the found hex and disabling the collider pins the tile to that one cell.
            transform.position = OurCell.transform.position;
            GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	private void _startCombatTurn(BaseClass character)
	{
		if (character != null)
		{
			character.AddDebuff(new DebuffWet(character, 2));
		}
	}


	private void _enterCell(BaseClass character)
	{
		CharacterOnTile = character;
		// Errors from loading or spawning the ripple are only logged; a failed ripple also skips
		// the Wet debuff that follows it.
		try
		{
			if (CharacterOnTile != null && character != null && character.IsAlive)
			{
				var obj = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/CommonProps/WaterRipple/WaterRipple.prefab", BundleEnum.Dungeons), Vector3.zero, Quaternion.identity);

				obj.transform.SetParent(transform, false);
				character.AddDebuff(new DebuffWet(character, 2));
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	private void _exitCell(BaseClass character)
	{
		try
		{

			if (CharacterOnTile != null && character != null && character.IsAlive)
			{
				var obj = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Dungeons/CommonProps/WaterRipple/WaterRipple.prefab", BundleEnum.Dungeons), Vector3.zero, Quaternion.identity);

				obj.transform.SetParent(transform, false);
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}
		CharacterOnTile = null;
	}
}
