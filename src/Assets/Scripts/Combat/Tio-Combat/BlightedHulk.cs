/*
 * Defines a melee demon enemy with two attacks: a basic swing that knocks targets back, and a
 * stampede that takes two turns. DoCombatAi picks a party member's cell as chargeToCell and may
 * ask for the StampedeChannel skill. That skill's callback sets IsCharging and marks warning hexes
 * along the path. On the next turn the AI sees IsCharging and asks for StampedeAttack, whose
 * callback starts the _charge coroutine to run the path. chargeToCell and IsCharging carry state
 * between these steps, and other hulks read IsCharging so that they don't start a stampede of
 * their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class BlightedHulk : BaseEnemy
{
  private SimpleSkillWithCallback chargeSkill;
  private SimpleSkillWithCallback pullAttack;
  /// <summary>
  /// Set by the channel callback and cleared by the attack callback or an interrupt. While it is
  /// true, DoCombatAi offers only StampedeAttack.
  /// </summary>
  private bool IsCharging;
  /// <summary>
  /// Chosen by DoCombatAi. Both the warning path and the charge path are computed toward it, so it
  /// has to be set before the channel callback runs.
  /// </summary>
  private Cell chargeToCell;

  public override FModEvents BasicWeaponSfx => FModEvents.Count;

  public BlightedHulk()
  {
    this.mIsGoodGuy = false;
    this.Type = EnemyType.MELEE;
    this.CanBleed = true;
    this.RemoveFromTurnOrderOnDeath = false;
    this.MainDamageType = ResistType.PIERCING;
    WeaponAttack skill = new WeaponAttack("Overpower", (BaseClass) this);
    // OnTouch is registered in the first hit-callback slot, so every Overpower hit goes through
    // its knockback check.
    skill.InitWeaponAttack(ResistType.SLASHING, "Overpower", "", 1f, 0.0f, FModEvents.BlightedSwipe, "", 1, "Attack0", (WeaponAttack.OnHitCallback) this.OnTouch, (WeaponAttack.OnHitCallback) null);
    this.mSkills.Add((BaseSkill) skill);
    // The same Overpower instance also serves as the attack of opportunity.
    this.AttackOfOpportunitySkill = (BaseSkill) skill;
    this.chargeSkill = new SimpleSkillWithCallback("StampedeChannel", this);
    this.chargeSkill.InitWeaponAttack(ResistType.NONE, "Stampede", "", 0.0f, FModEvents.BlightedStampedeStart, "", 99, "Channel0", new SimpleSkillWithCallback.OnHitCallback(this.StampedeChargeCallback), SkillTypeClassification.SPELL_DMG, (GameObject) null, 0.0f);
    this.chargeSkill.AnimationIsBool = true;
    this.chargeSkill.CooldownRounds = 4;
    // The channel lasts three turns. The hulk's next DoCombatAi still switches to StampedeAttack
    // as soon as IsCharging is set.
    this.chargeSkill.ChannelTurnLength = 3;
    this.chargeSkill.CanWeCrit = false;
    this.mSkills.Add((BaseSkill) this.chargeSkill);
    this.pullAttack = new SimpleSkillWithCallback("StampedeAttack", this);
    this.pullAttack.InitWeaponAttack(ResistType.NONE, "Stampede", "", 0.0f, FModEvents.Count, "", 99, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.StampedeCallback), SkillTypeClassification.MELEE_DMG, (GameObject) null, 0.0f);
    this.pullAttack.CanWeCrit = false;
    // Movement is blocked because _charge moves the hulk itself, cell by cell.
    this.pullAttack.PreventMovement = true;
    this.mSkills.Add((BaseSkill) this.pullAttack);
    this.ClassName = "BlightedHulk";
    this.ClassDescription = "<elementdark></elementdark>Demon";
    this.PreferredCol = CombatPositionCol.FRONT;
    this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
    this.DeathCry = FModEvents.Count;
  }

  /// <summary>
  /// Clearing IsCharging here means the next DoCombatAi falls back to normal choices instead of
  /// launching a stampede that no longer has a channel behind it.
  /// </summary>
  public override void InterruptCasting(List<ResistType> conditionsToRemove)
  {
    base.InterruptCasting(conditionsToRemove);
    this.IsCharging = false;
  }

  /// <summary>
  /// With no destination chosen, the channel animation is switched off instead, and IsCharging
  /// stays false.
  /// </summary>
  public void StampedeChargeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    if ((UnityEngine.Object) this.chargeToCell != (UnityEngine.Object) null)
    {
      this.IsCharging = true;
      this.SetChanneledTargets();
    }
    else
      this.SetAnimBool("Channel0", false);
  }

  /// <summary>
  /// Adds a warning marker to each cell on the path from the hulk toward chargeToCell, found while
  /// ignoring other units so that occupied hexes are marked as well.
  /// </summary>
  public override void SetChanneledTargets()
  {
    base.SetChanneledTargets();
    List<Cell> list = this.StageObject.FindPathIgnoreOtherUnits(CombatEngineTIO.Instance.CellGrid.Cells, this.chargeToCell);
    for (int index = 0; index < list.Count; ++index)
      this.AddHexAttackWarning(list[index] as MyHexagon);
  }

  public void StampedeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    this.IsCharging = false;
    this.SetAnimBool("Channel0", false);
    SystemsManager.Instance.StartCoroutine(this._charge(s));
  }

  /// <summary>
  /// Walks the path in the reverse of the order FindPathIgnoreOtherUnits returns it. For each cell,
  /// any unit standing there is knocked aside relative to the hulk's current cell and takes
  /// crushing damage, and then the hulk waits frame by frame until it reaches that cell.
  /// EndCurrentTurnAsap stops both the wait and the walk. After a fixed 2 second pause the ability
  /// is finished, but only if it is still this hulk's turn.
  /// </summary>
  private IEnumerator _charge(SimpleSkillWithCallback skill)
  {
    FModSounds.Instance.PlayOneShot(FModEvents.BlightedStampedeAttack);
    List<Cell> list = this.StageObject.FindPathIgnoreOtherUnits(CombatEngineTIO.Instance.CellGrid.Cells, this.chargeToCell);
    list.Reverse();
    foreach (Cell cell1 in list)
    {
      if ((UnityEngine.Object) cell1.Unit != (UnityEngine.Object) null)
      {
        cell1.Unit.KnockbackCharacterToTheSide(this.StageObject.Cell, false, true);
        // Damage comes from the StampedeAttack skill looked up by name, not from the skill
        // parameter.
        BaseSkill skill1 = this.SkillsByName.GetValue<string, BaseSkill>("StampedeAttack");
        cell1.Unit.CharacterClass.TakeDamage(skill1, ResistType.CRUSHING, skill1.GetDamageAmount(this), (BaseClass) this);
        FModSounds.Instance.PlayOneShot(FModEvents.BluntedHit);
      }
      this.StageObject.ForceMoveToNewLocationGradually(cell1);
      while ((UnityEngine.Object) this.StageObject.Cell != (UnityEngine.Object) cell1)
      {
        if (this.EndCurrentTurnAsap)
          break;
        yield return (object) null;
      }
      if (this.EndCurrentTurnAsap)
        break;
    }
    if (!this.EndCurrentTurnAsap)
      this.SetTriggerAnim("Attack2");
    yield return (object) new WaitForSeconds(2f);
    if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this)
    {
      CombatEngineTIO.Instance.IsForcingAbility = false;
      this.AbilityFinished(skill);
    }
  }

  /// <summary>
  /// Knocks the target back 2 cells, except when it is the target's own turn.
  /// </summary>
  public float OnTouch(BaseClass target, bool didWeCrit, float damageDealt)
  {
    if (CombatEngineTIO.Instance.GetCurrentCharactersTurn() != target)
      target.StageObject.KnockbackCharacter(this.StageObject.Cell, 2);
    return 0.0f;
  }

  /// <summary>
  /// Only StampedeChannel is scored; every other skill gets 1. A cell counts only if the hexes
  /// behind the target (seen from the cell) and behind the cell (seen from the target) are both
  /// standable. Any exception from these lookups is swallowed and scores the cell 0.
  /// </summary>
  public override float ConsiderTargetViabilityFromCell(
    BaseSkill skill,
    Cell cell,
    BaseClass target)
  {
    if (!(skill.IdName == "StampedeChannel"))
      return 1f;
    try
    {
      if (cell.GetCellBehind(target.StageObject.Cell).CanWeStandHere && target.StageObject.Cell.GetCellBehind(cell).CanWeStandHere)
        return TioAiPlayer.CellValueForKnockback(skill, cell, target, 0.9f);
    }
    catch (Exception)
    {
    }
    return 0.0f;
  }

  public override List<AiCombatDesire> DoCombatAi()
  {
    List<AiCombatDesire> aiCombatDesireList = new List<AiCombatDesire>();
    if (this.IsCharging)
    {
      AiCombatDesire aiCombatDesire = new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue<string, BaseSkill>("StampedeAttack"));
      aiCombatDesireList.Add(aiCombatDesire);
    }
    else
    {
      // Stays true unless some other living hulk is already charging. This hulk can't be charging
      // itself inside this branch.
      bool flag = true;
      foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
      {
        if (enemy.IsAlive && enemy is BlightedHulk && (enemy as BlightedHulk).IsCharging)
          flag = false;
      }
      if (flag)
      {
        // num1 tracks the nearest party distance, and num2 the farthest distance that is still
        // within 4. For example, with members at distances 2, 4 and 6, num1 becomes 2 and
        // chargeToCell becomes the cell of the member at 4. If nobody is within 4, chargeToCell
        // keeps its previous value.
        int num1 = 999;
        int num2 = 0;
        foreach (BaseClass baseClass in (IEnumerable<BaseClass>) PartyManager.Instance.GetCurrentAliveParty())
        {
          int distance = baseClass.StageObject.Cell.GetDistance(this.StageObject.Cell);
          if (distance < num1)
            num1 = distance;
          if (distance > num2 && distance <= 4)
          {
            num2 = distance;
            this.chargeToCell = baseClass.StageObject.Cell;
          }
        }
        // A coin flip, and only when someone is within 4 cells. The channel may be offered without
        // a target because its destination is already stored in chargeToCell.
        if (UnityEngine.Random.Range(0, 100) < 50 && num1 <= 4)
        {
          AiCombatDesire aiCombatDesire = new AiCombatDesire(AiCombatDesireType.SpellAttack, this.SkillsByName.GetValue<string, BaseSkill>("StampedeChannel"))
          {
            CanStillAttackWithoutTarget = true
          };
          aiCombatDesireList.Add(aiCombatDesire);
        }
      }
      // Overpower is always added last, as the fallback after any stampede desire.
      AiCombatDesire aiCombatDesire1 = new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue<string, BaseSkill>("Overpower"));
      aiCombatDesireList.Add(aiCombatDesire1);
    }
    return aiCombatDesireList;
  }
}
