/*
 * Runs the item-and-skill use panel. openUi lists the party's consumables and, outside combat, its
 * out-of-combat skills; the player picks one to carry on the cursor, then applies it to a
 * character through UseCurrentlySelectedItem. CursorAttachedItem and CursorAttachedSkill are the
 * shared state: ItemSelected and AbilitySelected create them, Update keeps them at the cursor, and
 * using, cancelling or closing destroys them. Outside combat the panel holds the game in
 * ScriptedEvent, saving the previous state in Prev for closeUi, and each use advances dungeon time
 * by one. In combat a successful item use ends the turn.
 */
using System.Collections;
using System.Collections.Generic;
using Data.Core.Action;
using Data.Core.Battle;
using MoonSharp.Interpreter;
using UnityEngine;

public class UseItemUi : InputHandlerBase, IEquipmentItemSelectable
{
	[SerializeField]
	private TioScrollRect ItemsScrollRect;
	[SerializeField]
	private RectTransform RT;
	[SerializeField]
	public RectTransform Thumbnails;
	[SerializeField]
	public OutOfCombatSkillUI[] Skills;
	
	public List<Item> ItemsInInventory = new List<Item>();

    public GameObject prefabItem;

    public GameObject BG;

    private OutOfCombatSkillUI CurrentSkillSelected = null;
    private RectTransform rectTransform;
    [SerializeField]
    private GameObject AbilityDraggablePrefab;
    [SerializeField]
    private TMPro.TextMeshProUGUI UseItemText;

    /// <summary>
    /// Starts hidden; openUi is what shows the panel.
    /// </summary>
    public void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops any skill carried on the cursor and unselects the chosen skill slot; a carried item is
    /// left as is.
    /// </summary>
    private void _RemoveDynamicSkillStuff()
    {
	    if (CursorAttachedSkill != null)
	    {
		    Destroy(CursorAttachedSkill.gameObject);
	    }
	    if (CurrentSkillSelected != null)
	    {
		    CurrentSkillSelected.UnSelect(); 
	    }

	    CurrentSkillSelected = null;
    }
    public void AbilitySelected(OutOfCombatSkillUI skill)
    {
	    // Only one skill can be carried at a time, so the previous one is cleared before the new
	    // icon is spawned two levels up the hierarchy.
	    _RemoveDynamicSkillStuff();
	    CurrentSkillSelected = skill;
	    var newGo = GameObject.Instantiate(AbilityDraggablePrefab, transform.parent.parent);
	    newGo.GetComponent<UnityEngine.UI.Image>().overrideSprite = skill.Skill.GetIconSprite();
	    CursorAttachedSkill = newGo.GetComponent<RectTransform>();
    }

    public void openUi()
    {
        gameObject.SetActive(true);
        _RemoveDynamicSkillStuff();
        
        numRows = 1;
        // Only consumable items are listed, filling rows in inventory order.
        for (int i = 0; i < PartyManager.Instance.InventoryItems.Count; i++)
        {
            if (PartyManager.Instance.InventoryItems[i].IsConsumable)
            {
                addItem(PartyManager.Instance.InventoryItems[i]);
            }
        }

		// All skill slots start hidden; only the out-of-combat branch shows some again.
		foreach (var skillUi in Skills)
		{
			skillUi.gameObject.SetActive(false);
		}
		
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			//Only allow use of items within 1 cell of the active player
			UseItemText.SetText("");

			// Party members more than one cell from the acting character get their stats panel
			// faded, and the rest are unfaded.
			var currentTurnCell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
			var party = PartyManager.Instance.GetCurrentAliveParty();
			foreach (var character in party)
			{
				if (character != null && character.StageObject != null && character.StageObject.Cell.GetDistance(currentTurnCell) > 1)
				{
					CombatEngineTIO.Instance.GetPlayerStatsUI(character).Fader.SetActive(true);
					continue;
				}
				CombatEngineTIO.Instance.GetPlayerStatsUI(character).Fader.SetActive(false);
			}
		}
		else
		{
			UseItemText.SetText("Costs 1"+Utility.TimeCostIcon);
            // The previous state is saved only when the game is not already in ScriptedEvent, so
            // reopening does not overwrite Prev with ScriptedEvent.
            if (StateManager.Instance.CurrentGameState != GameState.ScriptedEvent)
            {
                Prev = StateManager.Instance.CurrentGameState;
                StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
            }
            
            var ctr = 0;
			var party = PartyManager.Instance.GetCurrentAliveParty(false,true);
			foreach (var character in party)
			{
				foreach (var skill in character.GetSkills())
				{
					if (skill.CanUseOutOfCombat)
					{
						var playerSkill = skill as PlayerSkill;
						// Skills are skipped unless IsBeingUsedForCombat is true; each one kept
						// takes the next Skills slot, in party order and then skill order.
						if (playerSkill.IsBeingUsedForCombat == false)
						{
							continue;
						}
						var s = this.Skills[ctr];
						ctr++;
						s.gameObject.SetActive(true);
						s.SetToolTipItemInfo(skill);
						var img = s.GetComponent<UnityEngine.UI.Image>();
						// An empty icon name, or a name missing from AbilityArt, leaves the slot
						// image unchanged.
						if (skill.ResourceSkillIcon != "")
						{
							DynamicArt art = null;
							if (DynamicDataManager.Instance.AbilityArt.TryGetValue(skill.ResourceSkillIcon, out art))
							{
								img.overrideSprite = art.Art;
							}
						}
						s.SetInactiveState();
					}
				}
			}
		}

