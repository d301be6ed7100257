/*
 * A popup listing every unlocked incense so the player can toggle which ones to burn at camp.
 * BuildLists clears the scroll content and makes one row per incense. Each row gets a
 * back-reference, a check mark if CampingScreen already holds that incense, and an alternating
 * background. Rows call SetIncense when highlighted to fill the detail panel, and SelectIncense
 * when chosen, which defers to CampingScreen. OnEnable registers input with solo focus, OnDisable
 * removes the rows, and Cancel asks CampingScreen to destroy the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;
using UnityEngine.EventSystems;
using I2.Loc;

public class CampingIncenseSelectionPop : InputHandlerBase
{
      [SerializeField] GameObject ListItemPrefab;
      [SerializeField] TioScrollRect ScrollRect;

      [SerializeField] TextMeshProUGUI Header;
      [SerializeField] TextMeshProUGUI IncenseNameText;
      [SerializeField] TextMeshProUGUI CostInfoText;
      [SerializeField] TextMeshProUGUI PrimaryEffectHeaderText;
      [SerializeField] TextMeshProUGUI PrimaryEffecText;
      [SerializeField] TextMeshProUGUI SecondaryEffectHeaderText;
      [SerializeField] TextMeshProUGUI SecondaryEffecText;

      bool usingController;

      public CampingScreen Screen;

      public void Awake()
      {
            Header.SetText(ScriptLocalization.tio_ChooseIncense);

            // Awake runs before the first OnEnable, so Hints is already built when OnEnable calls
            // UpdateHints.
            Hints = new List<HintObject>();
            Hints.Add(new HintObject("Move", "Navigate"));
            Hints.Add(new HintObject("Confirm", "Select"));
            Hints.Add(new HintObject("Cancel", "Close"));

            usingController = TioInputManager.UsingController;
      }

      public void Update()
      {
            usingController = TioInputManager.UsingController;
      }

      public void SetIncense(CampingIncense incense)
      {
            IncenseNameText.SetText(incense.Name);
            CostInfoText.SetText(Utility.IncensePointsIcon + " " + incense.PointCost.ToString());

            PrimaryEffectHeaderText.SetText(ScriptLocalization.tio_CampingPrimaryEffectsHeader);
            SecondaryEffectHeaderText.SetText(ScriptLocalization.tio_CampingSecondaryEffectsHeader);

            PrimaryEffecText.SetText(incense.GetPrimaryEffectDescription());
            SecondaryEffecText.SetText(incense.GetSecondaryEffectDescription());
      }

      public void SelectIncense(CampingIncenseListItem item, CampingIncense incense)
      {
            // The check mark shows the bool that ChooseIncense returns rather than flipping
            // locally, so the row always matches what CampingScreen decided.
            item.SetIsSelected(Screen.ChooseIncense(incense));
      }

      public void OnCloseSelected()
      {
            Screen.DestroyIncensePop();
      }

      public override void OnEnable()
      {
            base.OnEnable();
            Inputs.Add(TioInputManager.Instance.RegisterInput("MoveVert", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
            // PrevTab and NextTab have no case in HandleInput, so they are consumed only if the
            // scroll rect handles them.
            Inputs.Add(TioInputManager.Instance.RegisterInput("PrevTab", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("NextTab", HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));

            HasSoloFocus = true;

            UpdateHints();

            TioInputManager.Instance.SetReticleVisible(false);
      }

      void DestroyLists()
      {
            // Unity's Destroy is deferred to the end of the frame, so old rows are still children
            // while BuildLists adds new ones in the same frame.
            foreach (Transform child in ScrollRect.content.transform)
                  Destroy(child.gameObject);
      }

      public void BuildLists()
      {
            DestroyLists();
            // The filter is lazy and keeps AllIncense order, so rows appear in that order with
            // locked entries skipped.
            var allIncense = RestingManager.Instance.AllIncense.Where(d => d.Unlocked);
            int i = 0;
            foreach (var inc in allIncense)
            {
                  var itemgo = GameObject.Instantiate(ListItemPrefab, ScrollRect.content.transform);
                  var item = itemgo.GetComponent<CampingIncenseListItem>();
                  item.Screen = this;
                  item.SetIncense(inc);
                  item.SetIsSelected(Screen.IncenseSelected.Contains(inc));
                  // Stripes alternate by position among the unlocked items: rows 0, 2 and 4 show
                  // the background, and rows 1 and 3 do not.
                  item.SetBGVisibility(i % 2 == 0);
                  ++i;
            }

            if (TioInputManager.UsingController)
                  ScrollRect.SetCurSelection();
      }

      protected override void OnDisable()
      {
            // BuildLists also clears the rows first, so a rebuild after re-enabling never
            // duplicates them.
            DestroyLists();
            base.OnDisable();
      }

      private bool HandleInput(string action, HandledInputObject inputValue)
      {
            bool handled = false;

            // The scroll rect gets the first chance at every action, and the switch below runs
            // only for actions it left unhandled.
            handled = ScrollRect.HandleInput(action, inputValue);

            if (!handled)
            {
                  switch (action)
                  {
                        case "Confirm":
                              // A pressed Confirm or MoveVert that the scroll rect ignored still
                              // counts as handled, while a release returns false.
                              if (inputValue.AsBool)
                                    handled = true;
                              break;
                        case "MoveVert":
                              if (inputValue.AsBool)
                                    handled = true;
                              break;
                        case "Cancel":
                              // Cancel closes the popup but leaves handled false.
                              if (inputValue.AsBool)
                                    OnCloseSelected();
                              break;
                  }
            }

            return handled;
      }


}
