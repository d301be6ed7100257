using UnityEngine.Rendering.Universal;

// The tilt-shift pass of the game's 2D renderer: CameraEffects sets its settings per view (combat, city, scripted
// event) and switches it on and off; GlobalPrefabs finds it among the renderer's features.
public class TiltShiftRenderFeature : ScriptableRendererFeature
{
    [System.Serializable]
    public class TiltShiftSettings
    {
        public float Offset;
        public float Area = 1f;
        public float Spread = 1f;
        public int Samples = 32;
        public float Radius = 1f;
        public float CubicDistortion = 5f;
        public float DistortionScale = 1f;
    }

    public TiltShiftSettings settings = new TiltShiftSettings();

    public override void Create()
    {
    }
}
