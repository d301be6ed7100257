/*
 * Port-style town screen that only supplies a tavern background path.
 */
using UnityEngine;
using UnityEngine.UI;

public class TavernView : TownScreenBase
{
    protected override string BgTextureLoc { get { return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/tavernBg0"; } }
}
