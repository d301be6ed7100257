// Stand-in for Unity's render pipeline packages (UnityEngine.Rendering, UnityEngine.Rendering.Universal,
// UnityEngine.Experimental.Rendering.Universal): volumes with their post-processing overrides, the pipeline
// asset and its renderer, renderer features, 2D lights. Plain property holders: nothing is rendered. A volume
// profile the stand-in makes holds whichever override is asked for (TryGet adds it at its defaults), like a
// scene whose profile was set up in the editor.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public VolumeParameter(T value) { this.value = value; }
        public T value { get; set; }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; } = true;
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = (T)components.Find(c => c is T);
            if (component == null) { component = CreateInstance<T>(); components.Add(component); }
            return true;
        }
    }

    public class Volume : MonoBehaviour
    {
        private VolumeProfile m_Profile;
        public VolumeProfile profile
        {
            get => m_Profile ??= ScriptableObject.CreateInstance<VolumeProfile>();
            set => m_Profile = value;
        }
    }

    public abstract class RenderPipelineAsset : ScriptableObject { }
    public abstract class RenderPipeline { }

    public static class GraphicsSettings
    {
        private static RenderPipelineAsset pipeline;
        /// <summary>The project's pipeline: a Universal pipeline asset unless set.</summary>
        public static RenderPipelineAsset currentRenderPipeline
        {
            get => pipeline ??= ScriptableObject.CreateInstance<Universal.UniversalRenderPipelineAsset>();
            set => pipeline = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum DepthOfFieldMode { Off, Gaussian, Bokeh }

    public sealed class Bloom : VolumeComponent
    {
        public VolumeParameter<float> intensity = new VolumeParameter<float>(0f);
    }

    public sealed class Vignette : VolumeComponent
    {
        public VolumeParameter<float> intensity = new VolumeParameter<float>(0f);
    }

    public sealed class ChromaticAberration : VolumeComponent
    {
        public VolumeParameter<float> intensity = new VolumeParameter<float>(0f);
    }

    public sealed class DepthOfField : VolumeComponent
    {
        public VolumeParameter<DepthOfFieldMode> mode = new VolumeParameter<DepthOfFieldMode>(DepthOfFieldMode.Off);
        public VolumeParameter<float> focalLength = new VolumeParameter<float>(50f);
    }

    public abstract class ScriptableRendererFeature : ScriptableObject
    {
        public bool isActive { get; private set; } = true;
        public void SetActive(bool active) => isActive = active;
        public abstract void Create();
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        public void SetDirty() { }
    }

    public class ScriptableRenderer
    {
        /// <summary>The renderer's features (non-public, as the game reads them by reflection): none are set up.</summary>
        protected List<ScriptableRendererFeature> rendererFeatures { get; } = new List<ScriptableRendererFeature>();
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        private readonly List<ScriptableRenderer> renderers = new List<ScriptableRenderer>();

        public ScriptableRenderer GetRenderer(int index)
        {
            while (renderers.Count <= index) renderers.Add(new ScriptableRenderer());
            return renderers[index];
        }
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Renderer2DData : UnityEngine.Rendering.Universal.ScriptableRendererData { }

    public class Light2D : MonoBehaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}
