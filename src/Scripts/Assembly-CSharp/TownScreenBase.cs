/*
 * Base for town screens: on Awake it asks the Loader for a background image from BgTextureLoc plus
 * ".png". When the image arrives, it sets BG, finds the InTownHubScreen two levels up and calls
 * the Init hook.
 */
using UnityEngine;
using UnityEngine.UI;
public class TownScreenBase : InputHandlerBase {

    public Image BG;

    protected InTownHubScreen TownHub;

    public bool IsVisible {
        get {
            return gameObject.activeInHierarchy;
        }
    }

    protected virtual string BgTextureLoc {
        get {
            return GlobalPrefabs.Instance.DATA_FOLDER + "UI/CityBackgrounds/townHubBg0";
        }
    }

    public virtual void ShowHide(bool vis) {
        gameObject.SetActive(vis);
    }

    private void Awake() {
        // Loading is asynchronous, so TownHub is null and Init has not run until _doneLoading is
        // called.
        Loader.Instance.LoadDynamicImage(BgTextureLoc + ".png", new Loader.LoadImageDoneCb(_doneLoading));
    }

    public override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    private void _doneLoading(Sprite sprite, string[] meta, GameObject[] objects) {
        BG.sprite = sprite;
        TownHub = transform.parent.parent.GetComponent<InTownHubScreen>();
        Init();
    }

    protected virtual void Init() {
    }

    private bool HandleInput(string action, HandledInputObject inputValue) {
        bool flag = false;
        return flag;
    }
}
