/*
 * Drives camera presentation effects on the main camera: orthographic zoom-in and zoom-out with a
 * pan toward a focus point, a depth-of-field blur on the global Volume profile, chromatic
 * aberration ramps, and tilt-shift presets on a renderer feature. Public calls start tweens.
 * Coroutines then advance those tweens each frame by Time.deltaTime and write the current value
 * into the camera or the Volume override until the tween stops. Zoom state is shared through
 * IsZoomedIn, IsZooming and _cachedZoomOutValue, where 0 means no zoom is held. Because of that, a
 * zoom-out only runs after a zoom-in unless it is forced. Starting a blur or aberration ramp first
 * stops any ramp already running on the same tween.
 */
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.Universal;
using static GlobalPrefabs;
using UnityEngine.Rendering;
using UnityEngine.UIElements;
using MoreMountains.Feedbacks;

public class CameraEffects : MonoBehaviour
{
    private Vignette            Vignette;
    private DepthOfField        Tiltshift;
    /// <summary>
    /// The DepthOfField override that _doBlurring fetches from the profile. It stays null until the
    /// first blur runs, so RemoveMotionBlur does nothing before then.
    /// </summary>
    private DepthOfField        Blur;
    private ChromaticAberration ChromaticAberration;
    [SerializeField] private Volume GlobalCameraEffects;
    private TiltShiftRenderFeature TioTiltShift;

    private Vector3     OldCamPos = Vector3.zero;
    private Vector3     FocusOnPos = Vector3.zero;

    private FloatTween zoomTween = new();
    /// <summary>
    /// BlurTween and ChromaticTween are shared by every blur or aberration call. Their coroutines
    /// stop a running one before starting it again.
    /// </summary>
    private FloatTween BlurTween = new();
    private FloatTween ChromaticTween = new();
    private FloatTween tiltShiftTween = new();
    
    /// <summary>
    /// _zoomedInValue is the target orthographic size. _cachedZoomOutValue is the size to return
    /// to, and 0 there means no zoom is held.
    /// </summary>
    private float _zoomedInValue;
    private float _cachedZoomOutValue;
    public bool IsZoomedIn = false;
    public bool IsZooming = false;
    [SerializeField]
    public float CameraZoom = 1.0f;

    public void ZoomIn()
    {
        // Default zoom: 0.2 s, focused on where the camera already is, with the UI hidden, to half
        // the current size.
        ZoomIn(0.2f, ScaleFuncs.SineEaseOut, Camera.main.transform.position, true);
    }

    public void OnEnable()
    {
        // Each time the component is enabled, it starts with the tilt-shift renderer feature
        // switched off.
        TiltShiftOff();
    }

    public void UpdateBloom()
    {
        Bloom bloom                    = null;

        GlobalCameraEffects.profile.TryGet(out bloom);
        bloom.active = false;
    }

    public void ZoomIn(float duration, ScaleFunc sf, Vector3 focusOnPos, bool hideUi)
    {   
        ZoomIn(duration, sf, focusOnPos, hideUi, 0.5f);
    }
    public void ZoomIn(float duration, ScaleFunc sf, Vector3 focusOnPos, bool hideUi, float zoomLevel)
    {
        // Ignored while a zoom is held, so repeated calls don't restack. _cachedZoomOutValue goes
        // back to 0 only when a zoom-out coroutine finishes.
        if ((_cachedZoomOutValue == 0.0f) && (IsZoomedIn == false))
        {
            IsZoomedIn = true;
                
            SystemsManager.Instance.SetTimeScale(1.0f);
            FocusOnPos      = focusOnPos;
            // A later ZoomOut pans toward OldCamPos, which holds this same focus point.
            OldCamPos       = FocusOnPos;

            _cachedZoomOutValue = Camera.main.orthographicSize;
            // Example: orthographic size 10 with zoomLevel 0.5 gives a target of 5. Smaller levels
            // zoom in further.
            _zoomedInValue = _cachedZoomOutValue * zoomLevel;


            zoomTween.Start(_cachedZoomOutValue, _zoomedInValue, duration, sf);
            StartCoroutine(_doZoom(true));

            if (hideUi)
            {
                CameraAnimManager.Instance.HideUi();
            }
        }    
    }

