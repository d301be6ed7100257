/*
 * Floating combat text that, on its first physics step, spawns a slash effect and a smear backdrop
 * behind itself according to mType, then destroys itself when its lifetime runs out or when its
 * animation calls back. The smear's Animator is kept in mSmear so the end-of-animation callback
 * can fade it out first. Each frame it also keeps an attached healthbar overlay over its
 * character's head, and SetHealthbar must be called before the animation triggers the next status
 * text.
 */
using System;
using UnityEngine;

public class StatusText : MonoBehaviour
{
    public float mSpeed = 0.7f;
    public float mLife = 1.5f;
    public float mRiseAmount = 20f;
    public float mStartYOffset = -20f;
    public float mStartXOffset = 0f;
    public StatusEffectType mType = StatusEffectType.NORMAL;
    public bool mHandleDeletionInAnim = false;
    public bool mSmearFadeOutAndRise = false;
    public float mTimer = 0;

    /// <summary>
    /// Starts equal to CONST_START_OFFSET as a marker that the first FixedUpdate has not run yet;
    /// after that it holds the starting local y.
    /// </summary>
    float mStartingPos = -9999f;

    /// <summary>
    /// Points at the smear prefab's first child, which carries the Animator, not at the spawned
    /// root; null when no smear was spawned or after its fade was triggered.
    /// </summary>
    GameObject mSmear;

    PlayerHealthbarOverlay mHealthbar;


    public static string STATUS_TEXT_PREFAB = "Prefabs/UI/Combat/StatusText.prefab";

    public static string COMBAT_DMG_TEXT_PREFAB = "Prefabs/UI/Combat/DamageText.prefab";
    public static string CRIT_TXT_PREFAB = "Prefabs/UI/Combat/CritStatusText.prefab";
    public static string CRIT_SLASH_PREFAB = "Prefabs/UI/Combat/CritSlash.prefab";

    public static string DAMAGE_SLASH_PREFAB = "Prefabs/UI/Combat/DamageSlash.prefab";
    public static string SMEAR_BG_PREFAB = "Prefabs/UI/Combat/SmearBG.prefab";

    public void SetHealthbar(PlayerHealthbarOverlay healthbar)
    {
        mHealthbar = healthbar;
    }

    public Transform GetTextfieldTransform()
    {
        return transform.Find("Text");
    }

    public float GetTextWidth()
    {
        float width = 0f;
        // The Text child may carry either a legacy UI Text or a TextMeshPro component; the legacy
        // one is tried first and TMP is the fallback, here and in SetText.
        var uiText = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();

        if (uiText != null)
        {
            width = uiText.preferredWidth;
        }
        else
        {
            width = transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().preferredWidth;
        }

        return width;
    }

    public void SetText(string s)
    {
        var uiText = transform.Find("Text").GetComponent<UnityEngine.UI.Text>();

        if (uiText != null)
        {
            uiText.text = s;
        }
        else
        {
            transform.Find("Text").GetComponent<TMPro.TextMeshProUGUI>().SetText(s);
        }
    }

