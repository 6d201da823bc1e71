// Stand-in for DOTween's plugins: how a float, a vector, a string or a spiral is computed at a time of the tween.
using System;
using System.Text;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
    }

    public struct NoOptions : IPlugOptions
    {
    }

    public struct SpiralOptions : IPlugOptions
    {
        public float depth;
        public float frequency;
        public float speed;
        public SpiralMode mode;
        public bool snapping;
        internal Quaternion axisQ;
    }
}

namespace DG.Tweening.Plugins.Core
{
    /// <summary>Computes a tween's values: T1 is the type of the getter and setter, T2 the type the start, end and change values are kept in.</summary>
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct, IPlugOptions
    {
        /// <summary>The start value, from what the getter returned when the tween started.</summary>
        public abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);

        /// <summary>Sets t.changeValue (end minus start) once the start value is known.</summary>
        public abstract void SetChangeValue(TweenerCore<T1, T2, TPlugOptions> t);

        /// <summary>Computes the value at the given time within a loop and passes it to the setter.</summary>
        public abstract void EvaluateAndApply(TPlugOptions options, Tween t, DOGetter<T1> getter, DOSetter<T1> setter, float elapsed, T2 startValue, T2 changeValue, float duration);
    }

    /// <summary>The shared plugin instances the shortcuts use.</summary>
    internal static class PluginsManager
    {
        internal static readonly FloatPlugin Float = new FloatPlugin();
        internal static readonly Vector2Plugin Vector2 = new Vector2Plugin();
        internal static readonly Vector3Plugin Vector3 = new Vector3Plugin();
        internal static readonly StringPlugin String = new StringPlugin();
    }
}

namespace DG.Tweening.Plugins
{
    public class FloatPlugin : ABSTweenPlugin<float, float, NoOptions>
    {
        public override float ConvertToStartValue(TweenerCore<float, float, NoOptions> t, float value) { return value; }

        public override void SetChangeValue(TweenerCore<float, float, NoOptions> t) { t.changeValue = t.endValue - t.startValue; }

        public override void EvaluateAndApply(NoOptions options, Tween t, DOGetter<float> getter, DOSetter<float> setter, float elapsed, float startValue, float changeValue, float duration)
        {
            float eased = EaseManager.Evaluate(t, elapsed, duration);
            setter(startValue + changeValue * (t.IncrementalLoops + eased));
        }
    }

    public class Vector2Plugin : ABSTweenPlugin<Vector2, Vector2, NoOptions>
    {
        public override Vector2 ConvertToStartValue(TweenerCore<Vector2, Vector2, NoOptions> t, Vector2 value) { return value; }

        public override void SetChangeValue(TweenerCore<Vector2, Vector2, NoOptions> t) { t.changeValue = t.endValue - t.startValue; }

        public override void EvaluateAndApply(NoOptions options, Tween t, DOGetter<Vector2> getter, DOSetter<Vector2> setter, float elapsed, Vector2 startValue, Vector2 changeValue, float duration)
        {
            float eased = EaseManager.Evaluate(t, elapsed, duration);
            setter(startValue + changeValue * (t.IncrementalLoops + eased));
        }
    }

    public class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, NoOptions>
    {
        public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, NoOptions> t, Vector3 value) { return value; }

        public override void SetChangeValue(TweenerCore<Vector3, Vector3, NoOptions> t) { t.changeValue = t.endValue - t.startValue; }

        public override void EvaluateAndApply(NoOptions options, Tween t, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float elapsed, Vector3 startValue, Vector3 changeValue, float duration)
        {
            float eased = EaseManager.Evaluate(t, elapsed, duration);
            setter(startValue + changeValue * (t.IncrementalLoops + eased));
        }
    }

    /// <summary>Types the end string over the start one: the first characters of the end string replace the start string's.</summary>
    public class StringPlugin : ABSTweenPlugin<string, string, NoOptions>
    {
        readonly StringBuilder buffer = new StringBuilder();

        public override string ConvertToStartValue(TweenerCore<string, string, NoOptions> t, string value) { return value ?? ""; }

        public override void SetChangeValue(TweenerCore<string, string, NoOptions> t) { t.changeValue = t.endValue ?? ""; }

        public override void EvaluateAndApply(NoOptions options, Tween t, DOGetter<string> getter, DOSetter<string> setter, float elapsed, string startValue, string changeValue, float duration)
        {
            int startLen = startValue.Length;
            int endLen = changeValue.Length;
            int len = (int)Math.Round(endLen * EaseManager.Evaluate(t, elapsed, duration));
            len = Math.Max(0, Math.Min(len, endLen));

            buffer.Clear();
            buffer.Append(changeValue, 0, len);
            if (len < endLen && len < startLen)
            {
                // What is left of the start string shrinks as the end string grows.
                int keep = startLen > endLen ? startLen - (int)(startLen * ((float)len / endLen)) : startLen - len;
                keep = Math.Min(keep, startLen - len);
                if (keep > 0) buffer.Append(startValue, len, keep);
            }
            setter(buffer.ToString());
        }
    }

    /// <summary>Moves along a spiral around an axis (the end value) from the start position.</summary>
    public class SpiralPlugin : ABSTweenPlugin<Vector3, Vector3, SpiralOptions>
    {
        static readonly SpiralPlugin instance = new SpiralPlugin();

        public static ABSTweenPlugin<Vector3, Vector3, SpiralOptions> Get() { return instance; }

        public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, SpiralOptions> t, Vector3 value) { return value; }

        public override void SetChangeValue(TweenerCore<Vector3, Vector3, SpiralOptions> t)
        {
            t.plugOptions.speed *= 10f / t.plugOptions.frequency;
            t.plugOptions.axisQ = Quaternion.LookRotation(t.endValue, Vector3.up);
        }

        public override void EvaluateAndApply(SpiralOptions options, Tween t, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float elapsed, Vector3 startValue, Vector3 changeValue, float duration)
        {
            float posOnAxis = EaseManager.Evaluate(t, elapsed, duration);
            // The radius grows with the time; in ExpandThenContract it shrinks back over the second half.
            float unitPos = options.mode == SpiralMode.ExpandThenContract && posOnAxis > 0.5f ? 1f - posOnAxis : posOnAxis;
            posOnAxis += t.IncrementalLoops;
            float angle = duration * options.speed * posOnAxis * options.frequency;
            float radius = duration * options.speed * unitPos;
            Vector3 spiral = new Vector3(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle), options.depth * posOnAxis);
            Vector3 value = options.axisQ * spiral + startValue;
            if (options.snapping) value = new Vector3(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.z));
            setter(value);
        }
    }
}