    public void ZoomOut()
    {   
        ZoomOut(0.5f);
    }
    public void ZoomOut(float duration)
    {
        // Runs only after a ZoomIn has cached a size. It tweens from the camera's present size
        // back to that cached size and shows the UI again.
        if ((_cachedZoomOutValue != 0.0f) && IsZoomedIn == true)
        {
            FocusOnPos = OldCamPos;
            zoomTween.Start(CameraAnimManager.GetCamera().orthographicSize, _cachedZoomOutValue, duration, ScaleFuncs.SineEaseOut);
            StartCoroutine(_doZoom(false));
            CameraAnimManager.Instance.ShowUi();
        }
    }
    
    public void ZoomOut(float duration, float jumpToZoomLevel, float delay, ScaleFunc func, bool overrideDoAnyway = false)
    {   
        if (IsZoomedIn | overrideDoAnyway)
        {
            // The camera is reset to its default size first, so the cached value below becomes
            // that default.
            CameraAnimManager.Instance.ForceCameraOrthosizeBackToDefault();

            // The focus is the current camera position, so this variant zooms without panning.
            FocusOnPos = Camera.main.transform.position;
            CameraAnimManager.Instance.EffectsZoomOverride = true;
            
            _cachedZoomOutValue = Camera.main.orthographicSize;
            _zoomedInValue = _cachedZoomOutValue * jumpToZoomLevel;

            // Snaps to the zoomed size at once, then tweens back out. Example: default 10 and
            // jumpToZoomLevel 0.5 snap to 5, then ease back to 10 after delay seconds.
            Camera.main.orthographicSize = _zoomedInValue;

            zoomTween.Start(Camera.main.orthographicSize, _cachedZoomOutValue, duration, func);
            StartCoroutine(_doZoom(false, delay));
        }
    }
    
    /// <summary>
    /// Shared body of every zoom. It advances zoomTween each frame, pans and resizes the camera,
    /// and on finish snaps to the end values. For zoom-outs it also clears the zoomed-in state.
    /// </summary>
    IEnumerator _doZoom(bool zoomingIn, float delay = 0.0f)
    {
        IsZooming = true;
        if (zoomingIn)
        {
            // EffectsZoomOverride stays set for the whole time the camera is zoomed in and is
            // cleared only at the end of a zoom-out.
            CameraAnimManager.Instance.EffectsZoomOverride = true;
        }
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        AddMotionBlur();
        // A zero-duration tween skips the loop and jumps straight to the end values below.
        if (zoomTween.Duration > 0.0f)
        {
            while (zoomTween.State == TweenState.Running)
            {
                zoomTween.Update(Time.deltaTime);
                // Each frame the camera moves by CurrentTime/Duration of the remaining gap to
                // FocusOnPos, so it closes in faster than a linear pan. For example, at the
                // halfway time, half of whatever gap is left is covered in that frame.
                CameraAnimManager.Instance.ForceCameraPositionImmediately(Camera.main.transform.position + (FocusOnPos - Camera.main.transform.position) * (zoomTween.CurrentTime / zoomTween.Duration));
                Camera.main.orthographicSize = zoomTween.CurrentValue;
                yield return null;
            }
        }

        // This sum equals FocusOnPos, so the camera lands exactly on the focus point wherever the
        // loop stopped.
        CameraAnimManager.Instance.ForceCameraPositionImmediately(Camera.main.transform.position + (FocusOnPos - Camera.main.transform.position));
        Camera.main.orthographicSize = zoomTween.EndValue;
        RemoveMotionBlur();
        if (!zoomingIn)
        {
            IsZoomedIn = false;
            // Reset to 0 so ZoomIn will accept a new zoom.
            _cachedZoomOutValue = 0.0f;
            CameraAnimManager.Instance.EffectsZoomOverride = false;
        }
        SystemsManager.Instance.SetTimeScale(1.0f);
        IsZooming = false;
    }
    
