/*
 * Defines a melee undead with Pulverize, which is also its attack of opportunity, plus Bone Yard,
 * the Bone Seeker ability and Nightmare. Bone Yard hits the four diagonal neighbours and places a
 * bone obstacle on each cell that is empty or holds a player. A player standing there is first
 * knocked back by a coroutine, which holds an end-of-round block until the obstacle is resolved.
 * Nightmare puts the target to sleep and chains a fear when the sleep runs its course. The AI
 * scores Bone Seeker by distance and Bone Yard by which neighbours it would hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CharacterEnums;

public class RisenScourge : BaseEnemy
{
    public override FModEvents BasicWeaponSfx
    {
        get { return FModEvents.GenericSwing; }
    }

    public RisenScourge()
    {
        mIsGoodGuy = false;
        this.Type = EnemyType.MELEE;
        this.CanBleed = false;
        this.RemoveFromTurnOrderOnDeath = false;
        this.MainDamageType = ResistType.SLASHING;

        DataSubCategory = "Risen/";

        WeaponAttack attack = new WeaponAttack(this);
        // The same WeaponAttack serves as both the normal melee skill and the attack of
        // opportunity.
        AttackOfOpportunitySkill = attack;
        attack.InitWeaponAttack(ResistType.SLASHING, "Pulverize", "", 1f, 0f, FModEvents.RisenScourgePulverize, "", 1, "Attack1", null, PulverizeCallback);
        mSkills.Add(attack);

        SimpleSkillWithCallback boneYard = new SimpleSkillWithCallback("BoneYard", this);
        boneYard.InitWeaponAttack(ResistType.NONE, "Bone Yard", "", 0f, FModEvents.RisenScourgeBoneYard, "", 1, "Attack0", BoneyardCallback, SkillTypeClassification.MELEE_DMG);
        // Bone Yard hits the cells around the caster, so it can fire without a target. This
        // matches CanStillAttackWithoutTarget in DoCombatAi.
        boneYard.RequireTargetForCallback = false;
        boneYard.CanWeCrit = false;
        boneYard.ShowTargettingOnCell = false;
        boneYard.PanToTargetOnUse = false;
        boneYard.CooldownRounds = 3;
        mSkills.Add(boneYard);

        mSkills.Add(new AbilityRisenScourgeBoneSeeker(this));

        SimpleSkillWithCallback nightmare = new SimpleSkillWithCallback("NightmareScourge", this);
        nightmare.InitWeaponAttack(ResistType.NONE, "Nightmare", "", 0f, FModEvents.RisenScourgeNightmare, "", 1, "Attack0", NightmareCallback, SkillTypeClassification.SPELL_DMG);
        nightmare.CanWeCrit = false;
        nightmare.CooldownRounds = 3;
        mSkills.Add(nightmare);

        this.ClassName = "RisenScourge";
        this.ClassDescription = "<elementdark>Undead</elementdark> Risen";

        this.PreferredCol = CombatPositionCol.FRONT;

        this.BlockDodgeSoundEffect = FModEvents.DodgeSound;

        this.DeathCry = FModEvents.RisenScourgeDeath;
    }

    public override int GetPreferredDistance(BaseSkill skill)
    {
        // 5 matches the top of the 3 to 5 range that ConsiderTargetViabilityFromCell scores
        // highest for Bone Seeker.
        if (skill is AbilityRisenScourgeBoneSeeker) { return 5; }
        return base.GetPreferredDistance(skill);
    }

    private float PulverizeCallback(BaseClass target, bool didWeCrit, float damageDealt)
    {
        // Damage passes through unchanged.
        return damageDealt;
    }

    private void NightmareCallback(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        // This needs at least one entry in StageObject.EffectPrefabs.
        GameObject go = GameObject.Instantiate(StageObject.EffectPrefabs[0]);
        go.transform.position = target.StageObject.transform.position;

        // The target loses 10 spirit and sleeps for 3, with the caster recorded as the sleep's
        // source.
        target.ModifySpirit(-10, true);
        DebuffSleep ds = new DebuffSleep(target, caster, 3);
        ds.FinishedCallback = SleepFinishedCallback;
        target.AddDebuff(ds);
    }

    private void SleepFinishedCallback(bool ranItsCourse, DebuffBase debuff)
    {
        // Fear follows only when the sleep ran its course, the sleeper is not knocked down and can
        // be feared. It lasts 2 and takes the sleep's secondary character as its source.
        if (ranItsCourse && !debuff.Character.IsKnockedDown && debuff.Character.CanBeFeared)
        {
            DebuffFear fear = new DebuffFear(debuff.Character, debuff.SecondaryCharacter, 2);
            debuff.Character.AddDebuff(fear);
        }
    }

    private void BoneyardCallback(SimpleSkillWithCallback skill, BaseClass caster, BaseClass target)
    {
        // Only these four hex directions are used, and a missing neighbour comes back as null.
        HexDirection[] dirs = new HexDirection[] { HexDirection.UP_RIGHT, HexDirection.UP_LEFT, HexDirection.DOWN_LEFT, HexDirection.DOWN_RIGHT };
        List<Cell> cells = new List<Cell>();
        foreach (var dir in dirs)
        { cells.Add(StageObject.Cell.GetCelInDirection((int)dir)); }

        for (int i = 0; i < cells.Count; ++i)
        {
            Cell c = cells[i];
            if (c == null) continue;
            if (c.ValidHexInCombat)
            {
                var u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(c);
                // A cell qualifies when it is empty or holds a player unit. Cells with allies, or
                // taken cells whose unit can't be found, are skipped.
                if (!c.IsTaken || (c.IsTaken && u != null && u.CharacterClass.IsGoodGuy))
                {
                    skill.ApplyDmgToTarget(1f, c);
                    GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/Boneyard/Boneyard.prefab"), c.transform.position, Quaternion.identity, TioDungeons.Instance.CurrentTile.transform);
                    CombatGridObstacle cgo = go.GetComponent<CombatGridObstacle>();

                    cgo.DestructionSound = FModEvents.RocksFalling;
                    // The obstacle removes itself after 2 rounds or when this scourge dies.
                    cgo.SelfDestructOnPlayerDeath = this;
                    cgo.SelfDestructInNumRounds = 2;

                    // An occupied cell waits for the knockback before deciding the obstacle's
                    // fate. An empty cell gets the obstacle at once.
                    if (u != null)
                    { SystemsManager.Instance.StartChildCoroutine(pushBack(u, cgo, c)); }
                    else { cgo.SetHex(c as MyHexagon); }
                }
            }
        }
    }

    IEnumerator pushBack(Unit u, CombatGridObstacle cgo, Cell c)
    {
        // The block stops the round from ending during the waits below. Every path reaches
        // RemoveEndOfRoundBlock at the end.
        var cebs = CombatEngineTIO.Instance.AddEndOfRoundBlock("boneyard");
        yield return new WaitForSeconds(.15f);
        // The unit is pushed 1 cell away from the scourge's cell.
        u.CharacterClass.StageObject.KnockbackCharacter(StageObject.Cell, 1);
        yield return new WaitForSeconds(.5f);
        // If the unit is still on the cell after the knockback, the obstacle is destroyed with
        // overwhelming damage. Otherwise it is placed on the now-free hex.
        if (u.Cell == c && cgo != null)
        {
            cgo.TakeDamage(1000000f);
            yield return new WaitForSeconds(.15f);
        }
        else { cgo.SetHex(c as MyHexagon); }
        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(cebs);
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "BoneSeeker")
        {
            // At distance 1 the score is 0, at 2 it is 1, at 3 to 5 it is 1.2, and at anything
            // else it is 0.
            var dist = cell.GetDistance(target.StageObject.Cell);
            if (dist == 1) { return 0f; }
            else if (dist == 2) { return 1f; }
            else if (dist == 3 || dist == 4|| dist == 5) { return 1.2f; }
            return 0f;
        }
        else if (skill.IdName == "BoneYard")
        {
            float val = 0f;
            // A player on a diagonal adds 2, a player in another direction adds 0.35, and an ally
            // on a diagonal subtracts 2. One player and one ally on diagonals net 0.
            var neighbors = cell.GetValidCellNeighboursWithUnits();
            for (int n = 0; n < neighbors.Count; ++n)
            {
                var cell2 = neighbors[n];
                var dir = Hexagon.GetHexDirection(cell, cell2);
                bool validDir = dir == HexDirection.UP_LEFT || dir == HexDirection.UP_RIGHT || dir == HexDirection.DOWN_LEFT || dir == HexDirection.DOWN_RIGHT;

                if (cell2.Unit.CharacterClass.IsGoodGuy)
                {
                    if (validDir)
                        val += 2f;
                    else
                        val += .35f;
                }
                else
                {
                    if (validDir)
                        val -= 2f;
                }
            }

            return val;
        }

        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> abilities = new List<AiCombatDesire>();
        var boneyard = new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("BoneYard"), 1f);
        boneyard.CanStillAttackWithoutTarget = true;
        abilities.Add(boneyard);
        var boneSeek = new AiCombatDesire(AiCombatDesireType.RangeAttack, SkillsByName.GetValue("BoneSeeker"), 1f);
        abilities.Add(boneSeek);
        // Range(0, 100) gives 0 to 99, and <= 25 passes 26 of those values, so Nightmare is
        // offered about 26% of the time.
        if (UnityEngine.Random.Range(0,100) <= (25))
        {
            var nm = new AiCombatDesire(AiCombatDesireType.SpellAttack, SkillsByName.GetValue("NightmareScourge"), 1f);
            abilities.Add(nm);
        }
        var pulv = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Pulverize"), 1f);
        abilities.Add(pulv);

        return abilities;
    }
}
