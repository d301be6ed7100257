/*
 * Each frame, sets the object's z to one hundredth of its y, so y = 3 gives z = 0.03 and lower
 * objects sit nearer.
 */
using UnityEngine;

public class CharacterStageObjectBase:BaseMouseOverObject
{
    protected Transform mRenderTrans;

    protected void Start()
    {
        mRenderTrans = transform;
    }

    protected void Update()
    {
        mRenderTrans.position = new Vector3(mRenderTrans.position.x, mRenderTrans.position.y, mRenderTrans.position.y * .01f);
    }
}
