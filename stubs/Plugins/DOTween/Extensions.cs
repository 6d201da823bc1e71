// Stand-in for DOTween's extension methods: tween settings, tween control, and the DO shortcuts on Unity components.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Settings that shape the timeline cannot change once the tween has started or is in a Sequence.</summary>
        static bool Locked(Tween t) { return t.startupDone || t.sequenceParent != null; }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onComplete = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the Sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active || Locked(s)) return s;
            s.Append(t);
            return s;
        }

        /// <summary>Adds an empty stretch of time at the end of the Sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null || !s.active || Locked(s)) return s;
            s.AppendInterval(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.isPlaying = false;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, NoOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector3, () => target.position, x => target.position = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector3, () => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Kills the tweens started on the component, where they stand (no complete); the number killed.</summary>
        public static int DOKill(this Component target)
        {
            return TweenManager.KillByTarget(target);
        }

        /// <summary>Tweens a float property of the material (as SetFloat sets it).</summary>
        public static TweenerCore<float, float, NoOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration).SetTarget(target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, NoOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, NoOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector2, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, NoOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration).SetTarget(target);
        }

        /// <summary>Types the text out: its characters are revealed over the duration, replacing the current text.</summary>
        public static TweenerCore<string, string, NoOptions> DOText(this Text target, string endValue, float duration)
        {
            return DOTween.To(PluginsManager.String, () => target.text, x => target.text = x, endValue ?? "", duration).SetTarget(target);
        }
    }
}
