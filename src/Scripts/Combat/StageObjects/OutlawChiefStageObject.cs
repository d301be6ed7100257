/*
 * Outlaw chief stage object with no members of its own.
 */
using UnityEngine;

public class OutlawChiefStageObject : BaseEnemyStageObject
{

}
