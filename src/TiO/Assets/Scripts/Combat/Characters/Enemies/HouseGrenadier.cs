/*
 * Defines a grenade thrower whose two skills share one coroutine. FireGrenade aims at the targeted
 * cell. Subdue picks the free cell beside the target that borders the most units, falling back to
 * the closest grid cell. The coroutine flies the grenade along a curved arc while a second
 * coroutine spins it, and the shared rotateBomb flag stops the spin. A hit on an occupied cell
 * deals damage and adds fire and burn; an empty cell gets a stun tile.
 * ConsiderTargetViabilityFromCell repeats the Subdue cell search to score targets, and death plays
 * a delayed explosion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HouseGrenadier : BaseEnemy
{
    public override FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.Count;
        }
    }

    protected override bool CanShowViolentDeath
    {
        get
        {
            return false;
        }
    }
    public override bool CanDoAttackOfOpportunity
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Shared between _throwGrenade and rotateGrenade. It is set before the spin starts and cleared
    /// when the flight ends, and being a single field it is shared by any throws that overlap.
    /// </summary>
    bool rotateBomb = true;

    public HouseGrenadier()
    {
        mIsGoodGuy = false;
        Type = EnemyType.MELEE;

        CanBleed = true;

        MainDamageType = ResistType.FIRE;

        var fireGrenade = new SimpleSkillWithCallback("FireGrenade", this);
        fireGrenade.InitWeaponAttack(ResistType.FIRE, "Fire Grenade", "", 0, FModEvents.HouseGrenadierFireGrenadeThrow, "", 4, "Attack0", OnGrenade, SkillTypeClassification.RANGE_DMG);
        mSkills.Add(fireGrenade);

        var subdue = new SimpleSkillWithCallback("Subdue", this);
        subdue.InitWeaponAttack(ResistType.STUN, "Subdue", "", 0, FModEvents.HouseGrenadierFireGrenadeThrow, "", 3, "Attack1", OnSubdue, SkillTypeClassification.RANGE_DMG);
        subdue.MinRange = 2;
        subdue.CooldownRounds = 3;
        subdue.PanToTargetOnUse = false;
        subdue.ShowTargettingOnCell = false;
        mSkills.Add(subdue);

        ClassName = "HouseGrenadier";
        ClassDescription = "<elementdark></elementdark>Warrior";

        PreferredCol = CombatPositionCol.FRONT;
        BlockDodgeSoundEffect = FModEvents.DodgeSound;
        DeathCry = FModEvents.Count;
    }

    public void OnGrenade(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        SystemsManager.Instance.StartChildCoroutine(_throwGrenade(s, caster, true));
    }

    protected override void _OnDeath()
    {
        // Runs on SystemsManager so the sound plays 0.25 seconds later, independent of this
        // enemy's teardown in base._OnDeath.
        SystemsManager.Instance.StartChildCoroutine(_deathSfx());
        base._OnDeath();
    }

    private IEnumerator _deathSfx()
    {
        yield return new WaitForSeconds(0.25f);
        FModSounds.Instance.PlayOneShot(FModEvents.MassiveExplosion);
    }

    public void OnSubdue(SimpleSkillWithCallback s, BaseClass caster, BaseClass target)
    {
        SystemsManager.Instance.StartChildCoroutine(_throwGrenade(s, caster, false));
    }

    private IEnumerator _throwGrenade(SimpleSkillWithCallback s, BaseClass caster, bool explode)
    {
        Cell cellToAttack = null;
        int mostAlliesHit = 0;

        // explode is true only for FireGrenade, which lands exactly on the targeted cell.
        if (explode == true)
        {
            cellToAttack = s.LastCellTargeted;
        }
        else
        {
            // Because the comparison is strict, the first cell with the highest count wins ties,
            // and a cell that counts zero units is never chosen. Cells already listed in
            // EffectedTiles are skipped, so two stun tiles are not stacked on one cell.
            foreach (var celTarget in s.LastCellTargeted.GetValidCellNeighboursNotOccupied())
            {
                if (celTarget.IsTaken == false)
                {
                    var sityInTheCell = CombatEngineTIO.Instance.EffectedTiles.Find(cd => cd.OurCell == celTarget);
                    if (sityInTheCell != null) continue;

                    int alliesHit = celTarget.GetNeighbourOpponents(true, StageObject.Cell).Count;
                    if (alliesHit > mostAlliesHit)
                    {
                        mostAlliesHit = alliesHit;
                        cellToAttack = celTarget;
                    }
                }
            }
        }

        // Reached when Subdue found no cell that scores. GetClosestCellToPosition then supplies a
        // cell near the original target.
        if (cellToAttack == null)
        {
            cellToAttack = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(s.LastCellTargeted.transform.position, true);
        }



        TinyTween.FloatTween xTween = new TinyTween.FloatTween();
        // Drives the flight from 0 to 1 linearly over 0.65 seconds.
        xTween.Start(0, 1, 0.65f, TinyTween.ScaleFuncs.Linear);

        Vector3 throwPosition = caster.StageObject.CharacterObject.transform.Find("thrownPosition").transform.position;
        // The arc's control point sits midway between the throw point and the target, raised 250
        // units.
        Vector3 heightOfArc = throwPosition + (cellToAttack.transform.position - throwPosition) * 0.5f + new Vector3(0, 250, 0);

        // -1 when the target lies left of the caster; it is used as the x scale to mirror the
        // grenade sprite.
        var isFacingLeft = cellToAttack.transform.position.x < caster.StageObject.transform.position.x ? -1 : 1;

        GameObject GrenadeObject;
        if (explode == true)
            GrenadeObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/HouseGrenadier/Grenade.prefab"));
        else
            GrenadeObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/HouseGrenadier/StunGrenade.prefab"));
        GrenadeObject.transform.position = throwPosition;
        GrenadeObject.transform.localScale = new Vector3(isFacingLeft, 1, 1);

        rotateBomb = true;
        SystemsManager.Instance.StartChildCoroutine(rotateGrenade(GrenadeObject));

        while (xTween.State == TinyTween.TweenState.Running)
        {
            xTween.Update(Time.deltaTime);

            // Lerping between two lerps gives a quadratic Bezier curve. At t = 0.5 the position is
            // a quarter of the start, plus half the control point, plus a quarter of the target.
            var curPos = Vector3.Lerp(throwPosition, heightOfArc, xTween.CurrentValue);
            var nextPos = Vector3.Lerp(heightOfArc, cellToAttack.transform.position, xTween.CurrentValue);

            GrenadeObject.transform.position = Vector3.Lerp(curPos, nextPos, xTween.CurrentValue);
            yield return null;
        }
        rotateBomb = false;

        // The landing result depends on whether the cell holds a unit when the flight ends, not
        // when the throw began.
        if (cellToAttack.Unit != null)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.SmallExplosion);
            GrenadeObject.GetComponentInChildren<Animator>().SetTrigger("Exit");

            yield return null;

            // Damage comes one frame after the exit trigger. Fire spreads in the direction from
            // the grenadier's cell, and burn is applied only if a unit is still in the cell after
            // the damage.
            s.ApplyDmgToTarget(1, cellToAttack.Unit);
            cellToAttack.ApplyFireToCell(Hexagon.GetHexDirection(StageObject.Cell, cellToAttack), 8);
            if (cellToAttack.Unit != null)
            {
                cellToAttack.Unit.CharacterClass.ApplyBurnToTarget(2, 1, this);
            }
        }
        else
        {
            // Any throw that lands on an empty cell, FireGrenade included, leaves this tile
            // parented to the cell. Setting OurCell gives the tile the cell that the EffectedTiles
            // searches compare against.
            GameObject go = GameObject.Instantiate(StageObject.EffectPrefabs[0], cellToAttack.transform.position, Quaternion.identity, cellToAttack.transform);
            go.GetComponent<StunGrenadeTile>().OurCell = cellToAttack;
            // Only this branch destroys the grenade; on a hit it is left to play its Exit
            // animation.
            GameObject.Destroy(GrenadeObject);
        }
    }


    private IEnumerator rotateGrenade(GameObject go)
    {
        var angle = 0f;
        // Turns the grenade by -15 degrees around z each frame until rotateBomb clears. It then
        // resets the rotation if the object has not been destroyed.
        while (rotateBomb == true)
        {
            var rotationToSet = Quaternion.LookRotation(Vector3.forward);
            rotationToSet *= Quaternion.Euler(0f, 0f, angle);
            go.transform.localRotation = rotationToSet;
            angle -= 15f;

            yield return new WaitForEndOfFrame();
        }

        if (go != null)
        {
            var rotationToSet = Quaternion.LookRotation(Vector3.forward);
            go.transform.localRotation = rotationToSet;
        }
    }

    public override float ConsiderTargetViabilityFromCell(BaseSkill skill, Cell cell, BaseClass target)
    {
        if (skill.IdName == "Subdue")
        {
            // The same search as Subdue in _throwGrenade, but around the target's current cell.
            // The score is 0.6 per unit counted, so three gives 1.8, and 0 means Subdue would fall
            // back.
            float mostAlliesHit = 0;
            Cell subdueTarget = null;
            foreach (var celTarget in target.StageObject.Cell.GetValidCellNeighboursNotOccupied())
            {
                if (celTarget.IsTaken == false)
                {
                    var sityInTheCell = CombatEngineTIO.Instance.EffectedTiles.Find(cd => cd.OurCell == celTarget);
                    if (sityInTheCell != null) continue;

                    int alliesHit = celTarget.GetNeighbourOpponents(true, StageObject.Cell).Count;
                    if (alliesHit > mostAlliesHit)
                    {
                        mostAlliesHit = alliesHit;
                        subdueTarget = celTarget;
                    }
                }
            }

            if (subdueTarget == null || mostAlliesHit == 0)
            {
                return 0;
            }

            return mostAlliesHit * 0.6f;
        }
        else
            return 1f;

    }

    public override List<AiCombatDesire> DoCombatAi()
    {
        // Both desires are returned on every call, with Subdue listed first.
        return new List<AiCombatDesire>()
        {
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("Subdue"), 1f),
            new AiCombatDesire(AiCombatDesireType.MeleeAttack, SkillsByName.GetValue("FireGrenade"), 1f),
        };
    }
}