		BG.SetActive(true);
		CombatEngineTIO.Instance.SetCharacterPortraitParent(false);
   }

   protected override void OnDisable()
   {
	   // On disable the fade is cleared for every alive party member, undoing what openUi set in
	   // combat.
	   FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);
	   var party = PartyManager.Instance.GetCurrentAliveParty();
	   foreach (var c in party)
	   {
		   CombatEngineTIO.Instance.GetPlayerStatsUI(c)?.Fader.SetActive(false);
	   }
	   base.OnDisable();
   }

   public override void OnEnable()
   {
	   base.OnEnable();
	   Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
	   Inputs.Add(TioInputManager.Instance.RegisterInput("Open Inventory", HandleInput, this));
	   HasSoloFocus = true;
   }

   public virtual bool HandleInput(string action, HandledInputObject inputValue)
   {
		// The scroll rect gets the input first. Only when it does not use it does a pressed Cancel
		// or Open Inventory back out one step: a selected skill is cleared first, else a carried
		// item is dropped, else the panel closes.
		var foundInput = ItemsScrollRect.HandleInput(action, inputValue);
		
		if (foundInput == false)
		{
			if (action == "Open Inventory" || action == "Cancel")
			{
				if (inputValue.AsBool)
				{
					if (CurrentSkillSelected != null)
					{
						_RemoveDynamicSkillStuff();
					}
					else 
						if (CursorAttachedItem != null)
					{
						GameObject.Destroy(CursorAttachedItem.gameObject);
					}else
						OnCloseButton();
					return true;
				}
			}
		}

		return foundInput;
   }
   
   /// <summary>
   /// Close this instance.
   /// </summary>
   public void closeUi(bool endTurn)
   {
	   CombatEngineTIO.Instance.SetCharacterPortraitParent(true);

       for (int i = 0; i < this.Skills.Length; i++)
       {
	       Skills[i].OnPointerExit(null);
       }
       MouseExit(null);
       // Unity cannot start a coroutine on an inactive object, so the delayed close runs only
       // while the panel is active.
       if (this.gameObject.activeInHierarchy)
       {
           StartCoroutine(WaitToClose(endTurn));
       }

       // Prev equal to ScriptedEvent means nothing was saved; after restoring, Prev is reset to
       // that value so a second close does not restore again.
       if (!CombatEngineTIO.Instance.IsCombatActive && Prev != GameState.ScriptedEvent)
       {
           StateManager.Instance.ChangeGameState(Prev);
           Prev = GameState.ScriptedEvent;
       }

       BG.SetActive(false);
    }

    private IEnumerator WaitToClose(bool endTurn)
    {
	    // Waits one frame, then optionally completes the attack animation step, clears the rows
	    // and hides the panel.
	    yield return null;
	    if (endTurn)
        {
            CombatEngineTIO.Instance.OnAttackAnimComplete();
        }
	    RemoveAllFromSlots();
        this.gameObject.SetActive(false);
    }

    public void removeItemFromInventory(Item item)
    {
	    
    }

    public void addItem(Item item)
    {
	    // Keeps one spare row beyond the items: with 3 rows and 2 items, 3 >= 3 adds a fourth row
	    // and the item goes into row index 2.
	    if (ItemsInInventory.Count + 1 >= ItemsScrollRect.content.transform.childCount)
	    {
		    Instantiate(prefabItem, ItemsScrollRect.content);
		    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ItemsScrollRect.content.GetComponent<RectTransform>());
	    }
	    var graph = ItemsScrollRect.content.transform.GetChild(ItemsInInventory.Count).GetComponent<EquipScreenItemGraphic>();
	    graph.Screen = this;
	    graph.SetItem(item);
	    ItemsInInventory.Add(item);
	    updateItemList();
    }

    public void updateItemList()
    {
		
	      }

	private int numRows = 1;

    /// <summary>
    /// Applies whatever is on the cursor to bc; a carried item takes priority over a selected
    /// skill.
    /// </summary>
    public void UseCurrentlySelectedItem(BaseClass bc)
	{
		if (CursorAttachedItem != null)
		{
			Item item = CursorAttachedItem.GetComponent<EquipScreenItemGraphic>().item;
			// Nothing changes when OnConsumeItem returns false, so the item stays on the cursor.
			if (GuildManager.Instance.OnConsumeItem(item, bc))
			{
				GameObject.DestroyImmediate(CursorAttachedItem.gameObject);
				CursorAttachedItem = null;

				// In combat a use ends the current character's turn and closes the panel; outside
				// combat the lists are rebuilt so used-up items drop out.
				if (CombatEngineTIO.Instance.IsCombatActive)
				{
					CombatEngineTIO.Instance.GoToNextTurn(CombatEngineTIO.Instance.GetCurrentCharactersTurn());
					closeUi(false);
				}
				else
				{
					RemoveAllFromSlots();
					openUi();
				}

				if (CombatEngineTIO.Instance.IsCombatActive == false)
				{
					TioDungeons.Instance.MapManager.DungeonTime.AdvanceTime(TimeActionEnum.Event, 1f);
				}
			}
		}
		else if (CurrentSkillSelected != null)
		{
			(CurrentSkillSelected.Skill as PlayerSkill).OutOfCombatUse(bc);
			RemoveAllFromSlots();
			openUi();
			if (CombatEngineTIO.Instance.IsCombatActive == false)
			{
				TioDungeons.Instance.MapManager.DungeonTime.AdvanceTime(TimeActionEnum.Event, 1f);
			}
		}
		
	}

    public void RemoveAllFromSlots()
    {
	    // Clears the item list and empties every row's graphic, but keeps the row objects for
	    // addItem to reuse.
	    ItemsInInventory = new List<Item>();
	    foreach (Transform containerInternal in ItemsScrollRect.content.transform)
	    {
		    var listIt = containerInternal.GetComponent<EquipScreenItemGraphic>();
		    listIt.Screen = null;
		    listIt.SetItem(null);
	    }
	    
    }

    public void ItemSelected(Item item, bool equipItem)
    {
	    // Item clicks are ignored while a skill is selected.
	    if (CurrentSkillSelected != null)
	    {
		    return;
	    }
	    
		// Items that apply to everyone are consumed at once with a null target instead of being
		// carried on the cursor.
		if (item is ConsumableEquipment && (item as ConsumableEquipment).AppliesToEveryone)
		{
			#region Handle blocked items (I.E. E-de-Cologne during a pranking)
			ConsumableEquipment ceout = item as ConsumableEquipment;
			if (ceout != null)
			{
				if (ceout.Castable == false)
				{
					GenPop popup =
						PopupManager.Instance.SpawnSimpleGenPop(
							"Can't Use Here",
							item.DisplayName+" cannot be used right now.",
							true
						);
					popup.AddOkButton();
					popup.Show(true);
					return;
				}
			}
			#endregion
			if (GuildManager.Instance.OnConsumeItem(item, null))
			{
				RemoveAllFromSlots();
				openUi();
			}

			// Outside combat, an item with a Camp attribute closes the panel; this check runs
			// whether or not consumption succeeded.
			if (CombatEngineTIO.Instance.IsCombatActive == false)
			{
				if (item.itemAttributes.Find((d) => d.attributeName == "Camp") != null)
				{
					closeUi(false);
				}
			}
			return;
		}
		else
		{
			if (CursorAttachedItem != null)
				Destroy(CursorAttachedItem.gameObject);
			
			#region Handle blocked items (I.E. E-de-Cologne during a pranking)
			ConsumableEquipment ce = item as ConsumableEquipment;
			if (ce != null)
			{
				if (ce.Castable == false)
				{
					GenPop popup =
						PopupManager.Instance.SpawnSimpleGenPop(
							"Unusable Here",
							item.DisplayName+" cannot be used right now.",
							true
						);
					popup.AddOkButton();
					popup.Show(true);
					return;
				}
			}
			#endregion

			// A new graphic for this item is spawned under the panel's parent and becomes the
			// carried item.
			var spawned = GameObject.Instantiate(prefabItem, transform.parent).GetComponent<EquipScreenItemGraphic>();
			spawned.Screen = this;
			spawned.SetItem(item);
			spawned.SetRayTargetOnOrOff(false);
			CursorAttachedItem = spawned.GetComponent<RectTransform>();
		}
    }

    protected override void OnCloseButton()
    {
	    base.OnCloseButton();
	    
	    if (CursorAttachedItem != null)
	    {
		    Destroy(CursorAttachedItem.gameObject);
	    }

	    if (CursorAttachedSkill != null)
	    {
		    Destroy(CursorAttachedSkill.gameObject);
	    }
	    // The inventory-closed event fires before closeUi(false), so no turn is ended.
	    EventManager.Instance.TriggerInventoryClosed();
	    closeUi(false);
    }

    /// <summary>
    /// ScriptedEvent here marks that no state is saved.
    /// </summary>
    private GameState Prev = GameState.ScriptedEvent;

    private RectTransform CursorAttachedItem;
    private RectTransform CursorAttachedSkill;

    public void Update()
    {
	    if (CursorAttachedItem != null)
	    {
		    var o = TioInputManager.Instance.CursorPosition;
		    // The carried item is offset half its width left and half its height up from the
		    // cursor, and a skill icon half its width right. At cursor (500, 300), a 64 by 64 item
		    // sits at (468, 332) and a skill at (532, 332).
		    var posx = o.x - CursorAttachedItem.sizeDelta.x/2;
		    var posy = o.y + CursorAttachedItem.sizeDelta.y/2;
		    
		    CursorAttachedItem.position = new Vector2(posx, posy);
	    }

	    if (CursorAttachedSkill != null)
	    {
		    var o = TioInputManager.Instance.CursorPosition;
		    var posx = o.x + CursorAttachedSkill.sizeDelta.x/2;
		    var posy = o.y + CursorAttachedSkill.sizeDelta.y/2;
		    
		    CursorAttachedSkill.position = new Vector2(posx, posy);
	    }
    }
    
    public void MouseOver(Item item)
	{
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			var currentTurnCell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
			var party = PartyManager.Instance.GetCurrentAliveParty(false, true);
			foreach (var character in party)
			{
				// In combat, hovering an item outlines alive party members within one cell of the
				// acting character; MouseExit clears the outline on all of them.
				if (character != null && character.StageObject != null && character.StageObject.Cell.GetDistance(currentTurnCell) <= 1)
				{
					character.StageObject.ShowOutline(true);
					continue;
				}
				continue;
			}
		}
	}

	public void MouseExit(Item item)
	{
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			var party = PartyManager.Instance.GetCurrentAliveParty(false,true);
			foreach (var character in party)
			{
				character.StageObject.ShowOutline(false);
			}
		}
	}

    public void ItemRepaired(Item item)
    {
	    
    }
}
