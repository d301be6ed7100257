/*
 * Overrides the inherited WealdereType, returning 1 for this subclass.
 */
using UnityEngine;

public class BuckWealdere : AncientWealdere
{
	protected override int WealdereType => 1;
}
