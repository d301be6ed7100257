/*
 * Runs in edit mode as well as play mode and sets the sibling CanvasScaler to scale with screen
 * size. It uses a 1920×1080 reference unless ForceTo1080p is off on a narrow screen, where
 * 1280×720 is used.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasScaler))]
class UiScalerHelp : MonoBehaviour
{
    private CanvasScaler Scaler;

    public int CurResW;
    public int CurResH;

    [SerializeField] bool ForceTo1080p = true;

    public void Awake()
    {
        Scaler = GetComponent<CanvasScaler>();
        Scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

        if (Screen.width < 1500 && !ForceTo1080p)
        {
            Scaler.referenceResolution = new Vector2(1280, 720);
        } else
        {
            Scaler.referenceResolution = new Vector2(1920, 1080);
        }

        CurResW = Screen.width;
        CurResH = Screen.height;
    }

    public void Update()
    {
        // The reference is recomputed only when the screen size has changed since the last check,
        // and here the narrow cutoff is 1580 pixels wide.
        if (Screen.width != CurResW || Screen.height != CurResH)
        {
            if (Screen.width < 1580 && !ForceTo1080p)
            {
                Scaler.referenceResolution = new Vector2(1280, 720);
            }
            else
            {
                Scaler.referenceResolution = new Vector2(1920, 1080);
            }
            CurResW = Screen.width;
            CurResH = Screen.height;
        }
    }
}
