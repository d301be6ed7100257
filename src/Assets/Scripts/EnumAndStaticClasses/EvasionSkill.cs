/*
 * Two evasion choices, Block and Dodge, named in mixed case.
 */
using UnityEngine;

public enum EvasionSkill
{
    Block,
    Dodge
}
