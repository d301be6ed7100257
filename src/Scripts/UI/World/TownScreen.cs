/*
 * Holds a town screen and the selected city id. Awake finds the world map canvas and the resources
 * text, then starts hidden, and ShowHide toggles the screen together with the Canvas/BlockInput
 * image and re-centres it.
 */
using UnityEngine;

public class TownScreen : MonoBehaviour
{
	WorldMapCanvasUi mMap;

	string CityId;

	TMPro.TextMeshProUGUI mResourcesTxt;

	void Awake()
	{
		mMap = GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>();
		mResourcesTxt = GameObject.Find("ResourcesTxt").GetComponent<TMPro.TextMeshProUGUI>();
		ShowHide(false);
	}

	public void ShowHide(bool show)
	{
		GameObject.Find("Canvas/BlockInput").GetComponent<UnityEngine.UI.Image>().enabled = show;
		gameObject.SetActive(show);

		transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
	}

	public void SetCityId(string city)
    {
		CityId = city;
	}

	public void OnTravelToClicked()
	{
	}
}
