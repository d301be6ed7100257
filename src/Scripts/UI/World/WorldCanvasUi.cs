using UnityEngine;

/// <summary>
/// WorldCanvasUi class
/// 
/// This class starts off by providing the onEnable() function that will
/// register input handlers and save them into the Inputs list. 
/// 
/// Actual input handling is handled by HandleInput() function.
/// Input is specified by action.
/// The inputValue has a boolean parameter for AsBool.
/// </summary>
public class WorldCanvasUi : InputHandlerBase
{
	[SerializeField]
	GameObject GuildManagementPrefab;

	[SerializeField]
	Camera UiCamera;

	[SerializeField]
	CanvasGroup Fader;

	GuildManagementUi GuildManagementUiScreen;

	/// <summary>
	/// HasSoloFocus stays false, so these global inputs can run alongside screens that hold focus.
	/// </summary>
	public override void OnEnable() //With the addition of a canvas for each in the city hub the inputs might clash as there is a global input for character art
	{
		base.OnEnable(); //This handles local input

		HasSoloFocus = false;
		Inputs.Add(TioInputManager.Instance.RegisterInput("Open Company Management", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("OpenMenu", HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput("Cancel", HandleInput, this));
	}

	public void Awake()
	{
		if (Fader != null)
		{
			// Starts fully transparent.
			Fader.alpha = 0;
		}
	}

	public void Update()
	{
		if (UiCamera != null)
		{
			// Keeps the UI camera's zoom equal to the main camera's every frame.
			UiCamera.orthographicSize = Camera.main.orthographicSize;
		}
	}

	public void ShowGuildManagement()
	{
		ShowGuildManagement("");
	}

	/// <summary>
	/// Opens the guild management screen if it is not shown, otherwise closes it.
	/// When opened with "companyUpgrades", the upgrades page is shown.
	/// </summary>
	/// <param name="showScreen"></param>
	public void ShowGuildManagement(string showScreen)
	{
		if (GuildManagementUiScreen == null)
		{
			GuildManagementUiScreen = Instantiate(GuildManagementPrefab, transform).GetComponent<GuildManagementUi>();

			FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);

			if (showScreen == "companyUpgrades")
			{
				GuildManagementUiScreen.OnUpgrades();
			}

		}
		else
		{
			GuildManagementUiScreen.OnClose();
			GuildManagementUiScreen = null;

		}
	}

	public bool HandleInput(string action, HandledInputObject inputValue)
	{
		bool returnValue = false;

		// All of this input is ignored while the sim runs, while the scourge attack camera
		// animates, or during a scripted event.
		if (WorldInfo.Instance.IsSimRunning ||
			WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera ||
			StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
		{
			return false;
		}

		switch (action)
		{
			case "Open Company Management":

				// This key only opens the screen. It never closes it.
				if (GuildManagementUiScreen == null && inputValue.AsBool)
				{
					ShowGuildManagement();
					returnValue = true;
				}
				break;
			case "Cancel":
				if (inputValue.AsBool)
				{
					if (GuildManagementUiScreen != null)
					{
						GuildManagementUiScreen.OnClose();
					}
					// Cancel is reported as handled even when no management screen is open.
					returnValue = true;
				}
				break;
			case "OpenMenu":
				if (inputValue.AsBool)
				{
						SystemsManager.Instance.ShowHideOptions();
						returnValue = true;
				}
				break;
		}
		return returnValue;
	}
}