    public delegate void OnFinished();

    /// <summary>
    /// Blurs, holds for length seconds, then unblurs. cb runs only once the unblur ramp has
    /// finished.
    /// </summary>
    public void DoBlur(OnFinished cb, float length, bool doVignette = false)
    {
        StartCoroutine(_doBlur(cb, length, doVignette));
    }

    private IEnumerator _doBlur(OnFinished cb, float length, bool doVignette)
    {
        GlobalCameraEffects.profile.TryGet(out Vignette);
        
        // The world map blurs to a focal length of 8, other world states to 45.
        float target = (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP ? 8.0f : 45.0f);
        // The blur-in runs as its own coroutine, so the hold time counts from the start of the
        // ramp.
        StartCoroutine(_doBlurring(target));

        yield return new WaitForSeconds(length);

        StartCoroutine(_doBlurring(1, cb));
    }

    /// <summary>
    /// True only while a blur ramp is moving, not while a finished blur is being held.
    /// </summary>
    public bool AreWeDoingEffect()
    {
        return BlurTween.State == TweenState.Running;
    }

    public void DoBlur()
    {
        DoBlur(null);
    }

    public void DoBlur(OnFinished cb)
    {
        // Raises the screen-blur event before the ramp starts. cb runs after the blur-in finishes.
        EventManager.Instance.TriggerScreenBlur();
        float target = (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP ? 8.0f : 45.0f);
        StartCoroutine(_doBlurring(target, cb));
    }

    public void UnDoBlur()
    {
        // _doBlurring treats target 1 as the unblur case.
        StartCoroutine(_doBlurring(1, null));
    }

    public void AddMotionBlur()
    {
        if (Camera.main != null)
        {
        }
    }

    public void RemoveMotionBlur()
    {
        if (Camera.main != null && Blur != null)
        {
            Blur.mode.value = DepthOfFieldMode.Off;
        }
    }

    /// <summary>
    /// Ramps the profile's DepthOfField focal length from its current value to target over 0.2 s
    /// with sine ease-in, then invokes cb. cb is called even when the profile has no DepthOfField.
    /// </summary>
    IEnumerator _doBlurring(float target, OnFinished cb = null)
    {
        if (BlurTween.State == TweenState.Running)
        { 
            // Stops a ramp that is already running and waits one frame. That lets the old ramp's
            // loop see the stopped state and exit before this one restarts the shared tween.
            BlurTween.Stop(StopBehavior.AsIs);
            yield return null;
        }
        
        GlobalCameraEffects.profile.TryGet(out Blur);
        
        if (Blur != null)
        {
            // Bokeh mode switches the blur on before the focal length starts moving.
            Blur.mode.value = DepthOfFieldMode.Bokeh;
            BlurTween.Start(
                Blur.focalLength.value,
                target,
                0.2f,
                ScaleFuncs.SineEaseIn
            );

            // One frame passes before the first Update, so the first step of the ramp lands on the
            // next frame.
            yield return null;
            
            while (BlurTween.State == TweenState.Running)
            {
                BlurTween.Update(Time.deltaTime);
                Blur.focalLength.value = BlurTween.CurrentValue;
                yield return null;
            }
            
            // Only the unblur target turns depth of field off and raises the unblur event. Any
            // other target leaves the blur on.
            if (target == 1 && Blur != null)
            {
                Blur.mode.value = DepthOfFieldMode.Off;
                EventManager.Instance.TriggerScreenUnBlur();
            }
        }
        
        if (cb != null)
        {
            cb();
        }
    }

    public void ChromaticAbbOn()
    {
        GlobalCameraEffects.profile.TryGet(out ChromaticAberration);
        // Ramps intensity from its present value to 0.2. ChromaticAbbOff ramps it to 0 instead.
        StartCoroutine(_doCA(ChromaticAberration.intensity.value, 0.2f));   
    }

    public void ChromaticAbbOff()
    {
        GlobalCameraEffects.profile.TryGet(out ChromaticAberration);
        StartCoroutine(_doCA(ChromaticAberration.intensity.value, 0.0f));   
    }

