/*
 * Enemy stage object that adds an EnemyIds value to the unit stage object.
 */
using UnityEngine;

public class BaseEnemyStageObject : BaseUnitStageObject
{
    public EnemyIds EnemyId;
}
