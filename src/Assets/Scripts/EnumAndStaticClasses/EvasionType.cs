/*
 * The same two evasion kinds as EvasionSkill, named in upper case.
 */
using UnityEngine;

public enum EvasionType
{
    BLOCK,
    DODGE
}