    public enum TiltShiftType
    {
        City,
        ScriptedEvent,
        Combat
    }

    public void TiltShiftOn(TiltShiftType tiltShiftType)
    {
        if (Camera.main != null)
        {
            TiltShiftRenderFeature tiltShiftfeature_ = GlobalPrefabs.Instance.TiltshiftRenderFeature;
            if (tiltShiftfeature_ != null)
            {
                // Each preset sets all seven tilt-shift settings, so switching type never carries
                // values over from another preset.
                switch (tiltShiftType)
                {
                    case TiltShiftType.Combat:
                        tiltShiftfeature_.settings.Offset = 0.078f;
                        tiltShiftfeature_.settings.Area = 2.94f;
                        tiltShiftfeature_.settings.Spread = 2.72f;
                        tiltShiftfeature_.settings.Samples = 34;
                        tiltShiftfeature_.settings.Radius = 0.924f;
                        tiltShiftfeature_.settings.CubicDistortion = 5.15f;
                        tiltShiftfeature_.settings.DistortionScale = 0.445f;
                        break;
                    case TiltShiftType.City:
                        tiltShiftfeature_.settings.Offset = 0.271f;
                        tiltShiftfeature_.settings.Area = 0.95f;
                        tiltShiftfeature_.settings.Spread = 3.39f;
                        tiltShiftfeature_.settings.Samples = 25;
                        tiltShiftfeature_.settings.Radius = 0.789f;
                        tiltShiftfeature_.settings.CubicDistortion = 5.63f;
                        tiltShiftfeature_.settings.DistortionScale = 0.835f;

                        break;
                    case TiltShiftType.ScriptedEvent:
                        tiltShiftfeature_.settings.Offset = -0.144f;
                        tiltShiftfeature_.settings.Area = 3.23f;
                        tiltShiftfeature_.settings.Spread = 4.49f;
                        tiltShiftfeature_.settings.Samples = 25;
                        tiltShiftfeature_.settings.Radius = 1f;
                        tiltShiftfeature_.settings.CubicDistortion = 16.5f;
                        tiltShiftfeature_.settings.DistortionScale = 0.85f;
                        break;
                }

                tiltShiftfeature_.SetActive(true);
                // Create is called after the settings change so the feature is set up again with
                // them.
                tiltShiftfeature_.Create();
            }
        }
    }

    public void TiltShiftOff()
    {
        // Skipped while the game is shutting down.
        if (Camera.main != null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
            TiltShiftRenderFeature tiltShiftfeature_ = GlobalPrefabs.Instance.TiltshiftRenderFeature;
            if (tiltShiftfeature_ != null)
            {
                tiltShiftfeature_.SetActive(false);
                // Marks the renderer data dirty so the renderer picks up the deactivated feature.
                GlobalPrefabs.Instance.RendererData.SetDirty();
                var x = (GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset).GetRenderer(0);
            }
        }
    }

    IEnumerator _doTiltShift()
    {
        yield return new WaitForSeconds(0.2f);
    }

    IEnumerator _doCA(float start, float target)
    {
        // Same stop-then-wait-a-frame handover as _doBlurring.
        if (ChromaticTween.State == TweenState.Running)
        {
            ChromaticTween.Stop(StopBehavior.AsIs);
            yield return null;
        }
        
        // Uses the ChromaticAberration last fetched by ChromaticAbbOn or ChromaticAbbOff. The ramp
        // is linear over 0.3 s.
        if (ChromaticAberration != null)
        {

            ChromaticTween.Start(
                start,
                target,
                0.3f,
                ScaleFuncs.Linear
            );

            yield return null;

            while (ChromaticTween.State == TweenState.Running)
            {
                ChromaticTween.Update(Time.deltaTime);
                ChromaticAberration.intensity.value = ChromaticTween.CurrentValue;
                yield return null;
            }
        }
    }

    IEnumerator fadeoutBloom()
    {
        yield return null;
    }
}
