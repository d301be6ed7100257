// Stand-in for Unity's video playback (UnityEngine.Video): a VideoPlayer keeps its clip, url and state; no video
// is decoded or shown. It renders into a blank texture of its own unless given one.
using System;

namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public event ErrorEventHandler errorReceived;

        private RenderTexture m_TargetTexture;
        public VideoClip clip { get; set; }
        public string url { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public RenderTexture targetTexture
        {
            get => m_TargetTexture ??= new RenderTexture(1, 1, 0);
            set => m_TargetTexture = value;
        }

        /// <summary>Nothing to decode: ready at once.</summary>
        public void Prepare() { }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
