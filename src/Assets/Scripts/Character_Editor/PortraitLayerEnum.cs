/// <summary>
/// Portrait layers from Backgrounds (0) up; Count equals 11, one past ApparelTop.
/// </summary>
public enum PortraitLayerEnum
{
    Backgrounds,
    Face,
    Aging,
    Eyes,
    Eyebrows,
    Scars,
    Tattoos,
    Hair,
    Apparel,
    FacialHair,
    ApparelTop,
    Count
}
