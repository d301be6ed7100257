/*
 * Shatters each ice cell that has a unit on it and freezes those units. DealDamage shares the
 * static IceTerrainCell.IceCells list with the ice cells themselves. It collects the units on
 * occupied ice cells, spawns a pillar effect on each such cell, and removes and destroys those ice
 * cells. It then starts a coroutine that freezes the collected units after one second and ends the
 * caster's turn half a second later.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AbilityFrostcall : BaseSkill
{
    public AbilityFrostcall(BaseClass c) : base(c)
    {
        IdName = "Frostcall";
        Name = "Frostcall";
        mResourceSkillIcon = "";
        Description = " ";
        PreventMovement = true;
        mDamageType = ResistType.NONE;
        mResourceSkillAnimation = "Attack3";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        mRange = 10;
        CooldownRounds = 2;
        CanWeCrit = false;
    }

    protected override void DealDamage(float attackStrength)
    {
        if (IceTerrainCell.IceCells.Count > 0)
            FModSounds.Instance.PlayOneShot(FModEvents.IcePillarGrowAndShatter);

        List<Unit> characters = new List<Unit>();
        // Ice cells without a unit are left in place for later uses.
        for (int i = 0; i < IceTerrainCell.IceCells.Count; i++)
        {
            IceTerrainCell icecell = IceTerrainCell.IceCells[i];
            if (icecell.OurCell != null && icecell.OurCell.Unit != null)
            {
                characters.Add(icecell.OurCell.Unit);
                var obj = Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/IcePillar/IcePillarEffect.prefab"));
                obj.transform.position = icecell.OurCell.transform.position;
                // Removing at i shifts the next entry into slot i, so the index is stepped back to
                // avoid skipping it; e.g. with 3 cells and cell 0 occupied, old cell 1 moves to
                // slot 0 and is checked next.
                IceTerrainCell.IceCells.RemoveAt(i);

                // Unity defers Destroy, and the OnDisable removal that follows finds the entry
                // already gone and leaves the list unchanged.
                GameObject.Destroy(icecell.gameObject);
                i--;
            }
        }

        SystemsManager.Instance.StartChildCoroutine(_doDmg(characters));
    }

    IEnumerator _doDmg(List<Unit> characters)
    {
        yield return new WaitForSeconds(1f);
        foreach (Unit c in characters)
        {
            c.CharacterClass.AddDebuff(new DebuffFrozen(c.CharacterClass, null, 2));
        }
        yield return new WaitForSeconds(.5f);
        // The turn ends here, after the freezes, so this coroutine drives turn progression for the
        // skill.
        CombatEngineTIO.Instance.GoToNextTurn(mLastUser);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.HoarwulfFrostcall);
    }
}
