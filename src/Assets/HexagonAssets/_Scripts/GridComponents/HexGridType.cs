/*
 * Four offset grid layouts, shifting even or odd columns (q) or rows (r).
 */
using UnityEngine;

public enum HexGridType
{
    even_q,
    odd_q,
    even_r,
    odd_r
}
