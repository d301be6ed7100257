/*
 * Charion variant that only overrides CharionType, returning 1.
 */
using UnityEngine;

public class MatureCharion : CharionBehemoth
{
    protected override int CharionType { get { return 1; } }
}
