/*
 * Builds a generic popup with a header, body text and a scrolling list of buttons, then sizes the
 * panel to fit. Callers set the text, add buttons (the No, Close and Cancel variants also set
 * CancelButton) and then call Show, which lays out and clamps the height to MaxHeight. While
 * enabled it blurs the camera and registers the MoveAlt, Confirm and Cancel inputs. With a
 * controller, the stick steps through mChoices and Confirm clicks the current one. Cancel, the
 * close X and OnCloseBtn all click CancelButton, so its callback runs, or they call Shutdown,
 * which destroys the popup and triggers the OnDisable teardown.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GenPop : InputHandlerBase
{
	public TextMeshProUGUI mHeader;

	public TextMeshProUGUI mText;

	public RectTransform mPanelRect;

	private RectTransform mThisRT;

	[SerializeField]
	private TioScrollRect Tsr;

	[SerializeField]
	private RectTransform TsrRectTransform;

	/// <summary>
	/// Index into mChoices of the controller-highlighted button; -1 means none, and Confirm ignores
	/// it.
	/// </summary>
	public int CurChoice;

	/// <summary>
	/// Whichever of AddNoButton, AddCloseButton or AddCancelButton ran last; cancel input and the
	/// close X click this button.
	/// </summary>
	protected PopupButtonObject CancelButton;

	public float MaxHeight = 650f;

	protected bool AllowEscapeToCancel;

	protected bool DoBlurring = true;

	[SerializeField]
	protected GameObject CloseXButton;

	[SerializeField]
	private bool IsSimplePop;

	public float ListSpacingY = 5f;

	/// <summary>
	/// Stored newest first because AddButton inserts at index 0; adding Yes then No gives [No,
	/// Yes].
	/// </summary>
	private List<PopupButtonObject> mChoices = new List<PopupButtonObject>();

	/// <summary>
	/// Extra vertical space that Show adds both to the panel height and to the list's top offset.
	/// </summary>
	protected float ListOffset;

	public void SetTextSpacing(float spacing)
	{
		mText.lineSpacing = spacing;
	}

	public void OnCloseBtn()
	{
		// Clicking the cancel button instead of closing directly makes its callback run, which by
		// default shuts the popup.
		if (CancelButton != null)
		{
			CancelButton.OnPointerClick(null);
		}
		else
		{
			Shutdown();
		}
	}

	public virtual bool HandleInput(string action, HandledInputObject inputValue)
	{
		// The scroll rect gets the first chance at input; if it consumes the action, the popup
		// does nothing more.
		if (!Tsr.HandleInput(action, inputValue))
		{
			switch (action)
			{
			default:
				return false;
			case "Move":
			case "MoveAlt":
				if (TioInputManager.UsingController && mChoices.Count > 0)
				{
					// Stick down lowers the index toward newer buttons and stick up raises it,
					// clamped to 0 and Count-1. For example, with 3 choices at index 0, down stays
					// at 0 and up moves to 1.
					if (inputValue.AsVector2.y < 0f)
					{
						if (CurChoice == -1)
						{
							CurChoice = 0;
						}
						mChoices[CurChoice].OnPointerExit(null);
						CurChoice = Mathf.Max(0, CurChoice - 1);
						mChoices[CurChoice].OnPointerEnter(null);
						return true;
					}
					if (inputValue.AsVector2.y > 0f)
					{
						if (CurChoice == -1)
						{
							CurChoice = 0;
						}
						mChoices[CurChoice].OnPointerExit(null);
						CurChoice = Mathf.Min(mChoices.Count - 1, CurChoice + 1);
						mChoices[CurChoice].OnPointerEnter(null);
						return true;
					}
				}
				return false;
			case "Confirm":
				if (TioInputManager.UsingController && inputValue.AsBool && CurChoice != -1)
				{
					mChoices[CurChoice].OnPointerClick(null);
					return true;
				}
				return false;
			// Cancel leaves the switch and falls through to the shared cancel handling below.
			case "Cancel":
				break;
			}
			// Cancel is only honoured when there is a cancel button or Show allowed escape;
			// otherwise the input is not consumed.
			if (inputValue.AsBool && (CancelButton != null || AllowEscapeToCancel))
			{
				if (CancelButton != null)
				{
					CancelButton.OnPointerClick(null);
				}
				else
				{
					Shutdown();
				}
				return true;
			}
			return false;
		}
		return true;
	}

	protected override void OnDisable()
	{
		// The whole teardown, including the base OnDisable and restoring the reticle, is skipped
		// while the game is shutting down.
		if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
		{
			// Destroys every child of the list content, including buttons added with
			// AddCustomButton.
			foreach (Transform item in Tsr.content.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			if (DoBlurring && CameraAnimManager.Instance != null)
			{
				CameraAnimManager.Instance.Effects.UnDoBlur();
			}
			FModSounds.Instance.PlayOneShot(FModEvents.ClosePopup);
			EventManager.Instance.TriggerPopupClose();
			base.OnDisable();
			TioInputManager.Instance.SetReticleVisible(true);
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		if (DoBlurring && CameraAnimManager.Instance != null)
		{
			CameraAnimManager.Instance.Effects.DoBlur();
		}
		EventManager.Instance.TriggerPopupShow();
		// Cached here, so SetToScreenPositionByTransform only works after the popup has been
		// enabled.
		mThisRT = GetComponent<RectTransform>();
		Inputs.Add(TioInputManager.Instance.RegisterInput("MoveAlt", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Confirm", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
		TioInputManager.Instance.SetReticleVisible(false);
		// Hides the reticle and takes solo focus for as long as the popup is open; OnDisable shows
		// the reticle again.
		HasSoloFocus = true;
	}

	public void SetWidth(float width)
	{
		mPanelRect.sizeDelta = new Vector2(width, mPanelRect.sizeDelta.y);
	}

	public void SetToScreenPositionByTransform(Transform tr, Vector3 offset)
	{
		// Pins anchors and pivot to the top-left, so the offset moves the popup's top-left corner
		// from the target's screen point.
		mThisRT.anchorMin = new Vector2(0f, 1f);
		mThisRT.anchorMax = new Vector2(0f, 1f);
		mThisRT.pivot = new Vector2(0f, 1f);
		base.transform.position = Utility.GetScreenPositionForUI(tr.position, mThisRT, CameraAnimManager.GetCamera()) + offset;
	}

	public void AddOkButton()
	{
		AddOkButton(null);
	}

	public void AddOkButton(PopupManager.PopupButtonCallback callback)
	{
		AddButton(ScriptLocalization.tio_Ok, callback);
	}

	public void AddYesButton(PopupManager.PopupButtonCallback callback)
	{
		AddButton(ScriptLocalization.tio_yes, callback);
	}

	public void AddNoButton(PopupManager.PopupButtonCallback callback)
	{
		// Makes No the button used for cancel input and the close X.
		CancelButton = AddButton(ScriptLocalization.tio_no, callback);
	}

	public void AddCloseButton()
	{
		CancelButton = AddButton(ScriptLocalization.tio_Close, null);
	}

	public void AddCancelButton()
	{
		AddCancelButton(null);
	}

	public void AddCancelButton(PopupManager.PopupButtonCallback callback)
	{
		AddCancelButton(callback, null);
	}

	public void AddCancelButton(PopupManager.PopupButtonCallback callback, PopupManager.PopupButtonCallback hoverCallback)
	{
		CancelButton = AddButton(ScriptLocalization.tio_Cancel, callback, hoverCallback);
	}

	public PopupButtonObject AddButton(string text, PopupManager.PopupButtonCallback callback)
	{
		return AddButton(text, callback, null);
	}

	public PopupButtonObject AddButton(string text, PopupManager.PopupButtonCallback callback, PopupManager.PopupButtonCallback hoverCallback)
	{
		PopupButtonObject component = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Popup/PopupButton.prefab"), Vector3.zero, Quaternion.identity).GetComponent<PopupButtonObject>();
		component.Popup = this;
		// A null callback becomes a shutdown of the current popup, so any button without a
		// callback closes it.
		if (callback == null)
		{
			callback = GenericShutdownCallback;
		}
		component.SetHoverCallback(hoverCallback);
		component.SetCallback(callback);
		// worldPositionStays false lets the layout group place the button in content space.
		component.transform.SetParent(Tsr.content, false);
		component.SetText(text);
		mChoices.Insert(0, component);
		return component;
	}

	public void AddCustomButton(GameObject button)
	{
		button.transform.SetParent(Tsr.content, false);
	}

	protected virtual void GenericShutdownCallback()
	{
		PopupManager.Instance.ShutdownCurrentPop();
	}

	public void SetListCellHeight(float height)
	{
		GridLayoutGroup component = Tsr.content.GetComponent<GridLayoutGroup>();
		component.cellSize = new Vector2(component.cellSize.x, height);
	}

	public virtual void Show()
	{
		Show(false);
	}

	public virtual void Show(bool allowEscapeToExit)
	{
		AllowEscapeToCancel = allowEscapeToExit;
		if (CloseXButton != null)
		{
			// The close X shows only when escape is allowed or a cancel button exists, matching
			// when cancel input is honoured.
			CloseXButton.SetActive(AllowEscapeToCancel || CancelButton != null);
		}
		if (IsSimplePop)
		{
			if (CancelButton != null)
			{
				// Simple popups put Cancel first among the list children; the full layout below
				// puts it last.
				CancelButton.transform.SetAsFirstSibling();
			}
			mText.gameObject.SetActive(false);
			mText.gameObject.SetActive(true);
			// Height is the text height plus 140, capped at MaxHeight: a 300 text gives 440 and a
			// 600 text is capped at 650.
			mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, Mathf.Min(MaxHeight, mText.preferredHeight + 140f));
			return;
		}
		if (CancelButton != null)
		{
			CancelButton.transform.SetAsLastSibling();
		}
		// The mesh is updated first so that preferredHeight reflects the text just set.
		mText.ForceMeshUpdate();
		float num = mText.preferredHeight + 120f + ListOffset;
		Canvas.ForceUpdateCanvases();
		GridLayoutGroup component = Tsr.content.GetComponent<GridLayoutGroup>();
		component.spacing = new Vector2(0f, ListSpacingY);
		// List height is the rows of cells plus the gaps between them. For example, 3 buttons of
		// 40 with spacing 5 give 120 + 10 = 130.
		float num2 = component.cellSize.y * Tsr.content.transform.childCount + component.spacing.y * (float)(Tsr.content.transform.childCount - 1);
		// The list's top edge sits 60 + ListOffset below the text's height; a 200 text with no
		// offset gives -260.
		TsrRectTransform.offsetMax = new Vector2(TsrRectTransform.offsetMax.x, -(mText.preferredHeight + 60f + ListOffset));
		// With the example numbers, num is 200 + 120 = 320 and the panel is 450, capped at
		// MaxHeight and rounded.
		mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, Mathf.Min(MaxHeight, Mathf.Round(num + num2)));
		// Runs after the panel width is final, so each cell spans the panel minus 43.
		component.cellSize = new Vector2(mPanelRect.sizeDelta.x - 43f, component.cellSize.y);
	}

	public void SetText(string header, string body)
	{
		mHeader.text = header;
		mText.text = body;
		// With an empty header, the body moves up into the header's place and its bottom offset
		// becomes 10.
		if (header == "")
		{
			mText.transform.position = mHeader.transform.position;
			RectTransform component = mText.GetComponent<RectTransform>();
			component.offsetMin = new Vector2(component.offsetMin.x, 10f);
		}
	}

	public void SetWidth(int width)
	{
		mPanelRect.sizeDelta = new Vector2(width, mPanelRect.sizeDelta.y);
	}

	public void SetTextAlignment(TextAlignmentOptions alignment)
	{
		mText.alignment = alignment;
	}

	public void Shutdown()
	{
		// Each button is shut down and the list cleared before the popup object is destroyed.
		foreach (PopupButtonObject mChoice in mChoices)
		{
			mChoice.Shutdown();
		}
		mChoices.Clear();
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
