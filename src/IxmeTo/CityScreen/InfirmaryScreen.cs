/*
 * An infirmary town screen that only supplies its background texture path under the data folder.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class InfirmaryView : TownScreenBase
{
    protected override string BgTextureLoc 
    {
        get
        {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/infirmaryBg0";
        }
    }
}
