/*
 * Overrides the inherited WealdereType, returning 2 for this subclass.
 */
using UnityEngine;

public class DoeWealdere : AncientWealdere
{
	protected override int WealdereType => 2;
}
