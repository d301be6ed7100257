// Stand-in for the TinyTween asset: a tween moves a value from a start to an end over a duration, its progress
// shaped by a scale function; the caller drives it with Update(deltaTime) and reads CurrentValue until State leaves Running.
using System;
using UnityEngine;

namespace TinyTween
{
    public delegate float ScaleFunc(float progress);

    public enum TweenState { Running, Stopped }

    public enum StopBehavior { AsIs, ForceComplete }

    // The easing curves: each maps progress 0..1 to 0..1.
    public static class ScaleFuncs
    {
        public static readonly ScaleFunc Linear = p => p;
        public static readonly ScaleFunc QuadraticEaseOut = p => -p * (p - 2f);
        public static readonly ScaleFunc CubicEaseIn = p => p * p * p;
        public static readonly ScaleFunc CubicEaseInOut = p => p < 0.5f ? 4f * p * p * p : 1f + 4f * (p - 1f) * (p - 1f) * (p - 1f);
        public static readonly ScaleFunc SineEaseIn = p => 1f - (float)Math.Cos(p * Math.PI / 2.0);
        public static readonly ScaleFunc SineEaseOut = p => (float)Math.Sin(p * Math.PI / 2.0);
        public static readonly ScaleFunc SineEaseInOut = p => -0.5f * ((float)Math.Cos(p * Math.PI) - 1f);
    }

    public abstract class Tween<T>
    {
        private ScaleFunc scaleFunc;

        public T StartValue { get; private set; }
        public T EndValue { get; private set; }
        public T CurrentValue { get; private set; }
        public float Duration { get; private set; }
        public float CurrentTime { get; private set; }
        public TweenState State { get; private set; } = TweenState.Stopped;

        /// <summary>
        /// In this stub Start accepts a null scaleFunc, which falls back to Linear, and a duration
        /// of zero or less, which the next Update turns straight into EndValue. TinyTween's own
        /// Start throws an exception for either.
        /// </summary>
        public void Start(T start, T end, float duration, ScaleFunc scaleFunc = null)
        {
            StartValue = start;
            EndValue = end;
            CurrentValue = start;
            Duration = duration;
            CurrentTime = 0f;
            this.scaleFunc = scaleFunc ?? ScaleFuncs.Linear;
            State = TweenState.Running;
        }

        public void Update(float elapsedTime)
        {
            if (State != TweenState.Running) return;
            CurrentTime += elapsedTime;
            if (Duration <= 0f || CurrentTime >= Duration)
            {
                CurrentTime = Math.Max(CurrentTime, Duration);
                CurrentValue = EndValue;
                State = TweenState.Stopped;
                return;
            }
            CurrentValue = Interpolate(StartValue, EndValue, scaleFunc(CurrentTime / Duration));
        }

        public void Stop(StopBehavior stopBehavior)
        {
            if (stopBehavior == StopBehavior.ForceComplete) { CurrentTime = Duration; CurrentValue = EndValue; }
            State = TweenState.Stopped;
        }

        protected abstract T Interpolate(T start, T end, float t);
    }

    public class FloatTween : Tween<float>
    {
        protected override float Interpolate(float start, float end, float t) => start + (end - start) * t;
    }

    public class Vector2Tween : Tween<Vector2>
    {
        protected override Vector2 Interpolate(Vector2 start, Vector2 end, float t) => start + (end - start) * t;
    }

    public class Vector3Tween : Tween<Vector3>
    {
        protected override Vector3 Interpolate(Vector3 start, Vector3 end, float t) => start + (end - start) * t;
    }

    public class ColorTween : Tween<Color>
    {
        protected override Color Interpolate(Color start, Color end, float t) =>
            new Color(start.r + (end.r - start.r) * t, start.g + (end.g - start.g) * t, start.b + (end.b - start.b) * t, start.a + (end.a - start.a) * t);
    }
}
