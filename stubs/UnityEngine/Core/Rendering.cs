// Stand-ins for Unity's renderers, lights, particles, animators and audio sources: plain property holders
// (nothing is drawn, animated or played). An Animator keeps its parameters and the state last played,
// and a trigger runs the events of the clip it starts (methods called by name, as Unity's animation events are);
// the entry state's clip plays when it is enabled, and a bool's clip can loop while the bool is on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material mat;
        public Material material { get => mat ??= new Material((Shader)null); set => mat = value; }   // each renderer has its own material instance
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
    }

    public class Light : Behaviour
    {
        public float range { get; set; } = 10f;
        public float intensity { get; set; } = 1f;
    }

    public enum ParticleSystemTriggerEventType { Inside = 0, Outside = 1, Enter = 2, Exit = 3 }

    public class ParticleSystem : Component
    {
        // no particles are simulated, so there are never any in a trigger zone
        public struct Particle
        {
            public float remainingLifetime { get; set; }
            public Vector3 velocity { get; set; }
            public float angularVelocity { get; set; }
            public Vector3 angularVelocity3D { get; set; }
        }
        public struct MainModule
        {
            internal ParticleSystem owner;
            public float simulationSpeed { get => owner.simulationSpeed; set => owner.simulationSpeed = value; }
        }
        public struct EmissionModule
        {
            internal ParticleSystem owner;
            public bool enabled { get => owner.emitting; set => owner.emitting = value; }
        }
        float simulationSpeed = 1f;
        bool emitting = true, playing = true;
        public MainModule main => new MainModule { owner = this };
        public EmissionModule emission => new EmissionModule { owner = this };
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Clear(bool withChildren = true) { }
        public int GetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { particles.Clear(); return 0; }
        public void SetTriggerParticles(ParticleSystemTriggerEventType type, List<Particle> particles) { }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name || (state != null && state.EndsWith("." + name));
    }

    /// <summary>An animation event of a clip: the trigger that starts the clip, the method called and when.</summary>
    public class AnimatorClipEvent
    {
        public string trigger, functionName;
        public float time;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();   // a copy starts with its own
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        string state;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => state = stateName;
        /// <summary>The events of the controller's clips, as the saved controller holds them (said by the start): the
        /// clip a trigger (or a bool switched on) starts calls a method by name on the object's scripts when it
        /// reaches the event's time. Events with no trigger are the entry state's clip, played when the Animator is
        /// enabled.</summary>
        public List<AnimatorClipEvent> clipEvents = new List<AnimatorClipEvent>();
        /// <summary>The clips that loop while the bool playing them stays on, by that bool, and their lengths: their
        /// events come again each loop; the bool switched off leaves the clip, and its events not yet reached don't fire.</summary>
        public Dictionary<string, float> loops = new Dictionary<string, float>();
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            StartClip(name);
        }
        void OnEnable() => StartClip(null);
        void StartClip(string name)
        {
            object loop = name != null && loops.ContainsKey(name) ? (this, name) : null;
            foreach (AnimatorClipEvent e in clipEvents)
                if (e.trigger == name)
                    foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                        if (mb.GetType().GetMethod(e.functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                            Engine.AddInvoke(mb, e.functionName, e.time, loop);
            if (loop != null)
                Engine.AddInvoke(this, () => { if (GetBool(name)) StartClip(name); }, loops[name], loop);
        }
        public void ResetTrigger(string name) => triggers.Remove(name);
        /// <summary>The bools switched off, with the frame and the looping clip's events then left: Unity settles an
        /// Animator's parameters once a frame, so a bool switched off and on again in one frame neither leaves nor
        /// restarts its clip.</summary>
        [NonSerialized] readonly Dictionary<string, (int frame, List<Engine.InvokeEntry> left)> switchedOff = new Dictionary<string, (int, List<Engine.InvokeEntry>)>();
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            parameters[name] = value;
            if (value && !was)
            {
                if (switchedOff.TryGetValue(name, out var off) && off.frame == Time.frameCount) Engine.invokes.AddRange(off.left);
                else StartClip(name);
            }
            if (!value && was)
            {
                List<Engine.InvokeEntry> left = Engine.invokes.FindAll(i => Equals(i.clip, (this, name)));
                Engine.invokes.RemoveAll(left.Contains);
                switchedOff[name] = (Time.frameCount, left);
            }
        }
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }
    }
}
