/*
 * Lists the guild roster as one card per member in a scroll rect, where the player can cycle the
 * sort order and open a member. On enable it registers input handlers and reads both the full
 * roster and the available subset from GuildManager. It then builds the cards and sets the hints.
 * BuildList rebuilds every card in the order given by CurSort and writes the sort name and the
 * available/total count into the top hint. Selecting a card opens a details screen and destroys
 * this one.
 */
using Base.Input;
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class GuildManagementRoster : BaseGuildManagementScreen
{
	public void Awake()
	{
		this.Header.SetText(ScriptLocalization.tio_ManageRosterHeader);
		// Leaving the list to the left hands focus back to the tabs and clears the highlight.
		// Entering the list marks the tabs as out of focus.
		this.Tsr.OnFocusOffListLeft = new TioScrollRect.OnFocusOffList(this.OnFocusOffListLeft);
		this.Tsr.OnFocusList = new TioScrollRect.OnFocusOffList(this.OnFocusList);
	}

	private void OnFocusOffListLeft()
	{
		base.GuildManagementUiScreen.FocusOnTabs();
		this.Tsr.SetCurHighlight(null);
	}

	private void OnFocusList()
	{
		base.GuildManagementUiScreen.AreTabsInFocus = false;
	}

	protected override void FocusOnScreenContent()
	{
		base.FocusOnScreenContent();
		this.Tsr.FocusBasedOnPosition(Vector2.zero);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		this.Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", new TioInputManager.InputHandler(this.HandleInput), this));
		this.Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", new TioInputManager.InputHandler(this.HandleInput), this));
		this.Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", new TioInputManager.InputHandler(this.HandleInput), this));
		base.HasSoloFocus = true;
		TioInputManager.Instance.SetReticleVisible(false);
		this.Roster = GuildManager.Instance.GetRoster();
		this.RosterAvailable = GuildManager.Instance.GetRoster(true);
		this.BuildList();
		this.Hints = new List<HintObject>();
		// With an empty roster, only the Close hint is shown.
		if (this.Roster.Count > 0)
		{
			this.Hints.Add(new HintObject("Move", ScriptLocalization.tio_Navigate));
			this.Hints.Add(new HintObject("Confirm", ScriptLocalization.tio_ManageCharacter));
			this.Hints.Add(new HintObject("Sort", ScriptLocalization.tio_Sort));
		}
		this.Hints.Add(new HintObject("Cancel", ScriptLocalization.tio_Close));
		base.UpdateHints();
	}

	public override void SelectItem(GridListItem item)
	{
		// Destroy is deferred to the end of the frame, so a second selection in the same frame
		// could spawn another details screen. The flag is set after the first call either way, so
		// any later call does nothing.
		if (!this.exitingOutHack)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.ButtonClick);
			// A non-card item gives null here, and reading its Character below throws.
			GuildMemberRosterCard guildMemberRosterCard = item as GuildMemberRosterCard;
			// The details screen is created under this screen's parent, so destroying this object
			// leaves it in place.
			GuildManagementRosterDetails component = UnityEngine.Object.Instantiate<GameObject>(this.RosterDetailsScreenPrefab, base.transform.parent).GetComponent<GuildManagementRosterDetails>();
			component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
			component.SetCharacter(this.Roster, guildMemberRosterCard.Character);
			UnityEngine.Object.Destroy(base.gameObject);
		}
		this.exitingOutHack = true;
	}

	private void BuildList()
	{
		string text = "";
		// Deferred Destroy keeps this enumeration valid, but the old cards stay until the frame
		// ends, alongside the new ones.
		foreach (object obj in this.Tsr.content.transform)
		{
			UnityEngine.Object.Destroy(((Transform)obj).gameObject);
		}
		List<BaseClass> list = new List<BaseClass>();
		switch (this.CurSort)
		{
		case RosterSortEnum.Available:
			text = ScriptLocalization.tio_Available;
			list = (from d in this.Roster
			orderby d.XP descending
			select d).ToList<BaseClass>();
			// OrderBy is stable and false sorts before true, so unavailable members come first and
			// each group keeps its XP-descending order. For example, A(xp 50, available), B(80,
			// unavailable) and C(20, available) go to B,A,C and stay B,A,C.
			list = (from d in list
			orderby d.IsAvailableForDuty()
			select d).ToList<BaseClass>();
			break;
		case RosterSortEnum.CostHigh:
			text = ScriptLocalization.tio_CostHigh;
			list = (from d in this.Roster
			orderby d.Contract.YearlySalaryBase descending
			select d).ToList<BaseClass>();
			break;
		case RosterSortEnum.CostLow:
			text = ScriptLocalization.tio_CostLow;
			list = (from d in this.Roster
			orderby d.Contract.YearlySalaryBase
			select d).ToList<BaseClass>();
			break;
		case RosterSortEnum.Age:
			text = ScriptLocalization.tio_Age;
			list = (from d in this.Roster
			orderby d.CharacterInfo.GetAge() descending
			select d).ToList<BaseClass>();
			break;
		case RosterSortEnum.Level:
			text = ScriptLocalization.tio_Level;
			list = (from d in this.Roster
			orderby d.XP descending
			select d).ToList<BaseClass>();
			break;
		case RosterSortEnum.Loyalty:
			text = ScriptLocalization.tio_Loyalty;
			list = (from d in this.Roster
			orderby d.Loyalty descending
			select d).ToList<BaseClass>();
			break;
		}
		// A CurSort value not matched above leaves the list empty and the sort text blank.
		for (int i = 0; i < list.Count; i++)
		{
			GuildMemberRosterCard component = UnityEngine.Object.Instantiate<GameObject>(this.RosterCardPrefab, this.Tsr.content).GetComponent<GuildMemberRosterCard>();
			component.SetEditButtonVisibility(false);
			component.SetCharacter(list[i], this);
		}
		// With 3 of 5 members available, this shows the sort name, then the rosterSize sprite,
		// then "3/5".
		this.TopHint.SetHint("Sort", "  " + ScriptLocalization.tio_Sort + ": " + text + " <sprite name=\"rosterSize\"> " + this.RosterAvailable.Count.ToString() + "/" + this.Roster.Count.ToString(), TextAlignment.Right);
	}

	protected override void OnDisable()
	{
		foreach (object obj in this.Tsr.content.transform)
		{
			UnityEngine.Object.Destroy(((Transform)obj).gameObject);
		}
		base.OnDisable();
	}

	private bool HandleInput(string action, HandledInputObject inputValue)
	{
		// The scroll rect gets first claim on every action. Only actions it leaves unhandled reach
		// Sort or Confirm.
		bool flag = this.Tsr.HandleInput(action, inputValue);
		if (!flag)
		{
			string text = action;
			if (text != null)
			{
				if (!(text == "Sort"))
				{
					if (text == "Confirm")
					{
						if (inputValue.AsBool)
						{
							this.Tsr.SelectItem();
							return true;
						}
					}
				}
				else if (inputValue.AsBool)
				{
					// This steps to the next enum value and wraps back to Available on reaching
					// COUNT, so repeated presses cycle through every sort.
					this.CurSort += 1;
					if (this.CurSort >= RosterSortEnum.COUNT)
					{
						this.CurSort = RosterSortEnum.Available;
					}
					this.BuildList();
					return true;
				}
			}
		}
		// Returns true only if the scroll rect or a handled press consumed the action.
		return flag;
	}

	[SerializeField]
	private TioScrollRect Tsr;

	[SerializeField]
	private GameObject RosterCardPrefab;

	[SerializeField]
	private TextMeshProUGUI Header;

	[SerializeField]
	private UiHintObject TopHint;

	private IList<BaseClass> Roster;

	private IList<BaseClass> RosterAvailable;

	[SerializeField]
	private GameObject RosterDetailsScreenPrefab;

	/// <summary>
	/// This is not reset in OnEnable, so re-enabling the screen rebuilds with the last sort chosen.
	/// </summary>
	private RosterSortEnum CurSort;

	private bool exitingOutHack;
}
