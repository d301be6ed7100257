/*
 * Defines the frost wolf family: the base class is variant 0, and the two small subclasses at the
 * top only override HoarwulfType to 1 and 2. Setup gives every variant Ice Claw, which is also the
 * attack of opportunity, plus Frost Breath, while variant 0 also gets Crystalize, Pack Hunt and
 * Frostcall. Init subscribes to the cell-enter event and ShutdownStageObjects unsubscribes. In
 * between, each move by this wolf leaves slowing frozen terrain on the cell it left. DoCombatAi
 * builds the per-turn desires, with the extra options only for variant 0.
 */
using System;
using System.Collections.Generic;

public class AdultHoarwulf : DireHoarwulf
{
    protected override int HoarwulfType { get { return 1; } }
}
public class YoungHoarwulf : DireHoarwulf
{
    protected override int HoarwulfType { get { return 2; } }
}
public class DireHoarwulf : BaseEnemy
{
    /// <summary>
    /// Counts down on each variant-0 AI turn; the summon roll only happens once the count has
    /// reached zero.
    /// </summary>
    private int NumTillSummon = 2;
    public DireHoarwulf()
    {
        // HoarwulfType is virtual, so a subclass override already applies here and picks the
        // variant.
        Setup(HoarwulfType);
    }
    private void Setup(int wulfType)
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;
        CanBleed = true;
        RemoveFromTurnOrderOnDeath = false;
        MainDamageType = ResistType.SLASHING;

        DataSubCategory = "Beasts/";

        WeaponAttack iceClawSkill = new WeaponAttack("IceClaw", this);
        AttackOfOpportunitySkill = iceClawSkill;
        iceClawSkill.InitWeaponAttack(ResistType.SLASHING, "Ice Claw", "", 1f, 0f, FModEvents.HoarwulfClaw, "", 1, "Attack0", null, new WeaponAttack.OnHitCallback(IceClawCallback));

        mSkills.Add(iceClawSkill);

        mSkills.Add(new AbilityHoarwulfFrostBreath(this));

        if (HoarwulfType == 0)
        {
            SimpleSkillWithCallback cry_skill = new SimpleSkillWithCallback("Crystalize", this);
            cry_skill.InitWeaponAttack(ResistType.NONE, "Crystalize", "", 0.0f, FModEvents.HoarwulfCrystalize, "", 1, "Attack2", new SimpleSkillWithCallback.OnHitCallback(CrystalizeCallback), SkillTypeClassification.BUFF_SELF);
            cry_skill.CanWeCrit = false;
            cry_skill.CooldownRounds = 3;
            mSkills.Add(cry_skill);


            // Pack Hunt summons a YoungHoarwulf; DoCombatAi sets the same id again before
            // requesting the summon.
            AbilitySimpleSummon sum_skill = new AbilitySimpleSummon(EnemyIds.YoungHoarwulf, this);
            sum_skill.InitWeaponAttack("Pack Hunt", "", 0, FModEvents.HoarwulfFrostcall, "", 1, "Attack4", null);
            sum_skill.CanWeCrit = false;
            sum_skill.CooldownRounds = 3;
            mSkills.Add(sum_skill);


            mSkills.Add(new AbilityFrostcall(this));
        }


        switch (wulfType)
        {
            case 0: ClassName = "DireHoarwulf"; break;
            case 1: ClassName = "AdultHoarwulf"; break;
            // Any unlisted value falls through to the YoungHoarwulf name.
            case 2: default: ClassName = "YoungHoarwulf"; break;
        }


