/*
 * Fills a skill tooltip's name, description, rank, charges, range, cast time, damage and
 * damage-type icon. The skill comes from the hovered object's SkillUI at Start or from SetSkill.
 * SetText then picks one of two layouts. If the skill's ToolTipInfo.minimalDetails is set, it uses
 * the minimal layout, which hides the stat icons and moves fixed elements. Otherwise SetInfo and
 * SetIcons run in that order. Combat tooltips subscribe while enabled and destroy themselves when
 * a combat turn starts, so a tooltip never carries over between turns.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AbilityToolTipUi : ShowHideOnMouseOverObjBase
{
	public TextMeshProUGUI NameText;

	public TextMeshProUGUI RankText;

	public TextMeshProUGUI DescriptionText;

	public TextMeshProUGUI CostValue;

	public TextMeshProUGUI RangeValue;

	public TextMeshProUGUI CastTimeValue;

	public TextMeshProUGUI Icon;

	public TextMeshProUGUI AttackPowerValue;

	public Animator HexPreviewAnimator;

	public Image ChargesIcon;

	public Image RangeIcon;

	public Image CastTimeIcon;

	public Image DamageIcon;

	[SerializeField]
	protected RectTransform mRectTransform;

	protected RectTransform mMouseOverObjectTransform;

	/// <summary>
	/// When false, SetInfo shows the skill's BasicDescription instead of its full Description.
	/// </summary>
	public bool FullTooltipInfo = true;

	/// <summary>
	/// Controls whether OnEnable/OnDisable hook the start-of-turn event that destroys this tooltip.
	/// </summary>
	public bool IsCombatTooltip = true;

	protected BaseSkill mSkill;

	public RectTransform Divider;

	public BaseSkill Skill
	{
		get
		{
			return mSkill;
		}
	}

	protected virtual void Start()
	{
		// Only runs when the hovered object carries a SkillUI; other tooltips must be given a
		// skill through SetSkill.
		if (MouseOverObject != null && MouseOverObject.GetComponent<SkillUI>() != null)
		{
			SetSkill(MouseOverObject.GetComponent<SkillUI>().Skill);
		}
	}

	public void OnEnable()
	{
		// The same flag guards subscribe and unsubscribe, so changing IsCombatTooltip while
		// enabled would leave the handler attached.
		if (IsCombatTooltip)
		{
			EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
		}
	}

	public void OnDisable()
	{
		if (IsCombatTooltip)
		{
			EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
		}
	}

	private void Instance_OnStartCombatTurnEvent(BaseClass user)
	{
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Stores the skill before SetText so every rendering path reads the new mSkill.
	/// </summary>
	public void SetSkill(BaseSkill skill)
	{
		mSkill = skill;
		SetText();
	}

	protected virtual void SetInfo()
	{
		HexPreviewAnimator.gameObject.SetActive(false);
		// The shortcut key is shown only in a dungeon during active combat, and it needs the
		// hovered object to have a SkillUI component.
		if (MouseOverObject != null && GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
		{
			NameText.SetText(mSkill.Name + " <color=#A0A0A0>[" + TioInputManager.Instance.GetShortCutKey(MouseOverObject.GetComponent<SkillUI>()).ToUpperInvariant() + "]</color>");
		}
		else
		{
			NameText.SetText(mSkill.Name);
		}
		NameText.color = Resist.GetResistColor(mSkill.DamageType);
		// Extra info is appended in red only during dungeon combat and only when it is non-empty.
		string text = ((!FullTooltipInfo) ? mSkill.BasicDescription : mSkill.Description);
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive && mSkill.ExtraToolTipInfo != "")
		{
			text = text + "<color=#B32422> " + mSkill.ExtraToolTipInfo + "</color>";
		}
		// In a dungeon outside combat, with the use-item UI open, OutOfCombatDescription replaces
		// the whole text, including any extra info.
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && !CombatEngineTIO.Instance.IsCombatActive && PlayerInventory.Instance.useItemUi.activeInHierarchy)
		{
			DescriptionText.SetText(Skill.OutOfCombatDescription);
		}
		else
		{
			DescriptionText.SetText(text);
		}
		// Rank, charges and cast time are filled only for PlayerSkill; for other skills those
		// fields keep whatever text they had.
		if (mSkill is PlayerSkill)
		{
			PlayerSkill playerSkill = mSkill as PlayerSkill;
			RankText.SetText(LocalizationManager.GetTranslation("tio_AbilityRank", playerSkill.UpgradeData.RankNumber.ToString()));
			CostValue.SetText(playerSkill.UsesRemaining.ToString());
			// Channel length 0 gives "Instant" and 1 gives "1 Turn"; any other value, for example
			// 3, gives "3 Turns".
			switch (playerSkill.LengthOfChannel)
			{
			case 0:
				CastTimeValue.SetText("Instant");
				break;
			case 1:
				CastTimeValue.SetText("1 Turn");
				break;
			default:
			{
				int lengthOfChannel = playerSkill.LengthOfChannel;
				CastTimeValue.SetText(lengthOfChannel + " Turns");
				break;
			}
			}
		}
		RangeValue.SetText(mSkill.Range.ToString());
		if (mSkill.HasAttackPower)
		{
			DamageIcon.gameObject.SetActive(true);
			AttackPowerValue.SetText(mSkill.GetTooltipDamage());
			AttackPowerValue.GetComponent<UiElementWithTooltip>().SetTooltip("Power");
			DamageIcon.GetComponent<UiElementWithTooltip>().SetTooltip("Power");
		}
		else
		{
			DamageIcon.gameObject.SetActive(false);
			AttackPowerValue.SetText("");
		}
		ChargesIcon.GetComponent<UiElementWithTooltip>().SetTooltip("Remaining Charges");
		CostValue.GetComponent<UiElementWithTooltip>().SetTooltip("Remaining Charges");
		RangeValue.GetComponent<UiElementWithTooltip>().SetTooltip("Range");
		RangeIcon.GetComponent<UiElementWithTooltip>().SetTooltip("Range");
		CastTimeIcon.GetComponent<UiElementWithTooltip>().SetTooltip("Casting Time");
		CastTimeValue.GetComponent<UiElementWithTooltip>().SetTooltip("Casting Time");
		// Forces an immediate layout rebuild so the resized texts are measured in this frame.
		Canvas.ForceUpdateCanvases();
	}

	/// <summary>
	/// Can run with a null mSkill, because the string overload of SetText calls it only to prepare
	/// the layout.
	/// </summary>
	private void SetMinimalInfoLayout()
	{
		HexPreviewAnimator.gameObject.SetActive(false);
		ChargesIcon.gameObject.SetActive(false);
		RangeIcon.gameObject.SetActive(false);
		CastTimeIcon.gameObject.SetActive(false);
		DamageIcon.gameObject.SetActive(false);
		Icon.gameObject.SetActive(false);
		if (mSkill != null)
		{
			// Unlike SetInfo, this adds the shortcut key whenever a hovered object exists, with no
			// dungeon or combat check.
			if (MouseOverObject != null)
			{
				NameText.SetText(mSkill.Name + " <color=#A0A0A0>[" + TioInputManager.Instance.GetShortCutKey(MouseOverObject.GetComponent<SkillUI>()).ToUpperInvariant() + "]</color>");
			}
			else
			{
				NameText.SetText(mSkill.Name);
			}
		}
		NameText.rectTransform.anchoredPosition = new Vector2(-25f, -7f);
		RankText.SetText("");
		if (mSkill != null)
		{
			string text = mSkill.Description;
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive && mSkill.ExtraToolTipInfo != "")
			{
				// Here the extra info starts a new paragraph instead of being appended inline.
				text = text + "\n\n<color=#B32422>" + mSkill.ExtraToolTipInfo + "</color>";
			}
			DescriptionText.SetText(text);
		}
		CostValue.SetText("");
		RangeValue.SetText("");
		CastTimeValue.SetText("");
		AttackPowerValue.SetText("");
		Divider.anchoredPosition = new Vector2(-5f, -43f);
		// Spacing is set on the layout group that must be on this same object; without the
		// component this line throws.
		GetComponent<VerticalLayoutGroup>().spacing = 55f;
	}

	protected virtual void SetText()
	{
		// A null skill leaves the tooltip as it is.
		if (mSkill != null)
		{
			if (mSkill.ToolTipInfo.minimalDetails)
			{
				SetMinimalInfoLayout();
				return;
			}
			SetInfo();
			SetIcons();
		}
	}

	public void SetText(string text, string desc)
	{
		SetMinimalInfoLayout();
		NameText.SetText(text);
		DescriptionText.SetText(desc);
	}

	protected virtual void SetIcons()
	{
		ResistType damageType = mSkill.DamageType;
		if (damageType != ResistType.NONE)
		{
			// Uses the damage type's integer value to index the icon sprite names; for NONE the
			// Icon text is left unchanged.
			Icon.SetText("<sprite name=\"" + Resist.LargeIconPrefab[(int)damageType] + "\"/>");
		}
	}
}
