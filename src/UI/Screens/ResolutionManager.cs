/*
 * A lazily created singleton that offers a fixed table of six resolutions and five frame-rate
 * caps. It reports the live screen size and applies a resolution chosen by its index in that
 * table.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screen resolutions and frame-rate caps offered by the options screen, and switching the resolution.
/// </summary>
public class ResolutionManager
{
    private static ResolutionManager _instance;
    public static ResolutionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResolutionManager();
            }
            return _instance;
        }
    }

    private static readonly Vector2[] Resolutions = new Vector2[]
    {
        new Vector2(1280, 720), new Vector2(1366, 768), new Vector2(1600, 900), new Vector2(1920, 1080),
        new Vector2(2560, 1440), new Vector2(3840, 2160)
    };

    // -1 is uncapped
    private static readonly int[] FrameRates = new int[] { 30, 60, 120, 144, -1 };

    public Vector2 CurrentRes
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    public List<Vector2> GetSupportedResolutions()
    {
        // Returns a new list each call, so callers can edit it without changing the static table.
        return new List<Vector2>(Resolutions);
    }

    public int[] GetFrameRates()
    {
        return FrameRates;
    }

    public void SetResolution(int index, bool fullScreen)
    {
        // An out-of-range index is clamped to the table: -1 selects 1280x720 and 9 selects
        // 3840x2160.
        Vector2 res = Resolutions[Mathf.Clamp(index, 0, Resolutions.Length - 1)];
        Screen.SetResolution((int)res.x, (int)res.y, fullScreen);
    }
}
