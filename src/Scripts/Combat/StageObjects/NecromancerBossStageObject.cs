/*
 * Necromancer boss stage object with no members beyond the base enemy class.
 */
using UnityEngine;

public class NecromancerBossStageObject : BaseEnemyStageObject
{

}
