/*
 * Holds inspector-assigned UnityEngine.UI.Text references, one for each listed damage or status
 * type.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResistsUI : MonoBehaviour
{
    public UnityEngine.UI.Text mStrikingValue;
    public UnityEngine.UI.Text mPiercingValue;
    public UnityEngine.UI.Text mHolyValue;
    public UnityEngine.UI.Text mDarkValue;

    public UnityEngine.UI.Text mNatureValue;
    public UnityEngine.UI.Text mLightningValue;
    public UnityEngine.UI.Text mFireValue;
    public UnityEngine.UI.Text mFrostValue;
    public UnityEngine.UI.Text mForceValue;

    public UnityEngine.UI.Text mBleedValue;
    public UnityEngine.UI.Text mPoisonValue;
    public UnityEngine.UI.Text mCharmValue;
    public UnityEngine.UI.Text mStunValue;
    public UnityEngine.UI.Text mSleepValue;
    public UnityEngine.UI.Text mFreezeValue;
    public UnityEngine.UI.Text mBurnValue;
    public UnityEngine.UI.Text mSilenceValue;
    public UnityEngine.UI.Text mBlindValue;
    public UnityEngine.UI.Text mRestrainValue;
    public UnityEngine.UI.Text mFearValue;

    public void UpdateTextfields()
    {
        // Called directly on PartyManager.Instance, which must exist in the scene. The returned
        // character is not stored.
        PartyManager.Instance.GetCurrentlyActiveCharacter();
    }
}
