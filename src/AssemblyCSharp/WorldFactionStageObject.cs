/*
 * Places a faction on the world map as a travel destination that reacts to hover and click only
 * when its kingdom is visible and its id is exactly "vanguard". A click either warns about a
 * closed border, shows an advisor message when travel is restricted, or starts pathfinding.
 * Pathfinding temporarily reparents every other destination (and, by land, the sea) under
 * "DisabledNodes", rescans the A* graph and asks the player icon for a path. A completion handler
 * subscribed beforehand restores the parents, unsubscribes itself, and then either starts sea
 * travel or shows the travel popup. Lights fade in or out through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using TIO.Quests;
using TMPro;
using TinyTween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.UI;

public class WorldFactionStageObject : TravelDestinationObj
{
	/// <summary>
	/// Supplies the kingdom, id, flag name and display name used by every handler here.
	/// </summary>
	public WorldFactionDetails Data;

	public Text info;

	private WorldMap Map;

	public GameObject Lights;

	/// <summary>
	/// Parents recorded for movedDestinations by index, including this object's own, so both lists
	/// stay aligned when restoring.
	/// </summary>
	private List<Transform> oldParent = new List<Transform>();

	private TravelDestinationObj[] movedDestinations = new TravelDestinationObj[0];

	public Sprite GetFactionFlagImage()
	{
		// Looks up the flag by FlagName in HouseFlag.
		return DynamicDataManager.Instance.HouseFlag[Data.FlagName].Art;
	}

	public void Awake()
	{
		// Cached for the completion handlers, which put "_SEA" back under its PathNodesParent.
		Map = WorldInfo.Instance.WorldMap;
	}

	protected override void UpdateTextAndStuff()
	{
		StartCoroutine(UpdateTextOnDelay());
	}

	private IEnumerator UpdateTextOnDelay()
	{
		// Polls once per frame until loading is done and Data and its Kingdom exist; the base text
		// update then runs only for a visible kingdom.
		while (!DynamicDataManager.Instance.FinishedLoading || Data == null || Data.Kingdom == null)
		{
			yield return null;
		}
		if (Data.Kingdom.IsVisible)
		{
			base.UpdateTextAndStuff();
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (WorldInfo.Instance.WorldMap.WorldMapIsLoaded)
		{
			if (!Data.Kingdom.IsVisible || !(Data.UniqueId == "vanguard"))
			{
				return;
			}
			// Marks "Confirm" as consumed this frame before any travel checks run.
			TioInputManager.Instance.ActionsUsedThisFrame.Add("Confirm");
			if (CanClickToTravelTo && !mMap.IsTraveling && eventData.button == PointerEventData.InputButton.Left)
			{
				if (DestinationAllowedTravelTo())
				{
					// A closed border only blocks travel while the static AtBorder flag is set.
					if (BorderWallTravelDestinationObj.AtBorder && !Data.Kingdom.BordersOpen)
					{
						GenPop genPop = PopupManager.Instance.SpawnSimpleGenPop("Alert", "The border to " + Data.Kingdom.Name + " is closed and you are unable to pass.", true);
						genPop.AddOkButton();
						genPop.Show(true);
					}
					else
					{
						TryToFindPathToDestination();
					}
					return;
				}
				// When travel is restricted, the message names the first city in
				// DestinationsAllowedTravel, looked up by its lowercase id.
				string text = "";
				if (WorldInfo.Instance.WorldMap.DestinationsAllowedTravel.Count == 1)
				{
					text = "Before we head anywhere else, we should tend to our business in " + RealmSimManager.Instance.GetCityDetails(WorldInfo.Instance.WorldMap.DestinationsAllowedTravel[0].ToLowerInvariant()).CityNameDisplay + " first.";
				}
				else
				{
					text = "Before we head anywhere else, we should tend to our business in " + RealmSimManager.Instance.GetCityDetails(WorldInfo.Instance.WorldMap.DestinationsAllowedTravel[0].ToLowerInvariant()).CityNameDisplay + " first.";
				}
				FModSounds.Instance.PlayOneShot(FModEvents.ClickButton);
				QuestAndDialogueLoader.Instance.ShowAdvisorMessage("Important Message", "", text, "That's a good idea.");
			}
		}
	}

	public void TryToFindPathToDestination()
	{
		TryToFindPathToDestination(travelingByLand: true);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (Data != null && Data.Kingdom != null && Data.Kingdom.IsVisible && Data.UniqueId == "vanguard")
		{
			base.OnPointerEnter(eventData);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (Data != null && Data.Kingdom != null && Data.Kingdom.IsVisible && Data.UniqueId == "vanguard")
		{
			base.OnPointerExit(eventData);
		}
	}

	public void TryToFindPathToDestination(bool travelingByLand)
	{
		// Beyond 25 world units from the guild a path is computed; closer, the scripted entry
		// plays at once.
		if (Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation, base.transform.position) > 25f)
		{
			if (travelingByLand)
			{
				// Subscribed before the scan so the handler catches this search's completion; each
				// handler unsubscribes itself.
				EventManager.Instance.OnPathfindingComplete += ShowPop;
			}
			else
			{
				EventManager.Instance.OnPathfindingComplete += TravelBySeaGo;
			}
			Vector3 position = base.transform.position;
			// Every destination except this one is moved out of the way, so the graph scan only
			// sees this one as a destination.
			TravelDestinationObj[] array = Object.FindObjectsOfType<TravelDestinationObj>();
			movedDestinations = array;
			oldParent = new List<Transform>();
			Transform transform = GameObject.Find("DisabledNodes").transform;
			for (int i = 0; i < array.Length; i++)
			{
				oldParent.Add(array[i].transform.parent);
				if (array[i] != this)
				{
					array[i].transform.SetParent(transform, worldPositionStays: true);
				}
			}
			// Land travel also moves the sea nodes aside; sea travel leaves them in the graph.
			if (travelingByLand)
			{
				GameObject.Find("_SEA").transform.SetParent(transform, worldPositionStays: true);
			}
			GameObject.Find("TargetPos").transform.position = position;
			// The graph is rescanned after reparenting and moving TargetPos, so the player's path
			// search runs on the reduced graph.
			GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
			WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
		}
		else
		{
			AttemptToEnter();
		}
	}

	// Vanguard Faction
	public override void AttemptToEnter()
	{
		// Plays the scripted Vanguard entry scene, whatever Data holds.
		ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedEventTriggers.ENTER_VANGUARD);
	}

	public void ShowFactionUI()
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("WorldMapCanvas");
		if (gameObject != null)
		{
			gameObject.GetComponent<WorldMapCanvasUi>().ShowFactionHubScreenUi(Data.UniqueId);
		}
	}

	private void TravelBySeaGo()
	{
		// Restores each moved destination to the parent recorded at the same index, then starts
		// travel to this object.
		TravelDestinationObj[] array = movedDestinations;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] != this)
			{
				array[i].transform.SetParent(oldParent[i], worldPositionStays: true);
			}
		}
		GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent.transform, worldPositionStays: true);
		EventManager.Instance.OnPathfindingComplete -= TravelBySeaGo;
		RealmSimManager.Instance.TravelToDestination(this);
	}

	private void ShowPop()
	{
		TravelDestinationObj[] array = movedDestinations;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] != this)
			{
				array[i].transform.SetParent(oldParent[i], worldPositionStays: true);
			}
		}
		GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent, worldPositionStays: true);
		EventManager.Instance.OnPathfindingComplete -= ShowPop;
		// Finds the first path node marked as water and takes the city closest to it.
		CityDetails cityDetails = null;
		List<GraphNode> currentNodePath = WorldInfo.Instance.PlayerMapIconTransform.GetComponent<AIPath2DWorldMapPlayer>().CurrentNodePath;
		for (int j = 0; j < currentNodePath.Count; j++)
		{
			PointNode pointNode = currentNodePath[j] as PointNode;
			if (!(pointNode.gameObject != null))
			{
				continue;
			}
			TravelPathNode component = pointNode.gameObject.GetComponent<TravelPathNode>();
			if (component != null && component.IsNodeOnWater)
			{
				PointNode pointNode2 = currentNodePath[j] as PointNode;
				cityDetails = RealmSimManager.Instance.GetClosestCity(pointNode2.gameObject.transform.position, new List<CityStatus>());
				break;
			}
		}
		// The popup is suppressed only when the path crosses water (a closest city was found) and
		// its last node's destination is not this object; a dry path always shows it.
		bool flag = true;
		if (currentNodePath.Count > 0 && cityDetails != null)
		{
			PointNode pointNode3 = currentNodePath[currentNodePath.Count - 1] as PointNode;
			if (pointNode3.gameObject != null && pointNode3.gameObject.GetComponent<TravelDestinationObj>() != this)
			{
				flag = false;
			}
		}
		if (flag)
		{
			// Resets player movement speed to 1 before showing the travel popup.
			RealmSimManager.Instance.SetPlayerMovementSpeed(1f);
			GameObject gameObject = GameObject.FindGameObjectWithTag("WorldMapCanvas");
			if (gameObject != null)
			{
				gameObject.GetComponent<WorldMapCanvasUi>().ShowTravelPop(Data.DisplayName, this);
			}
			else
			{
				Debug.LogError("Critical error, can't find UI elements");
			}
		}
	}

	public void SetLightsVisible(bool turnOn)
	{
		StartCoroutine(_updateLights(turnOn));
	}

	private IEnumerator _updateLights(bool vis)
	{
		// Does nothing without Lights or when its active state already matches; otherwise waits
		// one frame before switching.
		if (Lights != null && Lights.gameObject.activeInHierarchy != vis)
		{
			yield return null;
			Lights.gameObject.SetActive(vis);
			SpriteRenderer sprite = Lights.transform.GetChild(0).GetComponent<SpriteRenderer>();
			// Turning on fades from 0 to 1 and turning off from 1 to 0, over 1.5 seconds with sine
			// ease-out.
			float num = ((!vis) ? 1 : 0);
			float end = (vis ? 1 : 0);
			FloatTween tween = new FloatTween();
			Light2D light = Lights.GetComponent<Light2D>();
			tween.Start(num, end, 1.5f, ScaleFuncs.SineEaseOut);
			// The light and the first child's sprite alpha are set to the start value at once,
			// then track the tween each frame until it stops running.
			light.intensity = num;
			if ((bool)sprite)
			{
				sprite.color = new Color(1f, 1f, 1f, num);
			}
			while (tween.State == TinyTween.TweenState.Running)
			{
				tween.Update(Time.deltaTime);
				light.intensity = tween.CurrentValue;
				if ((bool)sprite)
				{
					sprite.color = new Color(1f, 1f, 1f, tween.CurrentValue);
				}
				yield return null;
			}
		}
	}
}
