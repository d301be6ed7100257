/*
 * Callbacks for picking a map element and for highlighting one using the given text fields.
 */
using TMPro;

public interface IMapElementSelector
{
    void MapElementSelected(MapPickerElement element);
    void MapElementHighlighted(MapPickerElement element, TextMeshProUGUI highlightText, TextMeshProUGUI toolTipText);
}
