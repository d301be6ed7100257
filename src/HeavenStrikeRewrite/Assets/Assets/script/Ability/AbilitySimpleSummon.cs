using UnityEngine;

/*

Simple skill for casting spells that simply summon an enemy somewhere on the map

*/

public class AbilitySimpleSummon : SimpleSkillWithCallback
{

    public EnemyIds EnemyId;
    public AbilitySimpleSummon (EnemyIds id, BaseClass character) : base ("Summon", character)
    {
        EnemyId = id;
    }

    ///////////////////////////////////////////////
    public void InitWeaponAttack (string name, string description, float delayBeforeAnimating, FModEvents soundEvent, string effectPrefab, int range, string anim, OnHitCallback augmentDamageCallback)
    {
        // Summons have no resist type and are always classified as SUMMON_UNIT.
        base.InitWeaponAttack (ResistType.NONE, name, description, delayBeforeAnimating, soundEvent, effectPrefab, range, anim, augmentDamageCallback, SkillTypeClassification.SUMMON_UNIT);
    }

    /// <summary>
    /// Summoning stands in for the damage step, so attackStrength is ignored and the enemy appears
    /// on the last targeted cell.
    /// </summary>
    protected override void DealDamage(float attackStrength)
    {
        BaseClass enemyAdded = CombatEngineTIO.Instance.AddEnemyToCurrentEncounter(EnemyId, mLastCellTargetted);

        // Register this summon as a summon of the summoner
        if (enemyAdded != null) mLastUser.AddSummon(enemyAdded);
    }


}
