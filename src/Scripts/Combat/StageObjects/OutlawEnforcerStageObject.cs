/*
 * Outlaw enforcer stage object that inherits all behaviour from the base enemy class.
 */
using UnityEngine;

public class OutlawEnforcerStageObject : BaseEnemyStageObject
{


}
