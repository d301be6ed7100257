/*
 * Skeleton brute stage object that inherits all behaviour from the base enemy class.
 */
using UnityEngine;

public class SkeletonBruteStageObject : BaseEnemyStageObject
{

}
