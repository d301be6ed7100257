using UnityEngine;

/// <summary>
///     holds a hex attack 
/// </summary>
public class HexTileAttackWarning
{
    public MyHexagon Hex;
    public GameObject Animation;
}
