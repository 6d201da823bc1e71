// Stand-in for DOTween's Tween, Tweener and Sequence: delay, loops, easing, callbacks and nested timelines.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Tween, this one has no id, timeScale, onStart, onPlay, onPause, onRewind,
    /// onStepComplete or onKill, so a tween here cannot be found by id, slowed or sped up, or
    /// report those events.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>What the tween animates (a Transform, a Text...), used to stop when it is destroyed.</summary>
        public object target;
        public TweenCallback onUpdate;
        public TweenCallback onComplete;

        internal float delay;
        internal float duration;
        /// <summary>Number of loops; -1 loops forever.</summary>
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal bool autoKill = true;

        internal bool active = true;
        internal bool isPlaying = true;
        internal Sequence sequenceParent;
        internal int createdFrame;
        internal bool startupDone;
        internal bool isComplete;
        internal int completedLoops;
        /// <summary>Time played since the delay ended, over all loops.</summary>
        internal float fullPosition;
        internal float elapsedDelay;
        internal bool delayComplete;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        /// <summary>For LoopType.Incremental, how many loops the current one builds on.</summary>
        internal int IncrementalLoops { get; private set; }

        /// <summary>True when the target is a Unity object that has been destroyed.</summary>
        internal bool TargetDestroyed { get { return target is UnityEngine.Object o && o == null; } }

        /// <summary>Reads the start values; false if the tween cannot start.</summary>
        internal abstract bool Startup();

        /// <summary>Applies the tween at a time within one loop, already mirrored for yoyo loops.</summary>
        internal abstract void Apply(float loopTime, int loopIndex);

        /// <summary>Advances a playing root tween by deltaTime: first the delay, then the timeline.</summary>
        internal void Advance(float deltaTime)
        {
            if (!delayComplete)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay) return;
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            Goto(fullPosition + deltaTime, true);
        }

        /// <summary>Moves the tween to a time since its start (delay excluded) and applies it.</summary>
        internal void Goto(float toPosition, bool fireCallbacks)
        {
            if (!active) return;
            if (TargetDestroyed)
            {
                if (sequenceParent == null) TweenManager.Kill(this);
                return;
            }
            if (!startupDone)
            {
                startupDone = true;
                if (!Startup())
                {
                    if (sequenceParent == null) TweenManager.Kill(this);
                    return;
                }
            }

            bool wasComplete = isComplete;
            int loopIndex;
            if (duration <= 0f)
            {
                fullPosition = 0f;
                isComplete = true;
                completedLoops = Math.Max(loops, 1);
                loopIndex = completedLoops - 1;
                IncrementalLoops = loopType == LoopType.Incremental ? loopIndex : 0;
                Apply(0f, loopIndex);
            }
            else
            {
                float full = FullDuration;
                if (toPosition < 0f) toPosition = 0f;
                if (toPosition > full) toPosition = full;
                fullPosition = toPosition;
                isComplete = loops >= 0 && toPosition >= full;
                float loopTime;
                if (isComplete)
                {
                    completedLoops = loops;
                    loopIndex = loops - 1;
                    loopTime = duration;
                }
                else
                {
                    completedLoops = (int)(toPosition / duration);
                    loopIndex = completedLoops;
                    loopTime = toPosition - completedLoops * duration;
                }
                IncrementalLoops = loopType == LoopType.Incremental ? loopIndex : 0;
                ApplyMirrored(loopTime, loopIndex);
            }
            if (!active) return;

            if (fireCallbacks) Invoke(onUpdate);
            if (isComplete && !wasComplete)
            {
                if (sequenceParent == null) isPlaying = false;
                if (fireCallbacks) Invoke(onComplete);
                if (sequenceParent == null && autoKill) TweenManager.Kill(this);
            }
        }

        void ApplyMirrored(float loopTime, int loopIndex)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) loopTime = duration - loopTime;
            Apply(loopTime, loopIndex);
        }

        /// <summary>Calls a callback; an exception in it is logged and does not stop the tween.</summary>
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }
    }

    /// <summary>
    /// Tweener adds nothing here, unlike DOTween's, which offers ChangeStartValue, ChangeEndValue
    /// and ChangeValues.
    /// </summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>A timeline of tweens and intervals, played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            public Tween tween;
            public float start;
            public float End { get { return start + tween.FullDuration; } }
        }

        readonly List<Entry> entries = new List<Entry>();
        /// <summary>Where the children were last applied, on the sequence's own timeline.</summary>
        float appliedTime;
        int appliedLoop;

        internal Sequence()
        {
            easeType = Ease.Linear;
            delayComplete = true;
        }

        /// <summary>
        /// Only Insert, Append and AppendInterval build a sequence here; DOTween's Sequence also
        /// has Join, Prepend, PrependInterval, AppendCallback and InsertCallback.
        /// </summary>
        internal void Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null) return;
            TweenManager.Detach(t);
            t.sequenceParent = this;
            if (t.loops < 0) t.loops = 1;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0f;
            t.delayComplete = true;
            Entry e = new Entry { tween = t, start = atPosition };
            int i = entries.Count;
            while (i > 0 && entries[i - 1].start > atPosition) i--;
            entries.Insert(i, e);
            if (e.End > duration) duration = e.End;
        }

        internal void Append(Tween t) { Insert(duration, t); }
        internal void AppendInterval(float interval) { duration += interval; }

        internal void KillChildren()
        {
            foreach (Entry e in entries) e.tween.active = false;
        }

        internal override bool Startup()
        {
            appliedTime = 0f;
            appliedLoop = 0;
            return true;
        }

        internal override void Apply(float loopTime, int loopIndex)
        {
            float time = duration <= 0f ? 0f : UnityEngine.Mathf.Clamp(EaseManager.Evaluate(easeType, loopTime, duration, easeOvershootOrAmplitude) * duration, 0f, duration);
            if (loopIndex != appliedLoop)
            {
                bool yoyo = loopType == LoopType.Yoyo;
                float endOfPrevious = yoyo && appliedLoop % 2 == 1 ? 0f : duration;
                float startOfNext = yoyo && loopIndex % 2 == 1 ? duration : 0f;
                if (loopIndex > appliedLoop)
                {
                    Move(appliedTime, endOfPrevious);
                    Move(endOfPrevious, startOfNext);
                }
                else
                {
                    Move(appliedTime, 0f);
                }
                appliedTime = loopIndex > appliedLoop ? startOfNext : 0f;
                appliedLoop = loopIndex;
            }
            Move(appliedTime, time);
            appliedTime = time;
        }

        /// <summary>Moves the children from one time of the sequence's timeline to another.</summary>
        void Move(float from, float to)
        {
            if (to >= from)
            {
                foreach (Entry e in entries.ToArray())
                {
                    if (!active) return;
                    if (e.start > to) continue;
                    if (e.End < from) continue;
                    if (e.End == from && e.tween.startupDone && e.tween.isComplete) continue;
                    e.tween.Goto(to - e.start, true);
                }
            }
            else
            {
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    if (!active) return;
                    Entry e = entries[i];
                    if (!e.tween.startupDone || e.start > from || e.End < to) continue;
                    e.tween.Goto(Math.Max(0f, to - e.start), false);
                }
            }
        }
    }
}
