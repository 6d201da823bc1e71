// Stand-in for Unity's player loop: Start, Update, coroutines, LateUpdate, OnGUI, timers, deferred Destroy
// and the main-thread queue that replies from other threads are handed to.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Handlers added after Complete never run in this stub; in Unity, a handler added to an
        /// operation that is already done is called straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        int lastStepFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Is the coroutine ready to go on in this phase of the frame?</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (waitingOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (waitingOn)
            {
                case null: return lastStepFrame != Time.frameCount;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                // Any other yielded value, such as an int, counts as ready at once, so the
                // coroutine can resume again in the same frame it yielded in; Unity waits one
                // frame for such values, as it does for null.
                default: return true;
            }
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public static class EngineLoop
    {
        public sealed class Timer
        {
            public float at;
            public Action action;
            public bool cancelled;
        }

        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> mainThreadQueue = new ConcurrentQueue<Action>();

        /// <summary>Hands an action to the main thread; it runs at the start of the next frame.</summary>
        public static void Post(Action action) { mainThreadQueue.Enqueue(action); }

        internal static void Register(Behaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
        internal static void Unregister(Behaviour b) { behaviours.Remove(b); }

        public static Timer Schedule(float at, Action action)
        {
            Timer t = new Timer { at = at, action = action };
            timers.Add(t);
            return t;
        }

        internal static void DestroyAtEndOfFrame(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        /// <summary>Empties the scene and the loop, for a fresh start.</summary>
        public static void Reset()
        {
            Scene.Clear();
            behaviours.Clear();
            timers.Clear();
            pendingDestroy.Clear();
            while (mainThreadQueue.TryDequeue(out _)) { }
            Time.Reset();
            Networking.UnityWebRequest.Cookies = new System.Net.CookieContainer();
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            while (mainThreadQueue.TryDequeue(out Action a)) Safe(a);

            foreach (Timer t in timers.Where(t => t.at <= Time.time).ToList())
            {
                timers.Remove(t);
                if (!t.cancelled) Safe(t.action);
            }

            List<Behaviour> live = behaviours.ToList();
            foreach (Behaviour b in live)
            {
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    b.OnStart();
                }
            }
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) b.OnUpdate();
            RunCoroutines(false);
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) b.OnLateUpdate();
            GUI.LastLabels.Clear();
            foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) b.OnGUICall();
            RunCoroutines(true);
            Input.EndFrame();

            foreach (Object o in pendingDestroy.ToList())
            {
                pendingDestroy.Remove(o);
                if (o) o.DestroyNow();
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Behaviour b in behaviours.ToList())
            {
                if (!(b is MonoBehaviour mb)) continue;
                foreach (Coroutine c in mb.coroutines.ToList())
                {
                    if (c.Ready(endOfFrame)) c.Step();
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This stub has no timeScale, so the unscaled values always equal the scaled ones; in
        /// Unity they differ whenever timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
        internal static void Reset() { deltaTime = 0f; time = 0f; frameCount = 0; }
    }
}
