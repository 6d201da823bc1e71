// Stand-in for DOTween's core: TweenerCore, the getter/setter delegates, the eases and the manager that updates every tween each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1 (as the getter and setter see it) stored as T2, computed by a plugin.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue;
        public T2 endValue;
        public T2 changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal readonly ABSTweenPlugin<T1, T2, TPlugOptions> tweenPlugin;

        internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            tweenPlugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        /// <summary>The start value is read when the tween starts playing (after its delay), as DOTween does.</summary>
        internal override bool Startup()
        {
            if (getter == null || setter == null) return false;
            startValue = tweenPlugin.ConvertToStartValue(this, getter());
            tweenPlugin.SetChangeValue(this);
            return true;
        }

        internal override void Apply(float loopTime, int loopIndex)
        {
            tweenPlugin.EvaluateAndApply(plugOptions, this, getter, setter, loopTime, startValue, changeValue, duration);
        }
    }

    /// <summary>The hidden component that drives every tween from the engine loop.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }

    /// <summary>Keeps the playing root tweens (tweens in a Sequence are driven by it) and advances them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                // First use, or the scene was emptied: tweens of the old scene are gone with their driver.
                tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        /// <summary>Takes a tween out of the update list, for a Sequence that adopts it.</summary>
        internal static void Detach(Tween t) { tweens.Remove(t); }

        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying) continue;
                // A tween made during this frame starts at time 0; it advances from the next frame on.
                float dt = t.createdFrame == Time.frameCount ? 0f : deltaTime;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Kill(t);
                }
            }
        }

        /// <summary>Kills the root tweens whose target is the object; the number killed.</summary>
        internal static int KillByTarget(object target)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !Equals(t.target, target)) continue;
                Kill(t);
                killed++;
            }
            return killed;
        }

        internal static void Kill(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            if (t is Sequence s) s.KillChildren();
            tweens.Remove(t);
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>Ease curves: the eased fraction (0..1, may overshoot) of a time within a duration.</summary>
    public static class EaseManager
    {
        public static float Evaluate(Ease ease, float time, float duration, float overshootOrAmplitude)
        {
            if (duration <= 0f) return 1f;
            float t = time / duration;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t;
                    t -= 1f;
                    return -0.5f * (t * (t - 2f) - 1f);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ease), ease, "ease not supported");
            }
        }

        internal static float Evaluate(Tween t, float time, float duration)
        {
            return Evaluate(t.easeType, time, duration, t.easeOvershootOrAmplitude);
        }
    }
}