        ClassDescription = "<elementdark></elementdark>Human";
        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.HoarwulfDeath;
    }
    /// <summary>
    /// The cell this wolf last stood on. It is seeded at the start of an encounter and gets frozen
    /// terrain when the wolf moves away.
    /// </summary>
    Cell OldCell;
    public override void StartNewCombatEncounter()
    {
        base.StartNewCombatEncounter();
        OldCell = StageObject.Cell;
    }
    /// <summary>
    /// The event fires for every unit's move, so only this wolf's own moves count: the cell it left
    /// is frozen and the new cell becomes OldCell.
    /// </summary>
    private void OnMoveToCell(Cell cell, BaseClass obj)
    {
        if (obj == this)
        {
            AddSlowEffectToCell(OldCell, obj);
            OldCell = cell;
        }
    }
    public static void AddSlowEffectToCell(Cell cell, BaseClass obj)
    {
        // Does nothing while combat is being set up, for a null cell, or for a cell already listed
        // in IceTerrainCell.IceCells. A cell holding a unit that is not a good guy is also left
        // alone.
        if (!BasicEvent.IsEventSettingUpCombat && cell != null && IceTerrainCell.IceCells.Find(c => c.OurCell == cell) == null)
        {
            Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            if(u == null || u.CharacterClass.IsGoodGuy)
            {
                // Spawns the frozen-terrain prefab 15 units below the cell, parented to it. Units
                // entering it get SLOW for 3, it dispels after 10 turns, CellEffectsEnemies is
                // off, and it is destroyed along with the owner's stage object.
                var obj2 = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/FrozenTerrain.prefab"), cell.transform.position - new UnityEngine.Vector3(0, 15, 0), UnityEngine.Quaternion.identity, cell.transform);
                var avoidCell = obj2.GetComponent<AvoidCell>();
                avoidCell.AddDebuffOnEnter(ResistType.SLOW, 3);
                avoidCell.AutoDispellInNumTurns = 10;
                avoidCell.CellEffectsEnemies = false;
                obj.DestroyWhenStageObjDestroyed.Add(obj2);
            }
        }
    }
    /// <summary>
    /// Doubles the hit's damage against a target with the FREEZE debuff, so 12 becomes 24;
    /// otherwise the total passes through unchanged.
    /// </summary>
    public static float IceClawCallback(BaseClass target, bool didWeCrit, float damageTotal)
    {
        if (target.HasDebuff(ResistType.FREEZE))
        {
            damageTotal *= 2f;
        }
        return damageTotal;
    }
    /// <summary>
    /// Buffs the caster's defense, whatever the target is.
    /// </summary>
    public static void CrystalizeCallback(BaseSkill skill, BaseClass caster, BaseClass target)
    {
        caster.AddBuff(new BuffDefense(caster, null, 3, 1.5f));
    }
    public override void Init(bool isLoadedFromFile, string firstName = "", string lastName = "", int age = -1)
    {
        base.Init(isLoadedFromFile, firstName, lastName);
        // Subscribes here, and ShutdownStageObjects removes the handler, so the two must stay
        // paired or a removed wolf keeps reacting to moves.
        EventManager.Instance.OnEnterCombatCellEvent += OnMoveToCell;
    }
    public override void ShutdownStageObjects()
    {
        base.ShutdownStageObjects();
        EventManager.Instance.OnEnterCombatCellEvent -= OnMoveToCell;
    }
    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "FrostBreath")
            return TioAiPlayer.CellValueForArcInFrontOf(skill, cell, target, true);
        return 1f;
    }
    public override List<AiCombatDesire> DoCombatAi()
    {
        List<AiCombatDesire> list = new List<AiCombatDesire>();
        if (HoarwulfType == 0)
        {
            // Adds one Frostcall desire for each ice cell that holds a hero, so two occupied ice
            // cells add two desires.
            foreach (IceTerrainCell iceCell in IceTerrainCell.IceCells)
            {
                Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(iceCell.OurCell);
                if (unitOfCell != null && unitOfCell.CharacterClass.IsGoodGuy)
                {
                    list.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, SkillsByName.GetValue("Frostcall")));
                }
            }
            // The post-decrement compares the old value. Starting from 2, the first two calls
            // fail, and the third sees 0 and rolls, with 36 of the 100 values passing. The counter
            // is never reset, so every later call rolls too. The random roll is skipped while the
            // counter test fails.
            if (NumTillSummon-- <= 0 && UnityEngine.Random.Range(0, 100) <= 35)
            {
                ((mSkills.Find(f => f.GetType() == typeof(AbilitySimpleSummon)) as AbilitySimpleSummon)
                    ).EnemyId = EnemyIds.YoungHoarwulf;
                list.Add(new AiCombatDesire(AiCombatDesireType.SummonUnit, SkillsByName.GetValue("Summon")));
            }
        }
        // A 40% roll adds Crystalize, for variant 0 only.
        if(UnityEngine.Random.Range(0,100) < 40 && HoarwulfType == 0)
        {
            list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, SkillsByName.GetValue("Crystalize")));
        }
        // Frost Breath and Ice Claw are always offered, both as melee attacks.
        list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("FrostBreath")));
        list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("IceClaw")));
        return list;
    }
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }
    /// <summary>
    /// Default variant 0; AdultHoarwulf returns 1 and YoungHoarwulf returns 2.
    /// </summary>
    protected virtual int HoarwulfType { get { return 0; } }
}
