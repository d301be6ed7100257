/*
 * Lays out the enemy team's stat boxes with the player-team logic, using 78-unit boxes, the enemy
 * canvas path and the enemy stats prefab.
 */
using UnityEngine;

public class EnemyTeamStatsUI : PlayerTeamStatsUI
{
    public override float PLAYER_STAT_BOX_SIZE => 78f;

    public override void Awake()
    {
        base.Awake();
        mParentTransformLocation = "Canvas/CombatUIOther/EnemyTeamStats";
        mPrefabName = "Prefabs/UI/Combat/EnemyStats.prefab";
    }
}
