/*
 * Outlaw marksman stage object with no members of its own.
 */
using UnityEngine;

public class OutlawMarksmanStageObject : BaseEnemyStageObject
{

}
