using UnityEngine;
using UnityEngine.UI;

public class MapPicker : MonoBehaviour {

	public TMPro.TextMeshProUGUI TextName;
	public TMPro.TextMeshProUGUI Description;
	public TMPro.TextMeshProUGUI Tooltip;
	public bool ShowHouseInfo;
	private bool mPick2;
	/// <summary>
	/// Setting this to true makes every child element toggleable; setting it to false does not
	/// reset them.
	/// </summary>
	public bool Pick2 {
		get {
			return mPick2;
		}
		set {
			if(value) {
				foreach (var child in GetComponentsInChildren<MapPickerElement>()) {
					child.IsToggleable = true;
				}
			}
			mPick2 = value;
		}
	}
	public MapPickerElement FirstPick;

	public void Awake() {
		Description.SetText("");
		Unhighlight();
	}

	public void Unhighlight() {
		TextName.SetText("");
		this.Tooltip.SetText("");
	}

	public void OnElementSelected(MapPickerElement element) {
		// don't want the person to be able to have both a main and a supporting house, so have to make sure they don't pick the same one
		if (element == FirstPick) return;
		transform.parent.GetComponent<IMapElementSelector>().MapElementSelected(element);
		// Single-pick mode closes on the first selection. Two-pick mode closes only when FirstPick
		// is already set.
		if (!Pick2 || FirstPick != null) {
			Destroy(gameObject);
		}
		FirstPick = element;
	}

	public void Highlight(MapPickerElement element) {
		if (ShowHouseInfo) {
			// With ShowHouseInfo set, ElementName must be a city name known to RealmSimManager.
			var house = RealmSimManager.Instance.GetCityDetails(element.ElementName).Ruler;
			TextName.SetText(house.HouseNameDisplay);
		} else {
			TextName.SetText(element.ElementName);
		}
		transform.parent.GetComponent<IMapElementSelector>().MapElementHighlighted(element, TextName, Tooltip);
	}
}
