// Stand-in for Unity's Time: the frame loop advances it by a fixed step (UnityHost.FrameStep), so runs repeat exactly.
// The frame that loads a scene lasts maximumDeltaTime, as a scene's load does in Unity.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        internal static int frame;
        static float scale = 1f;
        static float step = UnityHost.FrameStep;
        internal static bool sceneLoadedThisFrame;

        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float deltaTime => step * scale;
        public static float unscaledDeltaTime => step;
        const float maximumDeltaTime = 1f / 3f;   // Unity's default cap on a frame's time
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static int frameCount => frame;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)timeD;

        internal static void Advance()
        {
            step = sceneLoadedThisFrame ? maximumDeltaTime : UnityHost.FrameStep;
            sceneLoadedThisFrame = false;
            timeD += (double)step * scale;
            unscaledD += step;
            frame++;
        }

        internal static void Reset()
        {
            timeD = unscaledD = 0;
            frame = 0;
            scale = 1f;
            step = UnityHost.FrameStep;
            sceneLoadedThisFrame = false;
        }
    }
}
