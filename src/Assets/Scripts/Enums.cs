/*
 * Two small enums, one for house succession rules and one for hazard kinds.
 */
using UnityEngine;

public enum HouseSuccessionRules
{
    Primogeniture,
    AbsolutePrimogeniture,    
    Elective,
    Appointed
}
public enum HazardsType
{
    FallingRocks
}
