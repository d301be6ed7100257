/*
 * Implements a lightning skill that hits the aimed cell plus every neighbouring cell holding a
 * unit, then damages them after a short delay. DealDamage rebuilds the target list from the last
 * targeted cell and the caster's cell. It spawns a strike effect on each cell and one line effect
 * for each unordered pair of cells, then starts the _doDmg coroutine. That coroutine recomputes
 * the same list 0.3 seconds later and applies scaled damage, crits and a static-charge debuff.
 * GetTargettedCells serves both passes and the damage preview, so all three agree on which cells
 * are hit and in what order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityArcLightning : PlayerSkill
{
    /// <summary>
    /// Damage multiplier indexed by a cell's hex distance from the first (aimed) cell: the aimed
    /// cell takes the full amount and a cell one step away takes 0.75 of it. GetTargettedCells adds
    /// only direct neighbours after the aimed cell, so an amount of 40 gives 40 on the target and
    /// 30 on each neighbour.
    /// </summary>
    private static float[] dmgPercent = new float[] { 1.0f, 0.75f, 0.75f };

    /// <summary>
    /// mDamageStrength 0.5 is the multiplier _doDmg passes to GetDamageAmount; CanTargetAlly lets
    /// the skill be aimed at a cell holding an ally.
    /// </summary>
    public AbilityArcLightning(BaseClass c) : base(c)
    {
        IdName = "ArcLightning";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        mResourceSkillAnimation = "Attack2";
        mToolTipInfo.aoeDetails = "3";
        mToolTipInfo.hexPreviewAnim = HexPreviewAnimType.ArcUpOrDown.ToString();
        mToolTipInfo.castTimeInfo = "Instant";
        mDamageStrength = 0.5f;
        CanTargetAlly = true;
    }

    public override void PostInit()
    {
        base.PostInit();

        // Binds each upgrade slot, addressed by row then column, to a generic stat effect and
        // amount; no slot here uses CUSTOM, and this class checks no upgrade itself.
        UpgradeData.GetUpgrade(0, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(0, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.25f);
        UpgradeData.GetUpgrade(1, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);   
        UpgradeData.GetUpgrade(1, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(1, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(1, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_DMG, 0.3f); 
        UpgradeData.GetUpgrade(2, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f);
        UpgradeData.GetUpgrade(2, 2).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(2, 3).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_RANGE, 1f);
        UpgradeData.GetUpgrade(3, 0).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
        UpgradeData.GetUpgrade(3, 1).SetEffect(AbilityUpgradeEffectEnum.USER_MODIFY_CHARGE, 1f); 
    }

    protected override void DealDamage(float attackStrength)
    {
        base.DealDamage(attackStrength);

        // The cell list is rebuilt from mLastCellTargetted and the caster's current cell rather
        // than passed in, so it matches what _doDmg computes later.
        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);

        // Records cell pairs that already have a line effect, so each pair gets one line whichever
        // of its cells is visited first; three cells yield three lines rather than six.
        List<CellChecked> cts = new List<CellChecked>();

        for(int i = 0; i < cells.Count; i++)
        {
            // One strike effect per targeted cell; setting Skill on its first child links the
            // effect back to this skill.
            GameObject gg = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Arclightning/arcLightning.prefab"));
            gg.transform.position = cells[i].transform.position;
            gg.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;

            for(int aaa = 0; aaa < cells.Count; aaa++)
            {
                if(aaa != i)
                {
                    bool canClone = true;

                    foreach (CellChecked ee in cts)
                    {
                        if((ee.c0 == cells[i] && ee.c1 == cells[aaa]) || (ee.c1 == cells[i] && ee.c0 == cells[aaa]))
                        {
                            canClone = false;
                            break;
                        }
                    }

                    if(canClone)
                    {

                        gg = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Arclightning/arcLightningLine.prefab"));
                        // The line sits at the midpoint between the two cells, e.g. cells at x=0
                        // and x=2 place it at x=1.
                        gg.transform.position = cells[i].transform.position + ((cells[aaa].transform.position - cells[i].transform.position) * 0.5f);
                        gg.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;

                        // The line art is oriented by the hex direction from cell i to cell aaa.
                        // The four diagonal directions hide the second child and mirror the object
                        // with an x scale of -1 or 1. Any other direction hides the first child
                        // instead and keeps the prefab's scale.
                        switch (Hexagon.GetHexDirection(cells[i], cells[aaa]))
                        {
                            case HexDirection.DOWN_LEFT:
                                {
                                    gg.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                                    gg.transform.localScale = new Vector3(-1, 1, 1);
                                }
                                break;
                            case HexDirection.UP_LEFT:
                                {
                                    gg.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                                    gg.transform.localScale = new Vector3(1, 1, 1);
                                }
                                break;
                            case HexDirection.UP_RIGHT:
                                {
                                    gg.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                                    gg.transform.localScale = new Vector3(-1, 1, 1);
                                }
                                break;
                            case HexDirection.DOWN_RIGHT:
                                {
                                    gg.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
                                    gg.transform.localScale = new Vector3(1, 1, 1);
                                }
                                break;
                            default:
                                {
                                    gg.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                                }
                                break;
                        }

                        CellChecked finalCell = new CellChecked();
                        finalCell.c0 = cells[i];
                        finalCell.c1 = cells[aaa];
                        cts.Add(finalCell);
                    }
                }
            }
        }
        // Damage is applied by a coroutine run through SystemsManager, so the effects appear
        // before any target takes damage.
        SystemsManager.Instance.StartChildCoroutine(_doDmg());
    }

    /// <summary>
    /// Unordered pair of cells already joined by a line effect, used only within one DealDamage
    /// call.
    /// </summary>
    private class CellChecked
    {
        public Cell c0;
        public Cell c1;
    }

    private IEnumerator _doDmg()
    {
        // After the 0.3 second wait, targets are recomputed from the skill's last-used fields, so
        // the grid is judged as it stands at that moment.
        yield return new WaitForSeconds(0.3f);

        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);

        // The base amount is computed once and shared by every cell; only the distance multiplier
        // and a crit change it per unit.
        float amount = GetDamageAmount(mLastUser, mDamageStrength);
        for (int i = 0; i < cells.Count; i++)
        {
            // Only occupied cells count; an occupied cell with no unit is treated as an obstacle.
            if(cells[i].IsTaken)
            {
                Unit target = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
                if (target != null)
                {
                    // A block or dodge cancels both the damage and the debuff for that unit.
                    if (!CheckForBlockOrDodge(target.CharacterClass))
                    {
                        bool crit = false;

                        // Index 0 is always the aimed cell and gets distance 0; a neighbour with
                        // amount 40 takes 40 * 0.75 = 30 before any crit.
                        int distanceFromFirst = i == 0 ? 0 : cells[i].GetDistance(cells[0]);
                        float damage = amount * dmgPercent[Mathf.Min(dmgPercent.Length, distanceFromFirst)];

                        if (_CheckForCrit(mLastUser, target.CharacterClass, 0))
                        {
                            crit = true;
                            damage = GetCritDamageAmount(damage);
                        }

                        target.CharacterClass.TakeDamage(this, mDamageType, damage, mLastUser, crit);
                        // Static charge is added only when the unit has no debuff with that id, so
                        // repeated hits do not stack it.
                        if (target.CharacterClass.CurrentDebuffs.Find(d => d.UniqueNameId == "staticCharge") == null)
                        {
                            target.CharacterClass.AddDebuff(new DebuffStaticCharge(target.CharacterClass, null, 999));
                        }
                    }
                }
                else
                    DealDamageToObstacles(cells[i] as MyHexagon);
            }
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // This method starts no damage itself; it only schedules DoAnimation by name 0.1 seconds
        // after the base call.
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell, bool showDamagePreview = false)
    {
        // The aimed cell is always first, even when empty, followed by each neighbour with a unit,
        // ally or enemy; the distance scaling relies on index 0 being the aimed cell.
        List<Cell> cells = new List<Cell>();
        cells.Add(targetCell);

        cells.AddRange(targetCell.GetNeighbours().FindAll(d => d.Unit != null));

        // The preview uses the same table but passes only the multiplier (1.0 or 0.75) to
        // EstimatePotentialDamageFromAttack, which works out the number shown on each unit.
        if (showDamagePreview)
        {
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cell = cells[i];
                if (cell.Unit != null)
                {
                    int distanceFromFirst = i == 0 ? 0 : cells[i].GetDistance(cells[0]);
                    float damage = dmgPercent[Mathf.Min(dmgPercent.Length, distanceFromFirst)];
                    float expectedDmg = EstimatePotentialDamageFromAttack(cell, castingCell, damage, cells[0]);
                    cell.Unit.CharacterClass.UpdateDamagePreview(expectedDmg);
                }
            }
        }

        return cells;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerArcLightning);
    }
}
