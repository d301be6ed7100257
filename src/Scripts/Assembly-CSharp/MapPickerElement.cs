/*
 * Hoverable, clickable map region: on enter it turns fully visible and asks its MapPicker to
 * highlight it, on exit it fades and clears the highlight, and clicks are passed on to the picker.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MapPickerElement : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	private CanvasGroup Visual;
	public MapPicker MapPicker;
	public string ElementName;
	/// <summary>
	/// Is this map element uncomittable, or can it be toggled between deselected and selected
	/// </summary>
	public bool IsToggleable;
	public bool IsSelected;

	public void Awake() {
		Visual = GetComponent<CanvasGroup>();
		Visual.alpha = 0.01f;
		// The picker must sit two levels above this element.
		MapPicker = transform.parent.parent.GetComponent<MapPicker>();
	}

	public void OnPointerExit(PointerEventData eventData) {
		// On exit the element stays visible only when it is toggleable and selected; otherwise it
		// drops back to alpha 0.01.
		if (!IsToggleable || (IsToggleable && !IsSelected)) {
			Visual.alpha = 0.01f;
		}
		MapPicker.Unhighlight();
	}

	public void OnPointerClick(PointerEventData eventData) {
		IsSelected = !IsSelected;
		MapPicker.OnElementSelected(this);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		Visual.alpha = 1;
		MapPicker.Highlight(this);
	}
}
