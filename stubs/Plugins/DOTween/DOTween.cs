// Stand-in for DOTween's entry points and enums: DOTween.To, DOTween.Sequence, Ease and LoopType.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases this stand-in implements (see EaseManager).</summary>
    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InOutSine = 4,
        InQuad = 5,
        OutQuad = 6,
        InOutQuad = 7,
        OutBack = 27
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Odd loops play backwards.</summary>
        Yoyo,
        /// <summary>Each loop goes on from where the previous one ended.</summary>
        Incremental
    }

    public enum SpiralMode
    {
        /// <summary>The spiral only grows.</summary>
        Expand,
        /// <summary>The spiral grows for the first half of the tween and shrinks back for the second.</summary>
        ExpandThenContract
    }

    public static class DOTween
    {
        /// <summary>Tweens a float from the getter's value (read when the tween starts) to endValue.</summary>
        public static TweenerCore<float, float, NoOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return To(PluginsManager.Float, getter, setter, endValue, duration);
        }

        /// <summary>Tweens a value with the given plugin.</summary>
        public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
            where TPlugOptions : struct, IPlugOptions
        {
            TweenerCore<T1, T2, TPlugOptions> t = new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
            TweenManager.Add(t);
            return t;
        }

        /// <summary>A new empty Sequence; it starts playing on the next update.</summary>
        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            TweenManager.Add(s);
            return s;
        }
    }
}
