using UnityEngine;

/// <summary>
/// A background layer of the dungeon scene that follows the camera by a fraction of its movement (Factor), so that it
/// seems farther away. UpdateParallax stops every layer while the dungeon visuals are being swapped.
/// </summary>
public class ParallaxObject : MonoBehaviour
{
    public static bool UpdateParallax = true;

    public float Factor = 0.5f;

    private Vector3 mLastCameraPos;
    private bool mHasLastCameraPos;

    private void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;

        Vector3 camPos = cam.transform.position;
        if (UpdateParallax && mHasLastCameraPos)
        {
            Vector3 delta = camPos - mLastCameraPos;
            transform.position += new Vector3(delta.x * Factor, delta.y * Factor, 0f);
        }
        mLastCameraPos = camPos;
        mHasLastCameraPos = true;
    }
}
