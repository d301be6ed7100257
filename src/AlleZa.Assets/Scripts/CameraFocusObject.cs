using UnityEngine;

/// <summary>
/// One entry of the CameraAnimManager queue: a point to pan to and how long to hold it, or a screen shake that fades by
/// shakeDecay a frame. startPos/startQuat/isRunning are filled in when the entry starts.
/// </summary>
public class CameraFocusObject
{
    public Vector3 pos;
    public float panSpeed;
    public float focusLength;
    public float shakeIntensity;
    public float shakeDecay;
    public bool endOnShake;

    public Vector3 startPos;
    public Quaternion startQuat;
    public bool isRunning;

    public CameraFocusObject(Vector3 position, float panSpeed, float focusLength, float shakeIntensity = 0f, float shakeDecay = 0f, bool endOnShake = false)
    {
        pos = position;
        this.panSpeed = panSpeed;
        this.focusLength = focusLength;
        this.shakeIntensity = shakeIntensity;
        this.shakeDecay = shakeDecay;
        this.endOnShake = endOnShake;
    }
}