    public void Update()
    {
        // Moves the healthbar overlay, not this text, to the screen point over the character's
        // head, and only while the character is alive and on stage.
        if (mHealthbar != null)
        {
            BaseClass character = mHealthbar.GetCharacter();

            if (character.IsAlive && character.StageObject != null)
            {
                try
                {
                    mHealthbar.transform.position = Utility.GetScreenPositionFromWorldPosition(character.StageObject.GetHeadOfCharacterWorldPos());
                }
                catch (Exception e)
                {
                    Debug.Log("couldn't find a character to put some status text");
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (mStartingPos == StatusText.CONST_START_OFFSET)
        {
            mStartingPos = transform.localPosition.y;

            switch (mType)
            {
                case StatusEffectType.DMG_TXT:
                {
                        // The slash is parented beside this text and made the first sibling so it
                        // draws behind it, then lowered by the start offset set on the slash
                        // prefab's own StatusText.
                        var slashEffect = GameObject.Instantiate(Loader.Instance.LoadAsset(DAMAGE_SLASH_PREFAB), Vector3.zero, Quaternion.identity);
                        slashEffect.name = slashEffect.name + StatusText.NO_PAUSE;
                        slashEffect.transform.SetParent(transform.parent, false);
                        slashEffect.transform.SetAsFirstSibling();
                        slashEffect.transform.localPosition += new Vector3(0, slashEffect.GetComponent<StatusText>().mStartYOffset, 0);

                        // Damage text smears fade out and rise; other types use the plain fade.
                        mSmearFadeOutAndRise = true;
                        SpawnSlashBG();

                        break;
                    }
                case StatusEffectType.CRIT:
                {
                        var slashEffect = GameObject.Instantiate(Loader.Instance.LoadAsset(CRIT_SLASH_PREFAB), Vector3.zero, Quaternion.identity);
                        slashEffect.name = slashEffect.name + StatusText.NO_PAUSE;
                        slashEffect.transform.SetParent(transform.parent, false);
                        slashEffect.transform.SetAsFirstSibling();
                        slashEffect.transform.localPosition += new Vector3(0, slashEffect.GetComponent<StatusText>().mStartYOffset, 0);
                        // SpawnSlashBG returns at once for CRIT, so crits get the slash but no
                        // smear.
                        SpawnSlashBG();

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }



        // Inside FixedUpdate Time.deltaTime gives the fixed step, so mSpeed falls by one per
        // second of game time and stops at zero.
        mSpeed -= Time.deltaTime;
        if (mSpeed < 0f) { mSpeed = 0f; }

        // When the animation owns deletion, EndOfAnimCallbackDestroy removes the object instead;
        // otherwise, with the default mLife of 1.5, it lives about 1.5 seconds.
        if (mHandleDeletionInAnim == false)
        {
            mTimer += Time.deltaTime;
            if (mTimer >= mLife)
            { Destroy(gameObject); }
        }
    }

    // instance called by the Destroy end of animTrigger
    void EndOfAnimCallbackDestroy()
    {
        // The smear is a separate object, so it is told to fade before this text goes away.
        PlaySlashBGFadeOut();
        Destroy(base.gameObject);
    }

    void EarlyTriggerNextStatusText()
    {
        mHealthbar.ForceAdvanceToNextStatusText();
    }

    void PlaySlashBGFadeOut()
    {
        if (mSmear != null)
        {
            string trigger = mSmearFadeOutAndRise ? "fadeOutAndRise" : "fadeOut";
            mSmear.GetComponent<Animator>().SetTrigger(trigger);
            // Clearing the reference makes a second call do nothing.
            mSmear = null;
        }
    }

    public void SpawnSlashBG()
    {
        // At most one smear per text, and none for crits.
        if (mSmear == null && this.mType != StatusEffectType.CRIT)
        {
            float xOffset = 0f;
            mSmear = GameObject.Instantiate(Loader.Instance.LoadAsset(SMEAR_BG_PREFAB), Vector3.zero, Quaternion.identity);
            mSmear.name = mSmear.name + StatusText.NO_PAUSE;
            mSmear.transform.SetParent(transform.parent, false);
            mSmear.transform.SetAsFirstSibling();
            // xOffset is always zero; the x shift comes from this text's mStartXOffset and the y
            // shift from the StatusText on the prefab's first child.
            mSmear.transform.localPosition += new Vector3(mStartXOffset, xOffset + mSmear.transform.GetChild(0).GetComponent<StatusText>().mStartYOffset, 0);
            // From here on mSmear refers to that child, whose Animator PlaySlashBGFadeOut
            // triggers.
            mSmear = mSmear.transform.GetChild(0).gameObject;
        }
    }

    private const float CONST_START_OFFSET = -9999f;
    private const string NO_PAUSE = "_noPause";
}
