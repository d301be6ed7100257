/*
 * Shoots an arrow from the owning unit toward the fire position of its "Quickdraw" skill. It
 * spawns the arrow at the unit's centre, turns it toward the target, and tweens it there at a
 * fixed speed before telling the skill it hit. Outside combat, both entry points only tell the
 * quest and dialogue loader to shoot its target.
 */
using System.Linq;
using UnityEngine;

class ShootArrowAnimHelper : MonoBehaviour
{
    private GameObject mArrow;
    private Vector3 mFireToPosition;
    private AbilityArrowShot mArrowAbility;

    public void TriggerShootArrowAtTargetAnim()
    {
        if (CombatEngineTIO.Instance.IsCombatActive)
        {
            // The owning unit is expected two levels up in the hierarchy.
            BaseUnitStageObject owner = this.transform.parent.parent.gameObject.GetComponent<BaseUnitStageObject>();

            mArrow = Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/Combat/Objects/ArrowProjectile.prefab"));
            mArrow.transform.position = owner.GetCenterOfCharacter().position + new Vector3(0, 0, 0);
            // The arrow is mirrored on x, so its rotation below adds 180 degrees.
            mArrow.transform.localScale = new Vector3(-1, 1, 1);

            // FirstOrDefault returns null when the owner has no skill with that name or the skill
            // is another type.
            mArrowAbility = owner.CharacterClass.GetSkills().FirstOrDefault(s => s.IdName == "Quickdraw") as AbilityArrowShot;
            mFireToPosition = mArrowAbility.FireAtPosition;

            Vector3 diff = mFireToPosition - mArrow.transform.position;
            // The angle is that of the arrow-to-target vector; for a target straight to the right,
            // atan2 gives 0, and with 180 added the mirrored sprite points right.
            float angleYDeg = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

            Quaternion tmp = Quaternion.LookRotation(Vector3.forward);
            tmp *= Quaternion.Euler(0, 0, angleYDeg + 180);
            mArrow.transform.localRotation = tmp;

            StartCoroutine(DoArrowAnim());
        }
        else
        {
            TIO.Quests.QuestAndDialogueLoader.Instance.ShootTarget();
        }
    }

    public void TriggerShootArrowAtTargetAnimCutsceneVersion()
    {
        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            TIO.Quests.QuestAndDialogueLoader.Instance.ShootTarget();
        }
    }

    /// <summary>
    /// This is a bit of hack to avoid using any animator and animator timeline stuff
    /// </summary>
    private System.Collections.IEnumerator DoArrowAnim()
    {
        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();

        // Duration is distance / 1500, a constant speed: a target 750 units away takes 0.5
        // seconds.
        var lengthOfAnim = Vector3.Distance(mArrowAbility.FireAtPosition, mArrow.transform.position);
        tween.Start(mArrow.transform.position, mArrowAbility.FireAtPosition, lengthOfAnim / 1500f, TinyTween.ScaleFuncs.Linear);

        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            mArrow.transform.position = tween.CurrentValue;
            yield return null;
        }

        // The arrow is removed before the skill is told it hit.
        DestroyImmediate(mArrow);
        mArrowAbility.TargetHitByArrow();
    }
}
