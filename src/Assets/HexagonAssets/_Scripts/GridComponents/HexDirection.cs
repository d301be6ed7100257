/*
 * Six hex neighbour directions in clockwise order, plus a count.
 */
using UnityEngine;

public enum HexDirection
{
    LEFT,
    UP_LEFT,
    UP_RIGHT,
    RIGHT,
    DOWN_RIGHT,
    DOWN_LEFT,
    /// <summary>
    /// Value 6, the number of real directions above it.
    /// </summary>
    TOTAL_DIRECTIONS // total count.
}
