/*
 * Shows the current target's name, health bar and, for non-player skills, its defense and the
 * hero's chance to hit. SetCharacter keeps the event system and the turn order row in step: the
 * previous target is untargeted and deselected before the new one is targeted and selected. Hide
 * undoes this and clears mCharacter. RefreshData re-runs SetCharacter with the same character, so
 * only the health readout changes.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using Arawn;
using UnityEngine.TextCore;

using CharacterEnums;



public class TargetStatsUI : MonoBehaviour
{
    public static GameObject mUiWindowBeingDragged;
    static string DEFENSE_TEXT = "Target Defense <sprite name=\"defense\">";
    static string HIT_CHANCE_TEXT = "Hero Hit Chance <sprite name=\"chanceToHit\">";
    static int BAR_WIDTH = 320;
    TextMeshProUGUI CharacterName;
    TextMeshProUGUI CharacterDescription;
    TextMeshProUGUI HealthText;
    TextMeshProUGUI DefenseText;
    TextMeshProUGUI ChanceToHitText;

    GameObject TargetInfo;
    
    [SerializeField]
    RectTransform HealthMask;
    [SerializeField] private TurnOrderUI TurnOrderUi;
    public BaseClass mCharacter;

    /// <summary>
    /// Children are found by fixed hierarchy paths, so renaming them in the prefab breaks this. The
    /// Info panel starts hidden until SetTargetDetails shows it.
    /// </summary>
    void Awake()
    {
        HealthText = transform.Find("HealthText").GetComponent<TextMeshProUGUI>();
        CharacterName = transform.Find("CharacterName").GetComponent<TextMeshProUGUI>();
        TargetInfo = transform.Find("Info").gameObject;
        TargetInfo.SetActive(false);
        DefenseText = transform.Find("Info/Defense").GetComponent<TextMeshProUGUI>();
        ChanceToHitText = transform.Find("Info/ChanceToHit").GetComponent<TextMeshProUGUI>();
        DefenseText.SetText("");
        ChanceToHitText.SetText("");
        CharacterName.SetText("");
    }

    public void RefreshData()
	{
		if(mCharacter != null)
		{
			SetCharacter(mCharacter);
		}
	}

	public void SetCharacter(BaseClass character)
    {
		// Updating Event System
		if (mCharacter != null && character != mCharacter)
		{
			EventManager.Instance.TriggerCharacterTargetted(mCharacter, false);
			TurnOrderUi.SetSelected(mCharacter, false);
		}

		// The name is rebuilt only when the target changes, while the health part below runs on
		// every call. A non-good-guy target is cast to BaseEnemy and used directly, so it must be
		// one.
		if(character != mCharacter)
		{
			EventManager.Instance.TriggerCharacterTargetted(character, true);
			TurnOrderUi.SetSelected(character, true);

			// An empty full name falls back to the class display name. Elite enemies get the elite
			// icon in front, and channeling enemies get their channeling text after a space.
			string name = character.CharacterInfo.FirstLastName;
			if (name == "")
				name = character.ClassNameDisplay;

			if (!character.IsGoodGuy && (character as BaseEnemy).Variant == EnemyVariantType.Elite)
				name = Utility.EliteIcon + name;

			if (character.IsChanneling() && !character.IsGoodGuy)
				name = name + " " + (character as BaseEnemy).GetChannelingText();

			CharacterName.SetText(name);
			mCharacter = character;
		}

        // Both HP values are rounded before the ratio is taken, so the bar matches the text; e.g.
        // 45/90 gives a mask 160 of 320 units wide.
        int hp = Utility.RoundToInt(character.GetSubStat(CharacterSubStats.HP).BaseValue);
        int maxHp = Utility.RoundToInt(character.GetSubStat(CharacterSubStats.HP).MaxStat);
        HealthText.SetText($"{hp}/{maxHp}");
        SetHealthPercent((float)hp / (float)maxHp);
    }

    public void Show()
    {
        // The panel shows only when the console hit-chance flag is on and no effects zoom is
        // active; otherwise Hide also drops the target. In combat it sits at y -165 instead of
        // -50.
        if (ConsoleInitializer.mShowHitChanceDetails && !CameraAnimManager.Instance.EffectsZoomOverride)
        {
            if (CombatEngineTIO.Instance.IsCombatActive)
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -165f);
            }
            else
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -50f);
            }

            gameObject.SetActive(true);
        }
        else
        {
            Hide();
        }
    }

    public void Hide()
    {
        // Updating Event System
        if(mCharacter != null)
        {
			EventManager.Instance.TriggerCharacterTargetted(mCharacter, false);
			TurnOrderUi.SetSelected(mCharacter, false);
			mCharacter = null;
		}
        TargetInfo.SetActive(false);
        gameObject.SetActive(false);
    }

    public void SetTargetDetails(BaseClass caster, BaseClass target, BaseSkill skill)
    {
        if (skill == null)
        {
            TargetInfo.SetActive(false);
            return;
        }

        // Player skills return without touching the Info panel, so whatever it showed before stays
        // up.
        if (skill is PlayerSkill)
        {
            return;
        }
        else
        {
            TargetInfo.SetActive(true);
            // The format "0.#" gives at most one decimal, e.g. 12.34 shows as 12.3 and 15.0 as 15.
            DefenseText.SetText($"<sprite name=\"defense\"> Defense {target.GetSubStat(CharacterSubStats.DEF).CalculatedValue.ToString("0.#")}%");
            ChanceToHitText.SetText($"<sprite name=\"chanceToHit\"> Chance To Hit {skill.CalculateChanceToHit(caster, target).ToString("0.#")}%");
        }
    }

    void SetHealthPercent(float percent)
    {
        HealthMask.sizeDelta = new Vector2(BAR_WIDTH * percent, 24f);
    }
}
