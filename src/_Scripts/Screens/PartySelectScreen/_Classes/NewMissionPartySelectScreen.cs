/*
 * Drives the party-selection screen shown before a mission. On enable it rebuilds the roster list,
 * registers input and fills the mission brief from the active quest, or shows a generic brief when
 * there is none. Roster cards live in the scroll rect content, while party cards live in
 * PrepareForDungeonScreen.mPartyCards, which this class reads and changes. Adding a member swaps
 * the roster card for a party card and claims a free cell in a 3×3 formation grid; removing
 * reverses this. Input goes first to the scroll rect, then to this screen's own actions.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using Pathfinding.Util;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class NewMissionPartySelectScreen : InputHandlerBase
{
	[SerializeField] private TioScrollRect Tsr = null;

	[SerializeField] private GameObject RosterCardPrefab = null;
	[SerializeField] private GameObject PartyCardPrefab = null;

	[SerializeField] private TextMeshProUGUI Header = null;

	[SerializeField] private UiHintObject TopHint = null;

	[SerializeField] private TextMeshProUGUI   QuestNameText        = null;
	[SerializeField] private TextMeshProUGUI   QuestDescriptionText = null;
	[SerializeField] private TextMeshProUGUI   AdvanceButtonText    = null;
	[SerializeField] private TextMeshProUGUI   ObjectiveHeader      = null;
	[SerializeField] private TextMeshProUGUI   ObjectiveText        = null;
	[SerializeField] private TextMeshProUGUI   RewardHeader         = null;
	[SerializeField] private TextMeshProUGUI   RewardText           = null;
	[SerializeField] private VerticalLayoutGroup AdditionalQuestDetailsLayoutGroup = null;

	[SerializeField] private TextMeshProUGUI AllyText = null;

	[SerializeField] private Image AllyImage0 = null;
	[SerializeField] private Image AllyImage1 = null;
	[SerializeField] private Image AllyImage2 = null;
	[SerializeField] private Image AllyImage3 = null;
	[SerializeField] private Image AllyImage4 = null;

	[SerializeField] private GameObject ScoutingReport = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage0 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage1 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage2 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage3 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage4 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage5 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage6 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage7 = null;
	[SerializeField] private UnityEngine.UI.Image ScoutingReportImage8 = null;

	/// <summary>
	/// Roster holds every guild member. RosterAvailable is what GetRoster(true) returns, minus
	/// temporarily benched characters, and it gates who may join the party.
	/// </summary>
	private IList<BaseClass> RosterAvailable;
	private IList<BaseClass> Roster;

	/// <summary>
	/// Roster cards currently in the scroll list, in display order; used to find and remove a card
	/// when its character joins the party.
	/// </summary>
	private List<PartySelectCompactListItem> mRosterCards = new List<PartySelectCompactListItem>();

	/// <summary>
	/// 3×3 formation grid indexed [column, row], holding the UNIQUE_ID of the member placed in each
	/// cell; ShortGuid.Empty marks a free cell.
	/// </summary>
	private ShortGuid[,] GridPositions = new ShortGuid[,]
	{
		{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
		{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
		{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
	};

	/// <summary>
	/// Grid focus that BuildList restores; saved on Confirm and reset to zero when sorting.
	/// </summary>
	private Vector2 CurFocusPosition = new Vector2(0, 0);

	/// <summary>
	/// Owns the party cards, the party scroll list, the AllowExit rule and the continue and close
	/// handlers this screen calls.
	/// </summary>
	[SerializeField] private PrepareForDungeonScreen PrepareForDungeonScreen;
	public void Awake()
	{
		Header.SetText(ScriptLocalization.tio_PartySelectHeader);
		ObjectiveHeader.SetText("Objectives");
		RewardHeader.SetText("Rewards");
		AdvanceButtonText.SetText(QuestAndDialogueLoader.Instance.ForceTo1x1Dungeon ? "Venture Forth" : "Select Provisions");
	}

	private RosterSortEnum CurSort;

	public override void OnEnable()
	{
		base.OnEnable();

		// A fresh card list and an empty grid on every enable, so placements from a previous visit
		// don't block formation cells.
		mRosterCards = new List<PartySelectCompactListItem>();

		GridPositions = new ShortGuid[,]
		{
			{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
			{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
			{ ShortGuid.Empty, ShortGuid.Empty, ShortGuid.Empty },
		};

		Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Sort", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm Action", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("ScrollWheel", HandleInput, this));
		HasSoloFocus = true;
		TioInputManager.Instance.SetReticleVisible(false);

		Roster          = GuildManager.Instance.GetRoster();
		RosterAvailable = GuildManager.Instance.GetRoster(true);


		// Filtered here so that the header count and the availability check in
		// AddPersonToFormation both leave out benched characters.
		RosterAvailable = RosterAvailable.Where(d => !GuildManager.Instance.TempBenchedCharacters.Contains(d)).ToList();


		BuildList();
		Hints = new List<HintObject>();
		// Navigation, selection and sort hints are only added when someone is available. Start is
		// always offered, and Close only when exit is allowed.
		if(RosterAvailable.Count > 0)
		{
			Hints.Add(new HintObject("MoveAlt", "Navigate"));
			Hints.Add(new HintObject("Confirm", "Select Character"));
			Hints.Add(new HintObject("Sort", "Sort"));
		}
		
		if(PrepareForDungeonScreen.AllowExit)
		{
			Hints.Add(new HintObject("Cancel", "Close"));
		}
		Hints.Add(new HintObject("Confirm Action", "Start"));
		UpdateHints();

		PartyManager.Instance.CurrentDungeonDifficulty = -1; // Always a procedural generated dungeon


		CachedQuest ccc = GuildManager.Instance.GetActiveQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);

		Image[] allies = new Image[] { AllyImage0, AllyImage1, AllyImage2, AllyImage3, AllyImage4 };

		// Fallback: when no quest is found by the running node name, but the destination is a
		// dungeon node that is also the last world map node, look the quest up by that dungeon's
		// QuestNodeName.
		if(ccc == null && GuildManager.Instance.DestinationNode is DungeonTravelDestinationObj && GuildManager.Instance.DestinationNode == GuildManager.Instance.LastWorldMapNode)
		{
			ccc = GuildManager.Instance.GetActiveQuestByNodeName((GuildManager.Instance.DestinationNode as DungeonTravelDestinationObj).QuestNodeName);
		}

		// No active quest just spawn and send the heroes
		if(ccc == null)
		{
			ScoutingReport.SetActive(false);
			QuestNameText.SetText(ScriptLocalization.tio_PartySelectNoQuestName);
			QuestDescriptionText.SetText(Utility.GetDifficultySkulls(PartyManager.Instance.CurrentDungeonDifficulty) + ScriptLocalization.tio_PartySelectNoQuestNameDesc);

			if(!PrepareForDungeonScreen.AllowExit)
			{
				ObjectiveText.SetText("Survive <color=red>(Cannot retreat)</color>");
			}
			else
			{
				ObjectiveText.SetText("Survive");
			}
			
			RewardText.SetText("---");
			for(int yy=0;yy<allies.Length;yy++)
			{
				allies[yy].gameObject.SetActive(false);
			}
			AllyText.SetText("");

			PartyManager.Instance.InitTempMembers(); // No temp party members on an invasion run
			return;
		}


		
		QuestNameText.SetText(ScriptedSceneUiPanel.ParseText(ccc.Name, ccc));
		QuestDescriptionText.SetText(Utility.GetDifficultySkulls(ccc.Difficulty) + "  Mission Length: " + ccc.GetDungeonLengthString() + "  Location: " + TileEngineHelper.Instance.GetTilesetDetails(ccc.TileSet).Name);

		

		string objstr = "";
		// Objectives are joined by newlines with none after the last, so two objectives give two
		// bulleted lines and no trailing blank line.
		for(int i = 0;i < ccc.Objectives.Count; i++)
		{
			objstr += Utility.BulletPointIcon + " " + ccc.Objectives[i].ShortDescription;
			if(i != ccc.Objectives.Count - 1)
			{
				objstr += "\n";
			}
		}
		if(!PrepareForDungeonScreen.AllowExit)
		{
			objstr += "\n\n<color=red>Unable to retreat.</color>";
		}

		// The text is first parsed against the quest, then its dialogue tags are replaced. The
		// forced mesh and vertex update regenerate the text geometry right away.
		ObjectiveText.SetText(Utility.ReplaceTagsInStringForDialogue(ScriptedSceneUiPanel.ParseText(objstr, ccc)));
		ObjectiveText.ForceMeshUpdate();
		ObjectiveText.UpdateVertexData();

		RewardText.SetText(Utility.CoinAbbrev + ccc.Rewards.goldReward + "  " + Utility.RenownIcon + ccc.Rewards.xpReward);
		
		// Hurray for unity for having a really boring bug.
		StartCoroutine(UnityIsFuckingStupidIHateThisFuckingBullshit());
		
		// Adds temp party member (npc) to the list of party members for the mission
		IList<TempPartyMember> TempParty = GuildManager.Instance.GetTempPartyMembers();
		int i2 = 0;
		
		PartyManager.Instance.InitTempMembers();
		
		foreach(TempPartyMember member in TempParty)
		{
			if(!member.CharacterClass.IsAlive)
				continue; // Don't add dead characters
			if(ccc.Quest.NodeName != member.QuestNodeId)
				continue; // Only quest dependent members are relevant
			// At most allies.Length (five) temp members are added to the party; any further
			// matches are skipped entirely.
			if(i2 >= allies.Length)
				continue;
			
			PartyManager.Instance.AddTempCharacter(member.CharacterClass);
			allies[i2].gameObject.SetActive(true);
			allies[i2].overrideSprite = member.CharacterClass.PortraitImage;
			if(allies[i2].overrideSprite != null)
				allies[i2].overrideSprite.texture.filterMode = FilterMode.Point;
			i2++;
		}
		
		// Slots past the last added ally are hidden so earlier portraits don't stay visible.
		for(int j = i2;j < allies.Length;j++)
		{
			allies[j].gameObject.SetActive(false);
		}

		if(i2 == 0)
		{
			AllyText.SetText("");
		} else
		{
			AllyText.SetText("Allies");
		}

		// Adds portraits for enemies in mission to mission brief

		Image[] ghg = new Image[] { ScoutingReportImage0, ScoutingReportImage1, ScoutingReportImage2, ScoutingReportImage3, ScoutingReportImage4, ScoutingReportImage5, ScoutingReportImage6, ScoutingReportImage7, ScoutingReportImage8 };
		List<GroupingScoutingReport> ffff = CombatEncounterManager.Instance.GetScoutingReport(ccc.EnemyCategoryGroup);
		// fdf counts the portraits actually shown and is the next free slot in ghg; entries
		// without a PNG don't use a slot.
		int fdf = 0;
		ScoutingReport.SetActive(true);
		for(int ib = 0;ib < ffff.Count;ib++)
		{
			try
			{
				// Each portrait is read from the combat-groupings folder as Portrait + ".png". Any
				// exception is logged and only that entry is skipped.
				string nm = SystemsManager.Instance.DATA_COMBATGROUPINGS_PORTRAITS_FOLDER + ffff[ib].Portrait;
				
				if(File.Exists(nm + ".png"))
				{
					byte[] bytess = File.ReadAllBytes(nm + ".png");
					// LoadImage replaces the 2×2 placeholder size with the image's own dimensions.
					Texture2D texxxe = new Texture2D(2, 2);
					texxxe.LoadImage(bytess);
					if (texxxe != null)
					{
						texxxe.filterMode = FilterMode.Point;
						Sprite spp = Sprite.Create(texxxe, new Rect(0f, 0f, (float)texxxe.width, (float)texxxe.height), Vector2.zero);
						ghg[fdf].gameObject.SetActive(true);
						ghg[fdf].GetComponent<UiElementWithTooltip>().SetTooltip(ffff[ib].Name);
						ghg[fdf++].overrideSprite = spp;
						if(fdf >= ghg.Length)
						{
							break;
						}
					}
				}
			} catch (System.Exception e)
			{
				Debug.LogError("ScoutingReport Error " + e.Message);
			}
		}

		if(fdf == 0)
		{
			ScoutingReport.SetActive(false);
		}

		for(int jj = fdf;jj < ghg.Length;jj++)
		{
			ghg[jj].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Waits one frame, then zeroes the details layout group's sizeDelta, so the reset lands after
	/// the frame in which the brief text was set.
	/// </summary>
	private IEnumerator UnityIsFuckingStupidIHateThisFuckingBullshit()
	{
		yield return null;
		AdditionalQuestDetailsLayoutGroup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
	}

	/// <summary>
	/// Re-enables the remove buttons that OnAdvance hid on every party card.
	/// </summary>
	public void ReturnToScreen()
	{
		foreach(var card in PrepareForDungeonScreen.mPartyCards)
		{
			card.RemoveButton.SetActive(true);
		}

	}

	public void OnAdvance()
	{
		foreach(var card in PrepareForDungeonScreen.mPartyCards)
		{
			card.RemoveButton.SetActive(false);
		}
	}

	/// <summary>
	/// A roster card (PartySelectCompactListItem) adds its character when there are fewer than four
	/// party cards and the character isn't already in the party. Any other item is treated as a
	/// GuildMemberPartySelectCard and removed from the formation.
	/// </summary>
	public override void SelectItem(GridListItem item)
	{
		if(item is PartySelectCompactListItem)
		{
			if(PrepareForDungeonScreen.mPartyCards.Count < 4)
			{
				PartySelectCompactListItem compactItem = item as PartySelectCompactListItem;

				if(!PartyManager.Instance.GetCurrentParty().Contains(compactItem.Character))
				{
					AddPersonToFormation(compactItem.Character);
				}
			}
		}
		else
		{
			GuildMemberPartySelectCard card = item as GuildMemberPartySelectCard;
			RemovePersonFromFormation(card.Character);
			Destroy(card.gameObject);
		}
	}

	/// <summary>
	/// Clears the scroll content and sorts Roster by CurSort. It then creates a roster card for
	/// each character that has no party card, restores the focus and writes the sort hint with the
	/// available/total counts.
	/// </summary>
	private void BuildList()
	{
		string OrderBy = "";
		foreach(Transform transform in Tsr.content.transform) //clear old list
		{
			Destroy(transform.gameObject);
		}

		mRosterCards = new List<PartySelectCompactListItem>();
		List<BaseClass> TheSelections = new List<BaseClass>();
		// A sort value with no matching case leaves TheSelections empty, so the list is blank.
		switch(CurSort)
		{
			case RosterSortEnum.Available:
				OrderBy = ScriptLocalization.tio_Available;
				TheSelections = Roster.OrderByDescending(d => d.XP).ToList();
				// OrderByDescending is stable, so available members come first and each group
				// keeps the XP order from the line above.
				TheSelections = TheSelections.OrderByDescending(d => d.IsAvailableForDuty()).ToList(); //false and 0 last
				break;
			case RosterSortEnum.CostHigh:
				OrderBy = ScriptLocalization.tio_CostHigh;
				TheSelections = Roster.OrderByDescending(d => d.Contract.YearlySalaryBase).ToList();
				break;
			case RosterSortEnum.CostLow:
				OrderBy = ScriptLocalization.tio_CostLow;
				TheSelections = Roster.OrderBy(d => d.Contract.YearlySalaryBase).ToList();
				break;
			case RosterSortEnum.Age:
				OrderBy = ScriptLocalization.tio_Age;
				TheSelections = Roster.OrderByDescending(d => d.CharacterInfo.GetAge()).ToList();
				break;
			case RosterSortEnum.Level:
				OrderBy = ScriptLocalization.tio_Level;
				TheSelections = Roster.OrderByDescending(d => d.XP).ToList();
				break;
			case RosterSortEnum.Loyalty:
				OrderBy = ScriptLocalization.tio_Loyalty;
				TheSelections = Roster.OrderBy(d => d.Loyalty).ToList();
				break;
			default:
				break;
		}

		for(int i = 0; i < TheSelections.Count; i++)
		{
			bool Canon = true;
			foreach(GuildMemberPartySelectCard cda in PrepareForDungeonScreen.mPartyCards)
			{
				if(cda.Character == TheSelections[i])
				{
					Canon = false;
					break;
				}
			}

			if(Canon)
			{
					PartySelectCompactListItem newItem = Instantiate(RosterCardPrefab, Tsr.content).GetComponent<PartySelectCompactListItem>();
					newItem.SetCharacter(TheSelections[i], this);
					mRosterCards.Add(newItem);
				
			}
			else
			{
				// Removing at i and then decrementing keeps the loop on the element that slid into
				// slot i. For example, removing index 2 of 5 leaves i at 1, so the next pass
				// checks the new index 2.
				TheSelections.RemoveAt(i--); //recassure we have items if possible.
			}

		}
		Tsr.FocusBasedOnPosition(CurFocusPosition);
		TopHint.SetHint("Sort", "  Sort: " + OrderBy + " <sprite name=\"rosterSize\"> " + RosterAvailable.Count + "/" + Roster.Count  , TextAlignment.Right);
	}

	protected override void OnDisable()
	{
		
		foreach(Transform transform in Tsr.content.transform) //clear old list
		{
			Destroy(transform.gameObject);
		}

		base.OnDisable();
		
	}

	bool HandleInput(string action,HandledInputObject inputValue)
	{
		// The scroll rect gets each action first. Only actions it leaves unhandled reach the
		// switch, and a handled action returns true straight away.
		bool handled = Tsr.HandleInput(action, inputValue);
		if(!handled)
		{
			switch(action)
			{
				case "Confirm Action":
					if(!inputValue.AsBool) { } else
					{
						PrepareForDungeonScreen.OnPartySelectedContinue();
						return true;
					}
					break;
				case "MoveAlt":
					if(inputValue.AsVector2.y != 0)
					{
						// Only vertical input is used, reduced to a single step up or down, and
						// the party list's highlight is cleared.
						this.Tsr.ChangeGridFocus(new Vector2(0, inputValue.AsVector2.y > 0 ? 1 : -1));
						this.PrepareForDungeonScreen.PartyScrollRectList.SetCurHighlight(null);
					}
					break;
				case "Sort":
					if(inputValue.AsBool)
					{
						// Moves to the next sort, and values of 6 and above wrap back to
						// Available. Focus resets to the top because the list order changes.
						var num = ((int)CurSort) + 1;
						CurSort = (RosterSortEnum)num;
						if((int)CurSort >= 6)
						{
							CurSort = RosterSortEnum.Available;
						}
						CurFocusPosition = Vector2.zero;
						BuildList();
						return true;
					}
					break;
				case "Confirm":
					if(inputValue.AsBool)
					{
						// The focus is saved before selecting, because selecting can rebuild the
						// list through AddPersonToFormation or RemovePersonFromFormation, and
						// BuildList restores this position.
						CurFocusPosition = Tsr.GetFocusPosition();
						Tsr.SelectItem();
						return true;
					}
					break;
				case "Cancel":
					if(inputValue.AsBool)
					{
						PrepareForDungeonScreen.OnClosePressed();

						return true;
					}
					break;
			}
		}

		return handled;

	}

	public void SetCombatPosition(BaseClass character, CombatPositionCol col, CombatPositionRow row)
	{
		GridPositions[(int)col, (int)row] = character.UNIQUE_ID;
	}

	public bool IsCombatPosTaken(CombatPositionCol c, CombatPositionRow r)
	{
		return GridPositions[(int)c, (int)r] != ShortGuid.Empty;
	}

	/// <summary>
	/// Removes the character from the party and destroys and drops their party card. It then
	/// rebuilds the roster so they reappear and frees the first grid cell holding their id.
	/// </summary>
	public void RemovePersonFromFormation(BaseClass character)
	{
		PartyManager.Instance.RemovePartyMember(character);

		for(int i = 0; i < PrepareForDungeonScreen.mPartyCards.Count; i++)
		{
			if(PrepareForDungeonScreen.mPartyCards[i].Character == character)
			{
				Destroy(PrepareForDungeonScreen.mPartyCards[i].gameObject);
				PrepareForDungeonScreen.mPartyCards.RemoveAt(i);
				break;
			}
		}
		BuildList();

		for(int c = 0; c < GridPositions.GetLength(0); c++)
		{
			for(int r = 0; r < GridPositions.GetLength(1); r++)
			{
				if(GridPositions[c, r] == character.UNIQUE_ID)
				{
					GridPositions[c, r] = ShortGuid.Empty;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Returns false for benched characters, for characters missing from RosterAvailable (reported
	/// as recovering from injuries) and for a full party. Otherwise it adds the character, swaps
	/// the roster card for a party card and claims a formation cell.
	/// </summary>
	public bool AddPersonToFormation(BaseClass character)
	{
		if(GuildManager.Instance.TempBenchedCharacters.Contains(character))
		{
			GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Warning", character.CharacterInfo.LastName + " is unavailable for this encounter.", true);
			pop.AddOkButton();
			pop.Show();
			return false;
		}


		if(!RosterAvailable.Contains(character))
		{
			GenPop pop = PopupManager.Instance.SpawnSimpleGenPop("Warning", character.CharacterInfo.LastName + " is still recovering from " + character.CharacterInfo.pronounPossessive  + " injuries.", true);
			pop.AddOkButton();
			pop.Show();
			return false;
		}

		if(PartyManager.Instance.GetCurrentParty().Count >= 4)
		{
			Debug.Log("Please remove a party member first before adding anymore");
			return false;
		}

		PartyManager.Instance.AddPartyMember(character);
		IList<BaseClass> new_party = PartyManager.Instance.GetCurrentParty();
		int indexToFocus = 0;

		// indexToFocus keeps the removed card's index so the highlight moves to a neighbor. For
		// example, removing the last of 5 cards (index 4) leaves 4 cards, so focus drops to index
		// 3. If the list becomes empty the index becomes -1 and nothing is highlighted.
		for(int i = 0; i < mRosterCards.Count; i++)
		{
			if(mRosterCards[i].Character == character)
			{
				indexToFocus = i;
				Destroy(mRosterCards[i].gameObject);
				mRosterCards.RemoveAt(i);
				break;
			}
		}

		if(indexToFocus >= mRosterCards.Count)
		{
			indexToFocus--;
		}
		
		if(indexToFocus >= 0 && indexToFocus < mRosterCards.Count)
		{
			Tsr.SetCurHighlight(mRosterCards[indexToFocus]);
		}

		GuildMemberPartySelectCard hCard = Instantiate(PartyCardPrefab, this.PrepareForDungeonScreen.PartyScrollRectList.content).GetComponent<GuildMemberPartySelectCard>();
		hCard.SetCharacter(character, this);
		PrepareForDungeonScreen.mPartyCards.Add(hCard);

		// Starts as the TOTAL sentinel, then tries the character's desired positions 0 to
		// MAX_PARTY_MEMBERS-1 in order and claims the first free cell. If every one is taken, no
		// cell is set.
		BaseClass.DesiredCombatPos BrainFarts = new BaseClass.DesiredCombatPos(CombatPositionCol.TOTAL, CombatPositionRow.TOTAL);

		for(int i = 0; i < PartyManager.MAX_PARTY_MEMBERS; i++)
		{
			BrainFarts = character.GetDesiredCombatPos(i);
			if(!IsCombatPosTaken(BrainFarts.Col, BrainFarts.Row))
			{
				SetCombatPosition(character, BrainFarts.Col, BrainFarts.Row);
				break;
			}
		}

		return true;
	}

	public void OnPartySelectedContinue()
	{
	}
}
