/*
 * Grid list entry for one camping incense, holding its name and time-cost text fields, the owning
 * camping screen, its position in the list and a radial meter.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CampingIncenseButton : GridListItem, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    [SerializeField]
    private TextMeshProUGUI Text;

    [SerializeField]
    private TextMeshProUGUI IncenseName;

    [SerializeField]
    private TextMeshProUGUI TimeCost;

    public CampingIncense Incense;

    public CampingScreen Screen;

    public int Index;

    [SerializeField]
    public TioRadialMeter RadialMeter;
}
