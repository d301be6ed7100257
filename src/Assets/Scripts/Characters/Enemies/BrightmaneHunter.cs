/*
 * Selects Brightmane type 1, so Setup builds a BrightmaneHunter with Hunter's Call.
 */
using UnityEngine;

public class BrightmaneHunter : BrightmaneKing
{
    protected override int BrightmaneType { get { return 1; } }
}
