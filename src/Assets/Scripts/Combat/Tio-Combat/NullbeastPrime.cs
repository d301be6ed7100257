/*
 * Implements three nullbeast variants. The virtual NullbeastType decides which of Roar, Shroud and
 * Surge are added next to the Claw and Amplify skills that every variant has. Deadzone tiles tie
 * the skills together: Claw, Surge and Amplify create them through AddDeadzoneToCell into the
 * static DeadzoneEffects list, which all nullbeasts share. Roar, the Amplify AI test and
 * AnyPlayersInDeadzones all read that list. Shroud hides the beast until StartCombatTurn counts
 * ShroudCooldown down. Surge is split into parts: SurgeCallback scores a line of cells,
 * AnimateSurge lays deadzones along it, waits for SurgePauseIfNotDone to raise surgeFadedOut, and
 * then teleports the beast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class NullbeastPrime : BaseEnemy
{
  /// <summary>
  /// Holds one candidate cell on the surge line: the unit standing there and the score
  /// SurgeCallback gives it.
  /// </summary>
  private class MyTestedCell
  {
    public MyHexagon cell;
    public Unit character;

    public float favorability;
  }

  /// <summary>
  /// Set to 4 by Shroud and lowered at every turn start. The shroud lifts once it is 1 or less.
  /// </summary>
  public int ShroudCooldown;
  public bool IsShrouded;
  /// <summary>
  /// Index of the stealth material in ExtraMaterials. Index 0 is used to restore the normal look.
  /// </summary>
  private static int STEALTH_SHADER_INDEX = 1;
  /// <summary>
  /// Static, so tiles from every nullbeast are pooled here. It can hold destroyed entries, so
  /// AmplifyCallback and AddDeadzoneToCell prune it before use.
  /// </summary>
  public static List<DeadzoneTile> DeadzoneEffects = new List<DeadzoneTile>();

  public override FModEvents BasicWeaponSfx => FModEvents.GenericSwing;

  /// <summary>
  /// 0 selects the full set of skills; subclasses return other type numbers.
  /// </summary>
  protected virtual int NullbeastType => 0;

  /// <summary>
  /// The virtual NullbeastType is read inside the base constructor. The overrides return constants,
  /// so the subclass value reaches Setup.
  /// </summary>
  public NullbeastPrime() => this.Setup(this.NullbeastType);

  /// <summary>
  /// Every variant gets Claw and Amplify. Type 0 also gets Roar, Shroud and Surge, type 1 gets
  /// Shroud only, and type 2 gets Surge only. ClassName follows the type as well.
  /// </summary>
  protected void Setup(int type)
  {
    this.mCanBeHitWithAttackOfOpportunity = false;
    this.mIsGoodGuy = false;
    this.Type = EnemyType.MELEE;
    this.CanBleed = true;
    this.RemoveFromTurnOrderOnDeath = false;
    this.MainDamageType = ResistType.PIERCING;
    WeaponAttack skill = new WeaponAttack("Claw", (BaseClass) this);
    skill.InitWeaponAttack(ResistType.SLASHING, "Claw", "", 1f, 1f, FModEvents.NullbeastClaw, "", 1, "Attack0", (WeaponAttack.OnHitCallback) this.OnClaw, (WeaponAttack.OnHitCallback) null);
    skill.OnHitLandedSound = FModEvents.ClawHit;
    this.mSkills.Add((BaseSkill) skill);
    SimpleSkillWithCallback s1 = new SimpleSkillWithCallback("Amplify", this);
    s1.InitWeaponAttack(ResistType.NONE, "Amplify", "", 0.0f, FModEvents.NullbeastAmplify, "", 1, "Attack1", new SimpleSkillWithCallback.OnHitCallback(this.AmplifyCallback), SkillTypeClassification.BUFF_SELF, (GameObject) null, 0.0f);
    // The AI considers Amplify only for a unit standing on a deadzone tile.
    s1.AiTargetTestCallback = new BaseSkill.AiTargetTestCallbackDelegate(this.TestIfCanAmplify);
    s1.PanToTargetOnUse = s1.ShowTargettingOnCell = false;
    s1.CanWeCrit = false;
    s1.CooldownRounds = 4;
    this.mSkills.Add((BaseSkill) s1);
    if (type == 0)
    {
      SimpleSkillWithCallback s = new SimpleSkillWithCallback("Roar", this);
      s.InitWeaponAttack(ResistType.NONE, "Paralyzing Roar", "", 0.0f, FModEvents.NullbeastGrowl, "", 1, "Attack3", new SimpleSkillWithCallback.OnHitCallback(this.RoarCallback), SkillTypeClassification.SPELL_BUFF, (GameObject) null, 0.0f);
      s.PanToTargetOnUse = s.ShowTargettingOnCell = false;
      s.CanWeCrit = false;
      s.CooldownRounds = 4;
      this.mSkills.Add((BaseSkill) s);
    }
    if (type != 2)
    {
      SimpleSkillWithCallback s = new SimpleSkillWithCallback("Shroud", this);
      s.InitWeaponAttack(ResistType.NONE, "Deadzone Shroud", "", 0.0f, FModEvents.NullbeastShroud, "", 1, "Attack3", new SimpleSkillWithCallback.OnHitCallback(this.ShroudCallback), SkillTypeClassification.BUFF_SELF, (GameObject) null, 0.0f);
      s.CanWeCrit = false;
      s.CooldownRounds = 4;
      this.mSkills.Add((BaseSkill) s);
    }
    if (type != 1)
    {
      SimpleSkillWithCallback s = new SimpleSkillWithCallback("Surge", this);
      s.InitWeaponAttack(ResistType.NONE, "Deadzone Surge", "", 0.0f, FModEvents.NullbeastSurgeStart, "", 3, "Attack2", new SimpleSkillWithCallback.OnHitCallback(this.SurgeCallback), SkillTypeClassification.RANGE_DMG, (GameObject) null, 0.0f);
      // SurgePauseIfNotDone is wired in as the skill's misc callback. It gives the go-ahead that
      // AnimateSurge waits for before moving the beast.
      s.MiscCB = new SimpleSkillWithCallback.OnHitCallback(this.SurgePauseIfNotDone);
      s.CanWeCrit = false;
      s.CooldownRounds = 2;
      s.PanToTargetOnUse = s.ShowTargettingOnCell = false;
      this.mSkills.Add((BaseSkill) s);
    }
    switch (type)
    {
      case 0:
        this.ClassName = "NullbeastPrime";
        break;
      case 1:
        this.ClassName = "NullbeastStalker";
        break;
      case 2:
        this.ClassName = "NullbeastDisrupter";
        break;
    }
    this.ClassDescription = "<elementdark></elementdark>Human";
    this.PreferredCol = CombatPositionCol.FRONT;
    this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
    this.VoicePack.OnTakeDamage = FModEvents.NullbeastHit;
    this.DeathCry = FModEvents.BodyFallDown;
  }

  /// <summary>
  /// AddDeadzoneToCell parents each tile under its cell, which is why a child-component lookup on
  /// the cell finds it.
  /// </summary>
  public bool TestIfCanAmplify(BaseClass unit, BaseSkill skill)
  {
    return (UnityEngine.Object) unit.StageObject.Cell.GetComponentInChildren<DeadzoneTile>() != (UnityEngine.Object) null;
  }

  private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
  {
  }

  /// <summary>
  /// Hides the beast and swaps in the stealth material. Counting from 4, the turn starts lower the
  /// value to 3, then 2, then 1, so the beast is revealed at the third turn start after casting.
  /// </summary>
  public void ShroudCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    this.IsShrouded = true;
    this.ShroudCooldown = 4;
    this.IsTargettable = false;
    this.StageObject.CharacterSprite.material = this.StageObject.CharacterObject.GetComponent<CharacterAnimationHandler>().ExtraMaterials[NullbeastPrime.STEALTH_SHADER_INDEX];
  }

  /// <summary>
  /// Drops dead or cell-less tiles, picks one surviving tile at random, and spreads a deadzone to
  /// each of its valid neighbours that has no obstacle. Nothing happens when no tiles remain.
  /// </summary>
  public void AmplifyCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    for (int index = 0; index < NullbeastPrime.DeadzoneEffects.Count; ++index)
    {
      // Decrementing the index after RemoveAt keeps the loop from skipping the element that shifts
      // into this slot.
      if ((UnityEngine.Object) NullbeastPrime.DeadzoneEffects[index] == (UnityEngine.Object) null || (UnityEngine.Object) NullbeastPrime.DeadzoneEffects[index].OurCell == (UnityEngine.Object) null)
        NullbeastPrime.DeadzoneEffects.RemoveAt(index--);
    }
    if (NullbeastPrime.DeadzoneEffects.Count <= 0)
      return;
    foreach (Cell validCellNeighbour in NullbeastPrime.DeadzoneEffects[UnityEngine.Random.Range(0, NullbeastPrime.DeadzoneEffects.Count)].OurCell.GetValidCellNeighbours())
    {
      if ((UnityEngine.Object) (validCellNeighbour as MyHexagon).Obstacle == (UnityEngine.Object) null)
        this.AddDeadzoneToCell(validCellNeighbour);
    }
  }

  /// <summary>
  /// Puts every living party member who stands on a deadzone tile to sleep for one turn. The inner
  /// loop stops at the first member it finds on each tile.
  /// </summary>
  public void RoarCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    IList<BaseClass> aliveParty = PartyManager.Instance.GetCurrentAliveParty();
    foreach (DeadzoneTile deadzoneEffect in NullbeastPrime.DeadzoneEffects)
    {
      if ((UnityEngine.Object) deadzoneEffect != (UnityEngine.Object) null)
      {
        foreach (BaseClass baseClass in (IEnumerable<BaseClass>) aliveParty)
        {
          if ((UnityEngine.Object) deadzoneEffect.OurCell == (UnityEngine.Object) baseClass.StageObject.Cell)
          {
            baseClass.AddDebuff((DebuffBase) new DebuffSleep(baseClass, (BaseClass) null, 1));
            break;
          }
        }
      }
    }
  }

  public override bool StartCombatTurn()
  {
    // The counter drops on every turn start, even when the beast is not shrouded. Only the
    // IsShrouded check decides whether the reveal happens.
    --this.ShroudCooldown;
    if (this.ShroudCooldown <= 1 && this.IsShrouded)
    {
      this.IsTargettable = true;
      this.IsShrouded = false;
      this.StageObject.CharacterSprite.material = this.StageObject.CharacterObject.GetComponent<CharacterAnimationHandler>().ExtraMaterials[0];
    }
    return base.StartCombatTurn();
  }

  /// <summary>
  /// Set by SurgeCallback and cleared by AnimateSurge once the teleport completes.
  /// </summary>
  private bool isSurging { get; set; }

  /// <summary>
  /// The go-ahead AnimateSurge polls. SurgeCallback resets it and SurgePauseIfNotDone raises it.
  /// </summary>
  private bool surgeFadedOut { get; set; } = false;

  /// <summary>
  /// If the surge has not finished yet, the animator is frozen at this point. AnimateSurge restores
  /// its speed to 1 after moving the beast.
  /// </summary>
  public void SurgePauseIfNotDone(BaseSkill skill, BaseClass user, BaseClass target)
  {
    if (this.isSurging)
      this.StageObject.GetAnimator().speed = 0.0f;
    this.surgeFadedOut = true;
  }

  /// <summary>
  /// Looks along a straight left or right line, toward the target's side, at up to 5 cells from the
  /// caster. Only empty cells are scored. For each living party member adjacent to the cell, the
  /// cell gets 100 minus 10 times that member's hate rank, plus 50 if the cell lies directly past
  /// the member in that direction, minus 100 if the cell is within 2 of the caster. For example, an
  /// empty cell 3 away, next to and just past the most hated member, scores 150.
  /// </summary>
  public void SurgeCallback(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
  {
    this.surgeFadedOut = false;
    this.isSurging = true;
    HexDirection dir = (double) target.StageObject.Cell.transform.position.x > (double) caster.StageObject.Cell.transform.position.x ? HexDirection.RIGHT : HexDirection.LEFT;
    Cell celInDirection = caster.StageObject.Cell;
    IList<BaseClass> aliveSortedByMostHated = PartyManager.Instance.GetCurrentAlivePartySortedByMostHated(this);
    List<NullbeastPrime.MyTestedCell> Cells = new List<NullbeastPrime.MyTestedCell>();
    if (!((UnityEngine.Object) celInDirection != (UnityEngine.Object) null))
      return;
    for (int index = 0; index < 5; ++index)
    {
      celInDirection = celInDirection.GetCelInDirection(dir);
      if (!((UnityEngine.Object) celInDirection != (UnityEngine.Object) null))
        break;
      NullbeastPrime.MyTestedCell myTestedCell = new NullbeastPrime.MyTestedCell();
      myTestedCell.cell = celInDirection as MyHexagon;
      myTestedCell.character = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(celInDirection);
      if ((UnityEngine.Object) myTestedCell.character == (UnityEngine.Object) null)
      {
        for (int index1 = 0; index1 < aliveSortedByMostHated.Count; ++index1)
        {
          if (aliveSortedByMostHated[index1].StageObject.Cell.GetDistance(celInDirection) == 1)
          {
            if (caster.StageObject.Cell.GetDistance(myTestedCell.cell) < 3)
              myTestedCell.favorability -= 100f;
            myTestedCell.favorability += (float) (100 - index1 * 10);
            if ((UnityEngine.Object) aliveSortedByMostHated[index1].StageObject.Cell.GetCelInDirection(dir) == (UnityEngine.Object) celInDirection)
              myTestedCell.favorability += 50f;
          }
        }
      }
      Cells.Add(myTestedCell);
    }
    // LINQ's OrderByDescending is stable, so cells with equal scores keep their order along the
    // line. Occupied cells keep a score of 0.
    List<NullbeastPrime.MyTestedCell> list = Cells.OrderByDescending<NullbeastPrime.MyTestedCell, float>((Func<NullbeastPrime.MyTestedCell, float>) (d => d.favorability)).ToList<NullbeastPrime.MyTestedCell>();
    MyHexagon cell = list[0].cell;
    int index2 = 1;
    // Moves down the ranking until it finds a cell the beast can stand on. If none is standable,
    // it logs a warning and keeps the last cell it tried.
    while (!cell.CanWeStandHere)
    {
      if (index2 < list.Count)
      {
        cell = list[index2++].cell;
      }
      else
      {
        UnityEngine.Debug.LogWarning((object) "Nullbeast couldn't find a valid hex to warp to");
        break;
      }
    }
    // The unsorted line order is passed on, so deadzones are laid outward from the caster.
    SystemsManager.Instance.StartChildCoroutine(this.AnimateSurge(Cells, cell, dir));
  }

  /// <summary>
  /// Every 0.1 seconds it lays an effect and a deadzone on each line cell in turn, stopping at the
  /// destination itself, and mirrors the effect when surging left. It then waits for surgeFadedOut.
  /// The teleport order matters: the exit event fires on the old cell, the old cell's occupant is
  /// cleared, the beast is moved and its cell set, the new cell is occupied, and finally the enter
  /// event fires.
  /// </summary>
  private IEnumerator AnimateSurge(List<NullbeastPrime.MyTestedCell> Cells, MyHexagon destination, HexDirection dir)
  {
    yield return (object) new WaitForSeconds(0.1f);
    for (int index = 0; index < Cells.Count; ++index)
    {
      MyHexagon cell = Cells[index].cell;
      if ((UnityEngine.Object) cell == (UnityEngine.Object) destination)
        break;
      FModSounds.Instance.PlayOneShot(FModEvents.NullbeastSurgeMid);
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StageObject.EffectPrefabs[0], cell.transform.position, Quaternion.identity);
      this.AddDeadzoneToCell(cell);
      if (dir == HexDirection.LEFT)
        gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
      yield return (object) new WaitForSeconds(0.1f);
    }
    while (!this.surgeFadedOut)
      yield return (object) null;
    EventManager.Instance.TriggerOnExitCombatCellEvent(this.StageObject.Cell, (BaseClass) this);
    FModSounds.Instance.PlayOneShot(FModEvents.NullbeastSurgeEnd);
    this.isSurging = false;
    this.StageObject.GetAnimator().speed = 1f;
    this.StageObject.Cell.SetOccupiedObject((BaseUnitStageObject) null);
    this.StageObject.transform.position = destination.transform.position;
    this.StageObject.Cell = destination;
    this.StageObject.Cell.SetOccupiedObject(this.StageObject);
    EventManager.Instance.TriggerOnEnterCombatCellEvent(this.StageObject.Cell, (BaseClass) this);
    yield return (object) null;
  }

  /// <summary>
  /// Always leaves a deadzone under the target. The 3-turn bleed is added only while the beast is
  /// shrouded.
  /// </summary>
  public float OnClaw(BaseClass target, bool didWeCrit, float damageDealt)
  {
    if (this.IsShrouded)
      target.AddDebuff((DebuffBase) new DebuffBleed(target, (BaseClass) this, 3));
    this.AddDeadzoneToCell(target.StageObject.Cell);
    return 0.0f;
  }

  /// <summary>
  /// Skips cells that are null, not valid in combat, forced untargettable, or holes. Any tile
  /// already on the cell is shut down and removed, so the list keeps at most one live tile per
  /// cell. The new tile is parented to the cell and records it in OurCell.
  /// </summary>
  private void AddDeadzoneToCell(Cell cell)
  {
    if ((UnityEngine.Object) cell == (UnityEngine.Object) null || !cell.ValidHexInCombat || cell.ForceUntargettable || cell.OccupyingObject is CombatGridObstacle && (cell.OccupyingObject as CombatGridObstacle).IsHole)
      return;
    for (int index = 0; index < NullbeastPrime.DeadzoneEffects.Count; ++index)
    {
      if ((UnityEngine.Object) NullbeastPrime.DeadzoneEffects[index] == (UnityEngine.Object) null)
        NullbeastPrime.DeadzoneEffects.RemoveAt(index--);
      else if ((UnityEngine.Object) NullbeastPrime.DeadzoneEffects[index].OurCell == (UnityEngine.Object) cell)
      {
        NullbeastPrime.DeadzoneEffects[index].Shutdown();
        NullbeastPrime.DeadzoneEffects.RemoveAt(index--);
      }
    }
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.StageObject.EffectPrefabs[1], cell.transform.position, Quaternion.identity);
    gameObject.transform.SetParent(cell.transform);
    gameObject.name = "deadzone";
    DeadzoneTile component = gameObject.GetComponent<DeadzoneTile>();
    component.OurCell = cell;
    NullbeastPrime.DeadzoneEffects.Add(component);
  }

  /// <summary>
  /// Every skill asks to be used from an adjacent hex.
  /// </summary>
  public override int GetPreferredDistance(BaseSkill skill) => 1;

  /// <summary>
  /// Static and shared by every nullbeast. True as soon as one living party member stands on any
  /// tile that still exists.
  /// </summary>
  public static bool AnyPlayersInDeadzones()
  {
    IList<BaseClass> aliveParty = PartyManager.Instance.GetCurrentAliveParty();
    foreach (DeadzoneTile deadzoneEffect in NullbeastPrime.DeadzoneEffects)
    {
      if ((UnityEngine.Object) deadzoneEffect != (UnityEngine.Object) null)
      {
        foreach (BaseClass baseClass in (IEnumerable<BaseClass>) aliveParty)
        {
          if ((UnityEngine.Object) deadzoneEffect.OurCell == (UnityEngine.Object) baseClass.StageObject.Cell)
            return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Only Surge is scored, and only when the target lies directly left or right of the cell. The
  /// two hexes beyond the cell must exist and hold no non-good-guy units, and the third hex must be
  /// standable. One good guy in those two hexes scores 1, but only if the target is more than 1
  /// away. Two good guys score 2. For example, the pattern cell, hero, hero, empty floor scores 2.
  /// </summary>
  public override float ConsiderTargetViabilityFromCell(
    BaseSkill skill,
    Cell cell,
    BaseClass target)
  {
    if (!(skill.IdName == "Surge"))
      return 1f;
    HexDirection hexDirection = Hexagon.GetHexDirection(cell, target.StageObject.Cell);
    if (hexDirection != HexDirection.LEFT && hexDirection != HexDirection.RIGHT)
      return 0.0f;
    Cell celInDirection = cell.GetCelInDirection(hexDirection);
    float num1 = 0.0f;
    for (int index = 0; index < 2; ++index)
    {
      if ((UnityEngine.Object) celInDirection == (UnityEngine.Object) null)
        return 0.0f;
      if ((UnityEngine.Object) celInDirection.Unit != (UnityEngine.Object) null)
      {
        if (!celInDirection.Unit.CharacterClass.IsGoodGuy)
          return 0.0f;
        ++num1;
      }
      celInDirection = celInDirection.GetCelInDirection(hexDirection);
    }
    if ((UnityEngine.Object) celInDirection == (UnityEngine.Object) null || !celInDirection.CanWeStandHere)
      return 0.0f;
    if ((double) num1 == 1.0 && target.StageObject.Cell.GetDistance(cell) > 1)
      return 1f;
    return (double) num1 == 2.0 ? 2f : 0.0f;
  }

  /// <summary>
  /// Desires are listed in this order: Roar with a 70% chance if any player stands in a deadzone,
  /// Amplify with a 50% chance if any tiles exist, and then always Surge and Claw.
  /// </summary>
  public override List<AiCombatDesire> DoCombatAi()
  {
    List<AiCombatDesire> aiCombatDesireList = new List<AiCombatDesire>();
    if (UnityEngine.Random.Range(0, 100) < 70 && NullbeastPrime.AnyPlayersInDeadzones())
      aiCombatDesireList.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, this.SkillsByName.GetValue<string, BaseSkill>("Roar")));
    if (UnityEngine.Random.Range(0, 100) < 50 && NullbeastPrime.DeadzoneEffects.Count > 0)
      aiCombatDesireList.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue<string, BaseSkill>("Amplify")));
    AiCombatDesire aiCombatDesire = new AiCombatDesire(AiCombatDesireType.RangeAttack, this.SkillsByName.GetValue<string, BaseSkill>("Surge"));
    aiCombatDesireList.Add(aiCombatDesire);
    aiCombatDesireList.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue<string, BaseSkill>("Claw")));
    return aiCombatDesireList;
  }
}
