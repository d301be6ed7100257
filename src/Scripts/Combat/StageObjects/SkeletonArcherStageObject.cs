/*
 * Skeleton archer stage object with no members of its own.
 */
using UnityEngine;

public class SkeletonArcherStageObject : BaseEnemyStageObject
{

}
