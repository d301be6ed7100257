/*
 * Holds one RulerPersonStats reference in its public Stats field.
 */
using UnityEngine;

public class NextPersonToMarryOff
{
    public RulerPersonStats Stats;
    public void SetStats()
    {
        
    }
}
