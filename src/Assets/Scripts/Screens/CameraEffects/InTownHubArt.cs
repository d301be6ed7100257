/*
 * Drifts a set of UI cloud images across the town hub backdrop while the city tilt-shift camera
 * effect is active. OnEnable scatters the clouds over shuffled starting markers and turns
 * tilt-shift on, and OnDisable turns it off. Update moves each cloud down and left every frame
 * and, once it leaves the bounds, respawns it at the next entry of a static position cycle shared
 * by every instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class InTownHubArt : MonoBehaviour
{
    [SerializeField] public Animator CityAnimator;
    [SerializeField] public RectTransform[] Clouds;
    /// <summary>
    /// Shuffled on each enable; needs at least as many entries as Clouds, since entry i seeds cloud
    /// i.
    /// </summary>
    [SerializeField] public RectTransform[] CloudStartingPosition;
    private static Vector2[] CloudPositions =
    {
        new Vector2(800, 150),
        new Vector2(300, 150),
        new Vector2(800, -220),
        new Vector2(500, 150),
        new Vector2(800, 1200),
        new Vector2(800, 0),
        new Vector2(100, 150),
        new Vector2(800, -100),
    };

    /// <summary>
    /// Static, so the respawn cycle carries over between enables and between instances instead of
    /// restarting at 0.
    /// </summary>
    public static int CurNewCloudPosition = 0;

    public void OnEnable()
    {
        Utility.Shuffle(CloudStartingPosition);
        for (int i = 0; i < Clouds.Length; i++)
        {
            Clouds[i].anchoredPosition = CloudStartingPosition[i].anchoredPosition;
        }

        CameraAnimManager.Instance.Effects.TiltShiftOn(CameraEffects.TiltShiftType.City);
    }

    public void OnDisable()
    {
        // The null-conditional lets disable run during teardown, after the manager instance may
        // already be gone.
        CameraAnimManager.Instance?.Effects.TiltShiftOff();
    }

    public void Update()
    {
        for(int i = 0; i < Clouds.Length; i++)
        {
            // Scaled by deltaTime, so the speed is 3.5 units per second left and 3 per second down
            // at any frame rate.
            Clouds[i].anchoredPosition += new Vector2(-3.5f* Time.deltaTime, -3f*Time.deltaTime);            
            if(Clouds[i].anchoredPosition.x < -200 || Clouds[i].anchoredPosition.y < -500)
            {
                Clouds[i].anchoredPosition = CloudPositions[CurNewCloudPosition];
                // Wraps through the eight entries, so index 7 is followed by 0.
                if (++CurNewCloudPosition >= CloudPositions.Length)
                    CurNewCloudPosition = 0;
            }
        }
    }
}
