/*
 * Drives the guild council screen, where the Battlemaster, Emissary and Spymaster seats each get a
 * panel and a set of task buttons. On enable it fills the three panels from GuildManager's
 * council, shows a placeholder for each empty seat, and subscribes to character confirmations.
 * Each task method checks that its officer exists, stores the task in CurrentTask, and opens a
 * popup: the character info popup, the faction selector or the bounty screen. When a popup reports
 * back through OnCharacterSelected or FactionSelectedForTask, CurrentTask picks which officer call
 * gets the selection. Because both callbacks read CurrentTask, it must be set before the popup can
 * answer.
 */
using Base.Input;
using System;
using TMPro;
using UnityEngine;

public class GuildManagementCouncil : BaseGuildManagementScreen
{
	public override void OnEnable()
	{
		base.OnEnable();
		this.ToolTip.SetText("");
		this.Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
		this.Emissary.UpdateInfo(GuildManager.Instance.GuildCouncil.Emissary);
		this.Spymaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Spymaster);
		this.NoBattlemaster.SetActive(GuildManager.Instance.GuildCouncil.Battlemaster == null);
		this.NoEmissary.SetActive(GuildManager.Instance.GuildCouncil.Emissary == null);
		this.NoSpymaster.SetActive(GuildManager.Instance.GuildCouncil.Spymaster == null);
		// Paired with the removal in OnDisable. Removing a new delegate instance works because
		// delegates compare equal on target and method, so the disabled screen stops getting
		// confirmations.
		EventManager.Instance.OnCharacterInfoConfirmation += new EventManager.CharacterInfoConfirmation(this.OnCharacterSelected);
	}

	protected override void OnDisable()
	{
		EventManager.Instance.OnCharacterInfoConfirmation -= new EventManager.CharacterInfoConfirmation(this.OnCharacterSelected);
		base.OnDisable();
	}

	/// <summary>
	/// What meta means depends on the task. It is cast to a CharacterTraitCategory when teaching
	/// and to a CharacterTrait when disciplining.
	/// </summary>
	private void OnCharacterSelected(BaseClass character, int meta)
	{
		switch (this.CurrentTask)
		{
		case CouncilTaskRunning.BattlemasterTeach:
			if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
			{
				GuildManager.Instance.GuildCouncil.Battlemaster.AddCharacterLearningTrait(character, (CharacterTraitCategory)meta);
			}
			break;
		case CouncilTaskRunning.BattlemasterDiscipline:
			if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
			{
				GuildManager.Instance.GuildCouncil.Battlemaster.AddCharacterRemovingTrait(character, (CharacterTrait)meta);
			}
			break;
		}
		// Both Battlemaster buttons are hidden after any confirmation, whatever CurrentTask was.
		this.Battlemaster.TaskButton1.gameObject.SetActive(false);
		this.Battlemaster.TaskButton2.gameObject.SetActive(false);
		this.Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
	}

	public void OnBattlemasterTask1()
	{
		if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
		{
			this.CurrentTask = CouncilTaskRunning.BattlemasterTeach;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.CharacterInfoPrefab);
			// Passing false keeps the popup's local layout, so it sits inside this screen rather
			// than keeping a world position.
			gameObject.transform.SetParent(base.transform, false);
			gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			this.CharacterInfoPopup = gameObject.GetComponent<CharacterInfoPop>();
			this.CharacterInfoPopup.Styling = CharacterInfoPopStyle.SelectTraitCategory;
			this.CharacterInfoPopup.Init();
		}
	}

	public void OnBattlemasterTask2()
	{
		if (GuildManager.Instance.GuildCouncil.Battlemaster != null)
		{
			this.CurrentTask = CouncilTaskRunning.BattlemasterDiscipline;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.CharacterInfoPrefab);
			gameObject.transform.SetParent(base.transform, false);
			gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			this.CharacterInfoPopup = gameObject.GetComponent<CharacterInfoPop>();
			this.CharacterInfoPopup.Styling = CharacterInfoPopStyle.RemoveTrait;
			this.CharacterInfoPopup.Init();
		}
	}

	public void OnEmissaryTask1()
	{
		if (GuildManager.Instance.GuildCouncil.Emissary != null)
		{
			this.CurrentTask = CouncilTaskRunning.EmissaryToCityOrHouse;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.FactionSelectionPrefab);
			// Unlike the character popup, the selector is parented to whatever object carries the
			// "Canvas" tag. If no such object exists, FindGameObjectWithTag returns null and
			// reading .transform throws.
			gameObject.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
			gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			this.FactionSelectionScreen = gameObject.GetComponent<FactionSelectorScreen>();
			// The back-reference lets the selector reach FactionSelectedForTask and
			// ForceCloseFactionScreen on this screen.
			this.FactionSelectionScreen.Screen = this;
			this.FactionSelectionScreen.ShowHouses();
			// The main UI is made invisible rather than disabled. The close methods and
			// FactionSelectedForTask set the alpha back to 1.
			base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 0f;
		}
	}

	public void OnEmissaryTask2()
	{
		if (GuildManager.Instance.GuildCouncil.Emissary != null)
		{
			this.CurrentTask = CouncilTaskRunning.EmissaryRemoveBounty;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.BountyScreenPrefab);
			gameObject.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
			gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			this.CouncilBountyScreen = gameObject.GetComponent<GuildCouncilBountyScreen>();
			this.CouncilBountyScreen.Screen = this;
			base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 0f;
		}
	}

	public void OnSpymasterTask1()
	{
		if (GuildManager.Instance.GuildCouncil.Spymaster != null)
		{
			this.CurrentTask = CouncilTaskRunning.SpymasterSpreadRumors;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.FactionSelectionPrefab);
			gameObject.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
			gameObject.GetComponent<RectTransform>().anchoredPosition = UnityEngine.Vector2.zero;
			this.FactionSelectionScreen = gameObject.GetComponent<FactionSelectorScreen>();
			this.FactionSelectionScreen.Screen = this;
			// Pick2 matches the SpymasterSpreadRumors branch of FactionSelectedForTask, the only
			// branch that reads element2.
			this.FactionSelectionScreen.Pick2 = true;
			this.FactionSelectionScreen.HideTabs();
			this.FactionSelectionScreen.ShowHouses();
			base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 0f;
		}
	}

	public void OnSpymasterTask2()
	{
		if (GuildManager.Instance.GuildCouncil.Spymaster != null)
		{
			// No popup is opened here. The SpymasterSpy branch of FactionSelectedForTask runs only
			// if a later selection arrives while this value is still current.
			this.CurrentTask = CouncilTaskRunning.SpymasterSpy;
		}
	}

	public void ForceCloseFactionScreen()
	{
		if (this.FactionSelectionScreen != null)
		{
			// Unity's overloaded == treats a destroyed object as null. The field is never cleared,
			// but a second call skips Destroy and only restores the alpha.
			UnityEngine.Object.Destroy(this.FactionSelectionScreen.gameObject);
		}
		base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 1f;
	}

	public void ForceCloseBountyScreen()
	{
		if (this.CouncilBountyScreen != null)
		{
			UnityEngine.Object.Destroy(this.CouncilBountyScreen.gameObject);
		}
		base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 1f;
	}

	/// <summary>
	/// For EmissaryToCityOrHouse, a City on the row wins over a House. If the row has neither,
	/// nothing is assigned, but the Emissary buttons are still hidden. The bounty case passes the
	/// row's House to the same AddHouseWorkWith call.
	/// </summary>
	public void FactionSelectedForTask(FactionRowItem element, FactionRowItem element2)
	{
		switch (this.CurrentTask)
		{
		case CouncilTaskRunning.EmissaryToCityOrHouse:
			if (element.City != null)
			{
				GuildManager.Instance.GuildCouncil.Emissary.AddCityWorkWith(element.City);
			}
			else if (element.House != null)
			{
				GuildManager.Instance.GuildCouncil.Emissary.AddHouseWorkWith(element.House);
			}
			this.Emissary.TaskButton1.gameObject.SetActive(false);
			this.Emissary.TaskButton2.gameObject.SetActive(false);
			break;
		case CouncilTaskRunning.EmissaryRemoveBounty:
			GuildManager.Instance.GuildCouncil.Emissary.AddHouseWorkWith(element.House);
			this.Emissary.TaskButton1.gameObject.SetActive(false);
			this.Emissary.TaskButton2.gameObject.SetActive(false);
			break;
		case CouncilTaskRunning.SpymasterSpreadRumors:
			GuildManager.Instance.GuildCouncil.Spymaster.AddHousesToWorkAgainst(element.House, element2.House);
			this.Spymaster.TaskButton1.gameObject.SetActive(false);
			this.Spymaster.TaskButton2.gameObject.SetActive(false);
			break;
		case CouncilTaskRunning.SpymasterSpy:
			GuildManager.Instance.GuildCouncil.Spymaster.AddHouseToUncoverPlots(element.House);
			this.Spymaster.TaskButton1.gameObject.SetActive(false);
			this.Spymaster.TaskButton2.gameObject.SetActive(false);
			break;
		}
		// Both close methods run whichever popup was open, since each one checks its own field
		// first.
		this.ForceCloseFactionScreen();
		this.ForceCloseBountyScreen();
		base.GuildManagementUiScreen.GetComponent<CanvasGroup>().alpha = 1f;
		// All three panels are refreshed because any officer may have changed.
		this.Battlemaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Battlemaster);
		this.Emissary.UpdateInfo(GuildManager.Instance.GuildCouncil.Emissary);
		this.Spymaster.UpdateInfo(GuildManager.Instance.GuildCouncil.Spymaster);
	}

	public GuildCouncilUiComponent Battlemaster;

	public GuildCouncilUiComponent Emissary;

	public GuildCouncilUiComponent Spymaster;

	/// <summary>
	/// Each of these placeholders is shown only while its council seat is null.
	/// </summary>
	public GameObject NoBattlemaster;

	public GameObject NoEmissary;

	public GameObject NoSpymaster;

	public GameObject CharacterInfoPrefab;

	private CharacterInfoPop CharacterInfoPopup;

	public GameObject FactionSelectionPrefab;

	private FactionSelectorScreen FactionSelectionScreen;

	public GameObject BountyScreenPrefab;

	private GuildCouncilBountyScreen CouncilBountyScreen;

	public TextMeshProUGUI ToolTip;

	/// <summary>
	/// Nothing resets this after a task finishes, so it keeps the last task started.
	/// </summary>
	private CouncilTaskRunning CurrentTask;
}
