/// <summary>
/// Town screen whose background path is the same townHubBg0 image as the base.
/// </summary>
public class TownView : TownScreenBase {
	protected override string BgTextureLoc {
		get {
			return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/townHubBg0";
		}
	}
}
