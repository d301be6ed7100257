/*
 * Charion variant that only overrides CharionType, returning 2.
 */
using UnityEngine;

public class CharionBroodling : CharionBehemoth
{
    protected override int CharionType { get { return 2; } }
}
