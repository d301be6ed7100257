/*
 * Drives the overlay above a character in combat. It follows the character's head on screen, sizes
 * an enemy's HP bar and damage preview, and spawns floating status and damage texts. SetCharacter
 * must be called first: allies lose their HP container, and enemies show an elite icon when they
 * are elite variants. Where it can, AddStatusText merges a new text into a matching one already in
 * the container, by restarting a same-resist icon, skipping a repeated sprite text or summing
 * damage numbers. Only otherwise does it spawn a new prefab through _ShowText.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Settings for one status text before it is spawned. An mContinueToNextTime of -1 means the text's
/// own life is used as the current animation length.
/// </summary>
public class StatusTextObject
{
    public float mLife = 0.0f;
    public float mSpeed = 0.0f;
    public string mText;
    public StatusEffectType mType;
    public ResistType mDamageType;
    public float mContinueToNextTime = -1;
}

public class PlayerHealthbarOverlay : MonoBehaviour
{
    #region PlayerHealthbarUI

    BaseClass mCharacter;


    private float mCurrentAnimLength = 1.5f;
    private float mContinueEarlyTime = -1;
    private float mLastTextShown = 0f;

    [SerializeField] private RectTransform DamagePreview;
    [SerializeField] private Transform Container;

    public RectTransform HpContainer;
    public RectTransform HpBar;

    public GameObject EliteIcon;

    public CanvasGroup CanvasGroup;
    public Animator BGAnimator;

    /// <summary>
    /// Hides the damage preview until a preview amount is given. The cast to BaseEnemy only runs
    /// for characters that are not good guys.
    /// </summary>
    public void SetCharacter(BaseClass character)
    {
        DamagePreview.gameObject.SetActive(false);
        
        mCharacter = character;

        if (mCharacter.IsGoodGuy)
        {
            Destroy(HpContainer.gameObject);
        }
        else
        {
            EliteIcon.SetActive(((BaseEnemy)character).Variant == EnemyVariantType.Elite);
        }
    }

    public BaseClass GetCharacter()
    {
        return mCharacter;
    }

    /// <summary>
    /// Sizes the preview as the damage's share of max HP, capped at the current bar width. Example:
    /// max HP 100, container width 200, bar at 50 (25 HP). 30 damage gives min(50, 60) = 50, which
    /// equals the bar, so the killing blow animation plays; 10 damage gives 20 and plays Idle. Zero
    /// hides the preview.
    /// </summary>
    public void UpdateDamagePreviews(float number)
    {
        if (!mCharacter.IsGoodGuy && HpBar != null)
        {
            if (number == 0)
            {
                BGAnimator.Play("Idle");
                DamagePreview.gameObject.SetActive(false);
                return;
            }

            Debug.Log("Damage Preview Amount = " + number);
            DamagePreview.gameObject.SetActive(true);

            float percent = Mathf.Min(mCharacter.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP), number) /
                            mCharacter.GetMaxSubStat(CharacterEnums.CharacterSubStats.HP);

            DamagePreview.sizeDelta = new Vector2(
                Mathf.Min(HpBar.sizeDelta.x, percent * HpContainer.sizeDelta.x),
                DamagePreview.sizeDelta.y);

            if (DamagePreview.sizeDelta.x == HpBar.sizeDelta.x)
            {
                BGAnimator.Play("KillingBlow");
            }
            else
            {
                BGAnimator.Play("Idle");
            }
        }
    }

    public void AddStatusText(string text, StatusEffectType type, ResistType resistType)
    {
        // Defaults to a speed of 10 and a life of 2 seconds.
        AddStatusText(text, 10, 2.0f, type, resistType);
    }

    public void OnDeath()
    {
        StartCoroutine(_onDeath());
    }

    /// <summary>
    /// Waits 1.5 seconds before removing the HP container.
    /// </summary>
    IEnumerator _onDeath()
    {
        yield return new WaitForSeconds(1.5f);
        Destroy(HpContainer.gameObject);
    }

    /// <summary>
    /// Each frame, resizes the enemy bar to current HP and shrinks the preview so it never exceeds
    /// the bar, then moves the overlay to the head's screen position. Nothing moves while the
    /// character has no stage object.
    /// </summary>
    public void Update()
    {
        if (mCharacter != null)
        {
            if (mCharacter.StageObject != null && mCharacter.StageObject.GetStageObject() != null)
            {
                if (!mCharacter.IsGoodGuy && HpBar != null)
                {
                    HpBar.sizeDelta = new Vector2(
                        mCharacter.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) * HpContainer.sizeDelta.x,
                        HpContainer.sizeDelta.y);

                    if (DamagePreview.gameObject.activeInHierarchy)
                    {
                        DamagePreview.sizeDelta = new Vector2(Mathf.Min(HpBar.sizeDelta.x, DamagePreview.sizeDelta.x), DamagePreview.sizeDelta.y);
                    }
                }

                transform.position =
                    Utility.GetScreenPositionFromWorldPosition(mCharacter.StageObject.GetHeadOfCharacterWorldPos());
            }

            return;
        }
    }


    public void AddStatusText(string text, float speed, float life, StatusEffectType type, ResistType resistType)
    {
        bool makeNew = true;

        // A resist text restarts the timer of a live text already showing that resist's icon
        // instead of adding another. Texts that are already fading out are passed over.
        if (resistType != ResistType.NONE)
        {
            foreach (var tmpWithText in Container.GetComponentsInChildren<TextMeshProUGUI>())
            {
                if (tmpWithText.text.Contains("<sprite "))
                {
                    if (tmpWithText.text.Contains(Resist.LargeIconPrefab[(int) resistType]))
                    {
                        if (tmpWithText.GetComponentInParent<UiDestroyThis>().IsFadingOut)
                        {
                            continue;
                        }
                        tmpWithText.GetComponentInParent<StatusText>().mTimer = 0;
                        makeNew = false;
                        break;
                    }
                }
            }

        }
        else if (text != null)
        {
            // A plain text holding a sprite tag is dropped if any text in the container already
            // contains it.
            if (text.Contains("<sprite "))
            {
	            foreach (TextMeshProUGUI tmpWithText in Container.GetComponentsInChildren<TextMeshProUGUI>())
	            {
		            if (tmpWithText.text.Contains(text))
		            {
			            makeNew = false;
			            break;
		            }
	            }
            }
        }

        // A damage number merges into an existing number in a legacy Text child, so an existing 12
        // and a new 7 become 19. This check runs even when an earlier check already matched.
        if (type == StatusEffectType.DMG_TXT)
        {
            foreach (Text statusObj in Container.GetComponentsInChildren<Text>())
            {
                int x = 0;
                int y = 0;

                if (int.TryParse(statusObj.text, out x))
                {
                    if (int.TryParse(text, out y))
                    {
                        statusObj.text = (x + y).ToString();
                        makeNew = false;
                        break;
                    }
                }
            }
        }

        if (makeNew)
        {
            StatusTextObject stusText = new StatusTextObject();
            stusText.mSpeed = speed;
            stusText.mLife = life;
            stusText.mText = text;
            stusText.mType = type;
            stusText.mDamageType = resistType;
            _ShowText(stusText);
        }
    }

    /// <summary>
    /// Clears the time the last text was shown.
    /// </summary>
    public void ForceAdvanceToNextStatusText()
    {
        mLastTextShown = 0;
    }

    #endregion

    /// <summary>
    /// Only the listed types set a prefab path. Some prefabs put StatusText on their first child,
    /// so txtObj switches to that child. A resist type adds its icon as a sprite tag in front of
    /// the text.
    /// </summary>
    public void _ShowText(StatusTextObject statusObj)
    {
        string prefabPath = "";

        switch (statusObj.mType)
        {
            case StatusEffectType.POSITIVE:
            case StatusEffectType.NEGATIVE:
            case StatusEffectType.NORMAL:
                prefabPath = StatusText.STATUS_TEXT_PREFAB;
                break;
            case StatusEffectType.DMG_TXT:
                prefabPath = StatusText.COMBAT_DMG_TEXT_PREFAB;
                break;
            case StatusEffectType.CRIT:
                prefabPath = StatusText.CRIT_TXT_PREFAB;
                break;
        }

        GameObject txtObj = (GameObject) Instantiate(Loader.Instance.LoadAsset(prefabPath), Vector3.zero,
            Quaternion.identity);

        txtObj.name = txtObj.name + "_noPause";

        txtObj.transform.SetParent(Container, false);

        if (txtObj.GetComponent<StatusText>() == null)
        {
            txtObj = txtObj.transform.GetChild(0).gameObject;
        }

        string resistString = "";

        if (statusObj.mDamageType != ResistType.NONE)
        {
            resistString = "<sprite name=\"" + Resist.LargeIconPrefab[(int) statusObj.mDamageType] + "\"/>";
        }

        if (txtObj.transform.Find("Text") != null)
        {
            txtObj.GetComponent<StatusText>().SetText(resistString + statusObj.mText);
        }

        StatusText txt = txtObj.GetComponent<StatusText>();
        txt.SetHealthbar(this);
        txt.mType = statusObj.mType;
        txt.mSpeed = statusObj.mSpeed;
        txt.mLife = statusObj.mLife;
        // Records how long this text runs and when it started.
        mCurrentAnimLength = statusObj.mContinueToNextTime == -1 ? txt.mLife : statusObj.mContinueToNextTime;

        mLastTextShown = Time.time;
    }
}
