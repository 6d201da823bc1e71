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

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.easeType = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || !t.active) return t;
            return SetLoops(t, loops, t.loopType);
        }

        /// <summary>loops -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active || Locked(t)) return t;
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t == null || !t.active || Locked(t)) return t;
            t.delay = delay;
            t.delayComplete = delay <= 0f;
            return t;
        }

        public static T SetAutoKill<T>(this T t) where T : Tween { return SetAutoKill(t, true); }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.onUpdate = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the Sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || !s.active || Locked(s)) return s;
            s.Append(t);
            return s;
        }

        /// <summary>Adds a tween at the same time as the last one appended or inserted.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s == null || !s.active || Locked(s)) return s;
            s.Join(t);
            return s;
        }

        /// <summary>Adds a tween at a given time of the Sequence.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s == null || !s.active || Locked(s)) return s;
            s.Insert(atPosition, t);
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
        /// <summary>Resumes a paused tween; a completed one stays completed.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null || t.isComplete) return t;
            t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.active || t.sequenceParent != null) return t;
            t.isPlaying = false;
            return t;
        }

        /// <summary>Goes back to the start (applying the start values) and plays again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            t.Rewind(includeDelay);
            t.isPlaying = true;
        }

        /// <summary>Jumps to the end, firing OnComplete; tweens that loop forever cannot complete.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null) return;
            TweenManager.Complete(t);
        }

        /// <summary>Stops the tween for good, completing it first if asked. A tween in a Sequence is killed with its Sequence.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            if (complete) TweenManager.Complete(t);
            TweenManager.Kill(t);
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, NoOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector3, () => target.position, x => target.position = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, NoOptions> DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, NoOptions> DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, NoOptions> DOMoveZ(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.position.z, z => { Vector3 p = target.position; p.z = z; target.position = p; }, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, NoOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector3, () => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Rotates to the given Euler angles, the shortest way round.</summary>
        public static TweenerCore<Quaternion, Vector3, NoOptions> DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Quaternion, () => target.rotation, x => target.rotation = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Rotates to the given local Euler angles, the shortest way round.</summary>
        public static TweenerCore<Quaternion, Vector3, NoOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Quaternion, () => target.localRotation, x => target.localRotation = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Tweens a float property of the material (as SetFloat sets it).</summary>
        public static TweenerCore<float, float, NoOptions> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration).SetTarget(target);
        }

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        /// <summary>Kills the tweens whose target is this material; returns how many.</summary>
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, NoOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        /// <summary>Fades the alpha of the graphic's color (an Image, a Text...).</summary>
        public static TweenerCore<float, float, NoOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, NoOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(PluginsManager.Vector2, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, NoOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.x, x => { Vector2 p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration).SetTarget(target);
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
