using UnityEngine;

// Class that handles the lantern blinking effect
class LightFlickerRealLight : MonoBehaviour
{
    public float FlickerStrength = 1f;
    public float Speed = 0.1f;
    [SerializeField]
    private Light Light;
    private float mValue;
    private float mRange;

    // Use this for initialization
    public void Awake()
    {
        // The starting range is the base, and the flicker adds up to FlickerStrength on top of it.
        mRange = Light.range;
    }

    public void Update()
    {
        // With Speed 0.1, a rise from 0 to 1 takes 10 seconds.
        mValue = Mathf.PingPong(Time.time * Speed, 1);
        Light.range = mRange + mValue * FlickerStrength;
    }
}
