/*
 * Moves the main camera each frame by choosing one source: queued focus and shake animations, a
 * followed unit, the combat focus, scripted events or the player's panning. The "Move Camera"
 * input action and middle-mouse drag add their pan to CameraMoveThisFrame through MoveCamera, and
 * LateUpdate uses that pan in the branch that applies and then clears it. In the dungeon world
 * state the logical position lives in cameraPos, which ForceCameraBackOnTile keeps within the
 * current tile. Outside the dungeon the pan goes to the world map's own camera position. The UI
 * methods fade combat canvas groups with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class CameraAnimManager : InputHandlerBase
{
    /// <summary>
    /// While false, a change of combat focus only unlocks free movement; when true, the camera
    /// eases horizontally toward the focused transform.
    /// </summary>
    public static bool FOLLOW_ENABLE = false;
    
	private static CameraAnimManager _instance;
	public static bool MovedCameraThisFrame = false;

	[SerializeField]
	public CameraEffects Effects;

	/// <summary>
	/// Cached Camera.main, shared by every instance and filled lazily by GetCamera.
	/// </summary>
	private static Camera MainCamera;

	/// <summary>
	/// Fallback focus that LateUpdate uses only when the animation queue is empty; it is never
	/// dequeued, so it stays until AddQueueEmptyFocus replaces or clears it.
	/// </summary>
	private CameraFocusObject mEmptyQueueFocus = null;

	public int CameraZoomLevel = 0;

	private Vector3 mOriginPosition;
	private Quaternion mOriginRotation;
	public float mShakeDecay;
	public float mShakeIntensity;
	/// <summary>
	/// Camera target transform: taken from the party leader in ForceCameraToPlayersLocation,
	/// replaced by the combat focus in combat, and cleared by ClearPlayer and at combat end.
	/// </summary>
	private Transform player;



	/// <summary>
	/// Set by middle-mouse drag or by any nonzero "Move Camera" input during combat; in combat it
	/// gates the free-camera branch of LateUpdate.
	/// </summary>
	public bool CameraControlsEnabled { get; set; } = false;
	private bool mAllowCameraFreeMovement = false;
	/// <summary>
	/// Unrounded logical position; LateUpdate writes a rounded copy to the transform.
	/// </summary>
	private Vector3 cameraPos;

	/// <summary>
	/// When true, Update leaves orthographicSize alone and combat free-camera movement is blocked.
	/// </summary>
	public bool EffectsZoomOverride;

	public static CameraAnimManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(CameraAnimManager)) as CameraAnimManager;
			}

			return _instance;
		}
	}

	public void ClearPlayer()
	{
		player = null;
	}
	/// <summary>
	/// Pan gathered during the frame; LateUpdate consumes it and resets it to zero.
	/// </summary>
	public Vector2 CameraMoveThisFrame = Vector2.zero;
	/// <summary>
	/// Animation queue; only the entry at index 0 is processed, and it is removed once it finishes.
	/// </summary>
	List<CameraFocusObject> mCameraAnimations = new List<CameraFocusObject>();
	private Vector3 mCamVelocity = Vector3.zero;
	private float[] mZoomLevels = new float[] { 1.001f, .50005f };

	public bool ForceOrthoSize = true;

	private Vector2 middleMouseDragPosition = Vector3.zero;
	/// <summary>
	/// Offset added to cameraPos only when the transform is written, so it never changes the
	/// logical position.
	/// </summary>
	private Vector3 CameraSway = Vector3.zero;

	public CameraAnimManager()
	{
		IsCombatCameraAnimating = false;
	}

	public static Camera GetCamera()
	{
		if (MainCamera == null)
		{
			MainCamera = Camera.main;
		}

		return MainCamera;
	}

	public Vector3 CameraPosition
	{
		get { return cameraPos; }
		set { cameraPos = value; }
	}

	/// <summary>
	/// Sets the logical and actual positions together so the next LateUpdate starts from pos
	/// without easing; the rounding replaces z.
	/// </summary>
	public void ForceCameraPositionImmediately(Vector3 pos)
    {
		CameraPosition = pos;
		GetCamera().transform.position = RoundToNearestPixel(pos);
	}
		
	public bool GetIsAnimating()
	{
		return mCameraAnimations.Count > 0;
	}

	
	public override void OnEnable ()
	{
		base.OnEnable();

		EventManager.Instance.OnCombatEnd += OnCombatEnd;
		
		// The list is rebuilt on every enable; in the scene named "Start" nothing is registered,
		// so the input action cannot pan there.
		Inputs = new List<TioInputRegister>();
		
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Start")
		{
			// register input handlers
			Inputs.Add(TioInputManager.Instance.RegisterInput("Move Camera", HandleInput, this));
		}
	}

	protected override void OnDisable()
	{
		EventManager.Instance.OnCombatEnd -= OnCombatEnd;
		base.OnDisable();
	}

	bool HandleInput(string action, HandledInputObject inputValue)
	{
		if (action == "Move Camera")
		{
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
			{
				// Only in the dungeon. Example: option value 2, input (1,0), deltaTime 0.02 gives
				// mov = 1.4×2×0.02 = 0.056 on x; MoveCamera multiplies by the option again and
				// adds 0.112.
				float speed = 1.4f * GlobalPrefabs.Instance.SystemOptions.GetCameraSpeedBattleUsable();
				Vector2 input = inputValue.AsVector2;
				Vector2 mov = speed * new Vector3(input.x, input.y, 0) * Time.deltaTime;


				MoveCamera(mov);
			}
		}		
		return false;
	}

	public void ForceCameraToPlayersLocation()
	{
        // Resetting to 0 makes the next ForceCameraBackOnTile snap maxY to the tile height instead
        // of easing toward it.
        maxY = 0;
        if (player == null && PartyManager.Instance.GetLeader() != null && PartyManager.Instance.GetLeader().StageObject != null)
        {
            player = PartyManager.Instance.GetLeader().StageObject.GetStageObjectCharacterTransform();
        }
		if (player != null)
		{
			cameraPos = player.position + new Vector3(0, 50, 0);
			GetCamera().transform.position = RoundToNearestPixel(cameraPos);
		}
	}

	public bool IsCombatCameraAnimating { get; private set; }

	public void ToggleZoomLevel()
	{
		CameraZoomLevel++;
		if (CameraZoomLevel >= mZoomLevels.Length)
		{
			CameraZoomLevel = 0;
		}
	}

	/// <summary>
	/// Calling with no argument clears the fallback focus.
	/// </summary>
	public void AddQueueEmptyFocus(CameraFocusObject obj = null)
	{
		mEmptyQueueFocus = obj;
	}

	public void Update()
	{
		// Each frame the size is the full-screen size times Effects.CameraZoom, unless the
		// override is set or ForceOrthoSize is off.
		if (!EffectsZoomOverride && ForceOrthoSize)
		{
			GetCamera().orthographicSize = Loader.Instance.GetFullScreenOrthoSize() * Effects.CameraZoom;
		}

		// Dragging works in the dungeon, or on the world map while the simulation is stopped, no
		// screen has focus and no scourge-attack camera animation is playing.
		if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON ||
			(!WorldInfo.Instance.IsSimRunning && TioInputManager.Instance.NumScreensWithFocus == 0 && !WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera))
		{
			if (Mouse.current.middleButton.wasPressedThisFrame)
            {
				middleMouseDragPosition = Mouse.current.position.ReadValue();
			}

			if (Mouse.current.middleButton.isPressed)
			{
				CameraControlsEnabled = true;

				Vector2 newPosition = Mouse.current.position.ReadValue();
				// The mouse delta is negated: moving the mouse right by 20 pixels pans by (-20, 0)
				// before MoveCamera applies the speed option.
				Vector2 translation = (newPosition - middleMouseDragPosition) * -1f;
				middleMouseDragPosition = newPosition;

				MoveCamera(translation);

				TioInputManager.Instance.SetCursor(CursorType.CAMERA);
				// Returning here skips the cleanup below while a drag is in progress.
				return;
			}
			if (Mouse.current.middleButton.wasReleasedThisFrame)
			{
				TioInputManager.Instance.SetCursor(CursorType.HAND);
				return;
			}
		}
		//Cleanup
		if(Mouse.current.middleButton.wasReleasedThisFrame)
		{
			// A release outside the drag conditions still restores the hand cursor.
			TioInputManager.Instance.SetCursor(CursorType.HAND);
		}
	}

	public void ForceCameraOrthosizeBackToDefault()
	{
		GetCamera().orthographicSize = Loader.Instance.GetFullScreenOrthoSize() * Effects.CameraZoom;
	}

	/// <summary>
	/// Rounds to the nearest 1/512 unit: 1.3 → 665.6 → 666 → 1.30078125.
	/// </summary>
	private float RoundToNearestPixel(float unityUnits)
	{
		float valueInPixels = unityUnits * 512f;
		valueInPixels = Mathf.Round(valueInPixels);
		float roundedUnityUnits = valueInPixels * 0.001953125f;

		return roundedUnityUnits;
	}

	/// <summary>
	/// Rounds x and y to whole units and always sets z to -800, whatever was passed: (10.6, -3.4,
	/// 5) becomes (11, -3, -800).
	/// </summary>
	public Vector3 RoundToNearestPixel(Vector3 pos)
	{
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = -800;
		return pos;
	}
	
	public void OnGUI()
	{
		//Fix for 'art burst'
		if (Application.isEditor && !Application.isPlaying)
		{
			// In the editor outside play mode the Effects.CameraZoom factor is not applied, and
			// LateUpdate returns early.
			GetCamera().orthographicSize = Loader.Instance.GetFullScreenOrthoSize();
		}
	}

	void OnCombatEnd(EndOfCombatReason reason)
	{
		// Clearing player makes the next combat's focus transform count as a change, which resets
		// free movement.
		player = null;
	}

	public void MoveCamera(Vector2 mov)
	{
		// Scaled by the camera speed option; several calls in one frame add up.
		CameraMoveThisFrame += (mov * GlobalPrefabs.Instance.SystemOptions.GetCameraSpeedBattleUsable());
	}

	private BaseUnitStageObject ObjectToFollow; 
	public void FollowObject(BaseUnitStageObject t)
	{
		ObjectToFollow = t;
	}

	/// <summary>
	/// Eased tile height; 0 means not yet set.
	/// </summary>
	private float maxY;

	void LateUpdate()
	{
		if (Application.isEditor && !Application.isPlaying)
			return;

		if (GetCamera())
		{
			if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
			{
				// Priority order: empty-queue fallback, then queue head, then followed object,
				// combat, deployment, scripted event, city, and tile view.
				CameraFocusObject curFocus = null;

				if (mCameraAnimations.Count == 0 && mEmptyQueueFocus != null)
				{
					curFocus = mEmptyQueueFocus;
				}
				else if (GetIsAnimating())
				{
					curFocus = mCameraAnimations[0];
				}

				if (curFocus != null)
				{
					// While zoom effects run, the focus is frozen, so neither its timer nor its
					// shake advances.
					if (!Effects.IsZooming && !Effects.IsZoomedIn)
					{
						// The first frame records the start position and rotation; the rotation is
						// restored when the entry is removed.
						if (!curFocus.isRunning)
						{
							curFocus.startPos = cameraPos;
							curFocus.startQuat = GetCamera().transform.rotation;
							curFocus.isRunning = true;
						}

						// The offset is from the world point at the viewport centre, at the focus
						// depth, to the focus point; adding it to cameraPos gives the position
						// that centres the focus.
						var vp = GetCamera().WorldToViewportPoint(curFocus.pos);
						var offsetPos = curFocus.pos - GetCamera().ViewportToWorldPoint(new Vector3(.5f, .5f, vp.z));
						var location = cameraPos + offsetPos;

						if (Vector3.Distance(location, cameraPos) > 3000)
						{
							// if we are super far away, just move instantly
							cameraPos = location;
						}
						else
						{
							// Beyond 10 units the Lerp closes deltaTime×6 of the gap per frame (a
							// gap of 100 at dt 0.02 moves 12). Within 10 units the camera moves at
							// a constant 80 units/s and snaps below 1. Vector2.Distance ignores z.
							if (Vector2.Distance(cameraPos, location) > 10)
							{
								cameraPos = Vector3.Lerp(cameraPos, location, Time.deltaTime * 6);
							}
							else
							{
								cameraPos = Vector3.MoveTowards(cameraPos, location, Time.deltaTime * 80);
							}
							if (Vector2.Distance(cameraPos, location) < 1)
							{
								cameraPos = location;
							}
						}

						//shake the camera pos
						if (curFocus.shakeIntensity > 0f)
						{
							// A shake replaces the pan: the position jitters in x and y around
							// startPos by up to shakeIntensity.
							Vector3 camShakePos = Random.insideUnitSphere;
							camShakePos.z = 0f;
							cameraPos = curFocus.startPos + (camShakePos * curFocus.shakeIntensity);
						}

						curFocus.focusLength -= Time.deltaTime;
						// Decay is per frame, not per second: intensity 5 with decay 0.5 ends
						// after 10 frames.
						curFocus.shakeIntensity -= curFocus.shakeDecay;

						// Focus entries end by time and shake entries by intensity. The Count
						// check stops the empty-queue fallback from triggering a removal.
						if (mCameraAnimations.Count > 0 && ((!curFocus.endOnShake && curFocus.focusLength <= 0) || (curFocus.endOnShake && curFocus.shakeIntensity <= 0)))
						{
							GetCamera().transform.rotation = curFocus.startQuat;
							mCameraAnimations.RemoveAt(0);
						}
					}
				}
				else if (ObjectToFollow != null)
				{
					//move to the object
					Vector3 goal = ObjectToFollow.GetCameraFocusPosition();
					// Keeping z means only x and y move, at 400 units/s.
					goal.z = cameraPos.z;
					cameraPos = Vector3.MoveTowards(cameraPos, goal, Time.deltaTime * 400);

					if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
					{
						DungeonTile curTile = TioDungeons.Instance.CurrentTile;
						if (curTile != null)
							cameraPos = ForceCameraBackOnTile(curTile, cameraPos);
					}
				}
				else if (CombatEngineTIO.Instance != null && CombatEngineTIO.Instance.IsCombatActive)
				{
					DungeonTile curTile = TioDungeons.Instance.CurrentTile;
					Transform combatTransform = CombatEngineTIO.Instance.GetCombatFocusTransform();
					
					// A new combat focus locks free movement and marks the combat camera as
					// animating.
					if (combatTransform != player)
                    {
						mAllowCameraFreeMovement = false;
						player = combatTransform;
						IsCombatCameraAnimating = true;
					}

					// Rumble/lifting stuff.
					if (!mAllowCameraFreeMovement && player != null)
					{
						Vector3 goal = new Vector3(player.position.x, player.position.y + 15, cameraPos.z);

						// Without FOLLOW_ENABLE the goal is unused and control is released at
						// once; with it, only x moves toward the goal at 650 units/s.
						if(!FOLLOW_ENABLE)
						{
							mAllowCameraFreeMovement = true;
							IsCombatCameraAnimating = false;
						} 
						else
                        {
							cameraPos = Vector3.MoveTowards(cameraPos, new Vector3(goal.x, cameraPos.y, cameraPos.z), Time.deltaTime * 650f);
						}
					}
					else
                    {
						mAllowCameraFreeMovement = true;
                    }

					// Freecam.
					if (mAllowCameraFreeMovement && CameraControlsEnabled && !EffectsZoomOverride)
					{
						cameraPos += new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
						cameraPos = ForceCameraBackOnTile(curTile, cameraPos);
					}
					else
					{
						// use input handler so it can be remapped
						HandledInputObject input = TioInputManager.Instance.HandleInput("Move Camera");
						
						try
                        {
							if (input.AsVector2.magnitude > 0)
                            {
								Instance.CameraControlsEnabled = true;
							}
						}
						catch (System.Exception)
                        {

						}
					}
				}
				else if (StateManager.Instance.CurrentGameState == GameState.Deployment)
				{
					DungeonTile curTile = TioDungeons.Instance?.CurrentTile;
					if (curTile != null)
					{
						cameraPos += new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
						cameraPos = ForceCameraBackOnTile(curTile, cameraPos);
					}
		
				}
				else if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent && NpcEventManager.Instance.CurrentEvent != null && !TioDungeons.Instance.MapManager.IsCamAnimating)
				{
                    if(!QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
                    {
                        // Scripted events set the position directly each frame from the event,
                        // clamped to the tile.
                        cameraPos = NpcEventManager.Instance.CurrentEvent.CameraPosition;

                        // handle camera
                        DungeonTile curTile = TioDungeons.Instance.CurrentTile;
                        if (curTile != null)
                            cameraPos = ForceCameraBackOnTile(curTile, cameraPos);
                    }
				}
				else if (CityViewerController.Instance.IsInCity && TioDungeons.Instance != null)
				{
					// handle camera
					DungeonTile curTile = TioDungeons.Instance.CurrentTile;
					if (curTile != null)
					{
						cameraPos += new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
						cameraPos = ForceCameraBackOnTile(curTile, cameraPos);
					}
				}
				else if(StateManager.Instance.CurrentGameState == GameState.DungeonTileView)
                {
					// Tile view pans without any clamping.
					cameraPos += new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
				}
			}
			else if (!WorldInfo.Instance.IsSimRunning && !WorldInfo.Instance.WorldMap._animatingScourgeAttackCamera)
			{
				// Outside the dungeon the pan goes to the world map's camera position, not to
				// cameraPos.
				WorldInfo.Instance.WorldMap.mCameraPos += new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
			}
		}

		// Sway is added before rounding; this write happens on every frame outside edit mode.
		GetCamera().transform.position = RoundToNearestPixel(cameraPos + CameraSway);

		// clear input
		CameraMoveThisFrame = Vector2.zero;
	}

	/// <summary>
	/// Clamps pos into the current tile's visible bounds and returns it unchanged while zoom
	/// effects are active.
	/// </summary>
	private Vector3 ForceCameraBackOnTile(DungeonTile curTile, Vector3 pos)
	{

		//break out if we are moving the camera for zooming effects
		if (Effects.IsZoomedIn || Effects.IsZooming)
		{
			return pos;
		}

		//STICK TO THE TILE
		Vector3 retVal = pos;


		// Get the max/min x to keep the camera within
		float max = (curTile.transform.position.x + curTile.TileWidth);
		float min = curTile.transform.position.x;

		float screenWidth = Utility.ScreenWidth;
        // If the screen is wider than the tile, x is centred (tile at 0 with width 800 gives 400).
        // Otherwise x is clamped to [min+sw/2, max−sw/2]: tile 0..2000 with screen 1000 gives
        // [500,1500], so 1800 becomes 1500.
        if (screenWidth > curTile.transform.localPosition.x + curTile.TileWidth)
        {
			retVal.x = curTile.transform.position.x + curTile.TileWidth * 0.5f;
		}
		else
		{
			// clamp the x to the max/min for the tile
			retVal.x = Mathf.Min(max - (screenWidth / 2), Mathf.Max(min + (screenWidth / 2), retVal.x));
		}

		// Get the max/min y to keep the camera at
		float maxY_Above = curTile.transform.position.y;
		// maxY snaps to the tile height when unset, then follows it at 100 units/s.
		if (maxY == 0)
		{
			maxY = curTile.TileHeight;
		}
		else
		{
			maxY = Mathf.MoveTowards(maxY, curTile.TileHeight, Time.deltaTime * 100f);
		}

		float min_2 = maxY_Above + Utility.ScreenHeight/2 - Utility.ScreenHeight + 100;

		float max_2 = min_2 - curTile.TileHeight + Utility.ScreenHeight - 150;
		// With tile top T=0, screen height 600 and tile height 1000, the upper bound min_2 is −200
		// and the lower bound max_2 is −750, so y=0 becomes −200. If the tile is shorter than the
		// screen, the result is always min_2.
		retVal.y = Mathf.Min(min_2, Mathf.Max(max_2, retVal.y));
		// return the new position for the camera
		return retVal;
	}

	public bool IsCameraFocusingOnSpot()
	{
		return mCameraAnimations.Count > 0;
	}

	public void AddCameraFocus(Vector3 position, float panSpeed, float focusLength)
	{
		// The target is clamped to the current tile before queueing, unless zoom effects are
		// active.
		position = ForceCameraBackOnTile(TioDungeons.Instance.CurrentTile, position);
		mCameraAnimations.Add(new CameraFocusObject(position, panSpeed, focusLength));
	}

	public void AddCameraShake(Vector3 position, float intensity, float decay)
	{
		// Runs only when the screen-shake option is on; existing shake entries are dropped, and a
		// shake entry ending on intensity is queued.
		if (GlobalPrefabs.Instance.SystemOptions.ScreenShake)
		{
			//get rid of any shake since it's a flat shake
			for (int i = 0; i < mCameraAnimations.Count; i++)
			{
				if (mCameraAnimations[i].shakeIntensity > 0)
				{
					mCameraAnimations.RemoveAt(i);
				}
			}

			mCameraAnimations.Add(new CameraFocusObject(position, 0f, 0f,
				intensity, decay, true));
		}
	}

	//For combat
	public void HideUi()
	{
		// The combat UI disappears at once and targeting icons are cleared; the other canvas
		// groups then fade to 0.
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			CombatEngineTIO.Instance.CombatUi.GetComponent<CanvasGroup>().alpha = 0;
			// hide icons
			CombatEngineTIO.Instance.ShowTargettingUi(null);
		}

		StartCoroutine(_doShowHideUi(0));
	}

	/// <summary>
	/// Works only in the dungeon state. It tweens every non-null canvas group in 0.1 s; showing
	/// waits 1.5 s first.
	/// </summary>
	IEnumerator _doShowHideUi(float alpha)
	{
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
		{
			CanvasGroup[] groups = CombatEngineTIO.Instance.CanvasGroupsToShowHideWhenUiHidden;

			TinyTween.FloatTween t = new TinyTween.FloatTween();
			if(alpha == 1)
			{
				yield return new WaitForSeconds(1.5f);
			}
			// A target of 0 fades from 1; any other target fades up from 0.
			t.Start(alpha == 0 ? 1 : 0, alpha, .1f);
			while (t.State == TinyTween.TweenState.Running)
			{
				t.Update(Time.deltaTime);
				foreach(var c in groups)
                {
					if (c != null)
					{
						c.alpha = t.CurrentValue;
					}
				}
				yield return null;
			}
		}
	}

	/// <summary>
	/// Works only in dungeon combat. The combat UI is restored at once and the other groups fade in
	/// after the delay.
	/// </summary>
	public void ShowUi()
	{
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && CombatEngineTIO.Instance.IsCombatActive)
		{
			// Change it back to 1, then let the script turn off targetting
			CombatEngineTIO.Instance.CombatUi.GetComponent<CanvasGroup>().alpha = 1; 
			StartCoroutine(_doShowHideUi(1));
		}
	}
}
