/*
 * Selects Brightmane type 2, so Setup builds a BrightmaneCub without call skills.
 */
using UnityEngine;

public class BrightmaneCub : BrightmaneKing
{
    protected override int BrightmaneType { get { return 2; } }
}
