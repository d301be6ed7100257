using UnityEngine;

// Class that handles the lantern blinking effect
class LightFlicker : MonoBehaviour
{
    public float FlickerStrength = 1f;
    private SpriteRenderer mImage;
    private float mValue;

    // Use this for initialization
    public void Awake()
    {
        mImage = GetComponent<SpriteRenderer>();
        mValue = 0;
    }

    public void Update()
    {
        // Scale swings between 0.05 and 0.065 times FlickerStrength. A full cycle takes 0.12
        // seconds.
        mValue = Mathf.PingPong(Time.time * 0.25f, 0.015f) + 0.05f;
        transform.localScale =new Vector3(mValue * FlickerStrength, mValue * FlickerStrength,0);
    }
}
