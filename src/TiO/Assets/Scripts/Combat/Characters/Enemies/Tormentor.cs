/*
 * Defines a melee demon with five skills. Spilling Blood is a weapon attack, Terrible Sickness
 * poisons a three-cell arc and Blood Magic drives a spear down a line. A channel pair ends in a
 * 450-point self-heal. IsCharging links the channel pair: StartChannel sets it, EndChannel and
 * InterruptCasting clear it, and while it is set DoCombatAi offers only respite. The area effects
 * run as coroutines on SystemsManager, so their hits are spread over time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tormentor : BaseEnemy
{
    private SimpleSkillWithCallback chargeSkill;

    /// <summary>
    /// True from the start of the channel until it completes or is interrupted.
    /// </summary>
    private bool IsCharging;

    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.Count;
        }
    }

    public Tormentor()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.DARK;
        var spillingBlood = new WeaponAttack("spillingBlood", this);
        // OnSpillingBlood spawns a hit effect and returns the damage unchanged.
        spillingBlood.InitWeaponAttack(ResistType.SLASHING, "Spilling Blood", "", 1, 0, FModEvents.TormentorSpillingBlood, "", 3, "Attack0", null, OnSpillingBlood);
        spillingBlood.OnHitTakeDamageDelayTime = 0.3f;
        spillingBlood.OnHitLandedSound = FModEvents.HeavyImpact;
        spillingBlood.CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
        mSkills.Add(spillingBlood);
        var terribleSickness = new SimpleSkillWithCallback("terribleSickness", this);
        terribleSickness.InitWeaponAttack(ResistType.DARK, "Terrible Sickness", "", 0, FModEvents.TormentorTerribleSickness, "", 1, "Attack1", OnTerribleSickness, SkillTypeClassification.MELEE_DMG);
        terribleSickness.CooldownRounds = 2;
        terribleSickness.ShowTargettingOnCell = false;
        mSkills.Add(terribleSickness);
        var bloodMagic = new SimpleSkillWithCallback("bloodMagic", this);
        bloodMagic.InitWeaponAttack(ResistType.DARK, "Blood Magic", "", 0, FModEvents.TormentorBloodMagic, "", 3, "Attack2", OnBloodMagic, SkillTypeClassification.MELEE_DMG);
        bloodMagic.CooldownRounds = 2;
        bloodMagic.ShowTargettingOnCell = false;
        bloodMagic.OnHitLandedSound = FModEvents.SwordImpale;
        mSkills.Add(bloodMagic);
        // Uses a bool animation on Channel0 that stays on until EndChannel clears it.
        // ChannelTurnLength is 4.
        chargeSkill = new SimpleSkillWithCallback("channelling", this);
        chargeSkill.InitWeaponAttack(ResistType.DARK, "Respite", "", 0, FModEvents.TormentorRespiteIntro, "", 4, "Channel0", StartChannel, SkillTypeClassification.BUFF_SELF);
        chargeSkill.AnimationIsBool = true;
        chargeSkill.CooldownRounds = 3;
        chargeSkill.ChannelTurnLength = 4;
        chargeSkill.CanTargetSelf = true;
        chargeSkill.ShowTargettingOnCell = false;
        chargeSkill.CanWeCrit = false;
        mSkills.Add(chargeSkill);
        var respite = new SimpleSkillWithCallback("respite", this);
        // The finishing half of the channel; DoCombatAi requests it only while IsCharging is true.
        respite.InitWeaponAttack(ResistType.DARK, "Respite From Pain", "", 0, FModEvents.TormentorRespiteEnd, "", 10, "Attack3", EndChannel, SkillTypeClassification.BUFF_SELF);
        respite.CanWeCrit = false;
        respite.ShowTargettingOnCell = false;
        respite.PreventMovement = true;
        respite.VoiceTrack = VoicePack.OnDealDamage1;
        mSkills.Add(respite);
        ClassName = "Tormentor";
        ClassDescription = "<elementdark></elementdark>Demon";
        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.TormentorDeath;
    }

    public override void InterruptCasting(List<ResistType> conditionsToRemove)
    {
        // Clearing the flag after the base call means the next DoCombatAi call offers the normal
        // skills again instead of respite.
        base.InterruptCasting(conditionsToRemove);
        IsCharging = false;
    }

    public void StartChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        IsCharging = true;
    }

    public void EndChannel(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Heals a flat 450, then ends the channel state and switches off the Channel0 animation
        // bool.
        HealSelf(450);
        IsCharging = false;
        SetAnimBool("Channel0", false, true);
    }

    public float OnSpillingBlood(BaseClass target, bool didWeCrit, float damageDealt)
    {
        // Effect prefab index 1 is the blood hit, while index 0 is used as the spear in
        // OnBloodMagic.
        GameObject prefab = Object.Instantiate(StageObject.EffectPrefabs[1]);
        prefab.transform.position = target.StageObject.transform.position;

        return damageDealt;
    }

    public void OnTerribleSickness(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        // Facing comes from the cells' x positions. Equal x counts as facing left.
        bool isFacingRight = caster.StageObject.Cell.transform.position.x < target.StageObject.Cell.transform.position.x;
        List<Cell> cellsToAttack = new List<Cell>();

        List<HexDirection> arcCells = new List<HexDirection>();
        if (isFacingRight)
        {
            arcCells.Add(HexDirection.DOWN_RIGHT);
            arcCells.Add(HexDirection.RIGHT);
            arcCells.Add(HexDirection.UP_RIGHT);
        }
        else
        {
            arcCells.Add(HexDirection.DOWN_LEFT);
            arcCells.Add(HexDirection.LEFT);
            arcCells.Add(HexDirection.UP_LEFT);
        }

        // Only arc cells that pass IsAttackableCell(…, true) are kept, so the list can hold fewer
        // than three cells.
        for (int i = 0; i < arcCells.Count; i++)
        {
            Cell cellInDir = caster.StageObject.Cell.GetCelInDirection(arcCells[i]);
            if (CellGrid.IsAttackableCell(cellInDir, true))
                cellsToAttack.Add(cellInDir);
        }
        
        SystemsManager.Instance.StartChildCoroutine(DoSicknessDmg(s, cellsToAttack));
    }

    private System.Collections.IEnumerator DoSicknessDmg(SimpleSkillWithCallback skill, List<Cell> targets)
    {
        int i = 0;
        // Cells are hit 0.13 seconds apart, and poison is added only when ApplyDmgToTarget returns
        // a unit. With three cells, the last hit lands about 0.26 seconds after the first.
        while (i < targets.Count)
        {
            BaseClass unit = skill.ApplyDmgToTarget(1, targets[i]);
            if (unit != null)
                unit.AddDebuff(new DebuffPoison(unit, this, 3));
            i++;
            yield return new WaitForSeconds(0.13f);
        }
    }

    public void OnBloodMagic(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        GameObject spearObject = Object.Instantiate(StageObject.EffectPrefabs[0]);
        spearObject.transform.position = target.StageObject.transform.position;
        SystemsManager.Instance.StartChildCoroutine(AnimateSpear(s, spearObject.transform, target.StageObject.Cell.transform.position.x > caster.StageObject.Cell.transform.position.x));
    }

    private System.Collections.IEnumerator AnimateSpear(SimpleSkillWithCallback skill, Transform spear, bool throwToRight)
    {
        var angle = throwToRight ? HexDirection.RIGHT : HexDirection.LEFT;
        List<Cell> effectedHexes = new List<Cell>();
        List<BaseClass> unitsToKnockBack = new List<BaseClass>();

        // Records three cells in a straight line from the Tormentor, with the unit or null for
        // each one, so both lists share indices.
        Cell currentCell = StageObject.Cell.GetCelInDirection(angle);
        for(int i = 0; i < 3; i++)
        {
            effectedHexes.Add(currentCell);
            if(currentCell.Unit != null)
                unitsToKnockBack.Add(currentCell.Unit.CharacterClass);
            else
                unitsToKnockBack.Add(null);

            currentCell = currentCell.GetCelInDirection(angle);
        }
        // After reversing, index 0 is the farthest cell. The knockback distance is 3 - index: 3
        // for the farthest, 2 for the middle and 1 for the adjacent cell, and hits run from far to
        // near.
        effectedHexes.Reverse();
        unitsToKnockBack.Reverse();

        var dir = 1f;
        if (!throwToRight)
        {
            dir = -1f;
            spear.GetChild(0).localScale = new Vector3(-1f, 1f, 1f);
        }
        else
            spear.GetChild(0).localPosition = new Vector3(0, spear.GetChild(0).localPosition.y, 0);
        // The spear travels 274 units in the throw direction and drops 83. That is about 286
        // units, which takes roughly 0.14 seconds at the speed of 2000 per second set below.
        Vector3 destination = spear.position + new Vector3(274f * dir, -83f, 0f);

        float elapsedTime = 0f;
        int indexofHex = 0;
        while (spear.transform.position != destination)
        {
            // Resolves one hex each time more than 0.015 seconds have passed since the previous
            // one, playing an impact sound with each hit. Knockback happens only when damage
            // returns a unit.
            if(indexofHex < effectedHexes.Count && elapsedTime > 0.015f)
            {
                elapsedTime = 0f;
                FModSounds.Instance.PlayOneShot(FModEvents.SwordImpale);
                if (unitsToKnockBack[indexofHex] != null && skill.ApplyDmgToTarget(1, unitsToKnockBack[indexofHex].StageObject) != null && unitsToKnockBack[indexofHex] != null)
                {
                    unitsToKnockBack[indexofHex].StageObject.KnockbackCharacter(StageObject.Cell, 3 - indexofHex);
                }
                indexofHex++;
            }
            elapsedTime += Time.deltaTime;
            spear.transform.position = Vector3.MoveTowards(spear.transform.position, destination, Time.deltaTime * 2000f);
            yield return null;
        }
        // Hexes not reached before the spear arrives are resolved at once, without sound.
        while (indexofHex < effectedHexes.Count)
        {
            if (unitsToKnockBack[indexofHex] != null && skill.ApplyDmgToTarget(1, unitsToKnockBack[indexofHex].StageObject) != null && unitsToKnockBack[indexofHex] != null)
            {
                unitsToKnockBack[indexofHex].StageObject.KnockbackCharacter(StageObject.Cell, 3 - indexofHex);
            }
            indexofHex++;
        }
        spear.GetComponentInChildren<Animator>().SetTrigger("Exit");
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "terribleSickness")
        {
            // A net count across the arc facing the target: each good guy adds 1 and each other
            // unit subtracts 1. A net of 1 gives 0.2, 2 gives 1, 3 gives 5, and anything else
            // gives 0. For example, two heroes and one fellow enemy net 1, which gives 0.2.
            var allyCount = 0;
            var facingDir = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            var neighbours = cell.GetValidCellNeighboursInArc(facingDir);
            foreach(var celNeigh in neighbours)
            {
                if(celNeigh.Unit != null)
                {
                    if(celNeigh.Unit.CharacterClass.IsGoodGuy)
                        allyCount++;
                    else
                        allyCount--;
                }
            }
            switch(allyCount)
            {
                case 1:
                    return 0.2f;
                case 2:
                    return 1f;
                case 3:
                    return 5f;
                default:
                    return 0f;
            }
        }
        else if(skill.IdName == "bloodMagic")
        {
            var dir = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
            // Blood Magic is scored only along straight left or right lines and walks three cells.
            // A missing or invalid cell, or a unit that is not a good guy, scores 0. Each good guy
            // adds 0.75, and after the first one a taken cell without a unit also adds 0.75. For
            // example, hero, empty, hero scores 1.5.
            if(dir == HexDirection.LEFT || dir == HexDirection.RIGHT)
            {
                Cell nextCell = cell.GetCelInDirection(dir);
                var goodGuysAlly = 0f;
                for(int i = 0; i < 3; i++)
                {
                    if (nextCell == null || nextCell.ValidHexInCombat == false)
                        return 0f;

                    if (nextCell.Unit != null)
                    {
                        if (nextCell.Unit.CharacterClass.IsGoodGuy == false)
                            return 0f;
                        else
                            goodGuysAlly += 0.75f;
                    }
                    else if (goodGuysAlly > 0)
                    {
                        if (nextCell.IsTaken == true)
                            goodGuysAlly += 0.75f;
                    }

                    nextCell = nextCell.GetCelInDirection(dir);
                }
                return goodGuysAlly;
            }
            else
                return 0f;
        }
        return 1f;
    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> ret = new List<AiCombatDesire>();
        // While channelling, respite is the only desire offered.
        if (IsCharging)
        {
            ret.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("respite"), 1f));
        }
        else
        {
            var melee = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("bloodMagic"), 1f);
            ret.Add(melee);
            var ability2 = new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("terribleSickness"), 1f);
            ret.Add(ability2);
            // At 65% HP or less, channelling is added with weight 4, against 1 for the attacks.
            if (GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) <= 0.65f)
            {
                ret.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("channelling"), 4f));
            }
            ret.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("spillingBlood"), 1f));
        }
        return ret;
    }
}
