// Stand-in for Unity's Time: the frame loop advances it by a fixed step (UnityHost.FrameStep), so runs repeat exactly.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        internal static int frame;
        static float scale = 1f;

        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float deltaTime => UnityHost.FrameStep * scale;
        public static float unscaledDeltaTime => UnityHost.FrameStep;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static int frameCount => frame;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)timeD;

        internal static void Advance()
        {
            timeD += (double)UnityHost.FrameStep * scale;
            unscaledD += UnityHost.FrameStep;
            frame++;
        }

        internal static void Reset()
        {
            timeD = unscaledD = 0;
            frame = 0;
            scale = 1f;
        }
    }
}
