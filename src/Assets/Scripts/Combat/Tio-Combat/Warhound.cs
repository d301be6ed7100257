/*
 * Defines a beast melee enemy. Its Claw, which doubles as its attack of opportunity, restrains
 * targets it damages, and its Snarl lowers the spirit of every unit in an arc toward the target's
 * side. ConsiderTargetViabilityFromCell scores cells for Snarl by counting good guys in that arc,
 * and DoCombatAi offers Snarl before Claw every turn.
 */
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class Warhound : BaseEnemy
{
  public override FModEvents BasicWeaponSfx => FModEvents.GenericSwing;

  public Warhound()
  {
    this.mIsGoodGuy = false;
    this.Type = EnemyType.MELEE;
    this.CanBleed = true;
    this.RemoveFromTurnOrderOnDeath = false;
    this.MainDamageType = ResistType.SLASHING;
    this.DataSubCategory = "Beasts/";
    WeaponAttack skill = new WeaponAttack("Claw", (BaseClass) this);
    this.AttackOfOpportunitySkill = (BaseSkill) skill;
    // WarhoundPounce is registered in the second hit-callback slot, and the first slot is left
    // null.
    skill.InitWeaponAttack(ResistType.SLASHING, "Claw", "", 1f, 0.0f, FModEvents.WarhoundClaw, "", 1, "Attack0", (WeaponAttack.OnHitCallback) null, new WeaponAttack.OnHitCallback(this.WarhoundPounce));
    this.mSkills.Add((BaseSkill) skill);
    SimpleSkillWithCallback s = new SimpleSkillWithCallback("WarhoundSnarl", this);
    s.InitWeaponAttack(ResistType.NONE, "Snarl", "", 0.0f, FModEvents.RisenShout, "", 1, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.SnarlCallback), SkillTypeClassification.SPELL_DMG, (GameObject) null, 0.0f);
    s.CooldownRounds = 4;
    s.CanWeCrit = false;
    this.mSkills.Add((BaseSkill) s);
    this.ClassName = "Warhound";
    this.ClassDescription = "<elementdark></elementdark>Warhound";
    this.PreferredCol = CombatPositionCol.FRONT;
    this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
    this.DeathCry = FModEvents.OutlawDeath;
  }

  /// <summary>
  /// Restrains the target for 1 turn only when the hit dealt positive damage. The damage is
  /// returned unchanged.
  /// </summary>
  private float WarhoundPounce(BaseClass target, bool didWeCrit, float damageDealt)
  {
    if ((double) damageDealt > 0.0)
    {
      DebuffRestrain debuff = new DebuffRestrain(target, (BaseClass) this, 1);
      target.AddDebuff((DebuffBase) debuff);
    }
    return damageDealt;
  }

  /// <summary>
  /// The arc is taken from the hex next to the caster, on whichever side the target's x position
  /// lies; targets level with the caster count as left. Every unit in that arc loses 10 spirit,
  /// whichever side it fights for.
  /// </summary>
  private void SnarlCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    List<Cell> cellList = new List<Cell>();
    if ((double) target.StageObject.Cell.transform.position.x > (double) caster.StageObject.Cell.transform.position.x)
      cellList.AddRange((IEnumerable<Cell>) s.GetNeighborCellsInArc(caster.StageObject.Cell.GetCelInDirection(HexDirection.RIGHT)));
    else
      cellList.AddRange((IEnumerable<Cell>) s.GetNeighborCellsInArc(caster.StageObject.Cell.GetCelInDirection(HexDirection.LEFT)));
    for (int index = 0; index < cellList.Count; ++index)
    {
      Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cellList[index]);
      if ((UnityEngine.Object) unitOfCell != (UnityEngine.Object) null)
        unitOfCell.CharacterClass.ModifySpirit(-10, true);
    }
  }

  /// <summary>
  /// Counts 0.75 for each good guy in the arc on the target's side of the cell, so three heroes
  /// score 2.25. Skills other than Snarl score 1.
  /// </summary>
  public override float ConsiderTargetViabilityFromCell(
    BaseSkill skill,
    Cell cell,
    BaseClass target)
  {
    if (!(skill.IdName == "WarhoundSnarl"))
      return 1f;
    float cellNeighboursInArc = 0.0f;
    foreach (Cell validCellNeighbourse in cell.GetValidCellNeighboursInArc((double) target.StageObject.Cell.transform.position.x < (double) cell.transform.position.x ? HexDirection.LEFT : HexDirection.RIGHT))
    {
      if ((UnityEngine.Object) validCellNeighbourse != (UnityEngine.Object) null && (UnityEngine.Object) validCellNeighbourse.Unit != (UnityEngine.Object) null && validCellNeighbourse.Unit.CharacterClass.IsGoodGuy)
        cellNeighboursInArc += 0.75f;
    }
    return cellNeighboursInArc;
  }

  /// <summary>
  /// Snarl is always offered first, with Claw as the second choice.
  /// </summary>
  public override List<AiCombatDesire> DoCombatAi()
  {
    return new List<AiCombatDesire>()
    {
      new AiCombatDesire(AiCombatDesireType.SpellAttack, this.SkillsByName.GetValue<string, BaseSkill>("WarhoundSnarl")),
      new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue<string, BaseSkill>("Claw"))
    };
  }
}
